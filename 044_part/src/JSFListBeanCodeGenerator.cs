/*
 * Writes the Java source of a JSF backing bean for a list page that shows one model's rows, driven
 * by the model, DAO and page settings passed in. generateCode streams the bean text top to bottom:
 * package and imports, constants and fields, then the constructor, the lazy data loader, link
 * building, accessors, sorting, optional search and paging members, and the delete handler. Passes
 * over the table's columns pick out the filter column, primary keys, lookup columns and sortable
 * lookups, and a shared set keeps each lookup's field, load and accessor from being written twice.
 * User-edited sections are read from the old file before it is overwritten and are written back at
 * three fixed points.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

using SourceCutter.Models;
using SourceCutter.Generators;

/// <summary>
/// Implements the generator interface with one method and keeps no fields; everything it needs
/// comes in through the parameters, and the preserved user code travels through app.
/// </summary>
public class JSFListBeanCodeGenerator : SourceCutter.Generators.IJsfUserInterfaceCodeGenerator { 

	/// <summary>
	/// Builds one bean from model (class, collection, search and dictionary names plus table
	/// columns), dao (data access class names), jsf (page names and the search, paging, read-only,
	/// edit and filter switches) and project (the base namespace), writing the result to
	/// outputFilePath.
	/// </summary>
	public void generateCode(SourceCutter.Models.ModelParams model,
		SourceCutter.Models.DaoParams dao,
		JsfParams jsf,
		string outputFilePath,
        SourceCutterProject project,
        SourceCutterApplication app)
	{ 
        //Load current user code
        app.ExistingUserCodeSections = SourceCutter.FileHelper.GetUserCodeSections(outputFilePath,model.ProgrammingLanguage);

        //Create a new file to write the generated code to
		StreamWriter sw = new StreamWriter(outputFilePath);

		// The finally block closes the writer whether or not generation runs to the end.
		try {		
			// Do transformation 
			string beanInstanceVariable = NameHelper.convertDbNameToCodeName(jsf.ListWebPageName, false) + "Bean";

			// Holds the column whose name matches jsf.ListFilter; the first column pass sets it
			// and the filter branch of loadData reads its names and data type.
			TableColumn col = null;

			// Package
			sw.Write("package ");
			// The package is built from the project's default namespace joined with the list
			// package, so the bean lands next to the other list-page code.
			sw.Write(NameHelper.getFullClassName(project.DefaultNamespace, jsf.ListPackage, null));
			sw.WriteLine(";");
			sw.WriteLine("");				
			
			// Imports
			sw.Write("import ");
			// Wildcard imports of the DAO and model packages let the bean name the DAO, model,
			// search and dictionary classes without qualifying them.
			sw.Write(NameHelper.getFullClassName(project.DefaultNamespace, dao.Namespace, null));
			sw.WriteLine(".*;");
			
			sw.Write("import ");
			sw.Write(NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace, null));
			sw.WriteLine(".*;");

			sw.WriteLine("import com.ixlazo.sql.*;");
			sw.WriteLine("import java.util.*;");
			sw.WriteLine("import javax.faces.event.*;");
			sw.WriteLine("import javax.faces.component.*;");			
			sw.WriteLine("import com.ixlazo.faces.*;");
			sw.WriteLine("import com.ixlazo.util.*;");
			sw.WriteLine("import java.io.*;");
			sw.WriteLine("import java.net.*;");
			
			// The data scroller import is only needed by pageChanged, which casts its event to
			// ScrollerActionEvent, so it is written only when paging is on.
			if (jsf.IncludePaging) {
				sw.WriteLine("import org.apache.myfaces.custom.datascroller.*;");
			}
			
			// The user section is written after the fixed imports, so imports added by hand
			// survive regeneration.
			sw.WriteLine(SourceCutter.FileHelper.WriteUserCodeSection("Custom Imports", model.ProgrammingLanguage,app));
			
			// Class definition
			sw.WriteLine("");
			sw.WriteLine("/**");
			sw.WriteLine(" * JSF Backing Bean used to support List JSF pages that display");
			sw.Write(" * ");
				sw.Write(model.ClassName);
				sw.WriteLine(" objects.");
			sw.WriteLine(" */");			
			sw.Write("public class ");
				sw.Write(beanInstanceVariable);
				sw.WriteLine(" {");
			sw.WriteLine(SourceCutter.FileHelper.WriteUserCodeSection("Custom Member Variables", model.ProgrammingLanguage,app));
			sw.WriteLine("	/**");
			sw.WriteLine("	 * Url to which the page should redirect when all processing is completed.");
			sw.WriteLine("	 */ ");
			// FINISH_URL_PARAM names the query string key used to carry the return address to
			// other pages; keyBuilder and getAddUrl write that key as a literal.
			sw.WriteLine("	public final static String FINISH_URL_PARAM = \"finishUrl\";");						
			sw.WriteLine("	/**");
			sw.Write("	 * Property name from ");
				sw.Write(model.ClassName);
				sw.WriteLine(" that is used for sorting");
			sw.WriteLine("	 * the displayed list.");
			sw.WriteLine("	 */");
			// SORT_PROPERTY_PARAM and SORT_DIRECTION_PARAM are read by the constructor and sort
			// and written back by getFinishUrl, so a returning user sees the same ordering.
			sw.WriteLine("	public final static String SORT_PROPERTY_PARAM = \"sort\";");
			sw.WriteLine("	/**");
			sw.WriteLine("	 * Constant value from ClassSorter specifying ascending or");
			sw.WriteLine("	 * descending order.");
			sw.WriteLine("	 */");
			sw.WriteLine("	public final static String SORT_DIRECTION_PARAM = \"sortDirection\";");
			
			// The search constant, like the paging one below, exists only when its feature is on,
			// since only the matching generated code refers to it.
			if (jsf.IncludeSearch) {
				sw.WriteLine("	/**");
				sw.WriteLine("	 * Delimited String of search parameter values.");
				sw.WriteLine("	 */");
				sw.WriteLine("	public final static String SEARCH_PARAMS = \"searchParams\";");
			}
			
			if (jsf.IncludePaging) {
				sw.WriteLine("	/**");
				sw.WriteLine("	 * Zero based page index that should be displayed.");
				sw.WriteLine("	 */");
				sw.WriteLine("	public final static String PAGE_INDEX_PARAM = \"page\";");		
			}
			
			// The list field starts as null; loadData treats null as not yet loaded, so it is the
			// lazy loading flag as well as the data.
			sw.Write("	private List ");
				sw.Write(model.CollectionClass.InstanceVariableName);
				sw.WriteLine(";");
			// The UIData field is filled through its mutator by the page's component binding;
			// delete reads the selected row from it and getMaxPageIndex reads paging from it.
			sw.Write("	private UIData ");
				sw.Write(model.CollectionClass.InstanceVariableName);
				sw.WriteLine("Table;");
			sw.WriteLine("	private String currentSortProperty;");
			sw.WriteLine("	private int currentSortDirection;");
			sw.WriteLine("	private String finishUrl;");
			// These two UIInput fields are bound to hidden inputs on the page and give sort the
			// last used property and direction when the request carries none.
			sw.WriteLine("	private UIInput uiCurrentSortProperty;");
			sw.WriteLine("	private UIInput uiCurrentSortDirection;");
			
			// viewLinks and editLinks map a row index to a ready built URL; initLinks fills them
			// and they are only declared when view or edit pages are generated.
			if (jsf.IncludeReadOnly) {
				sw.WriteLine("	private Map viewLinks = new HashMap();");
			}
			
			if (jsf.IncludeEdit) {
				sw.WriteLine("	private Map editLinks = new HashMap();");
			}
			
			if (jsf.IncludeSearch) {
				sw.WriteLine("	private String searchParams;");
			}
			
			// rowsPerPage is written as a literal from jsf.ItemsPerPage, so the page size is fixed
			// at generation time unless the setter changes it at run time.
			if (jsf.IncludePaging) {
				sw.Write("	private int rowsPerPage = ");
					sw.Write(jsf.ItemsPerPage);
					sw.WriteLine(";");
				sw.WriteLine("	private int firstItemIndex;");
				sw.WriteLine("	private int pageIndex;");
			}

			sw.WriteLine("	");
			
			// This StringBuilder will be used to create a single call that will add all
			// of the primary keys as request parameters.
			StringBuilder keyBuilder = new StringBuilder();
			// Every view and edit link starts with the encoded finish URL, so the target page can
			// send the user back to the list with its search, page and sort intact.
			keyBuilder.Append("\"?finishUrl=\" + URLEncoder.encode(getFinishUrl(), \"UTF-8\") ");
			
			// Columns that share a lookup model share its dictionary field, its load and its
			// accessor.
			HashSet<string> declaredLookups = new HashSet<string>();
			// One pass does three jobs: finds the filter column, declares lookup dictionary
			// fields, and appends one URL parameter per primary key column to keyBuilder.
			foreach (TableColumn column in model.Table.Columns) {
				string type = column.LanguageDataType;

				// The list filter column and its parameter constant, read by the filter branch in loadData.
				if (column.Name == jsf.ListFilter) {
					col = column;
					// The constant name comes from convertCodeNameToConstantName and its value is
					// the column's code variable name, which becomes the query string key the
					// filter branch reads.
					sw.WriteLine("	public final static String " + NameHelper.convertCodeNameToConstantName(column.CodeVariableName) + "_PARAM = \"" + column.CodeVariableName + "\";");
				}

				// Add a dictionary map for lookup fields
				if (column.Lookup != null && column.IsInList && declaredLookups.Add("field " + column.Lookup.Model.DictionaryClass.InstanceVariableName)) {
					sw.Write("	private Map ");
					sw.Write(column.Lookup.Model.DictionaryClass.InstanceVariableName);
					sw.WriteLine(";");
				}
				
				// If this column is the primary key generate the code to add it to a url parameter.
				if (column.IsPrimaryKeyField) {
					keyBuilder.Append(" + \"&");
					keyBuilder.Append(column.CodeVariableName);
					keyBuilder.Append("=\" + URLEncoder.encode(");
					
					// For a model Order with key column orderId this appends + "&orderId=" +
					// URLEncoder.encode( followed by the JavaHelper.BoxType result for
					// nextOrder.getOrderId(), then .toString(), "UTF-8"); the nextOrder name
					// matches the loop variable that initLinks declares.
					keyBuilder.Append(JavaHelper.BoxType(type, "next" + model.ClassName + ".get" + column.CodePropertyName + "()"));
					
					keyBuilder.Append(".toString(), \"UTF-8\")");					
				}
			}
			
			sw.WriteLine("	");
			sw.WriteLine("	/**");
			sw.WriteLine("	 * Constructor.");
			sw.WriteLine("	 * @throws Exception");
			sw.WriteLine("	 */");
			sw.Write("	public ");
				sw.Write(beanInstanceVariable);
				sw.WriteLine("() throws Exception {");					
			// The constructor reads the query string once per bean instance, so links built from
			// getFinishUrl rebuild the same list state.
			sw.WriteLine("		/* Load possible parameters from the query string */");
			
			if (jsf.IncludePaging) {
				// firstItemIndex is derived from the page, for example page 2 with 10 rows per
				// page gives 20; without the parameter both stay at 0.
				sw.WriteLine("		if (FacesRequestHelper.containsParameter(PAGE_INDEX_PARAM)) {");
				sw.WriteLine("				pageIndex = FacesRequestHelper.getintParameter(PAGE_INDEX_PARAM);");
				sw.WriteLine("				firstItemIndex = pageIndex * rowsPerPage;");
				sw.WriteLine("		}");
			}
			
			if (jsf.IncludeSearch) {
				sw.WriteLine("		searchParams = FacesRequestHelper.getStringParameter(SEARCH_PARAMS);");
			}
			
			// The sort property is read unconditionally and may be null, while the direction is
			// only assigned when present, so otherwise it keeps Java's int default of 0.
			sw.WriteLine("		currentSortProperty = FacesRequestHelper.getStringParameter(SORT_PROPERTY_PARAM);");
			sw.WriteLine("                 ");
			sw.WriteLine("		if (FacesRequestHelper.containsParameter(SORT_DIRECTION_PARAM)) {");
			sw.WriteLine("			currentSortDirection = FacesRequestHelper.getintParameter(SORT_DIRECTION_PARAM);");
			sw.WriteLine("		}");
			sw.WriteLine("	}");
			sw.WriteLine("	");
			sw.WriteLine("	/**");
			sw.WriteLine("	 * Accessor method to get the UIData element used for the primary table.");
			sw.WriteLine("	 * @return UIData for the primary data table.");
			sw.WriteLine("	 */");
			sw.Write("	public UIData get");
			sw.Write(NameHelper.makeFirstLetterUpper(model.CollectionClass.InstanceVariableName));
			sw.WriteLine("Table() {");
			sw.Write("		return ");
			sw.Write(model.CollectionClass.InstanceVariableName);
			sw.WriteLine("Table;");
			sw.WriteLine("	}");
			sw.WriteLine("	");
			sw.WriteLine("	/**");
			sw.WriteLine("	 * Mutator method to set the UIData element used for the primary table.");
			sw.Write("	 * @param ");
			sw.Write(model.CollectionClass.InstanceVariableName);
			sw.WriteLine("Table UIData for the primary data table.");
			sw.WriteLine("	 */");
			sw.Write("	public void set");
			sw.Write(NameHelper.makeFirstLetterUpper(model.CollectionClass.InstanceVariableName));
			sw.Write("Table(UIData ");
			sw.Write(model.CollectionClass.InstanceVariableName);
			sw.WriteLine("Table) {");
			sw.Write("		this.");
			sw.Write(model.CollectionClass.InstanceVariableName);
			sw.Write("Table = ");
			sw.Write(model.CollectionClass.InstanceVariableName);
			sw.WriteLine("Table;");
			sw.WriteLine("	}");
			sw.WriteLine("	");
			sw.WriteLine("	/**");
			sw.Write("	 * Loads the list of ");
			sw.Write(model.ClassName);
			sw.WriteLine(" objects for the data table. The");
			sw.WriteLine("	 * list is lazily loaded, so the first call to this function will populate");
			sw.WriteLine("	 * the list.  All subsequent calls will use the list populated from the");
			sw.WriteLine("	 * first call.");
			sw.WriteLine("	 * @throws Exception");
			sw.WriteLine("	 */");
			// loadData runs its body only while the list is null; getter calls after the first
			// load reuse the list, and the whole load runs inside one DatabaseManager that the
			// finally closes.
			sw.WriteLine("	private void loadData() throws Exception {");
			sw.Write("		if (");
			sw.Write(model.CollectionClass.InstanceVariableName);
			sw.WriteLine(" == null) {	");
			sw.WriteLine("			DatabaseManager dbManager = new DatabaseManager();");
			sw.WriteLine("			try {");
			sw.Write("				");
			sw.Write(dao.ClassName);
			sw.Write(" ");
			sw.Write(dao.InstanceVariableName);
			sw.Write(" = new ");
			sw.Write(dao.ClassName);
			sw.WriteLine("(dbManager);");
			sw.WriteLine("				");
			
			// Search parameters come first from the query string (set in the constructor) and,
			// failing that, from the hidden search field of the posted form, for example
			// frmOrdersList followed by the naming separator and hdnSearchParams for plural
			// Orders.
			if (jsf.IncludeSearch) {
				sw.WriteLine("				if (searchParams == null) {");
				sw.Write("                    searchParams = (String)FacesUtils.getSubmittedValue(\"frm");
				sw.Write(model.ClassNamePlural);
				sw.WriteLine("List\" +");
				sw.WriteLine("                            NamingContainer.SEPARATOR_CHAR + \"hdnSearchParams\");");
				sw.WriteLine("                }");
				sw.WriteLine("				");
				// This opens the search block without closing it; the brace is closed later by the
				// filter or unfiltered branch, which is why those branches check IncludeSearch.
				sw.WriteLine("				if (searchParams != null) {");
				sw.Write("					");
				sw.Write(model.SearchClass.ClassName);
				sw.Write(" ");
				sw.Write(model.SearchClass.InstanceVariableName);
				sw.Write(" = new ");
				sw.Write(model.SearchClass.ClassName);
				sw.WriteLine("(searchParams);");
				
				// With strong collections the generated code calls toList() on the DAO result;
				// otherwise it copies the DAO result into a new ArrayList, so both paths end with
				// a List.
				if (model.UseStrongCollections) {
					sw.Write("					");
					sw.Write(model.CollectionClass.InstanceVariableName);
					sw.Write(" = ");
					sw.Write(dao.InstanceVariableName);
					sw.Write(".list");
					sw.Write(model.ClassNamePlural);
					sw.Write("(");
					sw.Write(model.SearchClass.InstanceVariableName);
					sw.WriteLine(").toList();");
				} else {
					sw.Write("					");
					sw.Write(model.CollectionClass.InstanceVariableName);
					sw.Write(" = new ArrayList(");
					sw.Write(dao.InstanceVariableName);
					sw.Write(".list");
					sw.Write(model.ClassNamePlural);
					sw.Write("(");
					sw.Write(model.SearchClass.InstanceVariableName);
					sw.WriteLine("));");
				}
			}
		
			// The filter branch appends as else if after a search block, or starts its own if;
			// either way it tests the filter parameter from the query string.
			if (jsf.ListFilter != null) {
				if (jsf.IncludeSearch) {
					sw.WriteLine("				}");
					sw.Write("				else if (FacesRequestHelper.getStringParameter(");
						sw.Write(NameHelper.convertCodeNameToConstantName(col.CodeVariableName) + "_PARAM");
						sw.WriteLine(") != null)");
					sw.WriteLine("				{");
				} else {
					sw.Write("				if (FacesRequestHelper.getStringParameter(");
						sw.Write(NameHelper.convertCodeNameToConstantName(col.CodeVariableName) + "_PARAM");
						sw.WriteLine(") != null)");
					sw.WriteLine("				{");
				}
				
				// The DAO method name is list + plural + For + the filter column's property name,
				// and its argument is the request string passed through
				// JavaHelper.GetTypeFromString for the column's data type.
				if (model.UseStrongCollections) {
					sw.Write("					");
					sw.Write(model.CollectionClass.InstanceVariableName);
					sw.Write(" = ");
					sw.Write(dao.InstanceVariableName);
					sw.Write(".list");
					sw.Write(model.ClassNamePlural);
					sw.Write("For");
					sw.Write(col.CodePropertyName);
					sw.WriteLine("(");
					sw.Write("						");
					sw.Write(JavaHelper.GetTypeFromString(col.LanguageDataType,"FacesRequestHelper.getStringParameter(" + NameHelper.convertCodeNameToConstantName(col.CodeVariableName) + "_PARAM)"));
					sw.WriteLine(").toList();");
				} else {
					sw.Write("					");
					sw.Write(model.CollectionClass.InstanceVariableName);
					sw.Write(" = new ArrayList(");
					sw.Write(dao.InstanceVariableName);
					sw.Write(".list");
					sw.Write(model.ClassNamePlural);
					sw.Write("For");
					sw.Write(col.CodePropertyName);
					sw.WriteLine("(");
					sw.Write("						");
					sw.Write(JavaHelper.GetTypeFromString(col.LanguageDataType,"FacesRequestHelper.getStringParameter(" + NameHelper.convertCodeNameToConstantName(col.CodeVariableName) + "_PARAM)"));
					sw.WriteLine("));");
				}
			}
			// Without a filter parameter or search, the unfiltered list is loaded.
			if (jsf.IncludeSearch || jsf.ListFilter != null) {
				// Putting together search S and filter F gives: if (S) {...} else if (F) {...}
				// else {all}; search alone gives if (S) {...} else {all}; filter alone gives if
				// (F) {...} else {all}; neither gives the bare unfiltered load.
				sw.WriteLine("				}");
				sw.WriteLine("				else");
				sw.WriteLine("				{");
			}
			if (model.UseStrongCollections) {
				sw.Write("					");
				sw.Write(model.CollectionClass.InstanceVariableName);
				sw.Write(" = ");
				sw.Write(dao.InstanceVariableName);
				sw.Write(".list");
				sw.Write(model.ClassNamePlural);
				sw.WriteLine("().toList();");
			} else {
				sw.Write("					");
				sw.Write(model.CollectionClass.InstanceVariableName);
				sw.Write(" = new ArrayList(");
				sw.Write(dao.InstanceVariableName);
				sw.Write(".list");
				sw.Write(model.ClassNamePlural);
				sw.WriteLine("());");
			}
			
			// Closes the else block opened above; with neither search nor filter no braces were
			// opened, so none is closed.
			if (jsf.IncludeSearch || jsf.ListFilter != null) {
				sw.WriteLine("				}");
			}
			
			string dictionaries = "";
			foreach (TableColumn column in model.Table.Columns) {
				// Each distinct lookup DAO is created once on the same dbManager and its map is
				// stored in the dictionary field declared earlier, before sort(null) runs, because
				// the lookup sorters read those maps.
				if (column.Lookup != null && column.IsInList && declaredLookups.Add("load " + column.Lookup.Dao.InstanceVariableName)) {
					sw.Write("				");
					sw.Write(column.Lookup.Dao.ClassName);
					sw.Write(" ");
					sw.Write(column.Lookup.Dao.InstanceVariableName);
					sw.Write(" = new ");
					sw.Write(column.Lookup.Dao.ClassName);
					sw.WriteLine("(dbManager);");
					
					if (column.IsSortable) {
						dictionaries = dictionaries + ", " + column.Lookup.Model.DictionaryClass.InstanceVariableName;
					}
					
					sw.Write("				");
					sw.Write(column.Lookup.Model.DictionaryClass.InstanceVariableName);
					sw.Write(" = ");
					sw.Write(column.Lookup.Dao.InstanceVariableName);
					sw.Write(".get");
					sw.Write(column.Lookup.Model.ClassNamePlural);
					sw.WriteLine("Map();");
				}
			}
			
			sw.WriteLine("				");
			// sort(null) runs before the finally closes the connection, so the fresh list is
			// ordered by the requested property and initLinks fills the link maps.
			sw.WriteLine("				sort(null);");
			sw.WriteLine("			} finally {");
			sw.WriteLine("				dbManager.close();");
			sw.WriteLine("			}");
			sw.WriteLine("		}");
            sw.WriteLine("    }");
			sw.WriteLine("	");
			sw.WriteLine("	/**");
			sw.WriteLine("	 * Initializes Maps of links.  Links are built server side, because some");
			sw.WriteLine("	 * implementations of the JSF API do not properly escape parameter values");
			sw.WriteLine("	 * when using the OutputLink tag, so we manually build the links on the");
			sw.WriteLine("	 * server to ensure proper encoding of special characters.");
			sw.WriteLine("	 * @throws UnsupportedEncodingException");
			sw.WriteLine("	 */");
			// initLinks keys each link by the row's position in the list, counting from 0, so the
			// maps only match the table while the list order is unchanged.
			sw.Write("	private void initLinks(Collection ");
			sw.Write(model.CollectionClass.InstanceVariableName);
			sw.WriteLine(") throws UnsupportedEncodingException {");
			sw.Write("		Iterator rowsIt = ");
			sw.Write(model.CollectionClass.InstanceVariableName);
			sw.WriteLine(".iterator();");
			sw.Write("		");
			sw.Write(model.ClassName);
			sw.Write(" next");
			sw.Write(model.ClassName);
			sw.WriteLine(";");
			sw.WriteLine("		int rowCt = 0;");
            sw.WriteLine("        ");
			
			if (jsf.IncludeReadOnly) {
				// The maps are replaced rather than cleared, so a map handed out earlier through
				// its getter is not changed by the rebuild.
				sw.WriteLine("		viewLinks = new HashMap();");
			}
			
			if (jsf.IncludeEdit) {
				sw.WriteLine("		editLinks = new HashMap();");
			}
			
			sw.WriteLine("		");
			sw.WriteLine("		while (rowsIt.hasNext()) {");
			sw.Write("			next");
			sw.Write(model.ClassName);
			sw.Write(" = (");
			sw.Write(model.ClassName);
			sw.WriteLine(")rowsIt.next();");
            sw.WriteLine("            ");

			if (jsf.IncludeReadOnly) {
				// A view link is the read-only page name followed by the keyBuilder expression,
				// for example the page name then ?finishUrl=...&orderId=... for the current row.
				sw.WriteLine("			viewLinks.put(new Integer(rowCt) ,");
				sw.Write("					\"");
				sw.Write(jsf.ReadOnlyWebPageNameWithType);
				sw.WriteLine("\" + ");
				sw.Write("					");
				sw.Write(keyBuilder.ToString());
				sw.WriteLine(" );");
			}

			sw.WriteLine("			");

			if (jsf.IncludeEdit) {
				// Edit links use the add/edit page with the same key expression; without addMode
				// the target page gets only the keys and the finish URL.
				sw.WriteLine("			editLinks.put(new Integer(rowCt) ,");
				sw.Write("					\"");
				sw.Write(jsf.AddEditWebPageNameWithType);
				sw.WriteLine("\" + ");
				sw.Write("					");
				sw.Write(keyBuilder.ToString());
				sw.WriteLine(" );");
			}
			
			sw.WriteLine("					");
			
			sw.WriteLine("			rowCt++;");
			sw.WriteLine("		}");
			sw.WriteLine("	}");				
			
			if (jsf.IncludeReadOnly) {
				sw.WriteLine("	");
				sw.WriteLine("	/**");
				sw.WriteLine("	 * Accessor for Map of view links.");
				sw.WriteLine("	 * @return Map of view links keyed on row ID.");
				sw.WriteLine("	 */");
				// The page looks up a row's link by its index in this map; the setter exists so
				// the page can bind the property both ways.
				sw.WriteLine("	public Map getViewLinks() {");
				sw.WriteLine("		return viewLinks;");
				sw.WriteLine("	}");
				sw.WriteLine("	");
				sw.WriteLine("	/**");
				sw.WriteLine("	 * Mutator for view links.");
				sw.WriteLine("	 * @param viewLinks Map of view links keyed on row ID.");
				sw.WriteLine("	 */");
				sw.WriteLine("	public void setViewLinks(Map viewLinks) {");
				sw.WriteLine("		this.viewLinks = viewLinks;");
				sw.WriteLine("	}");
			}
			
			if (jsf.IncludeEdit) {
				sw.WriteLine("	");
				sw.WriteLine("	/**");
				sw.WriteLine("	 * Accessor for Map of edit links.");
				sw.WriteLine("	 * @return Map of edit links keyed on row ID.");
				sw.WriteLine("	 */");
				sw.WriteLine("	public Map getEditLinks() {");
				sw.WriteLine("		return editLinks;");
				sw.WriteLine("	}");
				sw.WriteLine("	");
				sw.WriteLine("	/**");
				sw.WriteLine("	 * Mutator for edit links.");
				sw.WriteLine("	 * @param editLinks Map of edit links keyed on row ID.");
				sw.WriteLine("	 */");
				sw.WriteLine("	public void setEditLinks(Map editLinks) {");
				sw.WriteLine("		this.editLinks = editLinks;");
				sw.WriteLine("	}");
			}
			
			foreach (TableColumn column in model.Table.Columns) {
				// This accessor is named after the lookup's collection variable plus Map but
				// returns the dictionary field, so one getter is written per distinct collection
				// name.
				if (column.Lookup != null && column.IsInList && declaredLookups.Add("accessor " + column.Lookup.Model.CollectionClass.InstanceVariableName)) {
					sw.WriteLine("	/**");
					sw.Write("	 * Accessor method to get Map of lookup values for ");
					sw.Write(column.DisplayLabel);
					sw.WriteLine(" column.");
					sw.Write("	 * @return Map of ");
					sw.Write(column.Lookup.Model.ClassName);
					sw.WriteLine(".");
					sw.WriteLine("	 */");
					// The list page reads this map as the lookup collection name plus "Map".
					sw.Write("	public Map get");
					sw.Write(NameHelper.makeFirstLetterUpper(column.Lookup.Model.CollectionClass.InstanceVariableName));
					sw.WriteLine("Map() {");
					sw.Write("		return ");
					sw.Write(column.Lookup.Model.DictionaryClass.InstanceVariableName);
					sw.WriteLine(";");
					sw.WriteLine("	}");
				}
			}
			
			sw.WriteLine("	");
			sw.WriteLine("	/**");
			sw.WriteLine("	 * Accessor method for the current property used for sorting.");
			sw.WriteLine("	 * @return Property name as a String.");
			sw.WriteLine("	 */");
			sw.WriteLine("	public String getCurrentSortProperty() {");
			sw.WriteLine("		return currentSortProperty;");
			sw.WriteLine("	}");
			sw.WriteLine("	");
			sw.WriteLine("	/**");
			sw.WriteLine("	 * Mutator method for the current property used for sorting.");
			sw.WriteLine("	 * @param currentSortProperty Property name.");
			sw.WriteLine("	 */");
			sw.WriteLine("	public void setCurrentSortProperty(String currentSortProperty) {");
			sw.WriteLine("		this.currentSortProperty = currentSortProperty;");
			sw.WriteLine("	}");
			sw.WriteLine("	");
			sw.WriteLine("	/**");
			sw.WriteLine("	 * Accessor method for the current sort direction.");
			sw.WriteLine("	 * @return Sort direction.");
			sw.WriteLine("	 */");
			sw.WriteLine("	public int getCurrentSortDirection() {");
			sw.WriteLine("		return currentSortDirection;");
			sw.WriteLine("	}");
			sw.WriteLine("	");
			sw.WriteLine("	/**");
			sw.WriteLine("	 * Mutator method for the current sort direction.");
			sw.WriteLine("	 * @param currentSortDirection Sort direction.");
			sw.WriteLine("	 */");
			sw.WriteLine("	public void setCurrentSortDirection(int currentSortDirection) {");
			sw.WriteLine("		this.currentSortDirection = currentSortDirection;");
			sw.WriteLine("	}");
			sw.WriteLine("	");
			sw.WriteLine("	/**");
			sw.Write("	 * Accessor method for the List of ");
			sw.Write(model.ClassName);
			sw.WriteLine(" objects to display in");
			sw.WriteLine("	 * the list.");
			sw.Write("	 * @return List of ");
			sw.Write(model.ClassName);
			sw.WriteLine(" objects.");
			sw.WriteLine("	 * @throws Exception");
			sw.WriteLine("	 */");
			sw.Write("	public List get");
			sw.Write(NameHelper.makeFirstLetterUpper(model.CollectionClass.InstanceVariableName));
			sw.WriteLine("() throws Exception {");
			// Every call goes through loadData, so the first time the page reads the list it is
			// loaded, sorted and linked, and later reads return the same list.
			sw.WriteLine("		loadData();");
			sw.WriteLine("		");
			sw.Write("		return ");
			sw.Write(model.CollectionClass.InstanceVariableName);
			sw.WriteLine(";");
			sw.WriteLine("	}");
            sw.WriteLine("    ");
			sw.WriteLine("	/**");
			sw.Write("	 * Mutator method for the List of ");
			sw.Write(model.ClassName);
			sw.WriteLine(" objects displayed in");
			sw.WriteLine("	 * the list.");
			sw.Write("	 * @param ");
			sw.Write(model.CollectionClass.InstanceVariableName);
			sw.Write(" List of ");
			sw.Write(model.ClassName);
			sw.WriteLine(" objects.");
			sw.WriteLine("	 */");
			sw.Write("	public void set");
			sw.Write(NameHelper.makeFirstLetterUpper(model.CollectionClass.InstanceVariableName));
			sw.Write("(List ");
			sw.Write(model.CollectionClass.InstanceVariableName);
			sw.WriteLine(") {");
			sw.Write("		this.");
			sw.Write(model.CollectionClass.InstanceVariableName);
			sw.Write(" = ");
			sw.Write(model.CollectionClass.InstanceVariableName);
			sw.WriteLine(";");
			sw.WriteLine("	}");
			sw.WriteLine("	");
			sw.WriteLine("	/**");
			sw.WriteLine("	 * Accessor for the finish URL that is sent to other pages to return to the");
			sw.WriteLine("	 * current list page.  The finish URL will restore the list page to its");
			sw.WriteLine("	 * exact criteria prior to redirecting to another page.  This could include");
			sw.WriteLine("	 * restoring items such as search criteria, paging, sorting, etc.");
			sw.WriteLine("	 * @return The URL that will redirect back to the current list page as a String.");
			sw.WriteLine(" 	 */");
			// getFinishUrl rebuilds the list page URL from the current state rather than returning
			// the finishUrl field, adding only non-default values: search params when present,
			// page when not 0, and sort values when sorting is enabled on the model.
			sw.WriteLine("	public String getFinishUrl() {");
			sw.Write("		String finishUrl = \"");
			sw.Write(jsf.ListWebPageNameWithType);
			sw.WriteLine("\";");
			
			if (jsf.IncludeSearch) {
				sw.WriteLine("		if (searchParams != null) {");
				sw.WriteLine("			finishUrl = FacesRequestHelper.AddQueryStringParameter(finishUrl, ");
				sw.WriteLine("					SEARCH_PARAMS, searchParams);");
				sw.WriteLine("		}");
			}
			
			if (jsf.IncludePaging) {
				sw.WriteLine("		if (pageIndex != 0) {");
				sw.WriteLine("			finishUrl = FacesRequestHelper.AddQueryStringParameter(finishUrl, ");
				sw.WriteLine("					PAGE_INDEX_PARAM, new Integer(pageIndex));");
				sw.WriteLine("	    }");
			}
			
			if (model.IsSortingEnabled) {
				sw.WriteLine("		if (currentSortProperty != null) {");
				sw.WriteLine("			finishUrl = FacesRequestHelper.AddQueryStringParameter(finishUrl, ");
				sw.WriteLine("					SORT_PROPERTY_PARAM, currentSortProperty);");
				sw.WriteLine("	    }");
				sw.WriteLine("        ");
				// Ascending is treated as the default, so only another direction is written to the
				// URL; the constructor leaves the direction at 0 when it is absent.
				sw.WriteLine("	    if (currentSortDirection != ClassSorter.SORT_ASCENDING) {");
				sw.WriteLine("	        finishUrl = FacesRequestHelper.AddQueryStringParameter(finishUrl, ");
				sw.WriteLine("					SORT_DIRECTION_PARAM, new Integer(currentSortDirection));");
				sw.WriteLine("	    }");				
			}
			
			sw.WriteLine("		 ");
			sw.WriteLine("		return finishUrl;");
			sw.WriteLine("	}");
			sw.WriteLine("	");
			sw.WriteLine("	/**");
			sw.WriteLine("	 * Mutator method for the finish URL.");
			sw.WriteLine("	 * @param finishUrl URL as a String.");
			sw.WriteLine("	 */");
			sw.WriteLine("	public void setFinishUrl(String finishUrl) {");
			sw.WriteLine("		this.finishUrl = finishUrl;");
			sw.WriteLine("	}");
			sw.WriteLine("	");
			sw.WriteLine("	/**");
			sw.WriteLine("	 * Accessor method used to get the Add URL. Links are built server side, ");
			sw.WriteLine("	 * because some implementations of the JSF API do not properly escape ");
			sw.WriteLine("	 * parameter values when using the OutputLink tag.");
			sw.WriteLine("	 * @return URL to the Add Page as a String.");
			sw.WriteLine("	 * @throws UnsupportedEncodingException");
			sw.WriteLine("	 */");
			// The add URL points at the add/edit page with addMode=Y and the encoded finish URL,
			// so after saving the add page can come back to this exact list state.
			sw.WriteLine("	public String getAddUrl() throws UnsupportedEncodingException {");
			sw.WriteLine("		/*");
			sw.WriteLine("	 	 * HtmlOutputLink does not properly encode values, so we manually encode");
			sw.WriteLine("	 	 * the values here.");
			sw.WriteLine("	 	 */");
			sw.Write("		return \"");
			sw.Write(jsf.AddEditWebPageNameWithType);
			sw.WriteLine("?addMode=Y&finishUrl=\" + ");
			sw.WriteLine("			URLEncoder.encode(getFinishUrl(), \"UTF-8\");");
			sw.WriteLine("	}");
			sw.WriteLine("	");
			sw.WriteLine("	/**");
			sw.WriteLine("	 * Sorts the current list.");
			sw.WriteLine("	 * @param actionEvent JSF ActionEvent.");
			sw.WriteLine("	 * @throws Exception");
			sw.WriteLine("	 */");
			// sort chooses the property from the query string first and the bound hidden input
			// second; when both are empty it skips sorting but still rebuilds the links.
			sw.WriteLine("	public void sort(ActionEvent actionEvent) throws Exception {");
			sw.WriteLine("		String sortProperty = FacesRequestHelper.getStringParameter(SORT_PROPERTY_PARAM);");
			sw.WriteLine("		");
			sw.WriteLine("		/*");
			sw.WriteLine("		 * If the sort property is not found on the query string use the last");
			sw.WriteLine("		 * sort property that was provided.");
			sw.WriteLine("		 */");
			sw.WriteLine("		if (sortProperty == null && ");
			// When the query string has no sort property this dereferences uiCurrentSortProperty,
			// so the hidden input binding must be set before sort is called.
			sw.WriteLine("			uiCurrentSortProperty.getSubmittedValue() != null &&");
			sw.WriteLine("			uiCurrentSortProperty.getSubmittedValue().toString().length() > 0) {");
			sw.WriteLine("			");
			sw.WriteLine("			sortProperty = uiCurrentSortProperty.getSubmittedValue().toString();");
			sw.WriteLine("		}");
			sw.WriteLine("		");
			sw.WriteLine("		/* If a sort property is not specified do not attempt to sort. */");
			sw.WriteLine("		if (sortProperty != null)");
			sw.WriteLine("		{	");
			// Direction uses the same order: query string, then the hidden input parsed with
			// Integer.parseInt, then ascending.
			sw.WriteLine("			int sortDirection = ClassSorter.SORT_ASCENDING;");
			sw.WriteLine("			Integer sortDirectionParam = FacesRequestHelper.getIntegerParameter(SORT_DIRECTION_PARAM);");
			sw.WriteLine("	");
			sw.WriteLine("			if (sortDirectionParam != null) {");
			sw.WriteLine("				sortDirection = sortDirectionParam.intValue();");
			sw.WriteLine("			} else if (uiCurrentSortDirection.getSubmittedValue() != null &&");
			sw.WriteLine("				uiCurrentSortDirection.getSubmittedValue().toString().length() > 0) {");
			sw.WriteLine("				/*");
			sw.WriteLine("				 * If the sort direction was not found use the last provided");
			sw.WriteLine("				 * sort direction.");
			sw.WriteLine("				 */");
			sw.WriteLine("				sortDirection = Integer.parseInt(");
			sw.WriteLine("					uiCurrentSortDirection.getSubmittedValue().toString());");
			sw.WriteLine("			}");
			sw.WriteLine("			");
			sw.WriteLine("			ClassSorter sorter;");
			sw.WriteLine("				");
			sw.WriteLine("			/* Sort the data source. */");
				
			// false here means no lookup branch has been written yet; after the first sortable
			// lookup column it turns true so later columns start with a closing brace and else if.
			bool first = false;
			
			foreach (TableColumn column in model.Table.Columns) {
				// Only sortable lookup columns shown in the list get their own branch, because
				// they sort by the looked-up text through the dictionary map and LookupTextField
				// rather than by the raw value.
				if (column.IsSortable && column.Lookup != null && column.IsInList) {
					sw.Write("			");
					// For the first column this writes an empty line; for later ones it closes the
					// previous branch.
					sw.WriteLine(first ? "}" : "");
						
					sw.Write("			");
					sw.Write(first ? "else if (" : "if (");
					sw.Write("\"");
					sw.Write(column.SortProperty(model.ProgrammingLanguage));
					sw.WriteLine("\".equals(sortProperty))");
					sw.WriteLine("			{");
					sw.Write("				sorter = new ClassSorter(sortProperty, sortDirection, ");
					sw.Write(column.Lookup.Model.DictionaryClass.InstanceVariableName);
					sw.Write(", \"");
					sw.Write(column.LookupTextField);
					sw.WriteLine("\");");

					first = true;
				}
			}
					
			// With two lookup columns a and b the result is: if ("a".equals(sortProperty)) {...}
			// else if ("b"...) {...} else { plain sorter }; with none, the plain sorter is written
			// with no condition.
			if (first) {
				sw.WriteLine("			}");
				sw.WriteLine("			else");
				sw.WriteLine("			{");
			}
					
			sw.WriteLine("			sorter = new ClassSorter(sortProperty, sortDirection);");

			if (first) {
				sw.WriteLine("			}");
			}
					
			sw.WriteLine("			");
			// Collections.sort reorders the list in place; the new property and direction are
			// stored only after it succeeds, so getFinishUrl reflects the order actually applied.
			sw.Write("			Collections.sort(");
			sw.Write(model.CollectionClass.InstanceVariableName);
			sw.WriteLine(", sorter);");
			
			sw.WriteLine("			");
			sw.WriteLine("			currentSortProperty = sortProperty;");
			sw.WriteLine("			currentSortDirection = sortDirection;");
			sw.WriteLine("		}");
			sw.WriteLine("		");
			sw.WriteLine("		/* Reinitialize links to account for the new sorting. */");
			// Links are rebuilt after any reordering because they are keyed by row position.
			sw.Write("		initLinks(");
			sw.Write(model.CollectionClass.InstanceVariableName);
			sw.WriteLine(");");
			sw.WriteLine("	}");
			
			// Search accessors let the page bind searchParams; setSearchParams only affects a
			// later load if it runs before the list is loaded.
			if (jsf.IncludeSearch) {
				sw.WriteLine("	");
				sw.WriteLine("	/**");
				sw.WriteLine("	 * Accessor method for the delimited search params String.");
				sw.WriteLine("	 * @return Search params as a delimited String.");
				sw.WriteLine("	 */");
				sw.WriteLine("	public String getSearchParams() {");
				sw.WriteLine("		return searchParams;");
				sw.WriteLine("	}");
                sw.WriteLine("    ");
				sw.WriteLine("	/**");
				sw.WriteLine("	 * Mutator method for the delimited search params String.");
				sw.WriteLine("	 * @param searchParams Search params as a delimited String.");
				sw.WriteLine("	 */   ");
				sw.WriteLine("	public void setSearchParams(String searchParams) {");
				sw.WriteLine("		this.searchParams = searchParams;");
				sw.WriteLine("	}");
			}
			
			// The paging members hold page state; setRowsPerPage changes the field but does not
			// recompute firstItemIndex.
			if (jsf.IncludePaging) {
				sw.WriteLine("	");
				sw.WriteLine("	/**");
				sw.WriteLine("	 * Accessor method for rows per page.");
				sw.WriteLine("	 * @return The number of rows that should be displayed on a single page of data.");
				sw.WriteLine("	 */");
				sw.WriteLine("	public int getRowsPerPage() {");
				sw.WriteLine("		return rowsPerPage;");
				sw.WriteLine("	}");
                sw.WriteLine("    ");
				sw.WriteLine("	/**");
				sw.WriteLine("	 * Mutator method for rows per page.");
				sw.WriteLine("	 * @param rowsPerPage The number of rows that should be displayed on a single page of data.");
				sw.WriteLine("	 */");
				sw.WriteLine("	public void setRowsPerPage(int rowsPerPage) {");
				sw.WriteLine("		this.rowsPerPage = rowsPerPage;");
				sw.WriteLine("	}");
				sw.WriteLine("		");
				sw.WriteLine("	/**");
				sw.WriteLine("	 * Accessor method for the first item index.  This value will be the index");
				sw.Write("	 * within the List of ");
				sw.Write(model.ClassName);
				sw.WriteLine(" objects, that corresponds to");
				sw.WriteLine("	 * the first item to display in a table.");
				sw.WriteLine("	 * @return Zero based index of first item.");
				sw.WriteLine("	 */");
				sw.WriteLine("	public int getFirstItemIndex() {");
				sw.WriteLine("		return firstItemIndex;");
				sw.WriteLine("	}");
                sw.WriteLine("    ");
				sw.WriteLine("	/**");
				sw.WriteLine("	 * Mutator method for first item index.");
				sw.WriteLine("	 * @param firstItemIndex Zero based index of first item.");
				sw.WriteLine("	 */");
				sw.WriteLine("	public void setFirstItemIndex(int firstItemIndex) {");
				sw.WriteLine("		this.firstItemIndex = firstItemIndex;");
				sw.WriteLine("	}");
				sw.WriteLine("	");
				sw.WriteLine("	/**");
				sw.WriteLine("	 * Accessor for page index.");
				sw.WriteLine("	 * @return Zero based page index.");
				sw.WriteLine("	 */");
				sw.WriteLine("	public int getPageIndex() {");
				sw.WriteLine("		return pageIndex;");
				sw.WriteLine("	}");
				sw.WriteLine("");
				sw.WriteLine("	/**");
				sw.WriteLine("	 * Mutator for page index.");
				sw.WriteLine("	 * @param pageIndex Zero based page index.");
				sw.WriteLine("	 */");
				sw.WriteLine("	public void setPageIndex(int pageIndex) {");
				sw.WriteLine("		this.pageIndex = pageIndex;");
				sw.WriteLine("	}");
				sw.WriteLine("	");
				sw.WriteLine("	/**");
				sw.WriteLine("	 * Accessor to get the maximum page index for the data table.");
				sw.WriteLine("	 * @return Zero based maximum page index.");
				sw.WriteLine("	 */");
				// The maximum page index comes from the UIData table through FacesUtils rather
				// than from the list size.
				sw.WriteLine("	public int getMaxPageIndex() {");
				sw.Write("		return FacesUtils.getMaxPageIndex(");
				sw.Write(model.CollectionClass.InstanceVariableName);
				sw.WriteLine("Table);");
				sw.WriteLine("	}");
				sw.WriteLine("	");
				sw.WriteLine("	/**");
				sw.WriteLine("	 * Handles a page changing event.  This will likely be invoked by a data scroller");
				sw.WriteLine("	 * component.");
				sw.WriteLine("	 * @param actionEvent JSF ActionEvent.  The event should be of type");
				sw.WriteLine("	 * ScrollerActionEvent.");
				sw.WriteLine("	 * @throws Exception");
				sw.WriteLine("	 */");
				// pageChanged works out the next page index from the scroller event before the
				// scroller applies it, then calls sort(null) so the list and links match the new
				// page.
				sw.WriteLine("	public void pageChanged(ActionEvent actionEvent) throws Exception {");
				sw.WriteLine("		/*");
				sw.WriteLine("		 * The HtmlDataScroller does not update the first property until");
				sw.WriteLine("		 * all event handlers are called.  This utility method gives us");
				sw.WriteLine("		 * the results prior to the event being handled by the HtmlDataScroller.");
				sw.WriteLine("		 */");
				sw.WriteLine("		pageIndex = MyFacesUtils.getNextPageIndex(pageIndex, ");
				sw.WriteLine("				(ScrollerActionEvent)actionEvent);");
                sw.WriteLine("            ");
				sw.WriteLine("		/* Sort items if necessary. */");
				sw.WriteLine("		sort(null);");
				sw.WriteLine("	}");
			}
			
			sw.WriteLine("	");
			sw.WriteLine("	/**");
			sw.Write("	 * Deletes the selected ");
			sw.Write(model.ClassName);
			sw.WriteLine(".  After deleting, the list");
			sw.WriteLine("	 * page is redisplayed.");
			sw.WriteLine("	 * @param actionEvent JSF ActionEvent.");
			sw.WriteLine("	 * @throws Exception");
			sw.WriteLine("	 */");
			// delete takes the row under the current table cursor from the bound UIData, deletes
			// it through the DAO by its primary keys, drops it from the in-memory list and
			// re-sorts to rebuild the links.
			sw.Write("	public void delete");
			sw.Write(model.ClassName);
			sw.WriteLine("(ActionEvent actionEvent) throws Exception {");
			sw.Write("		");
			sw.Write(model.ClassName);
			sw.Write(" ");
			sw.Write(model.InstanceVariableName);
			sw.Write(" = (");
			sw.Write(model.ClassName);
			sw.Write(")");
			sw.Write(model.CollectionClass.InstanceVariableName);
			sw.WriteLine("Table.getRowData();");
			
			// keyBuilder is reused here for a plain argument list; first is reset to true, meaning
			// no separator before the first key.
			keyBuilder = new StringBuilder();
			first = true;
			
			// Keys are passed in column order, for example two key columns id and code on model
			// order give order.getId(), order.getCode(), so the DAO delete method must take its
			// keys in that order.
			foreach (TableColumn column in model.Table.Columns) {
                if (column.IsPrimaryKeyField) {					
					keyBuilder.Append(first ? "" : ", ");
					keyBuilder.Append(model.InstanceVariableName);
					keyBuilder.Append(".get");
					keyBuilder.Append(column.CodePropertyName);
					keyBuilder.Append("()");

					first = false;
				}
            }
			
			sw.WriteLine("	");
			sw.WriteLine("		DatabaseManager dbManager = new DatabaseManager();");
			sw.WriteLine("");
			sw.WriteLine("		try {");
			sw.Write("			");
			sw.Write(dao.ClassName);
			sw.Write(" ");
			sw.Write(dao.InstanceVariableName);
			sw.Write(" = new ");
			sw.Write(dao.ClassName);
			sw.WriteLine("(dbManager);");
			sw.WriteLine("");
			sw.WriteLine("			/* Delete from database. */");
			sw.Write("			");
			sw.Write(dao.InstanceVariableName);
			sw.Write(".delete");
			sw.Write(model.ClassName);
			sw.Write("(");
			sw.Write(keyBuilder.ToString());
			sw.WriteLine(");");
			sw.WriteLine("			");
			sw.WriteLine("			/* Remove from peristed view state. */");
			sw.Write("			");
			sw.Write(model.CollectionClass.InstanceVariableName);
			// The object from the table is removed from the list directly; the list is not
			// reloaded from the database.
			sw.Write(".remove(");
			sw.Write(model.InstanceVariableName);
			sw.WriteLine(");");
			sw.WriteLine("		} finally {");
			sw.WriteLine("			dbManager.close();");
			sw.WriteLine("		}");
			sw.WriteLine("		");
			sw.WriteLine("		/* Sort items if necessary. */");
			// sort(null) after the delete rebuilds the link maps, since removing a row shifts the
			// positions of the rows after it.
			sw.WriteLine("		sort(null);");
            sw.WriteLine("    }");
			sw.WriteLine("	");
			// These UIInput accessors are for the hidden sort inputs' component binding; sort
			// depends on them being set.
			sw.WriteLine("	/**");
			sw.WriteLine("	 * Accessor for uiCurrentSortProperty.");
			sw.WriteLine("	 * @return UIInput for the hidden current sort property.");
			sw.WriteLine("	 */");
			sw.WriteLine("	public UIInput getUiCurrentSortProperty() {");
			sw.WriteLine("		return uiCurrentSortProperty;");
			sw.WriteLine("	}");
			sw.WriteLine("	");
			sw.WriteLine("	/**");
			sw.WriteLine("	 * Mutator for uiCurrentSortProperty.");
			sw.WriteLine("	 * @param uiCurrentSortProperty UIInput for hidden current sort property.");
			sw.WriteLine("	 */");
			sw.WriteLine("	public void setUiCurrentSortProperty(UIInput uiCurrentSortProperty) {");
			sw.WriteLine("		this.uiCurrentSortProperty = uiCurrentSortProperty;");
			sw.WriteLine("	}");
			sw.WriteLine("	");
			sw.WriteLine("	/**");
			sw.WriteLine("	 * Accessor for uiCurrentSortDirection.");
			sw.WriteLine("	 * @return UIInput for the hidden current sort direction.");
			sw.WriteLine("	 */");
			sw.WriteLine("	public UIInput getUiCurrentSortDirection() {");
			sw.WriteLine("		return uiCurrentSortDirection;");
			sw.WriteLine("	}");
			sw.WriteLine("	");
			sw.WriteLine("	/**");
			sw.WriteLine("	 * Mutator for uiCurrentSortDirection.");
			sw.WriteLine("	 * @param uiCurrentSortDirection UIInput for hidden current sort direction.");
			sw.WriteLine("	 */");
			sw.WriteLine("	public void setUiCurrentSortDirection(UIInput uiCurrentSortDirection) {");
			sw.WriteLine("		this.uiCurrentSortDirection = uiCurrentSortDirection;");
			sw.WriteLine("	}");
			// The custom code section comes just before the closing brace so hand-written members
			// stay inside the class across regenerations.
			sw.WriteLine(SourceCutter.FileHelper.WriteUserCodeSection("Custom Code", model.ProgrammingLanguage,app));
			sw.WriteLine("}");
		} finally {
			//Close the output file
			sw.Close();
		}
	}
}
