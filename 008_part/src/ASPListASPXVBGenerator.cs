/*
 * Writes a VB.NET code-behind class for an ASP.NET list user control, built from the model, DAO
 * and ASP settings passed in. generateCode first reads the user code sections already in the
 * output file and stores them on app, which every WriteUserCodeSection call receives. It then
 * makes one forward pass over a StreamWriter. The pass writes the imports, the namespace and
 * class, lookup dictionary fields, key constants and the designer region. After those come the
 * Load overloads, optional delete handlers, lookup text getters and a LegendTitle property. Three
 * Hashtables stop imports, lookup fields, lookup DAO locals and getters from being written twice.
 */
using System;
using System.Text;
using System.Collections;
using System.IO;

using SourceCutter;
using SourceCutter.Models;
using SourceCutter.Generators;

/// <summary>
/// Implements the generator interface for the VB list page. It keeps no state between calls, so
/// each call to generateCode writes one complete file.
/// </summary>
public class ASPListASPXVBGenerator : IAspUserInterfaceCodeGenerator
{
	/// <summary>
	/// The model supplies table columns, class names and collection settings, and dao supplies the
	/// data access class and variable names. asp decides which optional parts are written (search,
	/// filter, delete, read-only and edit links). The file at outputFilePath is replaced entirely.
	/// </summary>
	public void generateCode(ModelParams model, DaoParams dao, AspParams asp, string outputFilePath, SourceCutterProject project, SourceCutterApplication app)
	{
        // This must run before the StreamWriter is created, because new StreamWriter(path)
        // overwrites the file and would destroy the sections it is meant to keep.
        app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);
		
		StreamWriter writer = new StreamWriter(outputFilePath);	
		try
		{
			string daoInstanceName = dao.InstanceVariableName;
			string modelCollectionInstanceName = model.CollectionClass.InstanceVariableName;
			string langDataType;
			TableColumn filterColumn = null;
			// The keys are namespace names already handled, and the values are never read.
			Hashtable usingNamespaceHash = new Hashtable();
			// This table is used twice with different key shapes. First it holds lookup collection
			// instance names for the dictionary fields. Later it holds "<LookupClass><TextField>
			// <DataType>" keys for the getter functions.
			Hashtable lookupFieldHash = new Hashtable();
			// The keys are lookup DAO instance names, so each lookup DAO gets only one local
			// variable inside the Load Sub.
			Hashtable lookupDaoHash = new Hashtable();
			string tempClassNameFull;
			
			//add imports statements
			tempClassNameFull = asp.ListNamespace;
			if(tempClassNameFull != null)
			{
				// The page's own namespace is recorded without writing an Imports line, so a
				// model, DAO or collection namespace equal to it is not imported into itself.
				usingNamespaceHash.Add(tempClassNameFull, tempClassNameFull);
			}
			
			// Each of the four namespaces below is imported only if it resolves to non-null and
			// was not seen before. For example, if the model and DAO resolve to the same
			// namespace, only one Imports line is written.
			tempClassNameFull = NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace, null);
			if(tempClassNameFull != null && !usingNamespaceHash.ContainsKey(tempClassNameFull))
			{
				usingNamespaceHash.Add(tempClassNameFull, tempClassNameFull);
				writer.Write("Imports ");
				writer.WriteLine(tempClassNameFull);
			}
			
			tempClassNameFull = NameHelper.getFullClassName(project.DefaultNamespace, dao.Namespace, null);
			if(tempClassNameFull != null && !usingNamespaceHash.ContainsKey(tempClassNameFull))
			{
				usingNamespaceHash.Add(tempClassNameFull, tempClassNameFull);
				writer.Write("Imports ");
				writer.WriteLine(tempClassNameFull);
			}
			
			tempClassNameFull = NameHelper.getFullClassName(project.DefaultNamespace, model.CollectionClass.Namespace, null);
			if(tempClassNameFull != null && !usingNamespaceHash.ContainsKey(tempClassNameFull))
			{
				usingNamespaceHash.Add(tempClassNameFull, tempClassNameFull);
				writer.Write("Imports ");
				writer.WriteLine(tempClassNameFull);
			}
			
