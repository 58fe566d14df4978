/*
 * Writes an ASP.NET user-control markup file that shows one model record as read-only labels.
 * generateCode first gathers the user code sections from the file at outputFilePath, then
 * overwrites that file. The new file holds a Control directive, then a fieldset titled from the
 * class name. Inside it is a table with a label/value row for each visible column and a hidden
 * input for each hidden column.
 */
using SourceCutter;
using System.IO;
using SourceCutter.Models;
using SourceCutter.Generators;

public class ASPViewDetailASPXGenerator : IAspUserInterfaceCodeGenerator
{
    public void generateCode(ModelParams model, DaoParams dao, AspParams asp, string outputFilePath, SourceCutterProject project, SourceCutterApplication app)
    {
        // This runs before the StreamWriter is created, because that constructor truncates any
        // existing file at outputFilePath.
        app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);
        StreamWriter writer = new StreamWriter(outputFilePath);
        try
        {
            
            // The same FileExtension value fills both Language and the Codebehind suffix; with
            // extension "cs" and page name "X", Codebehind becomes "X.ascx.cs".
            writer.Write("<%@ Control Language=\"");
            writer.Write(model.ProgrammingLanguage.FileExtension);
            writer.Write("\" AutoEventWireup=\"false\" Codebehind=\"");
            writer.Write(asp.ReadOnlyWebPageName);
            writer.Write(".ascx.");
            writer.Write(model.ProgrammingLanguage.FileExtension);
            writer.Write("\" Inherits=\"");
            writer.Write(NameHelper.getFullClassName(project.DefaultNamespace, asp.ReadOnlyNamespace, asp.ReadOnlyWebPageName));
            writer.WriteLine("\" TargetSchema=\"http://schemas.microsoft.com/intellisense/ie5\"%>");
            
            writer.Write("<fieldset><legend id=\"fsLegend\" runat=\"server\">");
            writer.Write(NameHelper.convertCodeNameToDisplayLabelName(model.ClassName));
            writer.WriteLine("</legend>");
            writer.WriteLine("<table align=\"center\" cellspacing=\"0\" class=\"content\">");
	            foreach (TableColumn column in model.Table.Columns)
	            {
	                // The hidden check comes first, so a column flagged both hidden and in view
	                // gets only the hidden input, and a column with neither flag emits nothing.
	                if (column.IsHiddenInView)
	                {
	                    writer.Write("<input id=\"hdn");
	                    writer.Write(column.CodePropertyName);
	                    writer.WriteLine("\" type=\"hidden\" runat=\"server\">");                
	                }
	                else if (column.IsInView)
	                {
	                    writer.WriteLine("\t<tr>");
	                    writer.Write("\t\t<td class=\"viewLabel\"><asp:label id=\"lbl");
	                    writer.Write(column.CodePropertyName);
	                    writer.Write("\" runat=\"server\">");
	                    writer.Write(column.DisplayLabel);
	                    writer.WriteLine(":</asp:label></td>");
	                    
	                    // The value label id is the caption id plus "Value" (lblName and
	                    // lblNameValue), and it is left empty here.
	                    writer.Write("\t\t<td class=\"viewValue\"><asp:label id=\"lbl");
	                    writer.Write(column.CodePropertyName);
	                    writer.WriteLine("Value\" runat=\"server\"></asp:label></td>");

	                    writer.WriteLine("\t</tr>\t");
	                }
	            }
              writer.WriteLine("</table>");
            writer.WriteLine("</fieldset>");

        }
        finally
        {
            // Closing in finally flushes and releases the file even when a write throws.
            writer.Close();
        }
    }
}
