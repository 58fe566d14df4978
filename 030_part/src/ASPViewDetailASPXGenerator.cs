/*
 * Generates an ASP.NET detail-view .aspx page for one model class: a page directive, a header, a
 * posted form with a hidden finish-URL field, a link back to the list, and a table row per
 * viewable column. User code sections are read from the existing file onto the application object
 * before the file is reopened and overwritten. Whether a master page is used decides both the
 * directive's form and whether the markup is wrapped in an asp:Content element.
 */
using System.IO;
using SourceCutter.Models;

public class ASPViewDetailASPXGenerator : SourceCutter.Generators.IAspUserInterfaceCodeGenerator
{
    public void generateCode(ModelParams model, DaoParams dao, AspParams asp, string outputFilePath, SourceCutterProject project, SourceCutterApplication app)
    {
        // This has to run before the StreamWriter is created, because that constructor truncates
        // an existing file at this path, so a later read would find nothing.
        app.ExistingUserCodeSections = SourceCutter.FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);
        using (StreamWriter writer = new StreamWriter(outputFilePath))
        {
            string fullClassName = NameHelper.getFullClassName(project.DefaultNamespace, asp.ReadOnlyNamespace, asp.ReadOnlyWebPageName);
            string displayName = NameHelper.convertCodeNameToDisplayLabelName(model.ClassName);
            bool isVb = model.ProgrammingLanguage.Id == ProgrammingLanguages.VisualBasicDotNet;

            // The two directives differ: with a master page, Language is upper case,
            // AutoEventWireup is true and CodeFile is used; without one, Language is lower case,
            // AutoEventWireup is false and Codebehind is used.
            if (project.IsMasterPageUsed)
            {
                writer.Write("<%@ Page Language=\"");
                writer.Write(isVb ? "VB" : "C#");
                writer.Write("\" MasterPageFile=\"");
                writer.Write(project.DotNetProjectSettings.MasterPage);
                // For a master page setting of "Site", page "CustomerView" and extension "cs",
                // this yields MasterPageFile="Site.master" and CodeFile="CustomerView.aspx.cs",
                // and the placeholder below becomes cphSite.
                writer.Write(".master\" AutoEventWireup=\"true\" CodeFile=\"");
                writer.Write(asp.ReadOnlyWebPageName);
                writer.Write(".aspx.");
                writer.Write(model.ProgrammingLanguage.FileExtension);
                writer.Write("\" Inherits=\"");
                writer.Write(fullClassName);
                writer.Write("\" Title=\"");
                writer.Write(displayName);
                writer.WriteLine(" Details\" %>");
                writer.Write("<asp:Content ID=\"ct");
                writer.Write(model.ClassName);
                writer.Write("View\" ContentPlaceHolderID=\"cph");
                writer.Write(project.DotNetProjectSettings.MasterPage);
                writer.WriteLine("\" Runat=\"Server\">");
            }
            else
            {
                writer.Write("<%@ Page Language=\"");
                writer.Write(isVb ? "vb" : "c#");
                writer.Write("\" AutoEventWireup=\"false\" Codebehind=\"");
                writer.Write(asp.ReadOnlyWebPageName);
                writer.Write(".aspx.");
                writer.Write(model.ProgrammingLanguage.FileExtension);
                writer.Write("\" Inherits=\"");
                writer.Write(fullClassName);
                writer.WriteLine("\" %>");
            }

            writer.Write("<div id=\"sectionHeader\" runat=\"server\" class=\"contentHeader\">");
            writer.Write(displayName);
            writer.WriteLine(" Details</div>");
            writer.Write("<form id=\"");
            writer.Write(model.ClassName);
            writer.WriteLine("Details\" method=\"post\" runat=\"server\">");
            writer.WriteLine("");
            writer.WriteLine("<input id=\"hdnFinishUrl\" type=\"hidden\" runat=\"server\"/>");
            writer.WriteLine("<table cellspacing=\"0\" class=\"content\">");
            writer.WriteLine("\t<tr>");
            writer.WriteLine("\t\t<td colspan=\"2\" align=\"right\">");
            writer.Write("\t\t\t<asp:LinkButton Runat=\"server\" ID=\"lnkList\">");
            writer.Write(displayName);
            writer.WriteLine(" List</asp:LinkButton>");
            writer.WriteLine("\t\t</td>");
            writer.WriteLine("\t</tr>");

            // A column with IsHiddenInView set gets only a hidden input, even if IsInView is also
            // set. A column with neither flag set produces no markup.
            foreach (TableColumn column in model.Table.Columns)
            {
                if (column.IsHiddenInView)
                {
                    writer.Write("<input id=\"hdn");
                    writer.Write(column.CodePropertyName);
                    writer.WriteLine("\" type=\"hidden\" runat=\"server\">");
                }
                else if (column.IsInView)
                {
                    writer.WriteLine("\t<tr>");
                    // The caption label is lbl plus the property name, and the empty value label
                    // adds a Value suffix. For example, Name gives lblName and lblNameValue, so
                    // the two IDs never collide.
                    writer.Write("\t\t<td class=\"viewLabel\"><asp:label id=\"lbl");
                    writer.Write(column.CodePropertyName);
                    writer.Write("\" runat=\"server\">");
                    writer.Write(column.DisplayLabel);
                    writer.WriteLine(":</asp:label></td>");
                    writer.Write("\t\t<td class=\"viewValue\"><asp:label id=\"lbl");
                    writer.Write(column.CodePropertyName);
                    writer.WriteLine("Value\" runat=\"server\"></asp:label></td>");
                    writer.WriteLine("\t</tr>\t");
                }
            }

            writer.WriteLine("</table>");
            writer.WriteLine("");
            writer.WriteLine("</form>");
            // This closes the asp:Content opened in the master-page branch, so both places must
            // test the same flag.
            if (project.IsMasterPageUsed)
            {
                writer.WriteLine("</asp:Content>");
            }
        }
    }

    public ASPViewDetailASPXGenerator()
    {
    }
}
