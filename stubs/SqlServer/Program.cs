// Stand-in for Microsoft SQL Server: this machine has none. It listens on 127.0.0.1 and speaks the part
// of TDS 7.4 that System.Data.SqlClient uses (pre-login without encryption, LOGIN7, SQL batches, RPC
// sp_executesql), handing every statement to SQLite, one file per database under the data folder.
// A database is created on the first login that names it, running <schema folder>/<database>.sql first.
// Usage: SqlServer <port> <data folder> [<schema folder>]
using System.Net;
using System.Net.Sockets;

namespace SqlServerStandIn;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length < 2 || !int.TryParse(args[0], out int port))
        {
            Console.Error.WriteLine("usage: SqlServer <port> <data folder> [<schema folder>]");
            return 2;
        }
        var catalog = new Catalog(args[1], args.Length > 2 ? args[2] : null);
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}, data in {args[1]}");
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => new Session(client, catalog).Run()) { IsBackground = true }.Start();
        }
    }
}
