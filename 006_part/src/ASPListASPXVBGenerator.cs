/*
 * Writes a Visual Basic code-behind for an ASP.NET page that lists a model's rows in a DataGrid,
 * shaped by the model, DAO and page settings passed to generateCode. It first reads the user code
 * sections from any existing output file, then writes the page in one pass: imports, the class
 * header, lookup dictionary fields, constants, optional designer code, Page_Load, and the delete,
 * lookup-text, URL, paging, finish-URL and sorting members. The asp Include flags and
 * model.IsSortingEnabled decide which pieces are emitted. Several generated members call each
 * other, so their emit conditions must stay in step. One Hashtable, declaredMembers, is shared by
 * the field, DAO and lookup-function loops so that no generated name is written twice.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;

using SourceCutter;
using SourceCutter.Models;
using SourceCutter.Generators;

public class ASPListASPXVBGenerator : IAspUserInterfaceCodeGenerator
{
	/// <summary>
	/// Emits the whole code-behind into outputFilePath, replacing the file. Each sw.Write or
	/// sw.WriteLine adds generated VB text in order, so the order of the blocks below is the order
	/// of the generated class.
	/// </summary>
	public void generateCode( ModelParams model, DaoParams dao, AspParams asp, string outputFilePath, SourceCutterProject project, SourceCutterApplication app )
	{
		// This must run before the StreamWriter is opened. The StreamWriter constructor overwrites
		// the file, so reading afterwards would lose any hand-written sections that
		// WriteUserCodeSection later puts back.
		app.ExistingUserCodeSections = FileHelper.GetUserCodeSections( outputFilePath, model.ProgrammingLanguage );

		// The writer is closed in the finally block at the end, so a partly written file is still
		// flushed and released when an exception escapes.
		System.IO.StreamWriter sw = new System.IO.StreamWriter( outputFilePath );

		try
		{
			#region Variable declarations
			// With a master page, the event handlers for ItemDataBound, DeleteCommand, ItemCreated
			// and the Prev/Next clicks are written as Protected; without one they are Private.
			string protectionScheme = (project.IsMasterPageUsed)?"Protected":"Private";
			string daoVariableName = dao.InstanceVariableName;
			string modelCollectionVariableName = model.CollectionClass.InstanceVariableName;
			string classQualifiedName;
			System.Text.StringBuilder sbAttributes = new System.Text.StringBuilder();
			// Stays null unless a column's Name equals asp.ListFilter. The filter branch of
			// Page_Load reads its CodeVariableName, CodePropertyName and LanguageDataType.
			TableColumn filterProperty = null;
			#endregion
			#region Namespaces
			// Acts as a set of namespaces already handled. The list page's own namespace is added
			// first but never imported, so a model, DAO, collection or dictionary namespace equal
			// to it produces no Imports line, and repeated namespaces are imported once.
			System.Collections.Hashtable namespaces = new System.Collections.Hashtable();

			classQualifiedName = asp.ListNamespace;
			if (classQualifiedName != null) namespaces.Add(classQualifiedName, classQualifiedName);
			//every asp will need to bind the object and the collection of the object
			classQualifiedName = NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace, null);
			if (classQualifiedName != null && !namespaces.ContainsKey(classQualifiedName))
			{
				namespaces.Add(classQualifiedName, classQualifiedName);
				sw.Write("Imports ");
				sw.WriteLine(classQualifiedName);
			}
			//and some other important objects
			classQualifiedName = NameHelper.getFullClassName(project.DefaultNamespace, dao.Namespace, null);
			if (classQualifiedName != null && !namespaces.ContainsKey(classQualifiedName))
			{
				namespaces.Add(classQualifiedName, classQualifiedName);
				sw.Write("Imports ");
				sw.WriteLine(classQualifiedName);
			}
			//and some other important objects
			classQualifiedName = NameHelper.getFullClassName(project.DefaultNamespace, model.CollectionClass.Namespace, null);
			if (classQualifiedName != null && !namespaces.ContainsKey(classQualifiedName))
			{
				namespaces.Add(classQualifiedName, classQualifiedName);
				sw.Write("Imports ");
				sw.WriteLine(classQualifiedName);
			}
			//and some other important objects
			classQualifiedName = NameHelper.getFullClassName(project.DefaultNamespace, model.DictionaryClass.Namespace, null);
			if (classQualifiedName != null && !namespaces.ContainsKey(classQualifiedName))
			{
				namespaces.Add(classQualifiedName, classQualifiedName);
				sw.Write("Imports ");
				sw.WriteLine(classQualifiedName);
			}
			//IxlaZo library functions
			sw.WriteLine("Imports IxlaZo.Sql");
			sw.WriteLine("Imports IxlaZo.Web");
			sw.WriteLine("Imports IxlaZo.Common");
			//Razor Specific Functions
			if (asp.IncludePaging)
			{
				sw.WriteLine("Imports System.Web.UI.WebControls");
			}
			sw.WriteLine("\t");
			
			// Puts back the hand-written Custom Imports section captured at the start, or the
			// empty markers for a new file.
			sw.WriteLine(FileHelper.WriteUserCodeSection( "Custom Imports", model.ProgrammingLanguage, app ));
			#endregion
			#region Namespace and class declaration
			sw.WriteLine("");
			// The Namespace block opens only when ListNamespace is set. The matching End Namespace
			// at the end of the method tests the same condition.
			if (asp.ListNamespace != null)
			{
				sw.Write("Namespace ");
				sw.WriteLine(asp.ListNamespace);
			}
			// With a master page the class is Partial and inherits System.Web.UI.Page. Otherwise
			// it is a Public Class deriving from IxlaZo.Web.AspTemplate and gets the designer
			// region below.
			if (project.IsMasterPageUsed)
			{
				sw.Write("\tPartial Class ");
				sw.WriteLine(asp.ListWebPageName);
				sw.WriteLine("    \tInherits System.Web.UI.Page\t");
			}
			else
			{
				sw.Write("\tPublic Class ");
				sw.WriteLine(asp.ListWebPageName);
				sw.WriteLine("\t\tInherits IxlaZo.Web.AspTemplate");
			}
			sw.WriteLine("\t\t");
			sw.WriteLine(FileHelper.WriteUserCodeSection("Custom Member Variables", model.ProgrammingLanguage, app));
			// One dictionary field per lookup model. Page_Load fills it, and the get...Text
			// functions and lookup sorting read it. Columns that share a lookup model share the
			// field, its DAO and, with the same type, its function.
			Hashtable declaredMembers = new Hashtable();
			foreach (TableColumn c in model.Table.Columns)
			{
				// The key is the lookup collection's instance variable name. Two columns pointing
				// at the same lookup model therefore get one field, for example fooDictionary,
				// typed as the strong dictionary class or as IDictionary.
				if (c.Lookup != null && !declaredMembers.ContainsKey(c.Lookup.Model.CollectionClass.InstanceVariableName))
				{
					declaredMembers.Add(c.Lookup.Model.CollectionClass.InstanceVariableName, null);
					sw.Write("\t\tProtected ");
					sw.Write(c.Lookup.Model.CollectionClass.InstanceVariableName);
					sw.Write("Dictionary As ");
					sw.WriteLine(c.Lookup.Model.UseStrongCollections ? c.Lookup.Model.DictionaryClass.ClassName : "IDictionary");
				}
			}
			#endregion
			#region Constants
			// Link columns come after the list columns, in the order view, edit, delete. Each
			// index starts at the count of link columns up to and including its own, minus one,
			// and then gains one for every IsInList column. Example: with all three links and
			// three list columns, delete starts at 2 and ends at 5, edit goes from 1 to 4, and
			// view from 0 to 3.
			int linkColumnIndex = -1 + (asp.IncludeReadOnly?1:0) + (asp.IncludeEdit?1:0) + (asp.IncludeDelete?1:0), linkColumnIndexEdit = -1 + (asp.IncludeReadOnly?1:0) + (asp.IncludeEdit?1:0); 
			int linkColumnIndexView = -1 + (asp.IncludeReadOnly?1:0); 
			foreach (TableColumn c in model.Table.Columns)
			{
				if (c.IsInList)
				{
					linkColumnIndex++;
					linkColumnIndexEdit++;
					linkColumnIndexView++;
				}
				// When a column matches the list filter, it is remembered, and a public constant
				// holding its CodeVariableName is written. Page_Load uses that constant as the
				// query parameter name.
				if (c.Name == asp.ListFilter)
				{
					filterProperty = c;
					sw.Write("\t\tPublic Const ");
					sw.Write(NameHelper.convertCodeNameToConstantName(c.CodeVariableName));
					sw.Write("_PARAM As String =  \"");
					sw.Write(c.CodeVariableName);
					sw.WriteLine("\"");
				}
			}
			// Each constant is written only when its feature is on. The generated code that reads
			// them, such as DELETE_LINK_COLUMN in ItemDataBound and EDIT_LINK_COLUMN in
			// SetDataNavigateUrlFormatString, is gated by the same flags.
			if (asp.IncludeReadOnly) {sw.Write("\t\tPrivate Const VIEW_LINK_COLUMN As Integer = "); sw.WriteLine(linkColumnIndexView);}
			if (asp.IncludeEdit) {sw.Write("\t\tPrivate Const EDIT_LINK_COLUMN As Integer = "); sw.WriteLine(linkColumnIndexEdit);}
			if (asp.IncludeDelete) {sw.Write("\t\tPrivate Const DELETE_LINK_COLUMN As Integer = "); sw.WriteLine(linkColumnIndex);}
			if (asp.IncludePaging) {sw.WriteLine("\t\tPrivate Const PAGE_INDEX_PARAM As String = \"page\"");}
			if (model.IsSortingEnabled)
			{
				sw.WriteLine("\t\tPrivate Const SORT_PROPERTY_PARAM As String = \"sort\"");
				sw.WriteLine("\t\tPrivate Const SORT_DIRECTION_PARAM As String = \"sortDirection\"");
			}
			if (asp.IncludeSearch) {sw.WriteLine("\t\tPrivate Const SEARCH_PARAMS As String = \"searchParams\"");}
			#endregion
			#region Visual Studio Generated Code
			// The designer region is written only for pages without a master page. It declares the
			// DataGrid, the optional add and search links and, for sorting, the two hidden fields
			// that carry the last sort across postbacks.
			if (!project.IsMasterPageUsed)
			{
				//Designer code - not needed for Master Page Code Behind
				sw.WriteLine("");
				sw.WriteLine("#Region \" Web Form Designer Generated Code \"");
				sw.WriteLine("");
				sw.WriteLine("\t\t'This call is required by the Web Form Designer.");
				sw.WriteLine("\t\t<System.Diagnostics.DebuggerStepThrough()> Private Sub InitializeComponent()");
				sw.WriteLine("");
				sw.WriteLine("\t\tEnd Sub");
				sw.Write("\t\tProtected WithEvents dg");
				sw.Write(model.ClassNamePlural);
				sw.WriteLine(" As System.Web.UI.WebControls.DataGrid");
				if (asp.IncludeAdd)
				{
					sw.Write("\t\tProtected WithEvents lnkAdd");
					sw.Write(model.ClassName);
					sw.WriteLine(" As System.Web.UI.WebControls.HyperLink");
				}
				if (asp.IncludeSearch)
				{
					sw.WriteLine("\t\tProtected WithEvents lnkSearch As System.Web.UI.WebControls.HyperLink");
				}
				if (model.IsSortingEnabled)
				{
					sw.WriteLine("\t\tProtected WithEvents hdnLastSort As System.Web.UI.HtmlControls.HtmlInputHidden");
					sw.WriteLine("\t\tProtected WithEvents hdnLastSortDirection As System.Web.UI.HtmlControls.HtmlInputHidden");
				}
				sw.WriteLine("");
				sw.WriteLine("\t\t'NOTE: The following placeholder declaration is required by the Web Form Designer.");
				sw.WriteLine("\t\t'Do not delete or move it.");
				sw.WriteLine("\t\tPrivate designerPlaceholderDeclaration As System.Object");
				sw.WriteLine("");
				sw.WriteLine("\t\tPrivate Sub Page_Init(ByVal sender As System.Object, ByVal e As System.EventArgs) Handles MyBase.Init");
				sw.WriteLine("\t\t\t'CODEGEN: This method call is required by the Web Form Designer");
				sw.WriteLine("\t\t\t'Do not modify it using the code editor.");
				sw.WriteLine("\t\t\tInitializeComponent()");
				sw.WriteLine("\t\tEnd Sub");
				sw.WriteLine("");
				sw.WriteLine("#End Region");
			}
			#endregion
			#region Page Load
			sw.WriteLine("");
			// The Page_Load signature differs by page kind: Protected with Handles Me.Load under a
			// master page, Private with Handles MyBase.Load otherwise.
			if (project.IsMasterPageUsed)
			{
				sw.WriteLine("\t\tProtected Sub Page_Load(ByVal sender As Object, ByVal e As System.EventArgs) Handles Me.Load");
			}
			else
			{
				sw.WriteLine("\t\tPrivate Sub Page_Load(ByVal sender As System.Object, ByVal e As System.EventArgs) Handles MyBase.Load");
			}
			// In the generated Page_Load, one DatabaseManager is shared by the main DAO and every
			// lookup DAO. It is closed in the Finally block before the grid is bound.
			sw.WriteLine("\t\t\tDim dbManager As New DatabaseManager");
			sw.Write("\t\t\tDim ");
			sw.Write(modelCollectionVariableName);
			sw.WriteLine(" As ICollection");
			sw.WriteLine("");
			sw.WriteLine("\t\t\tTry");
			//instantiation
			sw.Write("\t\t\t\tDim ");
			sw.Write(daoVariableName);
			sw.Write(" As New ");
			sw.Write(dao.ClassName);
			sw.WriteLine("(dbManager)");
			foreach (TableColumn c in model.Table.Columns)
			{
				// Lookup DAOs are deduplicated through the same declaredMembers table, keyed by
				// the DAO's instance variable name, so a DAO shared by several columns is declared
				// once.
				if (c.Lookup != null && !declaredMembers.ContainsKey(c.Lookup.Dao.InstanceVariableName))
				{
					declaredMembers.Add(c.Lookup.Dao.InstanceVariableName, null);
					sw.Write("\t\t\t\tDim ");
					sw.Write(c.Lookup.Dao.InstanceVariableName);
					sw.Write(" As New ");
					sw.Write(c.Lookup.Dao.ClassName);
					sw.WriteLine("(dbManager)");
				}
			}
			sw.WriteLine("");
			//now set up the data that will setup our grid
			if (asp.IncludeSearch)
			{
				//they don't get to pick their search filter, so we will use this one
				sw.WriteLine("\t\t\t\tIf Request.Params.Item(SEARCH_PARAMS) <> String.Empty Then");
				sw.Write("\t\t\t\t\tDim ");
				sw.Write(model.SearchClass.InstanceVariableName);
				sw.Write(" As New ");
				sw.Write(model.SearchClass.ClassName);
				sw.WriteLine("(Request.Params.Item(SEARCH_PARAMS))");
				sw.Write("\t\t\t\t\t");
				sw.Write(modelCollectionVariableName);
				sw.Write(" = ");
				sw.Write(daoVariableName);
				sw.Write(".List");
				sw.Write(model.ClassNamePlural);
				sw.Write("(");
				sw.Write(model.SearchClass.InstanceVariableName);
				sw.WriteLine(")");
			}
			if (asp.ListFilter != null)
			{
				// The filter test becomes ElseIf when search already opened the If, and a fresh If
				// otherwise. Either way it calls ListXForY with the request value converted by
				// DotNetHelper.getTypeFromString for the filter column's type.
				if (asp.IncludeSearch)
				{
					sw.Write("\t\t\t\tElseIf Request.Params.Item(");
					sw.Write(NameHelper.convertCodeNameToConstantName(filterProperty.CodeVariableName) + "_PARAM");
					sw.WriteLine(") <> String.Empty Then");
				}
				else
				{
					sw.Write("\t\t\t\tIf Request.Params.Item(");
					sw.Write(NameHelper.convertCodeNameToConstantName(filterProperty.CodeVariableName) + "_PARAM");
					sw.WriteLine(") <> String.Empty Then");
				}
				sw.Write("\t\t\t\t\t");
				sw.Write(modelCollectionVariableName);
				sw.Write(" = ");
				sw.Write(daoVariableName);
				sw.Write(".List");
				sw.Write(model.ClassNamePlural);
				sw.Write("For");
				sw.Write(filterProperty.CodePropertyName);
				sw.WriteLine("( _");
				sw.Write("\t\t\t\t\t\t");
				sw.Write(DotNetHelper.getTypeFromString(filterProperty.LanguageDataType, "Request.Params.Item("+NameHelper.convertCodeNameToConstantName(filterProperty.CodeVariableName) + "_PARAM)"));
				sw.WriteLine(")");
			}
			// Else is written only when the search or filter If opened a chain. Without search or
			// filter, the full List call stands alone with no If around it.
			if (asp.IncludeSearch || asp.ListFilter != null) sw.WriteLine("\t\t\t\tElse");
			// The unfiltered List call is the Else branch when a chain is open. Example: search
			// and filter both on gives If, ElseIf, Else, End If; filter alone gives If, Else, End
			// If.
			sw.Write("\t\t\t\t\t");
			sw.Write(modelCollectionVariableName);
			sw.Write(" = ");
			sw.Write(daoVariableName);
			sw.Write(".List");
			sw.Write(model.ClassNamePlural);
			sw.WriteLine("()");
			if (asp.IncludeSearch || asp.ListFilter != null)
			{
				sw.WriteLine("\t\t\t\tEnd If");
			}
			sw.WriteLine("\t\t\t\t");
			// Fills each lookup dictionary field from its DAO inside the Try, while the connection
			// is still open. This loop does not consult declaredMembers, so a lookup shared by two
			// columns is assigned once per column.
			foreach (TableColumn c in model.Table.Columns)
			{
				if (c.Lookup != null)
				{
					sw.Write("\t\t\t\t");
					sw.Write(c.Lookup.Model.CollectionClass.InstanceVariableName);
					sw.Write("Dictionary = ");
					sw.Write(c.Lookup.Dao.InstanceVariableName);
					sw.Write(".get");
					sw.Write(c.Lookup.Model.ClassNamePlural);
					sw.WriteLine("Dictionary()");
				}
			}
			sw.WriteLine("\t\t\tFinally");
			sw.WriteLine("\t\t\t\tdbManager.CloseConnection()");
			sw.WriteLine("\t\t\tEnd Try");
			sw.WriteLine("");
			// The data source is set after the connection is closed. It is set on every request,
			// postbacks included, because the collection is not kept between requests.
			sw.Write("\t\t\tdg");
			sw.Write(model.ClassNamePlural);
			sw.Write(".DataSource = ");
			sw.WriteLine(modelCollectionVariableName);
			//Add paging or sorting information to the first request
			sw.WriteLine("");
			// The first-request block exists only when paging or sorting is on.
			// SetDataNavigateUrlFormatString is emitted under that same condition further down.
			if (asp.IncludePaging || model.IsSortingEnabled)
			{
				sw.WriteLine("\t\t\tIf Not IsPostBack Then");
				if (asp.IncludePaging)
				{
					sw.WriteLine("");
					sw.WriteLine("\t\t\t\t'Do not reset page index on post back.  Allow the paging control to handle the");
					sw.WriteLine("\t\t\t\t'page index on a post back.");
					// Applies a page index from the query string only on the first request.
					// maxPages is Count \ PageSize plus one for a partial page. Example: 25 rows
					// with PageSize 10 gives 2 + 1 = 3; a request for page 5 falls to index 2.
					// With 0 rows maxPages is 0 and the index is left alone.
					sw.WriteLine("\t\t        If Not Request.Params.Item(PAGE_INDEX_PARAM) Is Nothing Then");
					sw.WriteLine("\t\t\t\t\t'Allow default page to be specified via query string");
					sw.WriteLine("\t                Dim requestedPageIndex As Integer = CInt(Request.Params.Item(PAGE_INDEX_PARAM))");
					sw.WriteLine("\t                'Determine the total pages count");
					sw.Write("\t                Dim maxPages As Integer = CInt(");
					sw.Write(modelCollectionVariableName);
					sw.Write(".Count \\ dg");
					sw.Write(model.ClassNamePlural);
					sw.WriteLine(".PageSize) + _");
					sw.Write("\t                    CInt(IIf(");
					sw.Write(modelCollectionVariableName);
					sw.Write(".Count Mod dg");
					sw.Write(model.ClassNamePlural);
					sw.WriteLine(".PageSize > 0, 1, 0))");
					sw.WriteLine("\t                If requestedPageIndex < maxPages Then");
					sw.Write("\t                    dg");
					sw.Write(model.ClassNamePlural);
					sw.WriteLine(".CurrentPageIndex = requestedPageIndex");
					sw.WriteLine("\t                ElseIf maxPages > 0");
					sw.WriteLine("\t                    'Default to the last page if requested page is beyond the last page");
					sw.Write("\t                    dg");
					sw.Write(model.ClassNamePlural);
					sw.WriteLine(".CurrentPageIndex = maxPages - 1");
					sw.WriteLine("\t                End If");
					sw.WriteLine("\t\t        End If");
				}
				if (model.IsSortingEnabled)
				{
					// The sort state is copied from the query string into the hidden fields. Sort
					// is then called with toggle False, so the requested direction is kept rather
					// than flipped.
					sw.WriteLine("\t\t\t\thdnLastSort.Value = Request.Params.Item(SORT_PROPERTY_PARAM)");
					sw.WriteLine("\t\t\t\thdnLastSortDirection.Value = Request.Params.Item(SORT_DIRECTION_PARAM)");
					sw.Write("\t\t\t\tSort");
					sw.Write(model.ClassNamePlural);
					sw.WriteLine("(WebUIHelper.GetString(hdnLastSort.Value), False)");
				}
				sw.WriteLine("\t\t\t\tSetDataNavigateUrlFormatString()");
				sw.WriteLine("\t\t\tEnd If");
			}
			sw.WriteLine("");
			sw.Write("\t\t\tdg");
			sw.Write(model.ClassNamePlural);
			sw.WriteLine(".DataBind()");
			sw.WriteLine("\t\tEnd Sub");
			sw.WriteLine("");
			#endregion
			#region Edit and Delete links
			//this is the delete, which also wires up the JavaScript so it actually does something
			if (asp.IncludeDelete)
			{
				// ItemDataBound adds a JavaScript confirm to the delete LinkButton on item and
				// alternating-item rows only. It assumes the delete column's first control is that
				// LinkButton, at DELETE_LINK_COLUMN.
				sw.Write("\t\t");
				sw.Write(protectionScheme);
				sw.Write(" Sub dg");
				sw.Write(model.ClassNamePlural);
				sw.Write("_ItemDataBound(ByVal sender As Object, ByVal e As System.Web.UI.WebControls.DataGridItemEventArgs) Handles dg");
				sw.Write(model.ClassNamePlural);
				sw.WriteLine(".ItemDataBound");
				sw.WriteLine("\t\t\tIf (e.Item.ItemType = ListItemType.Item) OrElse _");
				sw.WriteLine("\t\t\t\t(e.Item.ItemType = ListItemType.AlternatingItem) Then");
				sw.WriteLine("");
				sw.WriteLine("\t\t\t\tDim lb As LinkButton = CType(e.Item.Cells(DELETE_LINK_COLUMN).Controls(0), LinkButton)");
				sw.Write("\t\t\t\tlb.Attributes.Add(\"onclick\", \"return confirm('Are you sure you want to delete this ");
				sw.Write(NameHelper.convertCodeNameToDisplayLabelName(model.ClassName));
				sw.WriteLine("?');\")");
				sw.WriteLine("\t\t\tEnd If");
				sw.WriteLine("\t\tEnd Sub");
				sw.WriteLine("");
				sw.Write("\t\t");
				sw.Write(protectionScheme);
				sw.Write(" Sub dg");
				sw.Write(model.ClassNamePlural);
				sw.Write("_DeleteCommand(ByVal source As Object, ByVal e As System.Web.UI.WebControls.DataGridCommandEventArgs) Handles dg");
				sw.Write(model.ClassNamePlural);
				sw.WriteLine(".DeleteCommand");
				// In the generated DeleteCommand, the last sort is applied again before DataKeys
				// is read by e.Item.ItemIndex. This keeps row positions the same as those shown on
				// screen.
				if (model.IsSortingEnabled)
				{
					sw.WriteLine("\t\t\t'Ensure the current sort is applied prior to finding values by index");
					sw.Write("\t\t\tSort");
					sw.Write(model.ClassNamePlural);
					sw.WriteLine("(WebUIHelper.GetString(hdnLastSort.Value), false)");
				}
				sw.WriteLine("");
				//if they only have one field in their key, then they will still be using one line because they
				//can only delete one record
				StringBuilder primaryKeyFieldParameters = new StringBuilder();
				bool primaryKeyFieldFirstPass = true;
				// With a single-field key, the key is read from DataKeys and cast to the column's
				// type. With a composite key, this loop only builds the delete argument list from
				// the model's properties. Example: key properties A and B on instance m give "m.A,
				// m.B".
				foreach (TableColumn c in model.Table.Columns)
				{
					if (c.IsPrimaryKeyField)
					{
						if (model.Table.IsSingleFieldKey)
						{
							sw.Write("\t\t\tDim ");
							sw.Write(c.CodeVariableName);
							sw.Write(" As ");
							sw.WriteLine(c.LanguageDataType);
							sw.Write("\t\t\t");
							sw.Write(c.CodeVariableName);
							sw.Write(" = CType(dg");
							sw.Write(model.ClassNamePlural);
							sw.Write(".DataKeys().Item(e.Item.ItemIndex()), ");
							sw.Write(c.LanguageDataType);
							sw.WriteLine(")");
						}
						else
						{
							primaryKeyFieldParameters.Append(primaryKeyFieldFirstPass?"":", ");
							primaryKeyFieldParameters.Append(model.InstanceVariableName);
							primaryKeyFieldParameters.Append(".");
							primaryKeyFieldParameters.Append(c.CodePropertyName);
							primaryKeyFieldFirstPass = false;
						}
					}
				}
				// For a composite key the DataKey is one combined string, and it is handed to the
				// model class constructor. The constructor's properties then supply the arguments
				// built above.
				if (!model.Table.IsSingleFieldKey)
				{
					//if there are multiple keys, the data key will have a concatinated version
					//which we can split back into the various objects we need
					sw.WriteLine("\t\t\tDim combinedKey As String");
					sw.Write("\t\t\tcombinedKey = CStr(dg");
					sw.Write(model.ClassNamePlural);
					sw.WriteLine(".DataKeys().Item(e.Item.ItemIndex()))");
					sw.WriteLine("");
					sw.Write("\t\t\tDim ");
					sw.Write(model.InstanceVariableName);
					sw.Write(" As New ");
					sw.Write(model.ClassName);
					sw.WriteLine("(combinedKey)");
				}
				sw.WriteLine("\t");
				sw.WriteLine("\t\t\tDim dbManager As New DatabaseManager");
				sw.WriteLine("");
				sw.WriteLine("\t\t\tTry");
				sw.Write("\t\t\t\tDim ");
				sw.Write(daoVariableName);
				sw.Write(" As New ");
				sw.Write(dao.ClassName);
				sw.WriteLine("(dbManager)");
				//If the model has one key, that key is completely specified
				if (model.Table.IsSingleFieldKey)
				{
					sw.Write("\t\t\t\t");
					sw.Write(daoVariableName);
					sw.Write(".delete");
					sw.Write(model.ClassName);
					sw.Write("(");
					sw.Write(model.Table.getPrimaryKeyFunctionParameterNames());
					sw.WriteLine(")");
				}
				else
				{
					sw.Write("\t\t\t\t");
					sw.Write(daoVariableName);
					sw.Write(".delete");
					sw.Write(model.ClassName);
					sw.Write("(");
					sw.Write(primaryKeyFieldParameters.ToString());
					sw.WriteLine(")");
				}
				sw.WriteLine("\t\t\t\t'Reload the page.");
				// When paging or sorting is on, the generated code redirects to GetFinishUrl so
				// that the current page and sort survive the reload. Otherwise it redirects to the
				// bare list page.
				if (asp.IncludePaging  || model.IsSortingEnabled)
				{
					sw.WriteLine("\t\t\t\tResponse.Redirect(GetFinishUrl())");
				}
				else
				{
					sw.Write("\t\t\t\tResponse.Redirect(\"");
					sw.Write(asp.ListWebPageName);
					sw.WriteLine(".aspx\")");
				}
				sw.WriteLine("\t\t\tFinally");
				sw.WriteLine("\t\t\t\tdbManager.CloseConnection()");
				sw.WriteLine("\t\t\tEnd Try");
				sw.WriteLine("");
				sw.WriteLine("\t\tEnd Sub");

			}
			#endregion
			#region Lookup Text Functions
			foreach (TableColumn c in model.Table.Columns)
			{
				// The dedupe key joins lookup class name, text field and language type. Columns
				// with the same lookup and text field but different types each get a getX function
				// with the same name and a different parameter type, which VB treats as overloads.
				if (c.Lookup != null && !declaredMembers.ContainsKey(c.Lookup.Model.ClassName + c.LookupTextField + " " + c.LanguageDataType))
				{		
					declaredMembers.Add(c.Lookup.Model.ClassName + c.LookupTextField + " " + c.LanguageDataType, null);
					String codeType = c.LanguageDataType;
					bool isNullableType = DotNetHelper.IsNullableType(codeType);
					bool isIRazorNullableType = DotNetHelper.IsIRazorNullableType(codeType);

					sw.WriteLine("");
					sw.Write("\t\tProtected Function get");
					sw.Write(c.Lookup.Model.ClassName + c.LookupTextField);
					sw.Write("(ByVal ");
					sw.Write(c.CodeVariableName);
					sw.Write(" As ");
					sw.Write(c.LanguageDataType);
					sw.WriteLine(") As String");
					// For nullable types the generated function returns Nothing when the argument
					// is Nothing. Types flagged by IsIRazorNullableType use .Value as the
					// dictionary key. A missing key also returns Nothing.
					if (isNullableType)
					{
						sw.Write("\t\t\tIf Not ");
						sw.Write(c.CodeVariableName);
						sw.WriteLine(" Is Nothing Then");
					}
					sw.Write("\t\t\t\tIf ");
					sw.Write(c.Lookup.Model.CollectionClass.InstanceVariableName);
					sw.Write("Dictionary.Contains(");
					sw.Write(c.CodeVariableName + (isIRazorNullableType?".Value":""));
					sw.WriteLine(") Then");
					sw.Write("\t\t\t\t\tReturn CStr(CType(");
					sw.Write(c.Lookup.Model.CollectionClass.InstanceVariableName);
					sw.Write("Dictionary.Item(");
					sw.Write(c.CodeVariableName + (isIRazorNullableType?".Value":""));
					sw.Write("), ");
					sw.Write(c.Lookup.Model.ClassName);
					sw.Write(").");
					sw.Write(c.LookupTextField);
					sw.WriteLine(")");
					sw.WriteLine("\t\t\t\tElse");
					sw.WriteLine("\t\t\t\t\tReturn Nothing");
					sw.WriteLine("\t\t\t\tEnd If");
					if (isNullableType)
					{
						sw.WriteLine("\t\t\tElse");
						sw.WriteLine("\t\t\t\tReturn Nothing");
						sw.WriteLine("\t\t\tEnd If");
					}
					sw.WriteLine("\t\t\t");
					sw.WriteLine("\t\tEnd Function");
				}
			}
			#endregion
			#region Create URL functions
			sw.WriteLine("");
			// URL builder functions are written only for composite keys. Single-key pages instead
			// use the {0} DataNavigateUrlFormatString set in SetDataNavigateUrlFormatString.
			if (!model.Table.IsSingleFieldKey)
			{
				bool firstPass = true;
				foreach (TableColumn c in model.Table.Columns)
				{
					if (c.IsPrimaryKeyField)
					{
						// sbAttributes ends up as a VB concatenation expression. Example: keys A
						// and B on instance m give "?A=" & m.A & "&B=" & m.B, which is appended
						// after the target page's ".aspx" literal.
						sbAttributes.Append(firstPass?"\"?":" & \"&");
						sbAttributes.Append(c.CodePropertyName);
						sbAttributes.Append("=\" ");
						sbAttributes.Append("& " + model.InstanceVariableName + ".");
						sbAttributes.Append(c.CodePropertyName);
						firstPass = false;
					}
				}
				if (asp.IncludeEdit)
				{
					sw.WriteLine("\t\t");
					sw.Write("\t\tProtected Function GetEditUrl(ByVal ");
					sw.Write(model.InstanceVariableName);
					sw.Write(" As ");
					sw.Write(model.ClassName);
					sw.WriteLine(") As String");
					sw.WriteLine("");
					// With paging or sorting on, the edit URL also carries finishUrl, encoded with
					// Server.UrlEncode, so the edit page can return to the same page and sort.
					if (asp.IncludePaging || model.IsSortingEnabled)
					{
						sw.Write("\t\t\tReturn \"");
						sw.Write(asp.AddEditWebPageName);
						sw.Write(".aspx\" & ");
						sw.Write(sbAttributes);
						sw.WriteLine(" & _");
						sw.WriteLine("\t\t\t\t\"&finishUrl=\" & Server.UrlEncode(GetFinishUrl())");
					}
					else
					{
						sw.Write("\t\t\tReturn \"");
						sw.Write(asp.AddEditWebPageName);
						sw.Write(".aspx\" & ");
						sw.WriteLine(sbAttributes);
					}
					sw.WriteLine("\t\tEnd Function");
				}
				if (asp.IncludeReadOnly)
				{
					sw.WriteLine("\t\t");
					sw.Write("\t\tProtected Function GetViewUrl(ByVal ");
					sw.Write(model.InstanceVariableName);
					sw.Write(" As ");
					sw.Write(model.ClassName);
					sw.WriteLine(") As String");
					sw.WriteLine("");
					// The view URL follows the same pattern as the edit URL, but targets
					// ReadOnlyWebPageName.
					if (asp.IncludePaging || model.IsSortingEnabled)
					{
						sw.Write("\t\t\tReturn \"");
						sw.Write(asp.ReadOnlyWebPageName);
						sw.Write(".aspx\" & ");
						sw.Write(sbAttributes);
						sw.WriteLine(" & _");
						sw.WriteLine("\t\t\t\t\"&finishUrl=\" & Server.UrlEncode(GetFinishUrl())");
					}
					else
					{
						sw.Write("\t\t\tReturn \"");
						sw.Write(asp.ReadOnlyWebPageName);
						sw.Write(".aspx\" & ");
						sw.WriteLine(sbAttributes);
					}
					sw.WriteLine("\t\tEnd Function");
				}
			}
			#endregion
			#region Paging Event Handlers
			sw.WriteLine("\t\t\t\t");
			// The paging handlers apply the last sort again, because Page_Load reloads the data
			// unsorted on postback. They then set the new index, refresh the link URLs and bind
			// the grid again.
			if (asp.IncludePaging)
			{
				sw.Write("\t\tProtected Sub dg");
				sw.Write(model.ClassNamePlural);
				sw.Write("_PageIndexChanged(ByVal source As Object, ByVal e As System.Web.UI.WebControls.DataGridPageChangedEventArgs) Handles dg");
				sw.Write(model.ClassNamePlural);
				sw.WriteLine(".PageIndexChanged");
				if (model.IsSortingEnabled)
				{
				sw.WriteLine("\t\t\t'Ensure last sort is applied");
				sw.Write("\t\t\tSort");
				sw.Write(model.ClassNamePlural);
				sw.WriteLine("(WebUIHelper.GetString(hdnLastSort.Value), False)");
				}
				sw.Write("\t\t\tdg");
				sw.Write(model.ClassNamePlural);
				sw.WriteLine(".CurrentPageIndex = e.NewPageIndex");
				sw.WriteLine("\t\t\tSetDataNavigateUrlFormatString()");
				sw.Write("\t        dg");
				sw.Write(model.ClassNamePlural);
				sw.WriteLine(".DataBind()");
				sw.WriteLine("\t    End Sub");
				sw.WriteLine("\t");

				sw.Write("\t\t");
				sw.Write(protectionScheme);
				sw.Write(" Sub dg");
				sw.Write(model.ClassNamePlural);
				sw.Write("_ItemCreated(ByVal sender As Object, ByVal e As System.Web.UI.WebControls.DataGridItemEventArgs) Handles dg");
				sw.Write(model.ClassNamePlural);
				sw.WriteLine(".ItemCreated");
				// On the pager row, paging is hidden when PageCount is 1. Otherwise Prev and Next
				// LinkButtons are placed around the pager controls. Next shows only before the
				// last page and Prev only after the first.
				sw.WriteLine("\t        If e.Item.ItemType = ListItemType.Pager Then");
				sw.WriteLine("\t            'If there is only one page of items, turn off paging and return");
				sw.Write("\t            If dg");
				sw.Write(model.ClassNamePlural);
				sw.WriteLine(".PageCount = 1 Then");
				sw.Write("\t                dg");
				sw.Write(model.ClassNamePlural);
				sw.WriteLine(".PagerStyle.Visible = False");	
				sw.WriteLine("\t                Return");
				sw.WriteLine("\t            End If");
				sw.WriteLine("\t");
				sw.WriteLine("\t            Dim lnkPrevious As New LinkButton");
				sw.WriteLine("\t            Dim lnkNext As New LinkButton");
				sw.WriteLine("\t");
				sw.WriteLine("\t            lnkPrevious.Text = \"&lt; Prev \"");
				sw.WriteLine("\t            lnkNext.Text = \" Next&gt;\"");
				sw.WriteLine("\t");
				sw.WriteLine("\t            AddHandler lnkNext.Click, AddressOf lnkNext_Click");
				sw.WriteLine("\t            AddHandler lnkPrevious.Click, AddressOf lnkPrevious_Click");
				sw.WriteLine("\t");
				sw.Write("\t            lnkNext.Visible = dg");
				sw.Write(model.ClassNamePlural);
				sw.Write(".CurrentPageIndex < dg");
				sw.Write(model.ClassNamePlural);
				sw.WriteLine(".PageCount - 1");
				sw.Write("\t            lnkPrevious.Visible = dg");
				sw.Write(model.ClassNamePlural);
				sw.WriteLine(".CurrentPageIndex > 0");
				sw.WriteLine("\t");
				sw.WriteLine("\t            e.Item.Controls(0).Controls.Add(lnkNext)");
				sw.WriteLine("\t            e.Item.Controls(0).Controls.AddAt(0, lnkPrevious)");
				sw.WriteLine("\t        End If");
				sw.WriteLine("\t    End Sub");
				sw.WriteLine("");
				sw.Write("\t\t");
				sw.Write(protectionScheme);
				// Prev and Next reuse PageIndexChanged by building a DataGridPageChangedEventArgs
				// with the current index minus or plus one. Their visibility rules keep that index
				// within 0 to PageCount - 1.
				sw.WriteLine(" Sub lnkPrevious_Click(ByVal sender As System.Object, ByVal e As System.EventArgs)");
				sw.Write("\t\t\tdg");
				sw.Write(model.ClassNamePlural);
				sw.WriteLine("_PageIndexChanged(sender, _");
				sw.Write("\t\t\t\tNew DataGridPageChangedEventArgs(sender, dg");
				sw.Write(model.ClassNamePlural);
				sw.WriteLine(".CurrentPageIndex - 1))");
				sw.WriteLine("\t    End Sub");
				sw.WriteLine("\t");
				sw.Write("\t    ");
				sw.Write(protectionScheme);
				sw.WriteLine(" Sub lnkNext_Click(ByVal sender As System.Object, ByVal e As System.EventArgs)");
				sw.Write("\t\t\tdg");
				sw.Write(model.ClassNamePlural);
				sw.WriteLine("_PageIndexChanged(sender, _");
				sw.Write("\t\t\t\tNew DataGridPageChangedEventArgs(sender, dg");
				sw.Write(model.ClassNamePlural);
				sw.WriteLine(".CurrentPageIndex + 1))");
				sw.WriteLine("\t    End Sub");
				sw.WriteLine("\t");
			}
			#endregion
			#region Finish URL functions
			sw.WriteLine("\t\t");
			// GetFinishUrl starts from the current path and query. It removes and then re-adds the
			// page and sort parameters, so the URL reflects grid state that postbacks change
			// without updating the address.
			if (asp.IncludePaging || model.IsSortingEnabled)
			{
				sw.WriteLine("\t\tPrivate Function GetFinishUrl() As String");
				sw.WriteLine("\t\t\tDim finishUrlParam As String");
				sw.WriteLine("\t\t");
				sw.WriteLine("\t\t\tfinishUrlParam = Request.Url.PathAndQuery");
				sw.WriteLine("\t\t");
				if (asp.IncludePaging)
				{
				sw.WriteLine("\t\t\t'If the page parameter has already been added remove it, ");
				sw.WriteLine("\t\t\t'because using the built in paging controls does not update the URL");
				sw.WriteLine("\t\t\tfinishUrlParam = RequestHelper.RemoveQueryStringParameter(finishUrlParam, PAGE_INDEX_PARAM)");
				sw.WriteLine("\t\t\tfinishUrlParam = RequestHelper.AddQueryStringParameter(finishUrlParam, PAGE_INDEX_PARAM, _");
				sw.Write("\t\t\t\t\tdg");
				sw.Write(model.ClassNamePlural);
				sw.WriteLine(".CurrentPageIndex.ToString())");
				}
				if (model.IsSortingEnabled)
				{
				sw.WriteLine("\t\t\t'If the sort parameters have already been added remove them, ");
				sw.WriteLine("\t\t\t'because using the built in sorting controls does not update the URL");
				sw.WriteLine("\t\t\tfinishUrlParam = RequestHelper.RemoveQueryStringParameter(finishUrlParam, SORT_PROPERTY_PARAM)");
				sw.WriteLine("\t\t\tfinishUrlParam = RequestHelper.AddQueryStringParameter(finishUrlParam, SORT_PROPERTY_PARAM, _");
				sw.WriteLine("\t\t\t\t\thdnLastSort.Value)");
				sw.WriteLine("\t\t\tfinishUrlParam = RequestHelper.RemoveQueryStringParameter(finishUrlParam, SORT_DIRECTION_PARAM)");
				sw.WriteLine("\t\t\tfinishUrlParam = RequestHelper.AddQueryStringParameter(finishUrlParam, SORT_DIRECTION_PARAM, _");
				sw.WriteLine("\t\t\t\t\thdnLastSortDirection.Value)");
				}
				sw.WriteLine("\t\t\t\t\t");
				sw.WriteLine("\t\t\treturn finishUrlParam");
				sw.WriteLine("\t\tEnd Function");
				sw.WriteLine("\t\t");
				sw.WriteLine("\t\tPrivate Sub SetDataNavigateUrlFormatString()");
				sw.WriteLine("\t\t\tDim finishUrlParam As String");
				sw.WriteLine("\t\t\t");
				sw.WriteLine("\t\t\tfinishUrlParam = GetFinishUrl()");
				// SetDataNavigateUrlFormatString gives the add link and the single-key edit and
				// view columns a finishUrl taken from one GetFinishUrl call. Sort,
				// PageIndexChanged and the first request each call it, so the links follow the
				// current state.
				if (asp.IncludeAdd)
				{
				sw.WriteLine("\t\t");
				sw.Write("\t\t\tlnkAdd");
				sw.Write(model.ClassName);
				sw.Write(".NavigateUrl = \"");
				sw.Write(asp.AddEditWebPageName);
				sw.WriteLine(".aspx?AddMode=Y&finishUrl=\" & Server.UrlEncode(finishUrlParam)");
				}
				if (asp.IncludeEdit && model.Table.IsSingleFieldKey)
				{
				sw.WriteLine("\t\t");
				sw.Write("\t\t\tCType(dg");
				sw.Write(model.ClassNamePlural);
				sw.WriteLine(".Columns.Item(EDIT_LINK_COLUMN), HyperLinkColumn).DataNavigateUrlFormatString = _");
				sw.Write("\t\t\t\t\"");
				sw.Write(asp.AddEditWebPageName);
				sw.Write(".aspx?");
				sw.Write(model.Table.PrimaryKeyProperty);
				sw.WriteLine("={0}&finishUrl=\" & Server.UrlEncode(finishUrlParam)");
				}
				if (asp.IncludeReadOnly && model.Table.IsSingleFieldKey)
				{
				sw.WriteLine("\t");
				sw.Write("\t\t\tCType(dg");
				sw.Write(model.ClassNamePlural);
				sw.WriteLine(".Columns.Item(VIEW_LINK_COLUMN), HyperLinkColumn).DataNavigateUrlFormatString = _");
				sw.Write("\t\t\t\t\"");
				sw.Write(asp.ReadOnlyWebPageName);
				sw.Write(".aspx?");
				sw.Write(model.Table.PrimaryKeyProperty);
				sw.WriteLine("={0}&finishUrl=\" & Server.UrlEncode(finishUrlParam)");
				}
				sw.WriteLine("\t\tEnd Sub");
			}
			#endregion
			#region Sorting function
			sw.WriteLine("\t\t");
			sw.WriteLine("\t\t");
			if (model.IsSortingEnabled)
			{
				// The generated Sort returns early when sortProperty is Nothing. It works out the
				// direction from the hidden fields, and flips it only when toggleSort is True.
				bool isFirstCondition;
				sw.Write("\t\tPrivate Sub Sort");
				sw.Write(model.ClassNamePlural);
				sw.WriteLine("(ByVal sortProperty As String, ByVal toggleSort As Boolean)");
				sw.WriteLine("\t\t\t'If a sort property is not specified do not attempt to sort");
				sw.WriteLine("\t\t\tIf sortProperty Is Nothing Then");
				sw.WriteLine("\t\t\t\tReturn");
				sw.WriteLine("\t\t\tEnd If");
				sw.WriteLine("\t\t");

				sw.WriteLine("\t\t\tDim sortDirection As ComponentModel.ListSortDirection");
				sw.WriteLine("        \tsortDirection = WebUIHelper.GetSortDirection(hdnLastSortDirection.Value, hdnLastSort.Value, sortProperty, toggleSort)");
				sw.WriteLine("\t\t\t");
				// Without strong collections, the data source is copied into an ArrayList and
				// sorted with a ClassSorter. That array then becomes the new DataSource. Strong
				// collections are sorted in place.
				if (!model.UseStrongCollections)
				{
					sw.Write("\t\t\t\tDim itemsArray As New ArrayList(CType(dg");
					sw.Write(model.ClassNamePlural); sw.WriteLine(".DataSource, ICollection))");
					sw.WriteLine("\t\t\t\tDim sorter As ClassSorter");
					sw.WriteLine("\t\t\t\t");
				}
				sw.WriteLine("\t\t\t'Sort the data source");
				isFirstCondition = true;
				foreach (TableColumn c in model.Table.Columns)
				{
					// Sortable lookup columns get their own branch, which passes the lookup
					// dictionary and text field so that rows sort by the shown text. Example: one
					// such column gives If, Else, End If; none gives the plain sort call with no
					// If.
					if (c.IsSortable && c.Lookup != null)
					{
				sw.Write("\t\t\t");sw.Write(isFirstCondition?"If":"ElseIf"); sw.Write(" sortProperty = \""); 
				sw.Write(c.SortProperty(model.ProgrammingLanguage));sw.WriteLine("\" Then");
						if (model.UseStrongCollections)
						{
				sw.Write("            \tCType(dg");sw.Write(model.ClassNamePlural);
				sw.Write(".DataSource, ");sw.Write(model.CollectionClass.ClassName);
				sw.WriteLine(").Sort(sortProperty, sortDirection, _");

				sw.Write("                \t");sw.Write(c.Lookup.Model.CollectionClass.InstanceVariableName + "Dictionary");
				sw.Write(", \"");sw.Write(c.LookupTextField);sw.WriteLine("\")");
						}
						else
						{
				sw.Write("\t\t\t\tsorter = New ClassSorter(sortProperty, sortDirection, ");sw.Write(c.Lookup.Model.CollectionClass.InstanceVariableName + "Dictionary");
				sw.Write(", \"");sw.Write(c.LookupTextField);sw.WriteLine("\")");
						}
						isFirstCondition = false;
					}
				}
				if (!isFirstCondition)
				{
					sw.WriteLine("\t\t\tElse");
				}
				if (model.UseStrongCollections)
				{
				sw.Write("\t\t\tCType(dg");sw.Write(model.ClassNamePlural);sw.Write(".DataSource, ");sw.Write(model.CollectionClass.ClassName);
				sw.WriteLine(").Sort(sortProperty, sortDirection)");
				}
				else
				{
				sw.WriteLine("\t\t\tsorter = New ClassSorter(sortProperty, sortDirection)");
				}
				if (!isFirstCondition)
				{
					sw.WriteLine("\t\t\tEnd If");
				}
				sw.WriteLine("\t\t\t");
				if (!model.UseStrongCollections)
				{
				sw.WriteLine("\t\t\t'Sort the data source");
				sw.WriteLine("\t\t\titemsArray.Sort(sorter)");
				sw.Write("\t\t\tdg");sw.Write(model.ClassNamePlural);
				sw.WriteLine(".DataSource = itemsArray");
				}
				sw.WriteLine("\t\t\t\t\t\t");
				// After sorting, the chosen property and direction are stored in the hidden
				// fields. This is the state that DeleteCommand, paging and GetFinishUrl read back.
				sw.WriteLine("\t\t\thdnLastSort.Value = sortProperty");
				sw.WriteLine("\t\t\thdnLastSortDirection.Value = sortDirection.ToString()");
				sw.WriteLine("\t\t\t'Update the data navigate URL, so state may be restored a linked page is displayed");
				sw.WriteLine("\t\t\tSetDataNavigateUrlFormatString()");
				sw.WriteLine("\t\t\t");
				sw.WriteLine("\t\t\t'Rebind the sorted data source");
				sw.Write("\t\t\tdg");sw.Write(model.ClassNamePlural);sw.WriteLine(".DataBind()");
				sw.WriteLine("\t\tEnd Sub");
				sw.WriteLine("\t\t");
				// SortCommand always asks for a toggle, so clicking the same header twice reverses
				// the direction.
				sw.Write("\t\tProtected Sub dg");sw.Write(model.ClassNamePlural);sw.WriteLine("_SortCommand(ByVal source As Object, ByVal e As System.Web.UI.WebControls.DataGridSortCommandEventArgs)");
				sw.WriteLine("\t\t\tSort" + model.ClassNamePlural + "(e.SortExpression, True)");
				sw.WriteLine("\t\tEnd Sub");
			}
			#endregion
			// The Custom Code user section is written just before End Class, so hand-written
			// members stay inside the class.
			sw.WriteLine(FileHelper.WriteUserCodeSection( "Custom Code", model.ProgrammingLanguage, app));
			sw.WriteLine("\tEnd Class");
			if (asp.ListNamespace != null)
			{
				sw.WriteLine("End Namespace");	
			}
		}
		finally
		{
			sw.Close();
		}
	}
}