			tempClassNameFull = NameHelper.getFullClassName(project.DefaultNamespace, model.DictionaryClass.Namespace, null);
			if(tempClassNameFull != null && !usingNamespaceHash.ContainsKey(tempClassNameFull))
			{
				usingNamespaceHash.Add(tempClassNameFull, tempClassNameFull);
				writer.Write("Imports ");
				writer.WriteLine(tempClassNameFull);
			}
			
			// These three imports are written unconditionally, whatever the model settings.
			writer.WriteLine("Imports IxlaZo.Sql");
			writer.WriteLine("Imports IxlaZo.Web");
			writer.WriteLine("Imports IxlaZo.Common");
			
			//write custom imports statements
            writer.WriteLine(FileHelper.WriteUserCodeSection("Custom Imports",
                                                             model.ProgrammingLanguage,
                                                             app));
            
            // The blank line separates the imports block from the namespace and class
            // declarations.
            writer.WriteLine("");	
           
			//write namespaces
			if(asp.ListNamespace != null)
			{
				// The Namespace block opens only when ListNamespace is set. The matching End
				// Namespace near the end checks the same condition, so the two stay balanced.
				writer.Write("Namespace ");
				writer.WriteLine(asp.ListNamespace);
			}
				
			//write class declaration
			writer.Write("\tPublic Class ");
			// The generated class takes its name from ListWebPageName and derives from
			// UserControl, not Page.
			writer.WriteLine(asp.ListWebPageName);
			writer.WriteLine("\t\tInherits System.Web.UI.UserControl");		
			writer.WriteLine("");				

			//write custom member variables
	        writer.WriteLine(FileHelper.WriteUserCodeSection("Custom Member Variables",
	                                                         model.ProgrammingLanguage,
	                                                         app));		
            
            // This single pass over the columns does two jobs. It picks the filter column and
            // declares one Protected "<collection>Dictionary" field per distinct lookup
            // collection. Two columns pointing at the same lookup model therefore share one field.
            foreach(TableColumn col in model.Table.Columns)
            {
            	//Determine the filter column
            	if(col.Name == asp.ListFilter)
            	{
            		// When more than one column matches, the last one wins. When no name matches,
            		// filterColumn stays null.
            		filterColumn = col;
            	}
            	
            	//Foreign Key column
            	if(col.Lookup != null && !lookupFieldHash.ContainsKey(col.Lookup.Model.CollectionClass.InstanceVariableName))
				{
					// The field type is the lookup model's strong dictionary class when
					// UseStrongCollections is set, and IDictionary otherwise.
					lookupFieldHash.Add(col.Lookup.Model.CollectionClass.InstanceVariableName, col);
					writer.Write("\t\tProtected ");
					writer.Write(col.Lookup.Model.CollectionClass.InstanceVariableName);
					writer.Write(@"Dictionary As ");
					writer.WriteLine(col.Lookup.Model.UseStrongCollections ? col.Lookup.Model.DictionaryClass.ClassName : "IDictionary");
				}
            }
            
            // This starts at the number of enabled link columns minus one. Each listed column then
            // adds one, giving the zero-based index of the last grid column, which is taken to be
            // the delete link. For example, read-only, edit and delete all enabled gives 2, and
            // four IsInList columns bring it to 6.
            int deleteColIndex = (asp.IncludeReadOnly? 1:0)+(asp.IncludeEdit? 1:0)+(asp.IncludeDelete? 1:0)-1;
            
            foreach(TableColumn col in model.Table.Columns)
			{
         		if(col.IsInList == true)
				{              		
					deleteColIndex++;
				}
            
               	// Each primary key column gets a string constant named from its converted code
               	// name plus "_PARAM". The constant's value is the plain CodeVariableName.
               	if(col.IsPrimaryKeyField == true)
               	{
	               	writer.Write("\t\tPublic Const ");
	               	writer.Write(NameHelper.convertCodeNameToConstantName(col.CodeVariableName));
	               	writer.Write("_PARAM As String =  \"");
	               	writer.Write(col.CodeVariableName);
	               	writer.WriteLine("\"");
               	}	
			}
            
            if(asp.IncludeDelete == true)
            {
                // DELETE_LINK_COLUMN is only declared when delete is enabled. That matches the
                // ItemDataBound handler, the only generated code that reads it.
                writer.Write("\t\tPrivate Const DELETE_LINK_COLUMN As Integer = ");
                writer.WriteLine(deleteColIndex);
            }
            
