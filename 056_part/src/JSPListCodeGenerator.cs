/*
 * Writes a JSP list page for one model to outputFilePath, with output in page order: taglib
 * directives, a delete-confirmation script, a heading, optional Search/Add links, a results table,
 * and an optional paging row. The model's list columns drive both the header row and the per-row
 * cells. The primary-key columns drive the query strings of the per-row View, Edit and Delete
 * actions. The jsp flags decide which optional parts are written. User code sections are read from
 * the old file before the writer truncates it, and the writer is closed even if generation throws.
 */
using System;
using System.IO;
using System.Text;
using SourceCutter;
using SourceCutter.Generators;
using SourceCutter.Models;

public class JSPListCodeGenerator : IJspUserInterfaceCodeGenerator 
{
    public void generateCode(ModelParams model, DaoParams dao, JspParams jsp, string outputFilePath, SourceCutterProject project, SourceCutterApplication app)
    {	
        // Parse existing outputFilePath for user code and save for later when we generate out a fresh version
        app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);

        // Constructing a StreamWriter on a path creates or truncates the file, so the user-code
        // read above must happen first or it would see an empty file.
        StreamWriter sw = new StreamWriter(outputFilePath);

        try
        { 
            // The model's instance variable name does two jobs. With "Area" appended it becomes
            // the controller's functionalArea value, and it is also the forEach loop variable used
            // in cell expressions. For example, "order" gives "orderArea" and cells like
            // ${order.total}.
            string functionalArea = model.InstanceVariableName;
            string collection = model.CollectionClass.InstanceVariableName;
            int numberOfColumns = 0;

	        // The c and fmt prefixes back the c:url, c:out, c:forEach and fmt:formatDate tags
	        // written below. The razor prefix backs the lookup and paging tags.
	        sw.WriteLine("<%@ taglib uri=\"/WEB-INF/c.tld\" prefix=\"c\" %>");
	        sw.WriteLine("<%@ taglib uri=\"/WEB-INF/fmt.tld\" prefix=\"fmt\" %>");
	        sw.WriteLine("<%@ taglib uri=\"/WEB-INF/IxlaZo.tld\" prefix=\"razor\" %>");
	        sw.WriteLine("");

            sw.WriteLine("<script language=\"javascript\">");
            sw.WriteLine("    function confirmDelete() {");
            sw.Write("        return confirm(\"Are you sure you want to delete this ");
            sw.Write(NameHelper.convertCodeNameToDisplayLabelName(model.ClassName));
            sw.WriteLine("?\");");
            sw.WriteLine("    }");
            sw.WriteLine("</script>");
            sw.WriteLine("");

            sw.Write("<div class=\"contentHeader\" align=\"center\">");
            sw.Write(NameHelper.convertCodeNameToDisplayLabelName(model.ClassNamePlural));
            sw.WriteLine("</div>");

	        sw.WriteLine("");
   	        sw.WriteLine("<table class=\"content\" align=\"center\">");

            // The URL variable is named "add" + ClassName + "Url", for example addCustomerUrl for
            // "Customer". The Add link written further down refers to the same name, so both
            // spellings must change together.
            if (jsp.IncludeAdd)
            {
   	            sw.Write("	<c:url value=\"/controller\" var=\"add");
                sw.Write(model.ClassName);
                sw.WriteLine("Url\">");

   		        sw.Write("		<c:param name=\"functionalArea\" value=\"");
                sw.Write(functionalArea);
                sw.WriteLine("Area\"/>");
		        sw.WriteLine("		<c:param name=\"action\" value=\"add\"/>");
		        sw.WriteLine("		<c:param name=\"finishUrl\" value=\"${finishUrl}\"/>");
   	            sw.WriteLine("	</c:url>");
            }

            if (jsp.IncludeSearch)
            {
                sw.WriteLine("	<c:url value=\"/controller\" var=\"searchUrl\">");
		        sw.Write("		<c:param name=\"functionalArea\" value=\"");
                sw.Write(functionalArea);
                sw.WriteLine("Area\"/>");
		        sw.WriteLine("		<c:param name=\"action\" value=\"search\"/>");
   	            sw.WriteLine("	</c:url>");
            }

            // The link row is written only when at least one link is enabled. The separator is
            // written only when both links are.
            if (jsp.IncludeAdd || jsp.IncludeSearch)
            {
		        sw.WriteLine("	<tr>");
		        sw.WriteLine("		<td align=\"right\">");
                if (jsp.IncludeSearch)
                {
		            sw.WriteLine("		<a href='<c:out value=\"${searchUrl}\"/>'>Search</a>");
                }
		        sw.WriteLine("	");
                if (jsp.IncludeAdd)
                {
                    if (jsp.IncludeSearch)
                    {
		                sw.WriteLine("		&nbsp;|&nbsp;");
                    }
		            sw.WriteLine("	");
		            sw.Write("		<a href='<c:out value=\"${add");
                    sw.Write(model.ClassName);
                    sw.Write("Url}\"/>'>Add ");
                    sw.Write(NameHelper.convertCodeNameToDisplayLabelName(model.ClassName));
                    sw.WriteLine("</a>");
                }
        		sw.WriteLine("	");
   	            sw.WriteLine("		</td>");
   	            sw.WriteLine("	</tr>");
            }


            sw.WriteLine("	<tr>");
   	        sw.WriteLine("		<td>");
   	        sw.WriteLine("		<table class=\"content\" cellspacing=\"0\" border=\"1\" style=\"border-collapse:collapse;\" align=\"center\">");
	        sw.WriteLine("");
            

            foreach(TableColumn column in model.Table.Columns)
            {
                if (column.IsInList)
                    numberOfColumns++;
            }
            numberOfColumns += (jsp.IncludeEdit ? 1 : 0) +
                                (jsp.IncludeDelete ? 1 : 0) +
                                (jsp.IncludeReadOnly ? 1 : 0);

	        sw.WriteLine("");
	        sw.WriteLine("			<tr class=\"tableHeader\">");
            // This loop uses the same IsInList filter and column order as the body loop further
            // down, so each header lines up with its cell. The blank headers after it follow the
            // same view, edit, delete order as the action cells.
            foreach (TableColumn column in model.Table.Columns)
            {
                if (column.IsInList)
                {
                    // The sort link toggles direction. If this column is currentSort and the
                    // direction is 0, the link asks for sortDirection=1; otherwise it asks for 0.
                    // Clicking "name" first gives direction 0, the next render links to 1, and the
                    // render after that falls to otherwise and links to 0 again.
                    if (column.IsSortable)
                    {
                        sw.WriteLine("					<th>");
                        sw.WriteLine("                        <c:choose>");
                        sw.Write("                            <c:when test='${\"");
                        sw.Write(column.CodeVariableName);
                        sw.WriteLine("\" eq currentSort && currentSortDirection eq 0}'>");
                        sw.WriteLine("                        <!-- If the same column is sorted twice in a row, sort descending -->");
                        sw.Write("                        <a href='<c:out value=\"${sortUrl}\"/>&sort=");
                        sw.Write(column.CodeVariableName);
                        sw.Write("&sortDirection=1'>");
                        sw.Write(column.DisplayLabel);
                        sw.WriteLine("</a>");
                        sw.WriteLine("                            </c:when>");
                        sw.WriteLine("                            <c:otherwise>");
                        sw.Write("                        <a href='<c:out value=\"${sortUrl}\"/>&sort=");
                        sw.Write(column.CodeVariableName);
                        sw.Write("&sortDirection=0'>");
                        sw.Write(column.DisplayLabel);
                        sw.WriteLine("</a>");
                        sw.WriteLine("                            </c:otherwise>");
                        sw.WriteLine("                        </c:choose>");
                        sw.WriteLine("                    </th>");
                    }
                    else
                    {
   			            sw.Write("					<th>");
                        sw.Write(column.DisplayLabel);
   			            sw.WriteLine("</th>");
                    }
                }
            }
            if (jsp.IncludeReadOnly)
            {
		        sw.WriteLine("				<th>&nbsp;</th>");
            }
            if (jsp.IncludeEdit)
            {
		        sw.WriteLine("				<th>&nbsp;</th>");
            }
            if (jsp.IncludeDelete)
            {
		        sw.WriteLine("				<th>&nbsp;</th>");
            }
			sw.WriteLine("    			</tr>");
	        sw.WriteLine("	");
	        // The view, edit and delete URL variables are defined once, before the loop, with
	        // functionalArea and action already in the query string. Each row then appends only
	        // its key parameters.
	        sw.Write("	<c:url value=\"/controller?functionalArea=");
   		    sw.Write(functionalArea);
   		    sw.Write("Area&action=view\" var=\"view");
   		    sw.Write(model.ClassName);
   		    sw.WriteLine("Url\">");
	        sw.WriteLine("		<c:param name=\"finishUrl\" value=\"${finishUrl}\"/>");
	        sw.WriteLine("	</c:url>");
	        sw.Write("	<c:url value=\"/controller?functionalArea=");
   		    sw.Write(functionalArea);
   		    sw.Write("Area&action=edit\" var=\"edit");
   		    sw.Write(model.ClassName);
   		    sw.WriteLine("Url\">");
	        sw.WriteLine("		<c:param name=\"finishUrl\" value=\"${finishUrl}\"/>");
	        sw.WriteLine("	</c:url>");
	        sw.Write("	<c:url value=\"/controller?functionalArea=");
   		    sw.Write(functionalArea);
   		    sw.Write("Area&action=delete\" var=\"delete");
   		    sw.Write(model.ClassName);
   		    sw.WriteLine("Url\">");
	        sw.WriteLine("		<c:param name=\"finishUrl\" value=\"${finishUrl}\"/>");
	        sw.WriteLine("	</c:url>");
	        sw.WriteLine("");

            // Each item is bound to a variable named after functionalArea, which is how the
            // ${functionalArea.column} expressions in the cells resolve.
            sw.Write("    <c:forEach var=\"");
            sw.Write(functionalArea + "\"");
            sw.Write(" items=\"${");
            sw.Write(collection + "}\"");
            sw.WriteLine(" varStatus=\"rowInfo\">");

            sw.WriteLine("        <%-- Determine stylesheet class based on odd or even row --%>");
            sw.WriteLine("        <c:choose>");
            // rowInfo.count starts at 1, so the first row gets class "odd". Each branch writes
            // only an opening tr; the matching close is written after the action cells.
            sw.WriteLine("            <c:when test=\"${rowInfo.count % 2 == 0}\">");
            sw.WriteLine("                	<tr class=\"even\">");
            sw.WriteLine("            </c:when>");
            sw.WriteLine("            <c:otherwise>");
            sw.WriteLine("                	<tr class=\"odd\">");
            sw.WriteLine("            </c:otherwise>");
            sw.WriteLine("        </c:choose>");

            String dataType;
            foreach(TableColumn column in model.Table.Columns)
            {
                if (column.IsInList)
                {
                    dataType = column.LanguageDataType;
			        sw.WriteLine("				<td>");

                    // Lookup columns defer rendering to razor:lookup. The tag is given the row
                    // bean and property, a map named after the lookup model's collection variable
                    // plus "Map", and the value and text property names.
                    if (column.Lookup != null)
                    {
			            sw.Write("					<razor:lookup beanName=\"");
   		                sw.Write(functionalArea);
   		                sw.Write("\" property=\"");
                        sw.Write(column.CodeVariableName);
   		                sw.WriteLine("\"");
			            sw.Write("						items=\"");
                        sw.Write(column.Lookup.Model.CollectionClass.InstanceVariableName);
   		                sw.WriteLine("Map\" "); 
			            sw.Write("						itemValueProperty=\"");
                        sw.Write(column.LookupValueField);
   		                sw.WriteLine("\"");

			            sw.Write("						itemTextProperty=\"");
                        sw.Write(column.LookupTextField);
   		                sw.WriteLine("\"/>");
                    }
                    else
                    {
                        // Types that JavaHelper.IsDate accepts are formatted with the fixed
                        // pattern MM/dd/yyyy. All other values go through c:out, which escapes XML
                        // characters by default.
                        if (JavaHelper.IsDate(dataType))
                        {
                            sw.Write("					<fmt:formatDate value=\"${");
                            sw.Write(functionalArea);
                            sw.Write(".");
                            sw.Write(column.CodeVariableName);
                            sw.WriteLine("}\" pattern=\"MM/dd/yyyy\"/>");
                        }
                        else
                        {
			                sw.Write("					<c:out value=\"${");
                            sw.Write(functionalArea);
                            sw.Write(".");
                            sw.Write(column.CodeVariableName);
                            sw.WriteLine("}\"/>");
                        }
                    }
			        sw.WriteLine("				</td>");
                }
            }

            // Each primary-key column, in column order, adds "&name=${area.name}". For example,
            // keys orderId and lineNo with area "order" give
            // "&orderId=${order.orderId}&lineNo=${order.lineNo}". The leading & works because the
            // base URLs already carry a query string. With no key columns the string stays empty
            // and the links carry only the base URL.
            StringBuilder primaryKeyParams = new StringBuilder();
            foreach (TableColumn column in model.Table.Columns)
            {
                if (column.IsPrimaryKeyField)
                {
                    primaryKeyParams.Append("&");

                    primaryKeyParams.Append(column.CodeVariableName);

                    primaryKeyParams.Append("=");
                    primaryKeyParams.Append("${");
                    primaryKeyParams.Append(functionalArea + "." + column.CodeVariableName);
                    primaryKeyParams.Append("}");
                }
            }

            // The key string is appended inside the c:out value, so the URL variable and the key
            // expressions are evaluated together when the page runs.
            if (jsp.IncludeReadOnly)
            {
                sw.Write("				<td><a href='<c:out value=\"${view");
                sw.Write(model.ClassName);
                sw.Write("Url}");
                sw.Write(primaryKeyParams);
                sw.WriteLine("\"/>'>View</a></td>");
            }

            if (jsp.IncludeEdit)
            {
                sw.Write("				<td><a href='<c:out value=\"${edit");
                sw.Write(model.ClassName);
                sw.Write("Url}");
                sw.Write(primaryKeyParams);
                sw.WriteLine("\"/>'>Edit</a></td>");
            }

            if (jsp.IncludeDelete)
            {
                // Delete posts a form, because the command deletes only on a POST request.
                sw.Write("				<td><form method=\"post\" action='<c:out value=\"${delete");
                sw.Write(model.ClassName);
                sw.Write("Url}");
 		        sw.Write(primaryKeyParams);
                // The action attribute's closing quote ends here, and the onsubmit attribute on
                // the next line continues the same form tag.
                sw.WriteLine("\"/>'");

                // The confirmDelete function is written at the top of the page. Returning false
                // from it cancels the submit.
                sw.WriteLine("                onsubmit='return confirmDelete();'><input type=\"submit\" value=\"Delete\"/></form></td>");
            }

            sw.WriteLine("		        </tr>");
            sw.WriteLine("");
            sw.WriteLine("    </c:forEach>");
            sw.WriteLine("		</table>");
            sw.WriteLine("		</td>");
            sw.WriteLine("	</tr>");

            // recordsPerPage takes jsp.ItemsPerPage when it has a value, and 10 when it is null.
            // The tag reads totalItems, page and pagingUrl from the page's scope at run time.
            if (jsp.IncludePaging)
            {
	            sw.WriteLine("	<tr>");
	            sw.WriteLine("		<td align=\"center\">");
                sw.Write("			<razor:paging totalRecordCount=\"${totalItems}\" recordsPerPage=\"");
                sw.Write(jsp.ItemsPerPage != null ? jsp.ItemsPerPage.Value : 10);
                sw.WriteLine("\"");
	            sw.WriteLine("					currentPage=\"${page}\" pageLink=\"${pagingUrl}\" />");
	            sw.WriteLine("		</td>");
	            sw.WriteLine("	</tr>");
            }
            sw.WriteLine("</table>");
	         
            // Flush then close inside finally releases the file handle even if reading a model
            // property throws partway through. In that case the file holds only the part written
            // so far.
            sw.Flush();
		}
		finally
		{
		    sw.Close();
			sw.Dispose();
		}
    }
}
