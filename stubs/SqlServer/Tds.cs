// Part of the SQL Server stand-in: the TDS tokens it writes and the RPC parameters it reads.
using System.Globalization;
using System.Text;

namespace SqlServerStandIn;

/// <summary>A result column and the TDS type it is sent as.</summary>
public sealed class Column
{
    /// <summary>
    /// Results are sent with these seven TDS types only, whereas SQL Server uses many more, such as
    /// decimal and uniqueidentifier.
    /// </summary>
    public const byte IntN = 0x26, BitN = 0x68, FloatN = 0x6D, DateTimeN = 0x6F, NVarChar = 0xE7, Binary = 0xAD, VarBinary = 0xA5;
    public const int Max = 0xFFFF;

    public string Name;
    public byte Type;
    public int Length;
    public bool RowVersion;
    public string BaseTable;
    public string BaseColumn;
    public bool Key;

    public bool Expression => BaseTable == null;
}

public sealed class TokenWriter
{
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    static readonly DateTime Epoch = new DateTime(1900, 1, 1);
    readonly MemoryStream _buffer = new MemoryStream();

    public byte[] ToArray() => _buffer.ToArray();
    public void Byte(byte value) => _buffer.WriteByte(value);
    public void Bytes(byte[] value) => _buffer.Write(value);
    public void UInt16(int value) => Bytes(BitConverter.GetBytes((ushort)value));
    public void Int32(int value) => Bytes(BitConverter.GetBytes(value));
    public void UInt64(ulong value) => Bytes(BitConverter.GetBytes(value));

    public void UInt16BigEndian(int value)
    {
        Byte((byte)(value >> 8));
        Byte((byte)value);
    }

    public void BVarChar(string value)
    {
        Byte((byte)value.Length);
        Bytes(Encoding.Unicode.GetBytes(value));
    }

    public void UsVarChar(string value)
    {
        UInt16(value.Length);
        Bytes(Encoding.Unicode.GetBytes(value));
    }

    public void EnvChange(byte type, string newValue, string oldValue)
    {
        Byte(0xE3);
        UInt16(1 + 1 + newValue.Length * 2 + 1 + oldValue.Length * 2);
        Byte(type);
        BVarChar(newValue);
        BVarChar(oldValue);
    }

    public void Done(byte token, int status, int command, long rows)
    {
        Byte(token);
        UInt16(status);
        UInt16(command);
        UInt64((ulong)rows);
    }

    public void ColumnMetadata(IList<Column> columns)
    {
        Byte(0x81);
        UInt16(columns.Count);
        foreach (var column in columns)
        {
            Int32(column.RowVersion ? 80 : 0); // user type 80: timestamp
            // nullable; updatable unless a rowversion or an expression
            UInt16(0x01 | (column.RowVersion || column.Expression ? 0 : 0x0C));
            Byte(column.Type);
            switch (column.Type)
            {
                case Column.NVarChar:
                    UInt16(column.Length);
                    Bytes(Collation);
                    break;
                case Column.Binary:
                case Column.VarBinary:
                    UInt16(column.Length);
                    break;
                default:
                    Byte((byte)column.Length);
                    break;
            }
            BVarChar(column.Name);
        }
    }

    /// <summary>TABNAME and COLINFO: the key information a command builder reads in browse mode.</summary>
    public void BrowseInfo(IList<Column> columns)
    {
        var tables = columns.Where(c => !c.Expression).Select(c => c.BaseTable).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        Byte(0xA4);
        UInt16(tables.Sum(t => 1 + 2 + t.Length * 2));
        foreach (string table in tables)
        {
            Byte(1);
            UsVarChar(table);
        }
        var info = new TokenWriter();
        for (int i = 0; i < columns.Count; i++)
        {
            var column = columns[i];
            bool renamed = !column.Expression && !string.Equals(column.Name, column.BaseColumn, StringComparison.Ordinal);
            info.Byte((byte)(i + 1));
            info.Byte((byte)(column.Expression ? 0 : tables.FindIndex(t => t.Equals(column.BaseTable, StringComparison.OrdinalIgnoreCase)) + 1));
            info.Byte((byte)((column.Expression ? 0x04 : 0) | (column.Key ? 0x08 : 0) | (renamed ? 0x20 : 0)));
            if (renamed)
                info.BVarChar(column.BaseColumn);
        }
        byte[] body = info.ToArray();
        Byte(0xA5);
        UInt16(body.Length);
        Bytes(body);
    }

    public void Row(IList<Column> columns, object[] values)
    {
        Byte(0xD1);
        for (int i = 0; i < columns.Count; i++)
            Value(columns[i], values[i]);
    }