            // The designer region declares fsLegend and the dg<Plural> DataGrid. The Load Sub, the
            // delete handlers and LegendTitle all refer to these by those exact names.
            writer.WriteLine("#Region \" Web Form Designer Generated Code \"");
            writer.WriteLine("");
            writer.WriteLine("\t\t'This call is required by the Web Form Designer.");
            writer.WriteLine("\t\t<System.Diagnostics.DebuggerStepThrough()> Private Sub InitializeComponent()");
            writer.WriteLine("");
            writer.WriteLine("\t\tEnd Sub");
            writer.WriteLine("");
        	writer.WriteLine("\t\tProtected WithEvents fsLegend As System.Web.UI.HtmlControls.HtmlGenericControl");
        	writer.Write("\t\tProtected WithEvents dg");
			writer.Write(model.ClassNamePlural);
			writer.WriteLine(" As System.Web.UI.WebControls.DataGrid");
            writer.WriteLine("");
            writer.WriteLine("\t\t'NOTE: The following placeholder declaration is required by the Web Form Designer.");
            writer.WriteLine("\t\t'Do not delete or move it.");
            writer.WriteLine("\t\tPrivate designerPlaceholderDeclaration As System.Object");
            writer.WriteLine("");

            writer.WriteLine("\t\tPrivate Sub Page_Init(ByVal sender As System.Object, ByVal e As System.EventArgs) Handles MyBase.Init");
            writer.WriteLine("\t\t\t'CODEGEN: This method call is required by the Web Form Designer");        
            writer.WriteLine("\t\t\t'Do not modify it using the code editor.");        
            writer.WriteLine("\t\t\tInitializeComponent()");        
            writer.WriteLine("");        
			// The "Custom Initialization" user section sits inside Page_Init after
			// InitializeComponent, so kept user code runs after designer setup.
			writer.WriteLine(FileHelper.WriteUserCodeSection( "Custom Initialization",
                                                              model.ProgrammingLanguage,
                                                          app));
            writer.WriteLine("\t\tEnd Sub");        
            writer.WriteLine("");
            writer.WriteLine("#End Region");
            writer.WriteLine("");
            
				// Page_Load is left empty. Data is loaded only when a caller invokes one of the
				// public Load functions.
				writer.WriteLine("\t\tPrivate Sub Page_Load(ByVal sender As System.Object, ByVal e As System.EventArgs) Handles MyBase.Load");
				writer.WriteLine("\t\t\t'Put user code to initialize the page here");						
				writer.WriteLine("\t\tEnd Sub");
			
			// The search overload passes the search object to the DAO's List<Plural> method. It
			// then hands the result to the Load<Plural> Sub for binding and returns the
			// collection.
			if(asp.IncludeSearch == true)
			{
				writer.WriteLine("\t\t");
				writer.Write("\t\tPublic Function Load");
				writer.Write(model.ClassNamePlural);
				writer.WriteLine("(ByVal dbManager As DatabaseManager, _");
				writer.Write("\t\t\t\tByVal ");
				writer.Write(model.SearchClass.InstanceVariableName);
				writer.Write(" As ");
				writer.Write(model.SearchClass.ClassName);
				writer.Write(") As ");
				writer.WriteLine(model.UseStrongCollections ? model.CollectionClass.ClassName : "ICollection");
				writer.WriteLine("\t\t\t");
				writer.Write("\t\t\tDim ");
				writer.Write(modelCollectionInstanceName);			
				writer.Write(" As ");
				writer.WriteLine(model.UseStrongCollections ? model.CollectionClass.ClassName : "ICollection");
				writer.WriteLine("");
				
				writer.Write("\t\t\tDim ");
				writer.Write(daoInstanceName);
				writer.Write(" As New ");
				writer.Write(dao.ClassName);
				writer.WriteLine(@"(dbManager)");
				writer.WriteLine("");
               	writer.Write("\t\t\t");
               	writer.Write(modelCollectionInstanceName);
               	writer.Write(" = ");
                writer.Write(daoInstanceName);
                writer.Write(".List");
				writer.Write(model.ClassNamePlural);
				writer.Write("(");
				writer.Write(model.SearchClass.InstanceVariableName);
				writer.WriteLine(")");
				writer.Write("\t\t\tLoad");
				writer.Write(model.ClassNamePlural);
				writer.Write("(dbManager, ");
				writer.Write(modelCollectionInstanceName);
				writer.WriteLine(")");	
				writer.WriteLine("\t\t");
				writer.Write("\t\t\tReturn ");
			 	writer.WriteLine(modelCollectionInstanceName);		             		
				writer.WriteLine("\t\tEnd Function");
			}
			
