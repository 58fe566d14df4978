/*
 * Generates a C# source file for a typed dictionary class derived from DictionaryBase, keyed by
 * the model table's primary key and holding instances of the model class. The one method first
 * reads any user code sections already in the target file. It then overwrites that file with using
 * directives, an optional namespace block and the class body: an indexer, Keys, Values, Add,
 * Contains, Remove and type-checking overrides. Three user code sections are written through
 * FileHelper together with the application object that received those earlier sections. The writer
 * is closed in a finally block, so the file handle is released even when generation throws
 * partway.
 */
using System;
using System.IO;
using System.Collections;
using SourceCutter;
using SourceCutter.Models;
using SourceCutter.Generators;

/// <summary>
/// Holds no fields, so every value used comes from the arguments of generateCode.
/// </summary>
public class DictionaryCodeGenerator : IModelCodeGenerator
{
	/// <summary>
	/// Overwrites outputFilePath completely. The model supplies the table, the class and collection
	/// names and the namespaces; the project supplies the default namespace; app carries the
	/// existing user code sections between the read at the start and the section writes.
	/// </summary>
	public void generateCode( ModelParams model, String outputFilePath, SourceCutterProject project, SourceCutterApplication app )
	{
		// This read must happen before the StreamWriter below is created, because that constructor
		// truncates an existing file and the user sections would be lost.
		app.ExistingUserCodeSections = FileHelper.GetUserCodeSections( outputFilePath, model.ProgrammingLanguage );
		
		StreamWriter outputStream = new StreamWriter( outputFilePath );

		try
		{
			// The primary key property name becomes the parameter name in every generated member,
			// so it must be a valid C# identifier.
			String primaryKeyName = model.Table.PrimaryKeyProperty;
			// The short key type is used in declarations, in error messages and as the prefix of
			// the key collection type. If it were Int32, the Keys property would be typed
			// Int32Collection.
			String primaryKeyDataType = model.Table.getPrimaryKeyLanguageDataType(model.DatabaseInfo);
			// The full key type is used only in the generated `is` checks.
			String primaryKeyFullDataType = model.Table.getPrimaryKeyFullLanguageDataType(model.DatabaseInfo);

			outputStream.WriteLine("using System;");
			outputStream.WriteLine("using System.Collections;");
			outputStream.WriteLine("using IxlaZo.Common;");
			outputStream.WriteLine("using IxlaZo.Common.Collections;");

			String fullClassName;
			// Records namespaces that need no using directive. The dictionary's own namespace is
			// seeded first, so the model namespace is emitted only when it differs. If both
			// resolve to the same name, no using line is written.
			Hashtable alreadyUsed = new Hashtable();
			fullClassName = NameHelper.getFullClassName(project.DefaultNamespace,model.DictionaryClass.Namespace);
			// A null name is skipped because Hashtable.Add throws on a null key.
			if ( fullClassName != null )
				alreadyUsed.Add( fullClassName, fullClassName );
			
			fullClassName = NameHelper.getFullClassName(project.DefaultNamespace,model.Namespace);
			if ( fullClassName != null && !alreadyUsed.ContainsKey( fullClassName ) )
			{
				alreadyUsed.Add( fullClassName, fullClassName );
				outputStream.Write("using ");
				outputStream.Write(fullClassName);
				outputStream.WriteLine(";");
			}
			
			// The user's custom imports are written after the generated usings and before the
			// namespace declaration.
			outputStream.WriteLine( FileHelper.WriteUserCodeSection( "Custom Imports", model.ProgrammingLanguage, app ) );

			outputStream.WriteLine("");

			// This condition must match the one that writes the closing brace at the end, or the
			// generated braces will not balance.
			if (project.DefaultNamespace != null || model.DictionaryClass.Namespace != null )
			{
				outputStream.Write("namespace ");
				outputStream.WriteLine(NameHelper.getFullClassName(project.DefaultNamespace, model.DictionaryClass.Namespace));
				outputStream.WriteLine("{");
			}

			outputStream.Write("\tpublic class ");
			outputStream.Write(model.DictionaryClass.ClassName);
			outputStream.WriteLine(" : DictionaryBase");
			outputStream.WriteLine("\t{");
			
			outputStream.WriteLine( FileHelper.WriteUserCodeSection( "Custom Member Variables", model.ProgrammingLanguage, app ) );

			// The indexer casts the stored object to the model class on get. The set path goes
			// through DictionaryBase, which runs OnValidate and OnSet.
			outputStream.Write("\t\tpublic ");
			outputStream.Write(model.ClassName);
			outputStream.Write(" this[ ");
			outputStream.Write(primaryKeyDataType);
			outputStream.Write(" ");
			outputStream.Write(primaryKeyName);
			outputStream.WriteLine(" ]  ");
			outputStream.WriteLine("\t\t{");
			outputStream.WriteLine("\t\t\tget");
			outputStream.WriteLine("\t\t\t{");
			outputStream.Write("\t\t\t\treturn (");
			outputStream.Write(model.ClassName);
			outputStream.Write(") Dictionary[");
			outputStream.Write(primaryKeyName);
			outputStream.WriteLine("];");
			outputStream.WriteLine("\t\t\t}");
			outputStream.WriteLine("\t\t\tset");
			outputStream.WriteLine("\t\t\t{");
			outputStream.Write("\t\t\t\tDictionary[");
			outputStream.Write(primaryKeyName);
			outputStream.WriteLine("] = value;");
			outputStream.WriteLine("\t\t\t}");
			outputStream.WriteLine("\t\t}");
			outputStream.WriteLine("");

			// Keys builds a new collection on every call by copying Dictionary.Keys. Changes to
			// the returned collection therefore do not affect the dictionary.
			outputStream.Write("\t\tpublic ");
			outputStream.Write(primaryKeyDataType);
			outputStream.WriteLine("Collection Keys");
			outputStream.WriteLine("\t\t{");
			outputStream.WriteLine("\t\t\tget");
			outputStream.WriteLine("\t\t\t{");
			outputStream.Write("\t\t\t\t");
			outputStream.Write(primaryKeyDataType);
			outputStream.Write("Collection allKeys = new ");
			outputStream.Write(primaryKeyDataType);
			outputStream.WriteLine("Collection();");
			outputStream.WriteLine("");
			outputStream.Write("\t\t\t\tforeach (");
			outputStream.Write(primaryKeyDataType);
			outputStream.WriteLine(" nextKey in Dictionary.Keys)");
			outputStream.WriteLine("\t\t\t\t{");
			outputStream.WriteLine("\t\t\t\t\tallKeys.Add(nextKey);");
			outputStream.WriteLine("\t\t\t\t}");
			outputStream.WriteLine("");
			outputStream.WriteLine("\t\t\t\treturn allKeys;");
			outputStream.WriteLine("\t\t\t}");
			outputStream.WriteLine("\t\t}");
			outputStream.WriteLine("");

			// Values likewise copies Dictionary.Values into a new instance of the model's
			// collection class. The loop variable is "next" plus the class name, so a class named
			// Customer gives nextCustomer.
			outputStream.Write("\t\tpublic ");
			outputStream.Write(model.CollectionClass.ClassName);
			outputStream.WriteLine(" Values");
			outputStream.WriteLine("\t\t{");
			outputStream.WriteLine("\t\t\tget");
			outputStream.WriteLine("\t\t\t{");
			outputStream.Write("\t\t\t\t");
			outputStream.Write(model.CollectionClass.ClassName);
			outputStream.Write(" ");
			outputStream.Write(model.CollectionClass.InstanceVariableName);
			outputStream.Write(" = new ");
			outputStream.Write(model.CollectionClass.ClassName);
			outputStream.WriteLine("();");
			outputStream.WriteLine("");
			outputStream.Write("\t\t\t\tforeach (");
			outputStream.Write(model.ClassName);
			outputStream.Write(" next");
			outputStream.Write(model.ClassName);
			outputStream.WriteLine(" in Dictionary.Values)");
			outputStream.WriteLine("\t\t\t\t{");
			outputStream.Write("\t\t\t\t\t");
			outputStream.Write(model.CollectionClass.InstanceVariableName);
			outputStream.Write(".Add(next");
			outputStream.Write(model.ClassName);
			outputStream.WriteLine(");");
			outputStream.WriteLine("\t\t\t\t} ");
			outputStream.WriteLine("");
			outputStream.Write("\t\t\t\treturn ");
			outputStream.Write(model.CollectionClass.InstanceVariableName);
			outputStream.WriteLine(";");
			outputStream.WriteLine("\t\t\t}");
			outputStream.WriteLine("\t\t}");
			outputStream.WriteLine("");

			// Dictionary.Add on DictionaryBase runs OnValidate and OnInsert, so the type checks
			// below apply here as well. A duplicate key throws from the underlying Hashtable.
			outputStream.Write("\t\tpublic void Add( ");
			outputStream.Write(primaryKeyDataType);
			outputStream.Write(" ");
			outputStream.Write(primaryKeyName);
			outputStream.Write(", ");
			outputStream.Write(model.ClassName);
			outputStream.WriteLine(" value )");
			outputStream.WriteLine("\t\t{");
			outputStream.Write("\t\t\tDictionary.Add( ");
			outputStream.Write(primaryKeyName);
			outputStream.WriteLine(", value );");
			outputStream.WriteLine("\t\t}");
			outputStream.WriteLine("");

			outputStream.Write("\t\tpublic bool Contains( ");
			outputStream.Write(primaryKeyDataType);
			outputStream.Write(" ");
			outputStream.Write(primaryKeyName);
			outputStream.WriteLine(" )");
			outputStream.WriteLine("\t\t{");
			outputStream.Write("\t\t\treturn( Dictionary.Contains( ");
			outputStream.Write(primaryKeyName);
			outputStream.WriteLine(" ) );");
			outputStream.WriteLine("\t\t}");
			outputStream.WriteLine("");

			outputStream.Write("\t\tpublic void Remove( ");
			outputStream.Write(primaryKeyDataType);
			outputStream.Write(" ");
			outputStream.Write(primaryKeyName);
			outputStream.WriteLine(" )");
			outputStream.WriteLine("\t\t{");
			outputStream.Write("\t\t\tDictionary.Remove( ");
			outputStream.Write(primaryKeyName);
			outputStream.WriteLine(" );");
			outputStream.WriteLine("\t\t}");
			outputStream.WriteLine("");

			// OnInsert checks the key against the full key type and the value against the fully
			// qualified model class. The messages use the short names.
			outputStream.Write("\t\tprotected override void OnInsert( Object ");
			outputStream.Write(primaryKeyName);
			outputStream.WriteLine(", Object value )");
			outputStream.WriteLine("\t\t{");
			outputStream.Write("\t\t\tif ( !(");
			outputStream.Write(primaryKeyName);
			outputStream.Write(" is ");
			outputStream.Write(primaryKeyFullDataType);
			outputStream.WriteLine(") )");
			outputStream.WriteLine("\t\t\t{");
			outputStream.Write("         \t\t\tthrow new ArgumentException( \"");
			outputStream.Write( primaryKeyName );
			outputStream.Write(" must be of type ");
			outputStream.Write( primaryKeyDataType );
			outputStream.Write(".\", \"");
			outputStream.Write( primaryKeyName );
			outputStream.WriteLine("\" );");
			outputStream.WriteLine("\t\t\t}");
			outputStream.WriteLine("");

			outputStream.Write("\t\t\tif ( !(value is ");
			// The three-argument form qualifies the class name with the resolved namespace, so the
			// check names the right type even when the model lives in a namespace other than the
			// dictionary's.
			outputStream.Write(NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace, model.ClassName));
			outputStream.WriteLine(") )");
			outputStream.WriteLine("\t\t\t{");
			outputStream.Write("\t\t\t\tthrow new ArgumentException( \"value must be of type ");
			outputStream.Write(model.ClassName);
			outputStream.WriteLine(".\", \"value\" );");
			outputStream.WriteLine("\t\t\t}");
			outputStream.WriteLine("\t\t}");
			outputStream.WriteLine("");

			// OnRemove checks only the key. The value argument is not examined.
			outputStream.Write("\t\tprotected override void OnRemove( Object ");
			outputStream.Write(primaryKeyName);
			outputStream.WriteLine(", Object value )");
			outputStream.WriteLine("\t\t{");
			outputStream.Write("\t\t\tif ( !(");
			outputStream.Write(primaryKeyName);
			outputStream.Write(" is ");
			outputStream.Write(primaryKeyFullDataType);
			outputStream.WriteLine(") )");
			outputStream.WriteLine("\t\t\t{");
			outputStream.Write("\t\t\t\tthrow new ArgumentException( \"");
			outputStream.Write( primaryKeyName );
			outputStream.Write(" must be of type ");
			outputStream.Write( primaryKeyDataType );
			outputStream.Write(".\", \"");
			outputStream.Write( primaryKeyName );
			outputStream.WriteLine("\" );");
			outputStream.WriteLine("\t\t\t}");
			outputStream.WriteLine("\t\t}");
			outputStream.WriteLine("");

			// OnSet checks the key and newValue. oldValue is not examined.
			outputStream.Write("\t\tprotected override void OnSet( Object ");
			outputStream.Write(primaryKeyName);
			outputStream.WriteLine(", Object oldValue, Object newValue )");
			outputStream.WriteLine("\t\t{");
			outputStream.Write("\t\t\tif ( !(");
			outputStream.Write(primaryKeyName);
			outputStream.Write(" is ");
			outputStream.Write(primaryKeyFullDataType);
			outputStream.WriteLine(") )");
			outputStream.WriteLine("\t\t\t{");
			outputStream.Write("\t\t\t\tthrow new ArgumentException( \"");
			outputStream.Write( primaryKeyName );
			outputStream.Write(" must be of type ");
			outputStream.Write( primaryKeyDataType );
			outputStream.Write(".\", \"");
			outputStream.Write( primaryKeyName );
			outputStream.WriteLine("\" );");
			outputStream.WriteLine("\t\t\t}");
			outputStream.WriteLine("");

			outputStream.Write("\t\t\tif ( !(newValue is ");
			outputStream.Write(NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace, model.ClassName));
			outputStream.WriteLine(") )");
			outputStream.WriteLine("\t\t\t{");
			outputStream.Write("\t\t\t\tthrow new ArgumentException( \"newValue must be of type ");
			outputStream.Write(model.ClassName);
			outputStream.WriteLine(".\", \"newValue\" );");
			outputStream.WriteLine("\t\t\t}");
			outputStream.WriteLine("\t\t}");
			outputStream.WriteLine("");

