/*
 * Writes a JSP welcome page naming the project between shared header and footer includes, first
 * saving any user code sections from the file it replaces.
 */
using SourceCutter.Models;
namespace SourceCutter.Generators
{
	public class JSPProjectItemGenerator: IJspProjectItemGenerator
	{
		public void generateCode(JspProjectItemParams projectItem, string outputFilePath, SourceCutterProject project, SourceCutterApplication app)
		{
			// This must run before the writer opens the path, because that constructor overwrites
			// an existing file.
			app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath,projectItem.ProgrammingLanguage);
			System.IO.StreamWriter writer=new System.IO.StreamWriter(outputFilePath);
			try
			{
				writer.WriteLine("<jsp:include page=\"/WEB-INF/precontent.jsp\" flush=\"true\"/>");
				writer.WriteLine("<div class=\"content\">");
				writer.Write("Welcome to ");
				writer.WriteLine(NameHelper.convertCodeNameToDisplayLabelName(project.Name));
				writer.WriteLine("</div>");
				writer.WriteLine("<jsp:include page=\"/WEB-INF/postcontent.jsp\" flush=\"true\"/>");
			}
			finally
			{
				// Closing in finally releases the file even when a write throws.
				writer.Close();
			}
		}
	}
}
