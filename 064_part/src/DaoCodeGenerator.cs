/*
 * Writes a VB.NET data-access class for one table to outputFilePath, driven by the model, DAO and
 * project settings. generateCode first reads the user-code sections already in the target file,
 * then overwrites the file. It then emits, in order: Imports, the class with its column-list
 * constants and constructor, a row-mapping function, list and dictionary functions (plain, search
 * and per found-by column), then Add, Update, Find and Delete functions, and finally the preserved
 * custom code. All generated SQL uses OleDb with positional ? placeholders, so each emitted
 * parameter list follows the same column order and filters as its SQL text.
 */
using System;
using System.Collections;
using System.IO;
using SourceCutter;
using SourceCutter.Generators;
using SourceCutter.Models;

/// <summary>
/// Summary description for DaoCodeGenerator.
/// </summary>
public class DaoCodeGenerator : IDaoCodeGenerator {
	/// <summary>
	/// Generates the whole file in one pass, with every part written to the same writer in file
	/// order, so moving a block here moves it in the output. Table, CollectionClass,
	/// DictionaryClass and, when search is on, SearchClass are dereferenced without null checks, so
	/// they must be set. FileHelper.WriteUserCodeSection is given app, whose
	/// ExistingUserCodeSections is filled first.
	/// </summary>
	public void generateCode(ModelParams model, DaoParams dao, string outputFilePath, SourceCutterProject project, SourceCutterApplication app){
		//Access existing user code and make it available to the template
		app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);

		// The StreamWriter(string) constructor replaces any existing file rather than appending to
		// it.
		StreamWriter fileWriter = new StreamWriter(outputFilePath);
		try{
			// These locals tie the generated code to OleDb. They are spliced into every emitted
			// command, reader and helper call, so changing one here changes all generated
			// functions consistently.
			string commandClass = "OleDbCommand";
			string readerClass = "OleDbDataReader";
			string connectionFunction = "GetOleDbConnection";
			string helperClass = "OleDbHelper";
			// With namedParams false, every bind point is written as a bare "?", which OleDb binds
			// by position. Each emitted Add...ToCommand sequence must therefore visit columns in
			// the same order and with the same filters as the loop that built the SQL. The later
			// loops repeat those conditions for that reason.
			bool namedParams = false;
			string transactionVariable = "CurrentOleDbTransaction";
			
			//Other Imports
			fileWriter.WriteLine("Imports System.Data.OleDb");
			fileWriter.WriteLine("Imports IxlaZo.Sql");

			string classNamespace = null;
			// One property name, used as the key in every generated dictionary function.
			string primaryKeyPropertyName = model.Table.PrimaryKeyProperty;
			// Tracks namespaces already handled, so an Imports line is written once per distinct
			// namespace. Hashtable.Add throws on a duplicate key, hence the ContainsKey check
			// before each add.
			Hashtable postAddedNamespaces = new Hashtable();

			//DAO Namespace
			classNamespace = dao.Namespace;
			// The DAO's own namespace is registered but not imported, because the generated class
			// lives inside it. A model, collection or dictionary namespace equal to it is then
			// skipped as well.
			if( classNamespace != null ) postAddedNamespaces.Add(classNamespace, classNamespace);

			//Model Namespace
			classNamespace = NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace, null);
			if( classNamespace != null && !postAddedNamespaces.ContainsKey(classNamespace) ){
				postAddedNamespaces.Add(classNamespace, classNamespace);
				fileWriter.Write("Imports ");
				fileWriter.WriteLine(classNamespace);
			}
			
			//Collection Namespace
			classNamespace = NameHelper.getFullClassName(project.DefaultNamespace, model.CollectionClass.Namespace, null);
			if( classNamespace != null && !postAddedNamespaces.ContainsKey(classNamespace) ){
				postAddedNamespaces.Add(classNamespace, classNamespace);
				fileWriter.Write("Imports ");
				fileWriter.WriteLine(classNamespace);
			}
			
