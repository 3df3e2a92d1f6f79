/*
 * Reads every length-prefixed string in a manifest resource into a dictionary when StringTable
 * first initialises, then serves them by key. Each key is the string's starting byte offset plus
 * OffsetBias, XORed with OffsetMask. The resource name comes from DecodeString(ResourceKey).
 */
#pragma warning disable
using System.Collections.Generic;
using System.IO;
using System.Reflection;

internal sealed class ResourceStrings
{
  private const int CharMask = 100;

  public static string GetResourceString(int index)
  {
    return StringTable.Instance.Lookup(index);
  }

  public static string DecodeString(int key)
  {
    char[] chars = "'\u00063\0".ToCharArray();
    int i = chars.Length;
    while (--i >= 0)
    {
      chars[i] = (char)(chars[i] ^ CharMask ^ key);
    }
    return new string(chars);
  }

  private delegate string StringDecoder(int index);

  private sealed class StringTable
  {
    private const int ResourceKey = 0;

    private const int OffsetBias = 77;

    private const int OffsetMask = 17619;

    private static readonly StringDecoder decoder;

    public static readonly StringTable Instance;

    private Dictionary<int, string> strings;

    private StringTable()
    {
      Stream stream = ResourceStreams.ep(Assembly.GetExecutingAssembly().GetManifestResourceStream(decoder.Invoke(ResourceKey)));
      BinaryReader reader = new BinaryReader(stream);
      strings = new Dictionary<int, string>();
      long length = stream.Length;
      while (stream.Position < length)
      {
        // The key is taken from the position before the read. For example, a string at offset 0
        // gets key (0+77)^17619 = 17566. Distinct offsets always give distinct keys, so Add never
        // meets a duplicate.
        strings.Add(((int)stream.Position + OffsetBias) ^ OffsetMask, reader.ReadString());
      }
    }

    public string Lookup(int index)
    {
      // A key that matches no string offset throws KeyNotFoundException.
      return this.strings[index];
    }

    static StringTable()
    {
      // decoder must be assigned before Instance, because the constructor invokes it.
      decoder = new StringDecoder(ResourceStrings.DecodeString);
      Instance = new StringTable();
    }
  }
}
