/*
 * Encrypts every .xml file in the root's Xml folder into a .bytes file in the root's Encrypt
 * folder, naming each by the CRC32B checksum of its file name, then writes a .packed marker
 * stamped with the UTC time.
 */
using System;
using System.IO;

public static class Program
{
    public static int Main(string[] args)
    {
        string root = args.Length > 0 ? args[0] : "src/Assets/Resources";
        string outDir = Path.Combine(root, "Encrypt");
        Directory.CreateDirectory(outDir);
        foreach (string xml in Directory.GetFiles(Path.Combine(root, "Xml"), "*.xml"))
        {
            // Only the file name feeds the checksum, so the same name under another root gives the
            // same output name.
            uint crc = CRC32B.ChecksumToUint32(Path.GetFileName(xml));
            File.WriteAllBytes(Path.Combine(outDir, crc + ".bytes"), AES256.EncryptStringToByte(File.ReadAllText(xml)));
        }
        File.WriteAllText(Path.Combine(outDir, ".packed"), DateTime.UtcNow.ToString("o"));
        return 0;
    }
}
