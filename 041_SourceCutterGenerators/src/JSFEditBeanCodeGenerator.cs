/*
 * Writes one Java JSF backing-bean source file for adding and editing a single model object,
 * driven by the model, DAO, JSF and project definitions. generateCode first reads any hand-written
 * sections from the file it is about to overwrite, then streams the Java text in fixed order:
 * package, imports, constants and fields, constructor, optional lookup loading, accessors, save,
 * cancel and the trailing custom section. Three passes over the table columns must agree with each
 * other: the primary-key passes produce matching parameter constants, locals and "Original"
 * fields, and the lookup passes share one set so each lookup model gets one field, one load block
 * and one accessor pair.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SourceCutter.Models;
using System.IO;

namespace SourceCutter.Generators
{
    /// <summary>
    /// Generates JSF backing beans that support add and edit pages.
    /// </summary>
    public class JSFEditBeanCodeGenerator : IJsfUserInterfaceCodeGenerator
    {
        /// <summary>
        /// Holds no state; everything the generator needs arrives through the generateCode
        /// parameters, so one instance can be reused for any number of files.
        /// </summary>
        public JSFEditBeanCodeGenerator()
        {
        }

        /// <summary>
        /// Generates Java code that will generate a backing bean class file to support JSF edit functionality.
        /// </summary>
        /// <param name="model">Model Definition.</param>
        /// <param name="dao">DAO Definition.</param>
        /// <param name="jsf">JSF Definition.</param>
        /// <param name="outputFilePath">File path to the output file.</param>
        /// <param name="project">Project Definition.</param>
        /// <param name="app">Application object.</param>
        public void generateCode(ModelParams model, DaoParams dao, JsfParams jsf, String outputFilePath, SourceCutterProject project, SourceCutterApplication app)
        {
            // User code sections are read from the existing output file before the StreamWriter
            // below is created, because that constructor truncates the file; reversing these two
            // lines would lose every hand-written section on regeneration.
            app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);
            // The writer is opened outside the try so the finally block only runs once it exists;
            // any exception while writing still reaches the finally, which closes the file.
            StreamWriter writer = new StreamWriter(outputFilePath);
            
            try
            {
                // The converted page name plus "Bean" becomes the generated Java class name, so if
                // the conversion yields "CustomerEdit" the class is "CustomerEditBean"; the
                // constructor signature below reuses the same string and must match it.
                String pagePropertyName = NameHelper.convertDbNameToCodeName(jsf.AddEditWebPageName, false) + "Bean";
                // Becomes true as soon as any column has a lookup, hidden or not, and decides both
                // whether the constructor calls loadLookups and whether that method is emitted,
                // keeping the call and the definition in step.
                bool containsLookupValues = false;
                
                // Write class package.
                writer.Write("package " + NameHelper.getFullClassName(project.DefaultNamespace, jsf.AddEditPackage));
                writer.WriteLine(";");
                writer.WriteLine("");
    
                // Write class imports.
                writer.Write("import " + NameHelper.getFullClassName(project.DefaultNamespace, dao.Namespace) + ".*;");
                writer.WriteLine("");
                writer.Write("import " + NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace) + ".*;");
                writer.WriteLine("");
                // These imports are always written, whatever the model contains, so the generated
                // code relies on DatabaseManager, FacesRequestHelper and FacesUtils from these
                // packages being on the Java classpath.
                writer.WriteLine("import com.ixlazo.sql.*;");
                writer.WriteLine("import javax.faces.event.*;");
                writer.WriteLine("import javax.faces.context.*;");
                writer.WriteLine("import com.ixlazo.faces.*;");
                writer.WriteLine("import java.util.*;");
                writer.WriteLine("import javax.faces.component.*;");
                
                // Writes back the "Custom Imports" section captured above, letting imports added
                // by hand survive each regeneration; the same mechanism is used for member
                // variables and trailing code further down.
                writer.WriteLine(FileHelper.WriteUserCodeSection("Custom Imports", model.ProgrammingLanguage, app));
    
                // Write class header comments.           
                writer.WriteLine("");
                writer.WriteLine("/**");
                writer.WriteLine(" * JSF Backing Bean used to support Add and Edit JSF pages that maintain");
                writer.WriteLine(" * " + model.ClassName + " objects.");
                writer.WriteLine(" */");
                        
                // Write class definition.
                writer.Write("public class " + pagePropertyName);
                writer.WriteLine(" {");
    
                writer.WriteLine(FileHelper.WriteUserCodeSection("Custom Member Variables", model.ProgrammingLanguage, app));
                // Write addMode global attribute.
                writer.WriteLine("	/** ");
                writer.WriteLine("	 * Add mode flag used to toggle between add and edit mode.  Any provided ");
                writer.WriteLine("	 * value other than false will be evaluate as true.  If the parameter is not");
                writer.WriteLine("	 * provided the value will also be set to false.  A false add mode setting");
                writer.WriteLine("	 * will cause the page to be used in edit mode. 	");
                writer.WriteLine("	 */");
                // The constructor reads this request parameter as a boolean to decide between add
                // and edit mode; save uses the resulting flag to choose between add and update.
                writer.WriteLine("	public final static String ADD_MODE_PARAM = \"addMode\";");
                writer.WriteLine("	");
                writer.WriteLine("	/**");
                writer.WriteLine("	 * Url to which the page should redirect when all processing is completed.");
                writer.WriteLine("	 */");
                writer.WriteLine("	public final static String FINISH_URL_PARAM = \"finishUrl\";");
                writer.WriteLine("	");
                writer.WriteLine("	/**");
                writer.WriteLine("	 * Constant URL that specifies the list page associated with " + model.ClassNamePlural + ".");
                writer.WriteLine("	 */");
                // The list page name is also written as a literal in getFinishUrl below, so both
                // defaults resolve to the same page.
                writer.WriteLine("	public final static String LIST_PAGE = \"" + jsf.ListWebPageNameWithType + "\";");
                writer.WriteLine("");
                writer.WriteLine("	private String finishUrl;");
                writer.WriteLine("	private UIInput uiFinishUrl;");
                writer.WriteLine("	private boolean addMode;");
                
                // Collects one containsParameter test per primary-key column, joined by "&&"; with
                // keys orderId and lineNo it reads "FacesRequestHelper.containsParameter(X_PARAM)"
                // then a line break, "&& ", and the second test, with each X being the constant
                // name of that key.
                StringBuilder paramCheck = new StringBuilder();
                // Keeps the separator off the first test, so a single-key table produces just one
                // containsParameter call with no leading "&&".
                bool firstPrimaryKey = true;
                // Columns that share a lookup model share its select items field, load and accessors.
                HashSet<string> declaredLookups = new HashSet<string>();

                // This pass emits one _PARAM constant per primary-key column and one SelectItems
                // field per distinct lookup model; the constant names built here are the ones the
                // constructor reads back further down.
                foreach (TableColumn column in model.Table.Columns)
                {
                    if (column.IsPrimaryKeyField)
                    {
                        writer.WriteLine(" ");
                        writer.WriteLine("	/**");
                        writer.WriteLine("	 * Parameter used to pass in " + column.CodeVariableName + " values.");
                        writer.WriteLine("	 */");
                        writer.WriteLine("	public final static String " + NameHelper.convertCodeNameToConstantName(column.CodeVariableName) + "_PARAM = \"" + column.CodeVariableName + "\";");
                        if (!firstPrimaryKey)
                        {
                            paramCheck.Append("\r\n&& ");
                        }
                        paramCheck.Append("FacesRequestHelper.containsParameter(" +
                            NameHelper.convertCodeNameToConstantName(column.CodeVariableName) + "_PARAM" +
                            ")");
                        firstPrimaryKey = false;
                    }
                    // HashSet.Add returns false for a key already present, so a second column
                    // pointing at the same lookup model declares no second field; unlike the later
                    // passes this one does not skip hidden columns.
                    if (column.Lookup != null && declaredLookups.Add("field " + column.Lookup.Model.InstanceVariableName))
                    {
                        // If we have at least one lookup value, the query list will be necessary for the constructor.
                        writer.WriteLine("	private List " + column.Lookup.Model.InstanceVariableName + "SelectItems;");
                        containsLookupValues = true;
                    }
                }
    
                writer.WriteLine("");
                // The main model instance the page binds to; the constructor fills it in edit mode
                // or on postback, and save persists it.
                writer.WriteLine("	private " + model.ClassName + " " + model.InstanceVariableName + ";");

                foreach (TableColumn column in model.Table.Columns)
                {
                    // "Original" fields exist only when the DAO allows primary keys to change;
                    // they keep each key as loaded so the update can still find the row after the
                    // user edits the key.
                    if (column.IsPrimaryKeyField && dao.IsPrimaryKeyUpdated)
                    {
                        writer.WriteLine(" ");
                        writer.WriteLine("	private " + column.LanguageDataType + " " + column.CodeVariableName + "Original;");        
                    }
                }

            
                writer.WriteLine("	");
                writer.WriteLine("	/**");
                writer.WriteLine("	 * Constructor.");
                writer.WriteLine("	 * Depending upon the add mode setting this class will behave in one of two");
                writer.WriteLine("	 * manners.  If in add mode, the user is presented with a blank page in which");
                writer.WriteLine("	 * all appropriate values may be provided.  If in edit mode, the " + model.ClassName);
                writer.WriteLine("	 * having the provided primary key values will be displayed to the user for");
                writer.WriteLine("	 * editing.");
                writer.WriteLine("	 * @throws Exception");
                writer.WriteLine("	 */");
                // The generated constructor does all loading: it reads mode and finish URL from
                // the request, loads lookups, then either fetches the row named by the key
                // parameters or creates a blank object on postback.
                writer.WriteLine("	public " + pagePropertyName + "() throws Exception {");
                writer.WriteLine("		addMode = FacesRequestHelper.getbooleanParameter(ADD_MODE_PARAM);");
                writer.WriteLine("		finishUrl = FacesRequestHelper.getStringParameter(FINISH_URL_PARAM);");
                writer.WriteLine("		");
                writer.WriteLine("		/* If a finish URL is not provided, go to the list page by default. */");
                // When no finishUrl parameter is supplied, the bean falls back to the LIST_PAGE
                // constant, so save and getFinishUrl always have a place to redirect to.
                writer.WriteLine("		if (finishUrl == null) {");
                writer.WriteLine("			finishUrl = LIST_PAGE; ");
                writer.WriteLine("		}");
                writer.WriteLine("			");
                // The generated code opens one DatabaseManager for both the lookup queries and the
                // find call, and its finally block closes it whether or not either throws.
                writer.WriteLine("		DatabaseManager dbManager = new DatabaseManager();");
                writer.WriteLine("		    ");
                writer.WriteLine("		try {");
                // Only include method to load lookup values there are lookup values.
                if (containsLookupValues)
                {
                    writer.WriteLine("			/* Load any lookup values needed by drop down lists. */");
                    writer.WriteLine("			loadLookups(dbManager);");
                }
                writer.WriteLine("		");
                // The condition built in the first column pass goes here, so the row is fetched
                // only when every primary-key parameter is present in the request.
                writer.Write("			if (" + paramCheck + ") {	");
                writer.WriteLine("");
                writer.Write("				" + dao.ClassName + " " + dao.InstanceVariableName + " = new " + dao.ClassName + "(dbManager);");
                writer.WriteLine("");
                writer.WriteLine("		        ");
                // Retrieve query string values and use them to select the appropriate row.
                foreach (TableColumn column in model.Table.Columns)
                {
                    if (column.IsPrimaryKeyField)
                    {
                        // The helper method name is built from the column's data type, so an int
                        // key calls getintParameter and a String key calls getStringParameter, in
                        // the same way getbooleanParameter is called for the add-mode flag.
                        writer.WriteLine("				" + column.LanguageDataType + " " + column.CodeVariableName + " = FacesRequestHelper.get" + column.LanguageDataType + "Parameter(" + NameHelper.convertCodeNameToConstantName(column.CodeVariableName) + "_PARAM);");
                    }
                }
                writer.WriteLine("				");
                
                // The argument list comes from the table's key-parameter names, so those names
                // must equal the CodeVariableName locals declared just above or the generated Java
                // will not compile.
                writer.WriteLine("				" + model.InstanceVariableName + " = " + dao.InstanceVariableName + ".find" + model.ClassName + "(" + model.Table.getPrimaryKeyFunctionParameterNames() + ");");
                
                // Store primary key values in member variables for updates.
                foreach (TableColumn column in model.Table.Columns)
                {
                    if (column.IsPrimaryKeyField && dao.IsPrimaryKeyUpdated)
                    {
                        writer.WriteLine(" ");
                        writer.WriteLine("				/* Store original value for updates. */");
                        // The originals are taken from the freshly loaded object, not from the
                        // request, so they reflect the key as stored in the database at load time.
                        writer.WriteLine("				" + column.CodeVariableName + "Original = " + model.InstanceVariableName + ".get" + column.CodePropertyName + "();");
                    }
                }

                // When key parameters are missing and the request is a postback, an empty model is
                // created for JSF to fill; on a first request without keys no branch runs and the
                // model field stays null.
                writer.WriteLine("			} else if (FacesRequestHelper.isPostBack()) {");
                writer.WriteLine("			    /*");
                writer.WriteLine("				 * If the primary key elements are not passed via the query string");
                writer.WriteLine("				 * create a new " + model.ClassName + " instance.  This");
                writer.WriteLine("			     * will occur on a \"postback\".");
                writer.WriteLine("				 */");
                writer.WriteLine("			    " + model.InstanceVariableName + " = new " + model.ClassName + "();");
                writer.WriteLine("			}");
                // The finally belongs to the generated try, so the connection opened by the
                // constructor is closed even when the lookups or the find call fail.
                writer.WriteLine("	    } finally {");
                writer.WriteLine("	        dbManager.close();");
                writer.WriteLine("	    }");
                writer.WriteLine("	}");
                

                
                
                // Lookup loading and its accessors are emitted only when at least one lookup field
                // was declared in the first pass.
                if (containsLookupValues)
                {
                    writer.WriteLine("	");
                    writer.WriteLine("	/**");
                    writer.WriteLine("	 * Retrieves lookup values from the database.  The lookup values will likely");
                    writer.WriteLine("	 * populate drop down list in the JSF page.");
                    writer.WriteLine("	 * @param dbManager DatabaseManager containing appropriate database ");
                    writer.WriteLine("	 * connectivity information used to retrieve lookup values.");
                    writer.WriteLine("	 * @throws Exception");
                    writer.WriteLine("	 */");
                    writer.WriteLine("	private void loadLookups(DatabaseManager dbManager) throws Exception {");
                    foreach (TableColumn column in model.Table.Columns)
                    {
                        // Hidden lookup columns get no load block, and the "load " prefix in the
                        // shared set ensures a lookup model used by several columns is queried
                        // only once.
                        if (column.Lookup != null && column.IsHidden == false && declaredLookups.Add("load " + column.Lookup.Model.InstanceVariableName))
                        {
                            writer.WriteLine("		" + column.Lookup.Dao.ClassName + " " + column.Lookup.Dao.InstanceVariableName + " = new " + column.Lookup.Dao.ClassName + "(dbManager);");
                            writer.WriteLine("		/* Set " + column.Lookup.Model.CollectionClass.InstanceVariableName + " attribute. */");
                            // Each lookup DAO lists every row of its model, and the result is
                            // turned into select items for a drop-down list.
                            writer.WriteLine("		Collection " + column.Lookup.Model.CollectionClass.InstanceVariableName + " = " + column.Lookup.Dao.InstanceVariableName + ".list" + column.Lookup.Model.ClassNamePlural + "();");
                            writer.WriteLine("		" + column.Lookup.Model.InstanceVariableName + "SelectItems = FacesUtils.getSelectItems(" + column.Lookup.Model.CollectionClass.InstanceVariableName + ",");
                            // The value field, text field, blank-entry flag and blank text come
                            // from the column definition; with IsBlankLookupIncluded false the
                            // generated call passes false followed by the blank text anyway.
                            writer.WriteLine("				\"" + column.LookupValueField + "\", \"" + column.LookupTextField + "\", " + (column.IsBlankLookupIncluded ? "true" : "false") + ", \"" + column.BlankLookupText + "\");");
                        }
                    }
                    writer.WriteLine("");

                    writer.WriteLine(" 	}");

                    // Write getter and setter methods for context specific list lookup values.
                    foreach (TableColumn column in model.Table.Columns)
                    {
                        // Deduplicated by the lookup model's class name rather than its instance
                        // name, so each getXSelectItems/setXSelectItems pair is written at most
                        // once.
                        if (column.Lookup != null && column.IsHidden == false && declaredLookups.Add("accessor " + column.Lookup.Model.ClassName))
                        {                      
                            writer.WriteLine("	/**");
                            writer.WriteLine("	 * Accessor for " + column.Lookup.Model.ClassName + " SelectItems.");
                            writer.WriteLine("	 * @return List of SelectItems.");
                            writer.WriteLine("	 */");
                            writer.WriteLine("	public List get" + column.Lookup.Model.ClassName + "SelectItems() {");
                            writer.WriteLine("		return " + column.Lookup.Model.InstanceVariableName + "SelectItems;");
                            writer.WriteLine("	}");
                            writer.WriteLine("	");
                            writer.WriteLine("	/**");
                            writer.WriteLine("	 * Mutator for " + column.Lookup.Model.ClassName + " SelectItems.");
                            writer.WriteLine("	 * @param " + column.Lookup.Model.InstanceVariableName + "SelectItems List of SelectItems.");
                            writer.WriteLine("	 */");
                            writer.WriteLine("	public void set" + column.Lookup.Model.ClassName + "SelectItems(List " + column.Lookup.Model.InstanceVariableName + "SelectItems) {");
                            writer.WriteLine("		this." + column.Lookup.Model.InstanceVariableName + "SelectItems = " + column.Lookup.Model.InstanceVariableName + "SelectItems;");
                            writer.WriteLine("	}");
                        }
                    }
                }


                // Getter and setter methods for main object member variable.
                writer.WriteLine("	");
                writer.WriteLine("	/**");
                writer.WriteLine("	 * Accessor for " + model.ClassName + " model class.");
                writer.WriteLine("	 * @return " + model.ClassName + " instance.");
                writer.WriteLine("	 */");
                // JSF page bindings go through this getter and setter pair, so the names are
                // derived from the model's class name to match the page generated for the same
                // model.
                writer.WriteLine("	public " + model.ClassName + " get" + model.ClassName + "() {");
                writer.WriteLine("		return " + model.InstanceVariableName + ";");
                writer.WriteLine("	}");
                writer.WriteLine("    ");
                writer.WriteLine("	/**");
                writer.WriteLine("	 * Mutator for " + model.ClassName + " model class.");
                writer.WriteLine("	 * @param " + model.InstanceVariableName + " " + model.ClassName + " instance.");
                writer.WriteLine("	 */");
                writer.WriteLine("	public void set" + model.ClassName + "(" + model.ClassName + " " + model.InstanceVariableName + ") {");
                writer.WriteLine("		this." + model.InstanceVariableName + " = " + model.InstanceVariableName + ";");
                writer.WriteLine("	}");
                writer.WriteLine("");
    
                // Getter and setter methods for finishUrl.
                writer.WriteLine("	/**");
                writer.WriteLine("	 * Accessor to get the finish URL that should be redirected to once ");
                writer.WriteLine("	 * processing is completed.");
                writer.WriteLine("	 * @return URL as a String.");
                writer.WriteLine("	 */");
                // Repeats the list-page default lazily, so a finishUrl cleared through the setter
                // still resolves to the list page when read.
                writer.WriteLine("	public String getFinishUrl() {");
                writer.WriteLine("		if (finishUrl == null) {");
                writer.WriteLine("			finishUrl = \"" + jsf.ListWebPageNameWithType + "\";");
                writer.WriteLine("		}");
                writer.WriteLine("		");
                writer.WriteLine("		return finishUrl;");
                writer.WriteLine("	}");
                writer.WriteLine("	");
                writer.WriteLine("	/**");
                writer.WriteLine("	 * Mutator to set the finish URL.");
                writer.WriteLine("	 * @param finishUrl URL as a String.");
                writer.WriteLine("	 */");
                writer.WriteLine("	public void setFinishUrl(String finishUrl) {");
                writer.WriteLine("		this.finishUrl = finishUrl;");
                writer.WriteLine("	}");
                writer.WriteLine("	");

                // Getter and setter methods for addMode.
                writer.WriteLine("	/**");
                writer.WriteLine("	 * Accessor for add mode flag.");
                writer.WriteLine("	 * @return True if in add mode, false if in edit mode.");
                writer.WriteLine("	 */");
                writer.WriteLine("	public boolean getAddMode() {");
                writer.WriteLine("		return addMode;");
                writer.WriteLine("	}");
                writer.WriteLine("	");
                writer.WriteLine("	/**");
                writer.WriteLine("	 * Mutator for add mode flag.");
                writer.WriteLine("	 * @param addMode True if in add mode, false if in edit mode.");
                writer.WriteLine("	 */");
                writer.WriteLine("	public void setAddMode(boolean addMode) {");
                writer.WriteLine("		this.addMode = addMode;");
                writer.WriteLine("	}");
                writer.WriteLine("");
           
                // Write save method.
                writer.WriteLine("	/**");
                writer.WriteLine("	 * Saves the current " + model.ClassName + ".  If in add mode a new record");
                writer.WriteLine("	 * is added to the database.  If in edit mode, an existing record is updated.");
                writer.WriteLine("	 * Once the persistence is completed the user is redirected to the");
                writer.WriteLine("	 * currently specified finish URL.");
                writer.WriteLine("	 * @param actionEvent JSF ActionEvent.");
                writer.WriteLine("     * @throws Exception");
                writer.WriteLine("	 */");
                // The generated save method adds or updates based on addMode, closes the
                // connection, and only then redirects; an exception from the DAO skips the
                // redirect because it propagates out of the try.
                writer.WriteLine("	public void save" + model.ClassName + "(ActionEvent actionEvent) throws Exception {");
                writer.WriteLine("");
                
                /* Create a StringBuilder instance in case there any primary key fields */
                StringBuilder extraParams = new StringBuilder("");
                
                writer.WriteLine("		DatabaseManager dbManager = new DatabaseManager();");
                writer.WriteLine("        ");
                writer.WriteLine("		try {");
                writer.WriteLine("			" + dao.ClassName + " " + dao.InstanceVariableName + " = new " + dao.ClassName + "(dbManager);");
                writer.WriteLine("            ");
                writer.WriteLine("			if (addMode) {");
                writer.WriteLine("				" + dao.InstanceVariableName + ".add" + model.ClassName + "(" + model.InstanceVariableName + ");");
                writer.WriteLine("			} else {");
                if (dao.IsPrimaryKeyUpdated)
                {
                    // With keys orderId and lineNo this becomes ", orderIdOriginal,
                    // lineNoOriginal", producing an update call with the model followed by both
                    // original keys.
                    extraParams = new StringBuilder("");
                    foreach (TableColumn column in model.Table.Columns)
                    {
                        if (column.IsPrimaryKeyField)
                        {
                            extraParams.Append(", " + column.CodeVariableName + "Original");
                        }
                    }
                    // The DAO's update method must accept the original key values after the model,
                    // in the same column order used here, when primary keys are updatable.
                    writer.WriteLine("				" + dao.InstanceVariableName + ".update" + model.ClassName + "(" + model.InstanceVariableName + extraParams.ToString() + ");");
                }
                else
                {
                    writer.WriteLine("				" + dao.InstanceVariableName + ".update" + model.ClassName + "(" + model.InstanceVariableName + ");");
                }
                writer.WriteLine("			}");
                writer.WriteLine("		} finally {");
                writer.WriteLine("			dbManager.close();");
                writer.WriteLine("		}");
                writer.WriteLine("");
                // The redirect uses the bean's finishUrl field, which the constructor defaulted to
                // the list page when no parameter was given.
                writer.WriteLine("		FacesContext.getCurrentInstance().getExternalContext().redirect(finishUrl);");
                writer.WriteLine("	}");

                // Exposes each stored original key as a bean property, in the same column order
                // and under the same condition as the fields declared earlier.
                foreach (TableColumn column in model.Table.Columns)
                {
                    if (column.IsPrimaryKeyField && dao.IsPrimaryKeyUpdated)
                    {
                        writer.WriteLine(" ");
                        writer.WriteLine("	/**");
                        writer.WriteLine("	 * Accessor for " + column.CodePropertyName + "Original property.");
                        writer.WriteLine("	 * @return " + column.CodePropertyName + "Original value.");
                        writer.WriteLine("	 */");
                        writer.WriteLine("	public " + column.LanguageDataType + " get" + column.CodePropertyName + "Original() {");
                        writer.WriteLine("		return " + column.CodeVariableName + "Original;");
                        writer.WriteLine("	}");
                        writer.WriteLine("	/**");
                        writer.WriteLine("	 * Mutator for " + column.CodePropertyName + "Original property.");
                        writer.WriteLine("	 * @param " + column.CodeVariableName + "Original New value.");
                        writer.WriteLine("	 */");
                        writer.WriteLine("	public void set" + column.CodePropertyName + "Original(" + column.LanguageDataType + " " + column.CodeVariableName + "Original) {");
                        writer.WriteLine("		this." + column.CodeVariableName + "Original = " + column.CodeVariableName + "Original;");
                        writer.WriteLine("	}");
                    }
                }
                writer.WriteLine("	");
                writer.WriteLine("	/**");
                writer.WriteLine("	 * Cancels the current add or edit operation.  The user is redirected to");
                writer.WriteLine("	 * the currently specified finish URL by this function.");
                writer.WriteLine("	 * @param actionEvent JSF ActionEvent.");
                writer.WriteLine("     * @throws Exception");
                writer.WriteLine("	 */");
                // cancel redirects using the submitted value of the component bound through
                // uiFinishUrl, so the JSF page must bind its hidden finish-URL field to this
                // property for cancel to work.
                writer.WriteLine("	public void cancel(ActionEvent actionEvent) throws Exception {");
                writer.WriteLine("		/*");
                writer.WriteLine("         * Retrieve the redirect URL from a hidden form field.  When a command");
                writer.WriteLine("		 * button has immediate=\"true\" the JSF lifecycle will not restore the ");
                writer.WriteLine("		 * finishUrl value, so we use the submitted value for the hdnFinishUrl");
                writer.WriteLine("		 * component.");
                writer.WriteLine("		 */");
                writer.WriteLine("		FacesContext.getCurrentInstance().getExternalContext().redirect(");
                writer.WriteLine("			uiFinishUrl.getSubmittedValue().toString());");
                writer.WriteLine("	}");
                writer.WriteLine("	");

                writer.WriteLine("	/**");
                writer.WriteLine("	 * Accessor for uiFinishUrl.");
                writer.WriteLine("	 * @return UIInput for the hidden finish URL.");
                writer.WriteLine("	 */");
                // These accessors are what the page's component binding uses to supply the UIInput
                // that cancel reads from.
                writer.WriteLine("	public UIInput getUiFinishUrl() {");
                writer.WriteLine("		return uiFinishUrl;");
                writer.WriteLine("	}");
                writer.WriteLine("	");
                writer.WriteLine("	/**");
                writer.WriteLine("	 * Mutator for uiFinishUrl.");
                writer.WriteLine("	 * @param uiFinishUrl UIInput for hidden finish URL.");
                writer.WriteLine("	 */");
                writer.WriteLine("	public void setUiFinishUrl(UIInput uiFinishUrl) {");
                writer.WriteLine("		this.uiFinishUrl = uiFinishUrl;");
                writer.WriteLine("	}");
                writer.WriteLine("	");

                // The "Custom Code" section is placed just before the closing brace so
                // hand-written methods stay inside the generated class after regeneration.
                writer.WriteLine(FileHelper.WriteUserCodeSection("Custom Code", model.ProgrammingLanguage, app));
                writer.WriteLine("}");
            }
            finally
            {
                // Closing flushes everything buffered to the output file; this runs even when
                // writing fails, so no open handle is left on the file.
                writer.Close();
            }
        }
    }
}
