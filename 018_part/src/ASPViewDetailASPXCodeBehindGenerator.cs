/*
 * Generates a VB.NET code-behind class for a read-only detail page from table metadata and writes
 * it to outputFilePath one line at a time. Hand-written sections are read from the existing file
 * before it is overwritten, and they are written back at the custom imports, member and code
 * points. In the generated class, Page_Load reads key values from the query string and calls a
 * Load...Information sub. That sub finds the record through the DAO and fills a label or hidden
 * field for each visible column, and the list link sends the user to a finish URL or to the list
 * page. Master-page projects get a partial page class with protected handlers, while other
 * projects get a designer region that declares the controls.
 */
using System;
using System.Collections;
using System.IO;
using SourceCutter;
using SourceCutter.Generators;
using SourceCutter.Models;

/// <summary>
/// Writes the VB.NET code-behind file for a read-only detail page of a table.
/// </summary>
public class ASPViewDetailASPXCodeBehindGenerator : IAspUserInterfaceCodeGenerator
{
    public ASPViewDetailASPXCodeBehindGenerator()
    {
    }

    /// <summary>
    /// Does all of its work in one pass, using the model and DAO as ClassDefinition for their class
    /// and instance variable names. The order of writes is the order of the generated file, so
    /// moving a block moves it in the output too.
    /// </summary>
    public void generateCode(ModelParams model, DaoParams dao, AspParams asp, string outputFilePath, SourceCutterProject project, SourceCutterApplication app)
    {
        // This must run before the StreamWriter below opens the same path, because opening it
        // replaces the existing file; in the other order the user code sections would already be
        // gone.
        app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);
        // The finally block closes this writer even if generation throws midway, which can leave a
        // partly written file behind.
        StreamWriter writer = new StreamWriter(outputFilePath);
        try
        {
            ClassDefinition modelClass = (ClassDefinition)model;
            ClassDefinition daoClass = (ClassDefinition)dao;
            // Used only for the lnkList_Click handler; master-page projects get a Protected
            // handler and the others a Private one.
            string handlerAccess = project.IsMasterPageUsed ? "Protected" : "Private";
            string daoVariable = daoClass.InstanceVariableName;
            string modelVariable = modelClass.InstanceVariableName;
            string dataType;
            // Set while the constants are written and read later to decide whether any lookup
            // functions are needed at all.
            bool hasLookup = false;

            // imports, skipping the page's own namespace and duplicates
            Hashtable namespaces = new Hashtable();
            // The page's own namespace goes into the table but gets no Imports line, so a model or
            // DAO namespace equal to it is not imported.
            string namespaceName = asp.ReadOnlyNamespace;
            if (namespaceName != null)
            {
                namespaces.Add(namespaceName, namespaceName);
            }
            namespaceName = NameHelper.getFullClassName(project.DefaultNamespace, modelClass.Namespace, null);
            // If the model and DAO resolve to the same namespace, only the model's check writes an
            // Imports line and the DAO's check skips it.
            if (namespaceName != null && !namespaces.ContainsKey(namespaceName))
            {
                namespaces.Add(namespaceName, namespaceName);
                writer.Write("Imports ");
                writer.WriteLine(namespaceName);
            }
            namespaceName = NameHelper.getFullClassName(project.DefaultNamespace, daoClass.Namespace, null);
            if (namespaceName != null && !namespaces.ContainsKey(namespaceName))
            {
                namespaces.Add(namespaceName, namespaceName);
                writer.Write("Imports ");
                writer.WriteLine(namespaceName);
            }
            writer.WriteLine("Imports IxlaZo.Sql");
            writer.WriteLine("Imports IxlaZo.Web");
            writer.WriteLine(FileHelper.WriteUserCodeSection("Custom Imports", model.ProgrammingLanguage, app));
            writer.WriteLine("");

            // The Namespace block is opened only when a read-only namespace is set, and the
            // matching End Namespace at the end checks the same condition.
            if (asp.ReadOnlyNamespace != null)
            {
                writer.Write("Namespace ");
                writer.WriteLine(asp.ReadOnlyNamespace);
            }
            // With a master page the class is Partial and inherits Page, so no controls are
            // declared here; without one it inherits AspTemplate and declares its controls in the
            // designer region below.
            if (project.IsMasterPageUsed)
            {
                writer.Write("\tPartial Class ");
                writer.WriteLine(asp.ReadOnlyWebPageName);
                writer.WriteLine("    \tInherits System.Web.UI.Page\t");
            }
            else
            {
                writer.Write("\tPublic Class ");
                writer.WriteLine(asp.ReadOnlyWebPageName);
                writer.WriteLine("\t\tInherits IxlaZo.Web.AspTemplate");
            }
            writer.WriteLine("");
            writer.WriteLine(FileHelper.WriteUserCodeSection("Custom Member Variables", model.ProgrammingLanguage, app));

            // constants
            writer.Write("\t\tPublic Const LIST_PAGE As String = \"");
            writer.Write(asp.ListWebPageName);
            writer.WriteLine(".aspx\"");
            writer.WriteLine("\t\tPublic Const FINISH_URL_PARAM As String = \"finishUrl\"");
            // Writes one NAME_PARAM constant per primary-key column, and its value is the column's
            // code variable name. Page_Load later builds its query-string reads from the same
            // convertCodeNameToConstantName result, so both places must keep this naming.
            foreach (TableColumn column in model.Table.Columns)
            {
                if (column.IsPrimaryKeyField)
                {
                    writer.Write("\t\tPublic Const ");
                    writer.Write(NameHelper.convertCodeNameToConstantName(column.CodeVariableName));
                    writer.Write("_PARAM As String = \"");
                    writer.Write(column.CodeVariableName);
                    writer.WriteLine("\"");
                }
                // Any one column with a lookup is enough to turn on the lookup function section.
                if (column.Lookup != null)
                {
                    hasLookup = true;
                }
            }

            // designer region for pages without master pages
            if (!project.IsMasterPageUsed)
            {
                // The designer region declares the fields that Load...Information and the link
                // handler refer to by name, so renaming a control here means renaming it in the
                // code written below too.
                writer.WriteLine("");
                writer.WriteLine("#Region \" Web Form Designer Generated Code \"");
                writer.WriteLine("");
                writer.WriteLine("\t\t'This call is required by the Web Form Designer.");
                writer.WriteLine("    \t\t<System.Diagnostics.DebuggerStepThrough()> Private Sub InitializeComponent()");
                writer.WriteLine("");
                writer.WriteLine("    \t\tEnd Sub");
                writer.WriteLine("");
                writer.WriteLine("\t\tProtected WithEvents hdnFinishUrl As System.Web.UI.HtmlControls.HtmlInputHidden");
                writer.WriteLine("\t\tProtected WithEvents lnkList As System.Web.UI.WebControls.LinkButton");
                // IsHiddenInView is checked first, so a column hidden in the view gets only an hdn
                // field. A shown column gets two labels, lbl plus the property name and lbl plus
                // the property name plus Value.
                foreach (TableColumn column in model.Table.Columns)
                {
                    dataType = column.LanguageDataType;
                    if (column.IsHiddenInView)
                    {
                        writer.Write("\t\tProtected WithEvents hdn");
                        writer.Write(column.CodePropertyName);
                        writer.WriteLine(" As System.Web.UI.HtmlControls.HtmlInputHidden");
                    }
                    else if (column.IsInView)
                    {
                        writer.Write("\t\tProtected WithEvents lbl");
                        writer.Write(column.CodePropertyName);
                        writer.WriteLine(" As System.Web.UI.WebControls.Label");
                        writer.Write("\t\tProtected WithEvents lbl");
                        writer.Write(column.CodePropertyName);
                        writer.WriteLine("Value As System.Web.UI.WebControls.Label");
                    }
                }
                writer.WriteLine("");
                writer.WriteLine("\t\t'NOTE: The following placeholder declaration is required by the Web Form Designer.");
                writer.WriteLine("\t\t'Do not delete or move it.");
                writer.WriteLine("\t\tPrivate designerPlaceholderDeclaration As System.Object");
                writer.WriteLine("");
                // This Init handler only calls the empty InitializeComponent, which keeps the
                // layout the Web Form Designer expects.
                writer.WriteLine("\t\tPrivate Sub Page_Init(ByVal sender As System.Object, ByVal e As System.EventArgs) Handles MyBase.Init");
                writer.WriteLine("\t\t\t'CODEGEN: This method call is required by the Web Form Designer");
                writer.WriteLine("\t\t\t'Do not modify it using the code editor.");
                writer.WriteLine("\t\t\tInitializeComponent()");
                writer.WriteLine("\t\tEnd Sub");
                writer.WriteLine("");
                writer.WriteLine("#End Region");
            }
            writer.WriteLine("");

            // Page_Load
            if (project.IsMasterPageUsed)
            {
                // Master-page pages handle Me.Load and are Protected, while template pages handle
                // MyBase.Load and are Private, matching the class headers written above.
                writer.WriteLine("\t\tProtected Sub Page_Load(ByVal sender As Object, ByVal e As System.EventArgs) Handles Me.Load");
            }
            else
            {
                writer.WriteLine("\t\tPrivate Sub Page_Load(ByVal sender As System.Object, ByVal e As System.EventArgs) Handles MyBase.Load");
            }
            // The generated code keeps the finishUrl query parameter in the hidden field, or
            // LIST_PAGE if the parameter is absent, so the value is still there when lnkList posts
            // back.
            writer.WriteLine("\t\t\tDim finishUrl As String");
            writer.WriteLine("            finishUrl = RequestHelper.getStringParameter(Request, FINISH_URL_PARAM)");
            writer.WriteLine("            If Not finishUrl Is Nothing Then");
            writer.WriteLine("                hdnFinishUrl.Value = finishUrl");
            writer.WriteLine("            Else");
            writer.WriteLine("                hdnFinishUrl.Value = LIST_PAGE");
            writer.WriteLine("            End If");
            writer.WriteLine("\t\t\t");
            writer.Write("\t\t\t'Retrieve the existing ");
            writer.Write(modelClass.ClassName);
            writer.WriteLine(" for viewing.");

            // Builds one conversion expression per key column, in column order and separated by
            // commas. With key constants A (Integer) and B (Guid) the result is
            // "CType(Request.QueryString.Item(A_PARAM), Integer), New
            // Guid(Request.QueryString.Item(B_PARAM))".
            string primaryKeyArguments = string.Empty;
            // The first key column adds no leading comma; each later one adds ", " before its
            // expression.
            bool isFirstKey = true;
            foreach (TableColumn column in model.Table.Columns)
            {
                dataType = column.LanguageDataType;
                if (column.IsPrimaryKeyField)
                {
                    if (isFirstKey)
                    {
                        isFirstKey = false;
                    }
                    else
                    {
                        primaryKeyArguments += ", ";
                    }
                    string parameterConstant = NameHelper.convertCodeNameToConstantName(column.CodeVariableName);
                    // VB has no intrinsic CType conversion from String to Guid, so Guid keys are
                    // built with the Guid constructor from the query-string text.
                    if (dataType == "Guid")
                    {
                        primaryKeyArguments += "New Guid(Request.QueryString.Item(" + parameterConstant + "_PARAM))";
                    }
                    else
                    {
                        primaryKeyArguments += "CType(Request.QueryString.Item(" + parameterConstant + "_PARAM), " + dataType + ")";
                    }
                }
            }
            writer.WriteLine("");
            // These arguments are positional against the parameters that
            // getPrimaryKeyFunctionParameter writes for Load...Information below, so both must
            // list the key columns in the same order.
            writer.Write("\t\t\tLoad");
            writer.Write(modelClass.ClassName);
            writer.Write("Information(");
            writer.Write(primaryKeyArguments);
            writer.WriteLine(")");
            writer.WriteLine("\t\tEnd Sub");
            writer.WriteLine("");

            // lookup functions
            if (hasLookup)
            {
                // Keyed by lookup class name, so two columns that look up the same class produce
                // only one Get...Lookup function.
                Hashtable lookupFunctions = new Hashtable();
                foreach (TableColumn column in model.Table.Columns)
                {
                    if (column.Lookup != null && !lookupFunctions.ContainsKey(column.Lookup.Model.ClassName))
                    {
                        lookupFunctions.Add(column.Lookup.Model.ClassName, null);
                        dataType = column.LanguageDataType;
                        ClassDefinition lookupModel = (ClassDefinition)column.Lookup.Model;
                        ClassDefinition lookupDao = (ClassDefinition)column.Lookup.Dao;
                        // One function is written per lookup class and named after it; columns
                        // that look up the same class share it.
                        writer.Write("\t\tPrivate Function Get");
                        writer.Write(lookupModel.ClassName);
                        writer.Write("Lookup(ByVal dbManager As DatabaseManager, ");
                        // The parameters come from the lookup table's primary key, and the body
                        // passes the matching parameter names to the lookup DAO's Find method.
                        writer.Write(column.Lookup.Model.Table.getPrimaryKeyFunctionParameter(model.DatabaseInfo));
                        writer.WriteLine(") As String");
                        writer.Write("\t\t\tDim ");
                        writer.Write(lookupDao.InstanceVariableName);
                        writer.Write(" As New ");
                        writer.Write(lookupDao.ClassName);
                        writer.WriteLine("(dbManager)");
                        writer.Write("\t\t\tDim ");
                        writer.Write(lookupModel.InstanceVariableName);
                        writer.Write(" As ");
                        writer.WriteLine(lookupModel.ClassName);
                        writer.WriteLine("");
                        writer.Write("\t\t\t");
                        writer.Write(lookupModel.InstanceVariableName);
                        writer.Write(" = ");
                        writer.Write(lookupDao.InstanceVariableName);
                        writer.Write(".Find");
                        writer.Write(lookupModel.ClassName);
                        writer.Write("(");
                        writer.Write(column.Lookup.Model.Table.getPrimaryKeyFunctionParameterNames());
                        writer.WriteLine(")");
                        writer.WriteLine("");
                        // When no lookup record is found the function returns an empty string, so
                        // the label shows nothing instead of failing.
                        writer.Write("\t\t\tIf Not ");
                        writer.Write(lookupModel.InstanceVariableName);
                        writer.WriteLine(" Is Nothing Then");
                        writer.Write("\t\t\t\tReturn CStr(");
                        writer.Write(lookupModel.InstanceVariableName);
                        writer.Write(".");
                        // The text field comes from the first column that referenced this lookup
                        // class, and later columns that share the function use it too.
                        writer.Write(column.LookupTextField);
                        writer.WriteLine(")");
                        writer.WriteLine("\t\t\tElse");
                        writer.WriteLine("\t\t\t\tReturn \"\"");
                        writer.WriteLine("\t\t\tEnd If");
                        writer.WriteLine("\t\tEnd Function");
                        writer.WriteLine("");
                    }
                }
            }

            // Load...Information
            writer.Write("\t\tPrivate Sub Load");
            writer.Write(modelClass.ClassName);
            writer.Write("Information(");
            writer.Write(model.Table.getPrimaryKeyFunctionParameter(model.DatabaseInfo));
            writer.WriteLine(")");
            // One DatabaseManager is created for the whole load and passed to every lookup
            // function, and the Finally block written further down closes its connection.
            writer.WriteLine("\t\t\tDim dbManager As New DatabaseManager");
            writer.WriteLine("");
            writer.WriteLine("\t\t\tTry");
            writer.Write("\t\t\t\tDim ");
            writer.Write(daoVariable);
            writer.Write(" As New ");
            writer.Write(daoClass.ClassName);
            writer.WriteLine("(dbManager)");
            writer.Write("\t\t\t\tDim ");
            writer.Write(modelVariable);
            writer.Write(" As ");
            writer.Write(modelClass.ClassName);
            writer.WriteLine("\t\t\t");
            writer.WriteLine("\t\t\t");
            writer.Write("\t\t\t\t");
            writer.Write(modelVariable);
            writer.Write(" = ");
            writer.Write(daoVariable);
            writer.Write(".Find");
            writer.Write(modelClass.ClassName);
            writer.Write("(");
            writer.Write(model.Table.getPrimaryKeyFunctionParameterNames());
            writer.WriteLine(")");
            writer.WriteLine("");

            // Only columns with IsInView are filled. For each one the branches are tried in order:
            // hidden field, lookup, boolean, String, then every other type.
            foreach (TableColumn column in model.Table.Columns)
            {
                if (!column.IsInView)
                {
                    continue;
                }
                dataType = column.LanguageDataType;
                // Nullable types other than String are wrapped in an If Not ... Is Nothing guard.
                // String columns are not guarded, so a Nothing string goes straight to CStr or
                // HtmlEncode.
                bool isNullable = DotNetHelper.IsNullableType(dataType);
                if (isNullable && dataType != "String")
                {
                    writer.Write("\t\t\t\tIf Not ");
                    writer.Write(modelVariable);
                    writer.Write(".");
                    writer.Write(column.CodePropertyName);
                    writer.WriteLine(" Is Nothing Then");
                }
                if (column.IsHiddenInView)
                {
                    writer.Write("\t\t\t\t\thdn");
                    writer.Write(column.CodePropertyName);
                    writer.Write(".Value = ");
                    // Non-nullable values and strings are converted with CStr; other nullable ones
                    // are already inside the Nothing guard and use ToString().
                    writer.Write((isNullable && dataType != "String" ? "" : "CStr(") + modelVariable);
                    writer.Write(".");
                    writer.WriteLine(column.CodePropertyName + (isNullable && dataType != "String" ? ".ToString()" : ")"));
                }
                else if (column.Lookup != null)
                {
                    ClassDefinition lookupModel = (ClassDefinition)column.Lookup.Model;
                    // A single-field key is passed straight to the lookup function; a multi-field
                    // key is first wrapped in a lookup model instance built from the column's
                    // value as its combined key, and its key properties are passed as arguments.
                    if (column.Lookup.Model.Table.IsSingleFieldKey)
                    {
                        writer.Write("\t\t\t\t\tlbl");
                        writer.Write(column.CodePropertyName);
                        writer.Write("Value.Text = Server.HtmlEncode(Get");
                        writer.Write(lookupModel.ClassName);
                        writer.Write("Lookup(dbManager, ");
                        writer.Write(modelVariable);
                        writer.Write(".");
                        // Nullable non-String keys are unwrapped with .Value so the lookup
                        // function receives the underlying value; the guard above has already
                        // ruled out Nothing.
                        writer.Write(column.CodePropertyName + (isNullable && dataType != "String" && dataType != "string" ? ".Value" : ""));
                        writer.WriteLine("))");
                    }
                    else
                    {
                        writer.Write("\t\t\t\t\tDim ");
                        writer.Write(lookupModel.InstanceVariableName);
                        writer.Write(" As New ");
                        writer.Write(lookupModel.ClassName);
                        // The composite key is first turned into a lookup model from the column's
                        // value as text, and then getPrimaryKeyFunctionParameterForInstance reads
                        // that instance's key properties as the function arguments.
                        writer.Write("(" + (isNullable && dataType != "String" ? "" : "CStr(") + modelVariable);
                        writer.Write(".");
                        writer.WriteLine(column.CodePropertyName + (isNullable && dataType != "String" ? ".ToString())" : "))"));
                        writer.Write("\t\t\t\t\tlbl");
                        writer.Write(column.CodePropertyName);
                        writer.Write("Value.Text = Server.HtmlEncode(Get");
                        writer.Write(lookupModel.ClassName);
                        writer.Write("Lookup(dbManager, ");
                        writer.Write(column.Lookup.Model.Table.getPrimaryKeyFunctionParameterForInstance(model.DatabaseInfo, lookupModel.InstanceVariableName));
                        writer.WriteLine("))");
                    }
                }
                else if (DotNetHelper.IsBooleanType(dataType))
                {
                    writer.Write("\t\t\t\t\tlbl");
                    writer.Write(column.CodePropertyName);
                    // Booleans are shown as "Yes" or "No" through IIf, with .Value added for
                    // nullable columns.
                    writer.Write("Value.Text = CStr(IIf(");
                    writer.Write(modelVariable);
                    writer.Write(".");
                    writer.Write(column.CodePropertyName);
                    writer.Write(isNullable ? ".Value" : "");
                    writer.WriteLine(", \"Yes\", \"No\"))");
                }
                else if (dataType == "String")
                {
                    // String values are HTML-encoded before they go into the label, as lookup text
                    // is too.
                    writer.Write("\t\t\t\tlbl");
                    writer.Write(column.CodePropertyName);
                    writer.Write("Value.Text = Server.HtmlEncode(");
                    writer.Write(modelVariable);
                    writer.Write(".");
                    writer.Write(column.CodePropertyName);
                    writer.WriteLine(")");
                }
                else
                {
                    // Dates use ToShortDateString and all other types ToString; these results are
                    // not HTML-encoded.
                    writer.Write("\t\t\t\t\tlbl");
                    writer.Write(column.CodePropertyName);
                    writer.Write("Value.Text = ");
                    writer.Write(modelVariable);
                    writer.Write(".");
                    writer.Write(column.CodePropertyName);
                    writer.Write(".");
                    writer.WriteLine(DotNetHelper.IsDateType(dataType) ? "ToShortDateString()" : "ToString()");
                }
                // Closes the guard opened for this column, so this test must stay the same as the
                // one that opened it.
                if (isNullable && dataType != "String")
                {
                    writer.WriteLine("\t\t\t\tEnd If");
                }
            }
            // The generated Finally closes the connection whether the Find call or any label
            // assignment succeeds or throws.
            writer.WriteLine("\t\t\tFinally");
            writer.WriteLine("\t\t\t\tdbManager.CloseConnection()");
            writer.WriteLine("\t\t\tEnd Try");
            writer.WriteLine("\t\tEnd Sub");
            writer.WriteLine("");

            // list link
            writer.Write("\t\t");
            writer.Write(handlerAccess);
            writer.WriteLine(" Sub lnkList_Click(ByVal sender As System.Object, ByVal e As System.EventArgs) Handles lnkList.Click");
            // The generated handler resolves hdnFinishUrl against the current request URL, so a
            // relative value such as "Orders.aspx?id=3" becomes a full address on the same site.
            writer.WriteLine("\t\t\tDim finishUri As Uri = Nothing");
            // The redirect goes to the resolved URL only if it parses, uses http or https, and has
            // the same authority as the request, compared case-insensitively. A URL on another
            // host, or one that does not parse, falls back to LIST_PAGE.
            writer.WriteLine("\t\t\tIf Uri.TryCreate(Request.Url, hdnFinishUrl.Value, finishUri) AndAlso (finishUri.Scheme = Uri.UriSchemeHttp OrElse finishUri.Scheme = Uri.UriSchemeHttps) AndAlso String.Equals(finishUri.Authority, Request.Url.Authority, StringComparison.OrdinalIgnoreCase) Then");
            writer.WriteLine("\t\t\t\tResponse.Redirect(finishUri.AbsoluteUri)");
            writer.WriteLine("\t\t\tElse");
            writer.WriteLine("\t\t\t\tResponse.Redirect(LIST_PAGE)");
            writer.WriteLine("\t\t\tEnd If");
            writer.WriteLine("\t\tEnd Sub");
            writer.WriteLine("");
            // Restores any hand-written code inside the class, after all generated members and
            // before End Class.
            writer.WriteLine(FileHelper.WriteUserCodeSection("Custom Code", model.ProgrammingLanguage, app));
            writer.WriteLine("\tEnd Class");
            if (asp.ReadOnlyNamespace != null)
            {
                writer.WriteLine("End Namespace");
            }
        }
        finally
        {
            // Closing the writer flushes the buffered text to the file; without it the end of the
            // generated class could be missing.
            writer.Close();
        }
    }
}