			// The filter overload needs ListFilter to match a column name. Otherwise filterColumn
			// is null and the next property access throws NullReferenceException.
			if(asp.ListFilter != null)
			{	
				writer.WriteLine("\t\t");
				writer.Write("\t\tPublic Function Load");
				writer.Write(model.ClassNamePlural);
				writer.WriteLine("(ByVal dbManager As DatabaseManager, _");
				writer.Write("\t\t\t\tByVal ");
				writer.Write(filterColumn.CodeVariableName);
				writer.Write(" As ");
				writer.Write(filterColumn.LanguageDataType);
				writer.Write(") As ");
				writer.WriteLine(model.UseStrongCollections ? model.CollectionClass.ClassName : "ICollection");
				writer.WriteLine("\t\t\t");
				writer.Write("\t\t\tDim ");
				writer.Write(modelCollectionInstanceName);			
				writer.Write(" As ");
				writer.WriteLine(model.UseStrongCollections ? model.CollectionClass.ClassName : "ICollection");
				writer.WriteLine("");
				
				writer.Write("\t\t\tDim ");
				writer.Write(daoInstanceName);
				writer.Write(" As New ");
				writer.Write(dao.ClassName);
				writer.WriteLine(@"(dbManager)");
				writer.WriteLine("");
               	writer.Write("\t\t\t");
               	writer.Write(modelCollectionInstanceName);
               	writer.Write(" = ");
                writer.Write(daoInstanceName);
                writer.Write(".List");
				writer.Write(model.ClassNamePlural);
				// The DAO method name is List<Plural>For<Property>. For example, a column property
				// CustomerId calls List<Plural>ForCustomerId(customerId).
				writer.Write("For");
				writer.Write(filterColumn.CodePropertyName);
				writer.Write("(");
				writer.Write(filterColumn.CodeVariableName);
				writer.WriteLine(")");	
				writer.Write("\t\t\tLoad");
				writer.Write(model.ClassNamePlural);
				writer.Write("(dbManager, ");
				writer.Write(modelCollectionInstanceName);
				writer.WriteLine(")");	
				writer.WriteLine("\t\t");
				writer.Write("\t\t\tReturn ");
			 	writer.WriteLine(modelCollectionInstanceName);		             		
				writer.WriteLine("\t\tEnd Function");
			}

            // The parameterless overload is always written, whatever the search and filter
            // settings.
            writer.WriteLine("\t\t");
            writer.Write("\t\tPublic Function Load");
			writer.Write(model.ClassNamePlural);
			writer.Write("(ByVal dbManager As DatabaseManager) As ");	
			writer.WriteLine(model.UseStrongCollections ? model.CollectionClass.ClassName : "ICollection");
			writer.WriteLine("\t\t\t");
			writer.Write("\t\t\tDim ");
			writer.Write(modelCollectionInstanceName);			
			writer.Write(" As ");
			writer.WriteLine(model.UseStrongCollections ? model.CollectionClass.ClassName : "ICollection");
			writer.WriteLine("");
			
			writer.Write("\t\t\tDim ");
			writer.Write(daoInstanceName);
			writer.Write(" As New ");
			writer.Write(dao.ClassName);
			writer.WriteLine(@"(dbManager)");
			writer.WriteLine("");
           	writer.Write("\t\t\t");
           	writer.Write(modelCollectionInstanceName);
           	writer.Write(" = ");
            writer.Write(daoInstanceName);
            // This overload lists every row through the DAO's list<Plural>() method. It then binds
            // through the same Sub as the other overloads.
            writer.Write(".list");
			writer.Write(model.ClassNamePlural);
			writer.WriteLine("()");
			writer.Write("\t\t\tLoad");
			writer.Write(model.ClassNamePlural);
			writer.Write("(dbManager, ");
			writer.Write(modelCollectionInstanceName);
			writer.WriteLine(")");	
			writer.WriteLine("\t\t");
			writer.Write("\t\t\tReturn ");
		 	writer.WriteLine(modelCollectionInstanceName);		             			
			writer.WriteLine("\t\tEnd Function");

