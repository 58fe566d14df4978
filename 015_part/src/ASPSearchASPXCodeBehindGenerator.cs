/*
 * Writes a VB.NET code-behind class for a search page by streaming text into outputFilePath one
 * fragment at a time. Before the file is reopened for writing, user code sections already in it
 * are read so that FileHelper.WriteUserCodeSection can write them back at the Custom Imports,
 * Custom Member Variables and Custom Code markers. project.IsMasterPageUsed chooses the class
 * shape: a partial class with no control declarations, or a class with a designer region that
 * declares every control. Several passes over model.Table.Columns use matching per-column
 * branches, so the declared control names are the ones that InitForm and GetXFromControls later
 * reference. The writer is closed in a finally block even when generation throws.
 */
using System;
using System.Collections;
using System.IO;
using SourceCutter.Models;
using SourceCutter.Generators;
using SourceCutter;

/// <summary>
/// Used to create a VB.NET Code Behind Page for an ASP.NET Search page
/// </summary>
public class ASPSearchASPXCodeBehindGenerator: IAspUserInterfaceCodeGenerator {
	public void generateCode(ModelParams model, DaoParams dao, AspParams asp, string outputFilePath, SourceCutterProject project, SourceCutterApplication app) {
		// This has to run before the StreamWriter is created, because that constructor overwrites
		// the existing file and the user sections would be lost.
		app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);
		StreamWriter output = new StreamWriter(outputFilePath);

		try {
			// The access modifier is applied only to the generated btnSearch_Click handler.
			string accessModifier = project.IsMasterPageUsed ? "Protected" : "Private";
			string modelVariableName = model.SearchClass.InstanceVariableName;
			string nDataType;
			string tempCompareValidatorDataType = null;
			bool isLookupUsed = false;

			//Write namespaces, setting up the Imports and Using statements within the document
			Hashtable usedNamespaces = new Hashtable();

			//Ensure that we don't have a namespace redundancy, so we keep track of the namespaces already used
			string nmspace = asp.SearchNamespace;

			if (nmspace != null) {
				usedNamespaces.Add(nmspace, nmspace);
			}

			// A null result writes no Imports line for the model.
			nmspace = NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace, null);

			if ((nmspace != null) && (!usedNamespaces.ContainsKey(nmspace))) {
				usedNamespaces.Add(nmspace, nmspace);
				output.Write("Imports ");
				output.WriteLine(nmspace);
			}

			nmspace = NameHelper.getFullClassName(project.DefaultNamespace, dao.Namespace, null);

			if ((nmspace != null) && (!usedNamespaces.ContainsKey(nmspace))) {
				usedNamespaces.Add(nmspace, nmspace);
				output.Write("Imports ");
				output.WriteLine(nmspace);
			}

			output.WriteLine("Imports IxlaZo.Sql");
			output.WriteLine("Imports IxlaZo.Web");
			output.WriteLine(FileHelper.WriteUserCodeSection("Custom Imports", model.ProgrammingLanguage, app));
			output.WriteLine("");

			// This block is closed by the matching End Namespace check at the end of the file, so
			// both must test the same condition.
			if (asp.SearchNamespace != null) {
				output.Write("Namespace ");
				output.WriteLine(asp.SearchNamespace);
			}

			// The master-page variant inherits the standard Page class. The other variant inherits
			// the library's page template class.
			if (project.IsMasterPageUsed) {
				output.Write("\tPartial Class ");
				output.WriteLine(asp.SearchWebPageName);
				output.WriteLine("    \tInherits System.Web.UI.Page\t");
			} else {
				output.Write("\tPublic Class ");
				output.WriteLine(asp.SearchWebPageName);
				output.WriteLine("\t\tInherits IxlaZo.Web.AspTemplate");
			}

			output.WriteLine(FileHelper.WriteUserCodeSection("Custom Member Variables", model.ProgrammingLanguage, app));

			// This is the target of the redirect in btnSearch_Click. For example, ListWebPageName
			// "CustomerList" produces "CustomerList.aspx".
			output.Write("\t\tPublic Const LIST_PAGE As String = \"");
			output.Write(asp.ListWebPageName);
			output.WriteLine(".aspx\"");

			//Determine if we have lookup columns in our search		
			foreach (TableColumn tc in model.Table.Columns) {
				if ((!tc.IsHiddenInSearch) && (tc.Lookup != null)) {
					isLookupUsed = true;
				}
			}

