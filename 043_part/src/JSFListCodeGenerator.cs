/*
 * Writes a JSF list page as JSP markup for one model class to outputFilePath. The page shows a
 * data table of that class's rows, and its EL expressions are bound to a backing bean. The single
 * method first captures the file's user code sections, then writes the page from top to bottom.
 * The jsf flags switch optional blocks on or off, and several blocks depend on each other. Paging
 * needs both the Tomahawk taglib and the scroller at the end, and delete needs both the
 * confirmDelete script and the delete column. Every expression shares one bean name, one row
 * variable name and one collection name.
 */
using System;
using System.IO;
using System.Text;
using SourceCutter;
using SourceCutter.Models;
using SourceCutter.Generators;

/// <summary>
/// Implements the JSF list-page generator contract and keeps no state of its own, so each call
/// depends only on its arguments.
/// </summary>
public class JSFListCodeGenerator : IJsfUserInterfaceCodeGenerator
{
    public void generateCode(ModelParams model, DaoParams dao, JsfParams jsf, String outputFilePath, SourceCutterProject project, SourceCutterApplication app)
    {
        // This must run before the StreamWriter below is created, because that constructor
        // overwrites the existing file and there would be nothing left to read from it.
        app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);
        StreamWriter sw = new StreamWriter(outputFilePath);
        try
        {
            // The page opens with a JSP comment naming the model class, so it never reaches the
            // rendered HTML.
            sw.WriteLine("<%--");
            sw.Write("  - List JSF page used to display ");
            sw.Write(model.ClassName);
            sw.WriteLine(" objects.");
            sw.WriteLine("  --%>");
						
            bool isInternationalized = project.IsInternationalized;
            String voName = model.InstanceVariableName;
            // Every EL expression below refers to this bean name, so it must match the name under
            // which the generated backing bean is registered.
            String beanName = NameHelper.convertDbNameToCodeName(jsf.ListWebPageName, true) + "Bean";

            sw.WriteLine("<%@ taglib uri=\"http://java.sun.com/jsf/html\" prefix=\"h\"%>");
            sw.WriteLine("<%@ taglib uri=\"http://java.sun.com/jsf/core\" prefix=\"f\"%>");
            // The Tomahawk taglib is declared only with paging, because the t:dataScroller near
            // the end is the only t: tag this page uses.
            if (jsf.IncludePaging)
            {
                sw.WriteLine("<%@ taglib uri=\"http://myfaces.apache.org/tomahawk\" prefix=\"t\"%>");
            }
			
            sw.WriteLine("");
            sw.WriteLine("<f:view>");
			
            // The confirmDelete script is written only when the delete column is, since that
            // column's onmousedown handler calls it.
            if (jsf.IncludeDelete)
            {
                String deletePromptText;
                if (isInternationalized)
                {
                    // With internationalization the prompt comes from a bundle key built from the
                    // class name; for ClassName Customer this yields
                    // #{bundle.CustomerDeletePrompt}.
                    deletePromptText = "#{bundle." + model.ClassName + "DeletePrompt}";
                }
                else
                {
                    deletePromptText = "Are you sure you want to delete this " + SourceCutter.Models.NameHelper.convertCodeNameToDisplayLabelName(model.ClassName) + "?";
                }
                sw.WriteLine("	<script type=\"text/javascript\">");
                sw.WriteLine("	function confirmDelete(item) {");
                // The prompt is placed as an h:outputText tag inside the JavaScript string, so JSF
                // renders the text on the server before the browser runs confirm.
                sw.Write("		if (confirm(\"<h:outputText value=\"");
                sw.Write(deletePromptText);
                sw.WriteLine("\"/>\")) {");
                // When the user confirms, the link's own onclick handler runs, which submits the
                // JSF command link.
                sw.WriteLine("			item.onclick();");
                sw.WriteLine("		}");
                sw.WriteLine("	}");
                sw.WriteLine("	</script>");
            }

            // globalOnly restricts this area to messages that are not tied to a specific
            // component.
            sw.WriteLine("<h:messages errorStyle=\"errorText\" infoStyle=\"content\" globalOnly=\"true\"/>");
			
            // The form id is built from the plural class name; for Customers it becomes
            // frmCustomersList.
            sw.Write("    <h:form id=\"frm");
            sw.Write(model.ClassNamePlural);
            sw.WriteLine("List\">");
            // Hidden fields carry the sort property and direction through each postback, both
            // through the value and through the bound component, so the sort survives across
            // requests.
            sw.Write("	<h:inputHidden id=\"hdnCurrentSortProperty\" value=\"#{");
            sw.Write(beanName);
            sw.WriteLine(".currentSortProperty}\"");
            sw.Write("			binding=\"#{");
            sw.Write(beanName);
            sw.WriteLine(".uiCurrentSortProperty}\"/>");
            sw.Write("	<h:inputHidden id=\"hdnCurrentSortDirection\" value=\"#{");
            sw.Write(beanName);
            sw.WriteLine(".currentSortDirection}\"");
            sw.Write("			binding=\"#{");
            sw.Write(beanName);
            sw.WriteLine(".uiCurrentSortDirection}\"/>");
			
            if (jsf.IncludePaging)
            {
                // The page index and first row index also travel through postbacks, so the
                // scroller returns to the same page.
                sw.Write("	<h:inputHidden id=\"hdnPageIndex\" value=\"#{");
                sw.Write(beanName);
                sw.WriteLine(".pageIndex}\"/>");
                sw.Write("	<h:inputHidden id=\"hdnFirstItemIndex\" value=\"#{");
                sw.Write(beanName);
                sw.WriteLine(".firstItemIndex}\"/>");
            }

            if (jsf.IncludeSearch)
            {
                // The search parameters are kept in a hidden field, so a filtered list stays
                // filtered after sorting, paging or deleting.
                sw.Write("	<h:inputHidden id=\"hdnSearchParams\" value=\"#{");
                sw.Write(beanName);
                sw.WriteLine(".searchParams}\"/>");
            }

            sw.WriteLine("	<h:panelGrid columns=\"1\" columnClasses=\"entryLabel, textEntry\" styleClass=\"content\" ");
            sw.WriteLine("			headerClass=\"contentHeader\" footerClass=\"center\">");
            sw.WriteLine("		<f:facet name=\"header\">");
            if (isInternationalized)
            {
                sw.Write("				<h:outputText value=\"#{bundle.");
                sw.Write(model.ClassName + "ListHeader");
                sw.WriteLine("}\" />");
            }
            else
            {
                sw.Write("				<h:outputText value=\"");
                sw.Write(SourceCutter.Models.NameHelper.convertCodeNameToDisplayLabelName(model.ClassNamePlural));
                sw.WriteLine("\"/>");
            }
            sw.WriteLine("		</f:facet>");
			
            // The link bar appears only if at least one of search or add is enabled, and the
            // separator only when both are.
            if (jsf.IncludeAdd || jsf.IncludeSearch)
            {
                sw.WriteLine("		<h:panelGrid columns=\"3\">");
                if (jsf.IncludeSearch)
                {
                    sw.Write("			<h:outputLink value=\"");
                    sw.Write(jsf.SearchWebPageNameWithType);
                    sw.WriteLine("\">");
                    sw.Write("				<h:outputText value=\"");
                    sw.Write(JavaHelper.getText("Search", isInternationalized));
                    sw.WriteLine("\"/>");
                    sw.WriteLine("			</h:outputLink>");
                }
				
                if (jsf.IncludeAdd)
                {
                    if (jsf.IncludeSearch)
                    {
                        sw.WriteLine("			<h:outputText value=\"&nbsp;|&nbsp;\" escape=\"false\"/>");
                    }
												
                    sw.WriteLine("	");
                    // The add URL is taken from the bean rather than written as a literal here,
                    // unlike the search link, which uses a fixed page name.
                    sw.Write("			<h:outputLink value=\"#{");
                    sw.Write(beanName);
                    sw.WriteLine(".addUrl}\">");
                    sw.Write("				<h:outputText value=\"");
                    sw.Write(JavaHelper.getText("Add " + SourceCutter.Models.NameHelper.convertCodeNameToDisplayLabelName(model.ClassName), isInternationalized));
                    sw.WriteLine("\"/>");
                    sw.WriteLine("			</h:outputLink>");
                }

                sw.WriteLine("		</h:panelGrid>");
            }
			
            // The table iterates the bean's collection and exposes each row under the model's
            // instance variable name, which the column expressions below use.
            sw.Write("		<h:dataTable value=\"#{");
            sw.Write(beanName);
            sw.Write(".");
            sw.Write(model.CollectionClass.InstanceVariableName);
            sw.Write("}\" var=\"");
            sw.Write(model.InstanceVariableName);
            sw.WriteLine("\"");
            // The table id dt plus the plural class name must equal the scroller's for attribute
            // written further down, or paging will not attach to this table.
            sw.Write("			id=\"dt");
            sw.Write(model.ClassNamePlural);
            sw.WriteLine("\"");
            sw.WriteLine("			styleClass=\"content\" cellspacing=\"0\" border=\"1\" style=\"border-collapse:collapse;\"");
            sw.WriteLine("			headerClass=\"tableHeader\"");
            sw.WriteLine("			rowClasses=\"odd, even\"");
            if (jsf.IncludePaging)
            {
                // The page size and first displayed row are both read from the bean, so the bean
                // controls paging as well as the scroller.
                sw.Write("			rows=\"#{");
                sw.Write(beanName);
                sw.WriteLine(".rowsPerPage}\"");
                sw.Write("			first=\"#{");
                sw.Write(beanName);
                sw.WriteLine(".firstItemIndex}\"");
            }

            // The table is bound to a component named after the collection plus Table, and the
            // view and edit columns read that component's rowIndex.
            sw.Write("			binding=\"#{");
            sw.Write(beanName);
            sw.Write(".");
            sw.Write(model.CollectionClass.InstanceVariableName);
            sw.WriteLine("Table}\">");
            sw.WriteLine("");
			
            // Only columns marked IsInList become table columns, in the order of
            // model.Table.Columns.
            foreach (TableColumn column in model.Table.Columns)
            {
                if (!column.IsInList)
                {
                    continue;
                }
			
                String dataType = column.LanguageDataType;
			
                sw.WriteLine("			<h:column>");
                sw.WriteLine("				<f:facet name=\"header\">");
                // Each header is a command link that calls the bean's sort listener and passes the
                // column name as the sort parameter.
                sw.Write("					<h:commandLink actionListener=\"#{");
                sw.Write(beanName);
                sw.WriteLine(".sort}\">");
                sw.Write("						<h:outputText value=\"");
                sw.Write(JavaHelper.getLabel(column, isInternationalized));
                sw.WriteLine("\"/>");
                sw.Write("						<f:param name=\"sort\" value=\"");
                sw.Write(column.CodeVariableName);
                sw.WriteLine("\"/>");
                // This expression toggles the direction. If this column is already the sort column
                // in direction 0, it sends 1; otherwise it sends 0. For example, while the list is
                // sorted by lastName in direction 0, clicking lastName sends 1 and clicking
                // firstName sends 0.
                sw.Write("						<f:param name=\"sortDirection\" value=\"#{('");
                sw.Write(column.CodeVariableName);
                sw.Write("' == ");
                sw.Write(beanName);
                sw.Write(".currentSortProperty && ");
                sw.Write(beanName);
                sw.WriteLine(".currentSortDirection == 0) ? 1 : 0}\"/>");
                sw.WriteLine("					</h:commandLink>");
                sw.WriteLine("				</f:facet>");
                // A lookup column shows text from another model. It indexes the bean's map for
                // that model's collection with this row's key value, then reads LookupTextField
                // from the entry found.
                if (column.Lookup != null)
                {
                    sw.Write("				<h:outputText value=\"#{");
                    sw.Write(beanName);
                    sw.Write(".");
                    sw.Write(column.Lookup.Model.CollectionClass.InstanceVariableName);
                    sw.Write("Map[");
                    sw.Write(model.InstanceVariableName);
                    sw.Write(".");
                    sw.Write(column.CodeVariableName);
                    sw.Write("].");
                    sw.Write(column.LookupTextField);
                    sw.WriteLine("}\"/>");
                }
                else if (JavaHelper.IsDate(dataType))
                {
                    // Date columns are formatted with a short date style instead of the raw value.
                    sw.Write("				<h:outputText value=\"#{");
                    sw.Write(model.InstanceVariableName);
                    sw.Write(".");
                    sw.Write(column.CodeVariableName);
                    sw.WriteLine("}\">");
                    sw.WriteLine("					<f:convertDateTime type=\"date\" dateStyle=\"short\"/>");
                    sw.WriteLine("				</h:outputText>");
                }
                else
                {
                    // All other columns print the property value directly.
                    sw.Write("				<h:outputText value=\"#{");
                    sw.Write(model.InstanceVariableName);
                    sw.Write(".");
                    sw.Write(column.CodeVariableName);
                    sw.WriteLine("}\"/>");
                }
                sw.WriteLine("			</h:column>");
            }
			
            StringBuilder paramsBuf = new StringBuilder();
            foreach (TableColumn column in model.Table.Columns)
            {
                if (column.IsPrimaryKeyField)
                {
                    paramsBuf.Append("<f:param name=\"");
                    paramsBuf.Append(column.CodeVariableName);
                    paramsBuf.Append("\" value=\"");
                    paramsBuf.Append("#{");
                    paramsBuf.Append(voName + "." + column.CodeVariableName);
                    paramsBuf.Append("}\"/>\n\r");
                }
            }
			
            // The view link for each row comes from the bean's viewLinks, indexed by the table's
            // current rowIndex, so the bean must supply one link per row in the same order.
            if (jsf.IncludeReadOnly)
            {
                sw.WriteLine("			<h:column>");
                sw.Write("				<h:outputLink value=\"#{");
                sw.Write(beanName);
                sw.Write(".viewLinks[");
                sw.Write(beanName);
                sw.Write(".");
                sw.Write(model.CollectionClass.InstanceVariableName);
                sw.WriteLine("Table.rowIndex]}\">");
                sw.Write("					<h:outputText value=\"");
                sw.Write(JavaHelper.getText("View", isInternationalized));
                sw.WriteLine("\"/>");
                sw.WriteLine("				</h:outputLink>");
                sw.WriteLine("			</h:column>");
            }
            // The edit links follow the same rule, with editLinks indexed by rowIndex.
            if (jsf.IncludeEdit)
            {
                sw.WriteLine("			<h:column>");
                sw.Write("				<h:outputLink value=\"#{");
                sw.Write(beanName);
                sw.Write(".editLinks[");
                sw.Write(beanName);
                sw.Write(".");
                sw.Write(model.CollectionClass.InstanceVariableName);
                sw.WriteLine("Table.rowIndex]}\">");
                sw.Write("					<h:outputText value=\"");
                sw.Write(JavaHelper.getText("Edit", isInternationalized));
                sw.WriteLine("\"/>");
                sw.WriteLine("				</h:outputLink>");
                sw.WriteLine("			</h:column>");
            }

            if (jsf.IncludeDelete)
            {
                sw.WriteLine("			<h:column>");
                // The confirmDelete script above is called from onmousedown, which runs before the
                // click reaches the command link.
                sw.WriteLine("				<h:commandLink onmousedown=\"return confirmDelete(this);\"");
                sw.Write("					actionListener=\"#{");
                sw.Write(beanName);
                // The listener name combines delete with the class name; for Customer it becomes
                // deleteCustomer, and the bean must expose a method with that name.
                sw.Write(".delete");
                sw.Write(model.ClassName);
                sw.WriteLine("}\">");
                sw.Write("					<h:outputText value=\"");
                sw.Write(JavaHelper.getText("Delete", isInternationalized));
                sw.WriteLine("\"/>");
                sw.WriteLine("				</h:commandLink>");
                sw.WriteLine("			</h:column>");
            }

            sw.WriteLine("	</h:dataTable>");
			
            if (jsf.IncludePaging)
            {
                // The scroller sits in its own full-width grid below the table, inside the outer
                // panel.
                sw.WriteLine("		<h:panelGrid columns=\"1\" styleClass=\"content\" columnClasses=\"content\" width=\"100%\">");
                sw.Write("			<t:dataScroller id=\"dt");
                sw.Write(model.ClassNamePlural);
                sw.WriteLine("Scroller\"");
                sw.Write("				for=\"dt");
                sw.Write(model.ClassNamePlural);
                sw.WriteLine("\"");
                // The fast steps jump 10 pages at a time, and at most 9 page numbers are shown at
                // once.
                sw.WriteLine("				fastStep=\"10\"");
                sw.WriteLine("				styleClass=\"content\"");
                sw.WriteLine("				paginator=\"true\"");
                sw.WriteLine("				paginatorMaxPages=\"9\"");
                sw.WriteLine("				paginatorTableClass=\"content\"");
                sw.WriteLine("				paginatorActiveColumnClass=\"activePageIndex\"");
                sw.Write("				actionListener=\"#{");
                sw.Write(beanName);
                sw.WriteLine(".pageChanged}\"");
                sw.WriteLine("			>");
                sw.WriteLine("				<f:facet name=\"first\">");
                // The labels for first, previous and fast rewind are hidden on page 0, so there is
                // no way to move before the first page.
                sw.Write("					<h:outputText value=\"");
                sw.Write(JavaHelper.getText("First ", isInternationalized));
                sw.WriteLine("\"");
                sw.Write("						rendered=\"#{");
                sw.Write(beanName);
                sw.WriteLine(".pageIndex != 0}\"/>");
                sw.WriteLine("				</f:facet>");
                sw.WriteLine("				<f:facet name=\"last\">");
                // The labels for last, next and fast forward are hidden when pageIndex equals
                // maxPageIndex, so they disappear on the final page.
                sw.Write("					<h:outputText value=\"");
                sw.Write(JavaHelper.getText(" Last", isInternationalized));
                sw.WriteLine("\"");
                sw.Write("						rendered=\"#{");
                sw.Write(beanName);
                sw.Write(".maxPageIndex != ");
                sw.Write(beanName);
                sw.WriteLine(".pageIndex}\"/>");
                sw.WriteLine("				</f:facet>");
                sw.WriteLine("				<f:facet name=\"previous\">");
                sw.WriteLine("					<h:outputText value=\" <\"");
                sw.Write("						rendered=\"#{");
                sw.Write(beanName);
                sw.WriteLine(".pageIndex != 0}\"/>");
                sw.WriteLine("				</f:facet>");
                sw.WriteLine("				<f:facet name=\"next\">");
                sw.WriteLine("					<h:outputText value=\"> \"");
                sw.Write("						rendered=\"#{");
                sw.Write(beanName);
                sw.Write(".maxPageIndex != ");
                sw.Write(beanName);
                sw.WriteLine(".pageIndex}\"/>");
                sw.WriteLine("				</f:facet>");
                sw.WriteLine("				<f:facet name=\"fastforward\">");
                sw.WriteLine("					<h:outputText value=\" >>\"");
                sw.Write("						rendered=\"#{");
                sw.Write(beanName);
                sw.Write(".maxPageIndex != ");
                sw.Write(beanName);
                sw.WriteLine(".pageIndex}\"/>");
                sw.WriteLine("				</f:facet>");
                sw.WriteLine("				<f:facet name=\"fastrewind\">");
                sw.WriteLine("					<h:outputText value=\"<< \"");
                sw.Write("						rendered=\"#{");
                sw.Write(beanName);
                sw.WriteLine(".pageIndex != 0}\"/>");
                sw.WriteLine("				</f:facet>");
                sw.WriteLine("			</t:dataScroller>");
                sw.WriteLine("		</h:panelGrid>");
            }
						
            // The outer grid, the form and the view are closed in the reverse order of opening,
            // which keeps the tag nesting intact.
            sw.WriteLine("	</h:panelGrid>");
            sw.WriteLine("	</h:form>");
            sw.WriteLine("</f:view>");
        }
        finally
        {
            // The writer is closed even if a model or helper call throws, so the file handle is
            // released, but the file may then be left partly written.
            sw.Close();
        }
    }
}
