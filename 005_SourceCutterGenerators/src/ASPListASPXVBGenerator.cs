/*
 * Writes the C# code-behind source of an ASP.NET list page for one data model. The generated page
 * binds a DataGrid to a collection loaded through the model's DAO, and can add filtering, search,
 * paging, sorting, and view, edit, add and delete links. generateCode emits everything in one
 * pass, in the order the generated class reads: usings, class header, fields and constants,
 * Page_Load, designer wiring, then optional handlers and helpers. Flags on AspParams and the model
 * decide which blocks appear, and a flag that emits a call also emits the method it calls. One
 * Hashtable, declaredMembers, keeps lookup fields, DAO locals and lookup text methods from being
 * written twice.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using SourceCutter.Models;

namespace SourceCutter.Generators
{
	/// <summary>
	/// Holds no fields, so every call to generateCode is independent, and all working state lives
	/// in locals of that call.
	/// </summary>
	public class ASPListASPXVBGenerator : IAspUserInterfaceCodeGenerator
	{
		/// <summary>
		/// The model supplies class names, table columns, sorting and collection flags; dao names
		/// the data-access class; asp holds page names and feature flags; project gives the default
		/// namespace and master-page mode; app carries the user code sections that are written back
		/// into the output.
		/// </summary>
		public void generateCode(ModelParams model, 
			DaoParams dao, 
			AspParams asp, 
			string outputFilePath,
			SourceCutterProject project,
			SourceCutterApplication app)
		{
			// Must run before the StreamWriter below is created, because constructing a
			// StreamWriter on a path overwrites any existing file. Reading afterwards would lose
			// the hand-written code that FileHelper.WriteUserCodeSection later puts back.
			app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);
		
			//Replacement strings.
			string CLASS_NAME = model.ClassName, 
				CLASS_NAME_PLURAL = model.ClassNamePlural, 
				INSTANCE_VARIABLE_NAME = model.InstanceVariableName,
				DAO_CLASS_NAME = dao.ClassName,
				DAO_INSTANCE_VARIABLE_NAME = dao.InstanceVariableName,
				COLLECTION_INSTANCE_VARIABLE_NAME = model.CollectionClass.InstanceVariableName;

			// The writer is closed in the finally block at the end, so the file handle is released
			// even if generation throws partway. In that case the output file is left holding only
			// what was written so far.
			StreamWriter outputStream = new StreamWriter(outputFilePath);
			
			try
			{
				// These namespaces are written on every run, whatever the flags, because the
				// generated page always uses DataGrid, ICollection and the Web UI types.
				outputStream.WriteLine("using System;");
				outputStream.WriteLine("using System.Collections;");
				outputStream.WriteLine("using System.ComponentModel;");
				outputStream.WriteLine("using System.Data;");
				outputStream.WriteLine("using System.Drawing;");
				outputStream.WriteLine("using System.Web;");
				outputStream.WriteLine("using System.Web.SessionState;");
				outputStream.WriteLine("using System.Web.UI;");
				outputStream.WriteLine("using System.Web.UI.WebControls;");
				outputStream.WriteLine("using System.Web.UI.HtmlControls;");
				
				// pkQueryString is filled only for composite keys and is then used by GetEditUrl
				// and GetViewUrl. filterColumn stays null unless a column's Name equals
				// asp.ListFilter.
				StringBuilder pkQueryString = new StringBuilder();
				TableColumn filterColumn = null;
				string dependentCollectionNamespace, modelCollectionNamespace;

				// Records each namespace already covered, keyed and valued by the same string, so
				// that the model, DAO, collection and dictionary namespaces each produce at most
				// one using line. asp.ListNamespace is added first without writing a using.
				// Because of that, a later namespace equal to that exact value is skipped.
				Hashtable importedNamespaces = new Hashtable();

				if ((dependentCollectionNamespace = asp.ListNamespace) != null)
				{
					importedNamespaces.Add(dependentCollectionNamespace, dependentCollectionNamespace);
				}
				// The same three-part test repeats for the DAO, collection and dictionary
				// namespaces. A using is written only when getFullClassName returns non-null and
				// the result is not yet in importedNamespaces. Two namespaces that resolve alike,
				// such as the model and its collection class, give a single line.
				if ((modelCollectionNamespace = NameHelper.getFullClassName(
					project.DefaultNamespace, model.Namespace, null)) != null
					&& !importedNamespaces.ContainsKey(modelCollectionNamespace))
				{
					importedNamespaces.Add(modelCollectionNamespace, modelCollectionNamespace);
					outputStream.Write("using ");
					outputStream.Write(modelCollectionNamespace);
					outputStream.WriteLine(";");
				}
				if ((modelCollectionNamespace = NameHelper.getFullClassName(
					project.DefaultNamespace, dao.Namespace, null)) != null
					&& !importedNamespaces.ContainsKey(modelCollectionNamespace))
				{
					importedNamespaces.Add(modelCollectionNamespace, modelCollectionNamespace);
					outputStream.Write("using ");
					outputStream.Write(modelCollectionNamespace);
					outputStream.WriteLine(";");
				}
				if ((modelCollectionNamespace = NameHelper.getFullClassName(
					project.DefaultNamespace, model.CollectionClass.Namespace, null)) != null
					&& !importedNamespaces.ContainsKey(modelCollectionNamespace))
				{
					importedNamespaces.Add(modelCollectionNamespace, modelCollectionNamespace);
					outputStream.Write("using ");
					outputStream.Write(modelCollectionNamespace);
					outputStream.WriteLine(";");
				}
				if ((modelCollectionNamespace = NameHelper.getFullClassName(
					project.DefaultNamespace, model.DictionaryClass.Namespace, null)) != null
					&& !importedNamespaces.ContainsKey(modelCollectionNamespace))
				{
					importedNamespaces.Add(modelCollectionNamespace, modelCollectionNamespace);
					outputStream.Write("using ");
					outputStream.Write(modelCollectionNamespace);
					outputStream.WriteLine(";");
				}
				
				// These library namespaces are emitted unconditionally because the generated code
				// refers to DatabaseManager, WebUIHelper, RequestHelper and ClassSorter without
				// qualification.
				outputStream.WriteLine("using IxlaZo.Sql;");
				outputStream.WriteLine("using IxlaZo.Web;");
				outputStream.WriteLine("using IxlaZo.Common;");

				// Writes the marked region where user-added usings survive regeneration. Its
				// contents come from the sections read into app before the file was overwritten.
				outputStream.WriteLine(FileHelper.WriteUserCodeSection("Custom Imports", model.ProgrammingLanguage, app));
				outputStream.WriteLine("");
				// The namespace block opens under the same condition that closes it at the end of
				// the method. The two tests must stay identical, or the braces in the generated
				// file will not balance.
				if (project.DefaultNamespace != null || asp.ListNamespace != null)
				{
					outputStream.Write("namespace ");
					outputStream.WriteLine(NameHelper.getFullClassName(project.DefaultNamespace, asp.ListNamespace, null));
					outputStream.WriteLine("{");
				}
				// In master-page mode the class is partial and derives from Page. Otherwise it
				// derives from the library's AspTemplate base class.
				if (project.IsMasterPageUsed)
				{
					outputStream.Write("	public partial class ");
					outputStream.Write(asp.ListWebPageName);
					outputStream.WriteLine(" : System.Web.UI.Page");
				}
				else
				{
					outputStream.Write("	public class ");
					outputStream.Write(asp.ListWebPageName);
					outputStream.WriteLine(" : IxlaZo.Web.AspTemplate");
				}
				outputStream.WriteLine("	{");

				outputStream.WriteLine(FileHelper.WriteUserCodeSection("Custom Member Variables", model.ProgrammingLanguage, app));
				// The control fields are written only when master-page mode is off. Their names
				// (dg plus the plural class name, lnkAdd plus the class name, lnkSearch,
				// hdnLastSort, hdnLastSortDirection) are what the later generated methods refer
				// to.
				if (!project.IsMasterPageUsed)
				{
					outputStream.WriteLine("		protected System.Web.UI.WebControls.DataGrid dg" + CLASS_NAME_PLURAL + ";");
					if (asp.IncludeAdd)
					{
						outputStream.WriteLine("		protected System.Web.UI.WebControls.HyperLink lnkAdd" 
							+ CLASS_NAME + ";");
					}
					if (asp.IncludeSearch)
					{
						outputStream.WriteLine("		protected System.Web.UI.WebControls.HyperLink lnkSearch;");
					}
					if (model.IsSortingEnabled)
					{
					    outputStream.WriteLine("		protected System.Web.UI.HtmlControls.HtmlInputHidden hdnLastSort;");
					    outputStream.WriteLine("		protected System.Web.UI.HtmlControls.HtmlInputHidden hdnLastSortDirection;");
					}
				}

				// Each lookup column gets a dictionary field named after the lookup collection
				// instance name plus "Dictionary". Page_Load fills it and the lookup text methods
				// and sorting read from it. Columns that share a lookup model share the field, its DAO
				// and, with the same type, its GetXxx method.
				Hashtable declaredMembers = new Hashtable();
				// Two columns pointing at the same lookup collection add only one field. For
				// example, two columns that use a lookup whose collection instance name is
				// "regions" share one regionsDictionary field. Its type is the strong dictionary
				// class when the lookup model uses strong collections, and IDictionary otherwise.
				foreach (TableColumn column in model.Table.Columns)
				{
					if (column.Lookup != null && !declaredMembers.ContainsKey(column.Lookup.Model.CollectionClass.InstanceVariableName))
					{
						declaredMembers.Add(column.Lookup.Model.CollectionClass.InstanceVariableName, null);
						outputStream.Write("		protected ");
						outputStream.Write(column.Lookup.Model.UseStrongCollections ?
							column.Lookup.Model.DictionaryClass.ClassName :
							"IDictionary");
						outputStream.Write(" ");
						outputStream.Write(column.Lookup.Model.CollectionClass.InstanceVariableName);
						outputStream.WriteLine("Dictionary;");
					}
				}
				
				// Derives each link column's position in the grid, with the link columns placed
				// after every IsInList column in the order view, edit, delete. Trace with all
				// three links on and three list columns: the starting values are 2, 1 and 0. The
				// loop adds 3 to each, giving DELETE_LINK_COLUMN 5, EDIT_LINK_COLUMN 4 and
				// VIEW_LINK_COLUMN 3.
				int lastColumnIndex = (asp.IncludeReadOnly ? 1 : 0)
										+ (asp.IncludeEdit ? 1 : 0)
										+ (asp.IncludeDelete ? 1 : 0) - 1;
				int lastEditColumnIndex = (asp.IncludeReadOnly ? 1 : 0)
										+ (asp.IncludeEdit ? 1 : 0) - 1;
				int lastReadOnlyIndex = (asp.IncludeReadOnly ? 1 : 0) - 1;
				
				foreach (TableColumn column in model.Table.Columns)
				{
					if (column.IsInList)
					{
						lastColumnIndex++;
						lastEditColumnIndex++;
						lastReadOnlyIndex++;
					}
					// When asp.ListFilter is set, it must equal some column's Name. Otherwise
					// filterColumn stays null, and the Page_Load code below dereferences it. The
					// matched column also gets a public query-string key constant, named from its
					// code variable name plus _PARAM.
					if (column.Name == asp.ListFilter)
					{
						filterColumn = column;

						outputStream.Write("		public const String ");
						outputStream.Write(NameHelper.convertCodeNameToConstantName(column.CodeVariableName));
						outputStream.Write("_PARAM =  \"");
						outputStream.Write(column.CodeVariableName);
						outputStream.WriteLine("\";");
					}
				}

				// Each constant is emitted only under the same flag as the code that reads it.
				// VIEW and EDIT are read by SetDataNavigateUrlFormatString, DELETE by the
				// ItemDataBound handler, and PAGE, SORT and SEARCH by Page_Load and GetFinishUrl.
				if (asp.IncludeReadOnly)
				{
					outputStream.Write("		private const int VIEW_LINK_COLUMN = ");
					outputStream.Write(lastReadOnlyIndex);
					outputStream.WriteLine(";");
				}
				if (asp.IncludeEdit)
				{
					outputStream.Write("		private const int EDIT_LINK_COLUMN = ");
					outputStream.Write(lastEditColumnIndex);
					outputStream.WriteLine(";");
				}
				if (asp.IncludeDelete)
				{
					outputStream.Write("		private const int DELETE_LINK_COLUMN = ");
					outputStream.Write(lastColumnIndex);
					outputStream.WriteLine(";");
				}
				if (asp.IncludePaging)
				{
					outputStream.WriteLine("		private const string PAGE_INDEX_PARAM = \"page\";");
				}
				if (model.IsSortingEnabled)
				{
					outputStream.WriteLine("		private const string SORT_PROPERTY_PARAM = \"sort\";");
					outputStream.WriteLine("		private const string SORT_DIRECTION_PARAM = \"sortDirection\";");
				}
				if (asp.IncludeSearch)
				{
					outputStream.WriteLine("		private const string SEARCH_PARAMS = \"searchParams\";");
				}

				outputStream.WriteLine("		");
				// The generated Page_Load creates one DatabaseManager and a main DAO on it. It
				// fills the collection through a search, filter or full list, fills every lookup
				// dictionary, and then closes the connection in a finally block before binding the
				// grid.
				outputStream.WriteLine("		private void Page_Load(object sender, System.EventArgs e)");
				outputStream.WriteLine("		{");
				outputStream.WriteLine("			DatabaseManager dbManager = new DatabaseManager();");
				outputStream.Write("			ICollection ");
				outputStream.Write(COLLECTION_INSTANCE_VARIABLE_NAME);
				outputStream.WriteLine(" = null;");
				outputStream.WriteLine("");
				outputStream.WriteLine("			try");
				outputStream.WriteLine("			{");
				outputStream.Write("				");
				outputStream.Write(DAO_CLASS_NAME);
				outputStream.Write(" ");
				outputStream.Write(DAO_INSTANCE_VARIABLE_NAME);
				outputStream.Write(" = new ");
				outputStream.Write(DAO_CLASS_NAME);
				outputStream.WriteLine("(dbManager);");

				// The lookup DAO locals are deduplicated through the same declaredMembers table as
				// the fields above, keyed by DAO instance name. Each distinct lookup DAO is
				// therefore constructed once in the generated try block.
				foreach (TableColumn column in model.Table.Columns)
				{
					if (column.Lookup != null && !declaredMembers.ContainsKey(column.Lookup.Dao.InstanceVariableName))
					{
						declaredMembers.Add(column.Lookup.Dao.InstanceVariableName, null);
						outputStream.Write("				");
						outputStream.Write(column.Lookup.Dao.ClassName);
						outputStream.Write(" ");
						outputStream.Write(column.Lookup.Dao.InstanceVariableName);
						outputStream.Write(" = new ");
						outputStream.Write(column.Lookup.Dao.ClassName);
						outputStream.WriteLine("(dbManager);");
					}
				}
				
				outputStream.WriteLine("");

				// The three load paths chain into one if/else. With search and filter on, the
				// output is if(search){..} else if(filter){..} else{..}. With only search, it is
				// if(search){..} else{..}. With only the filter, it is if(filter){..} else{..}.
				// With neither, only the unconditional ListXxx() call is written.
				if (asp.IncludeSearch)
				{
					outputStream.WriteLine("				if (Request.Params[SEARCH_PARAMS] != null) {");
					outputStream.Write("					");
					outputStream.Write(model.SearchClass.ClassName);
					outputStream.Write(" ");
					outputStream.Write(model.SearchClass.InstanceVariableName);
					outputStream.Write(" = new ");
					outputStream.Write(model.SearchClass.ClassName);
					outputStream.WriteLine("(Request.Params[SEARCH_PARAMS]);");
					outputStream.Write("					");
					outputStream.Write(COLLECTION_INSTANCE_VARIABLE_NAME);
					outputStream.Write(" = ");
					outputStream.Write(DAO_INSTANCE_VARIABLE_NAME);
					outputStream.Write(".List");
					outputStream.Write(CLASS_NAME_PLURAL);
					outputStream.Write("(");
					outputStream.Write(model.SearchClass.InstanceVariableName);
					outputStream.WriteLine(");");
				}
				// When the filter parameter is missing and no search runs, the final else loads the
				// unfiltered list.
				if (asp.ListFilter != null)
				{
					// Closes the search block opened above and continues it as an else-if. This is
					// why the closing brace is written here rather than in the search branch.
					if (asp.IncludeSearch)
					{
						outputStream.WriteLine("				}");
						outputStream.Write("				else if (Request.Params[");
						outputStream.Write(NameHelper.convertCodeNameToConstantName(filterColumn.CodeVariableName) + "_PARAM");
						outputStream.WriteLine("] != null)");
						outputStream.WriteLine("				{");
					}
					else
					{
						outputStream.Write("				if (Request.Params[");
						outputStream.Write(NameHelper.convertCodeNameToConstantName(filterColumn.CodeVariableName) + "_PARAM");
						outputStream.WriteLine("] != null)");
						outputStream.WriteLine("				{");
					}
					outputStream.Write("					");
					outputStream.Write(COLLECTION_INSTANCE_VARIABLE_NAME);
					outputStream.Write(" = ");
					outputStream.Write(DAO_INSTANCE_VARIABLE_NAME);
					outputStream.Write(".List");
					outputStream.Write(CLASS_NAME_PLURAL);
					outputStream.Write("For");
					outputStream.Write(filterColumn.CodePropertyName);
					outputStream.WriteLine("(");
					outputStream.Write("						");
					//Convert to the appropriate type
					outputStream.Write(DotNetHelper.getTypeFromString(filterColumn.LanguageDataType, "Request.Params[" + NameHelper.convertCodeNameToConstantName(filterColumn.CodeVariableName) + "_PARAM]"));
					outputStream.WriteLine(");");
				}
				// Emits the brace that ends whichever conditional block is open, followed by the
				// else that falls back to the unfiltered list.
				if (asp.IncludeSearch || asp.ListFilter != null)
				{
					outputStream.WriteLine("				}");
					outputStream.WriteLine("				else");
					outputStream.WriteLine("				{");
				}
				outputStream.Write("					");
				outputStream.Write(COLLECTION_INSTANCE_VARIABLE_NAME);
				outputStream.Write(" = ");
				outputStream.Write(DAO_INSTANCE_VARIABLE_NAME);
				outputStream.Write(".List");
				outputStream.Write(CLASS_NAME_PLURAL);
				outputStream.WriteLine("();");
				if (asp.IncludeSearch || asp.ListFilter != null)
				{
					outputStream.WriteLine("				}");
				}
				outputStream.WriteLine("");
				
				// An assignment is written for each lookup column, not each distinct lookup.
				// Columns that share a lookup therefore assign the same dictionary field more than
				// once. These calls sit inside the try, so they run before the connection is
				// closed.
				foreach (TableColumn column in model.Table.Columns)
				{
					if (column.Lookup != null)
					{
						outputStream.Write("				");
						outputStream.Write(column.Lookup.Model.CollectionClass.InstanceVariableName);
						outputStream.Write("Dictionary = ");
						outputStream.Write(column.Lookup.Dao.InstanceVariableName);
						outputStream.Write(".Get");
						outputStream.Write(column.Lookup.Model.ClassNamePlural);
						outputStream.WriteLine("Dictionary();");

					}
				}
				outputStream.WriteLine("			}");
				// The connection is closed before the grid is bound. The generated page therefore
				// relies on the collection and dictionaries being fully loaded inside the try.
				outputStream.WriteLine("			finally");
				outputStream.WriteLine("			{");
				outputStream.WriteLine("				dbManager.CloseConnection();");
				outputStream.WriteLine("			}");
				outputStream.WriteLine("");
				outputStream.Write("			dg");
				outputStream.Write(CLASS_NAME_PLURAL);
				outputStream.Write(".DataSource = ");
				outputStream.Write(COLLECTION_INSTANCE_VARIABLE_NAME);
				outputStream.WriteLine(";");
				outputStream.WriteLine("			");

				// The initial page index, initial sort and link URLs are set only on first load.
				// On postback the DataGrid's own state and the hidden sort fields carry them
				// instead.
				if (asp.IncludePaging || model.IsSortingEnabled)
				{
					outputStream.WriteLine("			if (!IsPostBack)");
					outputStream.WriteLine("			{");

					if (asp.IncludePaging)
					{
						outputStream.WriteLine("");
						outputStream.WriteLine("				//Do not reset page index on post back.  Allow the paging control to handle the");
						outputStream.WriteLine("				//page index on a post back.");
						// The generated code rounds the page count up and clamps the requested
						// index. Example: 45 items at PageSize 10 give 4 + 1 = 5 pages. A request
						// for page 7 is clamped to index 4, and page 2 is used as given. With 0
						// items, maxPages is 0 and CurrentPageIndex is left alone.
						outputStream.WriteLine("		        if (Request.Params[PAGE_INDEX_PARAM] != null)");
						outputStream.WriteLine("				{");
						outputStream.WriteLine("					//Allow default page to be specified via query string");
						outputStream.WriteLine("	                int requestedPageIndex = int.Parse(Request.Params[PAGE_INDEX_PARAM]);");
						outputStream.WriteLine("	                //Determine the total pages count");
						outputStream.WriteLine("	                int maxPages = (int)(" + COLLECTION_INSTANCE_VARIABLE_NAME + ".Count / dg" + CLASS_NAME_PLURAL + ".PageSize) +");
						outputStream.WriteLine("	                    (" + COLLECTION_INSTANCE_VARIABLE_NAME + ".Count % dg" + CLASS_NAME_PLURAL + ".PageSize > 0 ? 1 : 0);");
						outputStream.WriteLine("	                if (requestedPageIndex < maxPages)");
						outputStream.WriteLine("					{");
						outputStream.WriteLine("	                    dg" + CLASS_NAME_PLURAL + ".CurrentPageIndex = requestedPageIndex;");
						outputStream.WriteLine("	                }");
						outputStream.WriteLine("					else if (maxPages > 0)");
						outputStream.WriteLine("					{");
						outputStream.WriteLine("	                    //Default to the last page if requested page is beyond the last page");
						outputStream.WriteLine("	                    dg" + CLASS_NAME_PLURAL + ".CurrentPageIndex = maxPages - 1;");
						outputStream.WriteLine("	                }");
						outputStream.WriteLine("		        }");
					}
					// Copies the sort state from the query string into the hidden fields first, so
					// that the Sort call (toggle false) reapplies the direction that was recorded
					// rather than flipping it.
					if (model.IsSortingEnabled)
					{
						outputStream.WriteLine("				hdnLastSort.Value = Request.Params[SORT_PROPERTY_PARAM];");
						outputStream.WriteLine("				hdnLastSortDirection.Value = Request.Params[SORT_DIRECTION_PARAM];");
						outputStream.WriteLine("				Sort" + CLASS_NAME_PLURAL + "(WebUIHelper.GetString(hdnLastSort.Value), false);");
					}
					// SetDataNavigateUrlFormatString is only called inside this block, which needs
					// paging or sorting. That matches the condition under which the method itself
					// is emitted further down.
					outputStream.WriteLine("				SetDataNavigateUrlFormatString();");
					outputStream.WriteLine("			}");
				}
				outputStream.WriteLine("			");
				// The bind runs on every request, postbacks included, because the collection is
				// reloaded from the database in each Page_Load.
				outputStream.WriteLine("			dg" + CLASS_NAME_PLURAL + ".DataBind();");
				outputStream.WriteLine("		}");
				outputStream.WriteLine("");
				outputStream.WriteLine("");
				outputStream.WriteLine("		#region Web Form Designer Generated Code");
				outputStream.WriteLine("		override protected void OnInit(EventArgs e)");
				outputStream.WriteLine("		{");
				outputStream.WriteLine("			//");
				outputStream.WriteLine("			// CODEGEN: This call is required by the ASP.NET Web Form Designer.");
				outputStream.WriteLine("			//");
				outputStream.WriteLine("			InitializeComponent();");
				outputStream.WriteLine("			base.OnInit(e);");
				outputStream.WriteLine("		}");
				outputStream.WriteLine("");
				outputStream.WriteLine("");
				outputStream.WriteLine("		/// <summary>");
				outputStream.WriteLine("		/// Required method for Designer support - do not modify");
				outputStream.WriteLine("		/// the contents of this method with the code editor.");
				outputStream.WriteLine("		/// </summary>");
				outputStream.WriteLine("		private void InitializeComponent()");
				outputStream.WriteLine("		{    ");
				outputStream.WriteLine("			this.Load += new System.EventHandler(this.Page_Load);");
				// The ItemDataBound and DeleteCommand handlers are wired only when delete is
				// enabled, which is the same flag that emits their bodies and DELETE_LINK_COLUMN.
				if (asp.IncludeDelete)
				{
					outputStream.Write("			dg");
					outputStream.Write(CLASS_NAME_PLURAL);
					outputStream.Write(".ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.dg");
					outputStream.Write(CLASS_NAME_PLURAL);
					outputStream.WriteLine("_ItemDataBound);");
					outputStream.Write("			dg");
					outputStream.Write(CLASS_NAME_PLURAL);
					outputStream.Write(".DeleteCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dg");
					outputStream.Write(CLASS_NAME_PLURAL);
					outputStream.WriteLine("_DeleteCommand);");
				}
				if (asp.IncludePaging)
				{
					outputStream.Write("			 dg");
					outputStream.Write(CLASS_NAME_PLURAL);
					outputStream.Write(".PageIndexChanged +=  new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.dg");
					outputStream.Write(CLASS_NAME_PLURAL);
					outputStream.WriteLine("_PageIndexChanged);");
					outputStream.Write("			 dg");
					outputStream.Write(CLASS_NAME_PLURAL);
					outputStream.Write(".ItemCreated += new System.Web.UI.WebControls.DataGridItemEventHandler(this.dg");
					outputStream.Write(CLASS_NAME_PLURAL);
					outputStream.WriteLine("_ItemCreated);");
				}
				outputStream.WriteLine("		}");
				outputStream.WriteLine("		#endregion");
				outputStream.WriteLine("");

				if (asp.IncludeDelete)
				{
					outputStream.Write("		private void dg");
					outputStream.Write(CLASS_NAME_PLURAL);
					outputStream.WriteLine("_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)");
					outputStream.WriteLine("		{");
					// Only data rows get the confirm prompt; header, footer and pager items are
					// skipped. The delete cell's first control is cast to LinkButton, so that
					// column must be rendered as a link-button command column.
					outputStream.WriteLine("			if ((e.Item.ItemType == ListItemType.Item) ||");
					outputStream.WriteLine("				(e.Item.ItemType == ListItemType.AlternatingItem))");
					outputStream.WriteLine("			{");
					outputStream.WriteLine("				LinkButton lb  = (LinkButton)e.Item.Cells[DELETE_LINK_COLUMN].Controls[0];");
					outputStream.Write("				lb.Attributes.Add(\"onclick\", \"return confirm('Are you sure you want to delete this ");
					outputStream.Write(NameHelper.convertCodeNameToDisplayLabelName(model.ClassName));
					outputStream.WriteLine("?');\");");
					outputStream.WriteLine("			}");
					outputStream.WriteLine("		}");
					outputStream.WriteLine("");
					outputStream.Write("		private void dg");
					outputStream.Write(CLASS_NAME_PLURAL);
					outputStream.WriteLine("_DeleteCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)");
					outputStream.WriteLine("		{");
					// DataKeys is read by row index, so the data source must be in the same order
					// as the rows the user saw. The last sort is therefore reapplied before the
					// key is fetched.
					if (model.IsSortingEnabled)
					{
						outputStream.WriteLine("			//Ensure the current sort is applied prior to finding values by index");
						outputStream.WriteLine("			Sort" + CLASS_NAME_PLURAL + "(WebUIHelper.GetString(hdnLastSort.Value), false);");
					}

					// For a single-field key, the generated code casts the DataKey straight to the
					// column type. For a composite key, it collects the model instance's key
					// properties into deleteKeyParameters, separated by commas, for the Delete
					// call.
					StringBuilder deleteKeyParameters = new StringBuilder();
					bool isFirst = true;
					foreach (TableColumn column in model.Table.Columns)
					{
						if (column.IsPrimaryKeyField)
						{
							if (model.Table.IsSingleFieldKey)
							{
								outputStream.Write("			");
								outputStream.Write(column.LanguageDataType);
								outputStream.Write(" ");
								outputStream.Write(column.CodeVariableName);
								outputStream.WriteLine(";");
								outputStream.Write("			");
								outputStream.Write(column.CodeVariableName);
								outputStream.Write(" = (");
								outputStream.Write(column.LanguageDataType);
								outputStream.Write(")dg");
								outputStream.Write(CLASS_NAME_PLURAL);
								outputStream.WriteLine(".DataKeys[e.Item.ItemIndex];");
							}
							else
							{
								deleteKeyParameters.Append(isFirst ? "" : ", ");
								deleteKeyParameters.Append(INSTANCE_VARIABLE_NAME);
								deleteKeyParameters.Append(".");
								deleteKeyParameters.Append(column.CodePropertyName);
								isFirst = false;
							}
						}
					}

					// For a composite key, the DataKey is a string that the generated code passes
					// to the model's string constructor. The key properties listed in
					// deleteKeyParameters are then read from that instance.
					if (!model.Table.IsSingleFieldKey)
					{
						outputStream.WriteLine("			String combinedKey;");
						outputStream.Write("			combinedKey = (String)dg");
						outputStream.Write(CLASS_NAME_PLURAL);
						outputStream.WriteLine(".DataKeys[e.Item.ItemIndex];");
						outputStream.WriteLine("");
						outputStream.Write("			");
						outputStream.Write(model.ClassName);
						outputStream.Write(" ");
						outputStream.Write(model.InstanceVariableName);
						outputStream.Write(" = new ");
						outputStream.Write(model.ClassName);
						outputStream.WriteLine("(combinedKey);");
					}
					outputStream.WriteLine("	");
					outputStream.WriteLine("			DatabaseManager dbManager = new DatabaseManager();");
					outputStream.WriteLine("");
					outputStream.WriteLine("			try");
					outputStream.WriteLine("			{");
					outputStream.Write("				");
					outputStream.Write(DAO_CLASS_NAME);
					outputStream.Write(" ");
					outputStream.Write(DAO_INSTANCE_VARIABLE_NAME);
					outputStream.Write(" = new ");
					outputStream.Write(DAO_CLASS_NAME);
					outputStream.WriteLine("(dbManager);");
			
					// For the single-key call, the argument text comes from
					// getPrimaryKeyFunctionParameterNames. It has to name the local declared above
					// from CodeVariableName, or the generated code will not compile.
					if (model.Table.IsSingleFieldKey)
					{
						outputStream.Write("				");
						outputStream.Write(DAO_INSTANCE_VARIABLE_NAME);
						outputStream.Write(".Delete" + CLASS_NAME + "(");
						outputStream.Write(model.Table.getPrimaryKeyFunctionParameterNames());
						outputStream.WriteLine(");");
					}
					else
					{
						outputStream.Write("				");
						outputStream.Write(DAO_INSTANCE_VARIABLE_NAME);
						outputStream.Write(".Delete" + CLASS_NAME + "(");
						outputStream.Write(deleteKeyParameters.ToString());
						outputStream.WriteLine(");");
					}
					outputStream.WriteLine("				//Reload the page.");

					//this adds the finishUrlParam parameter as it is needed to pass the URL to go to after 
					//editing, deleting or adding in the item
					if (asp.IncludePaging || model.IsSortingEnabled)
					{
						// When paging or sorting is on, the redirect returns to GetFinishUrl,
						// which keeps the current page and sort. Otherwise it returns to the bare
						// list page. The finally block still closes the connection, even when the
						// redirect ends the response.
						outputStream.WriteLine("				Response.Redirect(GetFinishUrl());");
					}
					else 
					{
						outputStream.Write("				Response.Redirect(\"");
						outputStream.Write(asp.ListWebPageName);
						outputStream.WriteLine(".aspx\");");
					}

					outputStream.WriteLine("			}");
					outputStream.WriteLine("			finally");
					outputStream.WriteLine("			{");
					outputStream.WriteLine("				dbManager.CloseConnection();");
					outputStream.WriteLine("			}");
					outputStream.WriteLine("");

					outputStream.WriteLine("		}");
				}

				// Each generated GetXxx method maps a stored key to its lookup display text, for
				// use in the grid's templates. It returns null when the key is null, not in the
				// dictionary, or the lookup text is null.
				string dataType;
				bool isDataTypeNullable, isDataTypeNullableWithHasValue;

				foreach (TableColumn column in model.Table.Columns)
				{
					// The key joins the lookup class name, the text field and the column type. For
					// example, two columns using a Customer lookup with text field Name, one typed
					// int and one int?, produce two GetCustomerName overloads, while a second int
					// column reuses the first.
					if (column.Lookup != null && !declaredMembers.ContainsKey(column.Lookup.Model.ClassName + column.LookupTextField + " " + column.LanguageDataType))
					{
						declaredMembers.Add(column.Lookup.Model.ClassName + column.LookupTextField + " " + column.LanguageDataType, null);
						dataType = column.LanguageDataType;
						isDataTypeNullable = DotNetHelper.IsNullableType(dataType);
						isDataTypeNullableWithHasValue = DotNetHelper.IsIRazorNullableType(dataType);

						outputStream.WriteLine("");
						//Output a label text method that gets the text for an underlying ID.  This
						//is used to populate the DataGrid.
						outputStream.Write("		protected String Get");
						outputStream.Write(column.Lookup.Model.ClassName + column.LookupTextField);
						outputStream.Write("(");
						outputStream.Write(column.LanguageDataType);
						outputStream.Write(" ");
						outputStream.Write(column.CodeVariableName);
						outputStream.WriteLine(")");

						outputStream.WriteLine("		{");
						// The outer null check is written only for types DotNetHelper reports as
						// nullable. For types that IsIRazorNullableType reports as true, the
						// dictionary key is taken through .Value.
						if (isDataTypeNullable)
						{
							outputStream.Write("			if (");
							outputStream.Write(column.CodeVariableName);
							outputStream.WriteLine(" != null)");
							outputStream.WriteLine("			{");
						}
						outputStream.Write("				if (");
						outputStream.Write(column.Lookup.Model.CollectionClass.InstanceVariableName);
						outputStream.Write("Dictionary.Contains(");
						outputStream.Write(column.CodeVariableName + (isDataTypeNullableWithHasValue ? ".Value" : ""));
						outputStream.WriteLine("))");
						outputStream.WriteLine("				{");
						outputStream.Write("					");
						outputStream.Write(column.Lookup.Model.ClassName);
						outputStream.Write(" ");
						outputStream.Write(column.Lookup.Model.InstanceVariableName);
						outputStream.Write(" = (");
						outputStream.Write(column.Lookup.Model.ClassName);
						outputStream.Write(")");
						outputStream.Write(column.Lookup.Model.CollectionClass.InstanceVariableName);
						outputStream.Write("Dictionary[");
						outputStream.Write(column.CodeVariableName + (isDataTypeNullableWithHasValue ? ".Value" : ""));
						outputStream.WriteLine("];");
						outputStream.Write("					if (");
						outputStream.Write(column.Lookup.Model.InstanceVariableName);
						outputStream.WriteLine(" != null && ");
						outputStream.Write("						");
						outputStream.Write(column.Lookup.Model.InstanceVariableName);
						outputStream.Write(".");
						outputStream.Write(column.LookupTextField);
						outputStream.WriteLine(" != null)");
						outputStream.WriteLine("					{");
						outputStream.Write("						return ");
						outputStream.Write(column.Lookup.Model.InstanceVariableName);
						outputStream.Write(".");
						outputStream.Write(column.LookupTextField);
						outputStream.WriteLine(".ToString();");
						outputStream.WriteLine("					}");
						outputStream.WriteLine("					else");
						outputStream.WriteLine("					{");
						outputStream.WriteLine("						return null;");
						outputStream.WriteLine("					}");
						outputStream.WriteLine("				}");
						outputStream.WriteLine("				else");
						outputStream.WriteLine("				{");
						outputStream.WriteLine("					return null;");
						outputStream.WriteLine("				}");

						if (isDataTypeNullable)
						{
							outputStream.WriteLine("			}");
							outputStream.WriteLine("			else");
							outputStream.WriteLine("			{");
							outputStream.WriteLine("				return null;");
							outputStream.WriteLine("			}");
						}
						outputStream.WriteLine("			");
						outputStream.WriteLine("		}");
					}
				}

				// Builds a C# string expression for the key query string. With key columns OrderId
				// and LineNo and instance order, the result is "?OrderId=" + order.OrderId +
				// "&LineNo=" + order.LineNo. The first column gets "?" and each later one " +
				// \"&".
				if (!model.Table.IsSingleFieldKey)
				{
					bool isFirstColumn = true;
		
					foreach (TableColumn column in model.Table.Columns)
					{
						if (column.IsPrimaryKeyField)
						{
							pkQueryString.Append(isFirstColumn ? "\"?" : " + \"&");
							pkQueryString.Append(column.CodePropertyName);
							pkQueryString.Append("=\" ");
							pkQueryString.Append("+ " + model.InstanceVariableName + ".");
							pkQueryString.Append(column.CodePropertyName);
							isFirstColumn = false;
						}
					}
				}

				// These URL helpers exist only for composite keys. With a single-field key,
				// SetDataNavigateUrlFormatString fills each link column's {0} format string
				// instead.
				if (!model.Table.IsSingleFieldKey)
				{
					if (asp.IncludeEdit)
					{
						outputStream.WriteLine("		");
						outputStream.Write("		protected string GetEditUrl(");
						outputStream.Write(model.ClassName);
						outputStream.Write(" ");
						outputStream.Write(model.InstanceVariableName);
						outputStream.WriteLine(")");
						outputStream.WriteLine("		{");
						// With paging or sorting on, the link carries a URL-encoded finishUrl, so
						// the edit page can return to the same page and sort. That call relies on
						// GetFinishUrl, which is emitted under the same condition.
						if (asp.IncludePaging || model.IsSortingEnabled)
						{
							outputStream.Write("			return \"");
							outputStream.Write(asp.AddEditWebPageName);
							outputStream.Write(".aspx\" + ");
							outputStream.Write(pkQueryString);
							outputStream.WriteLine(" + ");
							outputStream.WriteLine("				\"&finishUrl=\" + Server.UrlEncode(GetFinishUrl());");
						}
						else
						{
							outputStream.Write("			return \"");
							outputStream.Write(asp.AddEditWebPageName);
							outputStream.Write(".aspx\" + ");
							outputStream.Write(pkQueryString);
							outputStream.WriteLine(";");
						}
						outputStream.WriteLine("		}");
					}
					if (asp.IncludeReadOnly)
					{
						outputStream.WriteLine("		");
						outputStream.Write("		protected string GetViewUrl(");
						outputStream.Write(model.ClassName);
						outputStream.Write(" ");
						outputStream.Write(model.InstanceVariableName);
						outputStream.WriteLine(")");
						outputStream.WriteLine("		{");
						if (asp.IncludePaging || model.IsSortingEnabled)
						{
							outputStream.Write("			return \"");
							outputStream.Write(asp.ReadOnlyWebPageName);
							outputStream.Write(".aspx\" + ");
							outputStream.Write(pkQueryString);
							outputStream.WriteLine(" +");
							outputStream.WriteLine("				\"&finishUrl=\" + Server.UrlEncode(GetFinishUrl());");
						}
						else
						{
							outputStream.Write("			return \"");
							outputStream.Write(asp.ReadOnlyWebPageName);
							outputStream.Write(".aspx\" + ");
							outputStream.Write(pkQueryString);
							outputStream.WriteLine(";");
						}
						outputStream.WriteLine("		}");
					}
				}

				outputStream.WriteLine("		");

				if (asp.IncludePaging)
				{
					// The sort is reapplied before the page changes, because the collection is
					// reloaded unsorted on every request. The link URLs are then refreshed and the
					// grid rebound.
					outputStream.Write("		protected void dg");
					outputStream.Write(CLASS_NAME_PLURAL);
					outputStream.WriteLine("_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)");
					outputStream.WriteLine("		{");
					if (model.IsSortingEnabled)
					{
						outputStream.WriteLine("			//Ensure last sort is applied");
						outputStream.WriteLine("			Sort" + CLASS_NAME_PLURAL + "(WebUIHelper.GetString(hdnLastSort.Value), false);");
					}
					outputStream.WriteLine("			dg" + CLASS_NAME_PLURAL + ".CurrentPageIndex = e.NewPageIndex;");
					outputStream.WriteLine("			SetDataNavigateUrlFormatString();");
					outputStream.WriteLine("	        dg" + CLASS_NAME_PLURAL + ".DataBind();");
					outputStream.WriteLine("	    }");
					outputStream.WriteLine("	");
					outputStream.Write("		private void dg");
					outputStream.Write(CLASS_NAME_PLURAL);
					outputStream.WriteLine("_ItemCreated(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)");
					outputStream.WriteLine("	    {");
					// When there is a single page, the pager is hidden and no links are added.
					// Otherwise Prev is inserted at index 0 and Next is appended to the pager
					// cell. Each is visible only where moving that way stays within 0 to PageCount
					// - 1.
					outputStream.WriteLine("		    if (e.Item.ItemType == ListItemType.Pager)");
					outputStream.WriteLine("			{");
					outputStream.WriteLine("	            //If there is only one page of items, turn off paging and return");
					outputStream.WriteLine("	            if (dg" + CLASS_NAME_PLURAL + ".PageCount == 1)");
					outputStream.WriteLine("				{");
					outputStream.WriteLine("	                dg" + CLASS_NAME_PLURAL + ".PagerStyle.Visible = false;");
					outputStream.WriteLine("	                return;");
					outputStream.WriteLine("	            }");
					outputStream.WriteLine("	");
					outputStream.WriteLine("	            LinkButton lnkPrevious = new LinkButton();");
					outputStream.WriteLine("	            LinkButton lnkNext = new LinkButton();");
					outputStream.WriteLine("	");
					outputStream.WriteLine("	            lnkPrevious.Text = \"&lt; Prev \";");
					outputStream.WriteLine("	            lnkNext.Text = \" Next&gt;\";");
					outputStream.WriteLine("	");
					outputStream.WriteLine("	            lnkNext.Click += new EventHandler(this.lnkNext_Click);");
					outputStream.WriteLine("	            lnkPrevious.Click += new EventHandler(this.lnkPrevious_Click);");
					outputStream.WriteLine("	");
					outputStream.WriteLine("	            lnkNext.Visible = dg" + CLASS_NAME_PLURAL + ".CurrentPageIndex < dg" + CLASS_NAME_PLURAL + ".PageCount - 1;");
					outputStream.WriteLine("	            lnkPrevious.Visible = dg" + CLASS_NAME_PLURAL + ".CurrentPageIndex > 0;");
					outputStream.WriteLine("	");
					outputStream.WriteLine("	            e.Item.Controls[0].Controls.Add(lnkNext);");
					outputStream.WriteLine("	            e.Item.Controls[0].Controls.AddAt(0, lnkPrevious);");
					outputStream.WriteLine("	        }");
					outputStream.WriteLine("	    }");
					outputStream.WriteLine("");
					// Both handlers reuse the page-changed handler with a synthetic event whose
					// new index is one below or one above the current index. The visibility rules
					// in ItemCreated keep that index in range.
					outputStream.WriteLine("		private void lnkPrevious_Click(object sender, System.EventArgs e)");
					outputStream.WriteLine("		{");
					outputStream.Write("			dg");
					outputStream.Write(CLASS_NAME_PLURAL);
					outputStream.WriteLine("_PageIndexChanged(sender,");
					outputStream.Write("				new DataGridPageChangedEventArgs(sender, dg");
					outputStream.Write(CLASS_NAME_PLURAL);
					outputStream.WriteLine(".CurrentPageIndex - 1));");
					outputStream.WriteLine("	    }");
					outputStream.WriteLine("	");
					outputStream.WriteLine("	    private void lnkNext_Click(object sender, System.EventArgs e)");
					outputStream.WriteLine("		{");
					outputStream.Write("			dg");
					outputStream.Write(CLASS_NAME_PLURAL);
					outputStream.WriteLine("_PageIndexChanged(sender,");
					outputStream.Write("				new DataGridPageChangedEventArgs(sender, dg");
					outputStream.Write(CLASS_NAME_PLURAL);
					outputStream.WriteLine(".CurrentPageIndex + 1));");
					outputStream.WriteLine("	    }");
					outputStream.WriteLine("	");
				}

				outputStream.WriteLine("		");
				if (asp.IncludePaging || model.IsSortingEnabled)
				{
					// The generated method starts from the current path and query. Each state
					// parameter is removed and then added again, so a stale page or sort value
					// already in the URL is replaced rather than duplicated.
					outputStream.WriteLine("		private string GetFinishUrl()");
					outputStream.WriteLine("		{");
					outputStream.WriteLine("			string finishUrlParam;");
					outputStream.WriteLine("		");
					outputStream.WriteLine("			finishUrlParam = Request.Url.PathAndQuery;");
					outputStream.WriteLine("		");
					if (asp.IncludePaging)
					{
						outputStream.WriteLine("			//If the page parameter has already been added remove it, ");
						outputStream.WriteLine("			//because using the built in paging controls does not update the URL");
						outputStream.WriteLine("			finishUrlParam = RequestHelper.RemoveQueryStringParameter(finishUrlParam, PAGE_INDEX_PARAM);");
						outputStream.WriteLine("			finishUrlParam = RequestHelper.AddQueryStringParameter(finishUrlParam, PAGE_INDEX_PARAM,");
						outputStream.Write("					dg");
						outputStream.Write(CLASS_NAME_PLURAL);
						outputStream.WriteLine(".CurrentPageIndex.ToString());");
					}
					if (model.IsSortingEnabled)
					{
						outputStream.WriteLine("			//If the sort parameters have already been added remove them, ");
						outputStream.WriteLine("			//because using the built in sorting controls does not update the URL");
						outputStream.WriteLine("			finishUrlParam = RequestHelper.RemoveQueryStringParameter(finishUrlParam, SORT_PROPERTY_PARAM);");
						outputStream.WriteLine("			finishUrlParam = RequestHelper.AddQueryStringParameter(finishUrlParam, SORT_PROPERTY_PARAM,");
						outputStream.WriteLine("					hdnLastSort.Value);");
						outputStream.WriteLine("			finishUrlParam = RequestHelper.RemoveQueryStringParameter(finishUrlParam, SORT_DIRECTION_PARAM);");
						outputStream.WriteLine("			finishUrlParam = RequestHelper.AddQueryStringParameter(finishUrlParam, SORT_DIRECTION_PARAM, ");
						outputStream.WriteLine("					hdnLastSortDirection.Value);");
					}
					outputStream.WriteLine("					");
					outputStream.WriteLine("			return finishUrlParam;");
					outputStream.WriteLine("		}");
					outputStream.WriteLine("		");
					// Rebuilds every link that carries finishUrl (add, plus edit and view for
					// single-field keys). It must run again after any page or sort change, which
					// is why the paging and sort handlers call it.
					outputStream.WriteLine("		private void SetDataNavigateUrlFormatString()");
					outputStream.WriteLine("		{");
					outputStream.WriteLine("			string finishUrlParam;");
					outputStream.WriteLine("			");
					outputStream.WriteLine("			finishUrlParam = GetFinishUrl();");

					if (asp.IncludeAdd)
					{
						outputStream.WriteLine("		");
						outputStream.Write("			lnkAdd");
						outputStream.Write(model.ClassName);
						outputStream.Write(".NavigateUrl = \"");
						outputStream.Write(asp.AddEditWebPageName);
						outputStream.WriteLine(".aspx?AddMode=Y&finishUrl=\" + Server.UrlEncode(finishUrlParam);");
					}

					// The format string receives the row's key through DataGrid's {0} placeholder.
					// This only works when PrimaryKeyProperty names the field bound to that
					// HyperLinkColumn.
					if (asp.IncludeEdit && model.Table.IsSingleFieldKey)
					{
						outputStream.Write("			((HyperLinkColumn)dg");
						outputStream.Write(CLASS_NAME_PLURAL);
						outputStream.WriteLine(".Columns[EDIT_LINK_COLUMN]).DataNavigateUrlFormatString =");
						outputStream.Write("				\"");
						outputStream.Write(asp.AddEditWebPageName);
						outputStream.Write(".aspx?");
						outputStream.Write(model.Table.PrimaryKeyProperty);
						outputStream.WriteLine("={0}&finishUrl=\" + Server.UrlEncode(finishUrlParam);");
					}

					if (asp.IncludeReadOnly && model.Table.IsSingleFieldKey)
					{
						outputStream.WriteLine("	");
						outputStream.Write("			((HyperLinkColumn)dg");
						outputStream.Write(CLASS_NAME_PLURAL);
						outputStream.WriteLine(".Columns[VIEW_LINK_COLUMN]).DataNavigateUrlFormatString =");
						outputStream.Write("				\"");
						outputStream.Write(asp.ReadOnlyWebPageName);
						outputStream.Write(".aspx?");
						outputStream.Write(model.Table.PrimaryKeyProperty);
						outputStream.WriteLine("={0}&finishUrl=\" + Server.UrlEncode(finishUrlParam);");
					}

					outputStream.WriteLine("		}");
				}
				outputStream.WriteLine("		");

				outputStream.WriteLine("		");

				if (model.IsSortingEnabled)
				{
					// In the generated method, a null sortProperty returns early.
					// WebUIHelper.GetSortDirection decides the direction from the hidden fields,
					// the requested property and the toggle flag.
					outputStream.Write("		private void Sort");
					outputStream.Write(CLASS_NAME_PLURAL);
					outputStream.WriteLine("(string sortProperty, bool toggleSort)");
					outputStream.WriteLine("		{");
					outputStream.WriteLine("			//If a sort property is not specified do not attempt to sort");
					outputStream.WriteLine("			if (sortProperty == null)");
					outputStream.WriteLine("			{");
					outputStream.WriteLine("				return;");
					outputStream.WriteLine("			}");
					outputStream.WriteLine("		");
					outputStream.WriteLine("			System.ComponentModel.ListSortDirection sortDirection;");
					outputStream.WriteLine("        	sortDirection = WebUIHelper.GetSortDirection(hdnLastSortDirection.Value, hdnLastSort.Value, sortProperty, toggleSort);");
					outputStream.WriteLine("			");

					// Without strong collections, the data source is copied into an ArrayList and
					// sorted with a ClassSorter. With strong collections, the collection class
					// sorts itself in place.
					if (!model.UseStrongCollections)
					{
						outputStream.WriteLine("				ArrayList itemsArray = new ArrayList((ICollection)dg" + CLASS_NAME_PLURAL + ".DataSource);");
						outputStream.WriteLine("				ClassSorter sorter;");
						outputStream.WriteLine("				");
					}

					outputStream.WriteLine("			//Sort the data source");

					// Sortable lookup columns sort by the lookup's display text, using its
					// dictionary and LookupTextField, rather than by the stored key. The first
					// such column writes if (...), and each later one closes the previous block
					// and writes else if (...).
					bool hasCommonSortCondition = false;
					foreach (TableColumn column in model.Table.Columns)
					{
						if (column.IsSortable && column.Lookup != null)
						{
							outputStream.Write("			");
							outputStream.WriteLine(hasCommonSortCondition ? "}" : "");
							outputStream.Write("			");
							outputStream.Write(hasCommonSortCondition ? "else if (" : "if (");
							outputStream.Write("sortProperty == \"");
							outputStream.Write(column.SortProperty(model.ProgrammingLanguage));
							outputStream.WriteLine("\")");
							outputStream.WriteLine("			{");
							if (model.UseStrongCollections)
							{
								outputStream.Write("            	((");
								outputStream.Write(model.CollectionClass.ClassName);
								outputStream.WriteLine(")dg" + CLASS_NAME_PLURAL + ".DataSource).Sort(sortProperty, sortDirection, ");
								outputStream.Write("                	" + column.Lookup.Model.CollectionClass.InstanceVariableName + "Dictionary");
								//This is the property of the lookup object, typically name.
								outputStream.Write(", \"");
								outputStream.Write(column.LookupTextField);
								outputStream.WriteLine("\");");
							}
							else
							{
								outputStream.Write("				sorter = new ClassSorter(sortProperty, sortDirection, ");
								outputStream.Write(column.Lookup.Model.CollectionClass.InstanceVariableName + "Dictionary");
								//This is the property of the lookup object, typically name.
								outputStream.Write(", \"");
								outputStream.Write(column.LookupTextField);
								outputStream.WriteLine("\");");
							}
							hasCommonSortCondition = true;
						}
					}
					// When a lookup chain was written, it is closed here, and the plain property
					// sort becomes its final else. With no sortable lookup columns, the plain sort
					// is written on its own.
					if (hasCommonSortCondition)
					{
						outputStream.WriteLine("			}");
						outputStream.WriteLine("			else");
						outputStream.WriteLine("			{");
					}

					if (model.UseStrongCollections)
					{
						outputStream.Write("			((");
						outputStream.Write(model.CollectionClass.ClassName);
						outputStream.WriteLine(")dg" + CLASS_NAME_PLURAL + ".DataSource).Sort(sortProperty, sortDirection);");
					}
					else
					{
						outputStream.WriteLine("			sorter = new ClassSorter(sortProperty, sortDirection);");
					}
					if (hasCommonSortCondition)
					{
						outputStream.WriteLine("			}");
					}

					outputStream.WriteLine("			");
					// The sorted ArrayList replaces the DataSource. Later reads of DataKeys by
					// index, and later sorts, therefore see the sorted order.
					if (!model.UseStrongCollections)
					{
						outputStream.WriteLine("			//Sort the data source");
						outputStream.WriteLine("			itemsArray.Sort(sorter);");
						outputStream.WriteLine("			dg" + CLASS_NAME_PLURAL + ".DataSource = itemsArray;");
					}
					outputStream.WriteLine("						");
					// The property and direction are saved in the hidden fields so that postbacks
					// and GetFinishUrl can restore the same sort.
					outputStream.WriteLine("			hdnLastSort.Value = sortProperty;");
					outputStream.WriteLine("			hdnLastSortDirection.Value = sortDirection.ToString();");
					outputStream.WriteLine("			//Update the data navigate URL, so state may be restored a linked page is displayed");
					outputStream.WriteLine("			SetDataNavigateUrlFormatString();");
					outputStream.WriteLine("			");
					outputStream.WriteLine("			//Rebind the sorted data source");
					outputStream.WriteLine("			dg" + CLASS_NAME_PLURAL + ".DataBind();");
					outputStream.WriteLine("		}");
					outputStream.WriteLine("		");
					// A header click passes true so that clicking the same column again can
					// reverse the direction. Internal reapplications pass false.
					outputStream.Write("		protected void dg");
					outputStream.Write(CLASS_NAME_PLURAL);
					outputStream.WriteLine("_SortCommand(object source, System.Web.UI.WebControls.DataGridSortCommandEventArgs e)");
					outputStream.WriteLine("		{");
					outputStream.WriteLine("			Sort" + CLASS_NAME_PLURAL + "(e.SortExpression, true);");
					outputStream.WriteLine("		}");
				}

				outputStream.WriteLine("		");
				// The last user code section sits inside the class, so user methods kept across
				// regeneration stay members of the page.
				outputStream.WriteLine(FileHelper.WriteUserCodeSection("Custom Code", model.ProgrammingLanguage, app));

				outputStream.WriteLine("	}");

				// Uses the same test as the opening, so the namespace brace is closed only when it
				// was opened.
				if (project.DefaultNamespace != null || asp.ListNamespace != null)
				{
					outputStream.WriteLine("}");
				}
			}
			finally
			{
				// Closing flushes the buffered text to the file; output not yet flushed would be
				// lost without it.
				outputStream.Close();
			}
		}
	}
}
