/*
 * Writes a VB.NET code-behind class for a page that adds or edits one table row, streaming text
 * straight to outputFilePath. The user code sections already in that file are read into app first,
 * and each WriteUserCodeSection call writes them back at its marker. The file is written in a
 * fixed order: imports, namespace and class header, constants, control fields and designer region
 * (only without a master page), Page_Load, InitForm (only when a column has a lookup), the load,
 * read-back, Save and Cancel members, the finish URL helpers, and the closing lines. Several loops
 * walk model.Table.Columns, and each tests hidden, then lookup, then boolean, then plain text in
 * that order, so the control prefixes hdn, ddl, cb and tb agree across every generated member.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

using SourceCutter;
using SourceCutter.Generators;
using SourceCutter.Models;


public class ASPEditASPXVBGenerator : IAspUserInterfaceCodeGenerator
{

    /// <summary>
    /// Produces the whole generated file as a side effect and returns nothing. model supplies the
    /// class, table and columns; dao supplies the data-access class and whether keys can be
    /// changed; asp supplies page names and which modes are supported; project decides master-page
    /// style. If any helper throws, the exception propagates after the finally block closes the
    /// writer, leaving a partly written file behind.
    /// </summary>
    public void generateCode(ModelParams model, DaoParams dao, AspParams asp, string outputFilePath, SourceCutterProject project, SourceCutterApplication app)
        {
            // This must run before the StreamWriter is created, because that constructor
            // overwrites an existing file and the user sections would be lost before they could be
            // read.
            app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);
            		
            // Create the file
			StreamWriter wrt = new StreamWriter(outputFilePath);
			
			// There is no catch block. The finally block only guarantees the writer is closed and
			// flushed, whatever happens to the generation.
			try
			{
			    // Sets the scope of the btnSave and btnCancel handlers written further down:
			    // Protected with a master page, Private otherwise.
			    string defaultScope = project.IsMasterPageUsed ? "Protected" : "Private";

                // These two names are used for the Dim statements in the load, read-back and Save
                // members, so the generated variables share one name throughout the class.
                string daoInstanceName = dao.InstanceVariableName;
                string modelInstanceName = model.InstanceVariableName;
                // Reassigned to col.LanguageDataType inside each column loop. The type helpers use
                // it, and it is spliced into WebUIHelper.get<type> call names.
                string widgetType; 

                string comparValidType = null; 
                // In the Page_Load step this holds the comma-separated argument list passed to the
                // generated load...Information call.
                string primaryKeyArguments = string.Empty; 

                // Set by the constants loop for any column that has a Lookup, hidden or not. It
                // decides both whether the InitForm call is written in Page_Init and whether the
                // InitForm Sub itself is generated.
                bool hasLookups = false; 			  
			  
                //Track the imports and don't add a duplicate import
                Hashtable alreadyAddedImports = new Hashtable();
                
                // The page's own namespace is registered without being written, so a model or DAO
                // namespace that resolves to the same name gets no redundant Imports line.
                string importNamespace = asp.AddEditNamespace;
                if (importNamespace  != null)
                {
                    alreadyAddedImports.Add(importNamespace, importNamespace);
                }

                // Builds the model's full namespace from the project default and the model
                // namespace, and writes an Imports line for it when it is new.
                importNamespace = NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace, null);
                if (importNamespace != null  && ! alreadyAddedImports.ContainsKey(importNamespace))
                {
                    alreadyAddedImports.Add(importNamespace, importNamespace);
                    wrt.Write("Imports ");			
                    wrt.WriteLine(importNamespace);			
                }
                // The DAO namespace goes through the same check. For example, if the model and DAO
                // both resolve to one namespace, only the model's Imports line is written.
                importNamespace = NameHelper.getFullClassName(project.DefaultNamespace, dao.Namespace, null);
                if (importNamespace != null  && ! alreadyAddedImports.ContainsKey(importNamespace))
                {
                    alreadyAddedImports.Add(importNamespace, importNamespace);
                    wrt.Write("Imports ");			
                    wrt.WriteLine(importNamespace);			
                }

                // These two Imports lines are written unconditionally, outside the duplicate
                // tracking.
                wrt.WriteLine("Imports IxlaZo.Sql");
                wrt.WriteLine("Imports IxlaZo.Web");
                // Writes the "Custom Imports" section, carrying back any text read from the old
                // file at the start.
                wrt.WriteLine(FileHelper.WriteUserCodeSection("Custom Imports", model.ProgrammingLanguage, app));
                wrt.WriteLine("");
                
                // The Namespace block is opened only when AddEditNamespace is set. The matching
                // End Namespace at the bottom tests the same property.
                if (asp.AddEditNamespace != null)
                {
				    wrt.Write("Namespace ");			
				    wrt.WriteLine(asp.AddEditNamespace);
                }
                // With a master page the class is a Partial Class deriving from
                // System.Web.UI.Page, and the control fields and designer region below are not
                // written. Otherwise it is a Public Class deriving from the template base, and
                // those fields are declared in this file.
                if (project.IsMasterPageUsed)
                {
                    wrt.Write("	Partial Class ");			
                    wrt.WriteLine(asp.AddEditWebPageName);
                    wrt.WriteLine("    	Inherits System.Web.UI.Page	");
                }
                else
                {
                    wrt.Write("	Public Class ");			
				    wrt.WriteLine(asp.AddEditWebPageName);
				    wrt.WriteLine("		Inherits IxlaZo.Web.AspTemplate");				
                }
				wrt.WriteLine("");
				
                wrt.WriteLine(FileHelper.WriteUserCodeSection("Custom Member Variables", model.ProgrammingLanguage, app));

				//Define Page constants
				wrt.Write("		Public Const ");			
			    // LIST_PAGE is the page name plus ".aspx". For example, a ListWebPageName of
			    // "CustomerList" yields "CustomerList.aspx". It is the fallback target for every
			    // redirect.
			    wrt.Write("LIST_PAGE As String");
				wrt.Write(" = \"");			
			    wrt.Write(asp.ListWebPageName);
				wrt.WriteLine(".aspx\"");
				
				// AddMode="Y" in the query string selects add mode. finishUrl names the page to
				// return to after Save or Cancel.
				wrt.WriteLine("		Public Const ADD_MODE_PARAM As String = \"AddMode\"");
				wrt.WriteLine("		Public Const ADD_MODE_TRUE As String = \"Y\"");
				wrt.WriteLine("		Public Const FINISH_URL_PARAM As String = \"finishUrl\"");
				
				// Go through the table to define the constants
				foreach (TableColumn col in model.Table.Columns) 
				{
					if (col.IsPrimaryKeyField)
					{
						wrt.Write("		Public Const ");
            		    wrt.Write(NameHelper.convertCodeNameToConstantName(col.CodeVariableName));
						wrt.Write("_PARAM As String = \"");			
					    wrt.Write(col.CodeVariableName);
						wrt.WriteLine("\"");
					}
					
					// Only flags that lookups exist. The lookup controls are declared in the loop
					// further down.
					if (col.Lookup != null)
					{
                        hasLookups  = true; 
					}					
					
                }
				
                // In the master-page layout the InitForm call needs its own Page_Init. It is
                // written under the same hasLookups test as the InitForm Sub, so the call never
                // refers to a missing method.
                if (project.IsMasterPageUsed)
                {
                    if (hasLookups)
                    {
                        wrt.WriteLine("	Protected Sub Page_Init(ByVal sender As Object, ByVal e As System.EventArgs) Handles Me.Init");
                        wrt.WriteLine("		InitForm()");
                        wrt.WriteLine("    End Sub");
                    
                    }
                }
                else
                {
                    // Without a master page the class declares its own controls inside a designer
                    // region. These fields must use the same prefixed names that the generated
                    // methods refer to.
                    wrt.WriteLine("");
                    wrt.WriteLine("#Region \" Web Form Designer Generated Code \"");
                    wrt.WriteLine("");
                    wrt.WriteLine("		'This call is required by the Web Form Designer.");
                    wrt.WriteLine("    		<System.Diagnostics.DebuggerStepThrough()> Private Sub InitializeComponent()");
                    wrt.WriteLine("");
                    wrt.WriteLine("    		End Sub");
                    wrt.WriteLine("		");
                    
                    // Define member variables for the Web input controls.

                    wrt.WriteLine("		Protected WithEvents hdnAddMode As System.Web.UI.HtmlControls.HtmlInputHidden");
                    wrt.WriteLine("		Protected WithEvents hdnFinishUrl As System.Web.UI.HtmlControls.HtmlInputHidden");

                    wrt.WriteLine("		Protected WithEvents btnSave As System.Web.UI.WebControls.Button");
                    wrt.WriteLine("		Protected WithEvents btnCancel As System.Web.UI.WebControls.Button");
                
                    foreach (TableColumn col in model.Table.Columns) 
                    {

                        // The type chooses between a CheckBox and a TextBox. It also decides
                        // whether a CompareValidator is added.
                        widgetType = col.LanguageDataType; 
                
                        // When the DAO supports changing keys, each key column gets an extra
                        // hidden field. It keeps the key value as loaded, and Save later passes it
                        // to the update call alongside the edited values.
                        if (col.IsPrimaryKeyField  && dao.IsPrimaryKeyUpdated)
                        {
				            wrt.Write("		Protected WithEvents hdn");
				            wrt.Write(col.CodePropertyName);
				            wrt.WriteLine("Original As System.Web.UI.HtmlControls.HtmlInputHidden");
                        }
                
                    
                        wrt.WriteLine("");
                        // Hidden columns get only an HtmlInputHidden, with no label or validator.
                        // This branch is checked first, so a hidden lookup or boolean column is
                        // still treated as hidden.
                        if (col.IsHidden)
                        {
				            wrt.Write("		Protected WithEvents hdn");
				            wrt.Write(col.CodePropertyName);
				            wrt.WriteLine(" As System.Web.UI.HtmlControls.HtmlInputHidden");
                        }
                        else if (col.Lookup != null)
                        {
				            // Lookup columns get a label and a DropDownList, and a
				            // RequiredFieldValidator only when the column is required.
				            wrt.Write("		Protected WithEvents lbl");
				            wrt.Write(col.CodePropertyName);
				            wrt.WriteLine(" As System.Web.UI.WebControls.Label");

				            wrt.Write("		Protected WithEvents ddl");
				            wrt.Write(col.CodePropertyName);
				            wrt.WriteLine(" As System.Web.UI.WebControls.DropDownList");
                    
                            // Add validation when column is required.
                            if (col.IsRequired)
                            {
					            wrt.Write("		Protected WithEvents rfv");
					            wrt.Write(col.CodePropertyName);
					            wrt.WriteLine(" As System.Web.UI.WebControls.RequiredFieldValidator");
                            }
                        }
                        else if (DotNetHelper.IsBooleanType(widgetType))
                        {
				            // Boolean columns get a label and a CheckBox and no validators.
				            wrt.Write("		Protected WithEvents lbl");
				            wrt.Write(col.CodePropertyName);
				            wrt.WriteLine(" As System.Web.UI.WebControls.Label");

				            wrt.Write("		Protected WithEvents cb");
				            wrt.Write(col.CodePropertyName);
				            wrt.WriteLine(" As System.Web.UI.WebControls.CheckBox");
                        }
                        else
                        {
				            // Every other column gets a label and a TextBox, plus a required
				            // validator when the column is required.
				            wrt.Write("		Protected WithEvents lbl");
				            wrt.Write(col.CodePropertyName);
				            wrt.WriteLine(" As System.Web.UI.WebControls.Label");

				            wrt.Write("		Protected WithEvents tb");
				            wrt.Write(col.CodePropertyName);
				            wrt.WriteLine(" As System.Web.UI.WebControls.TextBox");
                        
                            // Add validation when column is required.
                            if (col.IsRequired)
                            {
					            wrt.Write("		Protected WithEvents rfv");
					            wrt.Write(col.CodePropertyName);
					            wrt.WriteLine(" As System.Web.UI.WebControls.RequiredFieldValidator");
                            }
                        
                            // Add compare validation when the widget type has a compare validator type
                            comparValidType = DotNetHelper.getCompareValidatorTypeForType(widgetType, model.ProgrammingLanguage);
                            // A null result from getCompareValidatorTypeForType means the type has
                            // no compare validation, so no CompareValidator field is declared for
                            // it.
                            if(comparValidType != null) 
                            {
					            wrt.Write("		Protected WithEvents cv");
					            wrt.Write(col.CodePropertyName);
					            wrt.WriteLine(" As System.Web.UI.WebControls.CompareValidator");    
                            }  
                        }
                }

                wrt.WriteLine("");
				// Closes the designer region with the placeholder field and a Page_Init that calls
				// InitializeComponent.
				wrt.WriteLine("		'NOTE: The following placeholder declaration is required by the Web Form Designer.");
				wrt.WriteLine("		'Do not delete or move it.");
				wrt.WriteLine("		Private designerPlaceholderDeclaration As System.Object");
				wrt.WriteLine("");	
				wrt.WriteLine("		Private Sub Page_Init(ByVal sender As System.Object, ByVal e As System.EventArgs) Handles MyBase.Init");
				wrt.WriteLine("			'CODEGEN: This method call is required by the Web Form Designer");
				wrt.WriteLine("			'Do not modify it using the code editor.");
				wrt.WriteLine("			InitializeComponent()");
                wrt.WriteLine("");	
                
                // InitForm is called from Page_Init, so the dropdowns are filled on every request,
                // postbacks included.
                if (hasLookups)
                {
                    wrt.WriteLine("			InitForm()");
                }
              				
				wrt.WriteLine("		End Sub");
				
				wrt.WriteLine("");
				wrt.WriteLine("#End Region");


                }




                if (project.IsMasterPageUsed)
                {
				    // The master-page version handles Me.Load and the template version handles
				    // MyBase.Load. The body that follows is the same for both.
				    wrt.WriteLine("		Protected Sub Page_Load(ByVal sender As Object, ByVal e As System.EventArgs) Handles Me.Load");				
                }
                else
                {
				    wrt.WriteLine("		Private Sub Page_Load(ByVal sender As System.Object, ByVal e As System.EventArgs) Handles MyBase.Load");				
                }
				 
				// The requested finish URL is kept only when it is present and passes isLocalUrl;
				// otherwise LIST_PAGE is used. It is stored in a hidden field so Save and Cancel
				// can still read it after a postback.
				wrt.WriteLine("			Dim finishUrl As String");
                wrt.WriteLine("            finishUrl = RequestHelper.getStringParameter(Request, FINISH_URL_PARAM)");
                wrt.WriteLine("            If Not finishUrl Is Nothing AndAlso isLocalUrl(finishUrl) Then");
                wrt.WriteLine("                hdnFinishUrl.Value = finishUrl");
                wrt.WriteLine("            Else");
                wrt.WriteLine("                hdnFinishUrl.Value = LIST_PAGE");
                wrt.WriteLine("            End If");

                wrt.WriteLine("");
                wrt.Write("			'Retrieve the existing ");
                wrt.Write(model.ClassName);
                wrt.WriteLine(" in edit mode.");
                // Everything from here to the matching End If runs only on the first request. On
                // postbacks the controls keep the values the user posted.
                wrt.WriteLine("			If Not IsPostBack Then");
			  
                // The add/edit choice is fixed at generation time. With both modes the query
                // string decides, with add only it is always "Y", and otherwise it is "N". The
                // else branch is also taken when neither IncludeAdd nor IncludeEdit is set.
                if (asp.IncludeAdd && asp.IncludeEdit)
                {
                    wrt.WriteLine(" ");
                    wrt.WriteLine("				hdnAddMode.Value = Request.QueryString.Item(ADD_MODE_PARAM)");                
                }
                else if (asp.IncludeAdd)
                {
                    wrt.WriteLine("				'Only support Add mode");                
                    wrt.WriteLine("				hdnAddMode.Value = ADD_MODE_TRUE");                
                }
                else 
                {
                    wrt.WriteLine("				'Only support Edit Mode");                
                    wrt.WriteLine("				hdnAddMode.Value = \"N\"");                
                        
                }   
			  
                wrt.WriteLine("");			
                // Edit mode copies the key values from the query string into their controls, then
                // loads the full record with the same values.
                wrt.WriteLine("				If ADD_MODE_TRUE <> hdnAddMode.Value Then");
                wrt.WriteLine("");
				
                // The list is rebuilt from empty here. The first flag adds a comma before every
                // key except the first. For example, keys Id and Code give "<Id conversion>, <Code
                // conversion>", in column order.
                primaryKeyArguments = string.Empty; 
                bool first = true; 
                foreach (TableColumn col in model.Table.Columns) 
                {
                    widgetType = col.LanguageDataType; 
                
                    if (col.IsPrimaryKeyField)
                    {
                        if (first)
                        {
                            first = false; 
                        }
                        else
                        {
                            primaryKeyArguments += ", "; 
                        }
                        
                        // The key is copied into whichever control this column was given, using
                        // the same precedence as the declarations: hidden, lookup, boolean, text.
                        if (col.IsHidden)
                        {
                            wrt.Write("					hdn");
                            wrt.Write(col.CodePropertyName);
                            wrt.Write(".Value = Request.QueryString.Item(");
            				wrt.Write(NameHelper.convertCodeNameToConstantName(col.CodeVariableName));
                            wrt.WriteLine("_PARAM)");
                        }
                        else if (col.Lookup != null)
                        {
                            wrt.Write("					ddl");
                            wrt.Write(col.CodePropertyName);
                            wrt.Write(".SelectedValue = Request.QueryString.Item(");
            				wrt.Write(NameHelper.convertCodeNameToConstantName(col.CodeVariableName));
                            wrt.WriteLine("_PARAM)");
                        }
                        else if (DotNetHelper.IsBooleanType(widgetType))
                        {
                            wrt.Write("					cb");
                            wrt.Write(col.CodePropertyName);
                            // A checkbox key is converted with CBool, unlike the other controls,
                            // which receive the raw query-string text.
                            wrt.Write(".Checked = CBool(Request.QueryString.Item(");
            				wrt.Write(NameHelper.convertCodeNameToConstantName(col.CodeVariableName));
                            wrt.WriteLine("_PARAM))");
                        }
                        else
                        {
                            wrt.Write("					tb");
                            wrt.Write(col.CodePropertyName);
                            wrt.Write(".Text = Request.QueryString.Item(");
            				wrt.Write(NameHelper.convertCodeNameToConstantName(col.CodeVariableName));
                            wrt.WriteLine("_PARAM)");
                        }

                        // getTypeFromString wraps the query-string read in a conversion to the
                        // column's language type. The argument is added for every key column,
                        // whatever control it uses.
                        primaryKeyArguments += DotNetHelper.getTypeFromString(widgetType, "Request.QueryString.Item(" + NameHelper.convertCodeNameToConstantName(col.CodeVariableName) + "_PARAM)"); 

                    }
                }
			  
			  
                wrt.WriteLine("");			
                // Calls the generated loader with the converted keys. That Sub's parameter list
                // comes from model.Table.getPrimaryKeyFunctionParameter further down, and the
                // arguments here are in key column order.
                wrt.Write("					load");			
                wrt.Write(model.ClassName);			
                wrt.Write("Information(");			
                wrt.Write(primaryKeyArguments);
                wrt.WriteLine(")");			
                wrt.WriteLine("				End If");

                wrt.WriteLine("			End If");
                wrt.WriteLine("		End Sub");
                wrt.WriteLine("");			

		      
                if (hasLookups)            
                {
                    // InitForm opens one DatabaseManager for all lookups and closes it in a
                    // Finally block, so the connection is released even if a list call throws.
                    wrt.WriteLine("		Private Sub InitForm()");

				    wrt.WriteLine("			Dim dbManager as New DatabaseManager");
                    
                    // Go through the table to define the lookup collections; columns that
                    // share a lookup model share its collection and DAO variables.
                    Hashtable declaredVariables = new Hashtable();
				    foreach (TableColumn col in model.Table.Columns) 
				    {
                        // Hidden lookup columns have no dropdown, so they are skipped in all four
                        // InitForm loops.
                        if (col.Lookup != null  &&  ! col.IsHidden  &&  ! declaredVariables.ContainsKey(col.Lookup.Model.CollectionClass.InstanceVariableName))
                        {
                            declaredVariables.Add(col.Lookup.Model.CollectionClass.InstanceVariableName, null);
                            wrt.Write("			Dim ");			
                            wrt.Write(col.Lookup.Model.CollectionClass.InstanceVariableName);	
                            wrt.WriteLine(" As ICollection");			
                        }
                    }
                    wrt.WriteLine("");

                    wrt.WriteLine("			Try");
                    

                    // Go through the table to define the lookup DAOs
				    foreach (TableColumn col in model.Table.Columns) 
				    {
                        // One DAO instance is created per distinct DAO variable name, each bound
                        // to the shared dbManager.
                        if (col.Lookup != null  &&  ! col.IsHidden  &&  ! declaredVariables.ContainsKey(col.Lookup.Dao.InstanceVariableName))
                        {
                            declaredVariables.Add(col.Lookup.Dao.InstanceVariableName, null);
				            wrt.Write("				Dim ");			
				            wrt.Write(col.Lookup.Dao.InstanceVariableName);
				            wrt.Write(" As New ");			
				            wrt.Write(col.Lookup.Dao.ClassName);			
				            wrt.WriteLine("(dbManager)");
                        }
                    }
				    wrt.WriteLine("");			

                    // Go through the table to fill the lookup collections
				    foreach (TableColumn col in model.Table.Columns) 
				    {
                        // This loop is not de-duplicated. Two columns sharing a lookup produce two
                        // identical list calls assigning the same collection.
                        if (col.Lookup != null  &&  ! col.IsHidden)
                        {
				            wrt.Write("				");
				            wrt.Write(col.Lookup.Model.CollectionClass.InstanceVariableName);			
				            wrt.Write(" = ");			
				            wrt.Write(col.Lookup.Dao.InstanceVariableName);
				            wrt.Write(".list");
				            wrt.Write(col.Lookup.Model.ClassNamePlural);
				            wrt.WriteLine("()");
                        }
                    }

                    wrt.WriteLine("			Finally");			

				    wrt.WriteLine("				dbManager.CloseConnection()");
				    wrt.WriteLine("			End Try");
				    wrt.WriteLine("");

            
                    // Go through the table to populate the drop down lists
				    foreach (TableColumn col in model.Table.Columns) 
				    {
                        // Dropdown binding is written after the Finally block, so it runs on
                        // collections that were fully read before the connection closed.
                        if (col.Lookup != null  &&  ! col.IsHidden)
                        {
				            wrt.WriteLine("			'Populate Drop Down List");
				            wrt.Write("			ddl");			
				            wrt.Write(col.CodePropertyName);
				            // The text and value fields name the properties on the lookup model
				            // that the dropdown shows and submits.
				            wrt.Write(".DataTextField = \"");			
				            wrt.Write(col.LookupTextField);
				            wrt.WriteLine("\"");
				            wrt.Write("			ddl");			
				            wrt.Write(col.CodePropertyName);
				            wrt.Write(".DataValueField = \"");			
				            wrt.Write(col.LookupValueField);
				            wrt.WriteLine("\"");
                            wrt.Write("			ddl");			
				            wrt.Write(col.CodePropertyName);
				            wrt.Write(".DataSource = ");			
				            wrt.WriteLine(col.Lookup.Model.CollectionClass.InstanceVariableName);
				            wrt.Write("			ddl");			
				            wrt.Write(col.CodePropertyName);
				            wrt.WriteLine(".DataBind()");
                            
                            // The blank item is inserted at index 0 after DataBind, because
                            // binding replaces the item list. Its value is the empty string.
                            if (col.IsBlankLookupIncluded)
                            {
				                wrt.Write("			ddl");			
				                wrt.Write(col.CodePropertyName);
				                wrt.Write(".Items.Insert(0, New ListItem(\"");			
				                wrt.Write(col.BlankLookupText);
				                wrt.WriteLine("\", \"\"))");

                            }
				            wrt.WriteLine("");
                        }
                    }

				    wrt.WriteLine("			");			
                    wrt.WriteLine("		End Sub");
                    wrt.WriteLine("");			
                
                }

                // ============================================================
                // NOW GENERATE THE CODE TO LOAD FROM THE DATABASE ============
                // ============================================================
                
                
                
                    wrt.Write("		Private Sub load");			
                    wrt.Write(model.ClassName);			
                    wrt.Write("Information(");			
                    wrt.Write(model.Table.getPrimaryKeyFunctionParameter(model.DatabaseInfo));
                    wrt.WriteLine(")");			
                    wrt.WriteLine("			Dim dbManager As New DatabaseManager");
                    wrt.WriteLine("");			

                    wrt.WriteLine("			Try");
                    wrt.Write("				Dim ");			
				    wrt.Write(daoInstanceName);
				    wrt.Write(" As New ");			
				    wrt.Write(dao.ClassName);			
                    wrt.WriteLine("(dbManager)");			
                    
                    wrt.Write("				Dim ");			
				    wrt.Write(modelInstanceName);
				    wrt.Write(" As ");			
				    wrt.Write(model.ClassName);
				    wrt.WriteLine("			");

                    wrt.WriteLine("			");   			
                    wrt.Write("				");			
				    wrt.Write(modelInstanceName);
				    wrt.Write(" = ");			
				    wrt.Write(daoInstanceName);			
				    wrt.Write(".find");			
				    wrt.Write(model.ClassName);			
				    wrt.Write("(");			
				    wrt.Write(model.Table.getPrimaryKeyFunctionParameterNames());
                    wrt.WriteLine(")");			
                    wrt.WriteLine("");			
                
                    foreach (TableColumn col in model.Table.Columns) 
                    {
                        widgetType = col.LanguageDataType; 
                        // A nullable property is wrapped in an Is Nothing test, so an empty value
                        // leaves its control untouched instead of calling a member on Nothing.
                        bool nullableType = DotNetHelper.IsNullableType(widgetType);

                        // Records the loaded key in its Original hidden field, so a later update
                        // can locate the row even if the visible key was edited.
                        if (col.IsPrimaryKeyField  && dao.IsPrimaryKeyUpdated)
                        {
                            wrt.Write("				hdn");			
                            wrt.Write(col.CodePropertyName);
                            wrt.Write("Original.Value = CStr(");			
                            wrt.Write(modelInstanceName);			
                            wrt.Write(".");			
                            wrt.Write(col.CodePropertyName);			
                            wrt.WriteLine(")");			
                        }

                    
                        if (nullableType)
                        {
                            wrt.Write("				If Not ");			
                            wrt.Write(modelInstanceName);			
                            wrt.Write(".");			
                            wrt.Write(col.CodePropertyName);
                            wrt.WriteLine(" Is Nothing Then");			
                        }
                    
                        if (col.IsHidden)
                        {
                            wrt.Write("					hdn");			
                            wrt.Write(col.CodePropertyName);
                            wrt.Write(".Value = ");			
                            wrt.Write(modelInstanceName);			
                            wrt.Write(".");			
                            wrt.Write(col.CodePropertyName);			
                            wrt.Write(".");			
                            // Dates are written with ToShortDateString and all other values with
                            // ToString. The same rule applies to text boxes below.
                            wrt.WriteLine(DotNetHelper.IsDateType(widgetType) ? "ToShortDateString()" : "ToString()");
                        }
                        else if (col.Lookup != null)
                        {
                            wrt.Write("					ddl");			
                            wrt.Write(col.CodePropertyName);
                            // The dropdown is selected by the value's string form, which must
                            // match one of the bound DataValueField values.
                            wrt.Write(".SelectedValue = ");			
                            wrt.Write(modelInstanceName);			
                            wrt.Write(".");			
                            wrt.Write(col.CodePropertyName);			
                            wrt.WriteLine(".ToString()");
                        }       
                        else if (DotNetHelper.IsBooleanType(widgetType))
                        {
                            wrt.Write("					cb");			
                            wrt.Write(col.CodePropertyName);
                            wrt.Write(".Checked = ");			
                            wrt.Write(modelInstanceName);			
                            wrt.Write(".");			
                            wrt.Write(col.CodePropertyName);			
                            // A nullable boolean is unwrapped with .Value. This is only reached
                            // inside the Is Nothing guard written above.
                            wrt.Write(nullableType ? ".Value" : "");			
                            wrt.WriteLine("	");
                        }
                        else
                        {
                            wrt.Write("					tb");			
                            wrt.Write(col.CodePropertyName);
                            wrt.Write(".Text = ");			
                            wrt.Write(modelInstanceName);			
                            wrt.Write(".");			
                            wrt.Write(col.CodePropertyName);			
                            wrt.Write(".");			
                            wrt.WriteLine(DotNetHelper.IsDateType(widgetType) ? "ToShortDateString()" : "ToString()");
                        }
                    
                        // Closes the guard opened for nullable types, keeping the If/End If pairs
                        // balanced per column.
                        if (nullableType)
                        {
                            wrt.WriteLine("				End If");			
                        }

                        
                }


				// The loader's connection is closed whether find<ClassName> succeeds or throws.
				wrt.WriteLine("			Finally");			

				wrt.WriteLine("				dbManager.CloseConnection()");
				wrt.WriteLine("			End Try");		
				wrt.WriteLine("		End Sub");			
				wrt.WriteLine("");			

                // ============================================================
                // NOW GENERATE THE CODE TO BUILD THE MODEL FROM FORM CONTROLS
                // ============================================================
                
                
                wrt.Write("		Private Function get");			
                wrt.Write(model.ClassName);			
                wrt.Write("FromControls() As ");			
                wrt.WriteLine(model.ClassName);			
                
                wrt.Write("			Dim ");			
				wrt.Write(modelInstanceName);
				wrt.Write(" As New ");			
				wrt.WriteLine(model.ClassName);			
				
				wrt.WriteLine("");			
                            
                foreach (TableColumn col in model.Table.Columns) 
                {
                    widgetType = col.LanguageDataType;                 

                    if (col.IsAutoGenerated)
                    {
                        wrt.WriteLine("			If ADD_MODE_TRUE <> hdnAddMode.Value Then");
                    }
                    
                    if (col.IsHidden)
                    {
                        wrt.Write("			");			
                        wrt.Write(modelInstanceName);			
                        wrt.Write(".");			
                        wrt.Write(col.CodePropertyName);			
                        // The converter name is built from the column type. For example, a type of
                        // "Integer" yields WebUIHelper.getInteger(hdn<Name>.Value).
                        wrt.Write(" = WebUIHelper.get");			
                        wrt.Write(widgetType);			
                        wrt.Write("(hdn");			
                        wrt.Write(col.CodePropertyName);			
                        wrt.WriteLine(".Value)");            
                    }
                    else if (col.Lookup != null)
                    {
                        wrt.Write("			");			
                        wrt.Write(modelInstanceName);			
                        wrt.Write(".");			
                        wrt.Write(col.CodePropertyName);			
                        wrt.Write(" = WebUIHelper.get");			
                        wrt.Write(widgetType);			
                        wrt.Write("(ddl");			
                        wrt.Write(col.CodePropertyName);			
                        wrt.WriteLine(".SelectedValue)");            
                    }
                    else if (DotNetHelper.IsBooleanType(widgetType))
                    {
                        wrt.Write("			");			
                        wrt.Write(modelInstanceName);			
                        wrt.Write(".");			
                        wrt.Write(col.CodePropertyName);			
                        // The boolean converter is passed the CheckBox itself rather than a
                        // string. VB names are case-insensitive, so "Get" and "get" name the same
                        // kind of member.
                        wrt.Write(" = WebUIHelper.Get");			
                        wrt.Write(widgetType);			
                        wrt.Write("(cb");			
                        wrt.Write(col.CodePropertyName);			
                        wrt.WriteLine(")");            
                    }
                    else
                    {
                        wrt.Write("			");			
                        wrt.Write(modelInstanceName);			
                        wrt.Write(".");			
                        wrt.Write(col.CodePropertyName);			
                        wrt.Write(" = WebUIHelper.get");			
                        wrt.Write(widgetType);			
                        wrt.Write("(tb");			
                        wrt.Write(col.CodePropertyName);			
                        wrt.WriteLine(".Text)");            
                    }
                    
                    if (col.IsAutoGenerated)
                    {
                        wrt.WriteLine("			End If");
                    }                    
                }
                wrt.WriteLine("");			
                wrt.Write("			Return ");			
                wrt.WriteLine(modelInstanceName);  			
                wrt.WriteLine("		End Function");			
                wrt.WriteLine("");			

                // ============================================================
                // NOW GENERATE THE CODE EXECUTES AS CLICK EVENTS OCCUR =======
                // ============================================================

                // Save
				wrt.Write("		");			
				wrt.Write(defaultScope);			
				wrt.WriteLine(" Sub btnSave_Click(ByVal sender As System.Object, ByVal e As System.EventArgs) Handles btnSave.Click");
                wrt.WriteLine("			'Ensure the submitted content is valid.");
                wrt.WriteLine("			If Not IsValid() Then");
                wrt.WriteLine("				Return");
                wrt.WriteLine("			End If			");
                wrt.WriteLine("");			

                
                wrt.WriteLine("			Dim dbManager As New DatabaseManager");
                wrt.Write("			Dim ");			
                wrt.Write(modelInstanceName);			
                wrt.Write(" As ");			
                wrt.WriteLine(model.ClassName);			
				wrt.WriteLine("");			

                // The model is built before the Try block, so a failed conversion throws before
                // any DAO is created.
                wrt.Write("			");			
				wrt.Write(modelInstanceName);
				wrt.Write(" = get");			
				wrt.Write(model.ClassName);			
				wrt.WriteLine("FromControls()");			


                wrt.WriteLine("");			
				wrt.WriteLine("			Try");			
				wrt.Write("				Dim ");			
				wrt.Write(daoInstanceName);
				wrt.Write(" As New ");			
				wrt.Write(dao.ClassName);			
				wrt.WriteLine("(dbManager)");			
				wrt.WriteLine("");			
				// Add mode calls add<ClassName>. Any other mode value, including "N", goes to
				// update.
				wrt.WriteLine("				If hdnAddMode.Value = ADD_MODE_TRUE Then"); 			
				wrt.Write("					");			
				wrt.Write(daoInstanceName);			
				wrt.Write(".add");			
				wrt.Write(model.ClassName);			
				wrt.Write("(");			
				wrt.Write(modelInstanceName);			
				wrt.WriteLine(")");			
				wrt.WriteLine("				Else");
				
                // When keys can change, each key column adds one extra argument read from its
                // Original hidden field. For example, an Integer key Id gives
                // update<ClassName>(model, WebUIHelper.getInteger(hdnIdOriginal.Value)).
                if (dao.IsPrimaryKeyUpdated)
                {
                    StringBuilder extraParams = new StringBuilder();
                    foreach (TableColumn col in model.Table.Columns) 
                    {
                        if (col.IsPrimaryKeyField )
                        {
                            widgetType = col.LanguageDataType;                 
                            extraParams.Append(", ");
                            extraParams.Append("WebUIHelper.get");
                            extraParams.Append(widgetType);
                            extraParams.Append("(hdn");
                            extraParams.Append(col.CodePropertyName);
                            extraParams.Append("Original.Value)");
                        }
                    }
                    
                    wrt.Write("					");			
                    wrt.Write(daoInstanceName);			
                    wrt.Write(".update");			
				    wrt.Write(model.ClassName);			
				    wrt.Write("(");			
				    // extraParams already starts with ", ", so concatenating it directly after the
				    // model name gives a well-formed argument list.
				    wrt.Write(modelInstanceName + extraParams.ToString());			
                    wrt.WriteLine(")");			
                }
                else
                {
                    wrt.Write("					");			
                    wrt.Write(daoInstanceName);			
                    wrt.Write(".update");			
				    wrt.Write(model.ClassName);			
				    wrt.Write("(");			
				    wrt.Write(modelInstanceName);			
                    wrt.WriteLine(")");			
                
                }
                
                wrt.WriteLine("				End If");			
				wrt.WriteLine("			Finally");			
				wrt.WriteLine("				dbManager.CloseConnection()");
				wrt.WriteLine("			End Try");			
				wrt.WriteLine("");			
                // The redirect is written after End Try, so it runs only when the add or update
                // returns normally. An exception skips it.
                wrt.WriteLine("			Response.Redirect(getFinishUrl())");
                wrt.WriteLine("		End Sub");			
                wrt.WriteLine("");			

                // Cancel
				wrt.Write("		");			
				wrt.Write(defaultScope);			
				// Cancel leaves without saving and redirects to the same target as Save.
				wrt.WriteLine(" Sub btnCancel_Click(ByVal sender As System.Object, ByVal e As System.EventArgs) Handles btnCancel.Click");
                wrt.WriteLine("			Response.Redirect(getFinishUrl())");
				wrt.WriteLine("		End Sub");			
                wrt.WriteLine("");

                // Finish URL helpers: only local URLs are followed, otherwise the list page
                wrt.WriteLine("		Private Function getFinishUrl() As String");
                wrt.WriteLine("			If isLocalUrl(hdnFinishUrl.Value) Then");
                wrt.WriteLine("				Return hdnFinishUrl.Value");
                wrt.WriteLine("			End If");
                wrt.WriteLine("			Return LIST_PAGE");
                wrt.WriteLine("		End Function");
                wrt.WriteLine("");
                wrt.WriteLine("		Private Function isLocalUrl(ByVal url As String) As Boolean");
                wrt.WriteLine("			If url Is Nothing OrElse url.Length = 0 OrElse url.Trim() <> url Then");
                wrt.WriteLine("				Return False");
                wrt.WriteLine("			End If");
                // The C# escapes write the VB literals "//", "/\" and "\". VB strings need no
                // backslash escaping.
                wrt.WriteLine("			If url.StartsWith(\"//\") OrElse url.StartsWith(\"/\\\") OrElse url.StartsWith(\"\\\") Then");
                wrt.WriteLine("				Return False");
                wrt.WriteLine("			End If");
                wrt.WriteLine("			Dim relativeUri As Uri");
                wrt.WriteLine("			Return Uri.TryCreate(url, UriKind.Relative, relativeUri)");
                wrt.WriteLine("		End Function");
                wrt.WriteLine("");

                // The "Custom Code" section keeps hand-written members from the previous file
                // inside the class.
                wrt.WriteLine(FileHelper.WriteUserCodeSection("Custom Code", model.ProgrammingLanguage, app));

                wrt.WriteLine("	End Class");

                // Closes the namespace only when it was opened above, under the same
                // AddEditNamespace test.
                if (asp.AddEditNamespace != null)
                {
                    wrt.WriteLine("End Namespace");			
                }

                
			}
			finally 
			{		
				// Closing flushes any buffered text to outputFilePath and releases the file.
				wrt.Close();
			}
		}
}
