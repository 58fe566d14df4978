/*
 * Writes the C# source of a data access class for one table to outputFilePath. The provider type
 * names are fixed in locals near the top of generateCode. The single method walks
 * model.Table.Columns again and again, once per generated member, and emits these members in
 * order: a row mapper, list and dictionary readers, optional search readers, per-column finder
 * readers, then Add, Update, Find and Delete. Every placeholder is a positional ?, so each loop
 * that builds SQL text and the loop that adds the matching parameters filter and visit the columns
 * in the same order. User code sections taken from the existing file travel on app and are written
 * back at three fixed points.
 */
using System;
using System.IO;
using System.Collections;
using SourceCutter;
using SourceCutter.Models;
namespace SourceCutter.Generators
{
	//********************************************************************************
	// C# - OleDb .NET Data Provider Generator
	//********************************************************************************
	public class DaoCodeGenerator : IDaoCodeGenerator
	{
		/// <summary>
		/// Emits one whole class per call. Table, CollectionClass and DictionaryClass on model are
		/// dereferenced without null checks, so they must be set. SearchClass is read only when
		/// IsSearchIncluded is true. dao supplies the class name, namespace, optional ORDER BY text
		/// and the primary key update mode.
		/// </summary>
		public void generateCode(ModelParams model, DaoParams dao, String outputFilePath, SourceCutterProject project, SourceCutterApplication app)
		{
			// This must run before the StreamWriter below opens the path, because that constructor
			// creates or overwrites the file. Anything read from outputFilePath has to be captured
			// first. The result is stored on app, which is the object handed to every
			// WriteUserCodeSection call further down.
			app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);
			// Opening with only a path replaces any existing content. From here on the file holds
			// only what this method writes.
			StreamWriter codeOutFile = new StreamWriter(outputFilePath);
			// The finally at the end closes the writer even if a helper throws part-way. Whatever
			// text was written up to that point is flushed to the file.
			try
			{
				//Write Using statements
				codeOutFile.WriteLine("using System.Data.OleDb;");
				
				// These locals fix the generated code to the OleDb command and reader types, the
				// dbManager connection getter and transaction property, and the helper class.
				// Every emitted command, reader and parameter call is assembled from them.
				String command = "OleDbCommand";
				String cursor = "OleDbDataReader";
				String connectionFunction = "GetOleDbConnection";
				String dbHelperClass = "OleDbHelper";
				// Because this is false, every placeholder written below is a bare ? rather than
				// an @name. The generated code must therefore add parameters in exactly the order
				// the ? marks appear in its SQL text.
				bool useBindParameterNames = false;
				String transaction = "CurrentOleDbTransaction";

				codeOutFile.WriteLine("using System;");
				codeOutFile.WriteLine("using System.Collections;");
				codeOutFile.WriteLine("using IxlaZo.Sql;");
				
				// A single property name. Every generated dictionary method uses it as the key for
				// each row object.
				String primaryKeyProperty = model.Table.PrimaryKeyProperty;
				
				//Ensure no duplicates
				Hashtable usedClassNames = new Hashtable();
				String namespaceName;
				// The DAO's own namespace is seeded into usedClassNames but never written as a
				// using. A model, collection or dictionary namespace that resolves to the same
				// string is therefore skipped.
				namespaceName = dao.Namespace;
				if (namespaceName != null)
				{
					usedClassNames.Add(namespaceName, namespaceName);
				}
				// Each candidate is written as a using only when it is non-null and not already
				// recorded. For example, if the model, collection and dictionary classes all
				// resolve to the same namespace, only one using line is produced.
				namespaceName = NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace, null);
				if (namespaceName != null && !usedClassNames.ContainsKey(namespaceName))
				{
					usedClassNames.Add(namespaceName, namespaceName);
					codeOutFile.Write("using ");
					codeOutFile.Write(namespaceName);
					codeOutFile.WriteLine(";");
				}
				namespaceName = NameHelper.getFullClassName(project.DefaultNamespace, model.CollectionClass.Namespace, null);
				if (namespaceName != null && !usedClassNames.ContainsKey(namespaceName))
				{
					usedClassNames.Add(namespaceName, namespaceName);
					codeOutFile.Write("using ");
					codeOutFile.Write(namespaceName);
					codeOutFile.WriteLine(";");
				}
				namespaceName = NameHelper.getFullClassName(project.DefaultNamespace, model.DictionaryClass.Namespace, null);
				if (namespaceName != null && !usedClassNames.ContainsKey(namespaceName))
				{
					usedClassNames.Add(namespaceName, namespaceName);
					codeOutFile.Write("using ");
					codeOutFile.Write(namespaceName);
					codeOutFile.WriteLine(";");
				}
				// The first preserved user section sits after the generated usings, so a
				// maintainer's extra usings come back on each regeneration.
				codeOutFile.WriteLine(FileHelper.WriteUserCodeSection("Custom Using", model.ProgrammingLanguage, app));
				
				//Finish file head and begin namespace
				codeOutFile.WriteLine("");
				// The namespace block opens when either namespace part is set. The closing brace
				// near the end tests the same condition, so the braces always balance.
				if (project.DefaultNamespace != null || dao.Namespace != null)
				{
					codeOutFile.Write("namespace ");
					codeOutFile.WriteLine(NameHelper.getFullClassName(project.DefaultNamespace, dao.Namespace, null));
					codeOutFile.WriteLine("{");
				}
				codeOutFile.Write("\tpublic class ");
				codeOutFile.WriteLine(dao.ClassName);
				codeOutFile.WriteLine("\t{");
				
				codeOutFile.WriteLine("");
				codeOutFile.WriteLine(FileHelper.WriteUserCodeSection("Custom Member Variables", model.ProgrammingLanguage, app));
				
				// ADD_DB_COLS feeds the INSERT column list, and DB_COLS feeds every SELECT. Both
				// are baked into the generated class as string constants at generation time.
				codeOutFile.Write("\t\tprotected const String ADD_DB_COLS = \"");
				codeOutFile.Write(model.Table.Columns.getCommaDelimitedUpdateNameList());
				codeOutFile.WriteLine("\";");
				codeOutFile.Write("\t\tprotected const String DB_COLS = \"");
				codeOutFile.Write(model.Table.Columns.getCommaDelimitedNameList());
				codeOutFile.WriteLine("\";");
				
				//Declare Member Variables
				codeOutFile.WriteLine("\t\tprotected DatabaseManager dbManager;");
				
				//Define the model instance variable name
				String modelInstanceVariable = model.InstanceVariableName;
				
