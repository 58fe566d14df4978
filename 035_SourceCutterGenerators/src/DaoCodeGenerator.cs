/*
 * Writes one Java data access class for a model and its table by streaming source text through a
 * single StreamWriter in a fixed order: package and imports, a class comment mapping columns to
 * properties, constants and a constructor, private helpers, then the public list, count, map,
 * search, find-by, add, update, find and delete methods. Hand-written user code sections are read
 * from the old file before it is overwritten and are written back at three marked points, so they
 * survive regeneration. Model and DAO flags (strong collections, search, found-by columns, primary
 * key updates, a default order by) decide which methods appear and which collection types they
 * use. The emitted methods call each other by the names written here, so those names must stay in
 * step across all sections.
 */
using System;
using System.IO;
using SourceCutter.Models;

namespace SourceCutter.Generators
{
	/// <summary>
	/// Generates Java DAO classes that persist and retrieve the model
	/// objects of a database table.  The generated code is written to
	/// the specified output file.
	/// </summary>
	public class DaoCodeGenerator : IDaoCodeGenerator
	{
		/// <summary>
		/// Creates a class file that corresponds to the specified Model object.
        /// </summary>
        /// <param name="model">
        /// The Model class for which the DAO code should be generated.
        /// </param>
        /// <param name="dao">
        /// The DAO class for which the code should be generated.
        /// </param>
        /// <param name="outputFilePath">
        /// Complete output path for the generated code file.
        /// </param>
        /// <param name="project">
        /// The current project.
        /// </param>
        /// <param name="app">
        /// The application object.
        /// </param>
        public void generateCode(
            ModelParams model,
            DaoParams dao,
            string outputFilePath,
            SourceCutterProject project,
            SourceCutterApplication app)
		{
            //Retrieve any existing user code sections from the file.
            app.ExistingUserCodeSections =
                FileHelper.GetUserCodeSections(
                    outputFilePath,
                    model.ProgrammingLanguage);

			// Opening a StreamWriter on a path truncates an existing file, so the user sections
			// have to be read before this line; reversing the two steps would lose every
			// hand-written section.
			StreamWriter sw = new StreamWriter(outputFilePath);

			// The finally block closes the writer even when a helper or model property throws
			// partway through, so the file handle is released although the output file is left
			// incomplete.
			try
			{
				// The package name joins the project default namespace with the DAO namespace,
				// passing null where the import lines below pass a class name.
				sw.Write("package ");
                sw.Write(NameHelper.getFullClassName(
                    project.DefaultNamespace,
                    dao.Namespace,
                    null
                ));
				sw.WriteLine(";");
				sw.WriteLine("");

				// Read once here because the general, search and found-by map builders all key
				// their maps by this property's getter.
				string primaryKeyProperty = model.Table.PrimaryKeyProperty;

				// These imports are written for every table; only the collection imports below
				// depend on a flag.
				sw.WriteLine("import java.sql.*;");
				sw.WriteLine("import java.util.*;");
				sw.WriteLine("import com.ixlazo.sql.*;");
				sw.WriteLine("import com.ixlazo.util.*;");
				// The wildcard import of the model package lets the generated code name every
				// class in that package without qualification.
				sw.Write("import ");
                sw.Write(NameHelper.getFullClassName(
                    project.DefaultNamespace,
                    model.Namespace,
                    null
                ));
				sw.WriteLine(".*;");

                // Strong collection and dictionary classes live in their own packages, so they are
                // imported only when the model uses them; otherwise the generated code uses the
                // java.util types already covered by java.util.*.
                if (model.UseStrongCollections)
                {
                    //Import the collections.
                    sw.Write("import ");
                    sw.Write(NameHelper.getFullClassName(
                        project.DefaultNamespace,
                        model.CollectionClass.Namespace,
                        model.CollectionClass.ClassName));
                    sw.WriteLine(";");

                    //Import the dictionaries.
                    sw.Write("import ");
                    sw.Write(NameHelper.getFullClassName(
                        project.DefaultNamespace,
                        model.DictionaryClass.Namespace,
                        model.DictionaryClass.ClassName));
                    sw.WriteLine(";");
                }

                //Write out the custom import statements.
                sw.WriteLine(
                    FileHelper.WriteUserCodeSection(
                        "Custom Imports",
                        model.ProgrammingLanguage,
                        app));

				sw.WriteLine("");
				// The class comment documents the column-to-property mapping that the row mapper
				// below applies.
				sw.WriteLine("/**");
				sw.Write(" * Data access class used to persist and retrieve ");
				sw.Write(model.ClassName);
				sw.WriteLine(" objects.");
				sw.Write(" * The following database field to ");
				sw.Write(model.ClassName);
				sw.WriteLine(" property mapping is used:");

                // One line per column in table order; for example a column FIRST_NAME with
                // property FirstName produces " * FIRST_NAME => FirstName".
                foreach (TableColumn column in model.Table.Columns)
                {
                    sw.Write(" * ");
                    sw.Write(column.Name);
                    sw.Write(" => ");
                    sw.WriteLine(column.CodePropertyName);
                }

				sw.WriteLine(" */");
				// The class is named from the DAO settings while everything it handles is named
				// from the model.
				sw.Write("public class ");
				sw.Write(dao.ClassName);
				sw.WriteLine(" {");
                
                //Write out the member variables.
				sw.WriteLine("");
				// The member-variables user section is written before the generated fields, so
				// hand-written fields appear at the top of the class body.
				sw.WriteLine(
                    FileHelper.WriteUserCodeSection(
                        "Custom Member Variables",
                        model.ProgrammingLanguage,
                        app));

				sw.Write("\tprivate final static String ADD_DB_COLS = \"");
                sw.Write(model.Table.Columns.getCommaDelimitedUpdateNameList());
                sw.WriteLine("\";");

				// DB_COLS is the select list for every full-row query; the row mapper reads values
				// by column name, so the order here does not matter, but each column the mapper
				// reads must be in the list.
				sw.Write("\tprivate final static String DB_COLS = \"");
                sw.Write(model.Table.Columns.getCommaDelimitedNameList());
				sw.WriteLine("\";");
				// The single DatabaseManager field is the only route the generated methods use to
				// reach the database.
				sw.WriteLine("\tprivate DatabaseManager dbManager;");

                //Create a local variable to resolve the model variable name.
                string modelVar = model.ClassName.Substring(0, 1).ToLower()
                    + model.ClassName.Substring(1);

                //Create the Constructor.
                sw.WriteLine("");
                // modelVar, used below, is the class name with its first letter lowered (Customer
                // gives customer); it names the mapper's local instance and the parameter of the
                // add and update methods.
                sw.WriteLine("");
                sw.WriteLine("\t/**");
                sw.WriteLine("\t * Constructor.");
                sw.WriteLine("\t * @param dbManager DatabaseManager containing connectivity and context");
                sw.Write("\t * information for this instance of the ");
                sw.Write(dao.ClassName);
                sw.WriteLine(" class.");
                sw.WriteLine("\t */");
                // The constructor only stores the manager; no connection work happens until a
                // generated method runs.
                sw.Write("\tpublic ");
                sw.Write(dao.ClassName);
                sw.WriteLine("(DatabaseManager dbManager) {");
                sw.WriteLine("\t\tthis.dbManager = dbManager;");
                sw.WriteLine("\t}");

                //Create the getModelFromResultSet.
				sw.WriteLine("");
				// The mapper comment states its precondition: the result set must carry every
				// mapped column, which holds for queries that select DB_COLS.
				sw.WriteLine("\t/**");
				sw.Write("\t * Convenience method used to retrieve a ");
				sw.Write(model.ClassName);
                sw.WriteLine(" from the ");
                sw.WriteLine("\t * current record in a ResultSet.  This function assumes all mapped columns ");
                sw.WriteLine("\t * from the table are included in the ResultSet.");
                sw.WriteLine("\t * @param rs ResultSet containing the data.");
                sw.Write("     * @return ");
                sw.Write(model.ClassName);
                sw.WriteLine(" representing one row of data.");
                sw.WriteLine("     * @throws SQLException");
				sw.WriteLine("\t */");
				// The private mapper is the one place a row becomes a model object; the paging
				// helper, the found-by lists and the single-row find all call it by this exact
				// name.
				sw.Write("\tprivate ");
				sw.Write(model.ClassName);
                sw.Write(" get");
                sw.Write(model.ClassName);
                sw.WriteLine("FromResultSet(ResultSet rs) throws SQLException { ");

                 //Create a new instance of the data model.
				sw.Write("\t\t");
                sw.Write(model.ClassName);
                sw.Write(" ");
                sw.Write(modelVar);
                sw.Write(" = new ");
                sw.Write(model.ClassName);
                sw.WriteLine("(); ");
				sw.WriteLine("");
				
                // Each column yields one setter call whose SqlHelper getter is picked by the
                // column's language data type; a column AGE with property Age and type Integer
                // gives customer.setAge(SqlHelper.getIntegerFromDbCol(rs, "AGE"));.
                foreach (TableColumn column in model.Table.Columns)
                {
                    sw.Write("\t\t");
                    sw.Write(modelVar);
                    sw.Write(".set");
                    sw.Write(column.CodePropertyName);
                    sw.Write("(SqlHelper.get");
                    sw.Write(column.LanguageDataType);
                    sw.Write("FromDbCol(rs, \"");
                    sw.Write(column.Name);
                    sw.WriteLine("\"));");
                }

                //Return the new object.
				sw.WriteLine("");
				// The filled instance is returned directly; the cursor is left on the same row, so
				// the caller decides when to advance it.
				sw.Write("\t\treturn ");
				sw.Write(modelVar);
				sw.WriteLine(";");
				sw.WriteLine("\t}");
				sw.WriteLine("\t");

                //Create the getDatabaseColumnForProperty.
				sw.WriteLine("\t/**");
				sw.WriteLine("\t * Returns the name of the column to which the specified property is mapped.");
				sw.Write("\t * @param property The property from the ");
                sw.Write(model.ClassName);
                sw.WriteLine(" class. ");
                sw.WriteLine("     * @return Column name corresponding to the specified property.");
                sw.WriteLine("     * @throws SQLException");
                sw.WriteLine("\t */");
				// The emitted method is a chain of string comparisons rather than a map lookup,
				// built at generation time from the column list.
				sw.Write("\tprivate String getDatabaseColumnForProperty");
				sw.WriteLine("(String property) throws SQLException {");

                // isFirstField makes the first column open with "if" and every later column
                // continue with "} else if", so one final else can close the chain.
                bool isFirstField = true;

                foreach (TableColumn column in model.Table.Columns)
                {
                    sw.Write("\t\t");
                    // Matching is done against the column's CodeVariableName, so callers of the
                    // sort methods must pass the property in that form, not its CodePropertyName.
                    sw.Write(isFirstField ? "if" : "} else if");
                    sw.Write(" (\"");
                    sw.Write(column.CodeVariableName);
                    sw.WriteLine("\".equals(property)) {");
                    
                    sw.Write("\t\t\treturn \"");
                    sw.Write(column.Name);
                    sw.WriteLine("\";");

                    isFirstField = false;
                }

                // Any property name outside the chain ends in an SQLException naming that
                // property, so an unknown sort property fails the query instead of being ignored.
                sw.WriteLine("\t\t} else {");
                sw.WriteLine("\t\t\tthrow new SQLException(\"Database column not found for property: \" + property);");
                sw.WriteLine("\t\t}");

                sw.WriteLine("\t}");
				sw.WriteLine("\t");

                //Create the addModelsToCollection.
                sw.WriteLine("\t/**");
                sw.Write("\t * Adds ");
                sw.Write(model.ClassNamePlural);
                sw.WriteLine(" to a collection.  Only objects");
                sw.WriteLine("\t * that fall within the specified page conditions will be added to the ");
                sw.WriteLine("\t * collection.");
                sw.WriteLine("\t * @param pageIndex Zero based page index.  If null, all data will be added");
                sw.WriteLine("\t * to the Collection.");
                sw.WriteLine("     * @param itemsPerPage Number of items per page.");
                sw.WriteLine("     * @param rs ResultSet containing the data.");
                sw.Write("     * @param ");
                sw.Write(model.CollectionClass.InstanceVariableName);
                sw.Write(" Collection to which ");
                sw.Write(model.ClassNamePlural);
                sw.WriteLine(" will be added.");
                sw.WriteLine("     * @throws SQLException");
                sw.WriteLine("\t */");
                // This private helper fills the collection it is given rather than returning one,
                // so the plain and search list methods can share it after running different
                // queries.
                sw.Write("\tprivate void add");
                sw.Write(model.ClassNamePlural);
                sw.WriteLine("ToCollection(Integer pageIndex, Integer itemsPerPage, ");
                sw.Write("\t\t\tResultSet rs, ");
                // The parameter type follows UseStrongCollections, but its name always comes from
                // CollectionClass, so CollectionClass must be set even when strong collections are
                // off.
                sw.Write(model.UseStrongCollections ? model.CollectionClass.ClassName : "ArrayList");
                sw.Write(" ");
                sw.Write(model.CollectionClass.InstanceVariableName);
                sw.WriteLine(") throws SQLException {");
				sw.WriteLine("\t");
				sw.WriteLine("\t\t/* If only a page of data is desired */");
                // Paging only runs when pageIndex is non-null, and then itemsPerPage must also be
                // non-null because intValue is called on both; pageIndex 2 with 10 per page gives
                // itemsToSkip 20.
                sw.WriteLine("\t\tif (pageIndex != null) {");
                sw.WriteLine("\t\t\tint itemsToSkip = pageIndex.intValue() * itemsPerPage.intValue();");
				sw.WriteLine("\t\t\t");
				sw.WriteLine("\t\t\t/* Skip records until we are on the desired page. */");
                // itemsToSkip-- is tested before rs.next(), so the loop advances the cursor
                // exactly itemsToSkip times, or fewer when the result set runs out first.
                sw.WriteLine("\t\t\twhile(itemsToSkip-- > 0 && rs.next());");
				sw.WriteLine("\t\t\t");
				sw.WriteLine("\t\t\tint itemsAdded = 0;");
				sw.WriteLine("\t\t\t");
				// rs.next() is evaluated before the count test, so after the page is full the
				// cursor moves one more row and the loop exits; with 10 per page at most 10 rows
				// are added, fewer on a last partial page.
				sw.WriteLine("\t\t\twhile (rs.next() && itemsAdded++ < itemsPerPage.intValue()) {");
                sw.Write("\t\t\t\t");
                sw.Write(model.CollectionClass.InstanceVariableName);
                sw.Write(".add(get");
                sw.Write(model.ClassName);
                sw.WriteLine("FromResultSet(rs));");
				sw.WriteLine("\t\t\t}");
                // A null pageIndex skips both counters and copies every remaining row into the
                // collection.
                sw.WriteLine("\t\t} else {");
				sw.WriteLine("\t\t\t/* If paging is not desired return all records */");
                sw.WriteLine("\t\t\twhile (rs.next()) {");
                sw.Write("\t\t\t\t");
                sw.Write(model.CollectionClass.InstanceVariableName);
                sw.Write(".add(get");
                sw.Write(model.ClassName);
                sw.WriteLine("FromResultSet(rs));");
				sw.WriteLine("\t\t\t}");
                sw.WriteLine("\t\t}");
                sw.WriteLine("\t}");
                
                //Create the listModels.
				sw.WriteLine("");
                // The no-argument list comment promises every row, which the body gets by
                // delegating to the paged overload.
                sw.WriteLine("\t/**");
                sw.Write("\t * Returns all ");
                sw.Write(model.ClassNamePlural);
                sw.WriteLine(" contained within the database.");
                sw.Write("\t * @return All ");
                sw.Write(model.ClassNamePlural);
                sw.WriteLine(".");
                sw.WriteLine("     * @throws SQLException");
				sw.WriteLine("\t */");
                sw.Write("\tpublic ");
                sw.Write(model.UseStrongCollections ? model.CollectionClass.ClassName : "Collection");
                sw.Write(" list");
                sw.Write(model.ClassNamePlural);
                sw.WriteLine("() throws SQLException {");
                // Passing null page, size and sort property makes the overload return all rows,
                // ordered by dao.OrderBy when one is configured, otherwise in whatever order the
                // database returns them.
                sw.Write("\t\treturn list");
                sw.Write(model.ClassNamePlural);
                sw.WriteLine("(null, null, null, ClassSorter.SORT_ASCENDING);");
                sw.WriteLine("\t}");

                //Create the getTotalRecordCount.
				sw.WriteLine("\t");
				// The unfiltered count is paired with an overload taking search parameters, which
				// is emitted later only when search is enabled.
				sw.WriteLine("\t/**");
				sw.Write("\t * Gets the total number of ");
				sw.Write(model.ClassName);
				sw.WriteLine(" records in the database.");
                sw.WriteLine("\t * @return Total number of records.");
                sw.WriteLine("     * @throws SQLException");
				sw.WriteLine("\t */");
                sw.WriteLine("\tpublic int getTotalRecordCount() throws SQLException {");
				sw.WriteLine("\t\tString sql;");
				sw.WriteLine("");
                // For a table named Orders the generated text is "SELECT COUNT(*)" + " FROM "
                // followed by the table's NameWithBrackets, two Java literals joined at runtime.
                sw.WriteLine("\t\tsql = \"SELECT COUNT(*)\" +");
				sw.Write("\t\t      \" FROM ");
                sw.Write(model.Table.NameWithBrackets);
				sw.WriteLine("\";");
				sw.WriteLine("\t\t");
				sw.WriteLine("\t\tResultSet rs = null;");
				sw.WriteLine("\t\t");
				sw.WriteLine("\t\ttry {");
				// This query runs through dbManager.executeQuery with no statement object, so only
				// the result set needs closing in the finally.
				sw.WriteLine("\t\t\trs = dbManager.executeQuery(sql);");
				sw.WriteLine("\t\t\t/* Move to the first record */");
				// COUNT(*) always returns one row, so the single rs.next() positions on it before
				// column 1 is read.
				sw.WriteLine("\t\t\trs.next();");
				sw.WriteLine("\t\t\t");
				sw.WriteLine("\t\t\t/* Return the count */");
				sw.WriteLine("\t\t\treturn rs.getInt(1);");
				sw.WriteLine("\t\t} finally {");
				sw.WriteLine("\t\t\tif (rs != null) {");
				sw.WriteLine("\t\t\t\trs.close();");
				sw.WriteLine("\t\t\t}");
				sw.WriteLine("\t\t}");
				sw.WriteLine("\t}");
				sw.WriteLine("\t");

                //Create the addSqlOrderBy.
				sw.WriteLine("\t/**");
				sw.WriteLine("\t * Utility function used to append an ORDER BY SQL clause to the passed in ");
				sw.WriteLine("\t * SQL string.");
				sw.WriteLine("\t * @param sql SQL statement without an ORDER BY clause.");
                sw.Write("     * @param orderByProperty ");
                sw.Write(model.ClassName);
                sw.WriteLine(" property that should be used");
				sw.WriteLine("\t * to sort returned records.");
				sw.WriteLine("     * @param sortType Constant from ClassSorter specifying ascending or");
                sw.WriteLine("\t * descending order.");
                sw.WriteLine("     * @return SQL String with an appended ORDER BY clause.");
                sw.WriteLine("     * @throws SQLException");
				sw.WriteLine("\t */");
				sw.WriteLine("\tprivate String addSqlOrderBy(String sql, String orderByProperty, ");
                sw.WriteLine("\t\t\tint sortType) throws SQLException {");
				sw.WriteLine("\t");
				// A caller's sort property takes precedence over the configured default; DESC is
				// added only when sortType equals SORT_DESCENDING, so every other value sorts
				// ascending.
				sw.WriteLine("\t\tif (orderByProperty != null) {");
                sw.WriteLine("\t\t\tsql += \" ORDER BY \" + getDatabaseColumnForProperty(orderByProperty);");
				sw.WriteLine("\t\t\t");
				sw.WriteLine("\t\t\t/* Add descending order if requested */");
				sw.WriteLine("\t\t\tif (ClassSorter.SORT_DESCENDING == sortType) {");
				sw.WriteLine("\t\t\t\t sql += \" DESC\";");
				sw.WriteLine("\t\t\t}");
				sw.WriteLine("\t\t}");
                
                // The else branch is written only when the DAO defines a default order; its text
                // goes verbatim inside a Java string literal, so it must be valid SQL and contain
                // no double quote.
                if (dao.OrderBy != null)
                {
                    sw.WriteLine("\t\telse {");
                    sw.Write("\t\t\tsql += \" ORDER BY ");
                    sw.Write(dao.OrderBy);
                    sw.WriteLine("\";");
                    sw.WriteLine("\t\t}");
                }

                sw.WriteLine("\t\t");
				sw.WriteLine("\t\treturn sql;");
				sw.WriteLine("\t}");
				sw.WriteLine("");
			
                //Create the listModelsByPage.
				sw.WriteLine("\t/**");
				sw.Write("\t * Returns a Collection of ");
				sw.Write(model.ClassName);
				sw.WriteLine(" objects that are");
                sw.WriteLine("\t * contained on the page specified by the paging parameters.");
                sw.WriteLine("\t * @param pageIndex Zero based page index.  If null, all data will be ");
				sw.WriteLine("\t * returned.");
                sw.WriteLine("     * @param itemsPerPage Number of items per page.");
                sw.Write("     * @param orderByProperty The ");
                sw.Write(model.ClassName);
                sw.WriteLine(" property that should");
				sw.WriteLine("\t * be used for sorting.");
				sw.WriteLine("     * @param sortType Constant from ClassSorter specifying ascending or");
                sw.WriteLine("\t * descending order.");
                sw.Write("     * @return All ");
                sw.Write(model.ClassNamePlural);
                sw.WriteLine(" that are within the specified page.  ");
                sw.WriteLine("     * @throws SQLException");
				sw.WriteLine("\t */");
                // The return type is the strong collection class or the plain Collection
                // interface, while the local variable below is the concrete ArrayList in the plain
                // case.
                sw.Write("\tpublic ");
                sw.Write(model.UseStrongCollections ? model.CollectionClass.ClassName : "Collection");
                sw.Write(" list");
                sw.Write(model.ClassNamePlural);
                sw.WriteLine("(");

                sw.WriteLine("\t\t\tInteger pageIndex, Integer itemsPerPage, String orderByProperty, ");
                sw.WriteLine("\t\t\tint sortType) throws SQLException {");
				
                //Declare variables.
				sw.WriteLine("\t\tString sql;");
				sw.Write("\t\t");
                sw.Write(model.UseStrongCollections ? model.CollectionClass.ClassName : "ArrayList");
                sw.Write(" ");
                sw.Write(model.CollectionClass.InstanceVariableName);
                sw.Write(" = new ");
                sw.Write(model.UseStrongCollections ? model.CollectionClass.ClassName : "ArrayList");
                sw.WriteLine("();");
				
                //Build the SQL.
                sw.WriteLine("");
                // The SQL is assembled as select list, then table, then ORDER BY, so the sort
                // clause always follows the FROM part.
                sw.WriteLine("\t\tsql = \"SELECT \" + DB_COLS +");
				sw.Write("\t\t\t \" FROM ");
                sw.Write(model.Table.NameWithBrackets);
				sw.WriteLine("\";");
				sw.WriteLine("\t\t");
				sw.WriteLine("\t\tsql = addSqlOrderBy(sql, orderByProperty, sortType);");
				sw.WriteLine("\t\t");
				sw.WriteLine("\t\tResultSet rs = null;");
				sw.WriteLine("");
				
                // The query executes through dbManager and the shared paging helper fills the
                // collection from the open result set.
                sw.WriteLine("\t\ttry {");
				sw.WriteLine("\t\t\trs = dbManager.executeQuery(sql);");
				sw.WriteLine("");
                sw.Write("\t\t\tadd");
                sw.Write(model.ClassNamePlural);
                sw.Write("ToCollection(pageIndex, itemsPerPage, rs, ");
                sw.Write(model.CollectionClass.InstanceVariableName);
                sw.WriteLine(");");
				// The result set is closed in the finally whether or not the paging helper throws;
				// the collection is returned after it closes because it already holds model
				// objects.
				sw.WriteLine("\t\t} finally {");
				sw.WriteLine("\t\t\tif (rs != null) {");
				sw.WriteLine("\t\t\t\trs.close();");
				sw.WriteLine("\t\t\t}");
				sw.WriteLine("\t\t}");
				sw.WriteLine("\t\t");
                sw.Write("\t\treturn ");
                sw.Write(model.CollectionClass.InstanceVariableName);
                sw.WriteLine(";");
				sw.WriteLine("\t}");
				sw.WriteLine("");

                //Create the getModelMap.
				sw.WriteLine("\t/**");
				sw.Write("\t * Creates a Map of all ");
				sw.Write(model.ClassName);
				sw.WriteLine(" objects.");
				sw.Write("\t * @return Map of ");
				sw.Write(model.ClassName);
				sw.WriteLine(" objects.");
				sw.WriteLine("     * @throws SQLException");
				sw.WriteLine("\t */");
                // The map type follows UseStrongCollections as well: the strong dictionary class,
                // else the Map interface with a HashMap instance.
                sw.Write("\tpublic ");
                sw.Write(model.UseStrongCollections ? model.DictionaryClass.ClassName : "Map");
                sw.Write(" get");
                sw.Write(model.ClassNamePlural);
				sw.WriteLine("Map() throws SQLException");
				sw.WriteLine("\t{");
				sw.Write("\t\tCollection ");
				sw.Write(model.CollectionClass.InstanceVariableName);
				sw.WriteLine(";");
				sw.Write("\t\t");
                sw.Write(model.UseStrongCollections ? model.DictionaryClass.ClassName : "HashMap");
				sw.Write(" ");
                sw.Write(model.DictionaryClass.InstanceVariableName);
                sw.Write(" = new ");
                sw.Write(model.UseStrongCollections ? model.DictionaryClass.ClassName : "HashMap");
				sw.WriteLine("();");
				sw.WriteLine("");
				// The map is built by loading every row through the no-argument list and then
				// keying each object by its primary key getter.
				sw.Write("\t\t");
                sw.Write(model.CollectionClass.InstanceVariableName);
                sw.Write(" = list");
                sw.Write(model.ClassNamePlural);
				sw.WriteLine("();");
				sw.WriteLine("");
				sw.Write("\t\tIterator ");
				sw.Write(model.CollectionClass.InstanceVariableName);
				sw.Write("Iterator = ");
				sw.Write(model.CollectionClass.InstanceVariableName);
				sw.WriteLine(".iterator();");
				sw.Write("\t\t");
				sw.Write(model.ClassName);
				sw.Write(" next");
				sw.Write(model.ClassName);
				sw.WriteLine(";");
				sw.WriteLine("");
				// The iterator is raw, so each element is cast back to the model class before use.
				sw.Write("\t\twhile (");
				sw.Write(model.CollectionClass.InstanceVariableName);
                sw.WriteLine("Iterator.hasNext()) {");
				sw.Write("\t\t\tnext");
				sw.Write(model.ClassName);
				sw.Write(" = (");
                sw.Write(model.ClassName);
				sw.Write(")");
                sw.Write(model.CollectionClass.InstanceVariableName);
				sw.WriteLine("Iterator.next();");
				sw.Write("\t\t\t");
                sw.Write(model.DictionaryClass.InstanceVariableName);
				sw.Write(".put(");
                // The key expression is built from primaryKeyProperty and passed through
                // JavaHelper.BoxType with the key's language data type before being used as the
                // map key; two objects with the same key value leave only the later one, since put
                // replaces.
                sw.Write(JavaHelper.BoxType(
                    model.Table.getPrimaryKeyLanguageDataType(model.DatabaseInfo),
                    "next" + model.ClassName + ".get" + primaryKeyProperty + "()"));
				sw.Write(", next");
				sw.Write(model.ClassName);
                sw.WriteLine(");");
				sw.WriteLine("\t\t}");
				sw.WriteLine("");
				sw.Write("\t\treturn ");
                sw.Write(model.DictionaryClass.InstanceVariableName);
                sw.WriteLine(";");
				sw.WriteLine("\t}");
				sw.WriteLine("");
				
                // All search methods are emitted only when searching is enabled, and they depend
                // on model.SearchClass being set.
                if (model.IsSearchIncluded)
				{
					sw.WriteLine("\t");
					sw.WriteLine("\t/**");
					sw.WriteLine("\t * Creates an SQL string to perform the specified search as specified by ");
					sw.WriteLine("\t * the passed in parameters.  All parameters will be specified as bind");
					sw.WriteLine("\t * parameters, so when executing this SQL Statement appropriate bind");
					sw.WriteLine("\t * parameters must be set.");
					sw.WriteLine("\t * @param selectItems The select fields for the SQL statement.");
                    sw.WriteLine("     * @param searchParams The parameters used to filter the search.");
                    sw.WriteLine("     * @return An SQL string.");
					sw.WriteLine("\t */");
                    // getSearchSql only builds text with ? placeholders; the values are bound
                    // separately by setSearchSqlBindParameters, so the two must always be used
                    // together.
                    sw.Write("\tprivate String getSearchSql(String selectItems, ");
                    sw.Write(model.SearchClass.ClassName);
                    sw.WriteLine(" searchParams) {");
					sw.WriteLine("\t\tString sql;");
					sw.WriteLine("\t\t");
					sw.WriteLine("\t\tString sqlOperand;");
					sw.WriteLine("\t\tboolean isWhereNeeded = true;");
					sw.WriteLine("\t\t\t");
					// getMatchAll picks the joiner between conditions: AND when every criterion
					// must match, OR when any may.
					sw.WriteLine("\t\tif (searchParams.getMatchAll()) {");
					sw.WriteLine("\t\t\tsqlOperand = \" AND \";");
					sw.WriteLine("\t\t} else {");
					sw.WriteLine("\t\t\tsqlOperand = \" OR \";");
					sw.WriteLine("\t\t}");
					sw.WriteLine("\t\t\t");
					sw.WriteLine("\t\tsql = \"SELECT \" + selectItems +");
					sw.Write("\t\t\t\" FROM ");
                    sw.Write(model.Table.NameWithBrackets);
					sw.WriteLine("\";");
					sw.WriteLine("");
					
                    // This loop and the bind loop below walk the same columns in the same order
                    // with the same search-type and null tests, so the nth ? here pairs with
                    // paramIndex n there; changing one loop's conditions without the other would
                    // misalign the bound values.
                    foreach (TableColumn column in model.Table.Columns)
					{
                        // Columns whose SearchTypeId is 0 take no part in search at all, neither
                        // in the SQL nor in the binds.
                        if (column.SearchTypeId != 0)
						{
                            // For nullable search types the condition is wrapped in a null check,
                            // so an unset criterion adds nothing; non-nullable types always add
                            // their condition.
                            bool isNullable = JavaHelper.IsNullableType(column.SearchLanguageDataType);

                            if (isNullable)
                            {
                                sw.Write("\t\tif (searchParams.get");
                                sw.Write(column.CodePropertyName);
                                sw.WriteLine("() != null)");
                                sw.WriteLine("\t\t{");
                            }

                            // isWhereNeeded makes the first condition actually added begin with
                            // WHERE and each later one with the operand; if only the second of two
                            // nullable criteria is set, it is the one that receives WHERE.
                            sw.Write("\t\t\tsql += (isWhereNeeded ? \" WHERE \" : sqlOperand) + \"");
                            // The condition is the column name, the database operand for the
                            // search type, and one ? placeholder, e.g. a column Name with an
                            // equality operand gives "Name = ?" in its bracketed form.
                            sw.Write(
                                column.NameWithBrackets
                                + " "
                                + SearchType.GetDatabaseOperand(column.SearchTypeId)
                                + " ?");
							sw.WriteLine("\";");
							sw.WriteLine("\t\t\tisWhereNeeded = false;");

                            if (isNullable)
                            {
                                sw.WriteLine("\t\t}");
                            }
						}
					}

					sw.WriteLine("\t\t");
					sw.WriteLine("\t\treturn sql;");
					sw.WriteLine("\t}");
					sw.WriteLine("\t");
					sw.WriteLine("\t/**");
					sw.WriteLine("\t * Sets all bind parameters necessary to execute a Search SQL statement ");
					sw.WriteLine("\t * created by the getSearchSql function.");
					sw.WriteLine("\t * @param ps PreparedStatement to which the bind parameters should be added.");
                    sw.WriteLine("     * @param searchParams The parameters used to filter the search.");
                    sw.WriteLine("     * @throws SQLException");
					sw.WriteLine("\t */");
					sw.Write("\tprivate void setSearchSqlBindParameters(PreparedStatement ps, ");
                    sw.Write(model.SearchClass.ClassName);
                    sw.WriteLine(" searchParams) ");
					sw.WriteLine("\t\t\tthrows SQLException {");
					// paramIndex starts at 1 because prepared statement parameters are numbered
					// from 1.
					sw.WriteLine("\t\tint paramIndex = 1;");

					foreach (TableColumn column in model.Table.Columns)
					{
                        if (column.SearchTypeId != 0)
						{
                            string searchValue;
                            string languageDataType = column.SearchLanguageDataType;

                            // For search type 3 the bound value gets % characters on both sides,
                            // so a criterion abc is bound as %abc%; every other type binds the
                            // getter result unchanged.
                            if (column.SearchTypeId == 3)
                            {
                                searchValue = "\"%\" + searchParams.get" 
                                    + column.CodePropertyName 
                                    + "() + \"%\"";
                            }
                            else
                            {
                                searchValue = "searchParams.get" 
                                    + column.CodePropertyName 
                                    + "()";
                            }

                            // The same IsNullableType test as in getSearchSql decides whether the
                            // bind is skipped for a null criterion, which keeps the bind count
                            // equal to the placeholder count.
                            bool isNullable = JavaHelper.IsNullableType(languageDataType);

                            if (isNullable)
                            {
                                sw.Write("\t\tif (searchParams.get");
                                sw.Write(column.CodePropertyName);
                                sw.WriteLine("() != null)");
                                sw.WriteLine("\t\t{");
                            }

                            // The SqlHelper setter is picked by the search language data type, and
                            // paramIndex++ advances the position only when a bind is actually
                            // written.
                            sw.Write("\t\t\tSqlHelper.setPreparedStatement");
                            sw.Write(column.SearchLanguageDataType);
                            sw.Write("(ps, paramIndex++, ");
                            sw.Write(searchValue);
                            sw.WriteLine(");");

                            if (isNullable)
                            {
                                sw.WriteLine("\t\t}");
                            }
						}
					}

					sw.WriteLine("\t}");
					sw.WriteLine("\t");
					sw.WriteLine("\t/**");
					sw.Write("\t * Lists all ");
					sw.Write(model.ClassName);
					sw.WriteLine(" objects that meet the specified");
					sw.WriteLine("\t * search criteria.");
                    sw.WriteLine("\t * @param searchParams The parameters used to filter the search.");
					sw.Write("     * @return List of ");
					sw.Write(model.ClassName);
					sw.WriteLine(" objects.");
					sw.WriteLine("     * @throws SQLException");
					sw.WriteLine("\t */");
					// Search lists are named from the table's plural variable name, unlike the
					// plain lists named from ClassNamePlural; the search map below calls this
					// overload by that name.
					sw.Write("\tpublic ");
					sw.Write(model.UseStrongCollections ? model.CollectionClass.ClassName : "Collection");
					sw.Write(" list");
                    sw.Write(model.Table.CodeVariableNamePlural);
                    sw.Write("(");
                    sw.Write(model.SearchClass.ClassName);
                    sw.WriteLine(" searchParams) throws SQLException {");
					sw.Write("\t\treturn list");
                    sw.Write(model.Table.CodeVariableNamePlural);
					// The one-argument search list forwards null paging and sort, returning every
					// match ordered by the default order when one exists.
					sw.WriteLine("(searchParams, null, null, null, ClassSorter.SORT_ASCENDING);");
					sw.WriteLine("\t}");
					sw.WriteLine("\t");
					sw.WriteLine("\t/**");
					sw.WriteLine("\t * Returns the total number of records that meet the specified search");
					sw.WriteLine("\t * criteria.");
                    sw.WriteLine("\t * @param searchParams The parameters used to filter the search.");
					sw.WriteLine("     * @return Number of records that meet the search criteria.");
					sw.WriteLine("     * @throws SQLException");
					sw.WriteLine("\t */");
					// The search count reuses getSearchSql with COUNT(*) as the select list, so it
					// applies exactly the same filter as the search lists.
					sw.Write("\tpublic int getTotalRecordCount(");
                    sw.Write(model.SearchClass.ClassName);
                    sw.WriteLine(" searchParams) throws SQLException {");
                    sw.WriteLine("\t\tString sql;");
					sw.WriteLine("\t\t");
                    sw.WriteLine("\t\tsql = getSearchSql(\"COUNT(*)\", searchParams);");
					sw.WriteLine("\t\t");
					sw.WriteLine("\t\tResultSet rs = null;");
					// The statement is prepared before the try, so if preparing fails the finally
					// never runs; once inside, both the result set and the statement are closed.
					sw.WriteLine("\t\tPreparedStatement ps = dbManager.getConnection().prepareStatement(sql);");
					sw.WriteLine("\t\t");
					sw.WriteLine("\t\ttry {\t");
                    // Binds must be set before executeQuery, since the SQL holds only
                    // placeholders.
                    sw.WriteLine("\t\t\tsetSearchSqlBindParameters(ps, searchParams);");
					sw.WriteLine("\t\t\t");
					sw.WriteLine("\t\t\trs = ps.executeQuery();");
					sw.WriteLine("\t\t\t");
					sw.WriteLine("\t\t\t/* Move to the first record */");
					sw.WriteLine("\t\t\trs.next();");
					sw.WriteLine("\t\t\t");
					sw.WriteLine("\t\t\t/* Return the count */");
					sw.WriteLine("\t\t\treturn rs.getInt(1);");
					sw.WriteLine("\t\t} finally {");
					sw.WriteLine("\t\t\tif (rs != null) {");
					sw.WriteLine("\t\t\t\trs.close();");
					sw.WriteLine("\t\t\t}");
					sw.WriteLine("\t\t\tif (ps != null) {");
					sw.WriteLine("\t\t\t\tps.close();");
					sw.WriteLine("\t\t\t}");
					sw.WriteLine("\t\t}");
					sw.WriteLine("\t}");
					sw.WriteLine("\t");
					sw.WriteLine("\t/**");
					sw.Write("\t * Lists all ");
					sw.Write(model.ClassName);
					sw.WriteLine(" objects that meet the specified");
					sw.WriteLine("\t * search criteria and are within the specified page parameters.");
                    sw.WriteLine("\t * @param searchParams The parameters used to filter the search.");
					sw.WriteLine("     * @param pageIndex Zero based page index.  If null, all data will be ");
					sw.WriteLine("\t * returned.");
					sw.WriteLine("     * @param itemsPerPage Number of items per page.");
                    sw.Write("     * @param orderByProperty The ");
                    sw.Write(model.ClassName);
                    sw.WriteLine(" property that should");
					sw.WriteLine("\t * be used for sorting.");
					sw.WriteLine("     * @param sortType Constant from ClassSorter specifying ascending or");
                    sw.WriteLine("\t * descending order.");
                    sw.Write("     * @return All ");
                    sw.Write(model.ClassNamePlural);
                    sw.WriteLine(" that meet the search criteria and ");
                    sw.WriteLine("\t * are within the specified page.  ");
                    sw.WriteLine("     * @throws SQLException");
					sw.WriteLine("\t */");
                    // The paged search list combines the search filter, the sort helper and the
                    // shared paging helper.
                    sw.Write("\tpublic ");
                    sw.Write(model.UseStrongCollections ? model.CollectionClass.ClassName : "Collection");
                    sw.Write(" list");
                    sw.Write(model.Table.CodeVariableNamePlural);
					sw.Write("(");
                    sw.Write(model.SearchClass.ClassName);
                    sw.WriteLine(" searchParams, ");

                    sw.WriteLine("\t\t\tInteger pageIndex, Integer itemsPerPage, String orderByProperty, ");
					sw.WriteLine("\t\t\tint sortType) throws SQLException {");
					
                    //Declare variables.
					sw.WriteLine("\t\tString sql;");
					sw.Write("\t\t");
                    sw.Write(model.UseStrongCollections ? model.CollectionClass.ClassName : "ArrayList");
                    sw.Write(" ");
                    sw.Write(model.CollectionClass.InstanceVariableName);
                    sw.Write(" = new ");
                    sw.Write(model.UseStrongCollections ? model.CollectionClass.ClassName : "ArrayList");
                    sw.WriteLine("();");
					
                    //Build the SQL.
					sw.WriteLine("\t\t");
                    // getSearchSql runs before addSqlOrderBy because ORDER BY has to come after
                    // the WHERE conditions.
                    sw.WriteLine("\t\tsql = getSearchSql(DB_COLS, searchParams);");
					sw.WriteLine("\t\tsql = addSqlOrderBy(sql, orderByProperty, sortType);");
					sw.WriteLine("\t\t");
					sw.WriteLine("\t\tResultSet rs = null;");
					sw.WriteLine("\t\tPreparedStatement ps = dbManager.getConnection().prepareStatement(sql);");
					sw.WriteLine("\t\t");
					sw.WriteLine("\t\ttry {\t");
                    // Binding, execution and paging all happen inside the try, so the statement
                    // and result set are closed even when a bind fails.
                    sw.WriteLine("\t\t\tsetSearchSqlBindParameters(ps, searchParams);");
					sw.WriteLine("\t\t\t");
					sw.WriteLine("\t\t\trs = ps.executeQuery();");
					sw.WriteLine("");
					sw.Write("\t\t\tadd");
					sw.Write(model.ClassNamePlural);
					sw.Write("ToCollection(pageIndex, itemsPerPage, rs, ");
					sw.Write(model.CollectionClass.InstanceVariableName);
					sw.WriteLine(");");
					sw.WriteLine("");
					sw.WriteLine("\t\t} finally {");
					sw.WriteLine("\t\t\tif (rs != null) {");
                    sw.WriteLine("\t\t\t\trs.close();");
					sw.WriteLine("\t\t\t}");
					sw.WriteLine("\t\t\tif (ps != null) {");
					sw.WriteLine("\t\t\t\tps.close();");
					sw.WriteLine("\t\t\t}");
					sw.WriteLine("\t\t}");
					sw.WriteLine("\t\t");
					sw.Write("\t\treturn ");
					sw.Write(model.CollectionClass.InstanceVariableName);
					sw.WriteLine(";");
					sw.WriteLine("\t}");
					sw.WriteLine("");
					sw.WriteLine("\t/**");
					sw.Write("\t * Creates a Map of ");
					sw.Write(model.ClassName);
					sw.WriteLine(" objects that meet the specified");
					sw.WriteLine("\t * search criteria.");
                    sw.WriteLine("\t * @param searchParams The parameters used to filter the search.");
					sw.Write("     * @return Map of ");
					sw.Write(model.ClassName);
					sw.WriteLine(" objects.");
					sw.WriteLine("     * @throws SQLException");
					sw.WriteLine("\t */");
					// The search map mirrors the general map but loads its objects through the
					// one-argument search list.
					sw.Write("\tpublic ");
					sw.Write(model.UseStrongCollections ? model.DictionaryClass.ClassName : "Map");
					sw.Write(" get");
                    sw.Write(model.ClassNamePlural);
                    sw.Write("Map(");
                    sw.Write(model.SearchClass.ClassName);
                    sw.WriteLine(" searchParams) throws SQLException");
					sw.WriteLine("\t{");
					sw.Write("\t\tCollection ");
					sw.Write(model.CollectionClass.InstanceVariableName);
					sw.WriteLine(";");
					sw.Write("\t\t");
					sw.Write(model.UseStrongCollections ? model.DictionaryClass.ClassName : "HashMap");
					sw.Write(" ");
					sw.Write(model.DictionaryClass.InstanceVariableName);
                    sw.Write(" = new ");
                    sw.Write(model.UseStrongCollections ? model.DictionaryClass.ClassName : "HashMap");
					sw.WriteLine("();");
					sw.WriteLine("");
					sw.Write("\t\t");
					sw.Write(model.CollectionClass.InstanceVariableName);
					sw.Write(" = list");
					sw.Write(model.Table.CodeVariableNamePlural);
                    sw.WriteLine("(searchParams);");
					sw.WriteLine("");
					sw.Write("\t\tIterator ");
					sw.Write(model.CollectionClass.InstanceVariableName);
					sw.Write("Iterator = ");
					sw.Write(model.CollectionClass.InstanceVariableName);
					sw.WriteLine(".iterator();");
					sw.Write("\t\t");
					sw.Write(model.ClassName);
					sw.Write(" next");
					sw.Write(model.ClassName);
					sw.WriteLine(";");
					sw.WriteLine("");
					sw.Write("\t\twhile (");
					sw.Write(model.CollectionClass.InstanceVariableName);
					sw.WriteLine("Iterator.hasNext()) {");
					sw.Write("\t\t\tnext");
					sw.Write(model.ClassName);
					sw.Write(" = (");
					sw.Write(model.ClassName);
					sw.Write(")");
					sw.Write(model.CollectionClass.InstanceVariableName);
					sw.WriteLine("Iterator.next();");
					sw.Write("\t\t\t");
					sw.Write(model.DictionaryClass.InstanceVariableName);
					sw.Write(".put(");
                    sw.Write(JavaHelper.BoxType(
                        model.Table.getPrimaryKeyLanguageDataType(model.DatabaseInfo),
                        "next" + model.ClassName + ".get" + primaryKeyProperty + "()"));
					sw.Write(", next");
					sw.Write(model.ClassName);
					sw.WriteLine(");");
					sw.WriteLine("\t\t}");
					sw.WriteLine("");
					sw.Write("\t\treturn ");
					sw.Write(model.DictionaryClass.InstanceVariableName);
					sw.WriteLine(";");
					sw.WriteLine("\t}");
				}
				
                sw.WriteLine("\t\t");

                //Write out the list*For<PropertyName> functions.
				foreach (TableColumn column in model.Table.Columns)
				{
                    // Each column flagged IsFoundBy gets two extra methods, a list and a map
                    // filtered by equality on that column, named from the table plural plus For
                    // and the property name, such as listCustomersForCity and
                    // getCustomersMapForCity.
                    if (column.IsFoundBy)
					{
						sw.WriteLine("\t");
						sw.WriteLine("\t/**");
						sw.Write("\t * List all ");
						sw.Write(model.ClassName);
						sw.Write(" objects that have a ");
						sw.WriteLine(column.CodePropertyName);
						sw.WriteLine("\t * value equal to the specified value.");
						sw.Write("\t * @param ");
						sw.Write(column.CodeVariableName);
						sw.WriteLine(" Value for which to look.");
						sw.Write("\t * @return List of ");
						sw.Write(model.ClassName);
						sw.WriteLine(" objects.");
						sw.WriteLine("\t * @throws SQLException");
						sw.WriteLine("\t */");
						sw.Write("\tpublic ");
						sw.Write(model.UseStrongCollections ? model.CollectionClass.ClassName : "Collection");
						sw.Write(" list");
                        sw.Write(model.Table.CodeVariableNamePlural);
                        sw.Write("For");
						sw.Write(column.CodePropertyName);
						sw.Write("(");
						// The parameter uses the column's full language type and its variable
						// name, and the same name is bound below.
						sw.Write(column.FullLanguageType);
						sw.Write(" ");
						sw.Write(column.CodeVariableName);
						sw.WriteLine(") throws SQLException");
						sw.WriteLine("\t{");
						sw.WriteLine("\t\tString sql;");
						sw.Write("\t\t");
						sw.Write(model.UseStrongCollections ? model.CollectionClass.ClassName : "ArrayList");
						sw.Write(" ");
						sw.Write(model.CollectionClass.InstanceVariableName);
						sw.Write(" = new ");
                        sw.Write(model.UseStrongCollections ? model.CollectionClass.ClassName : "ArrayList");
						sw.WriteLine("();");
						sw.WriteLine("\t\t");
						// The query has a single ? for the filter column, bound at index 1 below.
						sw.WriteLine("\t\tsql = \"SELECT \" + DB_COLS +");
						
                        // These methods take no sort arguments, so the configured default order,
                        // when present, is written straight after the WHERE clause.
                        if (dao.OrderBy != null)
                        {
                            sw.Write("\t\t\t\" FROM ");
                            sw.Write(model.Table.NameWithBrackets);
                            sw.WriteLine("\" +");
                            sw.Write("\t\t\t\" WHERE ");
							sw.Write(column.NameWithBrackets + " = ?");
							sw.WriteLine("\" +");
							
                            sw.Write("\t\t\t\" ORDER BY ");
                            sw.Write(dao.OrderBy);
							sw.WriteLine("\";");
                        }
						else 
                        {
                            sw.Write("\t\t\t\" FROM ");
                            sw.Write(model.Table.NameWithBrackets);
							sw.WriteLine("\" +");
							sw.Write("\t\t\t\"");
							sw.Write(" WHERE " + column.NameWithBrackets + " = ?");
							sw.WriteLine("\";");
						}
						sw.WriteLine("\t\t");
						sw.WriteLine("\t\tResultSet rs = null;");
						// The statement is prepared outside the try, as in the search methods, so
						// only a successful prepare reaches the finally.
						sw.WriteLine("\t\tPreparedStatement ps = dbManager.getConnection().prepareStatement(sql);");
						sw.WriteLine("\t\t\t\t");
						sw.WriteLine("\t\ttry");
						sw.WriteLine("\t\t{\t");
						
                        // The setter is chosen by the column's LanguageDataType, the same type the
                        // row mapper reads it with.
                        sw.Write("\t\t\tSqlHelper.setPreparedStatement");
						sw.Write(column.LanguageDataType);
						sw.Write("(ps, 1, ");
						sw.Write(column.CodeVariableName);
						sw.WriteLine(");");
                        sw.WriteLine("\t\t\t");
						
                        sw.WriteLine("\t\t\trs = ps.executeQuery();");
						sw.WriteLine("\t\t");
						// Found-by lists have no paging: every matching row is mapped and added.
						sw.WriteLine("\t\t\twhile (rs.next())");
						sw.WriteLine("\t\t\t{");
						sw.Write("\t\t\t\t");
						sw.Write(model.CollectionClass.InstanceVariableName);
						sw.Write(".add(get");
                        sw.Write(model.ClassName);
                        sw.WriteLine("FromResultSet(rs));");
						sw.WriteLine("\t\t\t}");
						sw.WriteLine("\t\t}");
						sw.WriteLine("\t\tfinally");
						sw.WriteLine("\t\t{");
						sw.WriteLine("\t\t\tif (rs != null)");
						sw.WriteLine("\t\t\t{");
						sw.WriteLine("\t\t\t\trs.close();");
						sw.WriteLine("\t\t\t}");
						sw.WriteLine("\t\t\tif (ps != null)");
						sw.WriteLine("\t\t\t{");
						sw.WriteLine("\t\t\t\tps.close();");
						sw.WriteLine("\t\t\t}");
						sw.WriteLine("\t\t}");
						sw.WriteLine("\t\t\t");
						sw.Write("\t\treturn ");
						sw.Write(model.CollectionClass.InstanceVariableName);
						sw.WriteLine(";");
						sw.WriteLine("\t}");
						sw.WriteLine("\t");
						sw.WriteLine("\t/**");
						sw.Write("\t * Creates a Map of all ");
						sw.Write(model.ClassName);
						sw.WriteLine(" objects that have a ");
						sw.Write("\t * ");
						sw.Write(column.CodePropertyName);
						sw.WriteLine(" value equal to the specified value.");
						sw.Write("\t * @param ");
						sw.Write(column.CodeVariableName);
						sw.WriteLine(" Value for which to look.");
						sw.Write("\t * @return Map of ");
						sw.Write(model.ClassName);
						sw.WriteLine(" objects.");
						sw.WriteLine("\t * @throws SQLException");
						sw.WriteLine("\t */");
						// The found-by map delegates to its list twin and keys each object by
						// primary key as the other map builders do.
						sw.Write("\tpublic ");
						sw.Write(model.UseStrongCollections ? model.DictionaryClass.ClassName : "Map");
						sw.Write(" get");
                        sw.Write(model.ClassNamePlural);
						sw.Write("MapFor");
						sw.Write(column.CodePropertyName);
						sw.Write("(");
						sw.Write(column.FullLanguageType);
						sw.Write(" ");
						sw.Write(column.CodeVariableName);
						sw.WriteLine(") throws SQLException");
						sw.WriteLine("\t{");
						sw.Write("\t\tCollection ");
						sw.Write(model.CollectionClass.InstanceVariableName);
						sw.WriteLine(";");
						sw.Write("\t\t");
                        sw.Write(model.UseStrongCollections ? model.DictionaryClass.ClassName : "HashMap");
						sw.Write(" ");
                        sw.Write(model.DictionaryClass.InstanceVariableName);
                        sw.Write(" = new ");
                        sw.Write(model.UseStrongCollections ? model.DictionaryClass.ClassName : "HashMap");
						sw.WriteLine("();");
						sw.WriteLine("");
						sw.Write("\t\t");
						sw.Write(model.CollectionClass.InstanceVariableName);
						sw.Write(" = list");
						sw.Write(model.Table.CodeVariableNamePlural);
						sw.Write("For");
						sw.Write(column.CodePropertyName);
						sw.Write("(");
						sw.Write(column.CodeVariableName);
						sw.WriteLine(");");
						sw.WriteLine("");
						sw.Write("\t\tIterator ");
						sw.Write(model.CollectionClass.InstanceVariableName);
						sw.Write("Iterator = ");
						sw.Write(model.CollectionClass.InstanceVariableName);
						sw.WriteLine(".iterator();");
						sw.Write("\t\t");
						sw.Write(model.ClassName);
						sw.Write(" next");
						sw.Write(model.ClassName);
						sw.WriteLine(";");
						sw.WriteLine("");
						sw.Write("\t\twhile (");
						sw.Write(model.CollectionClass.InstanceVariableName);
						sw.WriteLine("Iterator.hasNext()) {");
						sw.Write("\t\t\tnext");
						sw.Write(model.ClassName);
						sw.Write(" = (");
						sw.Write(model.ClassName);
						sw.Write(")");
						sw.Write(model.CollectionClass.InstanceVariableName);
						sw.WriteLine("Iterator.next();");
						sw.Write("\t\t\t");
						sw.Write(model.DictionaryClass.InstanceVariableName);
						sw.Write(".put(");
                        sw.Write(
                            JavaHelper.BoxType(
                                model.Table.getPrimaryKeyLanguageDataType(model.DatabaseInfo),
                                "next" + model.ClassName + ".get" + primaryKeyProperty + "()"));
						sw.Write(", next");
						sw.Write(model.ClassName);
						sw.WriteLine(");");
						sw.WriteLine("\t\t}");
						sw.WriteLine("");
						sw.Write("\t\treturn ");
						sw.Write(model.DictionaryClass.InstanceVariableName);
						sw.WriteLine(";");
						sw.WriteLine("\t}");
						sw.WriteLine("\t\t");
					}
				}

                //Create the addModel.
				sw.WriteLine("\t");
				sw.WriteLine("\t/**");
				sw.Write("\t * Adds the specified ");
				sw.Write(model.ClassName);
				sw.WriteLine(" to the database.");
                sw.Write("\t * @param ");
                sw.Write(modelVar);
                sw.Write(" ");
                sw.Write(model.ClassName);
				sw.WriteLine(" to add.");
				sw.WriteLine("     * @return The number of records added. 1 if successful, 0 if unsuccessful.");
				sw.WriteLine("     * @throws SQLException");
				sw.WriteLine("\t */");
				sw.Write("\tpublic int add");
				sw.Write(model.ClassName);
				sw.Write("(");
				sw.Write(model.ClassName);
				sw.Write(" ");
				sw.Write(modelVar);
				sw.WriteLine(") throws SQLException {");
				sw.WriteLine("\t\tString sql;");
				sw.WriteLine("");

				bool isFirst = true;
                TableColumn autoGeneratedColumn = null;
				string questions = String.Empty;

                sw.Write("\t\tsql = \"INSERT INTO ");
                sw.Write(model.Table.NameWithBrackets);
				sw.WriteLine(" (\" + ADD_DB_COLS + \") VALUES (\" +");
				
                foreach (TableColumn column in model.Table.Columns)
				{
                    if (!column.IsAutoGenerated)
                    {
						// On the first pass the conditional yields null, and null concatenates in
						// C# as an empty string, so no leading comma is written.
						questions += (!isFirst ? ", " : null) + "?";
						isFirst = false;
					}
                    else
                    {
                        autoGeneratedColumn = column;
                    }
				}

				questions += ")";

				sw.Write("\t\t\t\"");
				sw.Write(questions);
				sw.WriteLine("\";");
				sw.WriteLine("");
				sw.Write("\t\tPreparedStatement ps = dbManager.getConnection().prepareStatement(sql ");
                sw.Write(
                    autoGeneratedColumn != null ? ", Statement.RETURN_GENERATED_KEYS" : "");
				sw.WriteLine(");");

                if (autoGeneratedColumn != null )
                {
                    sw.WriteLine("\t\tResultSet insertRs = null;");
                }

				sw.WriteLine("\t\t");
				sw.WriteLine("\t\ttry {");

                int paramIndex = 1;

				foreach (TableColumn column in model.Table.Columns)
				{
                    if (!column.IsAutoGenerated)
                    {
						sw.Write("\t\t\tSqlHelper.setPreparedStatement");
						sw.Write(column.LanguageDataType);
						sw.Write("(ps, ");
						// The index is a C#-side counter written as a literal number into the
						// generated code, e.g. 1, 2, 3 for three inserted columns.
						sw.Write(paramIndex);
						sw.Write(", ");
						sw.Write(modelVar);
						sw.Write(".get");
						sw.Write(column.CodePropertyName);
						sw.WriteLine("());");

                        paramIndex++;
					}
				}

				sw.WriteLine("\t");

				if (autoGeneratedColumn != null)
                {
					sw.WriteLine("\t\t\tint returnVal = ps.executeUpdate();");
					sw.WriteLine("\t\t\tinsertRs = ps.getGeneratedKeys();");
					sw.WriteLine("\t\t\t/* Move to the first record */");
					sw.WriteLine("\t\t\tinsertRs.next();");
					sw.Write("\t\t\t");
					sw.Write(modelVar);
					sw.Write(".set");
                    sw.Write(autoGeneratedColumn.CodePropertyName);
					sw.Write("(SqlHelper.get");
                    sw.Write(autoGeneratedColumn.LanguageDataType);
					sw.WriteLine("FromDbCol(insertRs, 1));");
					sw.WriteLine("\t\t\treturn returnVal;");
				}
				else {
					sw.WriteLine("\t\t\treturn ps.executeUpdate();");
				}

				sw.WriteLine("\t\t");
				sw.WriteLine("\t\t} finally {");

                if (autoGeneratedColumn != null )
				{
					sw.WriteLine("\t\t\tif (insertRs != null) {");
					sw.WriteLine("\t\t\t\tinsertRs.close();");
					sw.WriteLine("\t\t\t}");
				}

				sw.WriteLine("\t\t\tif (ps != null) {");
				sw.WriteLine("\t\t\t\tps.close();");
				sw.WriteLine("\t\t\t}");
				sw.WriteLine("\t\t}");
				sw.WriteLine("\t}");
				sw.WriteLine("");

                //Create the updateModel.
				if (!dao.IsPrimaryKeyUpdated)
				{
					sw.WriteLine("\t/**");
					sw.Write("\t * Updates the specified ");
					sw.Write(model.ClassName);
					sw.WriteLine(" in the database.");
					sw.Write("\t * @param ");
					sw.Write(modelVar);
					sw.Write(" ");
					sw.Write(model.ClassName);
					sw.WriteLine(" to update.");
					sw.WriteLine("     * @return The number of records updated.");
					sw.WriteLine("     * @throws SQLException");
					sw.WriteLine("\t */");
					sw.Write("\tpublic int update");
					sw.Write(model.ClassName);
					sw.Write("(");
					sw.Write(model.ClassName);
					sw.Write(" ");
					sw.Write(modelVar);
					sw.WriteLine(") throws SQLException {");
				}
				else {
					sw.WriteLine("\t/**");
					sw.Write("\t * Updates the specified ");
					sw.Write(model.ClassName);
					sw.WriteLine(" in the database.");
					sw.Write("\t * @param ");
					sw.Write(modelVar);
					sw.Write(" ");
					sw.Write(model.ClassName);
					sw.WriteLine(" to update.");

                    // With key updates enabled, each key column gets an extra parameter named with
                    // an Original suffix, holding the key value before the change.
                    foreach (TableColumn column in model.Table.Columns)
                    {
                        if (column.IsPrimaryKeyField)
                        {
                            sw.Write("\t * @param ");
                            sw.Write(column.CodeVariableName + "Original");
                            sw.Write(" Original ");
                            sw.Write(column.CodeVariableName);
                            sw.WriteLine(" value");
                            sw.WriteLine("\t * prior to being updated. ");
                        }
                    }

					sw.WriteLine("\t * @return The number of records updated.");
					sw.WriteLine("     * @throws SQLException");
					sw.WriteLine("\t */");
					sw.Write("\tpublic int update");
					sw.Write(model.ClassName);
					sw.Write("(");
					sw.Write(model.ClassName);
					sw.Write(" ");
					sw.Write(modelVar);
					sw.Write(", ");
                    // The extra parameters come from getPrimaryKeyFunctionParameter with the
                    // Original suffix; their names must equal CodeVariableName plus Original,
                    // because the WHERE binds below refer to them that way.
                    sw.Write(model.Table.getPrimaryKeyFunctionParameter(
                        model.DatabaseInfo, "Original")
                    );
					sw.WriteLine(") throws SQLException {");
				}
				sw.WriteLine("\t\tString sql;");
				sw.WriteLine("");
				// isFirst and first are reset because the SET list and the WHERE clause each need
				// their own leading word.
				isFirst = true;
				bool first = true;
				string setColPart = String.Empty;
				string whereClause = String.Empty;
				foreach (TableColumn column in model.Table.Columns)
				{
                    if (!column.IsPrimaryKeyField || dao.IsPrimaryKeyUpdated)
                    {
                        if (!column.IsAutoGenerated)
                        {
                            setColPart +=
                                (!isFirst ? ", " : " SET ")
                                + column.NameWithBrackets
                                + " = ?";

                            isFirst = false;
                        }
                    }

					if (column.IsPrimaryKeyField) 
					{
                        whereClause +=
                            (!first ? " AND " : " WHERE ") 
                            + column.NameWithBrackets 
                            + " = ?";

						first = false;
					}
				}
				// The UPDATE is emitted as three joined literals: table, SET list, WHERE clause.
				sw.Write("\t\tsql = \"UPDATE ");
				sw.Write(model.Table.NameWithBrackets);
				sw.WriteLine(" \" +");
				sw.Write("\t\t\t\"");
				sw.Write(setColPart);
				sw.WriteLine("\" +");
				sw.Write("\t\t\t\"");
				sw.Write(whereClause);
				sw.WriteLine("\";");
				sw.WriteLine("");
				sw.WriteLine("\t\tPreparedStatement ps = dbManager.getConnection().prepareStatement(sql);");
				sw.WriteLine("");
				sw.WriteLine("\t\ttry {");
				// i is shared by both bind loops, so the SET values take positions 1 to n and the
				// key values continue from n + 1.
				int i = 1;

				foreach (TableColumn column in model.Table.Columns)
				{
					// This condition is the SET builder's two tests combined, keeping each value
					// aligned with its placeholder.
					if ((!column.IsPrimaryKeyField || dao.IsPrimaryKeyUpdated) && !column.IsAutoGenerated)
					{
						sw.Write("\t\t\tSqlHelper.setPreparedStatement");
						sw.Write(column.LanguageDataType);
						sw.Write("(ps, ");
						sw.Write(i);
						sw.Write(", ");
						sw.Write(modelVar);
						sw.Write(".get");
						sw.Write(column.CodePropertyName);
						sw.WriteLine("());");

                        i++;
					}
				}

				sw.WriteLine("");

                // Without key updates the key values come from the model's getters; with key
                // updates they come from the Original parameters, because the model may already
                // hold the new key.
                foreach (TableColumn column in model.Table.Columns)
				{
					if (column.IsPrimaryKeyField) 
					{
						if (!dao.IsPrimaryKeyUpdated)
						{
							sw.Write("\t\t\tSqlHelper.setPreparedStatement");
							sw.Write(column.LanguageDataType);
							sw.Write("(ps, ");
							sw.Write(i);
							sw.Write(", ");
							sw.Write(modelVar);
							sw.Write(".get");
							sw.Write(column.CodePropertyName);
							sw.WriteLine("());");
						}
						else {
							sw.Write("\t\t\tSqlHelper.setPreparedStatement");
							sw.Write(column.LanguageDataType);
							sw.Write("(ps, ");
							sw.Write(i);
							sw.Write(", ");
							sw.Write(column.CodeVariableName);
							sw.WriteLine("Original);");
						}
						i++;
					}
				}

				sw.WriteLine("");
				// The returned count is the number of rows changed, 0 when no row matches the key.
				sw.WriteLine("\t\t\treturn ps.executeUpdate();");
				sw.WriteLine("\t\t} finally {");
				sw.WriteLine("\t\t\tif (ps != null) {");
				sw.WriteLine("\t\t\t\tps.close();");
				sw.WriteLine("\t\t\t}");
				sw.WriteLine("\t\t}");
				sw.WriteLine("\t}");
				sw.WriteLine("");

                //Create the findModelId.
				sw.WriteLine("\t/**");
				sw.Write("\t * Finds the ");
				sw.Write(model.ClassName);
				sw.WriteLine(" associated with the specified primary");
				sw.WriteLine("\t * key values.  If an item is not found null is returned. ");

                foreach (TableColumn column in model.Table.Columns)
				{
                    if (column.IsPrimaryKeyField)
                    {
						sw.Write("\t * @param ");
						sw.Write(column.CodeVariableName);
						sw.Write(" ");
						sw.Write(column.CodePropertyName);
						sw.WriteLine(" value. ");
					}
				}
				sw.Write("\t * @return ");
				sw.Write(model.ClassName);
				sw.WriteLine(" instance if a item is found.  If an item");
				sw.WriteLine("\t * is not found, null is returned.");
				sw.WriteLine("     * @throws SQLException");
				sw.WriteLine("\t */");
				// The parameter list from getPrimaryKeyFunctionParameter must use each key
				// column's CodeVariableName, since the binds below refer to those names.
				sw.Write("\tpublic ");
				sw.Write(model.ClassName);
				sw.Write(" find");
				sw.Write(model.ClassName);
				sw.Write("(");
                sw.Write(model.Table.getPrimaryKeyFunctionParameter(model.DatabaseInfo));
				sw.WriteLine(") throws SQLException {");
				sw.WriteLine("\t\tString sql;");
				sw.WriteLine("");
				// The WHERE clause is rebuilt from scratch with only key columns joined by AND,
				// e.g. " WHERE Id = ?" for a single key.
				first = true;
				whereClause = string.Empty;
				foreach (TableColumn column in model.Table.Columns)
				{
					if (column.IsPrimaryKeyField) 
					{
                        whereClause += 
                            (!first ? " AND " : " WHERE ")
                            + column.NameWithBrackets
                            + " = ?";

						first = false;
					}
				}
				sw.WriteLine("\t\tsql = \"SELECT \" + DB_COLS +");
				sw.Write("\t\t      \" FROM ");
                sw.Write(model.Table.NameWithBrackets);
				sw.WriteLine(" \" +");
				sw.Write("\t\t\t\"");
				sw.Write(whereClause);
				sw.WriteLine("\";");
				sw.WriteLine("");
                sw.WriteLine("\t\tResultSet rs = null;\t\t");
				sw.WriteLine("\t\tPreparedStatement ps = dbManager.getConnection().prepareStatement(sql);");
				sw.WriteLine("");
				sw.WriteLine("\t\ttry {");
				// i restarts at 1 because this is a new statement whose only placeholders are the
				// key columns.
				i = 1;

                foreach (TableColumn column in model.Table.Columns)
				{
					if (column.IsPrimaryKeyField) 
					{
						sw.Write("\t\t\tSqlHelper.setPreparedStatement");
						sw.Write(column.LanguageDataType);
						sw.Write("(ps, ");
						sw.Write(i);
						sw.Write(", ");
						sw.Write(column.CodeVariableName);
						sw.WriteLine(");");
                        
                        i++;
					}
				}

				sw.WriteLine("");
                sw.WriteLine("\t\t\trs = ps.executeQuery();");
				sw.WriteLine("");
				// Only the first row is mapped; when nothing matches the method returns null
				// rather than throwing.
				sw.WriteLine("\t\t\tif (rs.next()) {");
                sw.Write("\t\t\t\treturn get");
                sw.Write(model.ClassName);
                sw.WriteLine("FromResultSet(rs);");
				sw.WriteLine("\t\t\t} else {");
				sw.WriteLine("\t\t\t\treturn null;");
				sw.WriteLine("\t\t\t}");
				sw.WriteLine("\t\t} finally {");
				sw.WriteLine("\t\t\tif (rs != null) {");
				sw.WriteLine("\t\t\t\trs.close();");
				sw.WriteLine("\t\t\t}");
				sw.WriteLine("\t\t\tif (ps != null) {");
				sw.WriteLine("\t\t\t\tps.close();");
				sw.WriteLine("\t\t\t}");
				sw.WriteLine("\t\t}");
				sw.WriteLine("\t}");
				sw.WriteLine("");

                //Create the deleteModelId.
				sw.WriteLine("\t/**");
				sw.Write("\t * Deletes the ");
				sw.Write(model.ClassName);
				sw.WriteLine(" associated with the specified primary");
				sw.WriteLine("\t * key values.");
				foreach (TableColumn column in model.Table.Columns)
				{
                    if (column.IsPrimaryKeyField)
                    {
						sw.Write("\t * @param ");
						sw.Write(column.CodeVariableName);
						sw.Write(" ");
						sw.Write(column.CodePropertyName);
						sw.WriteLine(" value. ");
					}
				}
				sw.WriteLine("\t * @return Number of items deleted.");
				sw.WriteLine("     * @throws SQLException");
				sw.WriteLine("\t */");
				sw.Write("\tpublic int delete");
				sw.Write(model.ClassName);
                sw.Write(" (");
                // The signature is built the same way as find's, so the key parameter names line
                // up with the binds below.
                sw.Write(model.Table.getPrimaryKeyFunctionParameter(model.DatabaseInfo));
				sw.WriteLine(") throws SQLException {");
				sw.WriteLine("\t\tString sql;");
				sw.WriteLine("");
				first = true;
				whereClause = string.Empty;
				// The WHERE clause is rebuilt for the DELETE in the same key order as the binds
				// that follow.
				foreach (TableColumn column in model.Table.Columns)
				{
					if (column.IsPrimaryKeyField) 
					{
                        whereClause +=
                            (!first ? " AND " : " WHERE ")
                            + column.NameWithBrackets
                            + " = ?";
						first = false;
					}
				}

                sw.Write("\t\tsql = \"DELETE FROM ");
                sw.Write(model.Table.NameWithBrackets);
				sw.WriteLine(" \" +");
				sw.Write("\t\t\t\"");
				sw.Write(whereClause);
				sw.WriteLine("\";");
				sw.WriteLine("");

                // When the table has no primary key column the WHERE clause is empty, and a throw
                // statement is written into the method body in place of an unfiltered delete.
                if (whereClause == String.Empty)
                {
                    sw.WriteLine("\t\t\tthrow new Exception(\"Could not determine where clause.  Delete cannot occur.\");");
                }

                sw.WriteLine("\t");
                sw.WriteLine("\t\tPreparedStatement ps = dbManager.getConnection().prepareStatement(sql);");
				sw.WriteLine("");
				sw.WriteLine("\t\ttry {");

                 // Binding restarts at 1 and follows the WHERE clause's column order.
                 i = 1;

                foreach (TableColumn column in model.Table.Columns)
				{
					if (column.IsPrimaryKeyField) 
					{
						sw.Write("\t\t\tSqlHelper.setPreparedStatement");
						sw.Write(column.LanguageDataType);
						sw.Write("(ps, ");
						sw.Write(i);
						sw.Write(", ");
						sw.Write(column.CodeVariableName);
						sw.WriteLine(");");
						
						i++;
					}
				}

                sw.WriteLine("");
				// executeUpdate's count is returned, 0 when no row has the given key.
				sw.WriteLine("\t\t\treturn ps.executeUpdate();");
				sw.WriteLine("\t\t} finally {");
				sw.WriteLine("\t\t\tif (ps != null) {");
				sw.WriteLine("\t\t\t\tps.close();");
				sw.WriteLine("\t\t\t}");
				sw.WriteLine("\t\t}");
				sw.WriteLine("\t}");
				sw.WriteLine("");
               
                //Write out the custom code user section.
                sw.WriteLine(FileHelper.WriteUserCodeSection(
                    "Custom Code",
                    model.ProgrammingLanguage,
                    app));

				//Close the DAO class.
				sw.WriteLine("}");
			}
			finally
			{
				// Closing the writer flushes the buffered text to disk; without it the end of the
				// generated file could be lost.
				sw.Close();
			}
		}
	}
}
