/*
 * Writes a JSP edit form for one model's table to outputFilePath, after first saving the user code
 * sections already in that file onto the application object. The page starts with taglib
 * directives, a request-scoped bean declaration and a form that posts to the controller. Each
 * table column then adds a hidden control or a labelled row holding a select, checkbox, date or
 * text control. Save and Cancel buttons and a required-field note close the page.
 */
using SourceCutter;
using SourceCutter.Generators;
using SourceCutter.Models;
using System.IO;

/// <summary>
/// Holds no fields, so each call depends only on its arguments.
/// </summary>
public class JSPEditCodeGenerator : IJspUserInterfaceCodeGenerator {

    public void generateCode(ModelParams model, DaoParams dao, JspParams jsp, string outputFilePath, SourceCutterProject project, SourceCutterApplication app) {
        // This must run before the StreamWriter is created, because opening the writer on the same
        // path empties the file and the sections would then be read from an empty file.
        app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);

        StreamWriter writer = new StreamWriter(outputFilePath);
        try {
            // The same name is the bean id, the beanName of every control tag, and the start of
            // the functionalArea value.
            string varInstanceName = model.InstanceVariableName;

            writer.WriteLine("<%@ taglib uri=\"/WEB-INF/c.tld\" prefix=\"c\" %>");
            writer.WriteLine("<%@ taglib uri=\"/WEB-INF/IxlaZo.tld\" prefix=\"razor\" %>");
            writer.WriteLine("");
            writer.Write("<jsp:useBean id=\"");
            writer.Write(varInstanceName);
            writer.Write("\" class=\"");
            // The bean class is the fully qualified model class, built from the project default
            // namespace, the model namespace and the class name.
            writer.Write(NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace, model.ClassName));
            writer.WriteLine("\" scope=\"request\"/>");
            writer.WriteLine("");
            writer.WriteLine("<c:url value=\"/controller\" var=\"controllerUrl\"/>");
            writer.WriteLine("");
            writer.Write("<div class=\"contentHeader\" align=\"center\">");
            writer.Write(NameHelper.convertCodeNameToDisplayLabelName(model.ClassName));
            writer.WriteLine(" Maintenance</div>");
            writer.WriteLine("<br>");
            writer.WriteLine("<razor:validationExceptionMessage/>");
            // The action attribute holds a nested c:out, so the form posts to the URL stored in
            // controllerUrl just above.
            writer.WriteLine("<form action=\"<c:out value=\"${controllerUrl}\"/>\" method=\"POST\">");
            // For an instance name of customer, the value written is customerArea.
            writer.Write("<input type=\"hidden\" name=\"functionalArea\" value=\"");
            writer.Write(varInstanceName);
            writer.WriteLine("Area\">");
            writer.WriteLine("<razor:hiddenAttribute property=\"action\"/>");
            writer.WriteLine("<razor:hiddenAttribute property=\"finishUrl\"/>");
            writer.WriteLine("");
            writer.WriteLine("<table class=\"content\" align=\"center\">");