				//Write Constructor
				codeOutFile.WriteLine("");
				codeOutFile.WriteLine("\t\t//Constructor");
				codeOutFile.Write("\t\tpublic ");
				codeOutFile.Write(dao.ClassName);
				codeOutFile.WriteLine("(DatabaseManager dbManager)");
				codeOutFile.WriteLine("\t\t{");
				codeOutFile.WriteLine("\t\t\tthis.dbManager = dbManager;");
				codeOutFile.WriteLine("\t\t}");
				
				
				//GetModelFromReader function
				codeOutFile.WriteLine("");
				// Emits the protected row mapper, named Get plus the table's code name plus
				// FromReader. It builds one new model object and fills every column from the
				// current reader row. All list and find methods below call it once per row.
				codeOutFile.Write("\t\tprotected ");
				codeOutFile.Write(model.Table.CodeVariableName);
				codeOutFile.Write(" Get");
				codeOutFile.Write(model.Table.CodeVariableName);
				codeOutFile.Write("FromReader(");
				codeOutFile.Write(cursor);
				codeOutFile.WriteLine(" reader)");
				codeOutFile.WriteLine("\t\t{");
				codeOutFile.Write("\t\t\t");
				codeOutFile.Write(model.Table.CodeVariableName);
				codeOutFile.Write(" ");
				codeOutFile.Write(modelInstanceVariable);
				codeOutFile.Write(" = new ");
				codeOutFile.Write(model.Table.CodeVariableName);
				codeOutFile.WriteLine("();");
				codeOutFile.WriteLine("");
					
				// One assignment per column, through a helper chosen by the column's language
				// type. For example, LanguageDataType Int32 and column Name produce a call to
				// GetInt32FromDbCol with reader and the string Name.
				foreach (TableColumn column in model.Table.Columns)
				{
					codeOutFile.Write("\t\t\t");
					codeOutFile.Write(modelInstanceVariable);
					codeOutFile.Write(".");
					codeOutFile.Write(column.CodePropertyName);
					codeOutFile.Write(" = ");
					codeOutFile.Write(dbHelperClass);
					codeOutFile.Write(".Get");
					codeOutFile.Write(column.LanguageDataType);
					codeOutFile.Write("FromDbCol(reader, \"");
					codeOutFile.Write(column.Name);
					codeOutFile.WriteLine("\");");
				
				}
				codeOutFile.Write("\t\t\treturn ");
				codeOutFile.Write(modelInstanceVariable);
				codeOutFile.WriteLine(";");
				codeOutFile.WriteLine("\t\t}");
				
				//List<Model> function
				codeOutFile.WriteLine("");
				// With UseStrongCollections, the generated list method returns and fills the
				// collection class. Otherwise it declares ICollection and fills an ArrayList. The
				// same choice is repeated in every list method below.
				codeOutFile.Write("\t\tpublic ");
				codeOutFile.Write(model.UseStrongCollections ? model.CollectionClass.ClassName : "ICollection");
				codeOutFile.Write(" List");
				codeOutFile.Write(model.Table.CodeVariableNamePlural);
				codeOutFile.WriteLine("()");
				codeOutFile.WriteLine("\t\t{");
				codeOutFile.WriteLine("\t\t\tString sql;");
				codeOutFile.Write("\t\t\t");
				codeOutFile.Write(command);
				codeOutFile.WriteLine(" selectCommand;");
				codeOutFile.Write("\t\t\t");
				codeOutFile.Write(cursor);
				codeOutFile.WriteLine(" dataReader = null;");
				codeOutFile.Write("\t\t\t");
				codeOutFile.Write(model.UseStrongCollections ? model.CollectionClass.ClassName : "ArrayList");
				codeOutFile.Write(" ");
				codeOutFile.Write(model.CollectionClass.InstanceVariableName);
				codeOutFile.Write(" = new ");
				codeOutFile.Write(model.UseStrongCollections ? model.CollectionClass.ClassName : "ArrayList");
				codeOutFile.WriteLine("();");
				codeOutFile.WriteLine("");
				codeOutFile.WriteLine("\t\t\tsql = \"SELECT \" + DB_COLS +");
				
				//Add an order by to the returned results if one is specified
				if(dao.OrderBy != null)
				{
					// dao.OrderBy is copied verbatim into the SQL literal after ORDER BY. With no
					// OrderBy, the statement ends at the table name.
					codeOutFile.Write("\t\t\t      \" FROM ");
					codeOutFile.Write(model.Table.NameWithBrackets);
					codeOutFile.WriteLine("\" +");
					codeOutFile.Write("\t\t\t      \" ORDER BY ");
					codeOutFile.Write(dao.OrderBy);
					codeOutFile.WriteLine("\";");
				}
				else
				{
					codeOutFile.Write("\t\t\t      \" FROM ");
					codeOutFile.Write(model.Table.NameWithBrackets);
					codeOutFile.WriteLine("\";");
				}
				
				codeOutFile.WriteLine("\t\t");
				codeOutFile.WriteLine("\t\t\ttry");
				codeOutFile.WriteLine("\t\t\t{");
				// Every generated command is built on the connection from dbManager's OleDb
				// getter, with dbManager's current OleDb transaction. This lets generated calls
				// take part in whatever transaction dbManager holds.
				codeOutFile.Write("\t\t\t\tselectCommand = new ");
				codeOutFile.Write(command);
				codeOutFile.Write("(sql, dbManager.");
				codeOutFile.Write(connectionFunction);
				codeOutFile.Write("(), dbManager.");
				codeOutFile.Write(transaction);
				codeOutFile.WriteLine(");");
				codeOutFile.WriteLine("\t\t\t\tdataReader = selectCommand.ExecuteReader();");
				codeOutFile.WriteLine("");
				codeOutFile.WriteLine("\t\t\t\twhile (dataReader.Read())");
				codeOutFile.WriteLine("\t\t\t\t{");
				codeOutFile.Write("\t\t\t\t\t");
				codeOutFile.Write(model.CollectionClass.InstanceVariableName);
				codeOutFile.Write(".Add(Get");
				codeOutFile.Write(model.Table.CodeVariableName);
				codeOutFile.WriteLine("FromReader(dataReader));");
				codeOutFile.WriteLine("\t\t\t\t}");
				codeOutFile.WriteLine("\t\t\t}");
				// The reader starts as null and is assigned only after ExecuteReader succeeds. The
				// generated null check keeps the finally from failing when command creation or
				// execution throws first.
				codeOutFile.WriteLine("\t\t\tfinally");
				codeOutFile.WriteLine("\t\t\t{");
				codeOutFile.WriteLine("\t\t\t\tif (dataReader != null)");
				codeOutFile.WriteLine("\t\t\t\t{");
				codeOutFile.WriteLine("\t\t\t\t\tdataReader.Close();");
				codeOutFile.WriteLine("\t\t\t\t}");
				codeOutFile.WriteLine("\t\t\t}");
				codeOutFile.WriteLine("\t\t");
				codeOutFile.Write("\t\t\treturn ");
				codeOutFile.Write(model.CollectionClass.InstanceVariableName);
				codeOutFile.WriteLine(";");
				codeOutFile.WriteLine("\t\t}");
				codeOutFile.WriteLine("\t\t");
				
				//Get Dictionary function
				codeOutFile.Write("\t\tpublic ");
				// The generated dictionary method fills either the dictionary class or a
				// Hashtable, keyed by primaryKeyProperty. With a Hashtable, Add throws if two rows
				// share a key value.
				codeOutFile.Write(model.UseStrongCollections ? model.DictionaryClass.ClassName : "IDictionary");
				codeOutFile.Write(" Get");
				codeOutFile.Write(model.ClassNamePlural);
				codeOutFile.WriteLine("Dictionary()");
				codeOutFile.WriteLine("\t\t{");
				
