/*
 * Writes a fixed JSF web.xml deployment descriptor to the output path, first reading user code
 * sections from the file already there into the application object; the XML written does not
 * depend on the method's arguments.
 */
using System.IO;
using SourceCutter.Generators;
using SourceCutter.Models;

public class JSPProjectItemGenerator : IJspProjectItemGenerator
{
    public void generateCode(SourceCutter.Models.JspProjectItemParams projectItem, string outputFilePath, SourceCutter.Models.SourceCutterProject project, SourceCutter.Models.SourceCutterApplication app)
    {
        // This read has to come before the StreamWriter below opens the path, because opening it
        // empties the existing file.
        app.ExistingUserCodeSections = SourceCutter.FileHelper.GetUserCodeSections(outputFilePath, projectItem.ProgrammingLanguage);
        
        // A StreamWriter on a path creates or overwrites the file, UTF-8 without a byte order mark
        // by default, and disposal flushes it.
        using (var writer = new StreamWriter(outputFilePath))
        {
            writer.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");

            writer.WriteLine("<!DOCTYPE web-app PUBLIC \"-//Sun Microsystems, Inc.//DTD Web Application 2.3//EN\" \"http://java.sun.com/dtd/web-app_2_3.dtd\">");
            writer.WriteLine("<web-app>");

            writer.WriteLine("    <context-param>        ");
            // With "client", JSF keeps view state in the rendered page rather than the server
            // session.
            writer.WriteLine("        <param-name>javax.faces.STATE_SAVING_METHOD</param-name>");
            writer.WriteLine("        <param-value>client</param-value>");
            writer.WriteLine("    </context-param>");
            
            writer.WriteLine("    <servlet>");
            writer.WriteLine("        <servlet-name>Faces Servlet</servlet-name>");
            writer.WriteLine("        <servlet-class>javax.faces.webapp.FacesServlet</servlet-class>");
            // Load-on-startup 1 starts the Faces servlet at deployment instead of on its first
            // request.
            writer.WriteLine("        <load-on-startup>1</load-on-startup>");
            writer.WriteLine("    </servlet>");
            writer.WriteLine("    <servlet-mapping>");
            writer.WriteLine("        <servlet-name>Faces Servlet</servlet-name>");
            // Only request paths under /faces/ reach the Faces servlet.
            writer.WriteLine("        <url-pattern>/faces/*</url-pattern>");
            writer.WriteLine("    </servlet-mapping> ");

            writer.WriteLine("</web-app>");
        }                        
    }
}
