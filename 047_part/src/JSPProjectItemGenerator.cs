/*
 * Generates a JSP header fragment for a JSF web application. It writes the page head, a top banner
 * and a left navigation menu, and opens the content cell of the page. First it reads the user code
 * sections already in the target file. Then it overwrites the file, putting those sections back at
 * the preheader, premenu and postmenu markers. The menu gets one link per included model that has
 * JSF settings. The link goes to the model's search page if it has one, otherwise to its list
 * page.
 */
using System.IO;
using SourceCutter.Models;
using SourceCutter;
using SourceCutter.Generators;

public class JSPProjectItemGenerator : IJspProjectItemGenerator
{
    public void generateCode(JspProjectItemParams projectItem, string outputFilePath, SourceCutterProject project,
        SourceCutterApplication app)
    {
        // This must run before the StreamWriter below is created, because that constructor
        // truncates an existing file and its hand-written sections would be gone before they could
        // be read.
        app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, projectItem.ProgrammingLanguage);

        // Writes the text to the new file
        StreamWriter writer = new StreamWriter(outputFilePath);

        // The finally block closes the writer even when a write throws, so the file is released,
        // though it may then hold only part of the page.
        try
        {
            writer.WriteLine("<%@ taglib uri=\"http://java.sun.com/jsf/core\" prefix=\"f\"%>");
            writer.WriteLine("<%@ taglib uri=\"http://java.sun.com/jsf/html\" prefix=\"h\"%>");
            writer.WriteLine("");
            writer.WriteLine("<f:subview id=\"precontent\">");
            // The bundle is loaded only for internationalized projects; its base name comes from
            // convertDbNameToCodeName with the flag set to true, and it is exposed to the page
            // under the variable name bundle.
            if (project.IsInternationalized)
            {
                writer.Write("<f:loadBundle basename=\"");
                writer.Write(NameHelper.convertDbNameToCodeName(project.Name,true));
                writer.WriteLine("\" var=\"bundle\"/>");
            }
            writer.WriteLine("<html>");
            writer.WriteLine("\t<head>");
            writer.WriteLine("\t\t<meta http-equiv=\"PRAGMA\" content=\"NO-CACHE\">");
            writer.Write("\t\t<title>");
            writer.Write(NameHelper.convertCodeNameToDisplayLabelName(project.Name));
            writer.WriteLine("</title>");
            // The JSP expression is left as text for the server to evaluate on each request, so
            // the stylesheet resolves against the deployed application's context path rather than
            // a fixed folder.
            writer.WriteLine("\t\t<link href='<%= request.getContextPath() %>/Styles.css' rel=\"stylesheet\" type=\"text/css\">");
            writer.WriteLine("\t\t");
            writer.WriteLine("\t<!-- Date Picker Java Script -->");
            // The fixed window name calendar makes repeated calpopup calls reuse one 250 by 250
            // popup instead of opening a new window each time.
            writer.WriteLine("    <script language=\"javascript\">");
            writer.WriteLine("        function calpopup(Ink){");
            writer.WriteLine("            window.open(Ink,\"calendar\",\"height=250,width=250,scrollbars=no\")");
            writer.WriteLine("        }");
            writer.WriteLine("    </script>");
            writer.WriteLine("");
            writer.WriteLine("    <script language='javascript' src='<%= request.getContextPath() %>/datepicker/popcalendar.js'></script>");
            writer.WriteLine("\t</head>");
            writer.WriteLine("\t<body topmargin=\"0\" leftmargin=\"0\" rightmargin=\"0\">");
            writer.WriteLine("\t\t<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" width=\"100%\">");
            // The app passed here holds the sections stored on it at the top, so each named
            // section written into the output carries over what the user put in the old file.
            writer.WriteLine(FileHelper.WriteUserCodeSection("preheader", null, app));
            writer.WriteLine("\t\t\t<!-- Header -->");
            writer.WriteLine("\t\t\t<tr>");
            writer.WriteLine("\t\t\t\t<td colspan=\"2\" class=\"topSeparator\">");
            writer.WriteLine("\t\t\t\t</td>");
            writer.WriteLine("\t\t\t</tr>");
            writer.WriteLine("\t\t\t<tr>");
            writer.WriteLine("\t\t\t\t<td colspan=\"2\" background='<%= request.getContextPath() %>/navigationBackground.gif'>&nbsp;</td>");
            writer.WriteLine("\t\t\t</tr>");
            writer.WriteLine("\t\t\t<tr>");
            writer.WriteLine("\t\t\t\t<td valign=\"top\" class=\"leftSeparator\">");
            writer.WriteLine("\t\t\t\t\t<!-- Left Navigation-->");
            writer.WriteLine("\t\t\t\t\t<table class=\"verticalMenu\">");
            writer.WriteLine("\t\t\t\t\t\t<!-- spacer -->");
            writer.WriteLine("\t\t\t\t\t\t<tr>");
            writer.WriteLine("\t\t\t\t\t\t\t<td height=\"50px\"></td>");
            writer.WriteLine("\t\t\t\t\t\t</tr>");
            writer.WriteLine(FileHelper.WriteUserCodeSection("premenu", null, app));
            
            // generates a link for each web page
            TableConfiguration webPageModelConfiguration;
            ModelParams webPageModel;
            JsfParams webPageParams;
            // Models not marked as included are skipped. So are models whose table configuration
            // or JSF settings are missing. Those models get no menu entry.
            foreach (ProjectItemModel webPage in projectItem.ProjectItemModels)
            {
                if (webPage.IsIncluded)
                {
                    webPageModelConfiguration = project.TableConfigurations.FindByModelName(webPage.ModelName);
                    // Check for potential orphan model
                    if (webPageModelConfiguration != null && webPageModelConfiguration.Jsf != null)
                    {
                        webPageParams = webPageModelConfiguration.Jsf;
                        webPageModel = webPageModelConfiguration.Model;
                        // A model with search enabled links to its search page. If search is off
                        // but list is on, it links to its list page. With neither enabled, no link
                        // is written. For a model whose ClassNamePlural is OrderItems, the ids
                        // become lnkOrderItems and txtOrderItemsLink, and the visible text is that
                        // name passed through convertCodeNameToDisplayLabelName.
                        if (webPageParams.IncludeSearch)
                        {
                            writer.WriteLine("\t\t\t\t\t\t<tr>");
                            writer.WriteLine("\t\t                    <td class=\"leftMenuItem\">");
                            writer.Write("\t\t\t\t\t\t\t\t<h:outputLink value=\"");
                            writer.Write(webPageParams.SearchWebPageNameWithType);
                            writer.Write("\" id=\"lnk");
                            writer.Write(webPageModel.ClassNamePlural);
                            writer.WriteLine("\">");
                            writer.Write("\t\t\t\t\t\t\t\t\t<h:outputText value=\"");
                            writer.Write(NameHelper.convertCodeNameToDisplayLabelName(webPageModel.ClassNamePlural));
                            writer.Write("\" id=\"txt");
                            writer.Write(webPageModel.ClassNamePlural);
                            writer.WriteLine("Link\"/>");
                            writer.WriteLine("\t\t\t\t\t\t\t\t</h:outputLink>");
                            writer.WriteLine("\t\t                    </td>");
                            writer.WriteLine("\t\t                </tr>");
                        }
                        else if (webPageParams.IncludeList)
                        {
                            writer.WriteLine("\t\t\t\t\t\t<tr>");
                            writer.WriteLine("\t\t                    <td class=\"leftMenuItem\">");
                            writer.Write("\t\t\t\t\t\t\t\t<h:outputLink value=\"");
                            writer.Write(webPageParams.ListWebPageNameWithType);
                            writer.Write("\" id=\"lnk");
                            writer.Write(webPageModel.ClassNamePlural);
                            writer.WriteLine("\">");
                            writer.Write("\t\t\t\t\t\t\t\t\t<h:outputText value=\"");
                            writer.Write(NameHelper.convertCodeNameToDisplayLabelName(webPageModel.ClassNamePlural));
                            writer.Write("\" id=\"txt");
                            writer.Write(webPageModel.ClassNamePlural);
                            writer.WriteLine("Link\"/>");
                            writer.WriteLine("\t\t\t\t\t\t\t\t</h:outputLink>");
                            writer.WriteLine("\t\t                    </td>");
                            writer.WriteLine("\t\t                </tr>");
                        }
                    }
                }
            }

            // The postmenu section is written after the loop, so user code placed there follows
            // every generated link.
            writer.WriteLine(FileHelper.WriteUserCodeSection("postmenu", null, app));
            writer.WriteLine("\t\t\t\t\t</table>");
            writer.WriteLine("\t\t\t\t\t<!-- End Navigation -->");
            writer.WriteLine("\t\t\t\t</td>");
            writer.WriteLine("\t\t\t\t<td>");
            // From here the output opens the right-hand cell and an inner table for the page
            // content, then closes the subview.
            writer.WriteLine("\t\t\t\t\t<table border=\"0\" cellpadding=\"10\" cellspacing=\"0\" align=\"left\">");
            writer.WriteLine("\t\t\t\t\t\t<tr>");
            writer.WriteLine("\t\t\t\t\t\t\t<td>");
            writer.WriteLine("\t\t\t\t\t<!-- Content -->");
            writer.WriteLine("</f:subview>");
        }
        finally
        {
            // Clean up
            writer.Close();
        }
    }
}