				codeOutFile.Write("\t\t\tICollection ");
				codeOutFile.Write(model.CollectionClass.InstanceVariableName);
				codeOutFile.WriteLine(";");
				codeOutFile.Write("\t\t\t");
				codeOutFile.Write(model.UseStrongCollections ? model.DictionaryClass.ClassName : "Hashtable");
				codeOutFile.Write(" ");
				codeOutFile.Write(model.CollectionClass.InstanceVariableName);
				codeOutFile.Write("Hash = new ");
				codeOutFile.Write(model.UseStrongCollections ? model.DictionaryClass.ClassName : "Hashtable");
				codeOutFile.WriteLine("();");
				codeOutFile.WriteLine("");
				
				// The dictionary is built by calling the generated list method and then adding
				// each returned object. It makes no database call of its own.
				codeOutFile.Write("\t\t\t");
				codeOutFile.Write(model.CollectionClass.InstanceVariableName);
				codeOutFile.Write(" = List");
				codeOutFile.Write(model.ClassNamePlural);
				codeOutFile.WriteLine("();");
				codeOutFile.WriteLine("");
				
				codeOutFile.Write("\t\t\tforeach (");
				codeOutFile.Write(model.ClassName);
				codeOutFile.Write(" next");
				codeOutFile.Write(model.ClassName);
				codeOutFile.Write(" in ");
				codeOutFile.Write(model.CollectionClass.InstanceVariableName);
				codeOutFile.WriteLine(")");
				codeOutFile.WriteLine("\t\t\t{");
				codeOutFile.Write("\t\t\t\t");
				codeOutFile.Write(model.CollectionClass.InstanceVariableName);
				codeOutFile.Write("Hash.Add(next");
				codeOutFile.Write(model.ClassName);
				codeOutFile.Write(".");
				codeOutFile.Write(primaryKeyProperty);
				codeOutFile.Write(", next");
				codeOutFile.Write(model.ClassName);
				codeOutFile.WriteLine(");");
				codeOutFile.WriteLine("\t\t\t}");
				codeOutFile.WriteLine("");
				
				codeOutFile.Write("\t\t\treturn ");
				codeOutFile.Write(model.CollectionClass.InstanceVariableName);
				codeOutFile.WriteLine("Hash;");
				codeOutFile.WriteLine("\t\t}");



