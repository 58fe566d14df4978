/*
 * Writes a Visual Basic partial class for the item into outputFilePath, inheriting
 * System.Web.UI.MasterPage, and first stores the file's existing user code sections on app.
 */
using SourceCutter;
using SourceCutter.Models;
using SourceCutter.Generators;
using System.IO;

public class ASPProjectItemCodeBehindGenerator : IAspProjectItemGenerator
{
    public void generateCode(AspProjectItemParams projectItem, string outputFilePath, SourceCutterProject project, SourceCutterApplication app)
    {
        // This must run before the StreamWriter opens, because that constructor truncates an
        // existing file.
        app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, projectItem.ProgrammingLanguage);

        StreamWriter FILE;
        FILE = new StreamWriter(outputFilePath);
        try
        {

            FILE.WriteLine("");
            FILE.Write("Partial Class ");
            FILE.WriteLine(projectItem.ClassNameNoExtension);
            FILE.WriteLine("    Inherits System.Web.UI.MasterPage");
            FILE.WriteLine("End Class");
        }

        finally
        {
            // Closing in finally flushes the output and releases the file even if a write throws.
            FILE.Close();
        }
    }

}
