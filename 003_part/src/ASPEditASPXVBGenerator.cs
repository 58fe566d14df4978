/*
 * Generates the VB.NET code-behind for an ASP.NET add/edit user control bound to one table model,
 * writing it directly to outputFilePath. Existing user code sections are read from that file
 * first, and then imports, namespace, class, constants, control declarations and methods are
 * written in one fixed sequence. In the emitted class, Load...Information fills the controls from
 * a model, Get...FromControls reads them back into a new model, and Save calls add or update
 * depending on the hidden hdnAddMode field. Each column is classified in the same order everywhere
 * (hidden, then lookup, then boolean, otherwise text), so the control prefixes hdn, ddl, cb and tb
 * match between the declarations and the code that uses them.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Text;

using SourceCutter;
using SourceCutter.Generators;
using SourceCutter.Models;

/// <summary>
/// Implements IAspUserInterfaceCodeGenerator and holds no state of its own; everything comes from
/// the parameters passed to generateCode.
/// </summary>
public class ASPEditASPXVBGenerator: IAspUserInterfaceCodeGenerator
{
  /// <summary>
  /// The emitted VB text is built only from the model's table columns, the DAO's names and flags,
  /// and the page names in asp; app carries the preserved user code sections into every
  /// WriteUserCodeSection call.
  /// </summary>
  public void generateCode (ModelParams model, DaoParams dao, AspParams asp, string outputFilePath, SourceCutterProject project, SourceCutterApplication app)
  {
    // This must run before the StreamWriter is created, because new StreamWriter(path) overwrites
    // the existing file and its user code would otherwise be lost before it is read.
    app.ExistingUserCodeSections = FileHelper.GetUserCodeSections (outputFilePath, model.ProgrammingLanguage);  
    StreamWriter writer = new StreamWriter (outputFilePath);
    // The finally block closes the writer even if generation throws, which leaves a partly written
    // file rather than an open handle.
    try
    {

      string daoName = dao.InstanceVariableName;
      string modelName = model.InstanceVariableName;
      
      // Only controlType is initialised here; typeName is assigned at the top of each column loop
      // before it is read.
      string typeName, controlType = null;
      
      // Set while the constants are written, and read later to decide whether InitForm is called
      // and emitted, so it must be computed before the Page_Init section.
      bool lookupFields = false;

      //==========================================================================
      // Custom Imports
      //==========================================================================

      Hashtable namespaces = new Hashtable ();
      // The namespaces table only de-duplicates Imports lines; its values are never read.
      string fullClassName;

      fullClassName = asp.AddEditNamespace;
      // The page's own namespace is recorded without an Imports line because the class is declared
      // inside it; model or DAO namespaces equal to it are then skipped.
      if (fullClassName != null)
      {
        namespaces.Add (fullClassName, fullClassName);
      }

      // A null result means the model needs no import. A namespace already seen, such as a model
      // namespace equal to AddEditNamespace, is also skipped.
      fullClassName = NameHelper.getFullClassName (project.DefaultNamespace, model.Namespace, null);
      if (fullClassName != null && !namespaces.ContainsKey (fullClassName))
      {
        namespaces.Add (fullClassName, fullClassName);
        writer.Write ("Imports ");
        writer.WriteLine (fullClassName);
      }

      // The DAO namespace is skipped when it equals the page or model namespace, so the file never
      // gets a duplicate Imports line.
      fullClassName = NameHelper.getFullClassName (project.DefaultNamespace, dao.Namespace, null);
      if (fullClassName != null && !namespaces.ContainsKey (fullClassName))
      {
        namespaces.Add (fullClassName, fullClassName);
        writer.Write ("Imports ");
        writer.WriteLine (fullClassName);
      }

      // These two imports are written for every page regardless of the model.
      writer.WriteLine ("Imports IxlaZo.Sql");
      writer.WriteLine ("Imports IxlaZo.Web");
      // Placed after all generated imports, so user-added imports survive regeneration as a
      // separate section.
      writer.WriteLine (FileHelper.WriteUserCodeSection ("Custom Imports", model.ProgrammingLanguage, app));
      writer.WriteLine ("");

      //==========================================================================
      // Namespace
      //==========================================================================
               
      if (asp.AddEditNamespace != null)
      {
        // Opened only when AddEditNamespace is set; the matching End Namespace near the end uses
        // the same test, and the two must stay in step.
        writer.Write ("Namespace ");
        writer.WriteLine (asp.AddEditNamespace);
      }

      //==========================================================================
      // Class
      //==========================================================================
               
      writer.Write ("\tPublic Class ");
      // The generated class is a user control named after AddEditWebPageName, not a full page.
      writer.WriteLine (asp.AddEditWebPageName);
      writer.WriteLine ("\t\tInherits System.Web.UI.UserControl");
      writer.WriteLine ("");
      writer.WriteLine (FileHelper.WriteUserCodeSection ("Custom Member Variables", model.ProgrammingLanguage, app));

      //==========================================================================
      // Constant Mode Params
      //==========================================================================

      writer.Write ("\t\tPublic Const LIST_PAGE As String = \"");
      // For example, a ListWebPageName of "CustomerList" produces LIST_PAGE = "CustomerList.aspx".
      writer.Write (asp.ListWebPageName);
      writer.WriteLine (".aspx\"");

      writer.WriteLine ("\t\tPublic Const ADD_MODE_PARAM As String = \"AddMode\"");
      // Save compares hdnAddMode against this "Y" value, and the load sub writes "N", so only
      // these two values drive the add/edit choice.
      writer.WriteLine ("\t\tPublic Const ADD_MODE_TRUE As String = \"Y\"");
      
      foreach (TableColumn column in model.Table.Columns)
      {
        // Each primary key column gets one query-parameter constant; the constant name comes from
        // NameHelper, and its value is the column's CodeVariableName as written.
        if (column.IsPrimaryKeyField)
        {
          writer.Write ("\t\tPublic Const ");
          writer.Write (NameHelper.convertCodeNameToConstantName (column.CodeVariableName));
          writer.Write ("_PARAM As String = \"");
          writer.Write (column.CodeVariableName);
          writer.WriteLine ("\"");
        }

        // Any lookup column sets the flag, hidden ones included, even though InitForm later skips
        // hidden lookups. If every lookup column is hidden, InitForm is still emitted but loads
        // nothing.
        if (column.Lookup != null)
        {
          lookupFields = true;
        }
      }

      writer.WriteLine ("");

      //==========================================================================
      // Web Controls
      //==========================================================================
      
      writer.WriteLine ("#Region \" Web Form Designer Generated Code \"");
      writer.WriteLine ("");
      writer.WriteLine ("\t\t'This call is required by the Web Form Designer.");
      writer.WriteLine ("    \t<System.Diagnostics.DebuggerStepThrough()> Private Sub InitializeComponent()");
      writer.WriteLine ("");
      writer.WriteLine ("    \tEnd Sub");
      writer.WriteLine ("");

      // These two controls are always declared because LegendTitle uses fsLegend, and both the
      // load sub and Save use hdnAddMode.
      writer.WriteLine ("\t\tProtected WithEvents fsLegend As System.Web.UI.HtmlControls.HtmlGenericControl");
      writer.WriteLine ("\t\tProtected WithEvents hdnAddMode As System.Web.UI.HtmlControls.HtmlInputHidden");

      foreach (TableColumn column in model.Table.Columns)
      {
        typeName = column.LanguageDataType;

        //Hidden Primary Keys
        if (column.IsPrimaryKeyField && dao.IsPrimaryKeyUpdated)
        {
          writer.Write ("\t\tProtected WithEvents hdn");
          writer.Write (column.CodePropertyName);
          writer.WriteLine ("Original As System.Web.UI.HtmlControls.HtmlInputHidden");
        }

        // A blank line is written for every column, whether or not any control was declared for
        // it.
        writer.WriteLine ("");
        
        //Hidden Values
        if (column.IsHidden)
        {
          writer.Write ("\t\tProtected WithEvents hdn");
          writer.Write (column.CodePropertyName);
          writer.WriteLine (" As System.Web.UI.HtmlControls.HtmlInputHidden");
        }

        //Drop Down List
        else if (column.Lookup != null)
        {
          writer.Write ("\t\tProtected WithEvents lbl");
          writer.Write (column.CodePropertyName);
          writer.WriteLine (" As System.Web.UI.WebControls.Label");

          writer.Write ("\t\tProtected WithEvents ddl");
          writer.Write (column.CodePropertyName);
          writer.WriteLine (" As System.Web.UI.WebControls.DropDownList");

          // Required validators are declared only for drop-down and text box columns; checkboxes
          // never get one.
          if (column.IsRequired)
          {
            writer.Write ("\t\tProtected WithEvents rfv");
            writer.Write (column.CodePropertyName);
            writer.WriteLine (" As System.Web.UI.WebControls.RequiredFieldValidator");
          }
        }

        //Checkbox
        else if (DotNetHelper.IsBooleanType (typeName))
        {
          writer.Write ("\t\tProtected WithEvents lbl");
          writer.Write (column.CodePropertyName);
          writer.WriteLine (" As System.Web.UI.WebControls.Label");


          // Boolean columns get a label and a CheckBox, and the cb prefix here must match the load
          // and read code.
          writer.Write ("\t\tProtected WithEvents cb");
          writer.Write (column.CodePropertyName);
          writer.WriteLine (" As System.Web.UI.WebControls.CheckBox");
        }

        //Textbox
        else
        {
          writer.Write ("\t\tProtected WithEvents lbl");
          writer.Write (column.CodePropertyName);
          writer.WriteLine (" As System.Web.UI.WebControls.Label");

          writer.Write ("\t\tProtected WithEvents tb");
          writer.Write (column.CodePropertyName);
          writer.WriteLine (" As System.Web.UI.WebControls.TextBox");

          if (column.IsRequired)
          {
            writer.Write ("\t\tProtected WithEvents rfv");
            writer.Write (column.CodePropertyName);
            writer.WriteLine (" As System.Web.UI.WebControls.RequiredFieldValidator");
          }

          // Only whether a compare-validator type exists matters here; the returned type name
          // itself is not written into the declaration.
          controlType = DotNetHelper.getCompareValidatorTypeForType (typeName, model.ProgrammingLanguage);
          if (controlType != null)
          {
            writer.Write ("\t\tProtected WithEvents cv");
            writer.Write (column.CodePropertyName);
            writer.WriteLine (" As System.Web.UI.WebControls.CompareValidator");
          }
        }
      }

      writer.WriteLine ("");
      // Designer-required boilerplate, written unchanged for every page.
      writer.WriteLine ("\t\t'NOTE: The following placeholder declaration is required by the Web Form Designer.");
      writer.WriteLine ("\t\t'Do not delete or move it.");
      writer.WriteLine ("\t\tPrivate designerPlaceholderDeclaration As System.Object");

      writer.WriteLine ("");

      //==========================================================================
      // Methods
      //==========================================================================
      
      writer.WriteLine ("\t\tPrivate Sub Page_Init(ByVal sender As System.Object, ByVal e As System.EventArgs) Handles MyBase.Init");
      writer.WriteLine ("\t\t\t'CODEGEN: This method call is required by the Web Form Designer");
      writer.WriteLine ("\t\t\t'Do not modify it using the code editor.");
      writer.WriteLine ("\t\t\tInitializeComponent()");
      writer.WriteLine ("");
      // The drop-down lists are filled during Init, ahead of Page_Load, and only when at least one
      // lookup column exists.
      if (lookupFields)
      {
        writer.WriteLine ("\t\t\tInitForm()");
      }

      writer.WriteLine ("");
      // User initialisation code is placed after InitForm, so it runs once the lists are bound.
      writer.WriteLine (FileHelper.WriteUserCodeSection ("Custom Initialization", model.ProgrammingLanguage, app));
      writer.WriteLine ("\t\tEnd Sub");
      writer.WriteLine ("");
      writer.WriteLine ("#End Region");
      writer.WriteLine ("");

      // Page_Load is emitted as an empty hook, and all real loading happens through the public
      // Load methods.
      writer.WriteLine ("\t\tPrivate Sub Page_Load(ByVal sender As System.Object, ByVal e As System.EventArgs) Handles MyBase.Load");
      writer.WriteLine ("\t\t\t'Put user code to initialize the page here");
      writer.WriteLine ("\t\tEnd Sub");
      writer.WriteLine ("");
      
      //==========================================================================
      // Lookup Population
      //==========================================================================
      if (lookupFields)
      {
        // InitForm is written in four passes over the columns: declare the collections, create the
        // DAOs inside Try, fetch the lists, and bind the drop-downs after the connection is
        // closed.
        writer.WriteLine ("\t\tPrivate Sub InitForm()");
        writer.WriteLine ("\t\t\tDim dbManager as New DatabaseManager");

        // Columns that share a lookup model share its collection and DAO variables.
        Hashtable declaredVariables = new Hashtable();
        foreach (TableColumn column in model.Table.Columns)
        {
          // Collection variables are declared outside the Try so they remain in scope for the
          // binding code written after End Try.
          if (column.Lookup != null && !column.IsHidden && !declaredVariables.ContainsKey(column.Lookup.Model.CollectionClass.InstanceVariableName))
          {
            declaredVariables.Add(column.Lookup.Model.CollectionClass.InstanceVariableName, null);
            writer.Write ("\t\t\tDim ");
            writer.Write (column.Lookup.Model.CollectionClass.InstanceVariableName);
            writer.WriteLine (" As ICollection");
          }
        }

        writer.WriteLine ("");
        writer.WriteLine ("\t\t\tTry");

        foreach (TableColumn column in model.Table.Columns)
        {
          // The same table is reused to de-duplicate DAO variable names, and every DAO is
          // constructed on the single dbManager declared above.
          if (column.Lookup != null && !column.IsHidden && !declaredVariables.ContainsKey(column.Lookup.Dao.InstanceVariableName))
          {
            declaredVariables.Add(column.Lookup.Dao.InstanceVariableName, null);
            writer.Write ("\t\t\t\tDim ");
            writer.Write (column.Lookup.Dao.InstanceVariableName);
            writer.Write (" As New ");
            writer.Write (column.Lookup.Dao.ClassName);
            writer.WriteLine ("(dbManager)");
          }

         }
                      
        writer.WriteLine ("");

        foreach (TableColumn column in model.Table.Columns)
        {
          // This pass is not de-duplicated, so a shared collection is assigned once for each
          // column that uses it.
          if (column.Lookup != null && !column.IsHidden)
          {
            writer.Write ("\t\t\t\t");
            writer.Write (column.Lookup.Model.CollectionClass.InstanceVariableName);
            writer.Write (" = ");
            writer.Write (column.Lookup.Dao.InstanceVariableName);
            writer.Write (".list");
            writer.Write (column.Lookup.Model.ClassNamePlural);
            writer.WriteLine ("()");
          }
         }
                      
        // The connection is closed in Finally before binding, because binding only uses the
        // collections already fetched into memory.
        writer.WriteLine ("\t\t\tFinally");
        writer.WriteLine ("\t\t\t\tdbManager.CloseConnection()");
        writer.WriteLine ("\t\t\tEnd Try");
        writer.WriteLine ("");

        foreach (TableColumn column in model.Table.Columns)
        {
          if (column.Lookup != null && !column.IsHidden)
          {
            writer.WriteLine ("\t\t\t'Populate Drop Down List");

            // DataTextField and DataValueField are written as quoted property names taken from the
            // column's lookup settings.
            writer.Write ("\t\t\tddl");
            writer.Write (column.CodePropertyName);
            writer.Write (".DataTextField = \"");
            writer.Write (column.LookupTextField);
            writer.WriteLine ("\"");

            writer.Write ("\t\t\tddl");
            writer.Write (column.CodePropertyName);
            writer.Write (".DataValueField = \"");
            writer.Write (column.LookupValueField);
            writer.WriteLine ("\"");

            writer.Write ("\t\t\tddl");
            writer.Write (column.CodePropertyName);
            writer.Write (".DataSource = ");
            writer.WriteLine (column.Lookup.Model.CollectionClass.InstanceVariableName);

            writer.Write ("\t\t\tddl");
            writer.Write (column.CodePropertyName);
            writer.WriteLine (".DataBind()");
          }
        }

        writer.WriteLine ("\t\t\t");
        writer.WriteLine ("\t\tEnd Sub");
        writer.WriteLine ("");
      }

      //==========================================================================
      // Load Business Object
      //==========================================================================
      writer.Write ("\t\tPublic Function Load");
      writer.Write (model.ClassName);
      writer.WriteLine ("Information(ByVal dbManager As DatabaseManager, _");
      writer.Write ("\t\t\t");
      writer.Write (model.Table.getPrimaryKeyFunctionParameter (model.DatabaseInfo));
      writer.Write (") As ");
      writer.WriteLine (model.ClassName);
      writer.WriteLine ("");
      writer.Write ("\t\t\tDim ");
      writer.Write (daoName);
      writer.Write (" As New ");
      writer.Write (dao.ClassName);
      writer.WriteLine ("(dbManager)");
      writer.Write ("\t\t\tDim ");
      writer.Write (modelName);
      writer.Write (" As ");
      writer.Write (model.ClassName);
      writer.WriteLine ("\t\t\t");
      writer.WriteLine ("\t\t");
      writer.Write ("\t\t\t");
      writer.Write (modelName);
      writer.Write (" = ");
      writer.Write (daoName);
      writer.Write (".find");
      writer.Write (model.ClassName);
      writer.Write ("(");
      writer.Write (model.Table.getPrimaryKeyFunctionParameterNames ());
      writer.WriteLine (")");
      writer.WriteLine ("");
      writer.Write ("\t\t\tIf ");
      writer.Write (modelName);
      writer.WriteLine (" Is Nothing Then");
      writer.WriteLine ("\t\t\t\t'If we did not find an instance return nothing");
      writer.WriteLine ("\t\t\t\tReturn Nothing");
      writer.WriteLine ("\t\t\tEnd If");
      writer.WriteLine ("\t\t\t");
      writer.Write ("\t\t\tLoad");
      writer.Write (model.ClassName);
      writer.Write ("Information(dbManager, ");
      writer.Write (modelName);
      writer.WriteLine (")");
      writer.WriteLine ("\t\t");
      writer.Write ("\t\t\tReturn ");
      writer.WriteLine (modelName);
      writer.WriteLine ("\t\tEnd Function\t\t");

      writer.WriteLine ("");
      // This Sub overload fills the controls from an already loaded model, and the caller supplies
      // dbManager.
      writer.Write ("\t\tPublic Sub Load");
      writer.Write (model.ClassName);
      writer.WriteLine ("Information(ByVal dbManager As DatabaseManager, _");
      writer.Write ("\t\t\tByVal ");
      writer.Write (modelName);
      writer.Write (" As ");
      writer.Write (model.ClassName);
      writer.WriteLine (")");
      writer.WriteLine ("");
      writer.WriteLine ("\t\t\t'Go into edit mode if an existing item is loaded.");
      // Writing "N" puts the control into edit mode, so a later Save takes the update branch; only
      // "Y" selects add.
      writer.WriteLine ("\t\t\thdnAddMode.Value = \"N\"");
      writer.WriteLine ("");

      bool isNullType;
      string getValueSuffix;

      foreach (TableColumn column in model.Table.Columns)
      {
        typeName = column.LanguageDataType;
        isNullType = DotNetHelper.IsNullableType (typeName);
        // The value suffix is chosen per type: dates use ToShortDateString, String uses no suffix,
        // and everything else uses ToString. For example, an Integer column Age emits tbAge.Text =
        // customer.Age.ToString().
        getValueSuffix = ".ToString()";

        if (DotNetHelper.IsDateType (typeName))
        {
          getValueSuffix = ".ToShortDateString()";
        }
        else if (typeName == "String")
        {
          getValueSuffix = "";
        }
                
        //Hidden Primary Keys
        if (column.IsPrimaryKeyField && dao.IsPrimaryKeyUpdated)
        {
          // Stores the key as loaded, in the hidden field declared only when the DAO's
          // IsPrimaryKeyUpdated flag is set.
          writer.Write ("\t\t\thdn");
          writer.Write (column.CodePropertyName);
          writer.Write ("Original.Value = CStr(");
          writer.Write (modelName);
          writer.Write (".");
          writer.Write (column.CodePropertyName);
          writer.WriteLine (")");
        }

        // Nullable non-string values and all lookup values are guarded with Is Nothing. The
        // closing End If below uses the identical condition, so the two must change together.
        if ((isNullType && typeName != "String") || column.Lookup != null)
        {
          writer.Write ("\t\t\tIf Not ");
          writer.Write (modelName);
          writer.Write (".");
          writer.Write (column.CodePropertyName);
          writer.WriteLine (" Is Nothing Then");
        }

        // The hidden, lookup, boolean, else order must match the declaration section, or the
        // emitted code would refer to controls that were never declared.
        if (column.IsHidden)
        {
          writer.Write ("\t\t\t\thdn");
          writer.Write (column.CodePropertyName);
          writer.Write (".Value = ");
          writer.Write (modelName);
          writer.Write (".");
          writer.Write (column.CodePropertyName);
          writer.WriteLine (getValueSuffix);
        }
        else if (column.Lookup != null)
        {
          writer.Write ("\t\t\t\tddl");
          writer.Write (column.CodePropertyName);
          writer.Write (".SelectedValue = ");
          writer.Write (modelName);
          writer.Write (".");
          writer.Write (column.CodePropertyName);
          writer.WriteLine (getValueSuffix);
        }
        else if (DotNetHelper.IsBooleanType (typeName))
        {
          writer.Write ("\t\t\t\tcb");
          writer.Write (column.CodePropertyName);
          writer.Write (".Checked = ");
          writer.Write (modelName);
          writer.Write (".");
          writer.Write (column.CodePropertyName);
          // A nullable boolean needs .Value to produce a Boolean for Checked; this line runs
          // inside the Is Nothing guard written above.
          writer.WriteLine (isNullType ? ".Value" : "");
        }
        else
        {
          writer.Write ("\t\t\t\ttb");
          writer.Write (column.CodePropertyName);
          writer.Write (".Text = ");
          writer.Write (modelName);
          writer.Write (".");
          writer.Write (column.CodePropertyName);
          writer.WriteLine (getValueSuffix);
        }

        if ((isNullType && typeName != "String") || column.Lookup != null)
        {
          writer.WriteLine ("\t\t\tEnd If");
        }
      }

      writer.WriteLine ("");
      writer.WriteLine ("\t\tEnd Sub");
      writer.WriteLine ("");

      //==========================================================================
      // Get Values from Controls
      //==========================================================================
      writer.Write ("\t\tPublic Function Get");
      writer.Write (model.ClassName);
      writer.Write ("FromControls() As ");
      writer.WriteLine (model.ClassName);
      writer.Write ("\t\t\tDim ");
      writer.Write (modelName);
      writer.Write (" As New ");
      writer.WriteLine (model.ClassName);
      writer.WriteLine ("");

      // Each column is read back through WebUIHelper.get followed by the column's language type
      // name, converting the control's string. For example, a Decimal column Price emits
      // customer.Price = WebUIHelper.getDecimal(tbPrice.Text).
      foreach (TableColumn column in model.Table.Columns)
      {
        typeName = column.LanguageDataType;
               
        //Only get values for existing items.
        if (column.IsAutoGenerated)
        {
          writer.WriteLine ("\t\t\tIf ADD_MODE_TRUE <> hdnAddMode.Value Then");
        }
        
        if (column.IsHidden)
        {
          writer.Write ("\t\t\t");
          writer.Write (modelName);
          writer.Write (".");
          writer.Write (column.CodePropertyName);
          writer.Write (" = WebUIHelper.get");
          writer.Write (typeName);
          writer.Write ("(hdn");
          writer.Write (column.CodePropertyName);
          writer.WriteLine (".Value)");
        }
        else if (column.Lookup != null)
        {
          writer.Write ("\t\t\t");
          writer.Write (modelName);
          writer.Write (".");
          writer.Write (column.CodePropertyName);
          writer.Write (" = WebUIHelper.get");
          writer.Write (typeName);
          writer.Write ("(ddl");
          writer.Write (column.CodePropertyName);
          writer.WriteLine (".SelectedValue)");
        }
        else if (DotNetHelper.IsBooleanType (typeName))
        {
          writer.Write ("\t\t\t");
          writer.Write (modelName);
          writer.Write (".");
          writer.Write (column.CodePropertyName);
          // Checkboxes call Get (capital G) with the CheckBox control itself, while the other
          // branches pass a string value.
          writer.Write (" = WebUIHelper.Get");
          writer.Write (typeName);
          writer.Write ("(cb");
          writer.Write (column.CodePropertyName);
          writer.WriteLine (")");
        }
        else
        {
          writer.Write ("\t\t\t");
          writer.Write (modelName);
          writer.Write (".");
          writer.Write (column.CodePropertyName);
          writer.Write (" = WebUIHelper.get");
          writer.Write (typeName);
          writer.Write ("(tb");
          writer.Write (column.CodePropertyName);
          writer.WriteLine (".Text)");
        }

        if (column.IsAutoGenerated)
        {
          writer.WriteLine ("\t\t\tEnd If");
        }
      }

      writer.WriteLine ("");
      writer.Write ("\t\t\tReturn ");
      writer.WriteLine (modelName);
      writer.WriteLine ("\t\tEnd Function");
      writer.WriteLine ("");

      //==========================================================================
      // Save Business Object
      //==========================================================================
      writer.Write ("\t\tPublic Function Save(ByVal dbManager As DatabaseManager) As ");
      writer.WriteLine (model.ClassName);
      writer.Write ("\t\t\tDim ");
      writer.Write (modelName);
      writer.Write (" As ");
      writer.WriteLine (model.ClassName);
      writer.WriteLine ("");
      writer.Write ("\t\t\t");
      writer.Write (modelName);
      // The name is written with a lower-case g, while the function is declared as
      // Get...FromControls; VB names are case-insensitive, so the call still resolves.
      writer.Write (" = get");
      writer.Write (model.ClassName);
      writer.WriteLine ("FromControls()");

      writer.WriteLine ("");
      writer.Write ("\t\t\tDim ");
      writer.Write (daoName);
      writer.Write (" As New ");
      writer.Write (dao.ClassName);
      writer.WriteLine ("(dbManager)");
      writer.WriteLine ("");

      // The add branch runs only when hdnAddMode holds exactly ADD_MODE_TRUE.
      writer.WriteLine ("\t\t\tIf hdnAddMode.Value = ADD_MODE_TRUE Then");
      writer.Write ("\t\t\t\t");
      writer.Write (daoName);
      writer.Write (".add");
      writer.Write (model.ClassName);
      writer.Write ("(");
      writer.Write (modelName);
      writer.WriteLine (")");
      writer.WriteLine ("\t\t\tElse");

      StringBuilder extraWhere;
                      
      // With key updates enabled, update receives the model followed by one original key value per
      // key column, in table column order. For example, two Integer keys A and B produce
      // update...(m, WebUIHelper.getInteger(hdnAOriginal.Value),
      // WebUIHelper.getInteger(hdnBOriginal.Value)).
      if (dao.IsPrimaryKeyUpdated)
      {
        extraWhere = new StringBuilder ();
        foreach (TableColumn column in model.Table.Columns)
        {
          if (column.IsPrimaryKeyField)
          {
            typeName = column.LanguageDataType;

            extraWhere.Append (", ");
            extraWhere.Append ("WebUIHelper.get");
            extraWhere.Append (typeName);
            extraWhere.Append ("(hdn");
            extraWhere.Append (column.CodePropertyName);
            extraWhere.Append ("Original.Value)");
          }
        }

        writer.Write ("\t\t\t\t");
        writer.Write (daoName);
        writer.Write (".update");
        writer.Write (model.ClassName);

        writer.Write ("(");
        writer.Write (modelName + extraWhere.ToString ());
        writer.WriteLine (")");
      }
      else
      {
        writer.Write ("\t\t\t\t");
        writer.Write (daoName);
        writer.Write (".update");
        writer.Write (model.ClassName);
        writer.Write ("(");
        writer.Write (modelName);
        writer.WriteLine (")");
      }
      
      writer.WriteLine ("\t\t\tEnd If");
      writer.WriteLine ("");
      writer.Write ("\t\t\tReturn ");
      writer.WriteLine (modelName);
      writer.WriteLine ("\t\tEnd Function");
      
      writer.WriteLine ("");
      // LegendTitle reads and writes the fieldset legend text through fsLegend.InnerText.
      writer.WriteLine ("\t\tPublic Property LegendTitle() As String");
      writer.WriteLine ("        \tGet");
      writer.WriteLine ("            \tReturn fsLegend.InnerText");
      writer.WriteLine ("        \tEnd Get");
      writer.WriteLine ("        \tSet(ByVal Value As String)");
      writer.WriteLine ("\t            fsLegend.InnerText = Value");
      writer.WriteLine ("    \t    End Set");
      writer.WriteLine ("    \tEnd Property");
      writer.WriteLine ("");

      // The Custom Code section is the last member before End Class, so user methods are kept
      // across regeneration.
      writer.WriteLine (FileHelper.WriteUserCodeSection ("Custom Code", model.ProgrammingLanguage, app));

      writer.WriteLine ("\tEnd Class");
      if (asp.AddEditNamespace != null)
      {
        writer.WriteLine ("End Namespace");
      }
    }
    finally 
    {
      // Closing flushes the buffered text; without this call the end of the generated file could
      // be missing.
      writer.Close ();
    }
  }
}
