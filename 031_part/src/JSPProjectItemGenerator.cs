/*
 * Writes a fixed JSP fragment that declares the JSF core tag library and, inside a subview, closes
 * a content cell and the rows and tables around it without opening them here; the project item
 * only supplies the language used to read user code sections.
 */
using SourceCutter;
using SourceCutter.Generators;
using SourceCutter.Models;
using System.IO;

public class JSPProjectItemGenerator : IJspProjectItemGenerator
{
  public void generateCode(JspProjectItemParams projectItem, string outputFilePath, SourceCutterProject project, SourceCutterApplication app)
  {
    // This must run before the StreamWriter is created, because that constructor overwrites the
    // file and the sections read from it would be lost.
    app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, ((ProjectItemParams) projectItem).ProgrammingLanguage);
    StreamWriter streamWriter = new StreamWriter(outputFilePath);
    // The finally block closes the writer even if a write throws, flushing buffered text and
    // releasing the file.
    try
    {
      ((TextWriter) streamWriter).WriteLine("<%@ taglib uri=\"http://java.sun.com/jsf/core\" prefix=\"f\"%>");
      ((TextWriter) streamWriter).WriteLine("");
      ((TextWriter) streamWriter).WriteLine("<f:subview id=\"postcontent\">");
      ((TextWriter) streamWriter).WriteLine("");
      ((TextWriter) streamWriter).WriteLine("\t\t\t\t\t\t<!-- End Content -->");
      ((TextWriter) streamWriter).WriteLine("\t\t\t\t\t\t</td>");
      ((TextWriter) streamWriter).WriteLine("\t\t\t\t\t</tr>");
      ((TextWriter) streamWriter).WriteLine("\t\t\t\t</table>");
      ((TextWriter) streamWriter).WriteLine("\t\t\t</td>");
      ((TextWriter) streamWriter).WriteLine("\t\t</tr>");
      ((TextWriter) streamWriter).WriteLine("\t</table>");
      ((TextWriter) streamWriter).WriteLine("</f:subview>");
    }
    finally
    {
      ((TextWriter) streamWriter).Close();
    }
  }
}