			writer.WriteLine("");
			
			// All the Load functions funnel into this Sub. It fills the lookup dictionary fields
			// before binding, so the lookup getters called during binding find their data.
			writer.Write("\t\tPublic Sub Load");
			writer.Write(model.ClassNamePlural);
			writer.WriteLine("(ByVal dbManager As DatabaseManager, _");
			writer.Write("\t\t\tByVal ");
			writer.Write(modelCollectionInstanceName);
			writer.Write(" As ");
			writer.Write(model.UseStrongCollections ? model.CollectionClass.ClassName : "ICollection");
			writer.WriteLine(")");
			writer.WriteLine("");
            
            foreach(TableColumn col in model.Table.Columns)
			{
            	// Only the first column using a given lookup DAO declares that DAO's local,
            	// because a second Dim with the same name would not compile.
            	if(col.Lookup != null && !lookupDaoHash.ContainsKey(col.Lookup.Dao.InstanceVariableName))
				{
					lookupDaoHash.Add(col.Lookup.Dao.InstanceVariableName, col);
					writer.Write("\t\t\tDim ");
					writer.Write(col.Lookup.Dao.InstanceVariableName);
					writer.Write(@" As New ");
					writer.Write(col.Lookup.Dao.ClassName);
					writer.WriteLine(@"(dbManager)");
				}
            }    

            foreach(TableColumn col in model.Table.Columns)
			{
            	// Unlike the DAO loop above, this one is not deduplicated. A lookup shared by two
            	// columns has its dictionary assigned once per column.
            	if(col.Lookup != null)
				{
					writer.Write("\t\t\t");
					writer.Write(col.Lookup.Model.CollectionClass.InstanceVariableName);
					writer.Write(@"Dictionary = ");
					writer.Write(col.Lookup.Dao.InstanceVariableName);
					writer.Write(".get");
					writer.Write(col.Lookup.Model.ClassNamePlural);
					writer.WriteLine(@"Dictionary()");
				}
            }
            
            // The grid's DataSource is the collection parameter, and DataBind runs after every
            // lookup dictionary is filled.
            writer.Write("\t\t\tdg");
            writer.Write(model.ClassNamePlural);
            writer.Write(".DataSource = ");
            writer.WriteLine(modelCollectionInstanceName);
            
            writer.Write("\t\t\tdg");
            writer.Write(model.ClassNamePlural);
            writer.WriteLine(".DataBind()");
            
            writer.WriteLine("");	
            
            writer.WriteLine("\t\tEnd Sub");	

            writer.WriteLine("");	
            
