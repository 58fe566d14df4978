/*
 * Writes a Visual Basic code-behind file for an ASP.NET page to outputFilePath, wrapping it in a
 * Namespace block when the item has a namespace. Before the file is overwritten, the user code
 * sections it already holds are read into the application object. The class body written depends
 * on whether the project uses a master page.
 */
using SourceCutter.Models;
using SourceCutter.Generators;
using SourceCutter;
using System;
using System.IO;


public class ASPProjectItemCodeBehindGenerator : IAspProjectItemGenerator {
	public void generateCode(AspProjectItemParams projectItem, String outputFilePath, SourceCutterProject project, SourceCutterApplication app) {
		// This must run before the StreamWriter is created, because that constructor overwrites
		// the existing file and the sections would then be read from an empty file.
		app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, projectItem.ProgrammingLanguage);
		StreamWriter sw = new StreamWriter(outputFilePath);
		try {
			if (projectItem.Namespace != null) {
				sw.Write("Namespace ");
				sw.WriteLine(projectItem.Namespace);
			}
			// With a master page only an empty partial _Default class is written; otherwise a full
			// class with designer region and Page_Load stub is emitted.
			if (project.IsMasterPageUsed) {
				sw.WriteLine(@"");
				sw.WriteLine(@"Partial Class _Default");
				sw.WriteLine(@"    Inherits System.Web.UI.Page");
				sw.WriteLine(@"");
				sw.WriteLine(@"End Class");
			} else {
				sw.WriteLine(@"Public Class _Default");
				sw.WriteLine(@"    Inherits IxlaZo.Web.AspTemplate");
				sw.WriteLine(@"");
				sw.WriteLine(@"#Region "" Web Form Designer Generated Code """);
				sw.WriteLine(@"");
				sw.WriteLine(@"    'This call is required by the Web Form Designer.");
				sw.WriteLine(@"    <System.Diagnostics.DebuggerStepThrough()> Private Sub InitializeComponent()");
				sw.WriteLine(@"");
				sw.WriteLine(@"    End Sub");
				sw.WriteLine(@"");
				sw.WriteLine(@"    'NOTE: The following placeholder declaration is required by the Web Form Designer.");
				sw.WriteLine(@"    'Do not delete or move it.");
				sw.WriteLine(@"    Private designerPlaceholderDeclaration As System.Object");
				sw.WriteLine(@"");
				sw.WriteLine(@"    Private Sub Page_Init(ByVal sender As System.Object, ByVal e As System.EventArgs) Handles MyBase.Init");
				sw.WriteLine(@"        'CODEGEN: This method call is required by the Web Form Designer");
				sw.WriteLine(@"        'Do not modify it using the code editor.");
				sw.WriteLine(@"        InitializeComponent()");
				sw.WriteLine(@"    End Sub");
				sw.WriteLine(@"");
				sw.WriteLine(@"#End Region");
				sw.WriteLine(@"");
				sw.WriteLine(@"    Private Sub Page_Load(ByVal sender As System.Object, ByVal e As System.EventArgs) Handles MyBase.Load");
				sw.WriteLine(@"        'Put user code to initialize the page here");
				sw.WriteLine(@"    End Sub");
				sw.WriteLine("\t");
				sw.WriteLine(@"End Class");
			}
			// Uses the same null check as the opening so Namespace and End Namespace always pair.
			if (projectItem.Namespace != null) {
				sw.WriteLine("End Namespace");
			}
		} finally {
			// Closing in finally flushes and releases the file even when a write throws.
			sw.Close();
		}
	}
}
