/*
 * Writes the Java source of one servlet command class for a table model to outputFilePath,
 * emitting text line by line through a single StreamWriter. The ModelParams, DaoParams and
 * JspParams flags decide which parts appear: constants, an execute dispatcher, and methods for
 * list, view, add or edit, delete, search, paging and sorting. User-written sections are read from
 * the old file into app before the writer truncates it, and are written back at three fixed
 * places. One HashSet of names is shared by several column passes, with prefixed keys, so that no
 * generated Java method declares the same variable twice.
 */
using System;
using System.Collections.Generic;
using System.IO;

using System.Text;
using System.Collections;
using SourceCutter;
using SourceCutter.Models;
using SourceCutter.Generators;

/// <summary>
/// Holds no fields, so each generateCode call works only from its parameters. The one outside state
/// it changes is app.ExistingUserCodeSections.
/// </summary>
public class JSPRequestCommandCodeGenerator : IJspUserInterfaceCodeGenerator
{
    /// <summary>
    /// Generates the code for a class file including namespace, imports, and
    /// class.
    /// </summary>
    /// <param name="model">Top level model parameters</param>
    /// <param name="dao">DAO parameters</param>
    /// <param name="jsp">JSP generation properties</param>
    /// <param name="outputFilePath">The full file system path where the code file
    /// will be written.</param>
    /// <param name="project">The current project</param>
    /// <param name="app">The current application</param>
    public void generateCode(ModelParams model, DaoParams dao, JspParams jsp, 
        string outputFilePath, SourceCutterProject project, SourceCutterApplication app)
    {
        //Read any existing user code sections from the file
        app.ExistingUserCodeSections = 
            FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);

        //Open output file.
        StreamWriter writer = new StreamWriter(outputFilePath);
        // GetUserCodeSections runs before the StreamWriter is created because StreamWriter(path)
        // overwrites an existing file, and the user sections would be gone before they could be
        // read. The finally block closes the writer even when a model lookup throws partway
        // through, leaving the file with only the text written up to that point.
        try
        {
            //Write package line
            writer.Write("package ");
            // The package path joins the project's default namespace with jsp.CommandNamespace.
            // The same helper builds the import lines below, each followed by ".*".
            writer.Write(NameHelper.getFullClassName(project.DefaultNamespace, jsp.CommandNamespace, null));
            writer.WriteLine(";");
            writer.WriteLine("");
            
            // Stays null unless the first column pass finds a column whose Name equals
            // jsp.ListFilter. Only the list-filter branch of the generated list method reads it.
            TableColumn dateColumn = null;
            
            //write imports
            writer.WriteLine("import javax.servlet.http.*;");
            writer.WriteLine("import java.util.*;");
            writer.WriteLine("import java.io.*;");
            writer.WriteLine("import com.ixlazo.servlets.*;");
            writer.WriteLine("import com.ixlazo.sql.*;");
            writer.WriteLine("import com.ixlazo.validation.*;");
            // This package is imported under the same flag that emits getSortUrl and the sort
            // method, so unsorted output leaves it out.
            if (model.IsSortingEnabled)
            {
                writer.WriteLine("import com.ixlazo.util.*;");
            }
            writer.WriteLine("import java.net.*;");
            // Needed only when the strong collection class replaces the raw Collection type in the
            // list, getPageOf and sort signatures; otherwise no generated code names that class.
            if (model.UseStrongCollections)
            {
                writer.Write("import ");
                writer.Write(NameHelper.getFullClassName(project.DefaultNamespace, model.CollectionClass.Namespace, null));
                writer.WriteLine(".*;");
            }
            // The model and DAO packages are imported so the generated code can name the model
            // class, the search class and the DAO classes without qualifying them.
            writer.Write("import ");
            writer.Write(NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace, null));
            writer.WriteLine(".*;");
            writer.Write("import ");
            writer.Write(NameHelper.getFullClassName(project.DefaultNamespace, dao.Namespace, null));
            writer.WriteLine(".*;");
            // The section name is passed together with app, which holds the sections read from the
            // old file at the start of this method. The member-variable and custom-code sections
            // follow the same pattern.
            writer.WriteLine(
                FileHelper.WriteUserCodeSection("Custom Imports", 
                model.ProgrammingLanguage, app));
            writer.WriteLine("");

            //Write the class declaration
            writer.Write("public class ");
            writer.Write(jsp.CommandClassName);
            // The generated class implements the command interface. Its execute method, written
            // below, is the entry point, and the action constants are read through that
            // interface's name.
            writer.WriteLine(" implements RazorCommand {");
            
            //Write custom member variables section
            writer.WriteLine(
                FileHelper.WriteUserCodeSection("Custom Member Variables", 
                model.ProgrammingLanguage, app));

            //Write default member variables
            string instanceVariableName = model.InstanceVariableName;
            string collectionInstanceVariableName = 
                model.CollectionClass.InstanceVariableName;
            string daoInstanceVariableName = dao.InstanceVariableName;
            // The two attribute constants are derived from the instance names. For an instance
            // name X, the constant is X's constant form plus "_ATTRIBUTE" and its value is X
            // itself. The collection name is handled the same way.
            string itemAttributeName = 
                NameHelper.convertCodeNameToConstantName(instanceVariableName) + 
                "_ATTRIBUTE";
            string itemsAttributeName = 
                NameHelper.convertCodeNameToConstantName(
                collectionInstanceVariableName) + "_ATTRIBUTE";
            
            // The two item attributes carry the single record and the record list on the request.
            // view and maintain set the first; list sets the second.
            writer.WriteLine("");
            writer.Write("\tpublic final static String ");
            writer.Write(itemAttributeName);
            writer.Write(" = \"");
            writer.Write(instanceVariableName);
            writer.WriteLine("\";");
            writer.Write("\tpublic final static String ");
            writer.Write(itemsAttributeName);
            writer.Write(" = \"");
            writer.Write(collectionInstanceVariableName);
            writer.WriteLine("\";");
            // maintain counts a POST as a save only when the save parameter equals SAVE_VALUE. Any
            // other value, including none, is treated as cancel and still redirects to the list.
            writer.WriteLine(
                "\tpublic final static String SAVE_PARAM = \"save\";");
            writer.WriteLine(
                "\tpublic final static String SAVE_VALUE = \"Save\";");
            // The same name serves as a request attribute and as a request parameter. list stores
            // the current URL under it, and getFinishUrl and redirectToList read it back as a
            // parameter.
            writer.WriteLine(
                "\tpublic final static String FINISH_URL_ATTRIBUTE = \"finishUrl\";");
            if (model.IsSortingEnabled)
            {
                writer.WriteLine(
                    "\tpublic final static String SORT_URL_ATTRIBUTE = \"sortUrl\";");
            }
            if (jsp.IncludeSearch)
            {
                // SEARCH_PARAMS names the query parameter that carries the encoded search values
                // from search to list. MATCH_ALL_PARAM feeds setMatchAll, and
                // MATCH_TYPES_ATTRIBUTE holds the two choices built in search.
                writer.WriteLine(
                    "\tpublic final static String SEARCH_PARAMS = \"searchParams\";");
                writer.WriteLine(
                    "\tpublic final static String MATCH_ALL_PARAM = \"matchAll\";");
                writer.WriteLine(
                    "\tpublic final static String MATCH_TYPES_ATTRIBUTE = \"matchTypes\";");
            }

            if (jsp.IncludePaging)
            {
                writer.WriteLine(
                    "\tpublic final static String PAGE_INDEX_PARAM = \"page\";");
                writer.WriteLine(
                    "\tpublic final static String PAGING_URL_ATTRIBUTE = \"pagingUrl\";");
                writer.WriteLine(
                    "\tpublic final static String TOTAL_ITEMS_ATTRIBUTE = \"totalItems\";");
                writer.Write(
                    "\tpublic final static int ITEMS_PER_PAGE = ");
                // jsp.ItemsPerPage is nullable. When it has no value the page size is 10, so the
                // Java line reads ITEMS_PER_PAGE = 10;.
                writer.Write(
                    (jsp.ItemsPerPage != null) ? jsp.ItemsPerPage.Value : 10);
                writer.WriteLine(";");
            }
            
            writer.WriteLine("");
            
            // This single pass both finds the list-filter column and declares two attribute
            // constants per lookup column. One names the full lookup list used by the forms; the
            // other, ending in "Map", names the dictionary used by the list. Columns that share
            // a lookup model share its constants, and below its DAO and dictionary variables.
            HashSet<string> declared = new HashSet<string>();
            foreach (TableColumn col in model.Table.Columns)
            {
                if (col.Name == jsp.ListFilter)
                {
                    dateColumn = col;
                }
                // The key in this pass is the bare collection instance name. Later passes prefix
                // their keys with "form ", "list ", "sort " or "search ". Each of those passes
                // writes into a different generated method, a separate Java scope, so a name
                // already used by one pass must not stop another from declaring its own local.
                if (col.Lookup != null && declared.Add(col.Lookup.Model.CollectionClass.InstanceVariableName))
                {
                    writer.Write("\tpublic final static String ");
                    writer.Write(NameHelper.convertCodeNameToConstantName(
                        col.Lookup.Model.CollectionClass.InstanceVariableName));
                    writer.Write("_ATTRIBUTE = \"");
                    writer.Write(col.Lookup.Model.CollectionClass.InstanceVariableName);
                    writer.WriteLine("\";");
                    writer.Write("\tpublic final static String ");
                    writer.Write(NameHelper.convertCodeNameToConstantName(
                        col.Lookup.Model.CollectionClass.InstanceVariableName));
                    writer.Write("_MAP_ATTRIBUTE = \"");
                    writer.Write(col.Lookup.Model.CollectionClass.InstanceVariableName);
                    writer.WriteLine("Map\";");
                }
            }
            
