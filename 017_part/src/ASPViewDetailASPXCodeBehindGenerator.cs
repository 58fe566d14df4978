/*
 * Generates the C# code-behind for an ASP.NET page that shows one database record read-only.
 * generateCode writes everything in a single forward pass: the using lines, then the page class
 * with its constants and control fields. Next come a Page_Load that settles a return URL and loads
 * the record by the primary key taken from the query string, any lookup helper methods, a
 * Load…Information method that fills the labels, and a list-link handler. The flags on each table
 * column decide which pieces are written for it: primary key, lookup, hidden or in view, and data
 * type. User-edited sections are read from the existing output file before it is overwritten and
 * are written back through the application object.
 */
using System;
using System.Collections;
using SourceCutter;
using SourceCutter.Models;
using SourceCutter.Generators;
using System.IO;

/// <summary>
/// UI code generator that creates an ASPX code behind file to view details of a single record.
/// </summary>
public class ASPViewDetailASPXCodeBehindGenerator : IAspUserInterfaceCodeGenerator
{
    public ASPViewDetailASPXCodeBehindGenerator()
    {
    }

    /// <summary>
    /// Writes the whole code-behind to outputFilePath and replaces any file already there. Every
    /// flag it reads comes from model.Table.Columns, which is walked several times in its stored
    /// order. That order must stay stable because the key arguments and key parameters it produces
    /// have to line up.
    /// </summary>
    public void generateCode(ModelParams model, DaoParams dao, AspParams asp, String outputFilePath, SourceCutterProject project, SourceCutterApplication app)
    {
        // This must run before the StreamWriter below is created, because opening a StreamWriter
        // on a path truncates the file and the user code sections would be lost. The sections are
        // kept on app, which each later WriteUserCodeSection call receives.
        app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);
        StreamWriter outFile = new StreamWriter(outputFilePath);

        // The finally block closes the writer even if a helper throws partway through, so a
        // half-written file is still released.
        try
        {
            String dataType;
            String primaryKeyParams = String.Empty;
            bool hasLookupFields = false;

            outFile.WriteLine("using System;");

            String daoInstanceVariableName = dao.InstanceVariableName;
            String modelInstanceVariableName = model.InstanceVariableName;

            String fullNamespace;
            // Namespaces already in scope, keyed by full name. The page's own namespace is
            // registered first and gets no using line. The model and DAO namespaces each get a
            // using line only when they are new. For example, if model and DAO share one
            // namespace, a single using line is written.
            Hashtable existingNamespaces = new Hashtable();
            
            // register the namespace of the web page itself (no using statement needed)
            fullNamespace = NameHelper.getFullClassName(project.DefaultNamespace, asp.ReadOnlyNamespace, null);
            // getFullClassName can return null, presumably when neither part is set. In that case
            // nothing is registered and no using line is written.
            if (fullNamespace != null)
            {
                existingNamespaces.Add(fullNamespace, fullNamespace);
            }

            // add using statement that points to the correct namespace for the model (if necessary)
            fullNamespace = NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace, null);
            if (fullNamespace != null && !existingNamespaces.ContainsKey(fullNamespace))
            {
                existingNamespaces.Add(fullNamespace, fullNamespace);
                outFile.Write("using ");
                outFile.Write(fullNamespace);
                outFile.WriteLine(";");
            }

            // add using statement that points to the correct namespace for the DAO (if necessary)
            fullNamespace = NameHelper.getFullClassName(project.DefaultNamespace, dao.Namespace, null);
            if (fullNamespace != null && !existingNamespaces.ContainsKey(fullNamespace))
            {
                existingNamespaces.Add(fullNamespace, fullNamespace);
                outFile.Write("using ");
                outFile.Write(fullNamespace);
                outFile.WriteLine(";");
            }

            // These two using lines are written unconditionally, whatever the model and DAO
            // namespaces are.
            outFile.WriteLine("using IxlaZo.Sql;");
            outFile.WriteLine("using IxlaZo.Web;");

            // Placed after the generated imports so that user imports kept from a previous run are
            // written back at the same spot.
            outFile.WriteLine(FileHelper.WriteUserCodeSection("Custom Imports", model.ProgrammingLanguage, app));

            outFile.WriteLine("");