			if (project.IsMasterPageUsed) {
				// In master-page mode, Page_Init is emitted only when there is an InitForm for it
				// to call.
				if (isLookupUsed) {
					output.WriteLine("\tProtected Sub Page_Init(ByVal sender As Object, ByVal e As System.EventArgs) Handles Me.Init");
					output.WriteLine("\t\tInitForm()");
					output.WriteLine("    End Sub");
				}
			} else {
				output.WriteLine("");
				output.WriteLine("#Region \" Web Form Designer Generated Code \"");
				output.WriteLine("");

				output.WriteLine("\t\t'This call is required by the Web Form Designer.");
				output.WriteLine("    \t\t<System.Diagnostics.DebuggerStepThrough()> Private Sub InitializeComponent()");
				output.WriteLine("");
				output.WriteLine("    \t\tEnd Sub");
				output.WriteLine("\t\t\t");

				if (asp.IncludeAdd) {
					output.Write("\t\tProtected WithEvents lnkAdd");
					output.Write(model.ClassName);
					output.WriteLine(" As System.Web.UI.WebControls.HyperLink");
				}

				output.WriteLine("\t\tProtected WithEvents rbMatchAll As System.Web.UI.WebControls.RadioButton");
				output.WriteLine("\t\tProtected WithEvents rbMatchAny As System.Web.UI.WebControls.RadioButton");
				output.WriteLine("\t\tProtected WithEvents btnSearch As System.Web.UI.WebControls.Button");

				// Declares one group of controls for each searchable, visible column. The name of
				// each control is a type prefix plus CodePropertyName, so "Age" yields lblAge and
				// tbAge. A lookup column gets a DropDownList, a boolean gets a CheckBox, and any
				// other type gets a TextBox. A RequiredFieldValidator is added when the column is
				// required, though never for booleans.
				foreach (TableColumn tc in model.Table.Columns) {
					if (tc.SearchTypeId != 0) {
						nDataType = tc.SearchLanguageDataType;

						output.WriteLine("");

						if (!tc.IsHiddenInSearch) {
							if (tc.Lookup != null) {
								output.Write("\t\tProtected WithEvents lbl");
								output.Write(tc.CodePropertyName);
								output.WriteLine(" As System.Web.UI.WebControls.Label");

								output.Write("\t\tProtected WithEvents ddl");
								output.Write(tc.CodePropertyName);
								output.WriteLine(" As System.Web.UI.WebControls.DropDownList");

								if (tc.IsRequired) {
									output.Write("\t\tProtected WithEvents rfv");
									output.Write(tc.CodePropertyName);
									output.WriteLine(" As System.Web.UI.WebControls.RequiredFieldValidator");
								}
							} else if (DotNetHelper.IsBooleanType(nDataType)) {
								output.Write("\t\tProtected WithEvents lbl");
								output.Write(tc.CodePropertyName);
								output.WriteLine(" As System.Web.UI.WebControls.Label");

								output.Write("\t\tProtected WithEvents cb");
								output.Write(tc.CodePropertyName);
								output.WriteLine(" As System.Web.UI.WebControls.CheckBox");
							} else {
								output.Write("\t\tProtected WithEvents lbl");
								output.Write(tc.CodePropertyName);
								output.WriteLine(" As System.Web.UI.WebControls.Label");

								output.Write("\t\tProtected WithEvents tb");
								output.Write(tc.CodePropertyName);
								output.WriteLine(" As System.Web.UI.WebControls.TextBox");

								if (tc.IsRequired) {
									output.Write("\t\tProtected WithEvents rfv");
									output.Write(tc.CodePropertyName);
									output.WriteLine(" As System.Web.UI.WebControls.RequiredFieldValidator");
								}

								// A null result means the type has no CompareValidator type, so no
								// cv control is declared.
								tempCompareValidatorDataType = DotNetHelper.getCompareValidatorTypeForType(nDataType, model.ProgrammingLanguage);

								if (tempCompareValidatorDataType != null) {
									output.Write("\t\tProtected WithEvents cv");
									output.Write(tc.CodePropertyName);
									output.WriteLine(" As System.Web.UI.WebControls.CompareValidator");
								}
							}
						}
					}
				}

				output.WriteLine("");
				output.WriteLine("\t\t'NOTE: The following placeholder declaration is required by the Web Form Designer.");
				output.WriteLine("\t\t'Do not delete or move it.");
				output.WriteLine("\t\tPrivate designerPlaceholderDeclaration As System.Object");
				output.WriteLine("");
				output.WriteLine("\t\tPrivate Sub Page_Init(ByVal sender As System.Object, ByVal e As System.EventArgs) Handles MyBase.Init");
				output.WriteLine("\t\t\t'CODEGEN: This method call is required by the Web Form Designer");
				output.WriteLine("\t\t\t'Do not modify it using the code editor.");
				output.WriteLine("\t\t\tInitializeComponent()");
				output.WriteLine("");

				// InitForm is called after InitializeComponent so that the drop-down controls are
				// already set up when it binds them.
				if (isLookupUsed) {
					output.WriteLine("\t\t\tInitForm()");
				}

				output.WriteLine("\t\tEnd Sub");
				output.WriteLine("");
				output.WriteLine("#End Region");
			}

