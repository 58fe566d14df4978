//ASP project item code-behind generator
using System;
using System.IO;
using System.Resources;

/// <summary>
/// Generates a VB.NET code-behind class for an ASP.NET user control, with the designer region,
/// Page_Init and an empty Page_Load. It first stores the user code sections found in the existing
/// output file on app, then rewrites the whole file. The output is optionally wrapped in a
/// namespace block.
/// </summary>
public class ASPProjectItemCodeBehindGenerator : SourceCutter.Generators.IAspProjectItemGenerator
{
	/// <summary>
	/// The user code sections must be read before the StreamWriter is opened, because that
	/// constructor creates or truncates the file at outputFilePath and the old content would be
	/// gone.
	/// </summary>
	public void generateCode( SourceCutter.Models.AspProjectItemParams projectItem, String outputFilePath,
			SourceCutter.Models.SourceCutterProject project, SourceCutter.Models.SourceCutterApplication app)
	{
	//Check output file for existing user code sections
	app.ExistingUserCodeSections = SourceCutter.FileHelper.GetUserCodeSections( outputFilePath, projectItem.ProgrammingLanguage);
	//Output the file
	//Always replace this type of file (it will always be overwritten)
	using(StreamWriter sw = new StreamWriter(outputFilePath))
	    {
		// A null Namespace means the class is written at file level with no Namespace/End
		// Namespace pair.
		if (projectItem.Namespace != null)
		{
		    sw.Write("Namespace ");
		    sw.WriteLine(projectItem.Namespace);
		}

        sw.Write("Public Class ");
        sw.WriteLine(projectItem.ClassNameNoExtension);
        // The emitted class always derives from System.Web.UI.UserControl, whatever kind of item
        // projectItem describes.
        sw.WriteLine("    Inherits System.Web.UI.UserControl");
		sw.WriteLine("");
		sw.WriteLine("#Region \" Web Form Designer Generated Code \"");
		sw.WriteLine("");
		sw.WriteLine("    'This call is required by the Web Form Designer.");
		sw.WriteLine("    <System.Diagnostics.DebuggerStepThrough()> Private Sub InitializeComponent()");
		sw.WriteLine("");
		sw.WriteLine("    End Sub");
		sw.WriteLine("");
		sw.WriteLine("    'NOTE: The following placeholder declaration is required by the Web Form Designer.");
		sw.WriteLine("    'Do not delete or move it.");
		sw.WriteLine("    Private designerPlaceholderDeclaration As System.Object");
		sw.WriteLine("");
		sw.WriteLine("    Private Sub Page_Init(ByVal sender As System.Object, ByVal e As System.EventArgs) Handles MyBase.Init");
		sw.WriteLine("        'CODEGEN: This method call is required by the Web Form Designer");
		sw.WriteLine("        'Do not modify it using the code editor.");
		sw.WriteLine("        InitializeComponent()");
		sw.WriteLine("    End Sub");
		sw.WriteLine("");
		sw.WriteLine("#End Region");
        sw.WriteLine("");
        sw.WriteLine("    Private Sub Page_Load(ByVal sender As System.Object, ByVal e As System.EventArgs) Handles MyBase.Load");
        sw.WriteLine("        'Put user code to initialize the page here");
        sw.WriteLine("    End Sub");
        sw.WriteLine("");
        sw.WriteLine("End Class");
        // This check must mirror the one at the top so that every opened Namespace block gets its
        // matching End Namespace.
        if (projectItem.Namespace != null)
		{
		    sw.WriteLine("End Namespace");
		}

		sw.Close();
		}
	}
}