				//SEARCH
				if (model.IsSearchIncluded)
				{
					// Search overloads are emitted only when the model asks for them. They mirror
					// the plain list and dictionary methods but take the search class as a
					// parameter.
					codeOutFile.WriteLine("\t\t");
					codeOutFile.Write("\t\tpublic ");
					codeOutFile.Write(model.UseStrongCollections ? model.CollectionClass.ClassName : "ICollection");
					codeOutFile.Write(" List");
					codeOutFile.Write(model.Table.CodeVariableNamePlural);
					codeOutFile.Write("(");
					codeOutFile.Write(model.SearchClass.ClassName);
					codeOutFile.WriteLine(" searchParams)");
					codeOutFile.WriteLine("\t\t{");
					codeOutFile.WriteLine("\t\t\tstring sql;");
					codeOutFile.Write("\t\t\t");
					codeOutFile.Write(command);
					codeOutFile.WriteLine(" selectCommand;");
					codeOutFile.Write("\t\t\t");
					codeOutFile.Write(cursor);
					codeOutFile.WriteLine(" dataReader = null;");
					codeOutFile.Write("\t\t\t");
					codeOutFile.Write(model.UseStrongCollections ? model.CollectionClass.ClassName : "ArrayList");
					codeOutFile.Write(" ");
					codeOutFile.Write(model.CollectionClass.InstanceVariableName);
					codeOutFile.Write(" = new ");
					codeOutFile.Write(model.UseStrongCollections ? model.CollectionClass.ClassName : "ArrayList");
					codeOutFile.WriteLine("();");
					codeOutFile.WriteLine("\t\t\tstring sqlOperand;");
					codeOutFile.WriteLine("\t\t\tbool isWhereNeeded = true;");
					codeOutFile.WriteLine("\t\t\t");

					// The generated method picks its joining operator at run time. MatchAll joins
					// conditions with AND, and anything else joins them with OR.
					codeOutFile.WriteLine("\t\t\tif (searchParams.MatchAll)");
					codeOutFile.WriteLine("\t\t\t{");
					codeOutFile.WriteLine("\t\t\t\tsqlOperand = \" AND \";\t");
					codeOutFile.WriteLine("\t\t\t}");
					codeOutFile.WriteLine("\t\t\telse");
					codeOutFile.WriteLine("\t\t\t{");
					codeOutFile.WriteLine("\t\t\t\tsqlOperand = \" OR \";");
					codeOutFile.WriteLine("\t\t\t}");
					codeOutFile.WriteLine("\t\t\t");

					codeOutFile.WriteLine("\t\t\tsql = \"SELECT \" + DB_COLS +");
					codeOutFile.Write("\t\t\t\t\" FROM ");
					codeOutFile.Write(model.Table.NameWithBrackets);
					codeOutFile.WriteLine("\";");
					codeOutFile.WriteLine("");

					// Only columns with a non-zero SearchTypeId take part. The generated
					// isWhereNeeded flag makes the first emitted condition start with WHERE and
					// later ones start with sqlOperand. For example, MatchAll false with two
					// non-null criteria A and B gives WHERE [A] op ? OR [B] op ?.
					foreach (TableColumn column in model.Table.Columns)
					{
						if (column.SearchTypeId != 0)
						{
							String originalType = column.SearchLanguageDataType;
							// When the search property's type is nullable, its condition is
							// wrapped in a run-time null check. A criterion left null then adds
							// neither SQL nor a parameter.
							bool isNullable = DotNetHelper.IsNullableType(originalType);
							
							if (isNullable)
							{
								codeOutFile.Write("\t\t\tif (searchParams.");
								codeOutFile.Write(column.CodePropertyName);
								codeOutFile.WriteLine(" != null)");
								codeOutFile.WriteLine("\t\t\t{");
							}
							
							// The cast to string and the conditional are generated text, evaluated
							// when the DAO runs. The column operand comes from SearchType for this
							// column's SearchTypeId.
							codeOutFile.Write("\t\t\t\tsql += (string)(isWhereNeeded ? \" WHERE \" : sqlOperand) + \"");
							codeOutFile.Write(column.NameWithBrackets + " " + SearchType.GetDatabaseOperand(column.SearchTypeId) + " " + (useBindParameterNames ? "@" + column.BindParameterName : "?"));
							codeOutFile.WriteLine("\";");
							
							codeOutFile.WriteLine("\t\t\t\tisWhereNeeded = false;");
							if (isNullable)
							{
								codeOutFile.WriteLine("\t\t\t}");
							}
						}
					}
					// In search SQL, ORDER BY is appended after all conditions, so it always
					// follows any WHERE clause that was built.
					if (dao.OrderBy != null)
					{
						codeOutFile.WriteLine("      ");
						codeOutFile.Write("\t\t\tsql += \" ORDER BY ");
						codeOutFile.Write(dao.OrderBy);
						codeOutFile.WriteLine("\";");
					}
					codeOutFile.WriteLine("\t\t");
					codeOutFile.WriteLine("\t\t\ttry");
					codeOutFile.WriteLine("\t\t\t{");
					codeOutFile.Write("\t\t\t\tselectCommand = new ");
					codeOutFile.Write(command);
					codeOutFile.Write("(sql, dbManager.");
					codeOutFile.Write(connectionFunction);
					codeOutFile.Write("(), dbManager.");
					codeOutFile.Write(transaction);
					codeOutFile.WriteLine(");");
					codeOutFile.WriteLine("\t\t\t\t");

					// Parameters are added in a second pass over the columns. This pass uses the
					// same SearchTypeId filter, column order and nullable guards as the condition
					// pass, so each added value lines up with its ? mark.
					foreach (TableColumn column in model.Table.Columns)
					{
						if (column.SearchTypeId != 0)
						{
							String originalType = column.SearchLanguageDataType;
							String parameterValue;
							// For SearchTypeId 3, the generated value expression wraps the search
							// property in percent signs on both sides. Every other search type
							// passes the property unchanged.
							if (column.SearchTypeId == 3)
							{
								parameterValue = "\"%\" + searchParams." + column.CodePropertyName + " + \"%\"";
							}
							else
							{
								parameterValue = "searchParams." + column.CodePropertyName;
							}
							
							bool isNullable = DotNetHelper.IsNullableType(originalType);
							if (isNullable)
							{
								codeOutFile.Write("\t\t\t\tif (searchParams.");
								codeOutFile.Write(column.CodePropertyName);
								codeOutFile.WriteLine(" != null)");
								codeOutFile.WriteLine("\t\t\t\t{");
							}
							codeOutFile.Write("\t\t\t\t\t");
							codeOutFile.Write(dbHelperClass);
							codeOutFile.Write(".Add");
							// The helper is chosen by SearchLanguageDataType rather than
							// LanguageDataType, matching the search property's type. The nullable
							// check above is based on that same type.
							codeOutFile.Write(column.SearchLanguageDataType);
							codeOutFile.Write("ToCommand(selectCommand, \"");
							codeOutFile.Write(useBindParameterNames ? "@" + column.BindParameterName : "?");
							codeOutFile.Write("\", ");
							codeOutFile.Write(parameterValue);
							codeOutFile.WriteLine(");");
							if (isNullable)
							{
								codeOutFile.WriteLine("\t\t\t\t}");
							}
						}
					}
					codeOutFile.WriteLine("\t\t\t\t");
					codeOutFile.WriteLine("\t\t\t\tdataReader = selectCommand.ExecuteReader();");
					codeOutFile.WriteLine("");
					codeOutFile.WriteLine("\t\t\t\twhile (dataReader.Read())");
					codeOutFile.WriteLine("\t\t\t\t{");
					codeOutFile.Write("\t\t\t\t\t");
					codeOutFile.Write(model.CollectionClass.InstanceVariableName);
					codeOutFile.Write(".Add(Get");
					codeOutFile.Write(model.Table.CodeVariableName);
					codeOutFile.WriteLine("FromReader(dataReader));");
					codeOutFile.WriteLine("\t\t\t\t}");
					codeOutFile.WriteLine("\t\t\t}");
					codeOutFile.WriteLine("\t\t\tfinally");
					codeOutFile.WriteLine("\t\t\t{");
					codeOutFile.WriteLine("\t\t\t\tif (dataReader != null)");
					codeOutFile.WriteLine("\t\t\t\t{");
					codeOutFile.WriteLine("\t\t\t\t\tdataReader.Close();");
					codeOutFile.WriteLine("\t\t\t\t}");
					codeOutFile.WriteLine("\t\t\t}");
					codeOutFile.WriteLine("\t\t");
					codeOutFile.Write("\t\t\treturn ");
					codeOutFile.Write(model.CollectionClass.InstanceVariableName);
					codeOutFile.WriteLine(";");
					codeOutFile.WriteLine("\t\t}");
					codeOutFile.WriteLine("\t\t");



					// The search dictionary calls the search list overload with the same
					// searchParams and keys the results by primary key, as the unfiltered
					// dictionary does.
					codeOutFile.Write("\t\tpublic ");
					codeOutFile.Write(model.UseStrongCollections ? model.DictionaryClass.ClassName : "IDictionary");
					codeOutFile.Write(" Get");
					codeOutFile.Write(model.ClassNamePlural);
					codeOutFile.Write("Dictionary(");
					codeOutFile.Write(model.SearchClass.ClassName);
					codeOutFile.WriteLine(" searchParams)");
					codeOutFile.WriteLine("\t\t{");
					
					codeOutFile.Write("\t\t\tICollection ");
					codeOutFile.Write(model.CollectionClass.InstanceVariableName);
					codeOutFile.WriteLine(";");
					codeOutFile.Write("\t\t\t");
					codeOutFile.Write(model.UseStrongCollections ? model.DictionaryClass.ClassName : "Hashtable");
					codeOutFile.Write(" ");
					codeOutFile.Write(model.CollectionClass.InstanceVariableName);
					codeOutFile.Write("Hash = new ");
					codeOutFile.Write(model.UseStrongCollections ? model.DictionaryClass.ClassName : "Hashtable");
					codeOutFile.WriteLine("();");
					codeOutFile.WriteLine("");
					
					codeOutFile.Write("\t\t\t");
					codeOutFile.Write(model.CollectionClass.InstanceVariableName);
					codeOutFile.Write(" = List");
					codeOutFile.Write(model.ClassNamePlural);
					codeOutFile.WriteLine("(searchParams);");
					codeOutFile.WriteLine("");
					
					codeOutFile.Write("\t\t\tforeach (");
					codeOutFile.Write(model.ClassName);
					codeOutFile.Write(" next");
					codeOutFile.Write(model.ClassName);
					codeOutFile.Write(" in ");
					codeOutFile.Write(model.CollectionClass.InstanceVariableName);
					codeOutFile.WriteLine(")");
					codeOutFile.WriteLine("\t\t\t{");
					codeOutFile.Write("\t\t\t\t");
					codeOutFile.Write(model.CollectionClass.InstanceVariableName);
					codeOutFile.Write("Hash.Add(next");
					codeOutFile.Write(model.ClassName);
					codeOutFile.Write(".");
					codeOutFile.Write(primaryKeyProperty);
					codeOutFile.Write(", next");
					codeOutFile.Write(model.ClassName);
					codeOutFile.WriteLine(");");
					codeOutFile.WriteLine("\t\t\t}");
					codeOutFile.WriteLine("");
					
					codeOutFile.Write("\t\t\treturn ");
					codeOutFile.Write(model.CollectionClass.InstanceVariableName);
					codeOutFile.WriteLine("Hash;");
					codeOutFile.WriteLine("\t\t}");
				}//END OF SEARCH





