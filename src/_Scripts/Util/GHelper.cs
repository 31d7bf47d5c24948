/*
 * Small text helpers: XML inner text with a null node read as empty, string formatting that falls
 * back to the raw format string on a bad pattern, and a lowercase hex MD5 digest of UTF-8 text.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

public static partial class GHelper
{
    public static string XmlInnerTextOrEmpty(XmlNode node)
    {
        return null == node ? string.Empty : node.InnerText;
    }

    public static string TryStringFormat(string format, params object[] args)
    {
        try
        {
            return string.Format(format, args);
        }
        catch (FormatException)
        {
            return format;
        }
    }

    public static string HashMD5(string text)
    {
        byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(text));
        StringBuilder sb = new StringBuilder(32);
        foreach (byte b in hash)
        {
            sb.Append(b.ToString("x2"));
        }
        return sb.ToString();
    }
}