			//Dictionary Namespace
			classNamespace = NameHelper.getFullClassName(project.DefaultNamespace, model.DictionaryClass.Namespace, null);
			if( classNamespace != null && !postAddedNamespaces.ContainsKey(classNamespace) ){
				postAddedNamespaces.Add(classNamespace, classNamespace);
				fileWriter.Write("Imports ");
				fileWriter.WriteLine(classNamespace);
			}
// The custom-imports section comes after the generated Imports and before the Namespace line, so
// user Imports stay at file level with the rest.
fileWriter.WriteLine(FileHelper.WriteUserCodeSection("Custom Imports", model.ProgrammingLanguage, app));
fileWriter.WriteLine("");

// Namespace is opened only when dao.Namespace is set. The End Namespace at the end uses the same
// test, so the two stay balanced.
if( dao.Namespace != null ){
	fileWriter.Write("Namespace ");
	fileWriter.WriteLine(dao.Namespace);
}
fileWriter.Write("	Public Class ");
fileWriter.WriteLine(dao.ClassName);

//Member Variables
fileWriter.WriteLine("");
fileWriter.WriteLine(FileHelper.WriteUserCodeSection("Custom Member Variables", model.ProgrammingLanguage, app));
// ADD_DB_COLS supplies the column names for INSERT and DB_COLS the columns every SELECT returns.
// The generated SQL concatenates these constants at run time instead of repeating the lists.
fileWriter.Write("		Protected Const ADD_DB_COLS As String = \"");
fileWriter.Write(model.Table.Columns.getCommaDelimitedUpdateNameList());
fileWriter.WriteLine("\"");
fileWriter.Write("		Protected Const DB_COLS As String = \"");
fileWriter.Write(model.Table.Columns.getCommaDelimitedNameList());
fileWriter.WriteLine("\"");
fileWriter.WriteLine("		Protected dbManager As DatabaseManager");
// Variable name used for the mapped object in the row-mapping function and for the object
// parameter of Add and Update.
string classInstance = model.InstanceVariableName;

//Constructor
fileWriter.WriteLine("");
fileWriter.WriteLine("		'Constructor");
// The generated class keeps the DatabaseManager passed in, and every generated command takes its
// connection and transaction from it.
fileWriter.WriteLine("		Public Sub New(ByVal dbManager As DatabaseManager)");
fileWriter.WriteLine("			Me.dbManager = dbManager");
fileWriter.WriteLine("		End Sub");

fileWriter.WriteLine("");
// Emits the row-mapping function that the generated List and Find functions call. One assignment
// is written per table column, each through a helper named after the column's type. For example, a
// column last_name with CodePropertyName LastName and LanguageDataType String gives "x.LastName =
// OleDbHelper.GetStringFromDbCol(reader, "last_name")", where x is classInstance.
fileWriter.Write("		Protected Function Get");
fileWriter.Write(model.Table.CodeVariableName);
fileWriter.Write("FromReader(ByVal reader As ");
fileWriter.Write(readerClass);
fileWriter.Write(") As ");
fileWriter.WriteLine(model.Table.CodeVariableName);
fileWriter.Write("			Dim ");
fileWriter.Write(classInstance);
fileWriter.Write(" As New ");
fileWriter.WriteLine(model.Table.CodeVariableName);
fileWriter.WriteLine("");
foreach (TableColumn col in model.Table.Columns){
	fileWriter.Write("			");
	fileWriter.Write(classInstance);
	fileWriter.Write(".");
	fileWriter.Write(col.CodePropertyName);
	fileWriter.Write(" = ");
	fileWriter.Write(helperClass);
	fileWriter.Write(".Get");
	fileWriter.Write(col.LanguageDataType);
	fileWriter.Write("FromDbCol(reader, \"");
	fileWriter.Write(col.Name);
	fileWriter.WriteLine("\")");
}
fileWriter.Write("			Return ");
fileWriter.WriteLine(classInstance);
fileWriter.WriteLine("		End Function		");
fileWriter.WriteLine("");
// The return type and the concrete collection depend on UseStrongCollections. When it is true, the
// model's collection class is used; otherwise the function returns ICollection backed by an
// ArrayList.
fileWriter.Write("		Public Function List");
fileWriter.Write(model.Table.CodeVariableNamePlural);
fileWriter.Write("() As ");
fileWriter.WriteLine( model.UseStrongCollections ? model.CollectionClass.ClassName : "ICollection");
fileWriter.WriteLine("			Dim sql As String");
fileWriter.Write("			Dim selectCommand As ");
fileWriter.WriteLine(commandClass);
fileWriter.Write("			Dim dataReader As ");
fileWriter.Write(readerClass);
fileWriter.WriteLine(" = Nothing");
fileWriter.Write("			Dim ");
fileWriter.Write(model.CollectionClass.InstanceVariableName);
fileWriter.Write(" As New ");
fileWriter.WriteLine(model.UseStrongCollections ? model.CollectionClass.ClassName : "ArrayList");
fileWriter.WriteLine("");
// The SQL is written as a VB concatenation continued with " & _". The ORDER BY line is added only
// when dao.OrderBy is set; otherwise the FROM line closes the statement.
fileWriter.WriteLine("			sql = \"SELECT \" & DB_COLS & _");
if( dao.OrderBy != null ){
	fileWriter.Write("			      \" FROM ");
	fileWriter.Write(model.Table.NameWithBrackets);
	fileWriter.WriteLine("\" & _");
	fileWriter.Write("			      \" ORDER BY ");
	fileWriter.Write(dao.OrderBy);
	fileWriter.WriteLine("\"");
}
else{
	fileWriter.Write("			      \" FROM ");
	fileWriter.Write(model.Table.NameWithBrackets);
	fileWriter.WriteLine("\"");
}
fileWriter.WriteLine("		");
fileWriter.WriteLine("			Try");
// Commands use dbManager's connection and its current transaction, so the generated calls join
// whatever transaction the DatabaseManager holds.
fileWriter.Write("				selectCommand = New ");
fileWriter.Write(commandClass);
fileWriter.Write("(sql, dbManager.");
fileWriter.Write(connectionFunction);
fileWriter.Write("(), dbManager.");
fileWriter.Write(transactionVariable);
fileWriter.WriteLine(")");
fileWriter.WriteLine("				dataReader = selectCommand.ExecuteReader");
fileWriter.WriteLine("");
fileWriter.WriteLine("				While dataReader.Read");
fileWriter.Write("					");
fileWriter.Write(model.CollectionClass.InstanceVariableName);
fileWriter.Write(".Add(Get");
fileWriter.Write(model.Table.CodeVariableName);
fileWriter.WriteLine("FromReader(dataReader))");
fileWriter.WriteLine("				End While");
// The Finally closes the reader even if Read or the mapping throws. dataReader starts as Nothing,
// so a failure while creating or executing the command does not dereference a missing reader
// there.
fileWriter.WriteLine("			Finally");
fileWriter.WriteLine("				If Not dataReader Is Nothing Then");
fileWriter.WriteLine("					dataReader.Close()");
fileWriter.WriteLine("				End If");
fileWriter.WriteLine("			End Try");
fileWriter.WriteLine("		");
fileWriter.Write("			Return ");
fileWriter.WriteLine(model.CollectionClass.InstanceVariableName);
fileWriter.WriteLine("		End Function");
fileWriter.WriteLine("		");
// Emits a dictionary view built from the list function and keyed by the primary-key property. In
// the Hashtable variant, Add throws on a duplicate key, so the generated code relies on that
// property being distinct across rows.
fileWriter.Write("		Public Function Get");
fileWriter.Write(model.ClassNamePlural);
fileWriter.Write("Dictionary() As ");
fileWriter.WriteLine( model.UseStrongCollections ? model.DictionaryClass.ClassName : "IDictionary");
fileWriter.Write("			Dim ");
fileWriter.Write(model.CollectionClass.InstanceVariableName);
fileWriter.WriteLine(" As ICollection");
fileWriter.Write("			Dim next");
fileWriter.Write(model.ClassName);
fileWriter.Write(" As ");
fileWriter.WriteLine(model.ClassName);
fileWriter.Write("			Dim ");
fileWriter.Write(model.CollectionClass.InstanceVariableName);
fileWriter.Write("Hash As New ");
fileWriter.WriteLine( model.UseStrongCollections ? model.DictionaryClass.ClassName : "Hashtable");
fileWriter.WriteLine("");
fileWriter.Write("			");
fileWriter.Write(model.CollectionClass.InstanceVariableName);
fileWriter.Write(" = List");
fileWriter.Write(model.ClassNamePlural);
fileWriter.WriteLine("()");
fileWriter.WriteLine("");
// The loop variable is "next" plus the class name, e.g. nextOrder for ClassName Order. The same
// name is declared above and used in the Add call.
fileWriter.Write("			For Each next");
fileWriter.Write(model.ClassName);
fileWriter.Write(" In ");
fileWriter.WriteLine(model.CollectionClass.InstanceVariableName);
fileWriter.Write("				");
fileWriter.Write(model.CollectionClass.InstanceVariableName);
fileWriter.Write("Hash.Add(next");
fileWriter.Write(model.ClassName);
fileWriter.Write(".");
fileWriter.Write(primaryKeyPropertyName);
fileWriter.Write(", next");
fileWriter.Write(model.ClassName);
fileWriter.WriteLine(")				");
fileWriter.WriteLine("			Next");
fileWriter.WriteLine("");
fileWriter.Write("			Return ");
fileWriter.Write(model.CollectionClass.InstanceVariableName);
fileWriter.WriteLine("Hash");
fileWriter.WriteLine("		End Function");
// Search functions are generated only when IsSearchIncluded is set. They take an instance of the
// model's search class and join criteria with AND when MatchAll is true, otherwise with OR.
if (model.IsSearchIncluded){
	fileWriter.WriteLine("		");
	fileWriter.Write("		Public Function List");
	fileWriter.Write(model.Table.CodeVariableNamePlural);
	fileWriter.Write("(searchParams As ");
	fileWriter.Write(model.SearchClass.ClassName);
	fileWriter.Write(") As ");
	fileWriter.WriteLine( model.UseStrongCollections ? model.CollectionClass.ClassName : "ICollection");
	fileWriter.WriteLine("			Dim sql As String");
	fileWriter.Write("			Dim selectCommand As ");
	fileWriter.WriteLine(commandClass);
	fileWriter.Write("			Dim dataReader As ");
	fileWriter.Write(readerClass);
	fileWriter.WriteLine(" = Nothing");
	fileWriter.Write("			Dim ");
	fileWriter.Write(model.CollectionClass.InstanceVariableName);
	fileWriter.Write(" As New ");
	fileWriter.WriteLine(model.UseStrongCollections ? model.CollectionClass.ClassName : "ArrayList");
	fileWriter.WriteLine("			Dim sqlOperand As String");
	fileWriter.WriteLine("			Dim isWhereNeeded As Boolean = True");
	fileWriter.WriteLine("			");
	fileWriter.WriteLine("			If searchParams.MatchAll Then");
	fileWriter.WriteLine("				sqlOperand = \" AND \"");
	fileWriter.WriteLine("			Else");
	fileWriter.WriteLine("				sqlOperand = \" OR \"");
	fileWriter.WriteLine("			End If");
	fileWriter.WriteLine("			");
	fileWriter.WriteLine("			sql = \"SELECT \" & DB_COLS & _");
	fileWriter.Write("				\" FROM ");
	fileWriter.Write(model.Table.NameWithBrackets);
	fileWriter.WriteLine("\"");
	fileWriter.WriteLine("");
	// Builds the WHERE clause at run time in the generated code. Columns with SearchTypeId 0 are
	// left out. For nullable search types the criterion is wrapped in "If Not ... Is Nothing", so
	// an unset value adds nothing. isWhereNeeded makes the first criterion start with WHERE and
	// later ones with the chosen operand. For example, with MatchAll false and two set criteria
	// the SQL ends "WHERE [A] op1 ? OR [B] op2 ?".
	foreach (TableColumn col in model.Table.Columns){
		if (col.SearchTypeId != 0){
			string codeType = col.SearchLanguageDataType;
			bool isNullable = DotNetHelper.IsNullableType(codeType);
			if (isNullable){
				fileWriter.Write("			If Not searchParams.");
				fileWriter.Write(col.CodePropertyName);
				fileWriter.WriteLine(" Is Nothing Then");
			}
			// The operator comes from SearchType.GetDatabaseOperand for the column's search type.
			// The column name and placeholder are fixed at generation time; only the
			// WHERE-or-operand prefix is chosen at run time.
			fileWriter.Write("				sql &= CStr(iif(isWhereNeeded, \" WHERE \", sqlOperand)) & " 
						+ "\"" + col.NameWithBrackets
						+ " " + SearchType.GetDatabaseOperand(col.SearchTypeId)
						+ " " + (namedParams ? ("@" + col.BindParameterName) : "?") + "\"");
				// Only the If wrapper depends on isNullable. For non-nullable types, the criterion
				// and the isWhereNeeded reset are always emitted, so such a column always takes
				// part in the search.
				fileWriter.WriteLine("");
				fileWriter.WriteLine("				isWhereNeeded = False");
			if (isNullable){
				fileWriter.WriteLine("			End If");
			}
		}
	}
	
	// ORDER BY is appended after all criteria so that it ends the statement.
	if( dao.OrderBy != null ){
		fileWriter.WriteLine("      ");
		fileWriter.Write("			sql &= \" ORDER BY ");
		fileWriter.Write(dao.OrderBy);
		fileWriter.WriteLine("\"");
	}
	
	fileWriter.WriteLine("		");
	fileWriter.WriteLine("			Try");
	fileWriter.Write("				selectCommand = New ");
	fileWriter.Write(commandClass);
	fileWriter.Write("(sql, dbManager.");
	fileWriter.Write(connectionFunction);
	fileWriter.Write("(), dbManager.");
	fileWriter.Write(transactionVariable);
	fileWriter.WriteLine(")");
	fileWriter.WriteLine("				");
	// Binds search values with the same column filter and nullable wrapping as the criteria loop
	// above. Each "?" added to the SQL then gets exactly one value in the same position, so
	// changing one loop without the other misaligns the parameters.
	foreach (TableColumn col in model.Table.Columns){
		if (col.SearchTypeId != 0){
			string codeType = col.SearchLanguageDataType;
			string codeParameter;
			// A column whose SearchTypeId is 3 has its value wrapped as "%" & value & "%" in the
			// generated call; all other columns pass the property unchanged.
			if (col.SearchTypeId == 3){
				codeParameter = "\"%\" & searchParams." + col.CodePropertyName + " & \"%\"";
			}
			else{
				codeParameter = "searchParams." + col.CodePropertyName;
			}
			
			bool isNullable = DotNetHelper.IsNullableType(codeType);
			if (isNullable){
				fileWriter.Write("				If Not searchParams.");
				fileWriter.Write(col.CodePropertyName);
				fileWriter.WriteLine(" Is Nothing Then");
			}
			fileWriter.Write("					");
			fileWriter.Write(helperClass);
			fileWriter.Write(".Add");
			fileWriter.Write(col.SearchLanguageDataType);
			fileWriter.Write("ToCommand(selectCommand, \"");
			fileWriter.Write(namedParams ? ("@" + col.BindParameterName) : "?");
			fileWriter.Write("\", ");
			fileWriter.Write(codeParameter);
			fileWriter.WriteLine(")");
			if (isNullable){
				fileWriter.WriteLine("				End If");
			}
		}
	}
	fileWriter.WriteLine("				");
	// Parameters are all bound before ExecuteReader runs, since the command's SQL text already
	// contains every placeholder added above.
	fileWriter.WriteLine("				dataReader = selectCommand.ExecuteReader");
	fileWriter.WriteLine("");
	fileWriter.WriteLine("				While dataReader.Read");
	fileWriter.Write("					");
	fileWriter.Write(model.CollectionClass.InstanceVariableName);
	fileWriter.Write(".Add(Get");
	fileWriter.Write(model.Table.CodeVariableName);
	fileWriter.WriteLine("FromReader(dataReader))");
	fileWriter.WriteLine("				End While");
	fileWriter.WriteLine("			Finally");
	fileWriter.WriteLine("				If Not dataReader Is Nothing Then");
	fileWriter.WriteLine("					dataReader.Close()");
	fileWriter.WriteLine("				End If");
	fileWriter.WriteLine("			End Try");
	fileWriter.WriteLine("		");
	fileWriter.Write("			Return ");
	fileWriter.WriteLine(model.CollectionClass.InstanceVariableName);
	fileWriter.WriteLine("		End Function");
	
	fileWriter.WriteLine("		");
	// Works like the plain dictionary function, but is fed by the search overload of the list
	// function.
	fileWriter.Write("		Public Function Get");
	fileWriter.Write(model.ClassNamePlural);
	fileWriter.Write("Dictionary(searchParams As ");
	fileWriter.Write(model.SearchClass.ClassName);
	fileWriter.Write(") As ");
	fileWriter.WriteLine( model.UseStrongCollections ? model.DictionaryClass.ClassName : "IDictionary");
	fileWriter.Write("			Dim ");
	fileWriter.Write(model.CollectionClass.InstanceVariableName);
	fileWriter.WriteLine(" As ICollection");
	fileWriter.Write("			Dim next");
	fileWriter.Write(model.ClassName);
	fileWriter.Write(" As ");
	fileWriter.WriteLine(model.ClassName);
	fileWriter.Write("			Dim ");
	fileWriter.Write(model.CollectionClass.InstanceVariableName);
	fileWriter.Write("Hash As New ");
	fileWriter.WriteLine( model.UseStrongCollections ? model.DictionaryClass.ClassName : "Hashtable");
	fileWriter.WriteLine("");
	fileWriter.Write("			");
	fileWriter.Write(model.CollectionClass.InstanceVariableName);
	fileWriter.Write(" = List");
	fileWriter.Write(model.ClassNamePlural);
	fileWriter.WriteLine("(searchParams)");
	fileWriter.WriteLine("");
	fileWriter.Write("			For Each next");
	fileWriter.Write(model.ClassName);
	fileWriter.Write(" In ");
	fileWriter.WriteLine(model.CollectionClass.InstanceVariableName);
	fileWriter.Write("				");
	fileWriter.Write(model.CollectionClass.InstanceVariableName);
	fileWriter.Write("Hash.Add(next");
	fileWriter.Write(model.ClassName);
	fileWriter.Write(".");
	fileWriter.Write(primaryKeyPropertyName);
	fileWriter.Write(", next");
	fileWriter.Write(model.ClassName);
	fileWriter.WriteLine(")				");
	fileWriter.WriteLine("			Next");
	fileWriter.WriteLine("");
	fileWriter.Write("			Return ");
	fileWriter.Write(model.CollectionClass.InstanceVariableName);
	fileWriter.WriteLine("Hash");
	fileWriter.WriteLine("		End Function");
}
// For each column flagged IsFoundBy, emits a list function filtered on equality with that column,
// plus a matching dictionary function. Their names add "For" and the property name, e.g. a flagged
// property CustomerId yields ...ForCustomerId.
foreach (TableColumn foundByColumn in model.Table.Columns){
	if (foundByColumn.IsFoundBy){
		fileWriter.WriteLine("					");
		fileWriter.Write("		Public Function List");
		fileWriter.Write(model.Table.CodeVariableNamePlural);
		fileWriter.Write("For");
		fileWriter.Write(foundByColumn.CodePropertyName);
		fileWriter.Write("(");
		fileWriter.Write(foundByColumn.CodeVariableName);
		fileWriter.Write(" As ");
		fileWriter.Write(foundByColumn.FullLanguageType);
		fileWriter.Write(") As ");
		fileWriter.WriteLine( model.UseStrongCollections ? model.CollectionClass.ClassName : "ICollection");
		fileWriter.WriteLine("			Dim sql As String");
		fileWriter.Write("			Dim selectCommand As ");
		fileWriter.WriteLine(commandClass);
		fileWriter.Write("			Dim dataReader As ");
		fileWriter.Write(readerClass);
		fileWriter.WriteLine(" = Nothing");
		fileWriter.Write("			Dim ");
		fileWriter.Write(model.CollectionClass.InstanceVariableName);
		fileWriter.Write(" As New ");
		fileWriter.WriteLine( model.UseStrongCollections ? model.CollectionClass.ClassName : "ArrayList");
		fileWriter.WriteLine("		");
		fileWriter.WriteLine("			sql = \"SELECT \" & DB_COLS & _");
		if( dao.OrderBy != null ){
			fileWriter.Write("				\" FROM ");
			fileWriter.Write(model.Table.NameWithBrackets);
			fileWriter.WriteLine("\" & _");
			fileWriter.Write("				\" WHERE ");
			fileWriter.Write(foundByColumn.NameWithBrackets);
			fileWriter.Write(" = ");
			fileWriter.Write(namedParams ? ("@" + foundByColumn.BindParameterName) : "?");
			fileWriter.WriteLine("\" & _");
			fileWriter.Write("				\" ORDER BY ");
			fileWriter.Write(dao.OrderBy);
			fileWriter.WriteLine("\"");
		}
		else{
			fileWriter.Write("				\" FROM ");
			fileWriter.Write(model.Table.NameWithBrackets);
			fileWriter.WriteLine("\" & _");
			fileWriter.Write("				");
			fileWriter.Write("\" WHERE " + foundByColumn.NameWithBrackets + " = " + (namedParams ? ("@" + foundByColumn.BindParameterName) : "?") + "\"");
			fileWriter.WriteLine(" ");
		}
		fileWriter.WriteLine("				");
		fileWriter.WriteLine("			Try");
		fileWriter.Write("				selectCommand = New ");
		fileWriter.Write(commandClass);
		fileWriter.Write("(sql, dbManager.");
		fileWriter.Write(connectionFunction);
		fileWriter.Write("(), dbManager.");
		fileWriter.Write(transactionVariable);
		fileWriter.WriteLine(")");
		fileWriter.WriteLine("				");
		// This SQL has a single placeholder, so exactly one value is bound, taken from the
		// function's parameter.
		fileWriter.Write("				");
		fileWriter.Write(helperClass);
		fileWriter.Write(".Add");
		fileWriter.Write(foundByColumn.LanguageDataType);
		fileWriter.Write("ToCommand(selectCommand, \"");
		fileWriter.Write(namedParams ? ("@" + foundByColumn.BindParameterName) : "?");
		fileWriter.WriteLine("\", _");
		fileWriter.Write("						");
		fileWriter.Write(foundByColumn.CodeVariableName);
		fileWriter.WriteLine(")");
		fileWriter.WriteLine("				");
		fileWriter.WriteLine("				dataReader = selectCommand.ExecuteReader");
		fileWriter.WriteLine("		");
		fileWriter.WriteLine("				While dataReader.Read");
		fileWriter.Write("					");
		fileWriter.Write(model.CollectionClass.InstanceVariableName);
		fileWriter.Write(".Add(Get");
		fileWriter.Write(model.Table.CodeVariableName);
		fileWriter.WriteLine("FromReader(dataReader))");
		fileWriter.WriteLine("				End While");
		fileWriter.WriteLine("			Finally");
		fileWriter.WriteLine("				If Not dataReader Is Nothing Then");
		fileWriter.WriteLine("					dataReader.Close()");
		fileWriter.WriteLine("				End If");
		fileWriter.WriteLine("			End Try");
		fileWriter.WriteLine("				");
		fileWriter.Write("			Return ");
		fileWriter.WriteLine(model.CollectionClass.InstanceVariableName);
		fileWriter.WriteLine("		End Function");
		fileWriter.WriteLine("		");
		fileWriter.Write("		Public Function Get");
		fileWriter.Write(model.ClassNamePlural);
		fileWriter.Write("DictionaryFor");
		fileWriter.Write(foundByColumn.CodePropertyName);
		fileWriter.Write("(");
		fileWriter.Write(foundByColumn.CodeVariableName);
		fileWriter.Write(" As ");
		fileWriter.Write(foundByColumn.FullLanguageType);
		fileWriter.Write(") As ");
		fileWriter.WriteLine( model.UseStrongCollections ? model.DictionaryClass.ClassName : "IDictionary");
		fileWriter.Write("			Dim ");
		fileWriter.Write(model.CollectionClass.InstanceVariableName);
		fileWriter.WriteLine(" As ICollection");
		fileWriter.Write("			Dim next");
		fileWriter.Write(model.ClassName);
		fileWriter.Write(" As ");
		fileWriter.WriteLine(model.ClassName);
		fileWriter.Write("			Dim ");
		fileWriter.Write(model.CollectionClass.InstanceVariableName);
		fileWriter.Write("Hash As New ");
		fileWriter.WriteLine( model.UseStrongCollections ? model.DictionaryClass.ClassName : "Hashtable");
		fileWriter.WriteLine("");
		fileWriter.Write("			");
		fileWriter.Write(model.CollectionClass.InstanceVariableName);
		fileWriter.Write(" = List");
		fileWriter.Write(model.ClassNamePlural);
		fileWriter.Write("For");
		fileWriter.Write(foundByColumn.CodePropertyName);
		fileWriter.Write("(");
		fileWriter.Write(foundByColumn.CodeVariableName);
		fileWriter.WriteLine(")");
		fileWriter.WriteLine("");
		fileWriter.Write("			For Each next");
		fileWriter.Write(model.ClassName);
		fileWriter.Write(" In ");
		fileWriter.WriteLine(model.CollectionClass.InstanceVariableName);
		fileWriter.Write("				");
		fileWriter.Write(model.CollectionClass.InstanceVariableName);
		fileWriter.Write("Hash.Add(next");
		fileWriter.Write(model.ClassName);
		fileWriter.Write(".");
		fileWriter.Write(primaryKeyPropertyName);
		fileWriter.Write(", next");
		fileWriter.Write(model.ClassName);
		fileWriter.WriteLine(")				");
		fileWriter.WriteLine("			Next");
		fileWriter.WriteLine("");
		fileWriter.Write("			Return ");
		fileWriter.Write(model.CollectionClass.InstanceVariableName);
		fileWriter.WriteLine("Hash");
		fileWriter.WriteLine("		End Function");
	}
}
fileWriter.WriteLine("");
fileWriter.Write("		Public Function Add");
fileWriter.Write(model.Table.CodeVariableName);
fileWriter.Write("(ByVal ");
fileWriter.Write(classInstance);
fileWriter.Write(" As ");
fileWriter.Write(model.Table.CodeVariableName);
fileWriter.WriteLine(") As Integer");
fileWriter.WriteLine("			Dim sql As String");
fileWriter.Write("			Dim insertCommand As ");
fileWriter.WriteLine(commandClass);
fileWriter.WriteLine("");
bool needComma = false;
string valueList = string.Empty;
fileWriter.Write("			sql = \"INSERT INTO ");
fileWriter.Write(model.Table.NameWithBrackets);
fileWriter.WriteLine(" (\" & ADD_DB_COLS & \") VALUES (\" & _");
foreach (TableColumn col in model.Table.Columns){
	if (!col.IsAutoGenerated){
		valueList += (needComma ? ", " : null) + (namedParams ? ("@" + col.BindParameterName) : "?");
		needComma = true;
	}
}
valueList += ")";
fileWriter.Write("				\"");
fileWriter.Write(valueList);
fileWriter.WriteLine("\"");
fileWriter.WriteLine("");
fileWriter.Write("			insertCommand = New ");
fileWriter.Write(commandClass);
fileWriter.Write("(sql, dbManager.");
fileWriter.Write(connectionFunction);
fileWriter.Write("(), dbManager.");
fileWriter.Write(transactionVariable);
fileWriter.WriteLine(")");
fileWriter.WriteLine("");
bool isIdentity = false;
foreach (TableColumn col in model.Table.Columns){
	if (!col.IsAutoGenerated){
		fileWriter.Write("			");
		fileWriter.Write(helperClass);
		fileWriter.Write(".Add");
		fileWriter.Write(col.LanguageDataType);
		fileWriter.Write("ToCommand(insertCommand, \"");
		fileWriter.Write(namedParams ? ("@" + col.BindParameterName) : "?");
		fileWriter.WriteLine("\", _");
		fileWriter.Write("				");
		fileWriter.Write(classInstance);
		fileWriter.Write(".");
		fileWriter.Write(col.CodePropertyName);
		fileWriter.WriteLine(")");
	}
	else{
		isIdentity=true;
	}
}
fileWriter.WriteLine("");
if (isIdentity && model.DatabaseInfo.Database == Databases.ACCESS){
	fileWriter.WriteLine("			Dim returnVal As Integer");
	fileWriter.WriteLine("			returnVal = insertCommand.ExecuteNonQuery()");
	fileWriter.WriteLine("");
	fileWriter.WriteLine("			'Get Identity value");
	fileWriter.Write("			Dim identityCommand As New ");
	fileWriter.Write(commandClass);
	fileWriter.Write("(\"Select @@IDENTITY\", dbManager.");
	fileWriter.Write(connectionFunction);
	fileWriter.Write("(), dbManager.");
	fileWriter.Write(transactionVariable);
	fileWriter.WriteLine(")");
	fileWriter.WriteLine("			Dim lastIdentity As Decimal");
	fileWriter.WriteLine("			lastIdentity = CType(identityCommand.ExecuteScalar(), Decimal)");
	foreach (TableColumn col in model.Table.Columns){
		if (col.IsAutoGenerated){
			fileWriter.WriteLine("			'Assign last generated identity to the appropriate property");
			fileWriter.Write("			");
			fileWriter.Write(classInstance);
			fileWriter.Write(".");
			fileWriter.Write(col.CodePropertyName);
			fileWriter.Write(" = ");
			fileWriter.WriteLine(DotNetHelper.ConvertValueType(col.LanguageDataType, "lastIdentity"));
			break;
		}
	}
	fileWriter.WriteLine("");
	fileWriter.WriteLine("			Return returnVal");
}
else{
	// In every other case the affected-row count is returned directly, and the object receives no
	// generated key.
	fileWriter.WriteLine("			Return insertCommand.ExecuteNonQuery()");
}
fileWriter.WriteLine("		End Function");
fileWriter.WriteLine("");
// When the primary key may be updated, the signature gains parameters for the original key values,
// built by getPrimaryKeyFunctionParameter with the "Original" suffix. This lets the row be located
// even after the object's key has changed.
if (!dao.IsPrimaryKeyUpdated){
	fileWriter.WriteLine(" ");
	fileWriter.Write("		Public Function Update");
	fileWriter.Write(model.Table.CodeVariableName);
	fileWriter.Write("(ByVal ");
	fileWriter.Write(classInstance);
	fileWriter.Write(" As ");
	fileWriter.Write(model.Table.CodeVariableName);
	fileWriter.WriteLine(") As Integer");
}
else{
	fileWriter.Write("		Public Function Update");
	fileWriter.Write(model.Table.CodeVariableName);
	fileWriter.Write("(ByVal ");
	fileWriter.Write(classInstance);
	fileWriter.Write(" As ");
	fileWriter.Write(model.Table.CodeVariableName);
	fileWriter.Write(", ");
	fileWriter.Write(model.Table.getPrimaryKeyFunctionParameter(model.DatabaseInfo, "Original"));
	fileWriter.WriteLine(") As Integer");
}
fileWriter.WriteLine("			Dim sql As String");
fileWriter.Write("			Dim updateCommand As ");
fileWriter.WriteLine(commandClass);

needComma = false;
bool needWhere = true;
string paramList = string.Empty;
string whereClause = string.Empty;
foreach (TableColumn col in model.Table.Columns){
	if (!col.IsPrimaryKeyField || dao.IsPrimaryKeyUpdated){
		if(!col.IsAutoGenerated){
			paramList = paramList + (needComma ? ", " : " SET ") + col.NameWithBrackets 
						+ " = " + (namedParams ? ("@" + col.BindParameterName) : "?");
			needComma = true;
		}
	}
	if (col.IsPrimaryKeyField){
		whereClause = whereClause + (!(needWhere) ? " AND " : " WHERE ") + col.NameWithBrackets 
						+ " = " + (namedParams ? ("@" + (dao.IsPrimaryKeyUpdated ? "Original_" : "") + col.BindParameterName) : "?");
		needWhere = false;
	}
}
fileWriter.WriteLine("");
fileWriter.Write("			sql = \"Update ");
fileWriter.Write(model.Table.NameWithBrackets);
fileWriter.WriteLine(" \" & _");
fileWriter.Write("				\"");
fileWriter.Write(paramList);
fileWriter.WriteLine("\" & _");
fileWriter.Write("				\"");
fileWriter.Write(whereClause);
fileWriter.WriteLine("\"");
fileWriter.WriteLine("");
fileWriter.Write("			updateCommand = New ");
fileWriter.Write(commandClass);
fileWriter.Write("(sql, dbManager.");
fileWriter.Write(connectionFunction);
fileWriter.Write("(), dbManager.");
fileWriter.Write(transactionVariable);
fileWriter.WriteLine(")");
fileWriter.WriteLine("");
// SET values are bound first and key values second, because the SET clause precedes WHERE in the
// SQL. The filter here repeats the one used to build paramList.
foreach (TableColumn col in model.Table.Columns){
	if ((!col.IsPrimaryKeyField || dao.IsPrimaryKeyUpdated) && !col.IsAutoGenerated){
		fileWriter.Write("			");
		fileWriter.Write(helperClass);
		fileWriter.Write(".Add");
		fileWriter.Write(col.LanguageDataType);
		fileWriter.Write("ToCommand(updateCommand, \"");
		fileWriter.Write(namedParams ? ("@" + col.BindParameterName) : "?");
		fileWriter.WriteLine("\", _");
		fileWriter.Write("				");
		fileWriter.Write(classInstance);
		fileWriter.Write(".");
		fileWriter.Write(col.CodePropertyName);
		fileWriter.WriteLine(")");
	}
}
foreach (TableColumn col in model.Table.Columns){
	if (col.IsPrimaryKeyField){
		if (!dao.IsPrimaryKeyUpdated){
			fileWriter.Write("			");
			fileWriter.Write(helperClass);
			fileWriter.Write(".Add");
			fileWriter.Write(col.LanguageDataType);
			fileWriter.Write("ToCommand(updateCommand, \"");
			fileWriter.Write(namedParams ? ("@" + col.BindParameterName) : "?");
			fileWriter.WriteLine("\", _");
			fileWriter.Write("				");
			fileWriter.Write(classInstance);
			fileWriter.Write(".");
			fileWriter.Write(col.CodePropertyName);
			fileWriter.WriteLine(")");
		}
		else{
			// With an updatable key, the WHERE values come from the extra parameters (column
			// variable name plus "Original") rather than from the object, whose key may already
			// hold the new value.
			fileWriter.Write("			");
			fileWriter.Write(helperClass);
			fileWriter.Write(".Add");
			fileWriter.Write(col.LanguageDataType);
			fileWriter.Write("ToCommand(updateCommand, \"");
			fileWriter.Write(namedParams ? ("@Original_" + col.BindParameterName) : "?");
			fileWriter.WriteLine("\", _");
			fileWriter.Write("				");
			fileWriter.Write(col.CodeVariableName);
			fileWriter.WriteLine("Original)");
		}
	}
}
fileWriter.WriteLine("");
fileWriter.WriteLine("			Return updateCommand.ExecuteNonQuery()");
fileWriter.WriteLine("		End Function");
fileWriter.WriteLine("");
// Emits a lookup by primary key that returns the first matching row, mapped through the
// row-mapping function, or Nothing when no row matches. A Return inside Try still runs the
// Finally, so the reader is closed on both paths.
fileWriter.Write("		Public Function Find");
fileWriter.Write(model.ClassName);
fileWriter.Write("(");
fileWriter.Write(model.Table.getPrimaryKeyFunctionParameter(model.DatabaseInfo));
fileWriter.Write(") As ");
fileWriter.WriteLine(model.ClassName);
fileWriter.WriteLine("			Dim sql As String");
fileWriter.Write("			Dim selectCommand As ");
fileWriter.WriteLine(commandClass);
fileWriter.Write("			Dim dataReader As ");
fileWriter.Write(readerClass);
fileWriter.WriteLine(" = Nothing");
// needWhere and whereClause still hold the update's values. Without this reset, the find clause
// would start with " AND " and repeat the update's clause.
needWhere = true;
whereClause = string.Empty;
foreach (TableColumn col in model.Table.Columns){
	if (col.IsPrimaryKeyField){
		whereClause = whereClause + (!(needWhere) ? " AND " : " WHERE ") + col.NameWithBrackets 
					+ " = " + (namedParams ? ("@" + col.BindParameterName) : "?");
		needWhere = false;
	}
}
fileWriter.WriteLine("");
fileWriter.Write("			sql = \"SELECT \" & DB_COLS & \" FROM ");
fileWriter.Write(model.Table.NameWithBrackets);
fileWriter.WriteLine(" \" & _");
fileWriter.Write("				\"");
fileWriter.Write(whereClause);
fileWriter.WriteLine("\"");
fileWriter.WriteLine("");
fileWriter.WriteLine("			Try");
fileWriter.Write("				selectCommand = New ");
fileWriter.Write(commandClass);
fileWriter.Write("(sql, dbManager.");
fileWriter.Write(connectionFunction);
fileWriter.Write("(), dbManager.");
fileWriter.Write(transactionVariable);
fileWriter.WriteLine(")");
// Key parameters are bound in table column order, the same order used to build the WHERE clause.
// Each takes its value from the function parameter named by the column's CodeVariableName.
foreach (TableColumn col in model.Table.Columns){
	if (col.IsPrimaryKeyField){
		fileWriter.Write("				");
		fileWriter.Write(helperClass);
		fileWriter.Write(".Add");
		fileWriter.Write(col.LanguageDataType);
		fileWriter.Write("ToCommand(selectCommand, \"");
		fileWriter.Write(namedParams ? ("@" + col.BindParameterName) : "?");
		fileWriter.WriteLine("\", _");
		fileWriter.Write("					");
		fileWriter.Write(col.CodeVariableName);
		fileWriter.WriteLine(")");
	}
}
fileWriter.WriteLine("");
fileWriter.WriteLine("				dataReader = selectCommand.ExecuteReader");
fileWriter.WriteLine("");
fileWriter.WriteLine("				If dataReader.Read Then");
fileWriter.Write("					Return Get");
fileWriter.Write(model.Table.CodeVariableName);
fileWriter.WriteLine("FromReader(dataReader)");
fileWriter.WriteLine("				Else");
fileWriter.WriteLine("					Return Nothing");
fileWriter.WriteLine("				End If");
fileWriter.WriteLine("			Finally");
fileWriter.WriteLine("				If Not dataReader Is Nothing Then");
fileWriter.WriteLine("					dataReader.Close()");
fileWriter.WriteLine("				End If");
fileWriter.WriteLine("			End Try");
fileWriter.WriteLine("");
fileWriter.WriteLine("		End Function");
fileWriter.WriteLine("");
// Emits a delete by primary key that returns the affected-row count. Its WHERE clause and bindings
// follow the same key-column loop as Find.
fileWriter.Write("		Public Function Delete");
fileWriter.Write(model.ClassName);
fileWriter.Write("(");
fileWriter.Write(model.Table.getPrimaryKeyFunctionParameter(model.DatabaseInfo));
fileWriter.WriteLine(") As Integer");
fileWriter.WriteLine("			Dim sql As String");
fileWriter.Write("			Dim deleteCommand As ");
fileWriter.WriteLine(commandClass);
// Reset for the same reason as in Find, since the previous clause is still held here.
needWhere = true;
whereClause = string.Empty;
foreach (TableColumn col in model.Table.Columns){
	if (col.IsPrimaryKeyField){
		whereClause = whereClause + (!(needWhere) ? " AND " : " WHERE ") + col.NameWithBrackets 
					+ " = " + (namedParams ? ("@" + col.BindParameterName) : "?");
		needWhere = false;
	}
}
fileWriter.WriteLine("");
fileWriter.Write("			sql = \"DELETE FROM ");
fileWriter.Write(model.Table.NameWithBrackets);
fileWriter.WriteLine(" \" & _");
fileWriter.Write("				\"");
fileWriter.Write(whereClause);
fileWriter.WriteLine("\"");
fileWriter.WriteLine("");
fileWriter.Write("			deleteCommand = New ");
fileWriter.Write(commandClass);
fileWriter.Write("(sql, dbManager.");
fileWriter.Write(connectionFunction);
fileWriter.Write("(), dbManager.");
fileWriter.Write(transactionVariable);
fileWriter.WriteLine(")");
fileWriter.WriteLine("");
foreach (TableColumn col in model.Table.Columns){
	if (col.IsPrimaryKeyField){
		fileWriter.Write("			");
		fileWriter.Write(helperClass);
		fileWriter.Write(".Add");
		fileWriter.Write(col.LanguageDataType);
		fileWriter.Write("ToCommand(deleteCommand, \"");
		fileWriter.Write(namedParams ? ("@" + col.BindParameterName) : "?");
		fileWriter.WriteLine("\", _");
		fileWriter.Write("				");
		fileWriter.Write(col.CodeVariableName);
		fileWriter.WriteLine(")");
	}
}
fileWriter.WriteLine("");
fileWriter.WriteLine("			Return deleteCommand.ExecuteNonQuery()");
fileWriter.WriteLine("		End Function");
// The user's Custom Code section is placed inside the class after all generated functions, which
// lets it survive regeneration.
fileWriter.WriteLine(FileHelper.WriteUserCodeSection("Custom Code", model.ProgrammingLanguage, app));
fileWriter.WriteLine("	End Class");
if( dao.Namespace != null ){
	fileWriter.WriteLine("End Namespace");
}
				
		}finally{
			// Closing in finally flushes and releases the file even if generation throws midway,
			// leaving whatever was written up to that point.
			fileWriter.Close();
		}
	}
}