            // Each column may first add a hidden original-key input, then adds either one hidden
            // tag or one table row, in column order.
            foreach (TableColumn column in model.Table.Columns) {
                string fieldType = column.LanguageDataType;

                    if (column.IsPrimaryKeyField && dao.IsPrimaryKeyUpdated) {
                        // If the table's primary key is one of the fields that can be updated from the client,
                        //  SourceCutter needs an additional original hidden field to uniquely identify
                        //  the row to be updated when the row is saved
                        writer.Write("<input type=\"hidden\" name=\"");
                        // For a column variable id, this writes name idOriginal with the value
                        // taken from ${requestScope.idOriginal}.
                        writer.Write(column.CodeVariableName);
                        writer.Write("Original\" value=\"<c:out value=\"${requestScope.");
                        writer.Write(column.CodeVariableName);
                        writer.WriteLine("Original}\"/>\">");
                    }

                    // Hidden columns get no label, row or required mark, but this test comes after
                    // the original-key check, so a hidden updatable key still gets both inputs.
                    if (column.IsHidden) {
                        writer.Write("<razor:hidden beanName=\"");
                        writer.Write(varInstanceName);
                        writer.Write("\" property=\"");
                        writer.Write(column.CodeVariableName);
                        writer.WriteLine("\"/>");
                    } else {
                        // Lookup is tested before the data type, so a boolean or date column that
                        // has a lookup is shown as a select.
                        if (column.Lookup != null) {
                            writer.WriteLine("\t<tr>");
                            writer.Write("\t\t<td class=\"entryLabel\">");
                            writer.Write(column.DisplayLabel);
                            writer.Write(column.IsRequired ? "<span class=\"requiredMark\">*</span>" : "");
                            writer.WriteLine(":</td>");

                            writer.WriteLine("\t\t<td>");
                            writer.Write("\t\t\t<razor:select beanName=\"");
                            writer.Write(varInstanceName);
                            writer.Write("\" property=\"");
                            writer.Write(column.CodeVariableName);
                            writer.WriteLine("\"");
                            // addBlank and blankText are written independently; blankText appears
                            // whenever it is non-null, even if no blank entry is requested.
                            if (column.IsBlankLookupIncluded) {
                                writer.WriteLine("\t\t\t\t\t\taddBlank=\"true\"");
                            }
                            if (column.BlankLookupText != null) {
                                writer.Write("\t\t\t\t\t\tblankText=\"");
                                writer.Write(column.BlankLookupText);
                                writer.WriteLine("\"");
                            }
                            writer.WriteLine("");
                            writer.Write("\t                \titems=\"");
                            // The select takes its options from the variable named after the
                            // lookup model's collection class, and that variable must be available
                            // to the page under that name.
                            writer.Write(column.Lookup.Model.CollectionClass.InstanceVariableName);
                            writer.WriteLine("\"");
                            writer.Write("\t\t\t\t\t\titemValueProperty=\"");
                            // Each option's value and display text come from the two named
                            // properties of the lookup items.
                            writer.Write(column.LookupValueField);
                            writer.WriteLine("\"");
                            writer.Write("\t                \titemTextProperty=\"");
                            writer.Write(column.LookupTextField);
                            writer.WriteLine("\"/>\t");
                            writer.WriteLine("\t\t</td>");
                            writer.WriteLine("\t</tr>");
                        } else if (JavaHelper.IsBoolean(fieldType)) {
                            writer.WriteLine("\t<tr>");
                            writer.Write("\t\t<td class=\"entryLabel\">");
                            writer.Write(column.DisplayLabel);
                            writer.Write(column.IsRequired ? "<span class=\"requiredMark\">*</span>" : "");
                            writer.WriteLine(":</td>");
                            writer.Write("\t\t<td><razor:checkbox beanName=\"");
                            writer.Write(varInstanceName);
                            writer.Write("\" property=\"");
                            writer.Write(column.CodeVariableName);
                            writer.WriteLine("\"/></td>");
                            writer.WriteLine("\t</tr>");
                        } else if (JavaHelper.IsDate(fieldType)) {
                            writer.WriteLine("\t<tr>");
                            writer.Write("\t\t<td class=\"entryLabel\">");
                            writer.Write(column.DisplayLabel);
                            writer.Write(column.IsRequired ? "<span class=\"requiredMark\">*</span>" : "");
                            writer.WriteLine(":</td>");
                            writer.Write("\t\t<td><razor:date beanName=\"");
                            writer.Write(varInstanceName);
                            writer.Write("\" property=\"");
                            writer.Write(column.CodeVariableName);
                            writer.WriteLine("\"/></td>");
                            writer.WriteLine("\t</tr>");
                        } else {    // default to type text
                            writer.WriteLine("\t<tr>");
                            writer.Write("\t\t<td class=\"entryLabel\">");
                            writer.Write(column.DisplayLabel);
                            writer.Write(column.IsRequired ? "<span class=\"requiredMark\">*</span>" : "");
                            writer.WriteLine(":</td>");
                            writer.WriteLine("\t\t<td>");
                            writer.Write("\t\t\t<razor:text beanName=\"");
                            writer.Write(varInstanceName);
                            writer.Write("\" property=\"");
                            writer.Write(column.CodeVariableName);
                            writer.WriteLine("\"");
                            writer.Write("\t\t\t \t");
                            // When Size is null neither attribute is written; with Size 50 and
                            // PreferredDisplaySize 30 this writes maxLength="50" size="30".
                            writer.Write((column.Size == null) ? "" : "maxLength=\"" + column.Size + "\" size=\"" + column.PreferredDisplaySize + "\"");
                            writer.WriteLine(" />");
                            writer.WriteLine("\t\t</td>");
                            writer.WriteLine("\t</tr>");
                        }
                    }
            }

            writer.WriteLine("\t<tr>");
            writer.WriteLine("\t\t<td colspan=\"2\" align=\"center\">");
            // Both buttons share the name save, so the submitted value, Save or Cancel, is what
            // tells them apart.
            writer.WriteLine("\t\t\t<input type=\"submit\" name=\"save\" value=\"Save\">&nbsp;&nbsp;");
            writer.WriteLine("\t\t\t<input type=\"submit\" name=\"save\" value=\"Cancel\">");
            writer.WriteLine("\t\t</td>");
            writer.WriteLine("\t</tr>");
            writer.WriteLine("</table>");
            writer.WriteLine("</form>");
            writer.WriteLine("<br>");
            writer.WriteLine("<br>");
            // This footnote explains the asterisk added next to labels of required columns.
            writer.WriteLine("<span class=\"requiredMark\">*</span> <span class=\"content\">Denotes a required field.</span>");
        } finally {
            // Closing here flushes buffered output and releases the file even when a write throws.
            writer.Close();
        }
    }

    
}
