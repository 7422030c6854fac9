// Stand-in for the obfuscator runtime: the string tables that hide the program's strings.
// Nothing is decoded: each lookup answers a placeholder token made from its number alone,
// the same token for the same number.

namespace QuaviRio.StringTables
{
	public static class StringLookup
	{
		public static string FWl1mr5TH8(int id) => "#" + id;

		public static string GetString(int id) => FWl1mr5TH8(id);

		public static string Get(int id) => FWl1mr5TH8(id);
	}
}

namespace StringTable
{
	public static class StringTable
	{
		public static string FWl1mr5TH8(int id) => QuaviRio.StringTables.StringLookup.FWl1mr5TH8(id);

		public static string Get(int id) => FWl1mr5TH8(id);
	}
}