            writer.WriteLine("");
            
            // Every column gets a _PARAM constant whose value is its code variable name, used as
            // the request parameter name. When keys are updatable, key columns also get an
            // _ORIGINAL_PARAM constant. For a code variable name v, the values are "v" and
            // "vOriginal".
            foreach (TableColumn col in model.Table.Columns)
            {
                writer.Write("\tpublic final static String ");
                writer.Write(NameHelper.convertCodeNameToConstantName(
                    col.CodeVariableName));
                writer.Write("_PARAM = \"");
                writer.Write(col.CodeVariableName);
                writer.WriteLine("\";");
                if (col.IsPrimaryKeyField && dao.IsPrimaryKeyUpdated)
                {
                    writer.Write("\tpublic final static String ");
                    writer.Write(NameHelper.convertCodeNameToConstantName(
                        col.CodeVariableName));
                    writer.Write("_ORIGINAL_PARAM = \"");
                    writer.Write(col.CodeVariableName);
                    writer.WriteLine("Original\";");
                }
            }
            
            writer.WriteLine("");
            
            foreach (TableColumn col in model.Table.Columns)
            {
                // The labels come from DisplayLabel and are passed to ValidationHelper with each
                // field, so validation messages name the field by its label rather than its
                // parameter.
                writer.Write("\tpublic final static String ");
                writer.Write(NameHelper.convertCodeNameToConstantName(
                    col.CodeVariableName));
                writer.Write("_LABEL = \"");
                writer.Write(col.DisplayLabel);
                writer.WriteLine("\";");
            }
            
            writer.WriteLine("");
            // These private URLs are the forward targets wrapped in ActionResponse: MAINTAIN_URL
            // by displayMaintenance, LIST_URL by list, VIEW_URL by view and SEARCH_URL by
            // displaySearch.
            writer.Write("\tprivate final static String MAINTAIN_URL = \"");
            writer.Write(jsp.AddEditForwardUrl);
            writer.WriteLine("\";");
            writer.Write("\tprivate final static String LIST_URL = \"");
            writer.Write(jsp.ListForwardUrl);
            writer.WriteLine("\";");
            writer.Write("\tprivate final static String VIEW_URL = \"");
            writer.Write(jsp.ReadOnlyForwardUrl);
            writer.WriteLine("\";");
            if (model.IsSortingEnabled)
            {
                // The two parameter names are read by list and the sort method and stripped by
                // getSortUrl. The two current-sort attributes echo the requested sort back on the
                // request.
                writer.WriteLine(
                    "\tprivate final static String SORT_PROPERTY_PARAM = \"sort\";");
                writer.WriteLine(
                    "\tprivate final static String SORT_DIRECTION_PARAM = \"sortDirection\";");
                writer.WriteLine(
                    "\tprivate final static String CURRENT_SORT_PROPERTY_ATTRIBUTE = " + 
                    "\"currentSort\";");
                writer.WriteLine(
                    "\tprivate final static String CURRENT_SORT_DIRECTION_ATTRIBUTE " + 
                    "= \"currentSortDirection\";");
            }
            if (jsp.IncludeSearch)
            {
                writer.Write("\tprivate final static String SEARCH_URL = \"");
                writer.Write(jsp.SearchForwardUrl);
                writer.WriteLine("\";");
            }
            writer.WriteLine("");
            
            //Write constructor
            writer.Write("\tpublic ");
            writer.Write(jsp.CommandClassName);
            writer.WriteLine("() {");
            writer.WriteLine("\t}");
            writer.WriteLine("");
            
            // execute reads the action parameter and calls equals on each action constant. A
            // missing parameter (null) therefore matches no branch and ends in the final
            // exception, "Unknown action: null.". Every known action always has a branch in the
            // chain; when its flag is off, that branch throws instead of delegating.
            writer.WriteLine(
                "\tpublic ActionResponse execute(HttpServletRequest request, HttpServletResponse response)");
            writer.WriteLine(
                "        \t    throws Exception {");
            writer.WriteLine(
                "\t\tString action = request.getParameter(RazorCommand.ACTION_PARAM_NAME);");
            writer.WriteLine("");
            writer.WriteLine(
                "\t\tif (RazorCommand.LIST_ACTION.equals(action)) {");
            if (jsp.IncludeList)
            {
                writer.WriteLine("\t\t\treturn list(request, response);");
            }
            else
            {
                writer.WriteLine(
                    "\t\t\tthrow new Exception(\"List action is not supported.\");");
            }
            writer.WriteLine(
                "\t\t} else if (RazorCommand.EDIT_ACTION.equals(action)) {");
            // Edit and add both go to maintain. The boolean newItem is false for edit and true for
            // add; it chooses between update and add and decides whether an existing record is
            // loaded for display.
            if (jsp.IncludeEdit)
            {
                writer.WriteLine("\t\t\treturn maintain(request, response, false);");
            }
            else
            {
                writer.WriteLine(
                    "\t\t\tthrow new Exception(\"Edit action is not supported.\");");
            }
            writer.WriteLine(
                "\t\t} else if (RazorCommand.ADD_ACTION.equals(action)) {");
            if (jsp.IncludeAdd)
            {
                writer.WriteLine(
                    "\t\t\treturn maintain(request, response, true);");
            }
            else
            {
                writer.WriteLine(
                    "\t\t\tthrow new Exception(\"Add action is not supported.\");");
            }
            writer.WriteLine(
                "\t\t} else if (RazorCommand.DELETE_ACTION.equals(action)) {");
            if (jsp.IncludeDelete)
            {
                writer.WriteLine("\t\t\treturn delete(request, response);");
            }
            else
            {
                writer.WriteLine(
                    "\t\t\tthrow new Exception(\"Delete action is not supported.\");");
            }
            writer.WriteLine(
                "\t\t} else if (RazorCommand.VIEW_ACTION.equals(action)) {");
            if (jsp.IncludeReadOnly)
            {
                writer.WriteLine("\t\t\treturn view(request, response);");
            }
            else
            {
                writer.WriteLine(
                    "\t\t\tthrow new Exception(\"View action is not supported.\");");
            }
            writer.WriteLine(
                "\t\t} else if (RazorCommand.SEARCH_ACTION.equals(action)) {");
            if (jsp.IncludeSearch)
            {
                writer.WriteLine("\t\t\treturn search(request, response);");
            }
            else
            {
                writer.WriteLine(
                    "\t\t\tthrow new Exception(\"Search action is not supported.\");");
            }
            writer.WriteLine("\t\t} else {");
            writer.WriteLine(
                "\t\t\tthrow new Exception(\"Unknown action: \" + action + \".\");");
            writer.WriteLine("\t\t}");
            writer.WriteLine("\t}");
            writer.WriteLine("");
            writer.WriteLine("");

            //Write getXxxFromRequest Method
            writer.Write("\tprivate ");
            // get<Model>FromRequest sets every column from its _PARAM value through
            // RequestHelper.get<type>Parameter, with the method name built from LanguageDataType.
            // A column of type Integer gives getIntegerParameter; one of type int gives
            // getintParameter. RequestHelper therefore needs a method for each type name a column
            // can carry. maintain calls this only after validateParams has found no messages.
            writer.Write(model.ClassName);
            writer.Write(" get");
            writer.Write(model.ClassName);
            writer.WriteLine(
                "FromRequest(HttpServletRequest request) throws Exception {");
            writer.Write("\t\t");
            writer.Write(model.ClassName);
            writer.Write(" ");
            writer.Write(instanceVariableName);
            writer.Write(" = new ");
            writer.Write(model.ClassName);
            writer.WriteLine("();");
            writer.WriteLine("");
            foreach (TableColumn col in model.Table.Columns)
            {
                writer.Write("\t\t");
                writer.Write(instanceVariableName);
                writer.Write(".set");
                writer.Write(col.CodePropertyName);
                writer.Write("(RequestHelper.get");
                writer.Write(col.LanguageDataType);
                writer.Write("Parameter(request, ");
                writer.Write(NameHelper.convertCodeNameToConstantName(
                    col.CodeVariableName));
                writer.WriteLine("_PARAM));");
            }
            writer.WriteLine("");
            writer.Write("\t\treturn ");
            writer.Write(instanceVariableName);
            writer.WriteLine(";");
            writer.WriteLine("\t}");
            writer.WriteLine("");
            writer.WriteLine("");