				codeOutFile.WriteLine("\t\t");
				//Define a List<Model> function for every column that is FoundBy
				foreach (TableColumn column in model.Table.Columns)
				{
					// Each column marked IsFoundBy gets two methods. One lists rows whose column
					// equals a given value, and the other returns those rows as a dictionary keyed
					// by primary key. The value parameter takes the column's full language type
					// and variable name.
					if (column.IsFoundBy)
					{
						codeOutFile.WriteLine("\t\t\t\t\t");
						codeOutFile.Write("\t\tpublic ");
						codeOutFile.Write(model.UseStrongCollections ? model.CollectionClass.ClassName : "ICollection");
						codeOutFile.Write(" List");
						codeOutFile.Write(model.Table.CodeVariableNamePlural);
						codeOutFile.Write("For");
						codeOutFile.Write(column.CodePropertyName);
						codeOutFile.Write("(");
						codeOutFile.Write(column.FullLanguageType);
						codeOutFile.Write(" ");
						codeOutFile.Write(column.CodeVariableName);
						codeOutFile.WriteLine(")");
						codeOutFile.WriteLine("\t\t{");
						codeOutFile.WriteLine("\t\t\tstring sql;");
						codeOutFile.Write("\t\t\t");
						codeOutFile.Write(command);
						codeOutFile.WriteLine(" selectCommand;");
						codeOutFile.Write("\t\t\t");
						codeOutFile.Write(cursor);
						codeOutFile.WriteLine(" dataReader = null;");
						codeOutFile.Write("\t\t\t");
						codeOutFile.Write(model.UseStrongCollections ? model.CollectionClass.ClassName : "ArrayList");
						codeOutFile.Write(" ");
						codeOutFile.Write(model.CollectionClass.InstanceVariableName);
						codeOutFile.Write(" = new ");
						codeOutFile.Write(model.UseStrongCollections ? model.CollectionClass.ClassName : "ArrayList");
						codeOutFile.WriteLine("();");
						codeOutFile.WriteLine("\t\t");
						
						codeOutFile.WriteLine("\t\t\tsql = \"SELECT \" + DB_COLS +");
						
						//Add an order by to the returned results if one is specified
						if (dao.OrderBy != null)
						{
							// The finder SQL always has one equality condition on this column,
							// with the optional ORDER BY after it.
							codeOutFile.Write("\t\t\t\t\" FROM ");
							codeOutFile.Write(model.Table.NameWithBrackets);
							codeOutFile.WriteLine("\" +");
							codeOutFile.Write("\t\t\t\t\" WHERE ");
							codeOutFile.Write(column.NameWithBrackets + " = " + (useBindParameterNames ? "@" + column.BindParameterName : "?"));
							codeOutFile.WriteLine("\" +");
							codeOutFile.Write("\t\t\t\t\" ORDER BY ");
							codeOutFile.Write(dao.OrderBy);
							codeOutFile.WriteLine("\";");
						}
						else
						{
							codeOutFile.Write("\t\t\t\t\" FROM ");
							codeOutFile.Write(model.Table.NameWithBrackets);
							codeOutFile.WriteLine("\" +");
							codeOutFile.Write("\t\t\t\t\"");
							codeOutFile.Write(" WHERE " + column.NameWithBrackets + " = " + (useBindParameterNames ? "@" + column.BindParameterName : "?"));
							codeOutFile.WriteLine("\";");
						}
						codeOutFile.WriteLine("\t\t\t\t");
						codeOutFile.WriteLine("\t\t\ttry");
						codeOutFile.WriteLine("\t\t\t{");
						codeOutFile.Write("\t\t\t\tselectCommand = new ");
						codeOutFile.Write(command);
						codeOutFile.Write("(sql, dbManager.");
						codeOutFile.Write(connectionFunction);
						codeOutFile.Write("(), dbManager.");
						codeOutFile.Write(transaction);
						codeOutFile.WriteLine(");");
						codeOutFile.WriteLine("\t\t\t\t");
						// Exactly one parameter is added, taking the method's own argument. Its
						// helper is chosen by LanguageDataType, not the search type.
						codeOutFile.Write("\t\t\t\t");
						codeOutFile.Write(dbHelperClass);
						codeOutFile.Write(".Add");
						codeOutFile.Write(column.LanguageDataType);
						codeOutFile.Write("ToCommand(selectCommand, \"");
						codeOutFile.Write(useBindParameterNames ? "@" + column.BindParameterName : "?");
						codeOutFile.Write("\", ");
						codeOutFile.Write(column.CodeVariableName);
						codeOutFile.WriteLine(");");
						codeOutFile.WriteLine("\t\t\t\t");
						codeOutFile.WriteLine("\t\t\t\tdataReader = selectCommand.ExecuteReader();");
						codeOutFile.WriteLine("\t\t");
						codeOutFile.WriteLine("\t\t\t\twhile (dataReader.Read())");
						codeOutFile.WriteLine("\t\t\t\t{");
						codeOutFile.Write("\t\t\t\t\t");
						codeOutFile.Write(model.CollectionClass.InstanceVariableName);
						codeOutFile.Write(".Add(Get");
						codeOutFile.Write(model.Table.CodeVariableName);
						codeOutFile.WriteLine("FromReader(dataReader));");
						codeOutFile.WriteLine("\t\t\t\t}");
						codeOutFile.WriteLine("\t\t\t}");
						codeOutFile.WriteLine("\t\t\tfinally");
						codeOutFile.WriteLine("\t\t\t{");
						codeOutFile.WriteLine("\t\t\t\tif (dataReader != null)");
						codeOutFile.WriteLine("\t\t\t\t{");
						codeOutFile.WriteLine("\t\t\t\t\tdataReader.Close();");
						codeOutFile.WriteLine("\t\t\t\t}");
						codeOutFile.WriteLine("\t\t\t}");
						codeOutFile.WriteLine("\t\t\t\t");
						codeOutFile.Write("\t\t\treturn ");
						codeOutFile.Write(model.CollectionClass.InstanceVariableName);
						codeOutFile.WriteLine(";");
						codeOutFile.WriteLine("\t\t}");
						codeOutFile.WriteLine("\t\t");
						
						//Get Dictionary For Column function
						codeOutFile.Write("\t\tpublic ");
						// The per-column dictionary calls the matching For list method with the
						// same argument, then keys each returned object by primary key.
						codeOutFile.Write(model.UseStrongCollections ? model.DictionaryClass.ClassName : "IDictionary");
						codeOutFile.Write(" Get");
						codeOutFile.Write(model.ClassNamePlural);
						codeOutFile.Write("DictionaryFor");
						codeOutFile.Write(column.CodePropertyName);
						codeOutFile.Write("(");
						codeOutFile.Write(column.FullLanguageType);
						codeOutFile.Write(" ");
						codeOutFile.Write(column.CodeVariableName);
						codeOutFile.WriteLine(")");
						codeOutFile.WriteLine("\t\t{");
						
						codeOutFile.Write("\t\t\tICollection ");
						codeOutFile.Write(model.CollectionClass.InstanceVariableName);
						codeOutFile.WriteLine(";");
						codeOutFile.Write("\t\t\t");
						codeOutFile.Write(model.UseStrongCollections ? model.DictionaryClass.ClassName : "Hashtable");
						codeOutFile.Write(" ");
						codeOutFile.Write(model.CollectionClass.InstanceVariableName);
						codeOutFile.Write("Hash = new ");
						codeOutFile.Write(model.UseStrongCollections ? model.DictionaryClass.ClassName : "Hashtable");
						codeOutFile.WriteLine("();");
						codeOutFile.WriteLine("");
						
						codeOutFile.Write("\t\t\t");
						codeOutFile.Write(model.CollectionClass.InstanceVariableName);
						codeOutFile.Write(" = List");
						codeOutFile.Write(model.ClassNamePlural);
						codeOutFile.Write("For");
						codeOutFile.Write(column.CodePropertyName);
						codeOutFile.Write("(");
						codeOutFile.Write(column.CodeVariableName);
						codeOutFile.WriteLine(");");
						codeOutFile.WriteLine("");
						
						codeOutFile.Write("\t\t\tforeach(");
						codeOutFile.Write(model.ClassName);
						codeOutFile.Write(" next");
						codeOutFile.Write(model.ClassName);
						codeOutFile.Write(" in ");
						codeOutFile.Write(model.CollectionClass.InstanceVariableName);
						codeOutFile.WriteLine(")");
						codeOutFile.WriteLine("\t\t\t{");
						codeOutFile.Write("\t\t\t\t");
						codeOutFile.Write(model.CollectionClass.InstanceVariableName);
						codeOutFile.Write("Hash.Add(next");
						codeOutFile.Write(model.ClassName);
						codeOutFile.Write(".");
						codeOutFile.Write(primaryKeyProperty);
						codeOutFile.Write(", next");
						codeOutFile.Write(model.ClassName);
						codeOutFile.WriteLine(");");
						codeOutFile.WriteLine("\t\t\t}");
						codeOutFile.WriteLine("");
						
						codeOutFile.Write("\t\t\treturn ");
						codeOutFile.Write(model.CollectionClass.InstanceVariableName);
						codeOutFile.WriteLine("Hash;");
						codeOutFile.WriteLine("\t\t}");
					}
				}
				codeOutFile.WriteLine("");
				
