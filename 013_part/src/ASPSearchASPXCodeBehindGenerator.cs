/*
 * Writes the C# code-behind source for an ASP.NET search page. The input is a table model, DAO
 * settings and page settings. generateCode first reads any user code sections already in the
 * output file and stores them on app, then overwrites the file in order: using directives without
 * duplicates, an optional namespace, the page class, control fields, the designer-style Load/Init
 * wiring, an optional InitForm that fills lookup drop-down lists, a method that builds the search
 * object from the controls, and a search button handler that redirects to the list page. The same
 * per-column tests decide which controls are declared and which are read back, so the generated
 * fields and the generated code that uses them line up by name prefix.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SourceCutter.Models;
using SourceCutter;
using SourceCutter.Generators;

public class ASPSearchASPXCodeBehindGenerator : IAspUserInterfaceCodeGenerator
{
    public void generateCode(ModelParams model, DaoParams dao, AspParams asp, String outputFilePath, SourceCutterProject project, SourceCutterApplication app)
    {
		// Both variables are reused by each column loop and overwritten per column, so they hold
		// only the current column's values.
		String columnDataType = String.Empty;
		String compareValidatorType = null;
		
		// This must run before the StreamWriter below is created, because opening the writer on
		// the same path overwrites the file and its user code would otherwise be lost.
		app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);
		
		Boolean foundUserCode = false;

        StreamWriter writer = new StreamWriter(outputFilePath);
        try
        {
			writer.WriteLine("using System;");
			writer.WriteLine("using System.Collections;");
		
			String modelVariableName = model.InstanceVariableName;
			
			//Loop over the Using statements from the data dictionary for the imports and build a hash table so each is only imported once
			Hashtable usingStatementsLookup = new Hashtable();
			String usingStatement = null;
			if(asp.SearchNamespace != null)
			{
				// The page's own namespace is only registered as already seen, never written, so a
				// model or DAO namespace equal to it gets no using line here.
				usingStatementsLookup.Add(asp.SearchNamespace, asp.SearchNamespace);
			}
			// When the combined name is null, or is already in the table (for instance equal to
			// the page's own namespace), no using line is written.
			usingStatement = NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace, null);

			if(usingStatement != null && !usingStatementsLookup.ContainsKey(usingStatement))
			{
				usingStatementsLookup.Add(usingStatement, usingStatement);
				writer.Write("using ");
				writer.Write(usingStatement);
				writer.WriteLine(";");
			}
			
			// A DAO namespace identical to the model namespace was recorded above, so it is
			// written only once.
			usingStatement = NameHelper.getFullClassName(project.DefaultNamespace, dao.Namespace, null);

			if(usingStatement != null && !usingStatementsLookup.ContainsKey(usingStatement))
			{
				usingStatementsLookup.Add(usingStatement, usingStatement);
				writer.Write("using ");
				writer.Write(usingStatement);
				writer.WriteLine(";");
			}
			
			// These imports are written unconditionally, whether or not the generated page uses
			// any lookup.
			writer.WriteLine("using IxlaZo.Sql;");
			writer.WriteLine("using IxlaZo.Web;");
			writer.WriteLine("using System.Web.UI.WebControls;");
			writer.WriteLine(FileHelper.WriteUserCodeSection("Custom Imports", model.ProgrammingLanguage, app));
			
			writer.WriteLine("");
			
			// The closing brace at the end is guarded by the same test, so the namespace block is
			// opened and closed together.
			if(project.DefaultNamespace != null || asp.SearchNamespace != null)
			{
				writer.Write("namespace ");
				writer.WriteLine(NameHelper.getFullClassName(project.DefaultNamespace, asp.SearchNamespace, null));
				writer.WriteLine("{");
			}

			
			// With a master page the class is a partial Page and no control fields are declared
			// below. Otherwise it derives from AspTemplate and gets explicit control fields.
			if(project.IsMasterPageUsed)
			{
				writer.Write("	public partial class ");
				writer.Write(asp.SearchWebPageName);
				writer.WriteLine(" : System.Web.UI.Page");
			}		
			else
			{
				writer.Write("	public class ");
				writer.Write(asp.SearchWebPageName);
				writer.WriteLine(" : IxlaZo.Web.AspTemplate");
			}
			writer.WriteLine("	{");

			//The variables
			writer.WriteLine("");
			writer.WriteLine(FileHelper.WriteUserCodeSection("Custom Member Variables", model.ProgrammingLanguage, app));
			
			// The generated search handler redirects to this constant. For example, a list page
			// name of CustomerList yields "CustomerList.aspx".
			writer.Write("		public const String LIST_PAGE = \"");
			writer.Write(asp.ListWebPageName);
			writer.WriteLine(".aspx\";");
			
			writer.WriteLine("");
			
			// foundUserCode becomes true when any column not hidden in search has a lookup. It
			// controls both emitting InitForm and emitting its call in OnInit.
			foreach(TableColumn tc in model.Table.Columns)
			{
    			if(!tc.IsHiddenInSearch && tc.Lookup != null)
    			{
					foundUserCode = true;
    	        }
        	}
			      
			//Variables that are specific to the asp project type Web form or Web user control
			//Master pages should not have any controls defined
			if(!project.IsMasterPageUsed)
			{
				// The link field name is lnkAdd plus the model class name, e.g. lnkAddCustomer for
				// a class named Customer.
				if(asp.IncludeAdd)
				{
					writer.Write("		protected System.Web.UI.WebControls.HyperLink lnkAdd");
					writer.Write(model.ClassName);
					writer.WriteLine(";");
				}				
				// These three fields are declared regardless of columns. The generated code reads
				// rbMatchAll when building the search object and wires btnSearch in
				// InitializeComponent.
				writer.WriteLine("		protected System.Web.UI.WebControls.RadioButton rbMatchAll;");
				writer.WriteLine("		protected System.Web.UI.WebControls.RadioButton rbMatchAny;");
				writer.WriteLine("		protected System.Web.UI.WebControls.Button btnSearch;");
        		foreach(TableColumn tc in model.Table.Columns)
        		{
         			// Columns marked NoSearch get no controls. Hidden columns still produce the
         			// blank line below but no fields.
         			if(tc.SearchTypeId != (int)SearchType.NoSearch)
         			{
             			columnDataType = tc.SearchLanguageDataType;
						writer.WriteLine("");
						if(!tc.IsHiddenInSearch)
						{
	             			// The control kind is chosen in this order: a lookup gives a
	             			// DropDownList (ddl), a boolean search type gives a CheckBox (cb), and
	             			// anything else gives a TextBox (tb). These prefixes must match the
	             			// ones used in InitForm and the FromControls method.
	             			if(tc.Lookup != null)
							{
								writer.Write("		protected System.Web.UI.WebControls.Label lbl");
		    					writer.Write(tc.CodePropertyName);
								writer.WriteLine(";");
								writer.Write("		protected System.Web.UI.WebControls.DropDownList ddl");
		    					writer.Write(tc.CodePropertyName);
								writer.WriteLine(";");
								if(tc.IsRequired)
								{
									writer.Write("		protected System.Web.UI.WebControls.RequiredFieldValidator rfv");
			    					writer.Write(tc.CodePropertyName);
									writer.WriteLine(";");
								}
							}
							else if(DotNetHelper.IsBooleanType(columnDataType))
							{
								writer.Write("		protected System.Web.UI.WebControls.Label lbl");
		    					writer.Write(tc.CodePropertyName);
								writer.WriteLine(";");
								writer.Write("		protected System.Web.UI.WebControls.CheckBox cb");
		    					writer.Write(tc.CodePropertyName);
								writer.WriteLine(";");
							}
	             			else
	             			{
								writer.Write("		protected System.Web.UI.WebControls.Label lbl");
		    					writer.Write(tc.CodePropertyName);
								writer.WriteLine(";");
								writer.Write("		protected System.Web.UI.WebControls.TextBox tb");
		    					writer.Write(tc.CodePropertyName);
								writer.WriteLine(";");
								if(tc.IsRequired)
								{
									writer.Write("		protected System.Web.UI.WebControls.RequiredFieldValidator rfv");
			    					writer.Write(tc.CodePropertyName);
									writer.WriteLine(";");
								}
		
								// A CompareValidator field is declared only when the helper
								// returns a non-null validator type for the column's search data
								// type.
								compareValidatorType = DotNetHelper.getCompareValidatorTypeForType(columnDataType, model.ProgrammingLanguage);
							
								if(compareValidatorType != null)
								{
									writer.Write("		protected System.Web.UI.WebControls.CompareValidator cv");
			    					writer.Write(tc.CodePropertyName);
									writer.WriteLine(";");
								}
							}
						}
					}
				}
			}
			
			// The generated Page_Load has an empty body; it exists only so InitializeComponent can
			// attach it to Load.
			writer.WriteLine("		private void Page_Load(object sender, System.EventArgs e)");
			writer.WriteLine("		{");
			writer.WriteLine("		}");
			writer.WriteLine("");
			writer.WriteLine("		#region Web Form Designer Generated Code");
			writer.WriteLine("		override protected void OnInit(EventArgs e)");
			writer.WriteLine("		{");
			writer.WriteLine("			//");
			writer.WriteLine("			// CODEGEN: This call is required by the ASP.NET Web Form Designer.");
			writer.WriteLine("			//");
			writer.WriteLine("			InitializeComponent();");
			writer.WriteLine("			base.OnInit(e);");
			writer.WriteLine("");
			// The InitForm call is emitted under the same flag as the InitForm method below, so
			// the generated class never calls a method it lacks.
			if (foundUserCode)
			{
				writer.WriteLine("			InitForm();");
			}
			writer.WriteLine("		}");
			writer.WriteLine("");
			writer.WriteLine("");
			writer.WriteLine("		/// <summary>");
			writer.WriteLine("		/// Required method for Designer support - do not modify");
			writer.WriteLine("		/// the contents of this method with the code editor.");
			writer.WriteLine("		/// </summary>");
			writer.WriteLine("		private void InitializeComponent()");
			writer.WriteLine("		{    ");
			writer.WriteLine("			this.Load += new System.EventHandler(this.Page_Load);");
			writer.WriteLine("			btnSearch.Click += new System.EventHandler(this.btnSearch_Click);");
			writer.WriteLine("");
			writer.WriteLine("		}");
			writer.WriteLine("		#endregion");
			writer.WriteLine("");
			
			if(foundUserCode)
			{
				writer.WriteLine("		private void InitForm()");
				writer.WriteLine("		{");
				writer.WriteLine("			DatabaseManager dbManager = new DatabaseManager();");
				// Columns that share a lookup model share its collection and DAO variables.
				Hashtable declaredVariables = new Hashtable();
				foreach(TableColumn tc in model.Table.Columns)
				{
					// The filter matches the other InitForm loops, with an extra check on variable
					// names. For example, two columns that look up the same model produce a single
					// ICollection declaration.
					if(tc.Lookup != null && tc.SearchTypeId != (int)SearchType.NoSearch && !tc.IsHiddenInSearch && !declaredVariables.ContainsKey(tc.Lookup.Model.CollectionClass.InstanceVariableName))
					{
						declaredVariables.Add(tc.Lookup.Model.CollectionClass.InstanceVariableName, null);
						writer.Write("			ICollection ");
						writer.Write(tc.Lookup.Model.CollectionClass.InstanceVariableName);
						writer.WriteLine(";");
					}
				}
				writer.WriteLine("");
                
				// The generated try/finally closes the database connection even if a List call
				// throws.
				writer.WriteLine("			try");
				writer.WriteLine("			{");
				foreach(TableColumn tc in model.Table.Columns)
				{
					// The DAO instances are deduplicated by variable name in the same table used
					// for the collection names above.
					if(tc.Lookup != null && tc.SearchTypeId != (int)SearchType.NoSearch && !tc.IsHiddenInSearch && !declaredVariables.ContainsKey(tc.Lookup.Dao.InstanceVariableName))
					{
						declaredVariables.Add(tc.Lookup.Dao.InstanceVariableName, null);
						writer.Write("				");
						writer.Write(tc.Lookup.Dao.ClassName);
						writer.Write(" ");
						writer.Write(tc.Lookup.Dao.InstanceVariableName);
						writer.Write(" = new ");
						writer.Write(tc.Lookup.Dao.ClassName);
						writer.WriteLine("(dbManager);");
					}
				}
				writer.WriteLine("");
				// This loop is not deduplicated, so columns sharing a lookup each emit a List call
				// assigning the same collection variable.
				foreach(TableColumn tc in model.Table.Columns)
				{
					if(tc.Lookup != null && tc.SearchTypeId != (int)SearchType.NoSearch && !tc.IsHiddenInSearch)
					{
						writer.Write("				");
						writer.Write(tc.Lookup.Model.CollectionClass.InstanceVariableName);
						writer.Write(" = ");
						writer.Write(tc.Lookup.Dao.InstanceVariableName);
						writer.Write(".List");
						writer.Write(tc.Lookup.Model.ClassNamePlural);
						writer.WriteLine("();");
					}
				}
				writer.WriteLine("			}");
				writer.WriteLine("			finally");
				writer.WriteLine("			{");
				writer.WriteLine("				dbManager.CloseConnection();");
				writer.WriteLine("			}");
				writer.WriteLine("");
				// Binding happens after the connection is closed, using the collections already
				// filled inside the try block.
				foreach(TableColumn tc in model.Table.Columns)
				{
					if(tc.Lookup != null && tc.SearchTypeId != (int)SearchType.NoSearch && !tc.IsHiddenInSearch)
					{
						writer.WriteLine("			//Populate Drop Down List");
						writer.Write("			ddl");
						writer.Write(tc.CodePropertyName);
						writer.Write(".DataTextField = \"");
						writer.Write(tc.LookupTextField);
						writer.WriteLine("\";");
						writer.Write("			ddl");
						writer.Write(tc.CodePropertyName);
						writer.Write(".DataValueField = \"");
						writer.Write(tc.LookupValueField);
						writer.WriteLine("\";");
						writer.Write("			ddl");
						writer.Write(tc.CodePropertyName);
						writer.Write(".DataSource = ");
						writer.Write(tc.Lookup.Model.CollectionClass.InstanceVariableName);	
						writer.WriteLine(";");
						writer.Write("			ddl");
						writer.Write(tc.CodePropertyName);
						writer.WriteLine(".DataBind();");
						// The blank item is inserted at index 0 after DataBind, with an empty
						// value, so it appears first in the list and is not replaced by the bound
						// data.
						if(tc.IsBlankLookupIncludedSearch)
						{
							writer.Write("			ddl");
							writer.Write(tc.CodePropertyName);
							writer.Write(".Items.Insert(0, new ListItem(\"");
							writer.Write(tc.BlankLookupTextSearch);
							writer.WriteLine("\", \"\"));");
						}
					}
				}
				writer.WriteLine("			");
				writer.WriteLine("		}");
				writer.WriteLine("");
			}
			
			writer.WriteLine("		");
			
			// The method name is Get plus the search class name plus FromControls; a search class
			// named CustomerSearch gives GetCustomerSearchFromControls. The local variable takes
			// the model's instance variable name even though its type is the search class.
			writer.Write("		private ");
			writer.Write(model.SearchClass.ClassName);
			writer.Write(" Get");
			writer.Write(model.SearchClass.ClassName);
			writer.WriteLine("FromControls()");
			writer.WriteLine("		{");
			writer.Write("			");
			writer.Write(model.SearchClass.ClassName);
			writer.Write(" ");
			writer.Write(modelVariableName);
			writer.Write(" = new ");
			writer.Write(model.SearchClass.ClassName);
			writer.WriteLine("();");
			writer.WriteLine("");
			writer.Write("			");
			writer.Write(modelVariableName);
			writer.WriteLine(".MatchAll = WebUIHelper.GetBoolean(rbMatchAll);");
			//Loop over each column
			foreach(TableColumn tc in model.Table.Columns)
			{
	         	// Only visible searchable columns are read back, matching the controls declared
	         	// above. The getter name is WebUIHelper.Get followed by the search data type text.
	         	// For example, a type of Int32 on a text column Age gives
	         	// WebUIHelper.GetInt32(tbAge.Text).
	         	if(tc.SearchTypeId != (int)SearchType.NoSearch && !tc.IsHiddenInSearch)
	         	{	
					columnDataType = tc.SearchLanguageDataType;
             		if(tc.Lookup != null)
					{
						writer.Write("			");
						writer.Write(modelVariableName);
                		writer.Write(".");
                		writer.Write(tc.CodePropertyName);
						writer.Write(" = WebUIHelper.Get");
						writer.Write(columnDataType);
						writer.Write("(ddl");
						writer.Write(tc.CodePropertyName);
						writer.WriteLine(".SelectedValue);");
					}
					else if(DotNetHelper.IsBooleanType(columnDataType))
					{
						writer.Write("			");
						writer.Write(modelVariableName);
                		writer.Write(".");
                		writer.Write(tc.CodePropertyName);
						writer.Write(" = WebUIHelper.Get");
						writer.Write(columnDataType);
						writer.Write("(cb");
						writer.Write(tc.CodePropertyName);
						writer.WriteLine(");");
					}
             		else
             		{
						writer.Write("			");
						writer.Write(modelVariableName);
                		writer.Write(".");
                		writer.Write(tc.CodePropertyName);
						writer.Write(" = WebUIHelper.Get");
						writer.Write(columnDataType);
						writer.Write("(tb");
						writer.Write(tc.CodePropertyName);
						writer.WriteLine(".Text);");
					}
				}
			}
			writer.WriteLine("");
			writer.Write("			return ");
			writer.Write(modelVariableName);
			writer.WriteLine(";");
			writer.WriteLine("		}");
			writer.WriteLine("");
			// The generated handler returns early when page validation fails. Otherwise it builds
			// the search object and redirects to LIST_PAGE with its ValuesString passed as the
			// searchParams query value.
			writer.WriteLine("		private void btnSearch_Click(System.Object sender, System.EventArgs e)");
			writer.WriteLine("		{");
			writer.WriteLine("			//Ensure the submitted content is valid.");
			writer.WriteLine("			if (!IsValid)");
			writer.WriteLine("			{");
			writer.WriteLine("				return;");
			writer.WriteLine("			}		");
			writer.WriteLine("");
			writer.Write("			");
			writer.Write(model.SearchClass.ClassName);
			writer.Write(" ");
			writer.Write(modelVariableName);
			writer.WriteLine(";");
			writer.WriteLine("");
			writer.Write("			");
			writer.Write(modelVariableName);
			writer.Write(" = Get");
			writer.Write(model.SearchClass.ClassName);
			writer.WriteLine("FromControls();");
			writer.WriteLine("");
			writer.Write("			Response.Redirect(LIST_PAGE + \"?searchParams=\" + ");
			writer.Write(modelVariableName);
			writer.WriteLine(".ValuesString);");
			writer.WriteLine("		}");
			writer.WriteLine("");
			
			// The Custom Code section is written before the class's closing brace, so preserved
			// user code lands inside the generated class.
			writer.WriteLine(FileHelper.WriteUserCodeSection("Custom Code", model.ProgrammingLanguage, app));

           	writer.WriteLine("	}");
	        if(project.DefaultNamespace != null || asp.SearchNamespace != null)
    	    {
    	    	writer.WriteLine("}");
    	    }
		}//End Try
        finally
        {
            // Closing in finally flushes and releases the output file even when a helper call
            // throws partway through generation.
            writer.Close();
        }
    }
}