			//Delete Event Handler
			if(asp.IncludeDelete == true)
			{
				// ItemDataBound only touches Item and AlternatingItem rows, because header and
				// footer rows have no delete link. It casts the first control in the
				// DELETE_LINK_COLUMN cell to a LinkButton and adds a JavaScript confirm naming the
				// model's display label.
				writer.Write("\t\tPrivate Sub dg");
				writer.Write(model.ClassNamePlural);
				writer.Write("_ItemDataBound(ByVal sender As Object, ByVal e As System.Web.UI.WebControls.DataGridItemEventArgs) Handles dg");
				writer.Write(model.ClassNamePlural);
				writer.WriteLine(".ItemDataBound");
				writer.WriteLine("\t\t\tIf (e.Item.ItemType = ListItemType.Item) OrElse _");
				writer.WriteLine("\t\t\t\t(e.Item.ItemType = ListItemType.AlternatingItem) Then");
				writer.WriteLine("");
				writer.WriteLine("\t\t\t\tDim lb As LinkButton = CType(e.Item.Cells(DELETE_LINK_COLUMN).Controls(0), LinkButton)");
				writer.Write("\t\t\t\tlb.Attributes.Add(\"onclick\", \"return confirm('Are you sure you want to delete this ");
				writer.Write(NameHelper.convertCodeNameToDisplayLabelName(model.ClassName));
				writer.WriteLine("?');\")");
				writer.WriteLine("\t\t\tEnd If");

				writer.WriteLine("\t\tEnd Sub");
				
				writer.WriteLine("");

				// DeleteCommand reads the clicked row's key from DataKeys at e.Item.ItemIndex,
				// then deletes through the DAO.
				writer.Write("\t\tPrivate Sub dg");
				writer.Write(model.ClassNamePlural);
				writer.Write("_DeleteCommand(ByVal source As Object, ByVal e As System.Web.UI.WebControls.DataGridCommandEventArgs) Handles dg");
				writer.Write(model.ClassNamePlural);
				writer.WriteLine(".DeleteCommand\t");
				
				StringBuilder paramString = new StringBuilder();
				bool isFirstParam = true;
				
				foreach(TableColumn col in model.Table.Columns)
				{
					if(col.IsPrimaryKeyField == true)
					{
						// For a single-field key, the DataKeys entry is cast straight to the
						// column's language type and stored in a local named after the column.
						if(model.Table.IsSingleFieldKey == true)
						{
							writer.Write("\t\t\tDim ");
							writer.Write(col.CodeVariableName);
							writer.Write(" As ");
							writer.WriteLine(col.LanguageDataType);
							writer.Write("\t\t\t");
							writer.Write(col.CodeVariableName);
							writer.Write(" = CType(dg");
							writer.Write(model.ClassNamePlural);
							writer.Write(".DataKeys().Item(e.Item.ItemIndex()), ");
							writer.Write(col.LanguageDataType);
	                   		writer.WriteLine(")");	
						}
						else
						{
              				// For a composite key, a comma-separated argument list of model
              				// properties is built. For example, instance orderLine with key
              				// properties OrderId and LineNo gives "orderLine.OrderId,
              				// orderLine.LineNo".
              				paramString.Append(isFirstParam ? "" : ", ");
              				paramString.Append(model.InstanceVariableName);
              				paramString.Append(".");
              				paramString.Append(col.CodePropertyName);      
              				
              				isFirstParam = false;
						}
					}
				}
				
				// With a composite key, the DataKeys entry is taken as a string and passed to a
				// model constructor. The paramString properties are then read from that object.
				if(model.Table.IsSingleFieldKey == false)
				{
					writer.WriteLine("\t\t\tDim combinedKey As String");	
					writer.Write("\t\t\tcombinedKey = CStr(dg");
					writer.Write(model.ClassNamePlural);
					writer.WriteLine(".DataKeys().Item(e.Item.ItemIndex()))");	
					writer.WriteLine("");
					writer.Write("\t\t\tDim ");
					writer.Write(model.InstanceVariableName);
					writer.Write(@" As New ");
					writer.Write(model.ClassName);
					writer.WriteLine(@"(combinedKey)");
				}
				
				writer.WriteLine("\t");
				// The DatabaseManager is created outside the Try so that Finally can always close
				// its connection. This holds even when the delete or the redirect throws.
				writer.WriteLine("\t\t\tDim dbManager As New DatabaseManager");
				writer.WriteLine("");
				writer.WriteLine("\t\t\tTry");
				writer.Write("\t\t\t\tDim ");
				writer.Write(daoInstanceName);
				writer.Write(" As New ");
				writer.Write(dao.ClassName);
				writer.WriteLine(@"(dbManager)");
				if(model.Table.IsSingleFieldKey == true)
				{
					writer.Write("\t\t\t\t");
					writer.Write(daoInstanceName);
					writer.Write(".delete");
					writer.Write(model.ClassName);
					writer.Write("(");
					// Single-key deletes take their argument names from the table's own primary
					// key parameter list.
					writer.Write(model.Table.getPrimaryKeyFunctionParameterNames());	
					writer.WriteLine(@")");	
				}
				else
				{
					writer.Write("\t\t\t\t");
					writer.Write(daoInstanceName);
					writer.Write(".delete");
					writer.Write(model.ClassName);
					writer.Write("(");
					// Composite-key deletes pass the property list built in the column loop above.
					writer.Write(paramString.ToString());	
					writer.WriteLine(@")");	
				}
				writer.WriteLine("\t\t\t\t'Reload the page.");	
				// Redirecting to the current URL reloads the control, so the list is shown again
				// without the deleted row.
				writer.WriteLine("\t\t\t\tResponse.Redirect(Request.Url.ToString())");
				writer.WriteLine("\t\t\tFinally");
				writer.WriteLine("\t\t\t\tdbManager.CloseConnection()");
				writer.WriteLine("\t\t\tEnd Try");
				writer.WriteLine("");		
            	writer.WriteLine("\t\tEnd Sub");		             
			}

