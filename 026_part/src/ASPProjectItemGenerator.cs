using System.IO;
using SourceCutter;
using SourceCutter.Generators;
using SourceCutter.Models;

public class ASPProjectItemGenerator : IAspProjectItemGenerator
{
	public void generateCode(AspProjectItemParams projectItem, string outputFilePath, SourceCutterProject project, SourceCutterApplication app)
	{
		// User code sections must be read before the StreamWriter below truncates the file;
		// reading after opening would find it empty and lose them.
		app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, projectItem.ProgrammingLanguage);

		bool isVb = projectItem.ProgrammingLanguage.Id == ProgrammingLanguages.VisualBasicDotNet;
		string fullClassName = NameHelper.getFullClassName(project.DefaultNamespace, projectItem.Namespace, null);

		using (StreamWriter writer = new StreamWriter(outputFilePath))
		{
			if (project.IsMasterPageUsed)
			{
				writer.Write("<%@ Page Language=\"");
				writer.Write(isVb ? "vb" : "C#");
				writer.Write("\" MasterPageFile=\"");
				writer.Write(project.DotNetProjectSettings.MasterPage);
				writer.Write(".master\" AutoEventWireup=\"true\" CodeFile=\"Default.aspx.");
				writer.Write(projectItem.ProgrammingLanguage.FileExtension);
				writer.Write("\" Inherits=\"");
				writer.Write(fullClassName);
				// With a master page the class name is joined to _Default directly, with no dot,
				// while the plain page uses "._Default".
				writer.Write("_Default\" Title=\"");
				writer.Write(NameHelper.convertCodeNameToDisplayLabelName(project.Name));
				writer.WriteLine("\" %>");
				// The placeholder ID is "cph" plus the master page name, so it must match the
				// placeholder declared in that master.
				writer.Write("<asp:Content ID=\"ctDefault\" ContentPlaceHolderID=\"cph");
				writer.Write(project.DotNetProjectSettings.MasterPage);
				writer.WriteLine("\" Runat=\"Server\">");
				writer.WriteLine("</asp:Content>");
			}
			else
			{
				writer.Write("<%@ Page language=\"");
				writer.Write(isVb ? "vb" : "c#");
				writer.Write("\" Codebehind=\"Default.aspx.");
				writer.Write(projectItem.ProgrammingLanguage.FileExtension);
				writer.Write("\" AutoEventWireup=\"false\" Inherits=\"");
				writer.Write(fullClassName);
				// This form writes CodeFile-less Codebehind with AutoEventWireup false, so
				// handlers are not wired by name.
				writer.WriteLine("._Default\" %>");
			}
		}
	}
}
