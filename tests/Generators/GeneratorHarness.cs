using System;
using System.IO;
using Xunit;

namespace Tests.Generators
{
	// Runs one plug-in folder through the SourceCutter runner on the sample project.
	static class GeneratorHarness
	{
		static readonly string Root = FindRoot();
		public static readonly string Sample = Path.Combine(Root, "stubs", "SourceCutter", "sample", "Northwind.xml");

		static string FindRoot()
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "IxlaZo.sln")))
				dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
			return dir;
		}

		public static string PluginFolder(string number)
		{
			return Directory.GetDirectories(Root, number + "_*")[0];
		}

		// extension names the language of the run (".cs", ".vb", ".java", ...)
		public static string Generate(string number, string item, string extension, string project = null)
		{
			string output = Path.Combine(Path.GetTempPath(), "gen-" + Guid.NewGuid().ToString("N") + extension);
			try
			{
				SourceCutter.Runner.Run(project ?? Sample, PluginFolder(number), item, output);
				return File.ReadAllText(output);
			}
			finally
			{
				File.Delete(output);
			}
		}

		// Each line must stand in the output; a line starting with "!" must not.
		public static void AssertWrites(string number, string item, string extension, string[] lines)
		{
			string code = Generate(number, item, extension);
			foreach (string line in lines)
			{
				if (line.StartsWith("!"))
					Assert.DoesNotContain(line.Substring(1), code);
				else
					Assert.Contains(line, code);
			}
		}
	}
}
