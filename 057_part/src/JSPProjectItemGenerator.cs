/*
 * Writes a fixed closing HTML fragment to the output path, ending the nested content tables, body
 * and html. Before overwriting the file, it keeps the user code sections already in it on the
 * application object.
 */
using SourceCutter;
using SourceCutter.Generators;
using SourceCutter.Models;
using System.IO;

public class JSPProjectItemGenerator: IJspProjectItemGenerator
{
    public JSPProjectItemGenerator()
    {
    }

    public void generateCode(JspProjectItemParams projectItem, string outputFilePath, SourceCutterProject project, SourceCutterApplication app)
    {
      // This must run before the StreamWriter below opens the path, since that constructor
      // truncates an existing file.
      app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, projectItem.ProgrammingLanguage);

      StreamWriter outputFile = new StreamWriter(outputFilePath);
      try
      {
        outputFile.WriteLine("");
        outputFile.WriteLine("\t\t\t\t\t\t<!-- End Content -->");
        outputFile.WriteLine("\t\t\t\t\t\t</td>");
        outputFile.WriteLine("\t\t\t\t\t</tr>");
        outputFile.WriteLine("\t\t\t\t</table>");
        outputFile.WriteLine("\t\t\t</td>");
        outputFile.WriteLine("\t\t</tr>");
        outputFile.WriteLine("\t</table>\t");
        outputFile.WriteLine("\t</body>");
        outputFile.WriteLine("</html>");
        }
      finally
      {
        // Closing in finally flushes and releases the file even when a write throws.
        outputFile.Close();
      }
    }
}
