// Stands in for the generator host's entry point: SourceCutter.exe <project file> <plug-in folder>
// <table or project item> <output file>
namespace SourceCutter
{
	class Program
	{
		static void Main(string[] args)
		{
			Runner.Run(args[0], args[1], args[2], args[3]);
		}
	}
}
