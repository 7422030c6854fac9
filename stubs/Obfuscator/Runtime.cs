// Stand-in for the obfuscator runtime: its string decoder, its start-up call and the stream
// that reads embedded assemblies. Nothing is decoded or decrypted: strings are placeholder
// tokens made from their numbers, and bytes pass through unchanged.
using System.IO;

namespace G8P716YXoYGIMWpPcOM
{
	public static class eravZIYaN3RR2HwMKfX
	{
		public static string qcC1JTe9lc(int id) => QuaviRio.StringTables.StringLookup.FWl1mr5TH8(id);

		public static byte[] U7u1PF9Amh(byte[] data) => data;

		/// <summary>Reads the embedded stream as it is.</summary>
		public sealed class sQjYjiSmTJ0ruh5QJiA
		{
			private readonly Stream inner;

			public sQjYjiSmTJ0ruh5QJiA(Stream stream)
			{
				inner = stream;
			}

			public Stream XD9uVJjvJd() => inner;

			public int Fu3EaXXqJg(byte[] buffer, int offset, int count)
			{
				int total = 0;
				int n;
				while (total < count && (n = inner.Read(buffer, offset + total, count - total)) > 0)
					total += n;
				return total;
			}

			public void YgoEYpI7e0() => inner.Close();
		}
	}
}

namespace i55cQ8SY7L6AQx9PZQ4
{
	public static class gpeXJkSQXcT6S4dIpxT
	{
		public static void qYYhwM4zx8O7V()
		{
		}
	}
}