            //Write validateParams Method
            writer.WriteLine(
                "\tprivate ValidationException validateParams(HttpServletRequest request) {");
            // validateParams always returns a ValidationException, which stays empty when no check
            // adds a message. maintain tests isEmpty to choose between redisplaying the form and
            // saving.
            writer.WriteLine(
                "\t\tValidationException validationException = new ValidationException();");
            writer.WriteLine("\t");
            string dataType = null;
            foreach (TableColumn col in model.Table.Columns)
            {
                dataType = col.LanguageDataType;
                
                // Validation is only emitted for String, Integer, Date and int columns. Columns of
                // any other type are set from the request in get...FromRequest without a validation check. Only
                // String checks also pass the column size as a length limit.
                if (dataType == "String")
                {
                    writer.WriteLine("\t\tvalidationException.addMessage(");
                    writer.Write(
                        "\t\t\tValidationHelper.validateString(request, ");
                    writer.Write(NameHelper.convertCodeNameToConstantName(
                        col.CodeVariableName));
                    writer.WriteLine("_PARAM,");
                    writer.Write("\t\t\t\t");
                    writer.Write(NameHelper.convertCodeNameToConstantName(
                        col.CodeVariableName));
                    writer.Write("_LABEL, ");
                    // Size is written as an integer literal, the maximum length checked for the
                    // field, and is followed by the column's required flag.
                    writer.Write(col.Size);
                    writer.Write(", ");
                    writer.Write((col.IsRequired) ? "true" : "false");
                    writer.WriteLine("));");
                }
                else if (dataType == "Integer" || dataType == "Date")
                {
                    writer.WriteLine("\t\tvalidationException.addMessage(");
                    writer.Write(
                        "\t\t\tValidationHelper.validate");
                    writer.Write(dataType);
                    writer.Write("(request, ");
                    writer.Write(NameHelper.convertCodeNameToConstantName(
                        col.CodeVariableName));
                    writer.WriteLine("_PARAM,");
                    writer.Write("\t\t\t\t");
                    writer.Write(NameHelper.convertCodeNameToConstantName(
                        col.CodeVariableName));
                    writer.Write("_LABEL, ");
                    writer.Write((col.IsRequired) ? "true" : "false");
                    writer.WriteLine("));");
                }
                else if (dataType == "int")
                {
                    // The int check takes only the parameter and the label, with no length or
                    // required argument.
                    writer.WriteLine("\t\tvalidationException.addMessage(");
                    writer.Write(
                        "\t\t\tValidationHelper.validate");
                    writer.Write(dataType);
                    writer.Write("(request, ");
                    writer.Write(NameHelper.convertCodeNameToConstantName(
                        col.CodeVariableName));
                    writer.WriteLine("_PARAM,");
                    writer.Write("\t\t\t\t");
                    writer.Write(NameHelper.convertCodeNameToConstantName(
                        col.CodeVariableName));
                    writer.WriteLine("_LABEL));");
                }
            }

            writer.WriteLine("");
            writer.WriteLine("\t\treturn validationException;");
            writer.WriteLine("\t}");
            writer.WriteLine("");

            //Write loadDetailAttributes Method
            writer.WriteLine(
                "\tprivate void loadDetailAttributes(HttpServletRequest request,");
            // loadDetailAttributes prepares what a detail page needs besides the record itself.
            // displayMaintenance and view both call it and pass their open DatabaseManager.
            writer.WriteLine(
                "\t\tHttpServletResponse response, DatabaseManager dbManager)");
            writer.WriteLine("\t\tthrows Exception {");
            writer.WriteLine("");
            // With updatable keys, the original key value must reach the update call separately
            // from the edited one. On the first edit display, maintain has already put the loaded
            // record under the item attribute, so the value comes from its getter. After a failed
            // validation no record is set, so the else branch copies the posted _ORIGINAL_PARAM
            // value as a string and keeps it across the redisplay.
            if (dao.IsPrimaryKeyUpdated)
            {
                writer.Write("\t\t");
                writer.Write(model.ClassName);
                writer.Write(" ");
                writer.Write(model.InstanceVariableName);
                writer.Write(" = (");
                writer.Write(model.ClassName);
                writer.Write(")request.getAttribute(");
                writer.Write(itemAttributeName);
                writer.WriteLine(");");
                writer.WriteLine("");
                writer.Write("\t\tif (");
                writer.Write(model.InstanceVariableName);
                writer.WriteLine(" != null) {");
                foreach (TableColumn col in model.Table.Columns)
                {
                    if (col.IsPrimaryKeyField && 
                        dao.IsPrimaryKeyUpdated)
                    {
                        writer.Write("\t\t\trequest.setAttribute(");
                        writer.Write(NameHelper.convertCodeNameToConstantName(
                            col.CodeVariableName));
                        writer.WriteLine("_ORIGINAL_PARAM,");
                        writer.Write("\t\t\t\t");
                        // BoxType receives the column type and the getter expression, because
                        // setAttribute takes an object while a key getter can return a primitive
                        // type such as int.
                        writer.Write(JavaHelper.BoxType(col.LanguageDataType, model.InstanceVariableName + ".get" + col.CodePropertyName + "()"));
                        writer.WriteLine(");");
                    }
                }
                writer.WriteLine("\t\t} else {");
                foreach (TableColumn col in model.Table.Columns)
                {
                    if (col.IsPrimaryKeyField && 
                        dao.IsPrimaryKeyUpdated)
                    {
                        writer.Write("\t\t\trequest.setAttribute(");
                        writer.Write(NameHelper.convertCodeNameToConstantName(
                            col.CodeVariableName));
                        writer.WriteLine("_ORIGINAL_PARAM,");
                        writer.Write("\t\t\t\t");
                        writer.Write(
                            "RequestHelper.getStringParameter(request, ");
                        writer.Write(NameHelper.convertCodeNameToConstantName(
                            col.CodeVariableName));
                        writer.WriteLine("_ORIGINAL_PARAM));");
                    }
                }
                writer.WriteLine("\t\t}");
            }
            writer.WriteLine("");
            
            foreach (TableColumn col in model.Table.Columns)
            {
                // Each non-hidden lookup column puts its full lookup list under its _ATTRIBUTE
                // constant. The "form " key allows only one DAO local per lookup DAO name in this
                // method, since Java forbids declaring the same local twice in one scope. A second
                // column with the same DAO relies on the attribute already set.
                if (col.Lookup != null && !col.IsHidden && declared.Add("form " + col.Lookup.Dao.InstanceVariableName))
                {
                    writer.Write("\t\t");
                    writer.Write(col.Lookup.Dao.ClassName);
                    writer.Write(" ");
                    writer.Write(col.Lookup.Dao.InstanceVariableName);
                    writer.Write(" = new ");
                    writer.Write(col.Lookup.Dao.ClassName);
                    writer.WriteLine("(dbManager);");
                    writer.Write("\t\t//Set ");
                    writer.Write(col.Lookup.Model.CollectionClass.InstanceVariableName);
                    writer.WriteLine(" attribute");
                    writer.Write("\t\trequest.setAttribute(");
                    writer.Write(NameHelper.convertCodeNameToConstantName(
                        col.Lookup.Model.CollectionClass.InstanceVariableName));
                    writer.Write("_ATTRIBUTE, ");
                    writer.Write(col.Lookup.Dao.InstanceVariableName);
                    writer.Write(".list");
                    writer.Write(col.Lookup.Model.ClassNamePlural);
                    writer.WriteLine("());");
                }
            }
            
            writer.WriteLine("");
            writer.WriteLine("\t\t//Set the action parameter as a request attribute.");
            writer.WriteLine("\t\trequest.setAttribute(RazorCommand.ACTION_PARAM_NAME,");
            writer.WriteLine(
                "\t\t\tRequestHelper.getStringParameter(request, RazorCommand.ACTION_PARAM_NAME));");
            writer.WriteLine("\t}");
            writer.WriteLine("");
            
            //Write displayMaintenance Method
            writer.WriteLine(
                "\tprivate ActionResponse displayMaintenance(HttpServletRequest request, ");
            // displayMaintenance is the only path to MAINTAIN_URL. maintain uses it both for the
            // redisplay after failed validation and for the normal display, so both get the lookup
            // lists and the finish URL.
            writer.WriteLine(
                "\t\tHttpServletResponse response, DatabaseManager dbManager)");
            writer.WriteLine("\t\tthrows Exception {");
            writer.WriteLine("");
            writer.WriteLine(
                "\t\tloadDetailAttributes(request, response, dbManager);");
            writer.WriteLine("");
            writer.WriteLine(
                "\t\trequest.setAttribute(FINISH_URL_ATTRIBUTE, getFinishUrl(request));");
            writer.WriteLine("\t\t");
            writer.WriteLine("\t\treturn new ActionResponse(MAINTAIN_URL);");
            writer.WriteLine("\t}");
            writer.WriteLine("");
            writer.WriteLine(
                "\tprivate String getFinishUrl(HttpServletRequest request) {");
            writer.WriteLine(
                "        String finishUrl = RequestHelper.getStringParameter(" +
                "request, FINISH_URL_ATTRIBUTE);");
            writer.WriteLine("");
            writer.WriteLine("        if (finishUrl == null || !isLocalUrl(finishUrl)) {");
            writer.WriteLine("            finishUrl = request.getRequestURI() +");
            writer.Write(
                "                \"?functionalArea=");
            writer.Write(instanceVariableName);
            writer.WriteLine(
                "Area&\" +");
            writer.WriteLine(
                "                RazorCommand.ACTION_PARAM_NAME + \"=\" + " +
                "RazorCommand.LIST_ACTION;");
            writer.WriteLine("        }");
            writer.WriteLine("");
            writer.WriteLine("        return finishUrl;");
            writer.WriteLine("    }");
            writer.WriteLine("\t");
            writer.WriteLine(
                "\tprivate ActionResponse view(HttpServletRequest request, HttpServletResponse response)");
            writer.WriteLine("\t\tthrows Exception {");
            writer.WriteLine("");
            writer.WriteLine("");

