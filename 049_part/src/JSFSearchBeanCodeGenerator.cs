/*
 * Writes the Java source of a JSF backing bean for a search page to outputFilePath, replacing
 * whatever file was there. generateCode first reads the user code sections already in that file
 * into app, then writes the package, imports, fields, constructor, lookup loading, accessors, the
 * search action and the match type options in a fixed order, re-emitting the saved sections at
 * three labeled points. Three passes over the table's columns drive the lookup output, and each
 * pass emits at most one block per lookup model name. The stream is closed in a finally block, so
 * an exception partway leaves a partial file behind.
 */
using System;
using System.IO;
using System.Collections.Generic;
using SourceCutter;
using SourceCutter.Models;
using SourceCutter.Generators;

	/// <summary>
	/// Code generation for JSF search bean.
	/// </summary>
public class JSFSearchBeanCodeGenerator: IJsfUserInterfaceCodeGenerator {
	
#region ICodeGenerator Members
	
	/// <summary>
	/// Method to generate JSF search bean code.
	/// </summary>
	/// <param name="model">ModelParams containing model parameters.</param>
	/// <param name="dao">DaoParams containing data access object parameters.</param>
	/// <param name="jsf">JsfParams containing JSF parameters.</param>
	/// <param name="outputFilePath">Path of JSF search bean Java file to be generated.</param>
	/// <param name="project">SourceCutterProject containing project configuration parameters.</param>
	/// <param name="app">SourceCutterApplication object.</param>
	public void generateCode(ModelParams model, DaoParams dao, JsfParams jsf, string outputFilePath,
		SourceCutterProject project, SourceCutterApplication app) {
		
		// This must run before the StreamWriter below opens the same path, because that
		// constructor truncates an existing file; reading afterwards would find no custom sections
		// to carry over. The sections are kept on app, which every later WriteUserCodeSection call
		// receives.
		app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(
			outputFilePath, model.ProgrammingLanguage);

		StreamWriter outputStream = new StreamWriter(outputFilePath);
		try {
			// The Java class name is the converted page name plus "Bean". The constructor
			// declaration below reuses this variable, and it has to, since a Java constructor must
			// match its class name.
			string backingBeanClassName = NameHelper.convertDbNameToCodeName(jsf.SearchWebPageName, false) + "Bean";
			
			bool isInternationalized = project.IsInternationalized;
			// Only the field pass below sets this flag. It later decides whether the constructor
			// calls loadLookups and whether that method and the lookup accessors are emitted,
			// which keeps the call and the method in step.
			bool lookupModelsExist = false;
			
			// package
			outputStream.Write("package ");
			outputStream.Write(NameHelper.getFullClassName(
				project.DefaultNamespace, jsf.SearchPackage));
			outputStream.WriteLine(";");
			outputStream.WriteLine();
			
			// imports
			outputStream.Write("import ");
			outputStream.Write(NameHelper.getFullClassName(
				project.DefaultNamespace, dao.Namespace));
			outputStream.WriteLine(".*;");
				
			outputStream.Write("import ");
			outputStream.Write(NameHelper.getFullClassName(
				project.DefaultNamespace, model.Namespace));
			outputStream.WriteLine(".*;");
			outputStream.WriteLine("import com.ixlazo.sql.*;");
			outputStream.WriteLine("import javax.faces.event.*;");
			outputStream.WriteLine("import javax.faces.context.*;");
			outputStream.WriteLine("import com.ixlazo.faces.*;");
			outputStream.WriteLine("import java.util.*;");
			outputStream.WriteLine("import java.net.*;");
			
			outputStream.WriteLine("import javax.faces.model.*;");
			// Writes back any text saved under this label from the previous file, so hand-written
			// imports survive regeneration.
			outputStream.WriteLine(FileHelper.WriteUserCodeSection("Custom Imports", model.ProgrammingLanguage, app));
			outputStream.WriteLine("");
			
			outputStream.WriteLine("/**");
			outputStream.WriteLine(" * JSF Backing Bean used to support Search JSF pages for " + model.ClassName + " objects.");
			outputStream.WriteLine(" */");
			
			outputStream.Write("public class ");
			outputStream.Write(backingBeanClassName);
			outputStream.WriteLine(" {");
			
			// Same mechanism as the imports section, placed inside the class body so saved fields
			// stay members of the bean.
			outputStream.WriteLine(FileHelper.WriteUserCodeSection("Custom Member Variables", model.ProgrammingLanguage, app));
			
			outputStream.WriteLine("	/**");
			outputStream.WriteLine("	 * Parameter name used to pass search parameters to other pages. ");
			outputStream.WriteLine("	 */");
			outputStream.WriteLine("	public final static String SEARCH_PARAMS = \"searchParams\";");
			outputStream.WriteLine("	");

			outputStream.WriteLine("	/**");
			outputStream.WriteLine("	 * Boolean flag indicating if all parameters should be matched.  If true");
			outputStream.WriteLine("	 * all parameters must be matched, if false any parameter may be matched.");
			outputStream.WriteLine("	 */");
			outputStream.WriteLine("	public final static String MATCH_ALL_PARAM = \"matchAll\";");
			outputStream.WriteLine("	");
			
			// The search model field. It stays null until the generated constructor runs on a
			// postback.
			outputStream.Write("	private ");
			outputStream.Write(model.SearchClass.ClassName);
			outputStream.Write(" ");
			outputStream.Write(model.SearchClass.InstanceVariableName);
			outputStream.WriteLine(";");
			
			outputStream.WriteLine("	private List matchTypeSelectItems;");
			
			// add select item containers for lookup instance attributes.
			HashSet<string> declaredLookups = new HashSet<string>();
			// HashSet.Add returns false for a name it already holds, so each pass emits only one
			// block per lookup model. Each pass needs its own set because each one walks all the
			// columns again from the start.
			HashSet<string> loadedLookups = new HashSet<string>();
			HashSet<string> accessedLookups = new HashSet<string>();
			// Unlike the two later passes, this one does not skip hidden columns. A hidden
			// searchable lookup column still gets a field and sets lookupModelsExist, even though
			// loadLookups and the accessors leave it out.
			foreach (TableColumn column in model.Table.Columns) {
				// A column counts as searchable when SearchTypeId is nonzero. Each searchable
				// column with a lookup gets one List field named after the lookup model, and
				// columns sharing a lookup model share that one field.
				if (column.SearchTypeId != 0
					&& column.Lookup != null
					&& declaredLookups.Add(column.Lookup.Model.InstanceVariableName)) {
					outputStream.Write("	private List ");
					outputStream.Write(column.Lookup.Model.InstanceVariableName);
					outputStream.WriteLine("SelectItems;");	
					lookupModelsExist = true;
				}
			}
			
			outputStream.WriteLine("");
			
			// constructor
			outputStream.WriteLine("	/**");
			outputStream.WriteLine("	 * Constructor.");
			outputStream.WriteLine("	 * @throws Exception");
			outputStream.WriteLine("	 */");
			outputStream.Write("	public ");
			outputStream.Write(backingBeanClassName);
			outputStream.WriteLine("() throws Exception {");
			outputStream.WriteLine("		");
			// In the generated constructor, the search model is created only on a postback. On the
			// first GET the field stays null, which is why the generated getMatchAll and
			// setMatchAll check for null.
			outputStream.WriteLine("		if (FacesRequestHelper.isPostBack()) {");
			outputStream.WriteLine("			/*");
			outputStream.WriteLine("			 * Do not create the model bean on a \"get\" so native values properly");
			outputStream.WriteLine("			 * initialize to blank in text controls.");
			outputStream.WriteLine("			 */");
			outputStream.Write("			");
			outputStream.Write(model.SearchClass.InstanceVariableName);
			outputStream.Write(" = new ");
			outputStream.Write(model.SearchClass.ClassName);
			outputStream.WriteLine("();");
			outputStream.WriteLine("		}");
			outputStream.WriteLine("		");
			
			// The generated code closes the DatabaseManager in a finally block, so the connection
			// is released even when loadLookups throws.
			if (lookupModelsExist) {
				outputStream.WriteLine("		DatabaseManager dbManager = new DatabaseManager();");
				outputStream.WriteLine("		");
				outputStream.WriteLine("		try {");
				outputStream.WriteLine("			loadLookups(dbManager);");
				outputStream.WriteLine("		} finally {");
				outputStream.WriteLine("			dbManager.close();");
				outputStream.WriteLine("		}");
			}
				
			outputStream.WriteLine("	}");
			
			// load lookup data.
			if (lookupModelsExist) {
				outputStream.WriteLine("	");
				
				outputStream.WriteLine("	/**");
				outputStream.WriteLine("	 * Retrieves lookup values from the database.  The lookup values will likely");
				outputStream.WriteLine("	 * populate drop down list in the JSF page.");
				outputStream.WriteLine("	 * @param dbManager DatabaseManager containing appropriate database ");
				outputStream.WriteLine("	 * connectivity information used to retrieve lookup values.");
				outputStream.WriteLine("	 */");
				outputStream.WriteLine("	private void loadLookups(DatabaseManager dbManager) throws Exception {");
				
				foreach (TableColumn column in model.Table.Columns) {	
					// This filter adds !IsHidden and deduplicates by model name. If two searchable
					// columns share the lookup model name "status", only the first column's
					// LookupValueField, LookupTextField and blank-entry settings reach the
					// generated call; loadedLookups.Add rejects the second.
					if ((column.SearchTypeId != 0) 
							&&  column.Lookup != null
							&&  !column.IsHidden
							&&  loadedLookups.Add(column.Lookup.Model.InstanceVariableName)) {
						// For each lookup the generated code builds a DAO on the shared dbManager
						// and fetches a Collection through list plus the model's plural class
						// name. It then turns that Collection into the select item field with
						// FacesUtils.getSelectItems.
						outputStream.Write("		");
						outputStream.Write(column.Lookup.Dao.ClassName);
						outputStream.Write(" ");
						outputStream.Write(column.Lookup.Dao.InstanceVariableName);
						outputStream.Write(" = new ");
						outputStream.Write(column.Lookup.Dao.ClassName);
						outputStream.WriteLine("(dbManager);");
						outputStream.Write("		/* Set ");
						outputStream.Write(column.Lookup.Model.CollectionClass.InstanceVariableName);
						outputStream.WriteLine(" attribute. */");
						outputStream.Write("		Collection ");
						outputStream.Write(column.Lookup.Model.CollectionClass.InstanceVariableName);
						outputStream.Write(" = ");
						outputStream.Write(column.Lookup.Dao.InstanceVariableName);
						outputStream.Write(".list");
						outputStream.Write(column.Lookup.Model.ClassNamePlural);
						outputStream.WriteLine("();");
						
						outputStream.Write("		");
						outputStream.Write(column.Lookup.Model.InstanceVariableName);
						outputStream.Write("SelectItems = FacesUtils.getSelectItems(");
						outputStream.Write(column.Lookup.Model.CollectionClass.InstanceVariableName);
						outputStream.WriteLine(",");
						// The arguments to getSelectItems are, in order: the value field name, the
						// text field name, whether to add a blank entry, and the text of that
						// blank entry.
						outputStream.Write("				\"");
						outputStream.Write(column.LookupValueField);
						outputStream.Write("\", \"");
						outputStream.Write(column.LookupTextField);
						outputStream.Write("\", ");
						// Converts the C# bool into the Java literal true or false.
						outputStream.Write((column.IsBlankLookupIncludedSearch) ? "true" : "false");
						outputStream.Write(", \"");
						outputStream.Write(column.BlankLookupTextSearch);
						outputStream.WriteLine("\");");
					}
				}
				
				outputStream.WriteLine("");
				outputStream.WriteLine(" 	}");
				
				foreach (TableColumn column in model.Table.Columns) {	
					// This uses the same filter as loadLookups, so every list that gets loaded
					// also gets a getter and a setter. Suppose the model's ClassName is Status and
					// its instance name is status: the output is getStatusSelectItems and
					// setStatusSelectItems, both working on statusSelectItems.
					if ((column.SearchTypeId != 0) 
							&&  column.Lookup != null
							&&  !column.IsHidden
							&&  accessedLookups.Add(column.Lookup.Model.InstanceVariableName)) {
						// accessor for lookup select item collection instances.
						outputStream.WriteLine("");
						outputStream.WriteLine("	/**");
						outputStream.Write("	 * Accessor for ");
						outputStream.Write(column.Lookup.Model.ClassName);
						outputStream.WriteLine(" SelectItems.");
						outputStream.WriteLine("	 * @return List of SelectItems.");
						outputStream.WriteLine("	 */");
						outputStream.Write("	public List get");
						outputStream.Write(column.Lookup.Model.ClassName);
						outputStream.WriteLine("SelectItems() {");
						outputStream.Write("		return ");
						outputStream.Write(column.Lookup.Model.InstanceVariableName);
						outputStream.WriteLine("SelectItems;");
						outputStream.WriteLine("	}");
									
						// mutator for lookup select item collection instances.
						outputStream.WriteLine("		");
						outputStream.WriteLine("	/**");
						outputStream.Write("	 * Mutator for ");
						outputStream.Write(column.Lookup.Model.ClassName);
						outputStream.WriteLine(" SelectItems.");
						outputStream.Write("	 * @param ");
						outputStream.Write(column.Lookup.Model.InstanceVariableName);
						outputStream.WriteLine("SelectItems List of SelectItems.");
						outputStream.WriteLine("	 */");
						outputStream.Write("	public void set");
						outputStream.Write(column.Lookup.Model.ClassName);
						outputStream.Write("SelectItems(List ");
						outputStream.Write(column.Lookup.Model.InstanceVariableName);
						outputStream.WriteLine("SelectItems) {");
						outputStream.Write("		this.");
						outputStream.Write(column.Lookup.Model.InstanceVariableName);
						outputStream.Write("SelectItems = ");
						outputStream.Write(column.Lookup.Model.InstanceVariableName);
						outputStream.WriteLine("SelectItems;");
						outputStream.WriteLine("	}");
					}
				}
			}
			
			outputStream.WriteLine("	");
			
			// generate mutator/accessor for model class.
			outputStream.WriteLine("	/**");
			outputStream.Write("	 * Accessor for ");
			outputStream.Write(model.SearchClass.ClassName);
			outputStream.WriteLine(" model class.");
			outputStream.Write("	 * @return ");
			outputStream.Write(model.SearchClass.ClassName);
			outputStream.WriteLine(" instance.");
			outputStream.WriteLine("	 */");
			// The getter is named get plus the search class name, so the page binds to a property
			// named after the class, not after the field.
			outputStream.Write("	public ");
			outputStream.Write(model.SearchClass.ClassName);
			outputStream.Write(" get");
			outputStream.Write(model.SearchClass.ClassName);
			outputStream.WriteLine("() {");
			outputStream.Write("		return ");
			outputStream.Write(model.SearchClass.InstanceVariableName);
			outputStream.WriteLine(";");
			outputStream.WriteLine("	}");
            outputStream.WriteLine("    ");
			outputStream.WriteLine("	/**");
			outputStream.Write("	 * Mutator for ");
			outputStream.Write(model.SearchClass.ClassName);
			outputStream.WriteLine(" model class.");
			outputStream.Write("	 * @param ");
			outputStream.Write(model.SearchClass.InstanceVariableName);
			outputStream.Write(" ");
			outputStream.Write(model.SearchClass.ClassName);
			outputStream.WriteLine(" instance.");
			outputStream.WriteLine("	 */");
			outputStream.Write("	public void set");
			outputStream.Write(model.SearchClass.ClassName);
			outputStream.Write("(");
			outputStream.Write(model.SearchClass.ClassName);
			outputStream.Write(" ");
			outputStream.Write(model.SearchClass.InstanceVariableName);
			outputStream.WriteLine(") {");
			outputStream.Write("		this.");
			outputStream.Write(model.SearchClass.InstanceVariableName);
			outputStream.Write(" = ");
			outputStream.Write(model.SearchClass.InstanceVariableName);
			outputStream.WriteLine(";");
			outputStream.WriteLine("	}");
			
			// generate accessor and mutator for matchAll property.
			outputStream.WriteLine("	");
			outputStream.WriteLine("	/**");
			outputStream.WriteLine("	 * Accessor for matchAll property.");
			outputStream.WriteLine("	 * @return true if all criteria should be matched, false if any criteria");
			outputStream.WriteLine("	 * should be matched.");
			outputStream.WriteLine("	 */");
			// When the search model is null, as on a first GET, the generated getter falls back to
			// true, so the match type control starts on "match all".
			outputStream.WriteLine("	public boolean getMatchAll() {");
			outputStream.Write("		if (");
			outputStream.Write(model.SearchClass.InstanceVariableName);
			outputStream.WriteLine(" != null) {");
			outputStream.Write("			return ");
			outputStream.Write(model.SearchClass.InstanceVariableName);
			outputStream.WriteLine(".getMatchAll();");
			outputStream.WriteLine("		} else {");
			outputStream.WriteLine("			/* Default to true. */");
			outputStream.WriteLine("			return true;");
			outputStream.WriteLine("		}");
			outputStream.WriteLine("	}");
            outputStream.WriteLine("    ");
			outputStream.WriteLine("	/**");
			outputStream.WriteLine("	 * Mutator for matchAll property.");
			outputStream.WriteLine("	 * @param matchAll true if all criteria should be matched, false if any criteria");
			outputStream.WriteLine("	 * should be matched.");
			outputStream.WriteLine("	 */");
			// When the search model is null, the generated setter ignores the value.
			outputStream.WriteLine("	public void setMatchAll(boolean matchAll) {");
			outputStream.Write("		if (");
			outputStream.Write(model.SearchClass.InstanceVariableName);
			outputStream.WriteLine(" != null) {");
			outputStream.Write("			");
			outputStream.Write(model.SearchClass.InstanceVariableName);
			outputStream.WriteLine(".setMatchAll(matchAll);");
			outputStream.WriteLine("		}");
			outputStream.WriteLine("	}");
			
			outputStream.WriteLine("	");
			
			// generate search method.
			outputStream.WriteLine("	/**");
			outputStream.Write("	 * Searches for ");
			outputStream.Write(model.ClassNamePlural);
			outputStream.WriteLine(" that meet the specified ");
			outputStream.WriteLine("	 * search criteria.  The response is redirected to the list page to perform");
			outputStream.WriteLine("	 * the search.");
			outputStream.WriteLine("	 * @param actionEvent JSF ActionEvent.");
			outputStream.WriteLine("	 */");
			// The action method is named search plus the model's plural class name, and it takes a
			// JSF ActionEvent.
			outputStream.Write("	public void search");
			outputStream.Write(model.ClassNamePlural);
			outputStream.WriteLine("(ActionEvent actionEvent) throws Exception {");
			outputStream.WriteLine("");
			// Given a list page value L, the generated code redirects the browser to
			// L?searchParams= followed by the search model's values string, URL-encoded as UTF-8.
			// The list page then runs the search from that parameter.
			outputStream.WriteLine("		FacesContext.getCurrentInstance().getExternalContext().redirect(");
			outputStream.Write("			\"");
			outputStream.Write(jsf.ListWebPageNameWithType);
			outputStream.WriteLine("\" + ");
			outputStream.WriteLine("			\"?\" + SEARCH_PARAMS + \"=\" + ");
			outputStream.Write("			URLEncoder.encode(");
			outputStream.Write(model.SearchClass.InstanceVariableName);
			outputStream.WriteLine(".getValuesString(), \"UTF-8\"));");
			outputStream.WriteLine("	}");
			
			outputStream.WriteLine("	");
			
			// generate accessors/mutators for match type select items.
			outputStream.WriteLine("	/**");
			outputStream.WriteLine("	 * Accessor to get match type select items.");
			outputStream.WriteLine("	 * @return List of SelectItems.");
			outputStream.WriteLine("	 */");
			// The generated getter builds the list lazily, on the first call for each bean
			// instance. Boolean.TRUE is paired with "match all", which matches the meaning of
			// getMatchAll.
			outputStream.WriteLine("	public List getMatchTypeSelectItems() throws Exception {");
			outputStream.WriteLine("		if (matchTypeSelectItems == null) {");
			outputStream.WriteLine("			matchTypeSelectItems = new ArrayList();");
			outputStream.WriteLine("            ");
			// Internationalized projects read the labels from the resource bundle keys MatchAll
			// and MatchAny; other projects get fixed English labels.
			if (isInternationalized) {
				outputStream.WriteLine("			matchTypeSelectItems.add(new SelectItem(Boolean.TRUE, ");
				outputStream.WriteLine("				FacesUtils.getBundleString(\"MatchAll\")));");
				outputStream.WriteLine("			matchTypeSelectItems.add(new SelectItem(Boolean.FALSE, ");
				outputStream.WriteLine("				FacesUtils.getBundleString(\"MatchAny\")));");	
			} else {
				outputStream.WriteLine("			matchTypeSelectItems.add(new SelectItem(Boolean.TRUE, \"Match All\"));");
				outputStream.WriteLine("			matchTypeSelectItems.add(new SelectItem(Boolean.FALSE, \"Match Any\"));");
			}
			outputStream.WriteLine("		}");
			outputStream.WriteLine("        ");
			outputStream.WriteLine("		return matchTypeSelectItems;");
			outputStream.WriteLine("	}");
            outputStream.WriteLine("    ");
			outputStream.WriteLine("	/**");
			outputStream.WriteLine("	 * Mutator for match type select items.");
			outputStream.WriteLine("	 * @param matchTypeSelectItems List of SelectItems.");
			outputStream.WriteLine("	 */");
			outputStream.WriteLine("	public void setMatchTypeSelectItems(List matchTypeSelectItems) {");
			outputStream.WriteLine("		this.matchTypeSelectItems = matchTypeSelectItems;");
			outputStream.WriteLine("	}");
			
			outputStream.WriteLine("	");
			// The last custom section goes just before the closing brace, so hand-written methods
			// stay inside the class.
			outputStream.WriteLine(FileHelper.WriteUserCodeSection("Custom Code", model.ProgrammingLanguage, app));
			
			outputStream.WriteLine("}");
		} finally {
			// Close flushes the buffered text to disk. Without it the generated file could be
			// missing its tail.
			outputStream.Close();
		}
	}

#endregion

}