				//Write the Add function
				codeOutFile.Write("\t\tpublic int Add");
				codeOutFile.Write(model.Table.CodeVariableName);
				codeOutFile.Write("(");
				codeOutFile.Write(model.Table.CodeVariableName);
				codeOutFile.Write(" ");
				codeOutFile.Write(modelInstanceVariable);
				codeOutFile.WriteLine(")");
				codeOutFile.WriteLine("\t\t{");
				codeOutFile.WriteLine("\t\t\tString sql;");
				codeOutFile.Write("\t\t\t");
				codeOutFile.Write(command);
				codeOutFile.WriteLine(" insertCommand;");
				
				String sqlInsertStatement;
				bool isFirst = true;
				
				//Build the portion of the SQL Insert statement that can be built regardless whether hardcoded or bind parameters
				sqlInsertStatement = String.Empty;
				codeOutFile.WriteLine("");
				codeOutFile.Write("\t\t\tsql = \"INSERT INTO ");
				codeOutFile.Write(model.Table.NameWithBrackets);
				codeOutFile.WriteLine(" (\" + ADD_DB_COLS + \") VALUES (\" +");
				foreach (TableColumn column in model.Table.Columns)
				{
					if (!column.IsAutoGenerated)
					{
						sqlInsertStatement += (isFirst ? "" : ", ") + (useBindParameterNames ? "@" + column.BindParameterName : "?");
						isFirst = false;
					}
				}
				// The closing parenthesis is added even when no column qualified. In that case the
				// generated VALUES list is empty.
				sqlInsertStatement += ")";
				codeOutFile.Write("\t\t\t\t\"");
				codeOutFile.Write(sqlInsertStatement);
				codeOutFile.WriteLine("\";");
				codeOutFile.WriteLine("");
				
				//Declare insert command and add command parameters if bind parameters are used
				codeOutFile.Write("\t\t\tinsertCommand = new ");
				codeOutFile.Write(command);
				codeOutFile.Write("(sql, dbManager.");
				codeOutFile.Write(connectionFunction);
				codeOutFile.Write("(), dbManager.");
				codeOutFile.Write(transaction);
				codeOutFile.WriteLine(");");
				codeOutFile.WriteLine("");
				
				//Add command parameters
				bool containsIdentityColumn = false;
				foreach (TableColumn column in model.Table.Columns)
				{
					if (!column.IsAutoGenerated)
					{
						codeOutFile.Write("\t\t\t");
						codeOutFile.Write(dbHelperClass);
						codeOutFile.Write(".Add");
						codeOutFile.Write(column.LanguageDataType);
						codeOutFile.Write("ToCommand(insertCommand, \"");
						codeOutFile.Write(useBindParameterNames ? "@" + column.BindParameterName : "?");
						codeOutFile.WriteLine("\",");
						codeOutFile.Write("\t\t\t\t");
						codeOutFile.Write(modelInstanceVariable);
						codeOutFile.Write(".");
						codeOutFile.Write(column.CodePropertyName);
						codeOutFile.WriteLine(");");
					}
					else
					{
						containsIdentityColumn = true;
					}
				}
				codeOutFile.WriteLine("");
				if (containsIdentityColumn && model.DatabaseInfo.Database == Databases.SqlServer)
				{
					codeOutFile.WriteLine("\t\t\tint returnVal = insertCommand.ExecuteNonQuery();");
					codeOutFile.WriteLine("");
					
					codeOutFile.WriteLine("\t\t\t//Get Identity value");
					codeOutFile.Write("\t\t\t");
					codeOutFile.Write(command);
					codeOutFile.Write(" identityCommand = new ");
					codeOutFile.Write(command);
					// The identity query runs on the same connection and transaction as the
					// insert, so it reads the value generated by that insert's session.
					codeOutFile.Write("(\"Select @@IDENTITY\", dbManager.");
					codeOutFile.Write(connectionFunction);
					codeOutFile.Write("(), dbManager.");
					codeOutFile.Write(transaction);
					codeOutFile.WriteLine(");");
					
					// ExecuteScalar returns object, and the generated code casts it to decimal.
					// The conversion to the column's own type happens in the assignment below.
					codeOutFile.WriteLine("\t\t\tdecimal lastIdentity = (decimal)identityCommand.ExecuteScalar();");

					foreach (TableColumn column in model.Table.Columns)
					{
						if (column.IsAutoGenerated)
						{
							codeOutFile.WriteLine("\t\t\t//Assign last generated identity to the appropriate property");
							codeOutFile.Write("\t\t\t");
							codeOutFile.Write(modelInstanceVariable);
							codeOutFile.Write(".");
							codeOutFile.Write(column.CodePropertyName);
							codeOutFile.Write(" = ");
							codeOutFile.Write(DotNetHelper.ConvertValueType(column.LanguageDataType, "lastIdentity"));
							codeOutFile.WriteLine(";");
							break;
						}
					}
					codeOutFile.WriteLine("");
					codeOutFile.WriteLine("\t\t\treturn returnVal;");
				}
				else
				{
					codeOutFile.WriteLine("\t\t\treturn insertCommand.ExecuteNonQuery();");
				}
				codeOutFile.WriteLine("\t\t}");
				codeOutFile.WriteLine("");
				