			if (!project.IsMasterPageUsed) {
				output.WriteLine("\t\tPrivate Sub Page_Load(ByVal sender As System.Object, ByVal e As System.EventArgs) Handles MyBase.Load");
				output.WriteLine("");
				output.WriteLine("\t\tEnd Sub");
			}

			output.WriteLine("");

			// The generated InitForm declares the lookup collections, then creates the DAOs and
			// loads the collections inside a Try block. The Finally block closes the shared
			// DatabaseManager connection. Only after that are the drop-down lists bound.
			if (isLookupUsed) {
				output.WriteLine("\t\tPrivate Sub InitForm()");
				output.WriteLine("\t\t\tDim dbManager as New DatabaseManager");

				// The collection pass and the DAO pass share this table, so each variable name
				// gets one Dim even when several columns use the same lookup. For example, two
				// columns that reference one lookup produce a single collection variable and a
				// single DAO.
				Hashtable declaredVariables = new Hashtable();
				foreach (TableColumn tc in model.Table.Columns) {
					if ((tc.Lookup != null) && (tc.SearchTypeId != 0)) {
						if (!tc.IsHiddenInSearch && !declaredVariables.ContainsKey(tc.Lookup.Model.CollectionClass.InstanceVariableName)) {
							declaredVariables.Add(tc.Lookup.Model.CollectionClass.InstanceVariableName, null);
							output.Write("\t\t\tDim ");
							output.Write(tc.Lookup.Model.CollectionClass.InstanceVariableName);
							output.WriteLine(" As ICollection");
						}
					}
				}

				output.WriteLine("");
				output.WriteLine("\t\t\tTry");

				foreach (TableColumn tc in model.Table.Columns) {
					if ((tc.Lookup != null) && (tc.SearchTypeId != 0)) {
						if (!tc.IsHiddenInSearch && !declaredVariables.ContainsKey(tc.Lookup.Dao.InstanceVariableName)) {
							declaredVariables.Add(tc.Lookup.Dao.InstanceVariableName, null);
							output.Write("\t\t\t\tDim ");
							output.Write(tc.Lookup.Dao.InstanceVariableName);
							output.Write(" As New ");
							output.Write(tc.Lookup.Dao.ClassName);
							output.WriteLine("(dbManager)");
						}
					}
				}

				output.WriteLine("");

				// This pass does not skip repeats: it writes one List call for each qualifying
				// column, so a lookup shared by two columns is assigned twice.
				foreach (TableColumn tc in model.Table.Columns) {
					if ((tc.Lookup != null) && (tc.SearchTypeId != 0)) {
						if (!tc.IsHiddenInSearch) {
							output.Write("\t\t\t\t");
							output.Write(tc.Lookup.Model.CollectionClass.InstanceVariableName);
							output.Write(" = ");
							output.Write(tc.Lookup.Dao.InstanceVariableName);
							output.Write(".List");
							output.Write(tc.Lookup.Model.ClassNamePlural);
							output.WriteLine("()");
						}
					}
				}

				output.WriteLine("\t\t\tFinally");
				output.WriteLine("\t\t\t\tdbManager.CloseConnection()");
				output.WriteLine("\t\t\tEnd Try");
				output.WriteLine("");

				foreach (TableColumn tc in model.Table.Columns) {
					if ((tc.Lookup != null) && (tc.SearchTypeId != 0)) {
						if (!tc.IsHiddenInSearch) {
							output.WriteLine("\t\t\t'Populate Drop Down List");
							output.Write("\t\t\tddl");
							output.Write(tc.CodePropertyName);
							output.Write(".DataTextField = \"");
							output.Write(tc.LookupTextField);
							output.WriteLine("\"");

							output.Write("\t\t\tddl");
							output.Write(tc.CodePropertyName);
							output.Write(".DataValueField = \"");
							output.Write(tc.LookupValueField);
							output.WriteLine("\"");

							output.Write("\t\t\tddl");
							output.Write(tc.CodePropertyName);
							output.Write(".DataSource = ");
							output.WriteLine(tc.Lookup.Model.CollectionClass.InstanceVariableName);

							output.Write("\t\t\tddl");
							output.Write(tc.CodePropertyName);
							output.WriteLine(".DataBind()");

							//Insert a blank item at the top of the list when configured for the search page.
							if (tc.IsBlankLookupIncludedSearch) {
								output.Write("\t\t\tddl");
								output.Write(tc.CodePropertyName);
								output.Write(".Items.Insert(0, New ListItem(\"");
								output.Write(tc.BlankLookupTextSearch);
								output.WriteLine("\", \"\"))");
							}
						}
					}
				}

				output.WriteLine("\t\t\t");
				output.WriteLine("\t\tEnd Sub");
				output.WriteLine("");
			}