            //Write view Method
            writer.WriteLine("\t\tDatabaseManager dbManager = new DatabaseManager();");
            writer.WriteLine("\t\ttry {");            
            writer.Write("\t\t\t");
            writer.Write(dao.ClassName);
            writer.Write(" ");
            writer.Write(daoInstanceVariableName);
            writer.Write(" = new ");
            writer.Write(dao.ClassName);
            writer.WriteLine("(dbManager);");
            writer.WriteLine("");
            // Each key column becomes a local named by its code variable name. The find call below
            // takes its argument list from getPrimaryKeyFunctionParameterNames, which has to name
            // these same locals for the Java to compile.
            foreach (TableColumn col in model.Table.Columns)
            {
                if (col.IsPrimaryKeyField)
                {
                    writer.Write("\t\t\t");
                    writer.Write(col.LanguageDataType);
                    writer.Write(" ");
                    writer.Write(col.CodeVariableName);
                    writer.Write(" = RequestHelper.get");
                    writer.Write(col.LanguageDataType);
                    writer.Write("Parameter(request, ");
                    writer.Write(NameHelper.convertCodeNameToConstantName(
                        col.CodeVariableName));
                    writer.WriteLine("_PARAM);");
                }
            }
            writer.WriteLine("");
            writer.Write("\t\t\trequest.setAttribute(");
            writer.Write(itemAttributeName);
            writer.Write(", ");
            writer.Write(daoInstanceVariableName);
            writer.Write(".find");
            writer.Write(model.ClassName);
            writer.Write("(");
            // find<Model> receives the key locals declared just above, in the order
            // getPrimaryKeyFunctionParameterNames lists them, and its result becomes the item
            // attribute.
            writer.Write(model.Table.getPrimaryKeyFunctionParameterNames());
            writer.WriteLine("));");
            writer.WriteLine(
                "\t\t\trequest.setAttribute(FINISH_URL_ATTRIBUTE, getFinishUrl(request));");
            writer.WriteLine("");
            writer.WriteLine(
                "\t\t\tloadDetailAttributes(request, response, dbManager);");
            writer.WriteLine(
                "\t\t\treturn new ActionResponse(VIEW_URL);");
            writer.WriteLine("\t\t} finally {");
            writer.WriteLine("\t\t\tdbManager.close();");
            writer.WriteLine("\t\t}");
            writer.WriteLine("");
            writer.WriteLine("\t}");
            writer.WriteLine("");

            //Write maintain Method
            writer.WriteLine(
                "\tprivate ActionResponse maintain(HttpServletRequest request, HttpServletResponse response,");
            writer.WriteLine("\t\tboolean newItem) throws Exception {");
            writer.WriteLine("");
            writer.WriteLine("\t\tDatabaseManager dbManager = new DatabaseManager();");
            writer.WriteLine("\t\ttry {");            
            writer.Write("\t\t\t");
            writer.Write(dao.ClassName);
            writer.Write(" ");
            writer.Write(daoInstanceVariableName);
            writer.Write(" = new ");
            writer.Write(dao.ClassName);
            writer.WriteLine("(dbManager);");
            writer.WriteLine("");
            writer.WriteLine(
                "\t\t\tif (RazorCommand.POST_METHOD.equals(request.getMethod())) {");
            writer.WriteLine("\t\t\t\tString saveParamValue = RequestHelper.getStringParameter(");
            writer.WriteLine("\t\t\t\t\trequest, SAVE_PARAM);");
            writer.WriteLine("\t\t\t\t");
            writer.WriteLine("\t\t\t\t//Determine if Save or Cancel button was clicked.");
            writer.WriteLine(
                "\t\t\t\tif (SAVE_VALUE.equals(saveParamValue)) {");
            writer.WriteLine(
                "\t\t\t\t\tValidationException validationException;");
            writer.WriteLine(
                "\t\t\t\t\tvalidationException = validateParams(request);");
            writer.WriteLine("");
            writer.WriteLine(
                "\t\t\t\t\t//If there were validation exceptions redisplay the page for correction");
            writer.WriteLine(
                "\t\t\t\t\tif (!validationException.isEmpty()) {");
            writer.WriteLine(
                "\t\t\t\t\t\t//Set the validation exception on the request");
            writer.WriteLine(
                "\t\t\t\t\t\trequest.setAttribute(VALIDATION_EXCEPTION_ATTRIBUTE, " +
                "validationException);");
            writer.WriteLine(
                "\t\t\t\t\t\t//redisplay page");
            writer.WriteLine(
                "\t\t\t\t\t\treturn displayMaintenance(request, response, dbManager);");
            writer.WriteLine(
                "\t\t\t\t\t}");
            writer.WriteLine("");
            writer.Write("\t\t\t\t\t");
            // The record is built only after validateParams reports no messages, and is then
            // passed to add<Model> or update<Model>.
            writer.Write(model.ClassName);
            writer.Write(" ");
            writer.Write(instanceVariableName);
            writer.Write(" = get");
            writer.Write(model.ClassName);
            writer.WriteLine("FromRequest(request);");
            writer.WriteLine("\t");
            writer.WriteLine(
                "\t\t\t\t\tif (newItem) {");
            writer.Write("\t\t\t\t\t\t");
            writer.Write(daoInstanceVariableName);
            writer.Write(".add");
            writer.Write(model.ClassName);
            writer.Write("(");
            writer.Write(instanceVariableName);
            writer.WriteLine(");");
            writer.WriteLine(
                "\t\t\t\t\t} else {");
            string paramType;
            // With updatable keys, the update call also gets the original key values: one argument
            // per key column, in column order, each read from its _ORIGINAL_PARAM. Every entry
            // starts with ", " so it follows the instance name directly. For one Integer key
            // column k, the call becomes update<Model>(item,
            // RequestHelper.getIntegerParameter(request, K_ORIGINAL_PARAM)), where K is k's
            // constant form.
            if (dao.IsPrimaryKeyUpdated)
            {
                StringBuilder @params = new StringBuilder();
                foreach (TableColumn col in model.Table.Columns)
                {
                    if (col.IsPrimaryKeyField)
                    {
                        paramType = col.LanguageDataType;
                        @params.Append(", ");
                        @params.Append("RequestHelper.get");
                        @params.Append(paramType);
                        @params.Append("Parameter(request, ");
                        @params.Append(NameHelper.convertCodeNameToConstantName(
                            col.CodeVariableName));
                        writer.WriteLine("\t");
                        @params.Append("_ORIGINAL_PARAM)");
                    }
                }
                writer.Write("\t\t\t\t\t\t");
                writer.Write(daoInstanceVariableName);
                writer.Write(".update");
                writer.Write(model.ClassName);
                writer.Write("(");
                writer.Write(instanceVariableName + @params.ToString());
                writer.WriteLine(");");
            }
            else
            {
                writer.Write("\t\t\t\t\t\t");
                writer.Write(daoInstanceVariableName);
                writer.Write(".update");
                writer.Write(model.ClassName);
                writer.Write("(");
                writer.Write(instanceVariableName);
                writer.WriteLine(");");
            }
            writer.WriteLine("\t\t\t\t\t}");
            writer.WriteLine(
                "\t\t\t\t} // End if saveParamValue equals SAVE_VALUE");
            writer.WriteLine("\t\t\t\t");
            writer.WriteLine(
                "\t\t\t\tredirectToList(request, response, null);");
            writer.WriteLine(
                "\t\t\t\t//This will never be reached because of the redirect");
            writer.WriteLine("\t\t\t\treturn null;");
            writer.WriteLine("\t\t\t}");
            writer.WriteLine("");
            // For edit, the record is loaded by key and set as the item attribute, which also lets
            // loadDetailAttributes read the original key from it. For add, no item attribute is
            // set.
            writer.WriteLine("\t\t\tif (!newItem) {\t");
            foreach (TableColumn col in model.Table.Columns)
            {
                if (col.IsPrimaryKeyField)
                {
                    writer.Write("\t\t\t\t");
                    writer.Write(col.LanguageDataType);
                    writer.Write(" ");
                    writer.Write(col.CodeVariableName);
                    writer.Write(" = RequestHelper.get");
                    writer.Write(col.LanguageDataType);
                    writer.Write("Parameter(request, ");
                    writer.Write(NameHelper.convertCodeNameToConstantName(
                        col.CodeVariableName));
                    writer.WriteLine("_PARAM);");
                }
            }
            writer.WriteLine("");
            writer.Write("\t\t\t\trequest.setAttribute(");
            writer.Write(itemAttributeName);
            writer.Write(", ");
            writer.Write(daoInstanceVariableName);
            writer.Write(".find");
            writer.Write(model.ClassName);
            writer.Write("(");
            writer.Write(model.Table.getPrimaryKeyFunctionParameterNames());
            writer.WriteLine("));");
            writer.WriteLine("\t\t\t}");
            writer.WriteLine("");
            writer.WriteLine("");
            // Both the add and edit displays end in displayMaintenance with the still-open
            // DatabaseManager, which is closed by the finally that follows.
            writer.WriteLine(
                "\t\t\treturn displayMaintenance(request, response, dbManager);");
            writer.WriteLine("\t\t} finally {");
            writer.WriteLine("\t\t\tdbManager.close();");
            writer.WriteLine("\t\t}");
            writer.WriteLine("\t}");
            writer.WriteLine("");
            
