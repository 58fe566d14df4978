/*
 * Writes a read-only JSF detail page (JSP syntax) for one model object to outputFilePath. It first
 * records any user code sections already in that file, then writes the page in order: a header
 * comment, taglib imports, and a form with hidden fields. The form holds a two-column panel grid
 * with a header facet and one label/value row per visible column. The column list is walked twice,
 * first for hidden inputs and then for visible rows, and every EL expression binds to the same
 * bean name built from the read-only page name.
 */
using SourceCutter;
using SourceCutter.Models;
using SourceCutter.Generators;
using System.IO;

/// <summary>Generator implementation for the read-only JSF detail page.</summary>
public class JSFViewDetailCodeGenerator: IJsfUserInterfaceCodeGenerator {
    /// <summary>Generates code for a single JSF page file using the provided parameters.</summary>
    /// <param name='model'>parameters defining data model for the file</param>
    /// <param name='dao'>parameters defining DAO methods for the file</param>
    /// <param name='jsf'>parameters defining the JSF pages</param>
    /// <param name='outputFilePath'>file name for generated code</param>
    /// <param name='project'>general project parameters</param>
    /// <param name='app'>general application parameters</param>
    public void generateCode(ModelParams model, DaoParams dao, JsfParams jsf, string outputFilePath, SourceCutterProject project, SourceCutterApplication app)
    {
        // This must run before the StreamWriter is created, because opening the writer truncates
        // the existing file and its user code sections would be lost.
        app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);
        // Closed in the finally block so the file handle is released even if generation throws
        // partway through, which leaves a partial file behind.
        StreamWriter textOut = new StreamWriter(outputFilePath);
        try {
            bool isInternationalized = project.IsInternationalized;
            // Every EL expression below uses this name, so it must match the managed bean that
            // backs the page.
            string beanName = NameHelper.convertDbNameToCodeName(jsf.ReadOnlyWebPageName, true) + "Bean";
            
            textOut.WriteLine("<%--");
            textOut.Write("  - Detailed JSF page used to view ");
            textOut.Write(model.ClassName);
            textOut.WriteLine(" objects.");
            textOut.WriteLine("  --%>");
            textOut.WriteLine("<%@ taglib uri=\"http://java.sun.com/jsf/html\" prefix=\"h\"%>");
            textOut.WriteLine("<%@ taglib uri=\"http://java.sun.com/jsf/core\" prefix=\"f\"%>");
            textOut.WriteLine();
            textOut.WriteLine("<f:view>");
            textOut.WriteLine("<h:messages errorStyle=\"errorText\" infoStyle=\"content\" globalOnly=\"true\"/>");
            textOut.WriteLine("<h:form>");
            // finishUrl is kept in a hidden field so it is posted back with the form; the back
            // link in the header also reads it.
            textOut.Write("\t<h:inputHidden id=\"hdnFinishUrl\" value=\"#{");
            textOut.Write(beanName);
            textOut.WriteLine(".finishUrl}\"/>");
            // First pass: only columns that are both in the view and hidden get a hidden input,
            // for example CodePropertyName X gives id "hdnX". They are written inside h:form so
            // that they are submitted.
            foreach (TableColumn param in model.Table.Columns) {
                if (param.IsInView && param.IsHiddenInView) {
                    textOut.Write("\t<h:inputHidden id=\"hdn");
                    textOut.Write(param.CodePropertyName);
                    textOut.Write("\" value=\"#{");
                    textOut.Write(beanName);
                    textOut.Write(".");
                    textOut.Write(model.InstanceVariableName);
                    textOut.Write(".");
                    textOut.Write(param.CodeVariableName);
                    textOut.WriteLine("}\"/>");
                }
            }

            textOut.WriteLine("\t");
            // With columns="2", each visible column must add exactly two children, a label and a
            // value, or later rows shift out of alignment.
            textOut.WriteLine("\t<h:panelGrid columns=\"2\" columnClasses=\"viewLabel, viewValue\" styleClass=\"content\" ");
            textOut.WriteLine("\t\t\theaderClass=\"contentHeader\">");

            //add a header with a back link.
            textOut.WriteLine("\t\t<f:facet name=\"header\">");
            // The three row classes line up with the three children that follow: the title, the
            // spacer and the back link.
            textOut.WriteLine("\t\t\t<h:panelGrid columns=\"1\" rowClasses=\"contentHeader, entryLabel, entryLabel\" width=\"100%\">");
            // Internationalized pages read the title from the bundle key ClassName + "ViewHeader";
            // otherwise the display label is followed by the literal " Details".
            if (isInternationalized) {
                textOut.Write("\t\t\t\t\t<h:outputText value=\"#{bundle.");
                textOut.Write(model.ClassName + "ViewHeader");
                textOut.WriteLine("}\" />");
            } else {
                textOut.Write("\t\t\t\t\t<h:outputText value=\"");
                textOut.Write(NameHelper.convertCodeNameToDisplayLabelName(model.ClassName));
                textOut.WriteLine(" Details\"/>");
            }
            textOut.WriteLine("\t\t\t\t<%-- Spacer Row --%>");
            textOut.WriteLine("        \t\t<h:outputText value=\"&nbsp;\" escape=\"false\"/>");
            textOut.Write("\t\t\t\t<h:outputLink value=\"#{");
            textOut.Write(beanName);
            textOut.WriteLine(".finishUrl}\">");
            textOut.Write("\t\t\t\t\t<h:outputText value=\"");
            // The back link's text is the display label plus " List", passed through getText so
            // that it follows the internationalization setting.
            textOut.Write(JavaHelper.getText(NameHelper.convertCodeNameToDisplayLabelName(model.ClassName) + " List", isInternationalized));
            textOut.WriteLine("\"/>");
            textOut.WriteLine("\t\t\t\t</h:outputLink>");
            textOut.WriteLine("\t\t\t</h:panelGrid>");
            textOut.WriteLine("\t\t</f:facet>");
            textOut.WriteLine("\t\t<%-- Spacer Row --%>");
            // Two components fill both cells of one grid row, so the two-column layout stays
            // aligned.
            textOut.WriteLine("        <h:outputText value=\"&nbsp;\" escape=\"false\"/><h:outputText/>");

            //loop through columns
            foreach (TableColumn param in model.Table.Columns) {
                // Second pass: hidden columns are skipped in both checks below, so they appear
                // only as the hidden inputs from the first pass.
                if (param.IsInView) {
                    if (!param.IsHiddenInView) {
                        textOut.Write("\t\t<%-- ");
                        textOut.Write(param.DisplayLabel);
                        textOut.WriteLine(" --%>");
                        textOut.Write("\t\t<h:outputLabel styleClass=\"entryLabel\" value=\"");
                        textOut.Write(JavaHelper.getLabel(param, isInternationalized));
                        textOut.Write(":\" id=\"lbl");
                        textOut.Write(param.CodePropertyName);
                        textOut.WriteLine("\"/>");
                    }

                    //Get the Java datatype for the column
                    string columnDataType = param.LanguageDataType;
                    
                    // Branch order matters: a lookup column shows lookup text whatever its data
                    // type; otherwise boolean, then date, then the plain value is tried.
                    if (!param.IsHiddenInView) {
                        // Shows the text field of the lookup model's instance on the bean, not the
                        // column's own stored value.
                        if (param.Lookup != null) {
                            textOut.Write("\t\t<h:outputText value=\"#{");
                            textOut.Write(beanName);
                            textOut.Write(".");
                            textOut.Write(param.Lookup.Model.InstanceVariableName);
                            textOut.Write(".");
                            textOut.Write(param.LookupTextField);
                            textOut.WriteLine("}\"/>");
                        } else if (JavaHelper.IsBoolean(columnDataType)) {
                            textOut.Write("\t\t<h:outputText value=\"#{");
                            textOut.Write(beanName);
                            textOut.Write(".");
                            textOut.Write(model.InstanceVariableName);
                            textOut.Write(".");
                            textOut.Write(param.CodeVariableName);
                            // The EL conditional turns the boolean into the literal text Yes or
                            // No.
                            textOut.WriteLine(" ? 'Yes' : 'No'}\"/>");
                        } else if (JavaHelper.IsDate(columnDataType)) {
                            textOut.Write("\t\t<h:outputText id=\"lbl");
                            textOut.Write(param.CodePropertyName);
                            textOut.WriteLine("Value\" ");
                            textOut.Write("\t\t\tvalue=\"#{");
                            textOut.Write(beanName);
                            textOut.Write(".");
                            textOut.Write(model.InstanceVariableName);
                            textOut.Write(".");
                            textOut.Write(param.CodeVariableName);
                            textOut.WriteLine("}\">");
                            // Formats the value as a date only, in the short date style.
                            textOut.WriteLine("\t\t\t<f:convertDateTime type=\"date\" dateStyle=\"short\"/>");
                            textOut.WriteLine("\t\t</h:outputText>");
                        } else {
                            textOut.Write("\t\t<h:outputText value=\"#{");
                            textOut.Write(beanName);
                            textOut.Write(".");
                            textOut.Write(model.InstanceVariableName);
                            textOut.Write(".");
                            textOut.Write(param.CodeVariableName);
                            textOut.WriteLine("}\"/>");
                        }
                    }
                }
            }
            // Closing tags are written in reverse order of opening: grid, then form, then view.
            textOut.WriteLine("\t</h:panelGrid>");
            textOut.WriteLine("</h:form>");
            textOut.WriteLine("</f:view>");
        } finally {
            textOut.Close();
        }
    }
}
