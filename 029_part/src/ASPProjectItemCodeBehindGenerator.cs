/*
 * Writes a C# code-behind file for an ASP.NET user control to the given path, replacing any file
 * already there. Before writing, it reads the user code sections of the existing file into the
 * application object. It then emits using directives, an optional namespace block, and a class
 * deriving from UserControl whose OnInit calls InitializeComponent, which attaches Page_Load to
 * the Load event.
 */
using System;
using System.IO;

using SourceCutter;
using SourceCutter.Models;
using SourceCutter.Generators;

/// <summary>
/// Generator used for codebehind sources generation
/// </summary>
public class ASPProjectItemCodeBehindGenerator : IAspProjectItemGenerator
{
    public void generateCode(AspProjectItemParams projectItem, string outputFilePath, SourceCutterProject project, SourceCutterApplication app)
    {
        //load existing file sections
        app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, projectItem.ProgrammingLanguage);
        // The user code sections must be read before this point, because opening the writer on the
        // path truncates the existing file.
        StreamWriter sw = new StreamWriter(outputFilePath);
        try
        {
            sw.WriteLine("using System;");
            sw.WriteLine("using System.Data;");
            sw.WriteLine("using System.Drawing;");
            sw.WriteLine("using System.Web;");
            sw.WriteLine("using System.Web.UI.WebControls;");
            sw.WriteLine("using System.Web.UI.HtmlControls;");
            sw.WriteLine("");
            // A namespace block is emitted when either namespace value is non-null. The
            // closing-brace check further down uses the same condition, so the two must change
            // together or the braces will not balance.
            if (project.DefaultNamespace != null || projectItem.Namespace != null)
            {
                sw.Write("namespace ");
                sw.WriteLine(NameHelper.getFullClassName(project.DefaultNamespace, projectItem.Namespace, null));
                sw.WriteLine("{");
            }
            sw.WriteLine("\t/// <summary>");
            sw.Write("\t///\tSummary description for ");
            sw.Write(projectItem.ClassNameNoExtension);
            sw.WriteLine(".");
            sw.WriteLine("\t/// </summary>");
            // The class name must match the name used in the summary above and in the markup that
            // refers to this code-behind.
            sw.Write("\tpublic class ");
            sw.Write(projectItem.ClassNameNoExtension);
            sw.WriteLine(" : System.Web.UI.UserControl");
            sw.WriteLine("\t{");
            sw.WriteLine("");
            sw.WriteLine("\t\tprivate void Page_Load(object sender, System.EventArgs e)");
            sw.WriteLine("\t\t{");
            sw.WriteLine("\t\t\t// Put user code to initialize the page here");
            sw.WriteLine("\t\t}");
            sw.WriteLine("");
            sw.WriteLine("\t\t#region Web Form Designer generated code");
            sw.WriteLine("\t\toverride protected void OnInit(EventArgs e)");
            sw.WriteLine("\t\t{");
            sw.WriteLine("\t\t\t//");
            sw.WriteLine("\t\t\t// CODEGEN: This call is required by the ASP.NET Web Form Designer.");
            sw.WriteLine("\t\t\t//");
            sw.WriteLine("\t\t\tInitializeComponent();");
            sw.WriteLine("\t\t\tbase.OnInit(e);");
            sw.WriteLine("\t\t}");
            sw.WriteLine("\t\t");
            sw.WriteLine("\t\t/// <summary>");
            sw.WriteLine("\t\t///\t\tRequired method for Designer support - do not modify");
            sw.WriteLine("\t\t///\t\tthe contents of this method with the code editor.");
            sw.WriteLine("\t\t/// </summary>");
            sw.WriteLine("\t\tprivate void InitializeComponent()");
            sw.WriteLine("\t\t{");
            // In the generated class, this is the only line that attaches Page_Load to the
            // control's Load event.
            sw.WriteLine("\t\t\tthis.Load += new System.EventHandler(this.Page_Load);");
            sw.WriteLine("\t\t}");
            sw.WriteLine("\t\t#endregion");
            sw.WriteLine("\t}");
            if (project.DefaultNamespace != null || projectItem.Namespace != null)
            {
                sw.WriteLine("}");
            }
        }
        finally
        {
            // Closing in finally flushes and releases the file even if a write throws.
            sw.Close();
        }
    }
}
