/*
 * Writes an ASP.NET control file whose markup holds a page header and a top navigation bar, with
 * one link for each included model. User code sections are first taken from the existing file into
 * app and then written back at named points in the new output. The markup is written in sequence,
 * and the loop over project item models builds the menu row between the "premenu" and "postmenu"
 * sections.
 */
using System.IO;
using SourceCutter.Models;
using SourceCutter;

public class ASPProjectItemGenerator : SourceCutter.Generators.IAspProjectItemGenerator {
	public void generateCode(AspProjectItemParams projectItem, string outputFilePath, SourceCutterProject project, SourceCutterApplication app) {
		// This must run before the StreamWriter is opened, because StreamWriter(path) replaces any
		// existing file contents, so anything read from outputFilePath has to be read first.
		app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, projectItem.ProgrammingLanguage);
		StreamWriter output = new StreamWriter(outputFilePath);
		try {
		output.Write("<%@ Control Language=\"");
		// Only the VisualBasicDotNet id gives "vb"; every other language id gives "c#".
		output.Write(projectItem.ProgrammingLanguage.Id == ProgrammingLanguages.VisualBasicDotNet ? "vb" : "c#");
		output.Write("\" AutoEventWireup=\"false\" Codebehind=\"");
		// Codebehind is ClassName, a dot, then FileExtension; for example "Header" and "cs" give
		// "Header.cs".
		output.Write(projectItem.ClassName);
		output.Write(".");
		output.Write(projectItem.ProgrammingLanguage.FileExtension);
		output.Write("\" Inherits=\"");
		output.Write(NameHelper.getFullClassName(project.DefaultNamespace,projectItem.Namespace,projectItem.ClassNameNoExtension));
		output.WriteLine("\" TargetSchema=\"http://schemas.microsoft.com/intellisense/ie5\" %>");
		output.WriteLine("<html>");
		output.WriteLine("	<head>");
		output.WriteLine("		<meta http-equiv=\"PRAGMA\" content=\"NO-CACHE\">");
		output.Write("		<title>");
		output.Write(NameHelper.convertCodeNameToDisplayLabelName(project.Name));
		output.WriteLine("</title>");
		output.WriteLine("		<link href=\"styles.css\" rel=\"stylesheet\" type=\"text/css\">");
		output.WriteLine("		<link href=\"templateStyles.css\" rel=\"stylesheet\" type=\"text/css\">");
		output.WriteLine("	</head>");
		output.WriteLine("	<body topmargin=\"0\" leftmargin=\"0\" rightmargin=\"0\">");
		output.WriteLine("		<!-- Begin Table -->");
		output.WriteLine("		<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" width=\"100%\">");
		output.WriteLine(FileHelper.WriteUserCodeSection("preheader", null, app));
		output.WriteLine("			<!-- Header -->");
		output.WriteLine("			<tr>");
		output.WriteLine("				<td class=\"topSeparator\">");
		output.WriteLine("				</td>");
		output.WriteLine("			</tr>");
		output.WriteLine("			<!-- Top Navigation-->");
		output.WriteLine("			<tr>");
		output.WriteLine("				<td background=\"navigationBackground.gif\">");
		output.WriteLine("					<table class=\"horizontalMenu\">");
		output.WriteLine("						<tr>");
		output.WriteLine("							<td width=\"20px\" align=\"right\">|</td>");
		output.WriteLine(FileHelper.WriteUserCodeSection("premenu", null, app));
		// A model gets a link only if it is included, has a matching table configuration and that
		// configuration has Asp params. The search page wins over the list page, and a model with
		// neither page gets no link. Each link is followed by a "|" separator cell.
		foreach (ProjectItemModel model in projectItem.ProjectItemModels) {
			if(model.IsIncluded) {
				TableConfiguration config = project.TableConfigurations.FindByModelName(model.ModelName);
				if(config!=null && config.Asp!=null) {
					AspParams modelProjectItem = config.Asp;
					ModelParams modelModel = config.Model;
					if(modelProjectItem.IncludeSearch) {
						output.Write("							<td><a href=\"");
						output.Write(modelProjectItem.SearchWebPageName);
						output.Write(".aspx\">");
						output.Write(NameHelper.convertCodeNameToDisplayLabelName(modelModel.ClassNamePlural));
						output.WriteLine("</a></td><td>|</td>");
					} else if(modelProjectItem.IncludeList) {
						output.Write("							<td><a href=\"");
						output.Write(modelProjectItem.ListWebPageName);
						output.Write(".aspx\">");
						output.Write(NameHelper.convertCodeNameToDisplayLabelName(modelModel.ClassNamePlural));
						output.WriteLine("</a></td><td>|</td>");
					}
				}
			}
		}
		output.WriteLine(FileHelper.WriteUserCodeSection("postmenu", null, app));
		output.WriteLine("						</tr>");
		output.WriteLine("					</table>");
		output.WriteLine("				</td>");
		output.WriteLine("			</tr>");
		output.WriteLine("			<!-- End Navigation -->");
		output.WriteLine("		<tr>");
		output.WriteLine("				<td>");
		output.WriteLine("					<table border=\"0\" cellpadding=\"10\" cellspacing=\"0\" align=\"center\">");
		output.WriteLine("						<tr>");
		output.WriteLine("							<td>");
		output.WriteLine("								<!-- Content -->");
		} finally {
			// Closing in finally releases the file even when a write throws.
			output.Close();
		}
	}
}
