/*
 * Loads tables of int, long, float and double constants from a manifest resource and hands them
 * out by index, and rebuilds typed arrays from byte blobs. The table is built once, when
 * ArrayTable's static constructor runs on first use, and lives for the rest of the process. The
 * resource name comes from GetResourceName, which XORs a fixed char array with NameMask. Both the
 * resource stream and each blob are passed through ResourceStreams.ep before a BinaryReader reads
 * them. Section counts are XORed with per-section masks, int and long values are XORed too, and
 * float and double values are read as stored.
 */
#pragma warning disable
using System;
using System.IO;
using System.Reflection;

internal class ResourceLoader
{
  private const int NameMask = 115;

  public static int GetInt(int index)
  {
    // A bad index throws IndexOutOfRangeException. If this section's count decoded to zero or
    // less, the array was never created, so any lookup throws NullReferenceException; the other
    // three getters behave the same way.
    return ArrayTable.Instance.Int32Values[index];
  }

  public static long GetLong(int index)
  {
    return ArrayTable.Instance.Int64Values[index];
  }

  public static float GetFloat(int index)
  {
    return ArrayTable.Instance.SingleValues[index];
  }

  public static double GetDouble(int index)
  {
    return ArrayTable.Instance.DoubleValues[index];
  }

  public static Array DeserializeArray(byte[] data)
  {
    // The using block disposes the wrapped stream once the array has been read.
    using (Stream stream = ResourceStreams.ep(new MemoryStream(data)))
    {
      return ArrayTable.ReadArray(stream);
    }
  }

  public static string GetResourceName()
  {
    char[] chars = "\u001E\u001B=4".ToCharArray();
    int i = chars.Length;
    // Each char is XORed with NameMask on its own, so walking from the last char to the first
    // gives the same result as walking forward.
    while (--i >= 0)
    {
      chars[i] = (char)(chars[i] ^ NameMask);
    }
    return new string(chars);
  }

  private delegate string NameProvider();

  private sealed class ArrayTable
  {
    private const int Int32CountMask = 331847928;

    private const int Int32ValueMask = 506083863;

    private const int Int64CountMask = 840056977;

    private const long Int64ValueMask = 1387422248L;

    private const int SingleCountMask = 1700407943;

    private const int DoubleCountMask = 749740433;

    private const int ArrayCountMask = 1595553612;

    private const byte ByteArrayKind = 1;

    private const byte CharArrayKind = 2;

    private static readonly NameProvider nameProvider;

    public static readonly ArrayTable Instance;

    internal int[] Int32Values;

    internal long[] Int64Values;

    internal float[] SingleValues;

    internal double[] DoubleValues;

    static ArrayTable()
    {
      // nameProvider must be assigned before Instance, because the private constructor invokes it
      // to find the resource.
      nameProvider = new NameProvider(ResourceLoader.GetResourceName);
      Instance = new ArrayTable();
    }

    private ArrayTable()
    {
      Stream stream = ResourceStreams.ep(Assembly.GetExecutingAssembly().GetManifestResourceStream(nameProvider.Invoke()));
      this.Load(stream);
    }

    private void Load(Stream stream)
    {
      BinaryReader reader = new BinaryReader(stream);

      // A count that decodes to zero or less skips this section and leaves the field null. The
      // next section's count is still read from the following bytes.
      int count = reader.ReadInt32() ^ Int32CountMask;
      if (count > 0)
      {
        Int32Values = new int[count];
        // Slots are filled from last to first, so the first stored value lands at the highest
        // index. For example, a count of 3 reads into [2], then [1], then [0].
        while (--count >= 0)
        {
          Int32Values[count] = reader.ReadInt32() ^ Int32ValueMask;
        }
      }

      count = reader.ReadInt32() ^ Int64CountMask;
      if (count > 0)
      {
        Int64Values = new long[count];
        while (--count >= 0)
        {
          Int64Values[count] = reader.ReadInt64() ^ Int64ValueMask;
        }
      }

      count = reader.ReadInt32() ^ SingleCountMask;
      if (count > 0)
      {
        SingleValues = new float[count];
        while (--count >= 0)
        {
          // Float and double values have no value mask, unlike the int and long sections.
          SingleValues[count] = reader.ReadSingle();
        }
      }

      count = reader.ReadInt32() ^ DoubleCountMask;
      if (count > 0)
      {
        DoubleValues = new double[count];
        while (--count >= 0)
        {
          DoubleValues[count] = reader.ReadDouble();
        }
      }
    }

    internal static Array ReadArray(Stream stream)
    {
      BinaryReader reader = new BinaryReader(stream);
      // The type name is always read, even for kinds 1 and 2, which don't use it.
      int count = reader.ReadInt32() ^ ArrayCountMask;
      string typeName = reader.ReadString();
      byte kind = reader.ReadByte();

      if (kind == ByteArrayKind)
      {
        byte[] bytes = new byte[count];
        reader.Read(bytes, 0, count);
        return bytes;
      }

      if (kind == CharArrayKind)
      {
        return reader.ReadChars(count);
      }

      // Passing true to Type.GetType makes an unresolvable type name throw instead of returning
      // null.
      Array array = Array.CreateInstance(Type.GetType(typeName, true), count);
      ReadElements(kind, array, count, reader);
      return array;
    }

    /// <summary>
    /// Kind codes 3 to 13 each select one BinaryReader primitive. Each value is boxed and stored
    /// with Array.SetValue, so it must fit the array's element type.
    /// </summary>
    private static void ReadElements(byte kind, Array array, int count, BinaryReader reader)
    {
      for (int i = 0; i < count; i++)
      {
        object value;
        switch (kind)
        {
          case 3:
            value = reader.ReadBoolean();
            break;

          case 4:
            value = reader.ReadDouble();
            break;

          case 5:
            value = reader.ReadInt16();
            break;

          case 6:
            value = reader.ReadInt32();
            break;

          case 7:
            value = reader.ReadInt64();
            break;

          case 8:
            value = reader.ReadSByte();
            break;

          case 9:
            value = reader.ReadSingle();
            break;

          case 10:
            value = reader.ReadUInt16();
            break;

          case 11:
            value = reader.ReadUInt32();
            break;

          case 12:
            value = reader.ReadUInt64();
            break;

          case 13:
            value = reader.ReadDecimal();
            break;

          default:
            // An unknown kind only surfaces here. With a count of 0 the loop never runs, and an
            // empty array comes back without an error.
            throw new InvalidOperationException();
        }
        array.SetValue(value, i);
      }
    }
  }
}
