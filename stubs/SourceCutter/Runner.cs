// Stands in for the generator host's part in a run: loads one plug-in folder's assembly, builds the
// host objects from a project file and calls the plug-in's generateCode for one table or item.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using SourceCutter.Models;

namespace SourceCutter
{
	public class Runner
	{
		// The output file's extension names the language of the run; other files (markup) take the
		// project's Language attribute.
		static readonly Dictionary<string, string> languages = new Dictionary<string, string>
		{
			{ ".cs", ProgrammingLanguages.CSharp }, { ".vb", ProgrammingLanguages.VisualBasicDotNet },
			{ ".java", ProgrammingLanguages.Java }, { ".jsp", ProgrammingLanguages.Java },
			{ ".xml", ProgrammingLanguages.Java }, { ".properties", ProgrammingLanguages.Java },
		};

		static Runner()
		{
			// The plug-ins don't ship the host: their reference to it resolves to this assembly.
			AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
				new AssemblyName(e.Name).Name == "SourceCutter" ? typeof(Runner).Assembly : null;
		}

		public static void Run(string projectFile, string pluginFolder, string item, string outputFile)
		{
			string folder = Path.GetFileName(Path.GetFullPath(pluginFolder).TrimEnd('/', '\\'));
			Assembly plugin = Assembly.LoadFrom(Path.Combine(pluginFolder, "bin", folder + ".dll"));
			Type generator = plugin.GetTypes().First(t => GeneratorInterface(t) != null);
			MethodInfo generateCode = GeneratorInterface(generator).GetMethod("generateCode");

			string extension = Path.GetExtension(outputFile).ToLowerInvariant();
			string language = languages.ContainsKey(extension) ? languages[extension] : null;
			SourceCutterProject project = ProjectReader.Read(projectFile, language);

			List<object> args = new List<object>();
			foreach (ParameterInfo parameter in generateCode.GetParameters())
			{
				Type type = parameter.ParameterType;
				if (type == typeof(string))
					args.Add(outputFile);
				else if (type == typeof(SourceCutterProject))
					args.Add(project);
				else if (type == typeof(SourceCutterApplication))
					args.Add(new SourceCutterApplication());
				else if (typeof(ProjectItemParams).IsAssignableFrom(type))
					args.Add(project.ProjectItems.First(p => type.IsInstanceOfType(p) && p.ClassName == item));
				else
				{
					TableConfiguration config = project.TableConfigurations.First(c => c.Table.Name == item || c.Model.ClassName == item);
					args.Add(typeof(TableConfiguration).GetFields().First(f => f.FieldType == type).GetValue(config));
				}
			}
			generateCode.Invoke(Activator.CreateInstance(generator), args.ToArray());
		}

		static Type GeneratorInterface(Type type)
		{
			return type.GetInterfaces().FirstOrDefault(i => i.Namespace == "SourceCutter.Generators");
		}
	}
}