            //Write delete Method
            writer.WriteLine("\tprivate ActionResponse delete(HttpServletRequest request, HttpServletResponse response)");
            writer.WriteLine("\t\tthrows Exception {");
            // Only a POST deletes: a followed link or an embedded request, such as one planted on
            // another site, deletes nothing.
            writer.WriteLine("\t\tif (!\"POST\".equals(request.getMethod())) {");
            writer.WriteLine("\t\t\tthrow new Exception(\"Delete requires a POST request.\");");
            writer.WriteLine("\t\t}");
            writer.WriteLine("\t\t");
            // Key values are read before the DatabaseManager exists. The delete call's argument
            // list from getPrimaryKeyFunctionParameterNames must name these locals.
            foreach (TableColumn col in model.Table.Columns)
            {
                if (col.IsPrimaryKeyField)
                {
                    writer.Write("\t\t");
                    writer.Write(col.LanguageDataType);
                    writer.Write(" ");
                    writer.Write(col.CodeVariableName);
                    writer.Write(" = RequestHelper.get");
                    writer.Write(col.LanguageDataType);
                    writer.Write("Parameter(request, ");
                    writer.Write(NameHelper.convertCodeNameToConstantName(
                        col.CodeVariableName));
                    writer.WriteLine("_PARAM);");
                }
            }
            writer.WriteLine("");
            writer.WriteLine("\t\tDatabaseManager dbManager = new DatabaseManager();");
            writer.WriteLine("");
            writer.WriteLine("\t\ttry {");            
            writer.Write("\t\t\t");
            writer.Write(dao.ClassName);
            writer.Write(" ");
            writer.Write(daoInstanceVariableName);
            writer.Write(" = new ");
            writer.Write(dao.ClassName);
            writer.WriteLine("(dbManager);");
            writer.WriteLine("");            
            writer.Write("\t\t\t");
            writer.Write(daoInstanceVariableName);
            writer.Write(".delete");
            writer.Write(model.ClassName);
            writer.Write("(");
            writer.Write(model.Table.getPrimaryKeyFunctionParameterNames());
            writer.WriteLine(");");
            writer.WriteLine("\t\t} finally {");
            writer.WriteLine("\t\t\tdbManager.close();");
            writer.WriteLine("\t\t}");
            writer.WriteLine("\t\t");
            // The redirect comes after the finally block, so the DatabaseManager is already closed
            // when the response is sent.
            writer.WriteLine("\t\tredirectToList(request, response, null);");
            writer.WriteLine(
                "\t\t//This will never be reached because of the redirect");
            writer.WriteLine("\t\treturn null;");
            writer.WriteLine("\t}");
            writer.WriteLine("");
            
            //Write redirectToList Method
            writer.WriteLine(
                "\tprivate void redirectToList(HttpServletRequest request, ");
            writer.WriteLine(
                "\t\tHttpServletResponse response, String additionalParams) throws IOException {");
            writer.WriteLine("");
            writer.WriteLine("\t\tString finishUrl = RequestHelper.getStringParameter(request, FINISH_URL_ATTRIBUTE);");
            writer.WriteLine("\t\t");
            writer.WriteLine("\t\tif (finishUrl != null && isLocalUrl(finishUrl)) {");
            writer.WriteLine("\t\t\tresponse.sendRedirect(finishUrl);");
            writer.WriteLine("\t\t} else {");
            writer.WriteLine("\t\t\tresponse.sendRedirect(request.getContextPath() +");
            writer.Write(
                "\t\t\t\t\"/controller?functionalArea=");
            writer.Write(instanceVariableName);
            writer.WriteLine("Area\" +");
            writer.WriteLine(
                "\t\t\t\t\"&action=\" + RazorCommand.LIST_ACTION + (additionalParams != null ? additionalParams : \"\"));");
            writer.WriteLine("\t\t}");
            writer.WriteLine("\t}");
            writer.WriteLine("");
            
            //Write isLocalUrl Method
            writer.WriteLine("\tprivate boolean isLocalUrl(String url) {");
            writer.WriteLine(
                "\t\treturn url.startsWith(\"/\") && !url.startsWith(\"//\") && !url.startsWith(\"/\\\\\");");
            writer.WriteLine("\t}");
            writer.WriteLine("");
                        
            //Write list Method
            writer.WriteLine(
                "\tprivate ActionResponse list(HttpServletRequest request, HttpServletResponse response)");
            writer.WriteLine("\t\tthrows Exception {");
            writer.WriteLine("");
            writer.WriteLine("\t\tDatabaseManager dbManager = new DatabaseManager();");
            writer.WriteLine("\t\ttry {");            
            writer.Write("\t\t\t");
            writer.Write(dao.ClassName);
            writer.Write(" ");
            writer.Write(daoInstanceVariableName);
            writer.Write(" = new ");
            writer.Write(dao.ClassName);
            writer.WriteLine("(dbManager);");
            writer.WriteLine("");
            // The collection local starts as null and exactly one branch below assigns it. Its
            // declared type is the strong collection class or raw Collection, matching getPageOf
            // and the sort method.
            writer.Write("\t\t\t");
            writer.Write(
                model.UseStrongCollections ? 
                model.CollectionClass.ClassName : "Collection");
            writer.Write(" ");
            writer.Write(model.CollectionClass.InstanceVariableName);
            writer.WriteLine(" = null;");
            writer.WriteLine("\t\t\t");
            // The list-building branches share braces across these blocks. With search on, this
            // "if" stays open. It is then closed by the "} else if" for the list filter or the "}
            // else" for the plain list, and the final brace comes from the closing block below. With
            // neither search nor a filter, the plain list call is emitted with no braces at all.
            if (jsp.IncludeSearch)
            {
                // The search object is rebuilt from the SEARCH_PARAMS string that search put on
                // the redirect URL, through the search class constructor that takes that string,
                // and is then passed to list<Plural>.
                writer.WriteLine(
                    "\t\t\tif (RequestHelper.getStringParameter(request, SEARCH_PARAMS) != null) {");
                writer.Write("\t\t\t\t");
                writer.Write(model.SearchClass.ClassName);
                writer.Write(" ");
                writer.Write(model.SearchClass.InstanceVariableName);
                writer.Write(" = new ");
                writer.Write(model.SearchClass.ClassName);
                writer.WriteLine("(RequestHelper.getStringParameter(request, SEARCH_PARAMS));");
                writer.Write("\t\t\t\t");
                writer.Write(model.CollectionClass.InstanceVariableName);
                writer.Write(" = ");
                writer.Write(daoInstanceVariableName);
                writer.Write(".list");
                writer.Write(model.ClassNamePlural);
                writer.Write("(");
                writer.Write(model.SearchClass.InstanceVariableName);
                writer.WriteLine(");");
            }
            // dateColumn is only set by the constants loop at the top when a column name equals jsp.ListFilter.
            // This branch relies on that match having been made earlier in this method.
            if (jsp.ListFilter != null)
            {
                if (jsp.IncludeSearch)
                {
                    writer.WriteLine("\t\t\t}");
                    writer.Write("\t\t\telse if (RequestHelper.getStringParameter(request, ");
                    writer.Write(
                        NameHelper.convertCodeNameToConstantName(dateColumn.CodeVariableName) + 
                        "_PARAM");
                    writer.WriteLine(") != null)");
                    writer.WriteLine("\t\t\t{");
                }
                else
                {
                    // Without search, the filter branch opens the first if itself instead of
                    // continuing an else chain.
                    writer.Write("\t\t\tif (RequestHelper.getStringParameter(request, ");
                    writer.Write(
                        NameHelper.convertCodeNameToConstantName(dateColumn.CodeVariableName) +
                        "_PARAM");
                    writer.WriteLine(") != null)");
                    writer.WriteLine("\t\t\t{");
                }
                
                writer.Write("\t\t\t\t");
                writer.Write(model.CollectionClass.InstanceVariableName);
                writer.Write(" = ");
                writer.Write(daoInstanceVariableName);
                writer.Write(".list");
                writer.Write(model.ClassNamePlural);
                writer.Write("For");
                writer.Write(dateColumn.CodePropertyName);
                writer.WriteLine("(");
                writer.Write("\t\t\t\t\t");
                // The filter parameter arrives as a string. GetTypeFromString wraps that
                // expression to convert it to the filter column's type before
                // list<Plural>For<Property> receives it.
                writer.Write(JavaHelper.GetTypeFromString(dateColumn.LanguageDataType, 
                    "RequestHelper.getStringParameter(request, " +
                        NameHelper.convertCodeNameToConstantName(dateColumn.CodeVariableName) +
                        "_PARAM)"));
                writer.WriteLine(");");
            }
            // The final else opens here for the full list. With neither search nor a filter, the
            // assignment below stands alone.
            if (jsp.IncludeSearch || jsp.ListFilter != null)
            {
                writer.WriteLine("\t\t\t}");
                writer.WriteLine("\t\t\telse");
                writer.WriteLine("\t\t\t{");
            }
            writer.Write("\t\t\t\t");
            writer.Write(model.CollectionClass.InstanceVariableName);
            writer.Write(" = ");
            writer.Write(daoInstanceVariableName);
            writer.Write(".list");
            writer.Write(model.ClassNamePlural);
            writer.WriteLine("();");

            // This closes whichever block was opened above. Its condition must stay in step with
            // the search, list-filter and plain-list branches that open blocks.
            if (jsp.IncludeSearch || jsp.ListFilter != null)
            {
                writer.WriteLine("\t\t\t}"); 
            }
         