				//Write the update function
				//Write only a function to update by primary key
				if (!dao.IsPrimaryKeyUpdated)
				{
					// When primary keys are not updatable, Update takes just the model object. Its
					// key columns go into the WHERE clause and are left out of SET.
					codeOutFile.WriteLine(" ");
					codeOutFile.Write("\t\tpublic int Update");
					codeOutFile.Write(model.Table.CodeVariableName);
					codeOutFile.Write("(");
					codeOutFile.Write(model.Table.CodeVariableName);
					codeOutFile.Write(" ");
					codeOutFile.Write(modelInstanceVariable);
					codeOutFile.WriteLine(")");
				}
				//Write an update by primary key and an update by original primary key
				else
				{
					codeOutFile.Write("\t\tpublic int Update");
					codeOutFile.Write(model.Table.CodeVariableName);
					codeOutFile.Write("(");
					codeOutFile.Write(model.Table.CodeVariableName);
					codeOutFile.Write(" ");
					codeOutFile.Write(modelInstanceVariable);
					codeOutFile.Write(", ");
					// When keys are updatable, the signature gains one parameter per key column
					// built with the Original suffix. The generated WHERE then uses those values,
					// while SET writes the new keys from the object.
					codeOutFile.Write(model.Table.getPrimaryKeyFunctionParameter(model.DatabaseInfo, "Original"));
					codeOutFile.WriteLine(")");
				}
				codeOutFile.WriteLine("\t\t{");
				codeOutFile.WriteLine("\t\t\tString sql;");
				codeOutFile.Write("\t\t\t");
				codeOutFile.Write(command);
				codeOutFile.WriteLine(" updateCommand;");

				bool firstPass = true;
				bool firstPass1 = true;
				String sqlUpdateStatement;
				String sqlWhereStatement;
				
				//Build the portion of the SQL Update statement that can be built regardless whether hardcoded or bind parameters
				sqlUpdateStatement = String.Empty;
				sqlWhereStatement = String.Empty;
				foreach (TableColumn column in model.Table.Columns)
				{
					if (!column.IsPrimaryKeyField || dao.IsPrimaryKeyUpdated)
					{
						if (!column.IsAutoGenerated)
						{
							sqlUpdateStatement += (firstPass ? " SET " : ", ") + column.NameWithBrackets + " = " + (useBindParameterNames ? "@" + column.BindParameterName : "?");
							firstPass = false;
						}
					}

					if (column.IsPrimaryKeyField)
					{
						// firstPass1 tracks the WHERE list separately from firstPass, so WHERE and
						// AND are chosen independently of the SET list's commas.
						sqlWhereStatement += (firstPass1 ? " WHERE " : " AND ") + column.NameWithBrackets + " = " + (useBindParameterNames ? "@" + (dao.IsPrimaryKeyUpdated ? "Original_" : "") + column.BindParameterName : "?");
						firstPass1 = false;
					}
				}
				
				codeOutFile.WriteLine("");
				codeOutFile.Write("\t\t\tsql = \"Update ");
				codeOutFile.Write(model.Table.NameWithBrackets);
				codeOutFile.WriteLine(" \" +");
				codeOutFile.Write("\t\t\t\t\"");
				codeOutFile.Write(sqlUpdateStatement);
				codeOutFile.WriteLine("\" +");
				codeOutFile.Write("\t\t\t\t\"");
				codeOutFile.Write(sqlWhereStatement);
				codeOutFile.WriteLine("\";");
				codeOutFile.WriteLine("");
				
				//Declare update command and add command parameters if bind parameters are used
				codeOutFile.Write("\t\t\tupdateCommand = new ");
				codeOutFile.Write(command);
				codeOutFile.Write("(sql, dbManager.");
				codeOutFile.Write(connectionFunction);
				codeOutFile.Write("(), dbManager.");
				codeOutFile.Write(transaction);
				codeOutFile.WriteLine(");");
				codeOutFile.WriteLine("");

				//Add update command parameters
				foreach (TableColumn column in model.Table.Columns)
				{
					// SET parameters come first, using the same filter and order as the SET text.
					// Their values are read from the model object's properties.
					if ((!column.IsPrimaryKeyField || dao.IsPrimaryKeyUpdated) && !column.IsAutoGenerated)
					{
						codeOutFile.Write("\t\t\t");
						codeOutFile.Write(dbHelperClass);
						codeOutFile.Write(".Add");
						codeOutFile.Write(column.LanguageDataType);
						codeOutFile.Write("ToCommand(updateCommand, \"");
						codeOutFile.Write(useBindParameterNames ? "@" + column.BindParameterName : "?");
						codeOutFile.WriteLine("\",");
						codeOutFile.Write("\t\t\t\t");
						codeOutFile.Write(modelInstanceVariable);
						codeOutFile.Write(".");
						codeOutFile.Write(column.CodePropertyName);
						codeOutFile.WriteLine(");");
					}
				}

				// Key parameters are added after all SET parameters, because WHERE follows SET in
				// the SQL. With updatable keys, each value comes from the Original argument
				// instead of the object.
				foreach (TableColumn column in model.Table.Columns)
				{
					if (column.IsPrimaryKeyField)
					{
						if (!dao.IsPrimaryKeyUpdated)
						{
							codeOutFile.Write("\t\t\t");
							codeOutFile.Write(dbHelperClass);
							codeOutFile.Write(".Add");
							codeOutFile.Write(column.LanguageDataType);
							codeOutFile.Write("ToCommand(updateCommand, \"");
							codeOutFile.Write(useBindParameterNames ? "@" + column.BindParameterName : "?");
							codeOutFile.WriteLine("\",");
							codeOutFile.Write("\t\t\t\t");
							codeOutFile.Write(modelInstanceVariable);
							codeOutFile.Write(".");
							codeOutFile.Write(column.CodePropertyName);
							codeOutFile.WriteLine(");");
						}
						else
						{
							codeOutFile.Write("\t\t\t");
							codeOutFile.Write(dbHelperClass);
							codeOutFile.Write(".Add");
							codeOutFile.Write(column.LanguageDataType);
							codeOutFile.Write("ToCommand(updateCommand, \"");
							codeOutFile.Write(useBindParameterNames ? "@Original_" + column.BindParameterName : "?");
							codeOutFile.WriteLine("\",");
							codeOutFile.Write("\t\t\t\t");
							// The argument is written as the column's variable name plus Original.
							// It must match the parameter names that
							// getPrimaryKeyFunctionParameter produced for the signature above.
							codeOutFile.Write(column.CodeVariableName);
							codeOutFile.WriteLine("Original);");
						}
					}
				}
				
				codeOutFile.WriteLine("");
				codeOutFile.WriteLine("\t\t\treturn updateCommand.ExecuteNonQuery();");
				codeOutFile.WriteLine("\t\t}");
				
				//Write function to return a Model by primary key value
				codeOutFile.WriteLine("");
				codeOutFile.Write("\t\tpublic ");
				codeOutFile.Write(model.ClassName);
				codeOutFile.Write(" Find");
				codeOutFile.Write(model.ClassName);
				codeOutFile.Write("(");
				// Find takes one parameter per key column, and the WHERE clause and parameters
				// below are built from the same key columns. The arguments are referenced by each
				// column's CodeVariableName.
				codeOutFile.Write(model.Table.getPrimaryKeyFunctionParameter(model.DatabaseInfo));
				codeOutFile.WriteLine(")");
				codeOutFile.WriteLine("\t\t{");
				codeOutFile.WriteLine("\t\t\tString sql;");
				codeOutFile.Write("\t\t\t");
				codeOutFile.Write(command);
				codeOutFile.WriteLine(" selectCommand;");
				codeOutFile.Write("\t\t\t");
				codeOutFile.Write(cursor);
				codeOutFile.WriteLine(" dataReader = null;");
				
