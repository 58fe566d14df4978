///
/// code generation for Search jsf pages
///

using System;
using System.IO;

using SourceCutter.Models;

namespace SourceCutter.Generators
{
    // ******** User Interface Generation Stuff ********
    public class JSFSearchCodeGenerator : IJsfUserInterfaceCodeGenerator
    {
        public void generateCode(ModelParams model, DaoParams dao, JsfParams jsf, String outputFilePath, SourceCutterProject project, SourceCutterApplication app)
        {
            // retrieve the manual coded sections b/c we will overwrite the file
            app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);
            // Opening the StreamWriter on the path creates the file or truncates an existing one,
            // so the user code sections must be read on the line above before this point; the
            // finally block below closes the writer even if a write throws.
            StreamWriter writer = new StreamWriter(outputFilePath);
            try
            {
            
                writer.WriteLine("<%--");
                writer.Write("  - Search JSF page used to search ");
                writer.Write(model.ClassNamePlural);
                writer.WriteLine(".");
                writer.WriteLine("  --%>");
                // The internationalization flag is read once and passed to every label and text
                // helper below, so the whole page is consistently either bundle-driven or literal.
                Boolean isInternationalized = project.IsInternationalized;
                // The bean name is the code-name form of the search page name with "Bean"
                // appended, and every EL expression in the page starts with it, so the backing
                // bean must be reachable under exactly this name.
                String beanName = NameHelper.convertDbNameToCodeName(jsf.SearchWebPageName, true) + "Bean";
                writer.WriteLine("<%@ taglib uri=\"http://java.sun.com/jsf/html\" prefix=\"h\"%>");
                writer.WriteLine("<%@ taglib uri=\"http://java.sun.com/jsf/core\" prefix=\"f\"%>");
                writer.WriteLine("");
                writer.WriteLine("<f:view>");
                writer.WriteLine("<h:messages errorStyle=\"errorText\" infoStyle=\"content\" globalOnly=\"true\"/>");
                writer.WriteLine("<h:form>");
                // A two-column panelGrid places each child component in the next cell, left to
                // right, so every field below must emit an even number of children or all later
                // rows shift by one cell.
                writer.WriteLine("\t<h:panelGrid columns=\"2\" columnClasses=\"entryLabel, textEntry\" styleClass=\"content\" ");
                writer.WriteLine("\t\t\theaderClass=\"contentHeader\" footerClass=\"center\">");
                writer.WriteLine("\t\t<f:facet name=\"header\">");
                writer.WriteLine("\t\t\t<h:panelGrid columns=\"1\" rowClasses=\"contentHeader, entryLabel, entryLabel\" width=\"100%\">");
                // With internationalization the header is a bundle lookup keyed by the class name
                // plus "SearchHeader"; otherwise it is the class's display label followed by the
                // literal " Search".
                if (isInternationalized)
                {
                    writer.Write("\t\t\t\t\t<h:outputText value=\"#{bundle.");
                    writer.Write(model.ClassName + "SearchHeader");
                    writer.WriteLine("}\" />");
                }
                else
                {
                    writer.Write("\t\t\t\t\t<h:outputText value=\"");
                    writer.Write(NameHelper.convertCodeNameToDisplayLabelName(model.ClassName));
                    writer.WriteLine(" Search\"/>");
                }
                // The add link points at the add/edit page and passes addMode=Y as a request
                // parameter, so that page can tell an add from an edit.
                writer.Write("\t\t\t\t<h:outputLink style=\"text-align: right;\" value=\"");
                writer.Write(jsf.AddEditWebPageNameWithType);
                writer.WriteLine("\">");
                writer.Write("\t\t\t\t\t<h:outputText value=\"");
                // The button text goes through JavaHelper.getText with the same flag as the
                // header, so it follows the same bundle-or-literal choice.
                writer.Write(JavaHelper.getText("Add " + NameHelper.convertCodeNameToDisplayLabelName(model.ClassName), isInternationalized));
                writer.WriteLine("\"/>");
                writer.WriteLine("\t\t\t\t\t<f:param name=\"addMode\" value=\"Y\"/>");
                writer.WriteLine("\t\t\t\t</h:outputLink>");
                //end of add button
                writer.WriteLine("\t\t\t\t<%-- Spacer Row --%>");
                // The non-breaking space is written with escape="false" so the browser renders it
                // as a blank row instead of showing the entity text.
                writer.WriteLine("        \t\t<h:outputText value=\"&nbsp;\" escape=\"false\"/>");
                // add any and all match options
                writer.WriteLine("\t\t\t\t<h:selectOneRadio styleClass=\"entryLabel\" id=\"matchAll\" layout=\"lineDirection\"");
                writer.Write("                    value=\"#{");
                writer.Write(beanName);
                writer.WriteLine(".matchAll}\">");
                writer.Write("                    <f:selectItems value=\"#{");
                writer.Write(beanName);
                writer.WriteLine(".matchTypeSelectItems}\"/>");
                writer.WriteLine("                </h:selectOneRadio>");
                writer.WriteLine("\t\t\t</h:panelGrid>");
                writer.WriteLine("\t\t</f:facet>");
                // display all columns w/ search input
                foreach (TableColumn attribute in model.Table.Columns)
                {
                    // Columns with a SearchTypeId of 0 get no label, input or message at all, so
                    // they take up no grid cells.
                    if ( attribute.SearchTypeId != 0 )
                    {
                        String dataType = attribute.SearchLanguageDataType;
                        // Hidden fields emit no label; the inputHidden below is paired with an
                        // empty cell instead to fill this column's row.
                        if ( !attribute.IsHiddenInSearch )
                        {
                            writer.Write("\t\t<%-- ");
                            writer.Write(attribute.DisplayLabel);
                            writer.WriteLine(" --%>");
                            // The required case wraps the label and the asterisk in one
                            // panelGroup, which counts as a single grid cell, so it fills the left
                            // column just as the plain label does.
                            if (attribute.IsRequiredInSearch)
                            {
                               writer.WriteLine("\t\t<h:panelGroup styleClass=\"entryLabel\">");
                               writer.Write("\t\t\t<h:outputLabel value=\"");
                               writer.Write(JavaHelper.getLabelSearch(attribute, isInternationalized));
                               writer.Write("\" id=\"lbl");
                               writer.Write(attribute.CodePropertyName);
                               writer.WriteLine("\"/>");
                               writer.Write("\t\t\t<h:outputText styleClass=\"requiredMark\" value=\"*\" id=\"txt");
                               writer.Write(attribute.CodePropertyName);
                               writer.WriteLine("Required\"/>");
                               writer.WriteLine("\t\t</h:panelGroup>");
                            }
                            else
                            {
                               writer.Write("\t\t<h:outputLabel styleClass=\"entryLabel\" value=\"");
                               writer.Write(JavaHelper.getLabelSearch(attribute, isInternationalized));
                               writer.Write("\" id=\"lbl");
                               writer.Write(attribute.CodePropertyName);
                               writer.WriteLine("\"/>");
                            }
                        }
                        //  if hidden, use hidden element
                        if (attribute.IsHiddenInSearch)
                        {
                            //  hidden
                            writer.Write("\t\t<h:inputHidden value=\"#{");
                            // A hidden field binds to the same bean.searchObject.variable path as
                            // visible inputs, so its value still reaches the search object; the
                            // empty outputLabel after it makes a two-cell row.
                            writer.Write(beanName);
                            writer.Write(".");
                            writer.Write(model.SearchClass.InstanceVariableName);
                            writer.Write(".");
                            writer.Write(attribute.CodeVariableName);
                            writer.WriteLine("}\"/>");
                            writer.WriteLine("\t\t<h:outputLabel/>");
                        }
                        else if ( attribute.Lookup != null )
                        {
                            // A lookup column becomes a dropdown with id "ddl" plus the property
                            // name, and the h:message below refers to that same id. With its
                            // label, the dropdown, the empty outputLabel and the message, it emits
                            // four children, which make two full grid rows.
                            writer.Write("\t\t<h:selectOneMenu value=\"#{");
                            writer.Write(beanName);
                            writer.Write(".");
                            writer.Write(model.SearchClass.InstanceVariableName);
                            writer.Write(".");
                            writer.Write(attribute.CodeVariableName);
                            writer.Write("}\" id=\"ddl");
                            writer.Write(attribute.CodePropertyName);
                            writer.Write("\" required=\"");
                            writer.Write(attribute.IsRequiredInSearch ? "true" : "false");
                            writer.WriteLine("\">");
                            writer.Write("\t\t\t<f:selectItems value=\"#{");
                            writer.Write(beanName);
                            writer.Write(".");
                            // The options come from a bean property named after the lookup model's
                            // instance variable plus "SelectItems", so the bean needs one such
                            // list for each lookup model used here.
                            writer.Write(attribute.Lookup.Model.InstanceVariableName);
                            writer.WriteLine("SelectItems}\"/>");
                            writer.WriteLine("\t\t</h:selectOneMenu>");
                            writer.WriteLine("\t\t<h:outputLabel/>");
                            writer.Write("    \t<h:message for=\"ddl");
                            writer.Write(attribute.CodePropertyName);
                            writer.WriteLine("\"/>");               
                        }
                        else if( JavaHelper.IsBoolean(dataType) )
                        {
                            // A boolean column emits only its label and the checkbox, which make
                            // one grid row. It has no required attribute and no message cell, so
                            // no validation message is shown for it.
                            writer.Write("\t\t<h:selectBooleanCheckbox value=\"#{");
                            writer.Write(beanName);
                            writer.Write(".");
                            writer.Write(model.SearchClass.InstanceVariableName);
                            writer.Write(".");
                            writer.Write(attribute.CodeVariableName);
                            writer.WriteLine("}\"/>");
                        }
                        else if( JavaHelper.IsDate(dataType) )
                        {
                            // A date column is a fixed eight-character text box with id "tb" plus
                            // the property name. The short date converter below turns the typed
                            // text into the bound date and back, and any conversion error shows in
                            // the matching h:message.
                            writer.Write("\t\t<h:inputText id=\"tb");
                            writer.Write(attribute.CodePropertyName);
                            writer.WriteLine("\" ");
                            writer.Write("\t\t\tsize=\"8\" required=\"");
                            writer.Write(attribute.IsRequiredInSearch ? "true" : "false");
                            writer.WriteLine("\"");
                            writer.Write("\t\t\tvalue=\"#{");
                            writer.Write(beanName);
                            writer.Write(".");
                            writer.Write(model.SearchClass.InstanceVariableName);
                            writer.Write(".");
                            writer.Write(attribute.CodeVariableName);
                            writer.WriteLine("}\">");
                            writer.WriteLine("\t\t\t<f:convertDateTime type=\"date\" dateStyle=\"short\"/>");
                            writer.WriteLine("\t\t</h:inputText>");
                            writer.WriteLine("\t\t<h:outputLabel/>");
                            writer.Write("\t\t<h:message for=\"tb");
                            writer.Write(attribute.CodePropertyName);
                            writer.WriteLine("\"/>");
                        }
                        else
                        {
                            writer.Write("\t\t<h:inputText id=\"tb");
                            writer.Write(attribute.CodePropertyName);
                            writer.WriteLine("\" ");
                            writer.Write("\t\t\t");
                            // When Size is null, the tab is followed directly by " required";
                            // otherwise both length attributes are written. For example, Size 50
                            // and PreferredDisplaySize 30 give maxlength="50" size="30"
                            // required="false" for an optional field.
                            writer.Write(attribute.Size == null ? "" : "maxlength=\"" + attribute.Size + "\" size=\"" + attribute.PreferredDisplaySize + "\"");
                            writer.Write(" required=\"");
                            writer.Write(attribute.IsRequiredInSearch ? "true" : "false");
                            writer.WriteLine("\"");
                            writer.Write("\t\t\tvalue=\"#{");
                            writer.Write(beanName);
                            writer.Write(".");
                            writer.Write(model.SearchClass.InstanceVariableName);
                            writer.Write(".");
                            writer.Write(attribute.CodeVariableName);
                            writer.WriteLine("}\">");
                            // The length validator is added only when Size is set, matching the
                            // maxlength above, so on the server side too the input is limited to
                            // that many characters.
                            if (attribute.Size != null)
                            {
                                writer.Write("\t\t\t<f:validateLength maximum=\"");
                                writer.Write(attribute.Size);
                                writer.WriteLine("\"/>");
                            }
                            writer.WriteLine("\t\t</h:inputText>");
                            writer.WriteLine("\t\t<h:outputLabel/>");
                            // The message id matches the "tb" id given to the input above; with
                            // the label, the input and the empty outputLabel, this makes four
                            // children, or two grid rows.
                            writer.Write("\t\t<h:message for=\"tb");
                            writer.Write(attribute.CodePropertyName);
                            writer.WriteLine("\"/>");
                        }
                    }
                }
                // add search button
                writer.WriteLine("\t\t<f:facet name=\"footer\">");
                writer.WriteLine("\t\t\t<h:panelGroup>");
                // The footer button is an actionListener bound to a method named "search" plus the
                // plural class name, so for a plural such as Orders the bean must provide
                // searchOrders.
                writer.Write("\t\t\t\t<h:commandButton value=\"");
                writer.Write(JavaHelper.getText("Search", isInternationalized));
                writer.Write("\" actionListener=\"#{");
                writer.Write(beanName);
                writer.Write(".search");
                writer.Write(model.ClassNamePlural);
                writer.WriteLine("}\"/>");
                writer.WriteLine("\t\t\t</h:panelGroup>");
                writer.WriteLine("\t\t</f:facet>");
                writer.WriteLine("\t</h:panelGrid>");
                writer.WriteLine("<br/>");
                // The asterisk legend is written whether or not any column is required in search,
                // and its text goes through the same internationalization switch as the other
                // labels.
                writer.WriteLine("<h:outputText styleClass=\"requiredMark\" value=\"*\"/>");
                writer.Write("<h:outputText styleClass=\"content\" value=\"");
                writer.Write(JavaHelper.getText("Denotes a required field", isInternationalized));
                writer.WriteLine(".\"/>");
                writer.WriteLine("</h:form>");
                writer.WriteLine("</f:view>");
            }
            finally
            {
                // Closing in finally flushes the buffered page text to disk and releases the file
                // handle, even when an exception ends the generation partway through.
                writer.Close();
            }
        }
    }
}