            writer.WriteLine("\t\t\t");
            // sortParams holds the argument list passed to the sort method, for example ",
            // statusDictionary" for one sortable lookup column. It is built from the same columns,
            // in the same order and with the same three conditions as extraParams in the sort method. That
            // keeps the call's arguments and the method's parameters lined up one to one.
            string sortParams = "";
            foreach (TableColumn col in model.Table.Columns)
            {
                if (col.IsSortable && col.Lookup != null && col.IsInList && declared.Add("sort " + col.Lookup.Model.DictionaryClass.InstanceVariableName))
                {
                    sortParams = sortParams + ", " + col.Lookup.Model.DictionaryClass.InstanceVariableName;
                }
                // Lookup columns shown in the list get a dictionary Map from get<Plural>Map(),
                // stored under their _MAP_ATTRIBUTE constant. The "list " key allows one DAO local
                // per DAO name within the list method, even when loadDetailAttributes declared the
                // same name in its own scope. The sort call's extra arguments name these Map
                // locals.
                if (col.Lookup != null && col.IsInList && declared.Add("list " + col.Lookup.Dao.InstanceVariableName))
                {
                    writer.Write("\t\t\t");
                    writer.Write(col.Lookup.Dao.ClassName);
                    writer.Write(" ");
                    writer.Write(col.Lookup.Dao.InstanceVariableName);
                    writer.Write(" = new ");
                    writer.Write(col.Lookup.Dao.ClassName);
                    writer.WriteLine("(dbManager);");
                    writer.Write("\t\t\tMap ");
                    writer.Write(col.Lookup.Model.DictionaryClass.InstanceVariableName);
                    writer.Write(" = ");
                    writer.Write(col.Lookup.Dao.InstanceVariableName);
                    writer.Write(".get");
                    writer.Write(col.Lookup.Model.ClassNamePlural);
                    writer.WriteLine("Map();");
                    writer.Write("\t\t\t//Set ");
                    writer.Write(col.Lookup.Model.CollectionClass.InstanceVariableName);
                    writer.WriteLine(" attribute");
                    writer.Write("\t\t\trequest.setAttribute(");
                    writer.Write(NameHelper.convertCodeNameToConstantName(
                        col.Lookup.Model.CollectionClass.InstanceVariableName));
                    writer.Write("_MAP_ATTRIBUTE, ");
                    writer.Write(col.Lookup.Model.DictionaryClass.InstanceVariableName);
                    writer.WriteLine(");");
                }
            }
            writer.WriteLine("");
            // With sorting on, the requested property and direction are echoed as attributes, the
            // collection is replaced by the sort method's result, and the sort URL is stored.
            if (model.IsSortingEnabled)
            {
                writer.WriteLine("\t\t\tString sortProperty = RequestHelper.getStringParameter(request, SORT_PROPERTY_PARAM);");
                writer.WriteLine("\t\t\trequest.setAttribute(CURRENT_SORT_PROPERTY_ATTRIBUTE, sortProperty);");
                // getIntegerParameter yields an Integer, the same type the sort method reads for
                // SORT_DIRECTION_PARAM.
                writer.WriteLine("\t\t\trequest.setAttribute(CURRENT_SORT_DIRECTION_ATTRIBUTE, RequestHelper.getIntegerParameter(request, SORT_DIRECTION_PARAM));");
                writer.Write("\t\t\t");
                writer.Write(model.CollectionClass.InstanceVariableName);
                writer.Write(" = sort");
                writer.Write(model.ClassNamePlural);
                writer.Write("(request, ");
                writer.Write(model.CollectionClass.InstanceVariableName);
                writer.Write(", sortProperty ");
                writer.Write(sortParams);
                writer.WriteLine(");");
                writer.WriteLine("\t\t\trequest.setAttribute(SORT_URL_ATTRIBUTE, getSortUrl(request));");
            }
            writer.WriteLine("\t\t\t");
            // The current URL, query string included, becomes the finish URL. An add, edit or
            // delete started from this page can then return to the same search, filter, sort and
            // page.
            writer.WriteLine("\t\t\trequest.setAttribute(FINISH_URL_ATTRIBUTE, request.getRequestURI() + \"?\" + request.getQueryString());");
            writer.WriteLine("\t\t\t");
            // TOTAL_ITEMS_ATTRIBUTE is set from the full collection before slicing, so it counts
            // every match, not only one page. With 25 items and page "2", the total is 25 and the
            // items attribute holds items 20 to 24.
            if (jsp.IncludePaging)
            {
                writer.WriteLine("\t\t\t//Set total items attribute");
                writer.Write(
                    "        \trequest.setAttribute(TOTAL_ITEMS_ATTRIBUTE, Integer.toString(");
                writer.Write(model.CollectionClass.InstanceVariableName);
                writer.WriteLine(".size()));");
                writer.WriteLine("\t\t\tString pageIndex = RequestHelper.getStringParameter(request, PAGE_INDEX_PARAM);");
                writer.WriteLine(
                    "\t\t\trequest.setAttribute(PAGE_INDEX_PARAM, pageIndex);");
                writer.WriteLine(
                    "\t\t\trequest.setAttribute(PAGING_URL_ATTRIBUTE, getPagingUrl(request));");
                writer.Write("\t\t\trequest.setAttribute(");
                writer.Write(itemsAttributeName);
                writer.WriteLine(", ");
                writer.Write("\t\t\t\tgetPageOf");
                writer.Write(model.ClassNamePlural);
                writer.Write("(request, ");
                writer.Write(model.CollectionClass.InstanceVariableName);
                writer.WriteLine(", ");
                // The page string is parsed only when it is present; without it, page 0 is used.
                // The raw string is also stored under PAGE_INDEX_PARAM.
                writer.WriteLine(
                    "\t\t\t\t\tpageIndex != null ? Integer.parseInt(pageIndex) : 0));");
            }
            else
            {
                // Without paging, the whole collection goes under the items attribute.
                writer.Write(
                    "\t\t\trequest.setAttribute(");
                writer.Write(itemsAttributeName);
                writer.Write(", ");
                writer.Write(model.CollectionClass.InstanceVariableName);
                writer.WriteLine(");");
            }
            writer.WriteLine("\t\t\t");
            writer.WriteLine("\t\t\treturn new ActionResponse(LIST_URL);");
            
            writer.WriteLine("\t\t} finally {");
            writer.WriteLine("\t\t\tdbManager.close();");
            writer.WriteLine("\t\t}");

            writer.WriteLine("\t}");
            writer.WriteLine("\t");
            