    void Value(Column column, object value)
    {
        bool isNull = value == null || value is DBNull;
        switch (column.Type)
        {
            case Column.NVarChar:
            case Column.Binary:
            case Column.VarBinary:
                byte[] data = isNull ? null
                    : column.Type == Column.NVarChar ? Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture))
                    : value as byte[] ?? Encoding.UTF8.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                if (column.Length == Column.Max)
                {
                    UInt64(data == null ? ulong.MaxValue : (ulong)data.Length);
                    if (data == null)
                        return;
                    if (data.Length > 0)
                    {
                        Int32(data.Length);
                        Bytes(data);
                    }
                    Int32(0);
                }
                else
                {
                    UInt16(data == null ? 0xFFFF : data.Length);
                    if (data != null)
                        Bytes(data);
                }
                return;
        }
        if (isNull)
        {
            Byte(0);
            return;
        }
        Byte((byte)column.Length);
        switch (column.Type)
        {
            case Column.IntN:
                byte[] integer = BitConverter.GetBytes(Convert.ToInt64(value, CultureInfo.InvariantCulture));
                _buffer.Write(integer, 0, column.Length);
                break;
            case Column.BitN:
                Byte((byte)(Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0 ? 1 : 0));
                break;
            case Column.FloatN:
                double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                Bytes(column.Length == 4 ? BitConverter.GetBytes((float)number) : BitConverter.GetBytes(number));
                break;
            case Column.DateTimeN:
                DateTime time = value is DateTime d ? d : DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                int days = (time.Date - Epoch).Days;
                long units = (long)Math.Round(time.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                if (units >= 300L * 86400)
                {
                    days++;
                    units = 0;
                }
                Int32(days);
                Int32((int)units);
                break;
        }
    }

    /// <summary>How the stand-in stores a date and time: text that sorts and compares as the time does.</summary>
    public static string StoredDateTime(DateTime value) =>
        value.ToString(value.Millisecond == 0 ? "yyyy-MM-dd'T'HH:mm:ss" : "yyyy-MM-dd'T'HH:mm:ss.fff", CultureInfo.InvariantCulture);

    public static DateTime FromTds(int days, uint units) =>
        Epoch.AddDays(days).AddMilliseconds(Math.Round(units * 10 / 3.0));
}

/// <summary>Reads the procedure and the parameters of an RPC request.</summary>
public sealed class ParameterReader
{
    readonly byte[] _data;
    int _position;

    public ParameterReader(byte[] data, int position)
    {
        _data = data;
        _position = position;
    }

    /// <summary>
    /// Reading stops at the first batch flag byte, so only the first RPC of a request is read,
    /// unlike SQL Server, which runs each RPC the request holds.
    /// </summary>
    public bool AtEnd => _position >= _data.Length || _data[_position] == 0x80 || _data[_position] == 0xFF;

    public void Skip(int count) => _position += count;

    byte Byte() => _data[_position++];

    int UInt16()
    {
        int value = BitConverter.ToUInt16(_data, _position);
        _position += 2;
        return value;
    }

    byte[] Take(int count)
    {
        var value = new byte[count];
        Array.Copy(_data, _position, value, 0, count);
        _position += count;
        return value;
    }

    string Chars(int count) => Encoding.Unicode.GetString(Take(count * 2));

    public string ProcedureName()
    {
        int length = UInt16();
        if (length != 0xFFFF)
            return Chars(length);
        int id = UInt16();
        // Only procedure id 10 is named; the other well-known ids, such as those of the sp_cursor
        // procedures, become a name that HandleRpc rejects, whereas SQL Server runs them.
        return id == 10 ? "sp_executesql" : $"procedure id {id}";
    }

    public KeyValuePair<string, object> Parameter()
    {
        string name = Chars(Byte());
        Skip(1); // status flags
        byte type = Byte();
        object value;
        switch (type)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6F: // INTN BITN FLTN DATETIMN
                Skip(1);
                value = Fixed(type, Byte());
                break;
            case 0xE7: case 0xEF: // NVARCHAR NCHAR
            case 0xA5: case 0xAD: // VARBINARY BINARY
            {
                int maxLength = UInt16();
                bool text = type != 0xA5 && type != 0xAD;
                if (text)
                    Skip(5); // collation
                byte[] bytes = maxLength == 0xFFFF ? PartiallyLengthPrefixed() : Variable();
                value = bytes == null || !text ? bytes : Encoding.Unicode.GetString(bytes);
                break;
            }
            default:
                // Parameters of other types, such as varchar, decimal or uniqueidentifier, throw
                // here, whereas SQL Server accepts them.
                throw new NotSupportedException($"parameter {name}: TDS type 0x{type:X2} is not supported");
        }
        return new KeyValuePair<string, object>(name, value);
    }

    byte[] Variable()
    {
        int length = UInt16();
        return length == 0xFFFF ? null : Take(length);
    }

    byte[] PartiallyLengthPrefixed()
    {
        ulong total = BitConverter.ToUInt64(_data, _position);
        _position += 8;
        if (total == ulong.MaxValue)
            return null;
        var value = new MemoryStream();
        while (true)
        {
            int chunk = BitConverter.ToInt32(_data, _position);
            _position += 4;
            if (chunk == 0)
                return value.ToArray();
            value.Write(Take(chunk));
        }
    }

    object Fixed(byte type, int length)
    {
        if (length == 0)
            return null;
        byte[] bytes = Take(length);
        switch (type)
        {
            case 0x26:
                return length == 1 ? bytes[0] : length == 2 ? BitConverter.ToInt16(bytes) : length == 4 ? BitConverter.ToInt32(bytes) : BitConverter.ToInt64(bytes);
            case 0x68:
                return bytes[0] != 0 ? 1L : 0L;
            case 0x6D:
                return length == 4 ? BitConverter.ToSingle(bytes) : BitConverter.ToDouble(bytes);
            default:
                return TokenWriter.StoredDateTime(length == 4
                    ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(bytes, 0)).AddMinutes(BitConverter.ToUInt16(bytes, 2))
                    : TokenWriter.FromTds(BitConverter.ToInt32(bytes, 0), BitConverter.ToUInt32(bytes, 4)));
        }
    }
}