			output.WriteLine("\t\t");

			//Get the Object from the Controls
			output.Write("\t\tPrivate Function Get");
			// Builds the search object from the controls, using the same lookup, boolean and text
			// branches that created the controls. Each value is converted by WebUIHelper.Get
			// followed by the search data type name. For example, "Integer" on column Age emits
			// WebUIHelper.GetInteger(tbAge.Text).
			output.Write(model.SearchClass.ClassName);
			output.Write("FromControls() As ");
			output.WriteLine(model.SearchClass.ClassName);

			output.Write("\t\t\tDim ");
			output.Write(modelVariableName);
			output.Write(" As New ");
			output.WriteLine(model.SearchClass.ClassName);
			output.WriteLine("");
			output.Write("\t\t\t");
			output.Write(modelVariableName);
			// MatchAll is read from the rbMatchAll radio button, so when it is not checked the
			// search object receives the value for "match any".
			output.WriteLine(".MatchAll = WebUIHelper.GetBoolean(rbMatchAll)");

			//Retrieve all values
			foreach (TableColumn tc in model.Table.Columns) {
				if (tc.SearchTypeId != 0) {
					if (!tc.IsHiddenInSearch) {
						// This uses the same data type property as the declaration pass, so the
						// boolean check picks the same control kind here as it did there.
						nDataType = tc.SearchLanguageDataType;

						if (tc.Lookup != null) {
							output.Write("\t\t\t");
							output.Write(modelVariableName);
							output.Write(".");
							output.Write(tc.CodePropertyName);
							output.Write(" = WebUIHelper.Get");
							output.Write(nDataType);
							output.Write("(ddl");
							output.Write(tc.CodePropertyName);
							output.WriteLine(".SelectedValue)");
						} else if (DotNetHelper.IsBooleanType(nDataType)) {
							output.Write("\t\t\t");
							output.Write(modelVariableName);
							output.Write(".");
							output.Write(tc.CodePropertyName);
							output.Write(" = WebUIHelper.Get");
							output.Write(nDataType);
							output.Write("(cb");
							output.Write(tc.CodePropertyName);
							output.WriteLine(")");
						} else {
							output.Write("\t\t\t");
							output.Write(modelVariableName);
							output.Write(".");
							output.Write(tc.CodePropertyName);
							output.Write(" = WebUIHelper.Get");
							output.Write(nDataType);
							output.Write("(tb");
							output.Write(tc.CodePropertyName);
							output.WriteLine(".Text)");
						}
					}
				}
			}

			output.WriteLine("");
			output.Write("\t\t\tReturn ");
			output.WriteLine(modelVariableName);

			output.WriteLine("\t\tEnd Function");
			output.WriteLine("");

			//Create the search button handler
			output.Write("\t\t");
			output.Write(accessModifier);
			// The generated handler stops if page validation fails. Otherwise it builds the search
			// object and redirects to LIST_PAGE, passing the object's ValuesString as the
			// searchParams query value.
			output.WriteLine(" Sub btnSearch_Click(ByVal sender As System.Object, ByVal e As System.EventArgs) Handles btnSearch.Click");
			output.WriteLine("\t\t\t'Ensure the submitted content is valid.");
			output.WriteLine("\t\t\tIf Not IsValid() Then");
			output.WriteLine("\t\t\t\tReturn");
			output.WriteLine("\t\t\tEnd If\t\t\t");
			output.WriteLine("");
			output.Write("\t\t\tDim ");
			output.Write(modelVariableName);
			output.Write(" As ");
			output.WriteLine(model.SearchClass.ClassName);
			output.WriteLine("");
			output.Write("\t\t\t");
			output.Write(modelVariableName);
			output.Write(" = get");
			output.Write(model.SearchClass.ClassName);
			output.WriteLine("FromControls()");
			output.WriteLine("");
			output.Write("\t\t\tResponse.Redirect(LIST_PAGE & \"?searchParams=\" & ");
			output.Write(modelVariableName);
			output.WriteLine(".ValuesString)");
			output.WriteLine("\t\tEnd Sub");
			output.WriteLine("");

			//Write Custom Code Section
			output.WriteLine(FileHelper.WriteUserCodeSection("Custom Code", model.ProgrammingLanguage, app));
		
			//End our Class
			output.WriteLine("\tEnd Class");

			//End our Namespace
			if (asp.SearchNamespace != null) {
				// This closes the block opened only when SearchNamespace is set.
				output.WriteLine("End Namespace");
			}
		} finally {
			// Closing the writer flushes the buffered text to disk, so the generated file is
			// complete only after this line.
			output.Close();
		}
	}
}