            //Write search methods
            if (jsp.IncludeSearch)
            {
                //Write validateParams Method
                writer.WriteLine(
                    "\tprivate ValidationException validateSearchParams(HttpServletRequest request) {");
                writer.WriteLine(
                    "\t\tValidationException validationException = new ValidationException();");
                writer.WriteLine("\t");
                // Only columns with a non-zero SearchTypeId are searchable. Each is checked
                // against SearchLanguageDataType, which can differ from the column's own type, and
                // uses IsRequiredInSearch in place of IsRequired.
                foreach (TableColumn col in model.Table.Columns)
                {
                    if (col.SearchTypeId != 0)
                    {
                        dataType = col.SearchLanguageDataType;
                        // IsNullableType decides whether a non-String check also receives the
                        // column's required-in-search flag.
                        bool nullable = JavaHelper.IsNullableType(dataType);
            
                        if (dataType == "String")
                        {
                            writer.WriteLine("\t\tvalidationException.addMessage(");
                            writer.Write(
                                "\t\t\tValidationHelper.validateString(request, ");
                            writer.Write(NameHelper.convertCodeNameToConstantName(
                                col.CodeVariableName));
                            writer.WriteLine("_PARAM,");
                            writer.Write("\t\t\t\t");
                            writer.Write(NameHelper.convertCodeNameToConstantName(
                                col.CodeVariableName));
                            writer.Write("_LABEL, ");
                            writer.Write(col.Size);
                            writer.Write(", ");
                            writer.Write((col.IsRequiredInSearch) ? "true" : "false");
                            writer.WriteLine("));");
                        }
                        else if (nullable)
                        {
                            writer.WriteLine("\t\tvalidationException.addMessage(");
                            writer.Write(
                                "\t\t\tValidationHelper.validate");
                            writer.Write(dataType);
                            writer.Write("(request, ");
                            writer.Write(NameHelper.convertCodeNameToConstantName(
                                col.CodeVariableName));
                            writer.WriteLine("_PARAM,");
                            writer.Write("\t\t\t\t");
                            writer.Write(NameHelper.convertCodeNameToConstantName(
                                col.CodeVariableName));
                            writer.Write("_LABEL, ");
                            writer.Write((col.IsRequiredInSearch) ? "true" : "false");
                            writer.WriteLine("));");
                        }
                        else
                        {
                            // A type that is not nullable gets a fixed true as the third argument,
                            // whatever IsRequiredInSearch holds.
                            writer.WriteLine("\t\tvalidationException.addMessage(");
                            writer.Write(
                                "\t\t\tValidationHelper.validate");
                            writer.Write(dataType);
                            writer.Write("(request, ");
                            writer.Write(NameHelper.convertCodeNameToConstantName(
                                col.CodeVariableName));
                            writer.WriteLine("_PARAM,");
                            writer.Write("\t\t\t\t");
                            writer.Write(NameHelper.convertCodeNameToConstantName(
                                col.CodeVariableName));
                            writer.WriteLine("_LABEL, true));");
                        }
                    }
                }
                
                writer.WriteLine("");
                writer.WriteLine("\t\treturn validationException;");
                writer.WriteLine("\t}");
                writer.WriteLine("\t");              
            
                //Write set search parameters from request
                writer.Write("\tprivate ");
                // get<Search>FromRequest fills a new search object from the posted form: the
                // match-all flag first, then one setter per searchable column. It uses the same
                // get<type>Parameter naming as the record, here built from SearchLanguageDataType.
                // search calls it only after validateSearchParams has found nothing.
                writer.Write(model.SearchClass.ClassName);
                writer.Write(" get");
                writer.Write(model.SearchClass.ClassName);
                writer.WriteLine(
                    "FromRequest(HttpServletRequest request) throws Exception {");
                writer.Write("\t\t");
                writer.Write(model.SearchClass.ClassName);
                writer.Write(" ");
                writer.Write(model.SearchClass.InstanceVariableName);
                writer.Write(" = new ");
                writer.Write(model.SearchClass.ClassName);
                writer.WriteLine("();");
                writer.WriteLine("");
                writer.Write("\t\t");
                writer.Write(model.SearchClass.InstanceVariableName);
                // The helper name is fixed here, with the lower-case type name boolean, giving
                // getbooleanParameter.
                writer.WriteLine(".setMatchAll(RequestHelper.getbooleanParameter(request, MATCH_ALL_PARAM));");
                foreach (TableColumn col in model.Table.Columns)
                {
                    if (col.SearchTypeId != 0)
                    {
                        writer.Write("\t\t");
                        writer.Write(model.SearchClass.InstanceVariableName);
                        writer.Write(".set");
                        writer.Write(col.CodePropertyName);
                        writer.Write("(RequestHelper.get");
                        writer.Write(col.SearchLanguageDataType);
                        writer.Write("Parameter(request, ");
                        writer.Write(
                            NameHelper.convertCodeNameToConstantName(col.CodeVariableName));
                        writer.WriteLine("_PARAM));");
                    }
                }
                writer.WriteLine("");
                writer.Write("\t\treturn ");
                writer.Write(model.SearchClass.InstanceVariableName);
                writer.WriteLine(";");
                writer.WriteLine("\t}");
                writer.WriteLine("\t");

                //Write loadSearchDetailAttributes Method
                writer.WriteLine(
                    "\tprivate void loadSearchDetailAttributes(HttpServletRequest request,");
                writer.WriteLine(
                    "\t\tHttpServletResponse response, DatabaseManager dbManager)");
                writer.WriteLine("\t\tthrows Exception {");
                writer.WriteLine("");
                foreach (TableColumn col in model.Table.Columns)
                {
                    // loadSearchDetailAttributes sets the full lookup list for each searchable
                    // lookup column under the same _ATTRIBUTE constant the edit form uses. The
                    // "search " key allows only one DAO local per DAO name in this method.
                    if (col.Lookup != null && col.SearchTypeId != 0 && declared.Add("search " + col.Lookup.Dao.InstanceVariableName))
                    {
                        writer.Write("\t\t");
                        writer.Write(col.Lookup.Dao.ClassName);
                        writer.Write(" ");
                        writer.Write(col.Lookup.Dao.InstanceVariableName);
                        writer.Write(" = new ");
                        writer.Write(col.Lookup.Dao.ClassName);
                        writer.WriteLine("(dbManager);");
                        writer.Write("\t\t//Set ");
                        writer.Write(col.Lookup.Model.CollectionClass.InstanceVariableName);
                        writer.WriteLine(" attribute");
                        writer.Write("\t\trequest.setAttribute(");
                        writer.Write(NameHelper.convertCodeNameToConstantName(
                            col.Lookup.Model.CollectionClass.InstanceVariableName));
                        writer.Write("_ATTRIBUTE, ");
                        writer.Write(col.Lookup.Dao.InstanceVariableName);
                        writer.Write(".list");
                        writer.Write(col.Lookup.Model.ClassNamePlural);
                        writer.WriteLine("());");
                    }
                }
                writer.WriteLine("\t}");
                writer.WriteLine("\t");
                
                //write displaySearch Method
                writer.WriteLine(
                    "\tprivate ActionResponse displaySearch(HttpServletRequest request, ");
                writer.WriteLine(
                    "\t\tHttpServletResponse response, DatabaseManager dbManager)");
                writer.WriteLine("\t\tthrows Exception {");
                writer.WriteLine("");
                writer.WriteLine(
                    "\t\tloadSearchDetailAttributes(request, response, dbManager);");
                writer.WriteLine("");
                writer.WriteLine("\t\treturn new ActionResponse(SEARCH_URL);");
                writer.WriteLine("\t}");
                writer.WriteLine("\t");
                
                //Write search method
                writer.WriteLine(
                    "\tprivate ActionResponse search(HttpServletRequest request, HttpServletResponse response)");
                writer.WriteLine("\t\tthrows Exception {");
                writer.WriteLine("");
                // search sets the match-type choices on every request. On POST it validates,
                // builds the search object and redirects to the list carrying its values;
                // otherwise it shows the search form.
                writer.WriteLine("\t\tDatabaseManager dbManager = new DatabaseManager();");
                writer.WriteLine("\t\ttry {");            
                writer.WriteLine("\t\t\t//Set Match Types attribute");
                // The two choices pair their labels with Boolean.TRUE and Boolean.FALSE, and are
                // set before the POST check so that a redisplay has them too.
                writer.WriteLine("\t\t\tArrayList matchTypes = new ArrayList();");
                writer.WriteLine("            matchTypes.add(new com.ixlazo.html.models.TextValuePair(\"Match All\", Boolean.TRUE));");
                writer.WriteLine("            matchTypes.add(new com.ixlazo.html.models.TextValuePair(\"Match Any\", Boolean.FALSE));");
                writer.WriteLine("            request.setAttribute(MATCH_TYPES_ATTRIBUTE, matchTypes); ");
                writer.WriteLine("");
                writer.WriteLine(
                    "\t\t\tif (RazorCommand.POST_METHOD.equals(request.getMethod())) {");
                writer.WriteLine("\t\t\t\tValidationException validationException;");
                writer.WriteLine(
                    "\t\t\t\tvalidationException = validateSearchParams(request);");
                writer.WriteLine("");
                writer.WriteLine(
                    "\t\t\t\t//If there were validation exceptions redisplay the page for correction");
                writer.WriteLine(
                    "\t\t\t\tif (!validationException.isEmpty()) {");
                writer.WriteLine(
                    "\t\t\t\t\t//Set the validation exception on the request");
                writer.WriteLine(
                    "\t\t\t\t\trequest.setAttribute(VALIDATION_EXCEPTION_ATTRIBUTE, " +
                    "validationException);");
                writer.WriteLine(
                    "\t\t\t\t\t//redisplay page");
                writer.WriteLine(
                    "\t\t\t\t\treturn displaySearch(request, response, dbManager);");
                writer.WriteLine(
                    "\t\t\t\t}");
                writer.WriteLine("");
                writer.Write("\t\t\t\t");
                writer.Write(model.SearchClass.ClassName);
                writer.Write(" ");
                writer.Write(model.SearchClass.InstanceVariableName);
                writer.WriteLine(" =");
                writer.Write("\t\t\t\t\t\tget");
                writer.Write(model.SearchClass.ClassName);
                writer.WriteLine("FromRequest(request);");
                writer.WriteLine("\t\t\t\t");
                // The values travel as "&" + SEARCH_PARAMS + "=" + the URL-encoded
                // getValuesString(). list reads that parameter back and passes it to the search
                // class constructor. The text is appended only when redirectToList builds the list
                // URL itself, not when a local finishUrl was posted.
                writer.WriteLine("\t\t\t\tredirectToList(request, response, ");
                writer.WriteLine("\t\t\t\t\t\"&\" + SEARCH_PARAMS + \"=\" + ");
                writer.Write("\t\t\t\t\tURLEncoder.encode(");
                writer.Write(model.SearchClass.InstanceVariableName);
                writer.WriteLine(".getValuesString()));");
                writer.WriteLine("\t\t\t\t//This will never be reached because of the redirect");
                writer.WriteLine("\t\t\t\treturn null;");
                writer.WriteLine("\t\t\t}");
                writer.WriteLine("");
                writer.WriteLine("\t\t\treturn displaySearch(request, response, dbManager);");
                writer.WriteLine("\t\t} finally {");
                writer.WriteLine("\t\t\tdbManager.close();");
                writer.WriteLine("\t\t}");
                writer.WriteLine("\t}");
            }