				//Build the portion of the SQL Select statement that can be built regardless whether hardcoded or bind parameters
				sqlWhereStatement = String.Empty;
				// firstPass is reused here and reset, so this WHERE clause starts with WHERE
				// regardless of what the Update code left in it.
				firstPass = true;
				foreach (TableColumn column in model.Table.Columns)
				{
					if (column.IsPrimaryKeyField)
					{
						sqlWhereStatement += (firstPass ? " WHERE " : " AND ") + column.NameWithBrackets + " = " + (useBindParameterNames ? "@" + column.BindParameterName : "?");
						firstPass = false;
					}
				}

				codeOutFile.WriteLine("");
				codeOutFile.Write("\t\t\tsql = \"SELECT \" + DB_COLS + \" FROM ");
				codeOutFile.Write(model.Table.NameWithBrackets);
				codeOutFile.WriteLine(" \" +");
				codeOutFile.Write("\t\t\t\t\"");
				codeOutFile.Write(sqlWhereStatement);
				codeOutFile.WriteLine("\";");
				codeOutFile.WriteLine("");
				
				codeOutFile.WriteLine("\t\t\ttry");
				codeOutFile.WriteLine("\t\t\t{");
				codeOutFile.Write("\t\t\t\tselectCommand = new ");
				codeOutFile.Write(command);
				codeOutFile.Write("(sql, dbManager.");
				codeOutFile.Write(connectionFunction);
				codeOutFile.Write("(), dbManager.");
				codeOutFile.Write(transaction);
				codeOutFile.WriteLine(");");

				//Add parameters for all primary key fields
				foreach (TableColumn column in model.Table.Columns)
				{
					if (column.IsPrimaryKeyField)
					{
						codeOutFile.Write("\t\t\t\t");
						codeOutFile.Write(dbHelperClass);
						codeOutFile.Write(".Add");
						codeOutFile.Write(column.LanguageDataType);
						codeOutFile.Write("ToCommand(selectCommand, \"");
						codeOutFile.Write(useBindParameterNames ? "@" + column.BindParameterName : "?");
						codeOutFile.WriteLine("\",");
						codeOutFile.Write("\t\t\t\t\t");
						codeOutFile.Write(column.CodeVariableName);
						codeOutFile.WriteLine(");");
					}
				}
				
				codeOutFile.WriteLine("");
				codeOutFile.WriteLine("\t\t\t\tdataReader = selectCommand.ExecuteReader();");
				codeOutFile.WriteLine("");
				// The generated Find maps only the first row, and any further rows are not read.
				// When there are no rows it returns null.
				codeOutFile.WriteLine("\t\t\t\tif (dataReader.Read())");
				codeOutFile.WriteLine("\t\t\t\t{");
				codeOutFile.Write("\t\t\t\t\treturn Get");
				codeOutFile.Write(model.Table.CodeVariableName);
				codeOutFile.WriteLine("FromReader(dataReader);");
				codeOutFile.WriteLine("\t\t\t\t}");
				codeOutFile.WriteLine("\t\t\t\telse");
				codeOutFile.WriteLine("\t\t\t\t{");
				codeOutFile.WriteLine("\t\t\t\t\treturn null;");
				codeOutFile.WriteLine("\t\t\t\t}");
				codeOutFile.WriteLine("\t\t\t}");
				codeOutFile.WriteLine("\t\t\tfinally");
				codeOutFile.WriteLine("\t\t\t{");
				codeOutFile.WriteLine("\t\t\t\tif (dataReader != null)");
				codeOutFile.WriteLine("\t\t\t\t{");
				codeOutFile.WriteLine("\t\t\t\t\tdataReader.Close();");
				codeOutFile.WriteLine("\t\t\t\t}");
				codeOutFile.WriteLine("\t\t\t}");
				codeOutFile.WriteLine("\t\t}");
				
				//Write the delete function
				codeOutFile.WriteLine("");
				// Delete is keyed the same way as Find: one argument per key column, an AND-joined
				// equality for each, and parameters in the same order. It returns the affected row
				// count.
				codeOutFile.Write("\t\tpublic int Delete");
				codeOutFile.Write(model.ClassName);
				codeOutFile.Write("(");
				codeOutFile.Write(model.Table.getPrimaryKeyFunctionParameter(model.DatabaseInfo));
				codeOutFile.WriteLine(")");
				codeOutFile.WriteLine("\t\t{");
				codeOutFile.WriteLine("\t\t\tString sql;");
				codeOutFile.Write("\t\t\t");
				codeOutFile.Write(command);
				codeOutFile.WriteLine(" deleteCommand;");
				
				//Build the portion of the SQL Delete statement that can be built regardless whether hardcoded or bind parameters
				sqlWhereStatement = String.Empty;
				firstPass = true;
				foreach (TableColumn column in model.Table.Columns)
				{
					if (column.IsPrimaryKeyField)
					{
						sqlWhereStatement += (firstPass ? " WHERE " : " AND ") + column.NameWithBrackets + " = " + (useBindParameterNames ? "@" + column.BindParameterName : "?");
						firstPass = false;
					}
				}
				
				codeOutFile.WriteLine("");
				codeOutFile.Write("\t\t\tsql = \"DELETE FROM ");
				codeOutFile.Write(model.Table.NameWithBrackets);
				codeOutFile.WriteLine(" \" +");
				codeOutFile.Write("\t\t\t\t\"");
				codeOutFile.Write(sqlWhereStatement);
				codeOutFile.WriteLine("\";");
				codeOutFile.WriteLine("");
				
				//Declare delete command and add command parameters if bind parameters are used
				codeOutFile.Write("\t\t\tdeleteCommand = new ");
				codeOutFile.Write(command);
				codeOutFile.Write("(sql, dbManager.");
				codeOutFile.Write(connectionFunction);
				codeOutFile.Write("(), dbManager.");
				codeOutFile.Write(transaction);
				codeOutFile.WriteLine(");");
				codeOutFile.WriteLine("");
				
				//Add delete command parameters
				foreach (TableColumn column in model.Table.Columns)
				{
					if (column.IsPrimaryKeyField)
					{
						codeOutFile.Write("\t\t\t");
						codeOutFile.Write(dbHelperClass);
						codeOutFile.Write(".Add");
						codeOutFile.Write(column.LanguageDataType);
						codeOutFile.Write("ToCommand(deleteCommand, \"");
						codeOutFile.Write(useBindParameterNames ? "@" + column.BindParameterName : "?");
						codeOutFile.WriteLine("\",");
						codeOutFile.Write("\t\t\t\t");
						codeOutFile.Write(column.CodeVariableName);
						codeOutFile.WriteLine(");");
					}
				}
				
				codeOutFile.WriteLine("");
				codeOutFile.WriteLine("\t\t\treturn deleteCommand.ExecuteNonQuery();");
				codeOutFile.WriteLine("\t\t}");


				//Finish file end namespace
				codeOutFile.WriteLine("");
				// The last preserved user section is placed inside the class body after all
				// generated members, before the class brace is closed.
				codeOutFile.WriteLine(FileHelper.WriteUserCodeSection("Custom Code", model.ProgrammingLanguage, app));
				
				codeOutFile.WriteLine("\t}");
				
				// Mirrors the opening test, so a namespace brace is closed only when one was
				// opened.
				if (project.DefaultNamespace != null || dao.Namespace != null)
				{
					codeOutFile.WriteLine("}");
				}
			}
			finally
			{
				// Runs on success and on failure, so the output file is never left open by this
				// method.
				codeOutFile.Close();
			}
		}
	}
}
