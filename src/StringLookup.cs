/*
 * Maps integer keys to strings that are read once from an embedded resource, on the first
 * GetString call. Each key is derived from the byte offset where its string starts, so callers
 * must pass keys that match that layout. An unknown key makes Lookup throw KeyNotFoundException.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;

internal static class StringLookup
{
    public static string GetString(int key)
    {
        return StringTable.Instance.Lookup(key);
    }

    public static string DecodeString(int key)
    {
        char[] chars = "ãüØÌ".ToCharArray();
        int index = chars.Length;

        while ((index = index - 1) >= 0)
        {
            chars[index] = (char)(chars[index] ^ 137 ^ key);
        }

        return new string(chars);
    }

    private sealed class StringTable
    {
        private static readonly StringDecoder decoder;

        public static readonly StringTable Instance;

        private Dictionary<int, string> strings;

        static StringTable()
        {
            decoder = new StringDecoder(DecodeString);
            Instance = new StringTable();
        }

        private StringTable()
        {
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(decoder.Invoke(0));

            this.strings = new Dictionary<int, string>();
            BinaryReader binaryReader = new BinaryReader(stream);
            long length = stream.Length;

            while (stream.Position < length)
            {
                // Each entry is a length-prefixed string read by BinaryReader.ReadString, and the
                // entry at offset 0 gets key 54 XOR 18380, which is 18426. Offsets only grow and
                // XOR with a constant is one-to-one, so keys never repeat and Add never throws on
                // duplicates.
                this.strings.Add(((int)stream.Position + 54) ^ 18380, binaryReader.ReadString());
            }
        }

        public string Lookup(int key)
        {
            return this.strings[key];
        }
    }

    private delegate string StringDecoder(int id);
}
