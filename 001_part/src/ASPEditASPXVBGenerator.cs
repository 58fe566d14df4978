/*
 * Writes the C# code-behind class for an add/edit web page that edits one table row through form
 * controls, using the model, DAO and page settings it is given. The method streams text straight
 * to outputFilePath in order: using lines, the page class with its constants and control fields,
 * Page_Load, the init methods, an optional InitForm for lookup lists, a loader, a control-to-model
 * builder, save and cancel handlers, and a finish-URL check. Several passes over the same column
 * list choose controls by one shared rule, so names declared early match their later use.
 */
using System;
using System.Collections;
using System.Text;
using SourceCutter.Models;
using SourceCutter.Generators;

/// <summary>
/// Implements the page-generator interface with a single method and keeps no fields of its own
/// between calls.
/// </summary>
public class ASPEditASPXVBGenerator : IAspUserInterfaceCodeGenerator {
/// <summary>
/// Custom code is carried over through app.ExistingUserCodeSections, which is replaced at the start
/// of each call and read back by every WriteUserCodeSection call below, so the restored sections
/// come from this call's output file as long as calls on one app are not interleaved.
/// </summary>
public void generateCode(
    ModelParams model,
    DaoParams dao,
    AspParams asp,
    String outputFilePath,
    SourceCutterProject project,
    SourceCutterApplication app)
{
    // Open the existing file to act as a cache of user sections
    app.ExistingUserCodeSections = SourceCutter.FileHelper.GetUserCodeSections(
        outputFilePath, model.ProgrammingLanguage);

    // Generate the file using a Writer
    System.IO.StreamWriter tw = new System.IO.StreamWriter(outputFilePath);
    // Reading the user sections has to happen before the StreamWriter is created, because that
    // constructor truncates an existing file and the old custom code would be gone. The
    // try/finally closes the writer even when a helper throws, which leaves a partly written file
    // in place.
    try {

        ////////////////////////////////////////////////////////////////////////
        //
        // Imports
        //
        ////////////////////////////////////////////////////////////////////////

        tw.WriteLine("using System;");
        tw.WriteLine("using System.Collections;");

        // Every declaration and call emitted below uses these same two variable names for the DAO
        // and model objects, so they must stay consistent across all generated methods.
        String daoInstanceVariableName = dao.InstanceVariableName;
        String modelInstanceVariableName = model.InstanceVariableName;
        // Reassigned from the column at the top of each column loop and only read within that
        // iteration.
        String CODE_DATA_TYPE;
        // Only meaningful inside the field-declaration pass, where it is set again for each
        // text-box column before being tested.
        String validatorType = null;
        // Filled during the Page_Load pass and used once, as the argument list of the emitted
        // Load...Information call.
        String commaSeparatedPrimaryKeyValues = String.Empty;
        // Set in the constant pass when any column, hidden or not, has a Lookup; it decides both
        // whether OnInit calls InitForm and whether InitForm is written at all.
        bool lookupExists = false;

        // Imports are listed in a hashtable to help eliminate duplicates
        System.Collections.Hashtable importLibraries = new System.Collections.Hashtable();

        {
            // The page's own namespace is registered but never written as a using line, so a model
            // or DAO namespace equal to it is suppressed below.
            String templatePageImportLibrary = asp.AddEditNamespace;
            if (templatePageImportLibrary != null) {
                // Hashtable.Add throws on a duplicate key, which is why the later additions check
                // ContainsKey before adding.
                importLibraries.Add(templatePageImportLibrary, templatePageImportLibrary);
            }
        }

        {
            // getFullClassName is called with a null class name, so the result is used as a
            // namespace combined from the project default and the model namespace; a null result
            // writes nothing.
            String modelImportLibrary = SourceCutter.Models.NameHelper.getFullClassName(
                project.DefaultNamespace, model.Namespace, null);
            if (modelImportLibrary != null && !importLibraries.ContainsKey(modelImportLibrary)) {
                importLibraries.Add(modelImportLibrary, modelImportLibrary);
                tw.Write("using ");
                tw.Write(modelImportLibrary);
                tw.WriteLine(";");
            }
        }

        {
            // Same rule for the DAO namespace; when it equals the model's, the model block already
            // registered it and no second using line appears.
            String daoImportLibrary = SourceCutter.Models.NameHelper.getFullClassName(
                project.DefaultNamespace, dao.Namespace, null);
            if (daoImportLibrary != null && !importLibraries.ContainsKey(daoImportLibrary)) {
                importLibraries.Add(daoImportLibrary, daoImportLibrary);
                tw.Write("using ");
                tw.Write(daoImportLibrary);
                tw.WriteLine(";");
            }
        }

        tw.WriteLine("using IxlaZo.Sql;");
        tw.WriteLine("using IxlaZo.Web;");

        // Write an area for the developer to add custom import
        tw.WriteLine(SourceCutter.FileHelper.WriteUserCodeSection(
            "Custom Imports", model.ProgrammingLanguage, app));


        ////////////////////////////////////////////////////////////////////////
        //
        // Content Page Classes
        //
        ////////////////////////////////////////////////////////////////////////

        tw.WriteLine("");

        // The namespace block opens when either part is set, and the closing brace near the end
        // tests the same condition; the two tests must stay identical or the output has an
        // unbalanced brace.
        if (project.DefaultNamespace != null || asp.AddEditNamespace != null) {

            tw.Write("namespace ");
            tw.WriteLine(SourceCutter.Models.NameHelper.getFullClassName(project.DefaultNamespace, asp.AddEditNamespace, null));
            tw.WriteLine("{");

        }

        // With a master page the class is partial, derives from Page, and gets none of the control
        // fields below, yet the generated methods still use hdnAddMode, hdnFinishUrl, btnSave,
        // btnCancel and the column controls, so those members have to come from the other part of
        // the partial class. Otherwise the class derives from AspTemplate and declares them
        // itself.
        if (project.IsMasterPageUsed) {

            tw.Write("	public partial class ");
            tw.Write(asp.AddEditWebPageName);
            tw.WriteLine(" : System.Web.UI.Page");

        } else {

            tw.Write("	public class ");
            tw.Write(asp.AddEditWebPageName);
            tw.WriteLine(" : IxlaZo.Web.AspTemplate");

        }

        tw.WriteLine("	{");
        tw.WriteLine("");

        tw.WriteLine(SourceCutter.FileHelper.WriteUserCodeSection(
            "Custom Member Variables", model.ProgrammingLanguage, app));

        // LIST_PAGE is the list page name plus .aspx; it is the default finish URL and also the
        // fallback whenever GetFinishUrl rejects a value.
        tw.Write("		public const String LIST_PAGE = \"");
        tw.Write(asp.ListWebPageName);
        tw.WriteLine(".aspx\";");
        tw.WriteLine("		public const String ADD_MODE_PARAM = \"AddMode\";");
        // The generated code only ever compares against this constant, so any other AddMode value,
        // including a missing one, means edit mode.
        tw.WriteLine("		public const String ADD_MODE_TRUE = \"Y\";");
        tw.WriteLine("		public const String FINISH_URL_PARAM = \"finishUrl\";");

        // One constant per key column: its name is convertCodeNameToConstantName of the code
        // variable name plus _PARAM, and its value is the CodeVariableName itself, which is the
        // query-string key the page reads in edit mode.
        foreach (SourceCutter.Models.TableColumn tableColumn in model.Table.Columns) {

            if (tableColumn.IsPrimaryKeyField) {

                tw.WriteLine(" ");
                tw.Write("		public const String ");
                tw.Write(SourceCutter.Models.NameHelper.convertCodeNameToConstantName(tableColumn.CodeVariableName));
                tw.Write("_PARAM = \"");
                tw.Write(tableColumn.CodeVariableName);
                tw.WriteLine("\";");

            }

            if (tableColumn.Lookup != null) {
                lookupExists = true;
            }

        }

        tw.WriteLine("");

        if (!project.IsMasterPageUsed) {

            tw.WriteLine("		protected System.Web.UI.HtmlControls.HtmlInputHidden hdnAddMode;");
            tw.WriteLine("		protected System.Web.UI.HtmlControls.HtmlInputHidden hdnFinishUrl;");
            tw.WriteLine("		protected System.Web.UI.WebControls.Button btnSave;");
            tw.WriteLine("		protected System.Web.UI.WebControls.Button btnCancel;");

            // Control choice per column, tested in the order hidden, lookup, boolean, other: an
            // hdn hidden input, a ddl drop-down with a lbl label, a cb check box with a label, or
            // a tb text box with a label. Page_Load, Load...Information and Get...FromControls
            // test the same conditions in the same order, so a change here must be mirrored there
            // or the output names a control that was never declared.
            foreach (SourceCutter.Models.TableColumn tableColumn in model.Table.Columns) {

                CODE_DATA_TYPE = tableColumn.LanguageDataType;

                // When the DAO updates primary keys, each key column also gets an hdn...Original
                // field, in addition to its own control; its value is passed as extra arguments to
                // the emitted Update call.
                if (tableColumn.IsPrimaryKeyField && dao.IsPrimaryKeyUpdated) {
                    tw.Write("		protected System.Web.UI.HtmlControls.HtmlInputHidden hdn");
                    tw.Write(tableColumn.CodePropertyName);
                    tw.WriteLine("Original;");
                }

                if (tableColumn.IsHidden) {

                    tw.Write("		protected System.Web.UI.HtmlControls.HtmlInputHidden hdn");
                    tw.Write(tableColumn.CodePropertyName);
                    tw.WriteLine(";");

                } else if (tableColumn.Lookup != null) {

                    tw.Write("		protected System.Web.UI.WebControls.Label lbl");
                    tw.Write(tableColumn.CodePropertyName);
                    tw.WriteLine(";");

                    tw.Write("		protected System.Web.UI.WebControls.DropDownList ddl");
                    tw.Write(tableColumn.CodePropertyName);
                    tw.WriteLine(";");

                    // Required-field validators are declared only for required lookup and text-box
                    // columns; booleans never get one.
                    if (tableColumn.IsRequired) {

                        tw.Write("		protected System.Web.UI.WebControls.RequiredFieldValidator rfv");
                        tw.Write(tableColumn.CodePropertyName);
                        tw.WriteLine(";");

                    }

                } else if (DotNetHelper.IsBooleanType(CODE_DATA_TYPE)) {

                    tw.Write("		protected System.Web.UI.WebControls.Label lbl");
                    tw.Write(tableColumn.CodePropertyName);
                    tw.WriteLine(";");

                    tw.Write("		protected System.Web.UI.WebControls.CheckBox cb");
                    tw.Write(tableColumn.CodePropertyName);
                    tw.WriteLine(";");

                    // No Validation for Booleans

                } else {

                    tw.Write("		protected System.Web.UI.WebControls.Label lbl");
                    tw.Write(tableColumn.CodePropertyName);
                    tw.WriteLine(";");

                    tw.Write("		protected System.Web.UI.WebControls.TextBox tb");
                    tw.Write(tableColumn.CodePropertyName);
                    tw.WriteLine(";");

                    if (tableColumn.IsRequired) {

                        tw.Write("		protected System.Web.UI.WebControls.RequiredFieldValidator rfv");
                        tw.Write(tableColumn.CodePropertyName);
                        tw.WriteLine(";");

                    }

                    // validatorType is only tested for null; a type for which the helper returns
                    // null gets no CompareValidator field.
                    validatorType = DotNetHelper.getCompareValidatorTypeForType(CODE_DATA_TYPE, model.ProgrammingLanguage);

                    if (validatorType != null) {

                        tw.Write("		protected System.Web.UI.WebControls.CompareValidator cv");
                        tw.Write(tableColumn.CodePropertyName);
                        tw.WriteLine(";");

                    }

                }

            }

        }

        tw.WriteLine("");

        // The finish-URL lines run on every request, not only the first, and keep the value in a
        // hidden field so the save and cancel handlers can still read it after a postback.
        tw.WriteLine("		private void Page_Load(object sender, System.EventArgs e)");
        tw.WriteLine("		{");
        tw.WriteLine("			string finishUrl;");

        tw.WriteLine("            finishUrl = RequestHelper.getStringParameter(Request, FINISH_URL_PARAM);");
        tw.WriteLine("            if (finishUrl != null)");
        tw.WriteLine("			{");
        tw.WriteLine("                hdnFinishUrl.Value = finishUrl;");
        tw.WriteLine("			}");
        tw.WriteLine("            else");
        tw.WriteLine("			{");
        tw.WriteLine("                hdnFinishUrl.Value = LIST_PAGE;");
        tw.WriteLine("            }");

        tw.Write("			//Retrieve the existing ");
        tw.Write(model.ClassName);
        tw.WriteLine(" in edit mode.");

        tw.WriteLine("			if (!IsPostBack)");
        tw.WriteLine("			{");

        // With both add and edit enabled the mode comes from the AddMode query parameter; with
        // only add it is fixed to Y; in every other case, including neither flag set, it is fixed
        // to N, which the page treats as edit mode.
        if (asp.IncludeAdd && asp.IncludeEdit) {

            tw.WriteLine(" ");
            tw.WriteLine("				hdnAddMode.Value = Request.QueryString[ADD_MODE_PARAM];");
        } else if (asp.IncludeAdd) {

            tw.WriteLine("				//Only support Add mode");
            tw.WriteLine("				hdnAddMode.Value = ADD_MODE_TRUE;");

        } else {

            tw.WriteLine("				//Only support Edit mode");
            tw.WriteLine("				hdnAddMode.Value = \"N\";");


        }

        tw.WriteLine("");
        tw.WriteLine("");
        // Only in edit mode are key controls filled from the query string and the record loaded;
        // in add mode the controls start empty.
        tw.WriteLine("				if (ADD_MODE_TRUE != hdnAddMode.Value)");
        tw.WriteLine("				{");
        tw.WriteLine("");

        commaSeparatedPrimaryKeyValues = String.Empty;

        // The flag puts a separator before every key after the first, so two key columns produce
        // "a, b", where each part is the text getTypeFromString returns for that column's type and
        // its Request.QueryString expression.
        bool first = true;

        foreach (SourceCutter.Models.TableColumn tableColumn in model.Table.Columns) {

            CODE_DATA_TYPE = tableColumn.LanguageDataType;

            if (tableColumn.IsPrimaryKeyField) {

                if (first) {
                    first = false;
                } else {
                    commaSeparatedPrimaryKeyValues += ", ";
                }

                if (tableColumn.IsHidden) {

                    tw.Write("					hdn");
                    tw.Write(tableColumn.CodePropertyName);
                    tw.Write(".Value = Request.QueryString[");
                    tw.Write(SourceCutter.Models.NameHelper.convertCodeNameToConstantName(tableColumn.CodeVariableName));
                    tw.WriteLine("_PARAM];");

                } else if (tableColumn.Lookup != null) {

                    tw.Write("					ddl");
                    tw.Write(tableColumn.CodePropertyName);
                    tw.Write(".SelectedValue = Request.QueryString[");
                    tw.Write(SourceCutter.Models.NameHelper.convertCodeNameToConstantName(tableColumn.CodeVariableName));
                    tw.WriteLine("_PARAM];");

                } else if (DotNetHelper.IsBooleanType(CODE_DATA_TYPE)) {

                    // bool.Parse accepts only the words true or false, ignoring case, and throws
                    // on anything else, including a missing parameter.
                    tw.Write("					cb");
                    tw.Write(tableColumn.CodePropertyName);
                    tw.Write(".Checked = bool.Parse(Request.QueryString[");
                    tw.Write(SourceCutter.Models.NameHelper.convertCodeNameToConstantName(tableColumn.CodeVariableName));
                    tw.WriteLine("_PARAM]);");

                } else {

                    tw.Write("					tb");
                    tw.Write(tableColumn.CodePropertyName);
                    tw.Write(".Text = Request.QueryString[");
                    tw.Write(SourceCutter.Models.NameHelper.convertCodeNameToConstantName(tableColumn.CodeVariableName));
                    tw.WriteLine("_PARAM];");

                }

                // The same query value is converted again here for the load call; the control
                // assignments above hold the raw string until Load...Information overwrites them
                // from the stored record.
                commaSeparatedPrimaryKeyValues += DotNetHelper.getTypeFromString(CODE_DATA_TYPE,
                    "Request.QueryString[" +
                    SourceCutter.Models.NameHelper.convertCodeNameToConstantName(tableColumn.CodeVariableName) +
                    "_PARAM]");

            }

        }

        // Key arguments appear in the order the key columns occur in the table's column list.
        tw.WriteLine("");
        tw.Write("					Load");
        tw.Write(model.ClassName);
        tw.Write("Information(");
        tw.Write(commaSeparatedPrimaryKeyValues);
        tw.WriteLine(");");

        tw.WriteLine("				}");
        tw.WriteLine("			}");
        tw.WriteLine("		}");

        tw.WriteLine("");
        tw.WriteLine("		#region Web Form Designer Generated Code");

        // InitForm is called during initialization, before the Load event runs Page_Load, so the
        // drop-down lists already hold their items when Page_Load and Load...Information set
        // SelectedValue.
        tw.WriteLine("		override protected void OnInit(EventArgs e)");
        tw.WriteLine("		{");
        tw.WriteLine("			//");
        tw.WriteLine("			// CODEGEN: This call is required by the ASP.NET Web Form Designer.");
        tw.WriteLine("			//");
        tw.WriteLine("			InitializeComponent();");
        tw.WriteLine("			base.OnInit(e);");
        tw.WriteLine("");

        if (lookupExists) {
            tw.WriteLine("			InitForm();");
        }

        tw.WriteLine("		}");
        tw.WriteLine("");

        tw.WriteLine("");
        tw.WriteLine("		/// <summary>");
        tw.WriteLine("		/// Required method for Designer support - do not modify");
        tw.WriteLine("		/// the contents of this method with the code editor.");
        tw.WriteLine("		/// </summary>");
        tw.WriteLine("		private void InitializeComponent()");

        tw.WriteLine("		{    ");
        // The handler names wired here must match the methods written further down, since nothing
        // else connects them.
        tw.WriteLine("			this.Load += new System.EventHandler(this.Page_Load);");
        tw.WriteLine("			btnSave.Click += new System.EventHandler(this.btnSave_Click);");
        tw.WriteLine("			btnCancel.Click += new System.EventHandler(this.btnCancel_Click);");
        tw.WriteLine("");
        tw.WriteLine("		}");
        tw.WriteLine("		#endregion");
        tw.WriteLine("");

        // InitForm is written in passes over the columns: collection declarations, DAO creation
        // and list calls inside try, then binding after the finally block. Only lookup columns
        // that are not hidden take part.
        if (lookupExists) {

            tw.WriteLine("		private void InitForm()");
            tw.WriteLine("		{");
            tw.WriteLine("			DatabaseManager dbManager = new DatabaseManager();");

            // Columns that share a lookup model share its collection and DAO variables.
            Hashtable declaredVariables = new Hashtable();
            // declaredVariables holds both collection and DAO variable names across the first two
            // passes, so a lookup model shared by several columns yields one ICollection and one
            // DAO variable instead of a duplicate declaration that would not compile.
            foreach (SourceCutter.Models.TableColumn tableColumn in model.Table.Columns) {

                if (tableColumn.Lookup != null && !tableColumn.IsHidden && !declaredVariables.ContainsKey(tableColumn.Lookup.Model.CollectionClass.InstanceVariableName)) {
                    declaredVariables.Add(tableColumn.Lookup.Model.CollectionClass.InstanceVariableName, null);
                    tw.Write("			ICollection ");
                    tw.Write(tableColumn.Lookup.Model.CollectionClass.InstanceVariableName);
                    tw.WriteLine(";");
                }

            }

            tw.WriteLine("");
            tw.WriteLine("			try");
            tw.WriteLine("			{");

            foreach (SourceCutter.Models.TableColumn tableColumn in model.Table.Columns) {

                if (tableColumn.Lookup != null && !tableColumn.IsHidden && !declaredVariables.ContainsKey(tableColumn.Lookup.Dao.InstanceVariableName)) {
                    declaredVariables.Add(tableColumn.Lookup.Dao.InstanceVariableName, null);

                    tw.Write("				");
                    tw.Write(tableColumn.Lookup.Dao.ClassName);
                    tw.Write(" ");
                    tw.Write(tableColumn.Lookup.Dao.InstanceVariableName);
                    tw.Write(" = new ");
                    tw.Write(tableColumn.Lookup.Dao.ClassName);
                    tw.WriteLine("(dbManager);");
                }

            }

            tw.WriteLine("");

            // This pass is not deduplicated: each visible lookup column emits its own List call,
            // so columns sharing a lookup model assign the same collection variable more than once
            // from the same DAO.
            foreach (SourceCutter.Models.TableColumn tableColumn in model.Table.Columns) {

                if (tableColumn.Lookup != null && !tableColumn.IsHidden) {

                    tw.Write("				");
                    tw.Write(tableColumn.Lookup.Model.CollectionClass.InstanceVariableName);
                    tw.Write(" = ");
                    tw.Write(tableColumn.Lookup.Dao.InstanceVariableName);
                    tw.Write(".List");
                    tw.Write(tableColumn.Lookup.Model.ClassNamePlural);
                    tw.WriteLine("();");

                }

            }

            tw.WriteLine("			}");
            tw.WriteLine("			finally");
            tw.WriteLine("			{");
            tw.WriteLine("				dbManager.CloseConnection();");
            tw.WriteLine("			}");
            tw.WriteLine("");

            // Binding is written after the finally block, so the lists are bound from the
            // collections returned before the connection was closed.
            foreach (SourceCutter.Models.TableColumn tableColumn in model.Table.Columns) {

                if (tableColumn.Lookup != null && !tableColumn.IsHidden) {

                    tw.WriteLine("			//Populate Drop Down List");
                    tw.Write("			ddl");
                    tw.Write(tableColumn.CodePropertyName);
                    tw.Write(".DataTextField = \"");
                    tw.Write(tableColumn.LookupTextField);
                    tw.WriteLine("\";");

                    tw.Write("			ddl");
                    tw.Write(tableColumn.CodePropertyName);
                    tw.Write(".DataValueField = \"");
                    tw.Write(tableColumn.LookupValueField);
                    tw.WriteLine("\";");

                    tw.Write("			ddl");
                    tw.Write(tableColumn.CodePropertyName);
                    tw.Write(".DataSource = ");
                    tw.Write(tableColumn.Lookup.Model.CollectionClass.InstanceVariableName);
                    tw.WriteLine(";");

                    tw.Write("			ddl");
                    tw.Write(tableColumn.CodePropertyName);
                    tw.WriteLine(".DataBind();");

                    // The blank item is inserted after DataBind because DataBind rebuilds the item
                    // list from the data source; its value is the empty string, so choosing it
                    // posts back an empty SelectedValue.
                    if (tableColumn.IsBlankLookupIncluded) {

                        tw.Write("			ddl");
                        tw.Write(tableColumn.CodePropertyName);
                        tw.Write(".Items.Insert(0, new System.Web.UI.WebControls.ListItem(\"");
                        tw.Write(tableColumn.BlankLookupText);
                        tw.WriteLine("\", \"\"));");

                    }

                }


            }

            tw.WriteLine("			");
            tw.WriteLine("		}");
            tw.WriteLine("");

        }

        // The loader takes its parameters from getPrimaryKeyFunctionParameter, passes their names
        // to the DAO's Find method, and then copies each column of the found record into its
        // control.
        tw.Write("		private void Load");
        tw.Write(model.ClassName);
        tw.Write("Information(");
        tw.Write(model.Table.getPrimaryKeyFunctionParameter(model.DatabaseInfo));
        tw.WriteLine(")");
        tw.WriteLine("		{");
        tw.WriteLine("			DatabaseManager dbManager = new DatabaseManager();");
        tw.WriteLine("");
        tw.WriteLine("			try");
        tw.WriteLine("			{");

        tw.Write("				");
        tw.Write(dao.ClassName);
        tw.Write(" ");
        tw.Write(daoInstanceVariableName);
        tw.Write(" = new ");
        tw.Write(dao.ClassName);
        tw.WriteLine("(dbManager);");

        tw.Write("				");
        tw.Write(model.ClassName);
        tw.Write(" ");
        tw.Write(modelInstanceVariableName);
        tw.WriteLine(";			");
        tw.WriteLine("			");

        tw.Write("				");
        tw.Write(modelInstanceVariableName);
        tw.Write(" = ");
        tw.Write(daoInstanceVariableName);
        tw.Write(".Find");
        tw.Write(model.ClassName);
        tw.Write("(");
        tw.Write(model.Table.getPrimaryKeyFunctionParameterNames());
        tw.WriteLine(");");

        tw.WriteLine("");


        foreach (SourceCutter.Models.TableColumn tableColumn in model.Table.Columns) {

            CODE_DATA_TYPE = tableColumn.LanguageDataType;
            bool isNullable = DotNetHelper.IsNullableType(CODE_DATA_TYPE);

            // The original-key hidden field is written before the null-check block opens, so it is
            // set even for a nullable key.
            if (tableColumn.IsPrimaryKeyField && dao.IsPrimaryKeyUpdated) {

                tw.Write("				hdn");
                tw.Write(tableColumn.CodePropertyName);
                tw.Write("Original.Value = ");
                tw.Write(modelInstanceVariableName);
                tw.Write(".");
                tw.Write(tableColumn.CodePropertyName);
                tw.WriteLine(".ToString();");
            }

            // For nullable types the assignment is wrapped in a null test; the opening brace here
            // and the closing one after the branches use the same isNullable value, so they always
            // pair. A null property leaves the control unchanged, for example the raw query value
            // in a key text box.
            if (isNullable) {

                tw.Write("				if (");
                tw.Write(modelInstanceVariableName);
                tw.Write(".");
                tw.Write(tableColumn.CodePropertyName);
                tw.WriteLine(" != null)");
                tw.WriteLine("				{");

            }

            if (tableColumn.IsHidden) {

                tw.Write("					hdn");
                tw.Write(tableColumn.CodePropertyName);
                tw.Write(".Value = ");
                tw.Write(modelInstanceVariableName);
                tw.Write(".");
                tw.Write(tableColumn.CodePropertyName);
                tw.WriteLine(".ToString();");

            } else if (tableColumn.Lookup != null) {

                tw.Write("					ddl");
                tw.Write(tableColumn.CodePropertyName);
                tw.Write(".SelectedValue = ");
                tw.Write(modelInstanceVariableName);
                tw.Write(".");
                tw.Write(tableColumn.CodePropertyName);
                tw.Write(".");

                // Date values are shown with ToShortDateString, which formats by the current
                // culture; all other types use ToString.
                tw.Write(DotNetHelper.IsDateType(CODE_DATA_TYPE) ? "ToShortDateString()" : "ToString()");

                tw.WriteLine(";");

            } else if (DotNetHelper.IsBooleanType(CODE_DATA_TYPE)) {

                tw.Write("					cb");
                tw.Write(tableColumn.CodePropertyName);
                tw.Write(".Checked = ");
                tw.Write(modelInstanceVariableName);
                tw.Write(".");
                tw.Write(tableColumn.CodePropertyName);
                // A nullable boolean needs .Value to assign to Checked; the surrounding null test
                // guarantees a value is present.
                if (isNullable) tw.Write(".Value");
                tw.WriteLine(";	");

            } else {

                tw.Write("					tb");
                tw.Write(tableColumn.CodePropertyName);
                tw.Write(".Text = ");
                tw.Write(modelInstanceVariableName);
                tw.Write(".");
                tw.Write(tableColumn.CodePropertyName);
                tw.Write(".");

                tw.Write(DotNetHelper.IsDateType(CODE_DATA_TYPE) ? "ToShortDateString()" : "ToString()");

                tw.WriteLine(";");

            }

            if (isNullable) {
                tw.WriteLine("				}");
            }

        }

        tw.WriteLine("			}");
        tw.WriteLine("			finally");
        tw.WriteLine("			{");
        tw.WriteLine("				dbManager.CloseConnection();");
        tw.WriteLine("			}");
        tw.WriteLine("		}");


        tw.WriteLine("");
        tw.Write("		private ");
        tw.Write(model.ClassName);
        tw.Write(" Get");
        tw.Write(model.ClassName);
        tw.WriteLine("FromControls()");

        tw.WriteLine("		{");
        tw.Write("			");
        tw.Write(model.ClassName);
        tw.Write(" ");
        tw.Write(modelInstanceVariableName);
        tw.Write(" = new ");
        tw.Write(model.ClassName);
        tw.WriteLine("();");
        tw.WriteLine("");

        // The model is built with WebUIHelper.Get followed by the column's LanguageDataType text,
        // so a type written as Int32 gives WebUIHelper.GetInt32(tbX.Text); a helper with that
        // exact name has to exist for every type used.
        foreach (SourceCutter.Models.TableColumn tableColumn in model.Table.Columns) {

            CODE_DATA_TYPE = tableColumn.LanguageDataType;

            if (tableColumn.IsAutoGenerated) {
                tw.WriteLine("			if (ADD_MODE_TRUE != hdnAddMode.Value) {");
            }

            if (tableColumn.IsHidden) {

                tw.Write("			");
                tw.Write(modelInstanceVariableName);
                tw.Write(".");
                tw.Write(tableColumn.CodePropertyName);
                tw.Write(" = WebUIHelper.Get");
                tw.Write(CODE_DATA_TYPE);
                tw.Write("(hdn");
                tw.Write(tableColumn.CodePropertyName);
                tw.WriteLine(".Value);");

            } else if (tableColumn.Lookup != null) {

                tw.Write("			");
                tw.Write(modelInstanceVariableName);
                tw.Write(".");
                tw.Write(tableColumn.CodePropertyName);
                tw.Write(" = WebUIHelper.Get");
                tw.Write(CODE_DATA_TYPE);
                tw.Write("(ddl");
                tw.Write(tableColumn.CodePropertyName);
                tw.WriteLine(".SelectedValue);");

            } else if (DotNetHelper.IsBooleanType(CODE_DATA_TYPE)) {

                tw.Write("			");
                tw.Write(modelInstanceVariableName);
                tw.Write(".");
                tw.Write(tableColumn.CodePropertyName);
                tw.Write(" = WebUIHelper.Get");
                tw.Write(CODE_DATA_TYPE);
                // Booleans pass the CheckBox control itself rather than one of its properties.
                tw.Write("(cb");
                tw.Write(tableColumn.CodePropertyName);
                tw.WriteLine(");");

            } else {

                tw.Write("			");
                tw.Write(modelInstanceVariableName);
                tw.Write(".");
                tw.Write(tableColumn.CodePropertyName);
                tw.Write(" = WebUIHelper.Get");
                tw.Write(CODE_DATA_TYPE);
                tw.Write("(tb");
                tw.Write(tableColumn.CodePropertyName);
                tw.WriteLine(".Text);");

            }

            if (tableColumn.IsAutoGenerated) {
                tw.WriteLine("			} // End if not Add Mode");
            }
        }

        tw.WriteLine("");
        tw.Write("			return ");
        tw.Write(modelInstanceVariableName);
        tw.WriteLine(";");
        tw.WriteLine("		}");
        tw.WriteLine("");

        // IsValid reflects every validator on the page; when any fails the handler returns before
        // a DatabaseManager is created.
        tw.WriteLine("		private void btnSave_Click(System.Object sender, System.EventArgs e)");
        tw.WriteLine("		{");
        tw.WriteLine("			//Ensure data is valid.");
        tw.WriteLine("			if (!IsValid)");
        tw.WriteLine("			{");
        tw.WriteLine("				return;");
        tw.WriteLine("			}");
        tw.WriteLine("");
        tw.WriteLine("			DatabaseManager dbManager = new DatabaseManager();");

        tw.Write("			");
        tw.Write(model.ClassName);
        tw.Write(" ");
        tw.Write(modelInstanceVariableName);
        tw.WriteLine(";");

        tw.WriteLine("");

        tw.Write("			");
        tw.Write(modelInstanceVariableName);
        tw.Write(" = Get");
        tw.Write(model.ClassName);
        tw.WriteLine("FromControls();");

        tw.WriteLine("");
        tw.WriteLine("			try");
        tw.WriteLine("			{");

        tw.Write("				");
        tw.Write(dao.ClassName);
        tw.Write(" ");
        tw.Write(daoInstanceVariableName);
        tw.Write(" = new ");
        tw.Write(dao.ClassName);
        tw.WriteLine("(dbManager);");

        tw.WriteLine("");

        // The hidden add-mode field set in Page_Load survives the postback and decides insert
        // versus update here.
        tw.WriteLine("				if (hdnAddMode.Value == ADD_MODE_TRUE)");
        tw.WriteLine("				{");
        tw.Write("					");
        tw.Write(daoInstanceVariableName);
        tw.Write(".Add");
        tw.Write(model.ClassName);
        tw.Write("(");
        tw.Write(modelInstanceVariableName);
        tw.WriteLine(");");

        tw.WriteLine("				}");
        tw.WriteLine("				else");
        tw.WriteLine("				{");

        if (dao.IsPrimaryKeyUpdated) {

            // Each key column adds one argument read from its hdn...Original field, in column
            // order; keys A and B give Update<Class>(model,
            // WebUIHelper.Get<type>(hdnAOriginal.Value),
            // WebUIHelper.Get<type>(hdnBOriginal.Value)).
            StringBuilder extraParameters = new StringBuilder();

            foreach (SourceCutter.Models.TableColumn tableColumn in model.Table.Columns) {

                if (tableColumn.IsPrimaryKeyField) {
                    CODE_DATA_TYPE = tableColumn.LanguageDataType;
                    extraParameters.Append(", ");
                    extraParameters.Append("WebUIHelper.Get");
                    extraParameters.Append(CODE_DATA_TYPE);
                    extraParameters.Append("(hdn");
                    extraParameters.Append(tableColumn.CodePropertyName);
                    extraParameters.Append("Original.Value)");
                }
            }

            tw.Write("					");
            tw.Write(daoInstanceVariableName);
            tw.Write(".Update");
            tw.Write(model.ClassName);
            tw.Write("(");
            tw.Write(modelInstanceVariableName + extraParameters.ToString());
            tw.WriteLine(");");

        } else {

            tw.Write("					");
            tw.Write(daoInstanceVariableName);
            tw.Write(".Update");
            tw.Write(model.ClassName);
            tw.Write("(");
            tw.Write(modelInstanceVariableName);
            tw.WriteLine(");");

        }

        tw.WriteLine("				}");
        tw.WriteLine("			}");
        tw.WriteLine("			finally");
        tw.WriteLine("			{");
        tw.WriteLine("				dbManager.CloseConnection();");
        tw.WriteLine("			}");
        tw.WriteLine("");
        // The redirect comes after the finally block, so the connection is closed first, and the
        // target always passes through GetFinishUrl.
        tw.WriteLine("			Response.Redirect(GetFinishUrl());");
        tw.WriteLine("		}");

        tw.WriteLine("");
        tw.WriteLine("		private void btnCancel_Click(System.Object sender, System.EventArgs e)");
        tw.WriteLine("		{");
        tw.WriteLine("			Response.Redirect(GetFinishUrl());");
        tw.WriteLine("		}");
        tw.WriteLine("");

        // Redirects go only to relative paths or to http/https URLs on the request's own host;
        // anything else returns LIST_PAGE.
        tw.WriteLine("		private string GetFinishUrl()");
        tw.WriteLine("		{");
        tw.WriteLine("			string url = hdnFinishUrl.Value;");
        // The escapes produce the literals "//", "/\\" and "\\" in the output, matching values
        // that begin with //, /\ or \; such values, like empty ones, go straight to LIST_PAGE
        // before any URI parsing.
        tw.WriteLine("			if (String.IsNullOrEmpty(url) || url.StartsWith(\"//\") || url.StartsWith(\"/\\\\\") || url.StartsWith(\"\\\\\"))");
        tw.WriteLine("			{");
        tw.WriteLine("				return LIST_PAGE;");
        tw.WriteLine("			}");
        tw.WriteLine("			Uri relativeUrl;");
        tw.WriteLine("			if (Uri.TryCreate(url, UriKind.Relative, out relativeUrl))");
        tw.WriteLine("			{");
        tw.WriteLine("				return url;");
        tw.WriteLine("			}");
        tw.WriteLine("			Uri absoluteUrl;");
        // An absolute URL is kept only when its scheme is http or https and its host equals
        // Request.Url.Host ignoring case, so a URL on any other host falls through to LIST_PAGE.
        tw.WriteLine("			if (Uri.TryCreate(url, UriKind.Absolute, out absoluteUrl)");
        tw.WriteLine("				&& (absoluteUrl.Scheme == Uri.UriSchemeHttp || absoluteUrl.Scheme == Uri.UriSchemeHttps)");
        tw.WriteLine("				&& String.Equals(absoluteUrl.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase))");
        tw.WriteLine("			{");
        tw.WriteLine("				return url;");
        tw.WriteLine("			}");
        tw.WriteLine("			return LIST_PAGE;");
        tw.WriteLine("		}");
        tw.WriteLine("");

        ////////////////////////////////////////////////////////////////////////
        //
        // Custom Code
        //
        ////////////////////////////////////////////////////////////////////////

        tw.WriteLine(SourceCutter.FileHelper.WriteUserCodeSection(
            "Custom Code", model.ProgrammingLanguage, app));


        tw.WriteLine("	}");

        if (project.DefaultNamespace != null || asp.AddEditNamespace != null) {
            tw.WriteLine("}");
        }


    } finally {
        // Closing the writer flushes its buffered text, so the end of the file reaches disk even
        // when generation stopped early.
        tw.Close();
    }
}
}
