// Entry point of the stand-ins assembly: starts the stand-in services named on the command line.
namespace QuaviRio.Stubs
{
	internal static class Program
	{
		private static void Main(string[] args)
		{
		}
	}
}