            // open namespace block
            if ((project.DefaultNamespace != null) || (asp.ReadOnlyNamespace != null))
            {
                // The same null test decides whether the closing brace is written at the end. The
                // two conditions must stay identical or the braces will not balance.
                outFile.Write("namespace ");
                outFile.WriteLine(NameHelper.getFullClassName(project.DefaultNamespace, asp.ReadOnlyNamespace, null));
                outFile.WriteLine("{");
            }

            // write the class declaration
            if (project.IsMasterPageUsed)
            {
                // With a master page the class is partial and derives from Page, and the control
                // field block further down is skipped. Without one it derives from
                // IxlaZo.Web.AspTemplate and the fields are declared here.
                outFile.Write("\tpublic partial class ");
                outFile.Write(asp.ReadOnlyWebPageName);
                outFile.WriteLine(" : System.Web.UI.Page");
            }
            else
            {
                outFile.Write("\tpublic class ");
                outFile.Write(asp.ReadOnlyWebPageName);
                outFile.WriteLine(" : IxlaZo.Web.AspTemplate");
            }

            // open class declaration block
            outFile.WriteLine("\t{");

            outFile.WriteLine(FileHelper.WriteUserCodeSection("Custom Member Variables", model.ProgrammingLanguage, app));

            // write out constants
            outFile.Write("\t\tpublic const String LIST_PAGE = \"");
            // LIST_PAGE is the list page name with ".aspx" appended. It is both the default return
            // target and the fallback redirect.
            outFile.Write(asp.ListWebPageName);
            outFile.WriteLine(".aspx\";");

            outFile.WriteLine("\t\tpublic const String FINISH_URL_PARAM = \"finishUrl\";");

            // A single pass does two jobs. It writes one query-string name constant per primary
            // key column, whose value is the column's code variable name, and it records whether
            // any column has a lookup so the lookup helpers are written later.
            foreach (TableColumn column in model.Table.Columns)
            {
                if (column.IsPrimaryKeyField)
                {
                    outFile.Write("\t\tpublic const String ");
                    outFile.Write(NameHelper.convertCodeNameToConstantName(column.CodeVariableName));
                    outFile.Write("_PARAM = \"");
                    outFile.Write(column.CodeVariableName);
                    outFile.WriteLine("\";");
                }

                if (column.Lookup != null)
                {
                    // remember that lookup methods must be written
                    hasLookupFields = true;
                }
            }

            outFile.WriteLine("");

            if (!project.IsMasterPageUsed)
            {
                // create vars for "Dynamic" views
                outFile.WriteLine("\t\tprotected System.Web.UI.HtmlControls.HtmlInputHidden hdnFinishUrl;");
                outFile.WriteLine("\t\tprotected System.Web.UI.WebControls.LinkButton lnkList;");
                // Each column gets at most one kind of field. Hidden-in-view wins and yields an
                // hdn hidden input. Otherwise in-view yields two labels, lblX for the caption and
                // lblXValue for the value. All other columns get no field.
                foreach (TableColumn column in model.Table.Columns)
                {
                    // get the data type of the property
                    dataType = column.LanguageDataType;

                    if (column.IsHiddenInView)
                    {
                        outFile.Write("\t\tprotected System.Web.UI.HtmlControls.HtmlInputHidden hdn");
                        outFile.Write(column.CodePropertyName);
                        outFile.WriteLine(";");                       
                    }
                    else if (column.IsInView)
                    {
                        outFile.Write("\t\tprotected System.Web.UI.WebControls.Label lbl");
                        outFile.Write(column.CodePropertyName);
                        outFile.WriteLine(";");

                        outFile.Write("\t\tprotected System.Web.UI.WebControls.Label lbl");
                        outFile.Write(column.CodePropertyName);
                        outFile.WriteLine("Value;");                        
                    }

                }
            }

            // The generated Page_Load keeps the requested finishUrl only when IsLocalUrl accepts
            // it and otherwise stores LIST_PAGE. It is stored in hdnFinishUrl so that
            // lnkList_Click can read it on postback.
            outFile.WriteLine("\t\tprivate void Page_Load(System.Object sender, System.EventArgs e)");
            outFile.WriteLine("\t\t{\t");