			// OnValidate repeats the key and value checks. DictionaryBase calls it before the
			// insert, set and remove hooks, so those checks overlap with the specific hooks.
			outputStream.Write("\t\tprotected override void OnValidate( Object ");
			outputStream.Write(primaryKeyName);
			outputStream.WriteLine(", Object value )");
			outputStream.WriteLine("\t\t{");
			outputStream.Write("\t\t\tif ( !(");
			outputStream.Write(primaryKeyName);
			outputStream.Write(" is ");
			outputStream.Write(primaryKeyFullDataType);
			outputStream.WriteLine(") )");
			outputStream.WriteLine("\t\t\t{");
			outputStream.Write("\t\t\t\tthrow new ArgumentException( \"");
			outputStream.Write( primaryKeyName );
			outputStream.Write(" must be of type ");
			outputStream.Write( primaryKeyDataType );
			outputStream.Write(".\", \"");
			outputStream.Write( primaryKeyName );
			outputStream.WriteLine("\" );");
			outputStream.WriteLine("\t\t\t}");
			outputStream.WriteLine("");

			outputStream.Write("\t\t\tif ( !(value is ");
			outputStream.Write(NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace, model.ClassName));
			outputStream.WriteLine(") )");
			outputStream.WriteLine("\t\t\t{");
			outputStream.Write("\t\t\t\tthrow new ArgumentException( \"value must be of type ");
			outputStream.Write(model.ClassName);
			outputStream.WriteLine(".\", \"value\" );");
			outputStream.WriteLine("\t\t\t}");
			outputStream.WriteLine("\t\t}");
			outputStream.WriteLine("");

			// The user's custom code section is written as the last part of the class body, before
			// the class's closing brace.
			outputStream.WriteLine( FileHelper.WriteUserCodeSection( "Custom Code", model.ProgrammingLanguage, app ) );

			outputStream.WriteLine("\t}");

			// This uses the same condition as the namespace opening, so the closing brace appears
			// only when a namespace was opened.
			if (project.DefaultNamespace != null || model.DictionaryClass.Namespace != null)
				outputStream.WriteLine("}");
		}
		finally
		{
			// Close flushes the buffered text. Without it the generated file could be left
			// truncated.
			outputStream.Close();
		}
	}
}
