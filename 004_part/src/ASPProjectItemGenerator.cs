/*
 * Writes an ASP.NET user control (.ascx) whose body is a one-row table of links, with one cell for
 * each included model that has a table configuration with ASP settings. Before the file is
 * overwritten, the user code sections read from it by FileHelper.GetUserCodeSections are stored on
 * app.
 */
using System.IO;
using SourceCutter;
using SourceCutter.Generators;
using SourceCutter.Models;

public class ASPProjectItemGenerator : IAspProjectItemGenerator
{
	public void generateCode(AspProjectItemParams projectItem, string outputFilePath, SourceCutterProject project, SourceCutterApplication app)
	{
		// This must run before the StreamWriter is opened, because that constructor truncates the
		// existing file.
		app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, projectItem.ProgrammingLanguage);

		StreamWriter writer = new System.IO.StreamWriter(outputFilePath);
		try
		{
			writer.Write(@"<%@ Control Language=""");
			// Any language other than Visual Basic .NET is written as "c#".
			writer.Write(projectItem.ProgrammingLanguage.Id == ProgrammingLanguages.VisualBasicDotNet ? "vb" : "c#");
			writer.Write(@""" AutoEventWireup=""false"" Codebehind=""");
			writer.Write(projectItem.ClassName);
			writer.Write(".ascx.");
			writer.Write(projectItem.ProgrammingLanguage.FileExtension);
			writer.Write(@""" Inherits=""");
			writer.Write(NameHelper.getFullClassName(project.DefaultNamespace, projectItem.Namespace, projectItem.ClassName));
			writer.WriteLine(@""" TargetSchema=""http://schemas.microsoft.com/intellisense/ie5"" %>");
			writer.WriteLine(@"<table>");
			writer.WriteLine("\t<tr>");
			TableConfiguration tc;
			ModelParams mp;
			AspParams asp;
			foreach (ProjectItemModel model in projectItem.ProjectItemModels)
			{
				if (model.IsIncluded)
				{
					tc = project.TableConfigurations.FindByModelName(model.ModelName);
					// Models with no configuration or no ASP settings get no cell.
					if (tc != null && tc.Asp != null)
					{
						asp = tc.Asp;
						mp = tc.Model;
						// The search page takes precedence over the list page, and a model with
						// neither flag set gets no cell.
						if (asp.IncludeSearch)
						{
							writer.Write("\t\t\t\t<td><a href=\"");
							writer.Write(asp.SearchWebPageName);
							writer.Write(@".aspx"">");
							writer.Write(NameHelper.convertCodeNameToDisplayLabelName(mp.ClassNamePlural));
							writer.WriteLine(@"</a></td>");
						}
						else if (asp.IncludeList)
						{
							writer.Write("\t\t\t\t<td><a href=\"");
							writer.Write(asp.ListWebPageName);
							writer.Write(@".aspx"">");
							writer.Write(NameHelper.convertCodeNameToDisplayLabelName(mp.ClassNamePlural));
							writer.WriteLine(@"</a></td>");
						}
					}
				}
			}
			writer.WriteLine("\t</tr>");
			writer.WriteLine(@"</table>");
		}
		finally
		{
			// The finally block closes the file even when a write throws.
			writer.Close();
		}
	}
}
