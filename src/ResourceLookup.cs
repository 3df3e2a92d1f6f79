/*
 * Serves numeric constants by index from four arrays that are read once, on first use, from an
 * embedded resource whose name GetText builds. Each accessor indexes directly, so an index past
 * the end throws. An index into a section whose count was not positive also throws, because that
 * array stays null.
 */
using System.IO;
using System.Reflection;

internal class ResourceLookup
{
	public static int GetInt32(int value) => ResourceTables.Instance.Ints[value];

	public static long GetInt64(int value) => ResourceTables.Instance.Longs[value];

	public static float GetSingle(int value) => ResourceTables.Instance.Floats[value];

	public static double GetDouble(int value) => ResourceTables.Instance.Doubles[value];

	/// <summary>
	/// Builds the resource name by XOR-ing each character of a literal with 121, working from the
	/// last character back.
	/// </summary>
	public static string GetText()
	{
		char[] array = "".ToCharArray();
		int num = array.Length;

		while ((num = num - 1) >= 0)
		{
			array[num] = (char)(array[num] ^ 121);
		}

		return new string(array);
	}

	private sealed class ResourceTables
	{
		private static readonly TextProvider textProvider;

		public static readonly ResourceTables Instance;

		internal int[] Ints;

		internal long[] Longs;

		internal float[] Floats;

		internal double[] Doubles;

		static ResourceTables()
		{
			// textProvider must be assigned before Instance because the ResourceTables constructor
			// invokes it, and swapping these lines would invoke a null delegate.
			textProvider = new TextProvider(GetText);
			Instance = new ResourceTables();
		}

		private ResourceTables()
		{
			Stream serializedData = Assembly.GetExecutingAssembly().GetManifestResourceStream(textProvider.Invoke());
			this.Load(serializedData);
		}

		/// <summary>
		/// Reads four sections in a fixed order: ints, longs, floats, doubles. Each section is a
		/// masked count followed by that many values. Ints and longs are unmasked with an XOR,
		/// while floats and doubles are read as stored.
		/// </summary>
		private void Load(Stream stream)
		{
			int num;
			BinaryReader binaryReader = new BinaryReader(stream);
			num = binaryReader.ReadInt32() ^ 1119145848;

			if (num > 0)
			{
				this.Ints = new int[num];

				// Fills from the last index down, so with a count of 3 the first stored value goes
				// to index 2 and the third to index 0.
				while ((num = num - 1) >= 0)
				{
					this.Ints[num] = binaryReader.ReadInt32() ^ 224766028;
				}
			}

			num = binaryReader.ReadInt32() ^ 740154693;

			if (num > 0)
			{
				this.Longs = new long[num];

				while ((num = num - 1) >= 0)
				{
					this.Longs[num] = binaryReader.ReadInt64() ^ 271087535;
				}
			}

			num = binaryReader.ReadInt32() ^ 1767202134;

			if (num > 0)
			{
				this.Floats = new float[num];

				while ((num = num - 1) >= 0)
				{
					this.Floats[num] = binaryReader.ReadSingle();
				}
			}

			num = binaryReader.ReadInt32() ^ 2131147943;

			if (num > 0)
			{
				this.Doubles = new double[num];

				while ((num = num - 1) >= 0)
				{
					this.Doubles[num] = binaryReader.ReadDouble();
				}
			}
		}
	}

	private delegate string TextProvider();
}