			//write code for lookup table fields
            foreach(TableColumn col in model.Table.Columns)
            {		
            	// One getter is written per distinct lookup class, text field and parameter type.
            	// For example, lookup Customer with text field Name on an Integer column gives key
            	// "CustomerName Integer" and function getCustomerName.
            	if(col.Lookup != null && !lookupFieldHash.ContainsKey(col.Lookup.Model.ClassName + col.LookupTextField + " " + col.LanguageDataType))
            	{
            		lookupFieldHash.Add(col.Lookup.Model.ClassName + col.LookupTextField + " " + col.LanguageDataType, col);
            		// langDataType is assigned inside this call. Nullable types get an outer "Is
            		// Nothing" guard, and IRazor-nullable types also pass ".Value" into the
            		// dictionary calls.
            		bool isNullableField = DotNetHelper.IsNullableType(langDataType = col.LanguageDataType);
					bool isIRazorNullableField = DotNetHelper.IsIRazorNullableType(langDataType);
					
					writer.WriteLine("");
					writer.Write("\t\tProtected Function get");
					writer.Write(col.Lookup.Model.ClassName + col.LookupTextField);
					writer.Write("(ByVal ");
					writer.Write(col.CodeVariableName);
					writer.Write(" As ");
					writer.Write(col.LanguageDataType);
					writer.WriteLine(") As String");
					
					if(isNullableField == true)
					{
						writer.Write("\t\t\tIf Not ");
						writer.Write(col.CodeVariableName);
						writer.WriteLine(" Is Nothing Then");
					}
					
					writer.Write("\t\t\t\tIf ");
					writer.Write(col.Lookup.Model.CollectionClass.InstanceVariableName);
					writer.Write("Dictionary.Contains(");
					writer.Write(col.CodeVariableName + (isIRazorNullableField == true ? ".Value" : ""));
					writer.WriteLine(") Then");
					
					// On a hit, the dictionary entry is cast to the lookup model class and its
					// text field is returned as a String. A missing key returns Nothing.
					writer.Write("\t\t\t\t\tReturn CStr(CType(");
					writer.Write(col.Lookup.Model.CollectionClass.InstanceVariableName);
					writer.Write("Dictionary.Item(");
					writer.Write(col.CodeVariableName + (isIRazorNullableField == true ? ".Value" : ""));
					writer.Write(@"), ");
					writer.Write(col.Lookup.Model.ClassName);
					writer.Write(@").");
					writer.Write(col.LookupTextField);
					writer.WriteLine(")");
					writer.WriteLine("\t\t\t\tElse");
					writer.WriteLine("\t\t\t\t\tReturn Nothing");
					writer.WriteLine("\t\t\t\tEnd If");
					if(isNullableField == true)
					{
						// This Else closes the nullable guard, so a Nothing argument returns
						// Nothing before the dictionary is consulted.
						writer.WriteLine("\t\t\tElse");
						writer.WriteLine("\t\t\t\tReturn Nothing");
						writer.WriteLine("\t\t\tEnd If");
					}
					writer.WriteLine("\t\t\t");
					writer.WriteLine("\t\tEnd Function");
            	}
            }
			
            writer.WriteLine("");
            // LegendTitle reads and writes the InnerText of the fsLegend control declared in the
            // designer region.
            writer.WriteLine("\t\tPublic Property LegendTitle() As String");
            writer.WriteLine("        \tGet");
            writer.WriteLine("            \tReturn fsLegend.InnerText");
            writer.WriteLine("        \tEnd Get");
            writer.WriteLine("        \tSet(ByVal Value As String)");
            writer.WriteLine("\t            fsLegend.InnerText = Value");
            writer.WriteLine("    \t    End Set");
            writer.WriteLine("    \tEnd Property");
            
            writer.WriteLine("");    

			//write custom code
			writer.WriteLine(FileHelper.WriteUserCodeSection("Custom Code",
			                                                 model.ProgrammingLanguage,
			                                                 app));
			
			//end of class definition
			writer.WriteLine("\tEnd Class");
			
			//end if for namespaces
			if(asp.ListNamespace != null)
			{				
				// This closes the namespace opened near the top, and only under the same
				// ListNamespace condition.
				writer.WriteLine("End Namespace");
			}				
		}
		finally
		{
			// Close runs in finally, so the file handle is released even if generation throws
			// partway. Whatever was written up to that point stays in the file.
			writer.Close();			
		}
	}
}