            if (jsp.IncludePaging)
            {
                writer.WriteLine("\t");
                // getPagingUrl returns the current URL with the page parameter removed, a base to
                // which a page number can be added.
                writer.WriteLine("\tprivate String getPagingUrl(HttpServletRequest request) {");
                writer.WriteLine("\t\tString pagingUrl;");
                writer.WriteLine("\t");
                writer.WriteLine("\t\tpagingUrl = request.getRequestURI() + \"?\" + request.getQueryString();");
                writer.WriteLine("\t\t");
                writer.WriteLine("\t\t//Remove page parameter");
                writer.WriteLine("        pagingUrl = RequestHelper.RemoveQueryStringParameter(pagingUrl, PAGE_INDEX_PARAM);");
                writer.WriteLine("");
                writer.WriteLine("        return pagingUrl;");
                writer.WriteLine("\t}");
                writer.WriteLine("\t");
                // getPageOf returns at most ITEMS_PER_PAGE items starting at pageIndex *
                // ITEMS_PER_PAGE, in a new ArrayList. With 25 items and 10 per page, page 0 gives
                // items 0 to 9, page 2 gives items 20 to 24, and page 3 gives an empty list.
                writer.Write("\tprivate Collection getPageOf");
                writer.Write(model.ClassNamePlural);
                writer.WriteLine("(HttpServletRequest request, ");
                writer.Write("\t\t");
                writer.Write(
                    model.UseStrongCollections ? 
                    model.CollectionClass.ClassName : "Collection");
                writer.Write(" ");
                writer.Write(model.CollectionClass.InstanceVariableName);
                writer.WriteLine(", int pageIndex) {");
                writer.WriteLine("\t\t");
                writer.WriteLine(
                    "\t\tArrayList dataPage = new ArrayList();");

                writer.Write("        ");
                writer.Write(model.ClassName);
                writer.Write("[] ");
                writer.Write(model.CollectionClass.InstanceVariableName);
                writer.Write("Array = (");
                writer.Write(model.ClassName);
                writer.Write("[])");
                writer.Write(model.CollectionClass.InstanceVariableName);
                writer.Write(".toArray(new ");
                writer.Write(model.ClassName);
                // toArray with an array of length ITEMS_PER_PAGE fills that array when the
                // collection fits, and otherwise returns a new array sized to the collection. The
                // loop reads only indexes below size(), so both cases work.
                writer.WriteLine("[ITEMS_PER_PAGE]);");
                writer.WriteLine("");
                // The loop stops at whichever comes first, a full page or the end of the
                // collection.
                writer.WriteLine("        for (int i = 0; i < ITEMS_PER_PAGE &&");

                writer.Write("             (pageIndex * ITEMS_PER_PAGE) + i < ");
                writer.Write(model.CollectionClass.InstanceVariableName);
                writer.WriteLine(".size(); i++) {");
                writer.WriteLine("");
                writer.Write("            dataPage.add(");
                writer.Write(model.CollectionClass.InstanceVariableName);
                writer.WriteLine("Array[(pageIndex * ITEMS_PER_PAGE) + i]);");
                writer.WriteLine("        }");
                writer.WriteLine("");
                writer.WriteLine("        return dataPage;");
                writer.WriteLine("\t}");
            }

            if (model.IsSortingEnabled)
            {
                writer.WriteLine("\t");
                // getSortUrl strips both sort parameters from the current URL, leaving a base to
                // which a new sort property and direction can be added.
                writer.WriteLine("\tprivate String getSortUrl(HttpServletRequest request) {");
                writer.WriteLine("\t\tString sortUrl;");
                writer.WriteLine("\t");
                writer.WriteLine("\t\tsortUrl = request.getRequestURI() + \"?\" + request.getQueryString();");
                writer.WriteLine("\t\t");
                writer.WriteLine("\t\t//Remove sort and direction parameters");
                writer.WriteLine("        sortUrl = RequestHelper.RemoveQueryStringParameter(sortUrl, SORT_PROPERTY_PARAM);");
                writer.WriteLine("        sortUrl = RequestHelper.RemoveQueryStringParameter(sortUrl, SORT_DIRECTION_PARAM);");
                writer.WriteLine("");
                writer.WriteLine("        return sortUrl;");
                writer.WriteLine("\t}");
                writer.WriteLine("\t");
                // Each entry here declares a parameter such as ", Map statusDictionary". The order
                // must match sortParams built in the list method, or the generated call and method signatures
                // will differ.
                string extraParams = "";
                // A fresh set is used because declared already holds the "sort " keys. The bare
                // dictionary names keep each Map parameter to one occurrence, since Java rejects
                // duplicate parameter names.
                HashSet<string> sortDictionaries = new HashSet<string>();
                foreach (TableColumn col in model.Table.Columns)
                {
                    if (col.IsSortable && col.Lookup != null && col.IsInList && sortDictionaries.Add(col.Lookup.Model.DictionaryClass.InstanceVariableName))
                    {
                        extraParams = extraParams + ", Map " + col.Lookup.Model.DictionaryClass.InstanceVariableName;
                    }
                }
                writer.Write("\tprivate ");
                writer.Write(
                    model.UseStrongCollections ? 
                    model.CollectionClass.ClassName : "Collection");
                writer.Write(" sort");
                writer.Write(model.ClassNamePlural);
                writer.WriteLine("(HttpServletRequest request, ");
                writer.Write("\t\t");
                writer.Write(
                    model.UseStrongCollections ? 
                    model.CollectionClass.ClassName : "Collection");
                writer.Write(" ");
                writer.Write(model.CollectionClass.InstanceVariableName);
                writer.Write(", String sortProperty ");
                writer.Write(extraParams);

                writer.WriteLine(")");
                writer.WriteLine("\t{");
                writer.WriteLine("\t\t//If a sort property is not specified do not attempt to sort");
                // A null sortProperty returns the collection untouched, before any sorter is built
                // or the direction is read.
                writer.WriteLine("\t\tif (sortProperty == null)");
                writer.WriteLine("\t\t{");
                writer.Write("\t\t\treturn ");
                writer.Write(model.CollectionClass.InstanceVariableName);
                writer.WriteLine(";");
                writer.WriteLine("\t\t}");
                writer.WriteLine("\t");
                // The direction defaults to ClassSorter.SORT_ASCENDING and is replaced by the
                // SORT_DIRECTION_PARAM integer when one was sent.
                writer.WriteLine("\t\tint sortDirection = ClassSorter.SORT_ASCENDING;");
                writer.WriteLine("        Integer sortDirectionParam = RequestHelper.getIntegerParameter(request, SORT_DIRECTION_PARAM);");
                writer.WriteLine("");
                writer.WriteLine("        if (sortDirectionParam != null) {");
                writer.WriteLine("            sortDirection = sortDirectionParam.intValue();");
                writer.WriteLine("        }");
                writer.WriteLine("\t\t");
                // With raw collections, the items are copied into an ArrayList, sorted there with
                // Collections.sort and a ClassSorter, and the copy is returned. Strong collections
                // are sorted through their own Sort method and then returned.
                if (!model.UseStrongCollections)
                {
                    writer.Write("\t\tArrayList itemsArray = new ArrayList(");
                    writer.Write(model.CollectionClass.InstanceVariableName);
                    writer.WriteLine(");");
                    writer.WriteLine("\t\tClassSorter sorter;");
                    writer.WriteLine("\t");
                }
                writer.WriteLine("\t\t//Sort the data source");
                // first records whether a lookup branch has already been emitted. The first
                // sortable lookup column writes an empty line and "if ("; each later one writes
                // "}" and "else if (", so the branches form one chain. For two such columns a and
                // b the output is if (a) {…} else if (b) {…}, followed by the else below.
                bool first = false;
                foreach (TableColumn col in model.Table.Columns)
                {
                    if (col.IsSortable && col.Lookup != null && col.IsInList)
                    {
                        writer.Write("\t\t");
                        writer.WriteLine(first ? "}" : "");
                        writer.Write("\t\t");
                        writer.Write(first ? "else if (" : "if (");
                        writer.Write("\"");
                        // Each lookup branch compares sortProperty with the column's SortProperty
                        // string. It also passes the column's dictionary and LookupTextField,
                        // which the default sort below does not receive.
                        writer.Write(col.SortProperty(model.ProgrammingLanguage));
                        writer.WriteLine("\".equals(sortProperty))");
                        writer.WriteLine("\t\t{");
                        if (model.UseStrongCollections)
                        {
                            writer.Write("           \t");
                            writer.Write(model.CollectionClass.InstanceVariableName);
                            writer.WriteLine(".Sort(sortProperty, sortDirection, ");
                            writer.Write("               \t");
                            writer.Write(col.Lookup.Model.DictionaryClass.InstanceVariableName);
                            writer.Write(", \"");
                            writer.Write(col.LookupTextField);
                            writer.WriteLine("\");");
                        }
                        else
                        {
                            writer.Write("\t\t\tsorter = new ClassSorter(sortProperty, sortDirection, ");
                            writer.Write(col.Lookup.Model.DictionaryClass.InstanceVariableName);
                            writer.Write(", \"");
                            writer.Write(col.LookupTextField);
                            writer.WriteLine("\");");
                        }
                        first = true;
                    }
                }
                // When a lookup branch exists, the default sort goes into a closing else. With
                // none, the default sort line stands alone with no braces.
                if (first)
                {
                    writer.WriteLine("\t\t}");
                    writer.WriteLine("\t\telse");
                    writer.WriteLine("\t\t{");
                }
                
                if (model.UseStrongCollections)
                {
                    writer.Write("\t\t");
                    writer.Write(model.CollectionClass.InstanceVariableName);
                    writer.WriteLine(".Sort(sortProperty, sortDirection);");
                }
                else
                {
                    writer.WriteLine("\t\tsorter = new ClassSorter(sortProperty, sortDirection);");
                }
                
                if (first)
                {
                    writer.WriteLine("\t\t}");
                }
                
                writer.WriteLine("\t\t");
                
                if (!model.UseStrongCollections)
                {
                    writer.WriteLine("\t\t//Sort the data source");                
                    writer.WriteLine("\t\tCollections.sort(itemsArray, sorter);");
                    writer.WriteLine("\t\t");
                    writer.WriteLine("\t\treturn itemsArray;");
                }
                else
                {
                    writer.Write("\t\treturn ");
                    writer.Write(model.CollectionClass.InstanceVariableName);
                    writer.WriteLine(";");
                }
                writer.WriteLine("\t}");
            }
            writer.WriteLine("\t");
            // The Custom Code section is written last, just before the class's closing brace, so
            // the restored user code sits inside the generated class.
            writer.WriteLine(
                FileHelper.WriteUserCodeSection("Custom Code", 
                model.ProgrammingLanguage, app));

            writer.WriteLine("}");
        }
        finally
        {
            //Close the output file
            writer.Close();
        }
    }
}
