/*
 * Generates a JSP search page for one model and writes it to outputFilePath, replacing whatever
 * was there. Before the file is opened for writing, the user code sections already in that file
 * are read and stored on app. The page then gets taglib and bean declarations, an optional add
 * link, and a form that posts to the controller. The form holds a match-all radio group, one row
 * per searchable table column chosen by that column's kind, and a submit button. The IncludeAdd
 * flag is checked twice, and both checks must agree: one defines the add URL variable and the
 * other renders the link that reads it.
 */
using System;
using System.IO;
using SourceCutter;
using SourceCutter.Generators;
using SourceCutter.Models;

public class JSPSearchCodeGenerator : IJspUserInterfaceCodeGenerator
{

    /// <summary>
    /// All output comes from the model, the jsp flags and the project's default namespace. The
    /// model supplies the search class and the table columns. The only state left behind is
    /// app.ExistingUserCodeSections.
    /// </summary>
    public void generateCode(ModelParams model, DaoParams dao, JspParams jsp, string outputFilePath, SourceCutterProject project, SourceCutterApplication app)
    {
        //get existing user code to re-generate.  This must be done first because we will overwrite the entire file in a minute.
        app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);
        // This StreamWriter constructor overwrites an existing file. That is why the user code
        // sections must be captured on the line above first.
        StreamWriter w = new StreamWriter(outputFilePath);
        try
        {
            // This name becomes the useBean id and every beanName attribute below, so all
            // generated tags bind to the same request-scoped bean.
            String varName = model.SearchClass.InstanceVariableName;

            w.WriteLine("<%@ taglib uri=\"/WEB-INF/c.tld\" prefix=\"c\" %>");
            w.WriteLine("<%@ taglib uri=\"/WEB-INF/IxlaZo.tld\" prefix=\"razor\" %>");
            w.WriteLine();
            w.Write("<jsp:useBean id=\"");
            w.Write(varName);
            w.Write("\" class=\"");
            // The bean class is the search class's full name, built by NameHelper from the project
            // default namespace and the search class namespace.
            w.Write(NameHelper.getFullClassName(project.DefaultNamespace, model.SearchClass.Namespace, model.SearchClass.ClassName));
            w.WriteLine("\" scope=\"request\"/>");
            w.WriteLine();
            // The controllerUrl variable defined here is read by the form action further down.
            w.WriteLine("<c:url value=\"/controller\" var=\"controllerUrl\"/>");

            if (jsp.IncludeAdd)
            {
                // The variable name is "add" plus the class name plus "Url". For a class named
                // Customer this gives addCustomerUrl, and the link written later must spell it the
                // same way.
                w.Write("<c:url value=\"/controller\" var=\"add");
                w.Write(model.ClassName);
                w.WriteLine("Url\">");
                
                // In this URL, functionalArea is the model's instance variable name followed by
                // "Area".
                w.Write("\t<c:param name=\"functionalArea\" value=\"");
                w.Write(model.InstanceVariableName);
                w.WriteLine("Area\"/>");

                w.WriteLine("\t<c:param name=\"action\" value=\"add\"/>");
                // The page's own finishUrl is forwarded as a parameter on the add URL.
                w.WriteLine("\t<c:param name=\"finishUrl\" value=\"${finishUrl}\"/>");
                w.WriteLine("</c:url>");

            }
            
            w.WriteLine();
            w.Write("<div class=\"contentHeader\" align=\"center\">");
            // The header shows the class name converted to a display label, followed by " Search".
            w.Write(NameHelper.convertCodeNameToDisplayLabelName(model.ClassName));
            w.WriteLine(" Search</div>");
            w.WriteLine("<br>");
            w.WriteLine("<razor:validationExceptionMessage/>");
            // The c:out tag sits inside the action attribute. JSP evaluates it before the HTML is
            // sent, so the browser receives the resolved controller URL.
            w.WriteLine("<form action=\"<c:out value=\"${controllerUrl}\"/>\" method=\"POST\">");
            // The hidden functionalArea and action=search fields tell the controller where the
            // POST belongs.
            w.Write("<input type=\"hidden\" name=\"functionalArea\" value=\"");
            w.Write(model.ClassName);
            w.WriteLine("Area\">");
            w.WriteLine("<input type=\"hidden\" name=\"action\" value=\"search\">");
            w.WriteLine();
            w.WriteLine("<table class=\"content\" align=\"center\">");

            if (jsp.IncludeAdd)
            {
                w.WriteLine("\t<tr>");
                w.WriteLine("\t\t<td align=\"right\" colspan=\"2\">");
                // This reads the add URL variable defined earlier. It only resolves because both
                // blocks are guarded by the same IncludeAdd flag.
                w.Write("\t\t\t<a href='<c:out value=\"${add");
                w.Write(model.ClassName);
                w.Write("Url}\"/>'>Add ");
                w.Write(NameHelper.convertCodeNameToDisplayLabelName(model.ClassName));
                w.WriteLine("</a>");
                w.WriteLine("\t\t</td>");
                w.WriteLine("\t</tr>");
            }

            w.WriteLine("\t<tr>");
            w.WriteLine("\t\t<td class=\"entryLabel\" colspan=\"2\" style=\"text-align:center;\">");
            // The radio group binds to the bean's matchAll property. Its options come from
            // matchTypes, using each item's value and text properties.
            w.Write("\t\t\t<razor:radioGroup beanName=\"");
            w.Write(varName);
            w.WriteLine("\" property=\"matchAll\"");
            w.WriteLine("                horizontal=\"true\" items=\"matchTypes\" itemValueProperty=\"value\"");
            w.WriteLine("                itemTextProperty=\"text\"/>");

            w.WriteLine("\t\t</td>");
            w.WriteLine("\t</tr>");

            // Columns are emitted in table order. A SearchTypeId of 0 leaves a column off the
            // search form completely.
            foreach (TableColumn col in model.Table.Columns)
            {
                if (col.SearchTypeId != 0)
                {
                    string javaDataType = col.SearchLanguageDataType;

                    // The branch order decides the control. Hidden wins over lookup, and lookup
                    // wins over the data-type checks, so a lookup column with a boolean type still
                    // becomes a select. A hidden column is written as a bare tag, with no table
                    // row.
                    if (col.IsHiddenInSearch)
                    {
                        w.Write("<razor:hidden beanName=\"");
                        w.Write(varName);
                        w.Write("\" property=\"");
                        w.Write(col.CodeVariableName);
                        w.WriteLine("\"/>");
                    }
                    else if (col.Lookup != null)
                    {
                        w.WriteLine("\t<tr>");
                        w.Write("\t\t<td class=\"entryLabel\">");
                        w.Write(col.DisplayLabelSearch);
                        // Required columns get an asterisk after the label, which the note at the
                        // end of the page explains.
                        w.Write(col.IsRequiredInSearch ? "<span class=\"requiredMark\">*</span>" : "");
                        w.WriteLine("</td>");
                        w.WriteLine("\t\t<td>");
                        w.Write("\t\t\t<razor:select beanName=\"");
                        w.Write(varName);
                        w.Write("\" property=\"");
                        w.Write(col.CodeVariableName);
                        w.WriteLine("\"");

                        // addBlank and blankText are written independently. blankText appears
                        // whenever BlankLookupTextSearch is non-null, even if addBlank is not set.
                        if (col.IsBlankLookupIncludedSearch)
                        {
                            w.WriteLine("\t\t\t\t\t\taddBlank=\"true\"");
                        }
                        if (col.BlankLookupTextSearch != null)
                        {
                            w.Write("\t\t\t\t\t\tblankText=\"");
                            w.Write(col.BlankLookupTextSearch);
                            w.WriteLine("\"");
                        }

                        w.Write("\t\t\t\t\t\titems=\"");
                        // Select options come from the lookup model's collection class instance
                        // variable. Each option takes its value and text from the configured
                        // lookup fields.
                        w.Write(col.Lookup.Model.CollectionClass.InstanceVariableName);
                        w.WriteLine("\" ");
                        w.Write("\t\t\t\t\t\titemValueProperty=\"");
                        w.Write(col.LookupValueField);
                        w.WriteLine("\"");
                        w.Write("\t\t\t\t\t\titemTextProperty=\"");
                        w.Write(col.LookupTextField);
                        w.WriteLine("\"/>\t");
                        w.WriteLine("\t\t</td>");
                        w.WriteLine("\t</tr>");
                    }
                    else if (JavaHelper.IsBoolean(javaDataType))
                    {
                        w.WriteLine("\t<tr>");
                        w.Write("\t\t<td class=\"entryLabel\">");
                        w.Write(col.DisplayLabelSearch);
                        w.Write(col.IsRequiredInSearch ? "<span class=\"requiredMark\">*</span>" : "");
                        w.WriteLine("</td>");
                        w.Write("\t\t<td><razor:checkbox beanName=\"");
                        w.Write(varName);
                        w.Write("\" property=\"");
                        w.Write(col.CodeVariableName);
                        w.WriteLine("\"/></td>");
                        w.WriteLine("\t</tr>");
                    }
                    else if (JavaHelper.IsDate(javaDataType))
                    {
                        w.WriteLine("\t<tr>");
                        w.Write("\t\t<td class=\"entryLabel\">");
                        w.Write(col.DisplayLabelSearch);
                        w.Write(col.IsRequiredInSearch ? "<span class=\"requiredMark\">*</span>" : "");
                        w.WriteLine("</td>");
                        w.Write("\t\t<td><razor:date beanName=\"");
                        w.Write(varName);
                        w.Write("\" property=\"");
                        w.Write(col.CodeVariableName);
                        w.WriteLine("\"/></td>");
                        w.WriteLine("\t</tr>");
                    }
                    else
                    {
                        w.WriteLine("\t<tr>");
                        w.Write("\t\t<td class=\"entryLabel\">");
                        w.Write(col.DisplayLabelSearch);
                        w.Write(col.IsRequiredInSearch ? "<span class=\"requiredMark\">*</span>" : "");
                        w.WriteLine("</td>");
                        w.WriteLine("\t\t<td>");
                        w.Write("\t\t\t<razor:text beanName=\"");
                        w.Write(varName);
                        w.Write("\" property=\"");
                        w.Write(col.CodeVariableName);
                        w.WriteLine("\"");
                        w.Write("\t\t\t \t");
                        // When Size is null, no length attributes are written. With Size 50 and
                        // PreferredDisplaySize 30, the output is maxLength="50" size="30".
                        w.Write(col.Size == null ? "" : "maxLength=\"" + col.Size + "\" size=\"" + col.PreferredDisplaySize + "\"");
                        w.WriteLine(" />");
                        w.WriteLine("\t\t</td>");
                        w.WriteLine("\t</tr>");
                    }
                }
            }


            w.WriteLine("\t<tr>");
            w.WriteLine("\t\t<td colspan=\"2\" align=\"center\">");
            w.WriteLine("\t\t\t<input type=\"submit\" name=\"search\" value=\"Search\">");
            w.WriteLine("\t\t</td>");
            w.WriteLine("\t</tr>");
            w.WriteLine("</table>");
            w.WriteLine("</form>");
            w.WriteLine("<br>");
            w.WriteLine("<br>");
            // This footnote explains the asterisk added to required labels above.
            w.WriteLine("<span class=\"requiredMark\">*</span> <span class=\"content\">Denotes a required field.</span>");
            
        }
        finally
        {
            // Close flushes buffered output to disk. Because it sits in finally, the file is
            // closed even if generation throws partway through.
            w.Close();
        }
    }
}
