/*
 * Reduces a string to 7-bit ASCII by round-tripping it through UTF-8; each non-ASCII character
 * becomes '?', so "café" yields "caf?".
 */
using System;
using System.Text;

namespace Common.Utility
{
    public static class EncodingHelper
    {
        public static string ConvertToASCII(string value)
        {
            byte[] unicodeBytes       = Encoding.UTF8.GetBytes(value);
            byte[] asciiBytes         = Encoding.Convert(Encoding.UTF8, Encoding.ASCII, unicodeBytes);
            
            return Encoding.ASCII.GetString(asciiBytes);
        }
    }
}
