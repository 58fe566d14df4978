/*
 * Generates an ASP.NET master page at outputFilePath, in either VB or C# depending on the project
 * item's programming language. It first collects any user code sections already in that file and
 * stores them on app. It then rewrites the file from scratch: the Master directive, the head, the
 * header rows and a left menu with one link per qualifying model, followed by a content
 * placeholder. The "preheader", "premenu" and "postmenu" user code sections are written back at
 * fixed points through app.
 */
using System.IO;
using SourceCutter;
using SourceCutter.Models;
using SourceCutter.Generators;


public class ASPProjectItemGenerator : IAspProjectItemGenerator
{
	public void generateCode( AspProjectItemParams projectItem,
			string outputFilePath, SourceCutterProject project, SourceCutterApplication app)
	{

		// This must run before the StreamWriter below opens the path, because that constructor
		// overwrites the file and the existing sections would otherwise be lost before being read.
		app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath,projectItem.ProgrammingLanguage);

        StreamWriter sw =   new StreamWriter(outputFilePath);

        try
        {

sw.Write("<%@ Master Language=\"");
// Any language id other than VisualBasicDotNet produces "C#".
sw.Write( (  projectItem.ProgrammingLanguage.Id==ProgrammingLanguages.VisualBasicDotNet)?"VB":"C#" );
sw.Write("\" AutoEventWireup=\"true\" CodeFile=\"");
// For a ClassNameNoExtension of "Site", this gives CodeFile "Site.master." followed by the
// language's FileExtension, and Inherits "Site".
sw.Write( projectItem.ClassNameNoExtension  );
sw.Write(".master.");
sw.Write( ((ProgrammingLanguage)projectItem.ProgrammingLanguage).FileExtension  );
sw.Write("\" Inherits=\"");
sw.Write( projectItem.ClassNameNoExtension  );
sw.WriteLine("\" %>");
sw.WriteLine("");
sw.WriteLine("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">");
sw.WriteLine("");
sw.WriteLine("<html xmlns=\"http://www.w3.org/1999/xhtml\" >");
sw.WriteLine("	<head runat=\"server\">");
sw.WriteLine("		<meta http-equiv=\"PRAGMA\" content=\"NO-CACHE\"/>");
sw.Write("		<title>");
sw.Write( NameHelper.convertCodeNameToDisplayLabelName( project.Name)  );
sw.WriteLine("</title>");
sw.WriteLine("		<link href=\"styles.css\" rel=\"stylesheet\" type=\"text/css\"/>");
sw.WriteLine("	</head>");
sw.WriteLine("	<body style=\"margin-top: 0; margin-left: 0; margin-right: 0;\">");
sw.WriteLine("		<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" width=\"100%\">");
// Writes the "preheader" section from the sections stored on app at the start.
sw.WriteLine( FileHelper.WriteUserCodeSection("preheader",null,app ));
sw.WriteLine("			<!-- Header -->");
sw.WriteLine("			<tr>");
sw.WriteLine("				<td colspan=\"2\" class=\"topSeparator\">");
sw.WriteLine("				</td>");
sw.WriteLine("			</tr>");
sw.WriteLine("			<tr>");
sw.WriteLine("				<td colspan=\"2\" style=\"background-image: url(navigationBackground.gif);\">&nbsp;</td>");
sw.WriteLine("			</tr>");
sw.WriteLine("			<tr>");
sw.WriteLine("				<td valign=\"top\" class=\"leftSeparator\">");
sw.WriteLine("					<!-- Left Navigation-->");
sw.WriteLine("					<table class=\"verticalMenu\">");
sw.WriteLine("						<!-- spacer -->");
sw.WriteLine("						<tr>");
sw.WriteLine("							<td style=\"height: 50px;\"></td>");
sw.WriteLine("						</tr>");
sw.WriteLine( FileHelper.WriteUserCodeSection("premenu",null,app ));
        // Menu rows follow the order of ProjectItemModels. A model is skipped if it is not
        // included, has no table configuration under its ModelName, or that table has no Asp
        // settings.
        foreach(ProjectItemModel itemModel in projectItem.ProjectItemModels)
        {
            if (itemModel.IsIncluded)
            {
                TableConfiguration table = project.TableConfigurations.FindByModelName(itemModel.ModelName);

                if (table!=null && table.Asp != null)
                {
                    AspParams asp = table.Asp;
                    ModelParams model = table.Model;

                    // Search wins over list: if both flags are set, only the search page link is
                    // written, and if neither is set, no row is written.
                    if (asp.IncludeSearch)
                    {
sw.WriteLine("\t\t\t\t\t\t<tr>\t\t\t");
sw.Write("							<td class=\"leftMenuItem\"><a href=\"");
sw.Write( asp.SearchWebPageName  );
sw.Write(".aspx\">");
// The link text is the display label of the plural class name, not the page name.
sw.Write( NameHelper.convertCodeNameToDisplayLabelName(model.ClassNamePlural)  );
sw.WriteLine("</a></td>");
sw.WriteLine("						</tr>");
                    }
                    else if (asp.IncludeList)
                    {
sw.WriteLine("						<tr>");
sw.Write("							<td class=\"leftMenuItem\"><a href=\"");
sw.Write( asp.ListWebPageName  );
sw.Write(".aspx\">");
sw.Write( NameHelper.convertCodeNameToDisplayLabelName(model.ClassNamePlural)  );
sw.WriteLine("</a></td>");
sw.WriteLine("						</tr>");

                    }
                 }
             }
        }
sw.WriteLine( FileHelper.WriteUserCodeSection("postmenu",null,app ));
sw.WriteLine("					</table>");
sw.WriteLine("					<!-- End Navigation -->");
sw.WriteLine("				</td>");
sw.WriteLine("				<td>");
sw.WriteLine("					<table cellpadding=\"10\" cellspacing=\"0\" style=\"text-align: left;\">");
sw.WriteLine("						<tr>");
sw.WriteLine("							<td>");
sw.WriteLine("					<!-- Content -->");
sw.WriteLine("	<div>");
// The placeholder id is "cph" plus the class name, so "Site" gives "cphSite", the id that content
// pages would refer to.
sw.Write("        <asp:contentplaceholder id=\"cph");
sw.Write( projectItem.ClassNameNoExtension  );
sw.WriteLine("\" runat=\"server\">");
sw.WriteLine("        </asp:contentplaceholder>");
sw.WriteLine("    </div>");
sw.WriteLine("						<!-- End Content -->");
sw.WriteLine("						</td>");
sw.WriteLine("					</tr>");
sw.WriteLine("				</table>");
sw.WriteLine("			</td>");
sw.WriteLine("		</tr>");
sw.WriteLine("\t</table>\t");
sw.WriteLine("	</body>");
sw.WriteLine("</html>");
sw.WriteLine("");
        }
        finally
        {
          // Closing in finally flushes and releases the file even when a write throws, which
          // leaves only the part written so far.
          sw.Close();
        }
	}
}
