/*
 * Computes the standard reflected CRC-32 (polynomial 0xEDB88320) of a string's UTF-8 bytes, using
 * a 256-entry table built once at type load.
 */
using System.Text;

public static class CRC32B
{
    static readonly uint[] _table = MakeTable();

    static uint[] MakeTable()
    {
        uint[] table = new uint[256];
        for (uint i = 0; i < 256; ++i)
        {
            uint c = i;
            for (int k = 0; k < 8; ++k)
            {
                c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
            }
            table[i] = c;
        }
        return table;
    }

    public static uint ChecksumToUint32(string text)
    {
        uint crc = 0xFFFFFFFFu;
        foreach (byte b in Encoding.UTF8.GetBytes(text))
        {
            crc = _table[(crc ^ b) & 0xFF] ^ (crc >> 8);
        }
        return ~crc;
    }

    public static int Checksum(string text)
    {
        // Reinterprets the bits, so checksums at or above 0x80000000 come back negative; for
        // example, 0xFFFFFFFF gives -1.
        return unchecked((int)ChecksumToUint32(text));
    }
}