            outFile.WriteLine("\t\t\tstring finishUrl;");
            outFile.WriteLine("            finishUrl = RequestHelper.getStringParameter(Request, FINISH_URL_PARAM);");
            outFile.WriteLine("            if (IsLocalUrl(finishUrl))");
            outFile.WriteLine("\t\t\t{");
            outFile.WriteLine("                hdnFinishUrl.Value = finishUrl;");
            outFile.WriteLine("            }");
            outFile.WriteLine("\t\t\telse");
            outFile.WriteLine("\t\t\t{");
            outFile.WriteLine("                hdnFinishUrl.Value = LIST_PAGE;");
            outFile.WriteLine("            }");


            // write code to create a primary key object so we can get the existing record from the database
            outFile.Write("\t\t\t//Retrieve the existing ");
            outFile.Write(model.ClassName);
            outFile.WriteLine(" for viewing.");
            // Reset here, so the key argument list is built from scratch for the Load…Information
            // call.
            primaryKeyParams = String.Empty;

            {
                bool isFirst = true;
                bool useDefaultConstructor = false;

                // Builds the argument list for Load…Information, taking primary key columns in
                // table order. String keys pass the raw query-string value. Any other type is
                // wrapped in a Parse call. For example, a string key then an int key gives
                // "Request.QueryString[A_PARAM], int.Parse(Request.QueryString[B_PARAM])", where A
                // and B are the converted constant names.
                foreach (TableColumn column in model.Table.Columns)
                {
                    dataType = column.LanguageDataType;
                    
                    if (column.IsPrimaryKeyField)
                    {
                        // This is recomputed for every key column, so each argument is wrapped
                        // according to its own type only.
                        useDefaultConstructor = dataType == "String" || dataType == "string";

                        // add separator comma
                        if (isFirst)
                        {
                            // No comma goes before the first key argument. Every later key gets a
                            // ", " prefix.
                            isFirst = false;
                        }
                        else
                        {
                            primaryKeyParams += ", ";
                        }

                        primaryKeyParams = primaryKeyParams + (useDefaultConstructor ? "" : dataType + ".Parse(") + "Request.QueryString[" + NameHelper.convertCodeNameToConstantName(column.CodeVariableName) + "_PARAM]" + (useDefaultConstructor ? "" : ")");
                    }
                }

                outFile.WriteLine("");

                // This call's arguments follow column order. They must match, in order, the
                // parameter list that getPrimaryKeyFunctionParameter produces when
                // Load…Information itself is written further down.
                outFile.Write("\t\t\tLoad");

                outFile.Write(model.ClassName);
                outFile.Write("Information(");
                outFile.Write(primaryKeyParams);
                outFile.WriteLine(");");


                // Closes the generated Page_Load.
                outFile.WriteLine("\t\t}");
                outFile.WriteLine("");

                outFile.WriteLine("\t\t#region Web Form Designer Generated Code");
                // The generated OnInit calls InitializeComponent, which hooks Page_Load to Load
                // and lnkList_Click to lnkList.Click. Both handlers are written later in the same
                // class.
                outFile.WriteLine("\t\toverride protected void OnInit(EventArgs e)");
                outFile.WriteLine("\t\t{");
                outFile.WriteLine("\t\t\t//");
                outFile.WriteLine("\t\t\t// CODEGEN: This call is required by the ASP.NET Web Form Designer.");
                outFile.WriteLine("\t\t\t//");
                outFile.WriteLine("\t\t\tInitializeComponent();");
                outFile.WriteLine("\t\t\tbase.OnInit(e);");
                outFile.WriteLine("\t\t}");
                outFile.WriteLine("");

                outFile.WriteLine("");
                outFile.WriteLine("\t\t/// <summary>");
                outFile.WriteLine("\t\t/// Required method for Designer support - do not modify");
                outFile.WriteLine("\t\t/// the contents of this method with the code editor.");
                outFile.WriteLine("\t\t/// </summary>");
                outFile.WriteLine("\t\tprivate void InitializeComponent()");
                outFile.WriteLine("\t\t{    ");
                outFile.WriteLine("\t\t\tthis.Load += new System.EventHandler(this.Page_Load);");
                outFile.WriteLine("\t\t\tlnkList.Click += new System.EventHandler(this.lnkList_Click);");
                outFile.WriteLine("");
                outFile.WriteLine("\t\t}");
                outFile.WriteLine("\t\t#endregion");
                outFile.WriteLine("");

                // Lookup helper methods are written only when at least one column has a Lookup.
                // Each lookup class gets one Get...Lookup method, named after it, which columns
                // sharing that class share.
                if (hasLookupFields)
                {
                    // write methods to get "Lookup" values
                    Hashtable lookupMethods = new Hashtable();
                    // lookupMethods is keyed by lookup class name. Two columns that point at the
                    // same lookup model therefore share one Get…Lookup method instead of producing
                    // a duplicate.
                    foreach (TableColumn column in model.Table.Columns)
                    {
                        if (column.Lookup != null && !lookupMethods.ContainsKey(column.Lookup.Model.ClassName))
                        {
                            lookupMethods.Add(column.Lookup.Model.ClassName, null);
                            dataType = column.LanguageDataType;
                            // In this loop the flag means the column type is Nullable… or string.
                            // The generated lookup then also checks the text field for null before
                            // calling ToString on it.
                            useDefaultConstructor = dataType.StartsWith("Nullable") || dataType == "String" || dataType == "string";

                            outFile.Write("\t\tprivate String Get");
                            outFile.Write(column.Lookup.Model.ClassName);
                            outFile.Write("Lookup(DatabaseManager dbManager, ");
                            // The generated helper takes the lookup table's own key parameters,
                            // not the viewed table's.
                            outFile.Write(column.Lookup.Model.Table.getPrimaryKeyFunctionParameter(model.DatabaseInfo));
                            outFile.WriteLine(")");
                            outFile.WriteLine("\t\t{");

                            // get DAO instance for the lookup model
                            outFile.Write("\t\t\t");
                            // The lookup DAO is built on the caller's dbManager, so lookups reuse
                            // the connection that Load…Information opens and later closes.
                            outFile.Write(column.Lookup.Dao.ClassName);
                            outFile.Write(" ");
                            outFile.Write(column.Lookup.Dao.InstanceVariableName);
                            outFile.Write(" = new ");
                            outFile.Write(column.Lookup.Dao.ClassName);
                            outFile.WriteLine("(dbManager);");

                            outFile.Write("\t\t\t");
                            outFile.Write(column.Lookup.Model.ClassName);
                            outFile.Write(" ");
                            outFile.Write(column.Lookup.Model.InstanceVariableName);
                            outFile.WriteLine(";");

                            outFile.WriteLine("");

                            outFile.Write("\t\t\t");
                            outFile.Write(column.Lookup.Model.InstanceVariableName);
                            outFile.Write(" = ");
                            outFile.Write(column.Lookup.Dao.InstanceVariableName);
                            outFile.Write(".Find");
                            outFile.Write(column.Lookup.Model.ClassName);
                            outFile.Write("(");
                            outFile.Write(column.Lookup.Model.Table.getPrimaryKeyFunctionParameterNames());
                            outFile.WriteLine(");");
                            outFile.WriteLine("");

                            // The generated helper returns the lookup's text field as a string, or
                            // an empty string when no record was found or, for the nullable and
                            // string case, when the text field is null.
                            outFile.Write("\t\t\tif (");
                            outFile.Write(column.Lookup.Model.InstanceVariableName);
                            outFile.Write(" != null "); 
                            outFile.Write( !useDefaultConstructor ? "" : "&& " + column.Lookup.Model.InstanceVariableName + "." + column.LookupTextField + "!= null");
                            outFile.WriteLine(")");
                            outFile.WriteLine("\t\t\t{");

                            outFile.Write("\t\t\t\treturn ");
                            outFile.Write(column.Lookup.Model.InstanceVariableName);
                            outFile.Write(".");
                            outFile.Write(column.LookupTextField);
                            outFile.WriteLine(".ToString();");

                            outFile.WriteLine("\t\t\t}");
                            outFile.WriteLine("\t\t\telse");
                            outFile.WriteLine("\t\t\t{");


                            outFile.WriteLine("\t\t\t\treturn \"\";");
                            outFile.WriteLine("\t\t\t}");

                            outFile.WriteLine("\t\t}");
                            outFile.WriteLine("");
                        }
                    }
                }


                // write out "Retrieve" method implementation
                outFile.Write("\t\tprivate void Load");
                outFile.Write(model.ClassName);
                outFile.Write("Information(");
                outFile.Write(model.Table.getPrimaryKeyFunctionParameter(model.DatabaseInfo));
                outFile.WriteLine(")");

                outFile.WriteLine("\t\t{");

                // One DatabaseManager serves the main Find call and every Get…Lookup call made
                // below.
                outFile.WriteLine("\t\t\tDatabaseManager dbManager = new DatabaseManager();");
                outFile.WriteLine("");

                // write out try/finally block so the connection is always closed
                outFile.WriteLine("\t\t\ttry");
                outFile.WriteLine("\t\t\t{");

                outFile.Write("\t\t\t\t");
                outFile.Write(dao.ClassName);
                outFile.Write(" ");
                outFile.Write(daoInstanceVariableName);
                outFile.Write(" = new ");
                outFile.Write(dao.ClassName);
                outFile.WriteLine("(dbManager);");

                outFile.Write("\t\t\t\t");
                outFile.Write(model.ClassName);
                outFile.Write(" ");
                outFile.Write(modelInstanceVariableName);
                outFile.WriteLine(";\t\t\t");

                outFile.WriteLine("\t\t\t");

                // Loads the record through the DAO's Find method, passing the key parameter names
                // in the same order as this method's parameters.
                outFile.Write("\t\t\t\t");
                outFile.Write(modelInstanceVariableName);
                outFile.Write(" = ");
                outFile.Write(daoInstanceVariableName);
                outFile.Write(".Find");
                outFile.Write(model.ClassName);
                outFile.Write("(");
                outFile.Write(model.Table.getPrimaryKeyFunctionParameterNames());
                outFile.WriteLine(");");
                outFile.WriteLine("");

                // write out code to populate view components with object properties
                foreach (TableColumn column in model.Table.Columns)
                {
                    // get the data type of the property
                    dataType = column.LanguageDataType;

                    // For nullable types, the column's assignment is wrapped in a null test on the
                    // property. The matching closing brace is written after the per-column
                    // branches.
                    bool isNullable = DotNetHelper.IsNullableType(dataType);

                    if (isNullable)
                    {
                        outFile.Write("\t\t\t\tif (");
                        outFile.Write(modelInstanceVariableName);
                        outFile.Write(".");
                        outFile.Write(column.CodePropertyName);
                        outFile.WriteLine(" != null)");
                        outFile.WriteLine("\t\t\t\t{");
                    }

                    // The same precedence as in the field declarations applies: a hidden column
                    // fills its hdn input, and only non-hidden in-view columns fill a label.
                    if (column.IsHiddenInView)
                    {
                        outFile.Write("\t\t\t\t\thdn");
                        outFile.Write(column.CodePropertyName);
                        outFile.Write(".Value = ");
                        outFile.Write(modelInstanceVariableName);
                        outFile.Write(".");
                        outFile.Write(column.CodePropertyName);
                        outFile.WriteLine(".ToString();");
                    }
                    else if (column.IsInView)
                    {
                        outFile.Write("\t\t\t\t\t");

                        if (column.Lookup != null)
                        {
                            // A single-field key can be passed straight from the property. A
                            // composite key goes through an instance of the lookup model, built
                            // from the column's value as its combined key, and its key fields are
                            // then passed as separate arguments.
                            if (column.Lookup.Model.Table.IsSingleFieldKey)
                            {
                                // With a single-field key, the property is passed straight to the
                                // lookup. ".Value" is added for nullable non-string types so the
                                // helper receives the underlying value. For example, a nullable
                                // int property becomes "Prop.Value".
                                outFile.Write("lbl");
                                outFile.Write(column.CodePropertyName);
                                outFile.Write("Value.Text = Get");
                                outFile.Write(column.Lookup.Model.ClassName);
                                outFile.Write("Lookup(dbManager, ");
                                outFile.Write(modelInstanceVariableName);
                                outFile.Write(".");
                                outFile.Write(column.CodePropertyName + (isNullable && dataType != "String" && dataType != "string" ? ".Value" : ""));
                                outFile.WriteLine(");");
                            }
                            else
                            {
                                // With a composite key, a lookup model instance is built from the
                                // property's string form. Its key fields are then passed as
                                // separate arguments through
                                // getPrimaryKeyFunctionParameterForInstance.
                                outFile.Write(column.Lookup.Model.ClassName);
                                outFile.Write(" ");
                                outFile.Write(column.Lookup.Model.InstanceVariableName);
                                outFile.Write(" = new ");
                                outFile.Write(column.Lookup.Model.ClassName);
                                outFile.Write("(");
                                outFile.Write(modelInstanceVariableName);
                                outFile.Write(".");
                                outFile.Write(column.CodePropertyName);
                                outFile.WriteLine(".ToString());");
                                outFile.Write("\t\t\t\t\t");
                                outFile.Write("lbl");
                                outFile.Write(column.CodePropertyName);
                                outFile.Write("Value.Text = Get");
                                outFile.Write(column.Lookup.Model.ClassName);
                                outFile.Write("Lookup(dbManager, ");
                                outFile.Write(column.Lookup.Model.Table.getPrimaryKeyFunctionParameterForInstance(model.DatabaseInfo, column.Lookup.Model.InstanceVariableName));
                                outFile.WriteLine(");");
                            }

                        }
                        else if (DotNetHelper.IsBooleanType(dataType))
                        {
                            // Booleans are shown as "Yes" or "No". Nullable booleans are unwrapped
                            // with .Value, which is reached only inside the null test written
                            // above.
                            outFile.Write("lbl");
                            outFile.Write(column.CodePropertyName);
                            outFile.Write("Value.Text = ");
                            outFile.Write(modelInstanceVariableName);
                            outFile.Write(".");
                            outFile.Write(column.CodePropertyName + (isNullable ? ".Value" : ""));
                            outFile.WriteLine(" ? \"Yes\" : \"No\";");
                        }
                        else
                        {
                            outFile.Write("lbl");
                            outFile.Write(column.CodePropertyName);
                            outFile.Write("Value.Text = ");
                            outFile.Write(modelInstanceVariableName);
                            outFile.Write(".");
                            outFile.Write(column.CodePropertyName);
                            outFile.Write(".");
                            // Date types are shown with ToShortDateString, and every other type
                            // with ToString.
                            outFile.Write(DotNetHelper.IsDateType(dataType) ? "ToShortDateString()" : "ToString()");
                            outFile.WriteLine(";");
                        }
                    }

                    if (isNullable)
                    {
                        outFile.WriteLine("\t\t\t\t}");
                    }
                }

                // The generated finally block closes the connection whether Find or a lookup
                // succeeds or throws.
                outFile.WriteLine("\t\t\t}");
                outFile.WriteLine("\t\t\tfinally");
                outFile.WriteLine("\t\t\t{");
                outFile.WriteLine("\t\t\t\tdbManager.CloseConnection();");
                outFile.WriteLine("\t\t\t}");

                outFile.WriteLine("\t\t}");
                outFile.WriteLine("");

            }

