// Stand-in for a PM server: this machine has none. It creates the named pipe given on its command
// line and accepts connections until it is stopped; the library's PMServerTracker takes the
// lowest-numbered server whose pipe answers as the active one.
// Usage: PMServer <pipe name>
using System.IO.Pipes;

if (args.Length != 1)
{
    Console.Error.WriteLine("usage: PMServer <pipe name>");
    return 2;
}

Console.WriteLine($"PM server stand-in: pipe {args[0]}");
while (true)
{
    using var pipe = new NamedPipeServerStream(args[0], PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances);
    pipe.WaitForConnection();
}
