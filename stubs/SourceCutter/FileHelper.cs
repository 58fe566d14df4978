// Stands in for the generator host's file helper: user code sections, the hand-written parts of a
// generated file that are read back from the existing file and written again on regeneration.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using SourceCutter.Models;

namespace SourceCutter
{
	public class FileHelper
	{
		const string Begin = "BEGIN USER CODE: ";
		const string End = "END USER CODE: ";
		static readonly Regex BeginLine = new Regex(Regex.Escape(Begin) + @"(.+?)\s*(-->)?\s*$");

		// The markers are found whatever comment wraps them, so the language is not needed here.
		public static Dictionary<string, string> GetUserCodeSections(string path, ProgrammingLanguage language)
		{
			Dictionary<string, string> sections = new Dictionary<string, string>();
			if (!File.Exists(path))
				return sections;
			string name = null;
			StringBuilder body = null;
			foreach (string line in File.ReadAllLines(path))
			{
				if (name == null)
				{
					Match match = BeginLine.Match(line);
					if (match.Success)
					{
						name = match.Groups[1].Value;
						body = new StringBuilder();
					}
				}
				else if (line.Contains(End + name))
				{
					sections[name] = body.ToString();
					name = null;
				}
				else
					body.Append(line).Append(Environment.NewLine);
			}
			return sections;
		}

		// language is the model's ProgrammingLanguage, "property" for a .properties file, or null
		// for markup (ASCX, master pages, JSP, XML).
		public static string WriteUserCodeSection(string name, object language, SourceCutterApplication app)
		{
			string open, close = "";
			ProgrammingLanguage programmingLanguage = language as ProgrammingLanguage;
			if (programmingLanguage != null)
				open = programmingLanguage.Id == ProgrammingLanguages.VisualBasicDotNet ? "' " : "// ";
			else if ("property".Equals(language))
				open = "# ";
			else
			{
				open = "<!-- ";
				close = " -->";
			}
			string body;
			if (app.ExistingUserCodeSections == null || !app.ExistingUserCodeSections.TryGetValue(name, out body))
				body = "";
			return open + Begin + name + close + Environment.NewLine + body + open + End + name + close;
		}
	}
}