            // write event handler to process the list button
            outFile.WriteLine("\t\tprivate void lnkList_Click(System.Object sender, System.EventArgs e)");
            outFile.WriteLine("\t\t{");
            outFile.WriteLine("\t\t\tResponse.Redirect(IsLocalUrl(hdnFinishUrl.Value) ? hdnFinishUrl.Value : LIST_PAGE);");
            outFile.WriteLine("\t\t}");
            outFile.WriteLine("");

            // write helper that accepts only application-relative return urls
            outFile.WriteLine("\t\tprivate static bool IsLocalUrl(string url)");
            outFile.WriteLine("\t\t{");
            outFile.WriteLine("\t\t\treturn !String.IsNullOrEmpty(url) && !url.StartsWith(\"//\") && !url.StartsWith(\"/\\\\\") && Uri.IsWellFormedUriString(url, UriKind.Relative);");
            outFile.WriteLine("\t\t}");
            outFile.WriteLine("");

            // Placed last in the class so that custom methods kept from a previous run are written
            // back after all generated members.
            outFile.WriteLine(FileHelper.WriteUserCodeSection("Custom Code", model.ProgrammingLanguage, app));

            // close class declaration block
            outFile.WriteLine("\t}");

            // close namespace block
            if ((project.DefaultNamespace != null) || (asp.ReadOnlyNamespace != null))
            {
                // Closes the namespace block opened under the same condition.
                outFile.WriteLine("}");
            }
        }
        finally
        {
            // Closing flushes the buffered output to disk. Without it the generated file may be
            // left incomplete.
            outFile.Close();
        }
    }


}
