/*
 * Loads four number tables (ints, longs, floats, doubles) once from an embedded assembly resource
 * and returns their entries by index. It also rebuilds typed arrays from byte blobs. The resource
 * name comes from DecryptString through a delegate held by the nested singleton, and that
 * singleton reads every table when it is first used. In the stream, all four counts and every int
 * and long value are XOR-masked with fixed constants, while float and double values are stored as
 * they are.
 */
using System;
using System.IO;
using System.Reflection;

internal class ResourceDataLoader
{
    private sealed class EmbeddedArrays
    {
        private static readonly NameProvider resourceName;
        public static readonly EmbeddedArrays Instance;
        internal int[] Ints;
        internal long[] Longs;
        internal float[] Floats;
        internal double[] Doubles;
        static EmbeddedArrays()
        {
            // This must run before Instance is created, because the private constructor calls
            // resourceName to find the resource.
            resourceName = new NameProvider(ResourceDataLoader.DecryptString);
            Instance = new EmbeddedArrays();
        }
        private EmbeddedArrays()
        {
            Stream stream = ResourceStreams.ep(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName()));
            this.LoadArrays(stream);
        }
        /// <summary>
        /// Reads four sections in a fixed order, each a masked count followed by that many values.
        /// A count of zero or less skips the section and leaves its array null.
        /// </summary>
        private void LoadArrays(Stream ctx)
        {
            BinaryReader binaryReader = new BinaryReader(ctx);
            int num2 = binaryReader.ReadInt32() ^ 192349607;
            if (num2 > 0)
            {
                this.Ints = new int[num2];
                // Fills from the last index down, so with a count of 3 the stream's values land at
                // indices 2, 1 and 0 in that order.
                while ((num2 = num2 - 1) >= 0)
                {
                    this.Ints[num2] = binaryReader.ReadInt32() ^ 991481731;
                }
            }
            num2 = binaryReader.ReadInt32() ^ 13718863;
            if (num2 > 0)
            {
                this.Longs = new long[num2];
                while ((num2 = num2 - 1) >= 0)
                {
                    this.Longs[num2] = binaryReader.ReadInt64() ^ 1100940724;
                }
            }
            num2 = binaryReader.ReadInt32() ^ 439914668;
            if (num2 > 0)
            {
                this.Floats = new float[num2];
                while ((num2 = num2 - 1) >= 0)
                {
                    this.Floats[num2] = binaryReader.ReadSingle();
                }
            }
            num2 = binaryReader.ReadInt32() ^ 27390445;
            if (num2 > 0)
            {
                this.Doubles = new double[num2];
                while ((num2 = num2 - 1) >= 0)
                {
                    this.Doubles[num2] = binaryReader.ReadDouble();
                }
            }
        }
        /// <summary>
        /// The layout is a masked length, a type name, a tag byte, then the payload. The type name
        /// is always read to move the stream forward, even though tags 1 and 2 do not use it.
        /// </summary>
        internal static Array ReadObject(Stream ctx)
        {
            BinaryReader binaryReader = new BinaryReader(ctx);
            int num = binaryReader.ReadInt32() ^ 123320826;
            string type = binaryReader.ReadString();
            byte b = binaryReader.ReadByte();
            if (b == 1)
            {
                byte[] array = new byte[num];
                binaryReader.Read(array, 0, num);
                return array;
            }
            if (b == 2)
            {
                return binaryReader.ReadChars(num);
            }
            // Because throwOnError is true, Type.GetType throws when the name cannot be resolved.
            Array result = Array.CreateInstance(Type.GetType(type, true), num);
            FillArray(b, result, num, binaryReader);
            return result;
        }
        /// <summary>
        /// The tag picks the reader call used for every element. A tag outside 3 to 13 throws
        /// InvalidOperationException on the first element, but a count of zero returns without ever
        /// checking the tag.
        /// </summary>
        private static void FillArray(byte type, Array res, int count, BinaryReader reader)
        {
            for (int num = 0; num < count; num++)
            {
                object value;
                switch (type)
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
                        throw new InvalidOperationException();
                }
                // Each value read must be storable in the element type of the array built from the
                // type name, or SetValue throws.
                res.SetValue(value, num);
            }
        }
    }
    private delegate string NameProvider();
    /// <summary>
    /// Reads from the table loaded on first access. A section that had a count of zero or less
    /// leaves its array null, so any call for that table then throws.
    /// </summary>
    public static int GetInt32Element(int ctx)
    {
        return EmbeddedArrays.Instance.Ints[ctx];
    }
    public static long GetInt64Element(int ctx)
    {
        return EmbeddedArrays.Instance.Longs[ctx];
    }
    public static float GetSingleElement(int ctx)
    {
        return EmbeddedArrays.Instance.Floats[ctx];
    }
    public static double GetDoubleElement(int ctx)
    {
        return EmbeddedArrays.Instance.Doubles[ctx];
    }
    public static Array DeserializeArray(byte[] ctx)
    {
        // The using block disposes the stream returned by ResourceStreams.ep once ReadObject has
        // finished.
        using (Stream stream = ResourceStreams.ep(new MemoryStream(ctx)))
        {
            return EmbeddedArrays.ReadObject(stream);
        }
    }
    public static string DecryptString()
    {
        // Each character is XORed with 103 in place, from back to front, to produce the resource
        // name.
        char[] array = "4\u000F0/\u0016".ToCharArray();
        int num2 = array.Length;
        while ((num2 = num2 - 1) >= 0)
        {
            array[num2] = (char)(array[num2] ^ 103);
        }
        return new string(array);
    }
}
