/*
 * Generates the Java source of a JSF backing bean for a read-only view page of one model, writing
 * it piece by piece into outputFilePath. generateCode first collects the user-written sections of
 * any earlier file, so that FileHelper.WriteUserCodeSection can write them again at the Custom
 * Imports, Custom Member Variables and Custom Code markers. It then walks model.Table.Columns up
 * to four times. The first pass writes key-parameter constants and lookup fields and builds the
 * constructor's parameter check; the second reads the key values; when a lookup exists, two more
 * passes write the loadLookups body and the lookup accessors. Three HashSets keep each lookup to
 * one field, one load and one accessor pair.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SourceCutter;
using SourceCutter.Generators;
using SourceCutter.Models;

/// <summary>
/// Implements IJsfUserInterfaceCodeGenerator and keeps no fields, so every generateCode call starts
/// from fresh local sets and flags.
/// </summary>
public class JSFViewDetailBeanCodeGenerator : IJsfUserInterfaceCodeGenerator
{
    /// <summary>
    /// model gives the bean's class and instance names and its columns, dao gives the DAO class and
    /// namespace, jsf gives the page name and package, project gives the default namespace and app
    /// carries the preserved user sections between FileHelper calls.
    /// </summary>
    public void generateCode(ModelParams model, DaoParams dao, JsfParams jsf,
        string outputFilePath, SourceCutterProject project, SourceCutterApplication app)
    {
        // Get the existing custom code from the old file if it exists.
        app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);

        // The StreamWriter must be opened only after GetUserCodeSections has read the old file,
        // because opening it with a path overwrites that file and the custom code would be lost.
        StreamWriter output = new StreamWriter(outputFilePath);
        //open up output file stream writer

        try
        {
            // The bean class name is the converted ReadOnlyWebPageName with "Bean" appended, so a
            // page name that converts to OrderView yields OrderViewBean. The same name is used
            // again for the constructor.
            string beanClassName = NameHelper.convertDbNameToCodeName(jsf.ReadOnlyWebPageName, false) + "Bean";

            // Becomes true only when the first pass writes a lookup field. It decides whether the
            // constructor calls loadLookups and whether that method and the lookup accessors are
            // written at all.
            bool hasLookup = false;
            // Lookup names already written, so columns sharing a lookup model emit it once.
            HashSet<string> lookupFields = new HashSet<string>();
            // Keyed by the lookup model's instance variable name, the same key as lookupFields, so
            // each declared field is loaded at most once.
            HashSet<string> loadedLookups = new HashSet<string>();
            // Keyed by the lookup model's class name, because accessor method names are built from
            // ClassName and two identical get/set pairs would not compile in the generated Java.
            HashSet<string> lookupAccessors = new HashSet<string>();

            //write the namespace information
            output.Write("package ");
            // The package is the project default namespace combined with the read-only page
            // package, so the bean lands beside its view page.
            output.Write(NameHelper.getFullClassName(project.DefaultNamespace, jsf.ReadOnlyPackage));
            output.WriteLine(";");
            output.WriteLine("");

            //now write the import statements
            output.Write("import ");
            // The wildcard imports of the DAO and model packages let the generated code name DAO
            // and model classes without qualification.
            output.Write(NameHelper.getFullClassName(project.DefaultNamespace, dao.Namespace));
            output.WriteLine(".*;");
            output.Write("import ");
            output.Write(NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace));
            output.WriteLine(".*;");
            output.WriteLine("import com.ixlazo.sql.*;");
            output.WriteLine("import javax.faces.event.*;");
            output.WriteLine("import javax.faces.context.*;");
            output.WriteLine("import com.ixlazo.faces.*;");
            output.WriteLine("import java.util.*;");
            // Preserved custom imports go after the fixed imports, so anything the user added
            // survives regeneration.
            output.WriteLine(FileHelper.WriteUserCodeSection("Custom Imports", model.ProgrammingLanguage, app));
            output.WriteLine("");

            //write the class name
            output.WriteLine("/**");
            output.Write(" * JSF Backing Bean used to support View JSF pages for ");
            output.Write(model.ClassName);
            output.WriteLine(" objects.");
            output.WriteLine(" */");
            output.Write("public class ");
            output.Write(beanClassName);
            output.WriteLine(" {");

            // The Custom Member Variables section opens the class body, ahead of every generated
            // field.
            output.WriteLine(FileHelper.WriteUserCodeSection("Custom Member Variables", model.ProgrammingLanguage, app));
            output.WriteLine("\t/**");
            output.WriteLine("\t * Url to which the page should redirect when all processing is completed.");
            output.WriteLine("\t */");
            // The constructor reads finishUrl through this constant, so the constant and the
            // request parameter name must stay in step.
            output.WriteLine("\tpublic final static String FINISH_URL_PARAM = \"finishUrl\";");
            output.WriteLine("");
            output.WriteLine("\tprivate String finishUrl;");
            output.WriteLine("\t");
            StringBuilder paramStringBuilder = new StringBuilder();
            bool isFirst = true;
            // The first pass over the columns handles only key columns and lookup columns; all
            // other columns write nothing here.
            foreach (TableColumn column in model.Table.Columns)
            {
                //write parameters
                if (column.IsPrimaryKeyField)
                {
                    output.WriteLine(" ");
                    output.WriteLine("\t/**");
                    output.Write("\t * Parameter used to pass in ");
                    output.Write(column.CodeVariableName);
                    output.WriteLine(" values.");
                    output.WriteLine("\t */");
                    output.Write("\tpublic final static String ");
                    // The constant name comes from the column's code name plus _PARAM. The
                    // constructor uses the same expression for both the containment check and the
                    // read, so all three must stay identical.
                    output.Write(NameHelper.convertCodeNameToConstantName(column.CodeVariableName));
                    output.Write("_PARAM = \"");
                    output.Write(column.CodeVariableName);
                    output.WriteLine("\";");

                    // The separator is added before every key except the first. For two key
                    // columns A and B the condition becomes containsParameter(A_PARAM), a CRLF,
                    // then && containsParameter(B_PARAM).
                    if (!isFirst) paramStringBuilder.Append("\r\n&& ");
                    paramStringBuilder.Append("FacesRequestHelper.containsParameter(");
                    paramStringBuilder.Append(NameHelper.convertCodeNameToConstantName(column.CodeVariableName) + "_PARAM)");
                    isFirst = false;
                }
                //write any lookup instances
                if (column.Lookup != null && lookupFields.Add(column.Lookup.Model.InstanceVariableName))
                {
                    // Each lookup gets one field, named after the lookup model's instance
                    // variable. Two columns that share a lookup model share that one field.
                    output.Write("\tprivate ");
                    output.Write(column.Lookup.Model.ClassName);
                    output.Write(" ");
                    output.Write(column.Lookup.Model.InstanceVariableName);
                    output.WriteLine(";");

                    // Set only on the branch where a new lookup field was written, so a table
                    // without lookups never references loadLookups.
                    hasLookup = true;
                }
            }

            output.WriteLine("");
            output.Write("\tprivate ");
            output.Write(model.ClassName);
            output.Write(" ");
            output.Write(model.InstanceVariableName);
            // The model field stays unassigned unless the constructor's key-parameter check passes
            // and the find call fills it.
            output.WriteLine(";");
            output.WriteLine("");

            //write the constructor
            output.WriteLine("\t/**");
            output.WriteLine("\t * Constructor.");
            output.Write("\t * The ");
            output.Write(model.ClassName);
            output.WriteLine(" having the provided primary key values will ");
            output.WriteLine("\t * be displayed to the user for viewing.");
            output.WriteLine("\t * @throws Exception");
            output.WriteLine("\t */");
            output.Write("\tpublic ");
            output.Write(beanClassName);
            output.WriteLine("() throws Exception {");
            // finishUrl is read before any database work, so it is set even when the key
            // parameters are absent.
            output.WriteLine("\t\tfinishUrl = FacesRequestHelper.getStringParameter(FINISH_URL_PARAM);");

            output.WriteLine("\t\t\t");
            // The generated code creates dbManager outside the try, so the finally block can close
            // it whether the find and the lookup loads succeed or throw.
            output.WriteLine("\t\tDatabaseManager dbManager = new DatabaseManager();");
            output.WriteLine("\t\t    ");
            output.WriteLine("\t\ttry {\t\t");
            output.Write("\t\t\tif (");
            // The find runs only when every key parameter is present in the request; otherwise the
            // constructor finishes with only finishUrl assigned.
            output.Write(paramStringBuilder);
            output.WriteLine(") {\t");
            output.Write("\t\t\t\t");
            output.Write(dao.ClassName);
            output.Write(" ");
            output.Write(dao.InstanceVariableName);
            output.Write(" = new ");
            output.Write(dao.ClassName);
            output.WriteLine("(dbManager);");
            output.WriteLine("\t\t        ");
            // The second pass declares one local per key column, using the column's type in the
            // getter name. A LanguageDataType of Integer, for example, produces
            // getIntegerParameter.
            foreach (TableColumn column in model.Table.Columns)
            {
                if (column.IsPrimaryKeyField)
                {
                    output.Write("\t\t\t\t");
                    output.Write(column.LanguageDataType);
                    output.Write(" ");
                    output.Write(column.CodeVariableName);
                    output.Write(" = FacesRequestHelper.get");
                    output.Write(column.LanguageDataType);
                    output.Write("Parameter(");
                    output.Write(NameHelper.convertCodeNameToConstantName(column.CodeVariableName));
                    output.WriteLine("_PARAM);");
                }
            }
            output.WriteLine("\t\t\t\t");
            output.Write("\t\t\t\t");
            output.Write(model.InstanceVariableName);
            output.Write(" = ");
            output.Write(dao.InstanceVariableName);
            output.Write(".find");
            output.Write(model.ClassName);
            output.Write("(");
            // The argument list comes from the table, so its names must match the CodeVariableName
            // locals declared just above, or the generated call refers to undefined variables.
            output.Write(model.Table.getPrimaryKeyFunctionParameterNames());
            output.WriteLine(");");
            output.WriteLine("\t\t\t\t");

            //write lookups
            if (hasLookup)
            {
                output.WriteLine("\t\t\t\t/*");
                output.Write("\t\t\t\t * Ensure lookups are loaded after the ");
                output.Write(model.ClassName);
                output.WriteLine(" model is found.");
                output.WriteLine("\t\t\t\t */");
                // loadLookups is placed after the find and inside the same if, because it reads
                // the foreign-key values from the model instance that the find has just filled.
                output.WriteLine("\t\t\t\tloadLookups(dbManager);");
            }

            output.WriteLine("\t\t\t}");
            // The indentation of these closing lines differs from the lines above; only the text
            // is significant to the Java compiler.
            output.WriteLine("\t    } finally {");
            output.WriteLine("\t        dbManager.close();");
            output.WriteLine("\t    }");
            output.WriteLine("\t}");

            //loadLookups method
            if (hasLookup)
            {
                output.WriteLine("\t");
                output.WriteLine("\t/**");
                output.WriteLine("\t * Retrieves lookup values from the database.");
                output.WriteLine("\t * @param dbManager DatabaseManager containing appropriate database ");
                output.WriteLine("\t * connectivity information used to retrieve lookup values.");
                output.WriteLine("\t */");
                output.WriteLine("\tprivate void loadLookups(DatabaseManager dbManager) throws Exception {");
                foreach (TableColumn column in model.Table.Columns)
                {
                    // Columns hidden in the view are skipped. loadedLookups.Add returns false for
                    // an instance name that was already loaded, so two columns sharing a lookup
                    // model load it from the first visible column only.
                    if (column.Lookup != null && !column.IsHiddenInView && loadedLookups.Add(column.Lookup.Model.InstanceVariableName))
                    {
                        string languageType = column.LanguageDataType;
                        bool isNullableType = JavaHelper.IsNullableType(languageType);
                        // For types that JavaHelper reports as nullable, the load is wrapped in a
                        // null check on the model getter, so a row without a foreign-key value
                        // does no lookup.
                        if (isNullableType)
                        {
                            output.Write("\t\tif (");
                            output.Write(model.InstanceVariableName);
                            output.Write(".get");
                            output.Write(column.CodePropertyName);
                            output.WriteLine("() != null) {");
                        }

                        // A find call is written only for lookup models whose table has a
                        // single-field key. For other lookups only the null-check braces, if any,
                        // are written, and the field is not assigned here.
                        if (column.Lookup.Model.Table.IsSingleFieldKey)
                        {
                            output.Write("\t\t\t");
                            output.Write(column.Lookup.Dao.ClassName);
                            output.Write(" ");
                            output.Write(column.Lookup.Dao.InstanceVariableName);
                            output.Write(" = new ");
                            output.Write(column.Lookup.Dao.ClassName);
                            output.WriteLine("(dbManager);");
                            output.Write("\t\t\t//Find ");
                            output.WriteLine(column.Lookup.Model.InstanceVariableName);
                            output.Write("\t\t\t");
                            output.Write(column.Lookup.Model.InstanceVariableName);
                            output.Write(" = ");
                            output.Write(column.Lookup.Dao.InstanceVariableName);
                            output.Write(".find");
                            output.Write(column.Lookup.Model.ClassName);
                            output.Write("(");
                            // UnboxType receives the column type and the getter text, such as
                            // order.getCustomerId(), and returns the argument text passed to the
                            // lookup DAO's find method.
                            output.Write(JavaHelper.UnboxType(languageType, model.InstanceVariableName + ".get" + column.CodePropertyName + "()"));
                            output.WriteLine(");");
                        }

                        if (isNullableType)
                        {
                            output.WriteLine("\t\t}");
                        }
                    }
                }
                output.WriteLine("");
                // This brace closes loadLookups; the accessors below are written only inside the
                // same hasLookup branch.
                output.WriteLine(" \t}");

                //Lookup value accessors
                foreach (TableColumn column in model.Table.Columns)
                {
                    // The accessors use IsHidden rather than IsHiddenInView, so a lookup that is
                    // hidden only in the view still gets a get/set pair even though loadLookups
                    // never fills it.
                    if (column.Lookup != null && !column.IsHidden && lookupAccessors.Add(column.Lookup.Model.ClassName))
                    {
                        output.WriteLine("\t/**");
                        output.Write("\t * Accessor for ");
                        output.Write(column.Lookup.Model.ClassName);
                        output.WriteLine(" lookup value.");
                        output.WriteLine("\t * @return List of SelectItems.");
                        output.WriteLine("\t */");
                        // The getter is named after the lookup class but returns the field named
                        // by its instance variable, the same field the first pass declared.
                        output.Write("\tpublic ");
                        output.Write(column.Lookup.Model.ClassName);
                        output.Write(" get");
                        output.Write(column.Lookup.Model.ClassName);
                        output.WriteLine("() {");
                        output.Write("\t\treturn ");
                        output.Write(column.Lookup.Model.InstanceVariableName);
                        output.WriteLine(";");
                        output.WriteLine("\t}");

                        output.WriteLine("\t");
                        output.WriteLine("\t/**");
                        output.Write("\t * Mutator for ");
                        output.Write(column.Lookup.Model.ClassName);
                        output.WriteLine(" lookup value.");
                        output.Write("\t * @param ");
                        output.Write(column.Lookup.Model.InstanceVariableName);
                        output.WriteLine(" lookup value.");
                        output.WriteLine("\t */\t");
                        // The mutator's parameter shares the field's name, which is why the
                        // generated body qualifies the field with this.
                        output.Write("\tpublic void set");
                        output.Write(column.Lookup.Model.ClassName);
                        output.Write("(");
                        output.Write(column.Lookup.Model.ClassName);
                        output.Write(" ");
                        output.Write(column.Lookup.Model.InstanceVariableName);
                        output.WriteLine(") {");
                        output.Write("\t\tthis.");
                        output.Write(column.Lookup.Model.InstanceVariableName);
                        output.Write(" = ");
                        output.Write(column.Lookup.Model.InstanceVariableName);
                        output.WriteLine(";");
                        output.WriteLine("\t}");
                    }
                }
            }
            //instance variable accessors

            output.WriteLine("\t");
            // The model's get/set pair uses the same ClassName and InstanceVariableName as the
            // field written after the first pass, so the view page can read the found instance.
            output.WriteLine("\t/**");
            output.Write("\t * Accessor for ");
            output.Write(model.ClassName);
            output.WriteLine(" model class.");
            output.Write("\t * @return ");
            output.Write(model.ClassName);
            output.WriteLine(" instance.");
            output.WriteLine("\t */");
            output.Write("\tpublic ");
            output.Write(model.ClassName);
            output.Write(" get");
            output.Write(model.ClassName);
            output.WriteLine("() {");
            output.Write("\t\treturn ");
            output.Write(model.InstanceVariableName);
            output.WriteLine(";");
            output.WriteLine("\t}");
            output.WriteLine("    ");
            output.WriteLine("\t/**");
            output.Write("\t * Mutator for ");
            output.Write(model.ClassName);
            output.WriteLine(" model class.");
            output.Write("\t * @param ");
            output.Write(model.InstanceVariableName);
            output.Write(" ");
            output.Write(model.ClassName);
            output.WriteLine(" instance.");
            output.WriteLine("\t */");
            output.Write("\tpublic void set");
            output.Write(model.ClassName);
            output.Write("(");
            output.Write(model.ClassName);
            output.Write(" ");
            output.Write(model.InstanceVariableName);
            output.WriteLine(") {");
            output.Write("\t\tthis.");
            output.Write(model.InstanceVariableName);
            output.Write(" = ");
            output.Write(model.InstanceVariableName);
            output.WriteLine(";");
            output.WriteLine("\t}");
            output.WriteLine("");

            output.WriteLine("\t/**");
            output.WriteLine("\t * Accessor to get the finish URL that should be redirected to once ");
            output.WriteLine("\t * processing is completed.");
            output.WriteLine("\t * @return URL as a String.");
            output.WriteLine("\t */");
            // The finishUrl accessors expose the value read from the request, so the page can
            // redirect once processing is done.
            output.WriteLine("\tpublic String getFinishUrl() {");
            output.WriteLine("\t\treturn finishUrl;");
            output.WriteLine("\t}");
            output.WriteLine("    ");
            output.WriteLine("\t/**");
            output.WriteLine("\t * Mutator to set the finish URL.");            
            output.WriteLine("\t * @param finishUrl URL as a String.");
            output.WriteLine("\t */");
            output.WriteLine("\tpublic void setFinishUrl(String finishUrl) {");
            output.WriteLine("\t\tthis.finishUrl = finishUrl;");
            output.WriteLine("\t}");
            output.WriteLine("\t");

                       
            //close out class
            output.WriteLine(FileHelper.WriteUserCodeSection("Custom Code", model.ProgrammingLanguage, app));
            // The Custom Code section is written just before the class's closing brace, so
            // preserved user methods stay inside the bean class.
            output.WriteLine("}");
        }
        finally 
        {
            // Closing in finally flushes and releases the file even when an exception stops
            // generation, leaving whatever text was written before the failure.
            output.Close(); //close the output file
        }

    }


}
