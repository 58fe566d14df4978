/*
 * Regenerates a Visual Basic source file for a typed dictionary class that derives from
 * DictionaryBase and stores the model's entity objects keyed by their primary key. Before anything
 * is written, the user code sections already in the target file are read and stored on the
 * application object. The FileHelper.WriteUserCodeSection calls then put that text back into the
 * new file. After the imports and the class header, the generator writes typed Item, Keys and
 * Values properties and Add, Contains and Remove methods. It then writes overrides of the
 * DictionaryBase hooks that reject keys or values of the wrong type.
 */
using System;
using System.IO;
using System.Collections;

using SourceCutter;
using SourceCutter.Models;

namespace SourceCutter.Generators
{
	/// <summary>
	/// Generates code for a class that represents a collection of objects.
	/// </summary>
	public class DictionaryCodeGenerator : IModelCodeGenerator
	{
		/// <summary>
		/// Writes the whole file in one pass and returns nothing. The model supplies the class
		/// names, namespaces and primary key metadata. The project supplies the default namespace,
		/// and the app carries the preserved user code between the read and the writes.
		/// </summary>
		public void generateCode(ModelParams model, string outputFilePath, SourceCutterProject project, SourceCutterApplication app)
		{
			// Store a local reference to the user code sections in the class file we're replacing
			app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);
			
			// The primary key property name becomes the key parameter name in every generated
			// member signature and TypeOf test.
			string primaryKeyPropertyName = model.Table.PrimaryKeyProperty;
			// The short key type name is used in signatures, in the `ArgumentException` messages
			// and as the prefix of the key collection class name.
			string primaryKeyDataTypeName = model.Table.getPrimaryKeyLanguageDataType(model.DatabaseInfo);
			string primaryKeyFullDataTypeName = model.Table.getPrimaryKeyFullLanguageDataType(model.DatabaseInfo);

			// Creating the writer truncates the existing file, so the user code sections must
			// already have been read at the top of the method.
			StreamWriter writer = new StreamWriter(outputFilePath);
			// The finally block closes the writer even if a helper throws midway, which leaves a
			// partially written file on disk.
			try
			{
				// These three imports are written unconditionally, and they are not entered in the
				// namespace table used below.
				writer.WriteLine("Imports System.Collections");
				writer.WriteLine("Imports IxlaZo.Common");
				writer.WriteLine("Imports IxlaZo.Common.Collections");
				
				// *********************************  Track the namespaces we've already imported  ***********************************
				Hashtable importedNamespaces = new Hashtable();
				// The dictionary class's own namespace is recorded without writing an Imports line
				// for it. For example, if it and the model namespace are both App.Data, no Imports
				// App.Data line is produced.
				string curNamespace = model.DictionaryClass.Namespace;
				if (curNamespace != null)
					importedNamespaces.Add(curNamespace, curNamespace);
				
				// The class name is passed as null here, so the result is the combined default and
				// model namespace. It gets an Imports line only when it differs from the namespace
				// recorded above.
				curNamespace = NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace, null);
				if (curNamespace != null && !importedNamespaces.ContainsKey(curNamespace))
				{
					importedNamespaces.Add(curNamespace, curNamespace);
					writer.Write("Imports ");
					writer.WriteLine(curNamespace);
				}
				
				// The Custom Imports section sits after the generated imports, so any imports the
				// user added there survive regeneration.
				writer.WriteLine(FileHelper.WriteUserCodeSection("Custom Imports", model.ProgrammingLanguage, app));
				
				writer.WriteLine("");
				
				// This null test must match the one before End Namespace so that the Namespace
				// block is always closed.
				if (model.DictionaryClass.Namespace != null)
				{
					writer.Write("Namespace ");
					writer.WriteLine(model.DictionaryClass.Namespace);
				}
				writer.Write("	Public Class ");
				writer.WriteLine(model.DictionaryClass.ClassName);
				
				writer.WriteLine("		Inherits DictionaryBase");
				writer.WriteLine("");
				
				writer.WriteLine(FileHelper.WriteUserCodeSection("Custom Member Variables", model.ProgrammingLanguage, app));
				
				writer.WriteLine("	");
				
				// This is a Default property, so callers index the generated class directly by
				// primary key, for example `customers(42)`.
				writer.Write("		Default Public Property Item(ByVal ");
				writer.Write(primaryKeyPropertyName);
				writer.Write(" As ");
				writer.Write(primaryKeyDataTypeName);
				writer.Write(") As ");
				writer.WriteLine(model.ClassName);
				
				writer.WriteLine("			Get");
				writer.Write("				Return CType(Dictionary(");
				writer.Write(primaryKeyPropertyName);
				writer.Write("), ");
				writer.Write(model.ClassName);
				writer.WriteLine(")");
				writer.WriteLine("			End Get");
				
				writer.Write("			Set(ByVal value As ");
				writer.Write(model.ClassName);
				writer.WriteLine(")");
				writer.Write("				Dictionary(");
				writer.Write(primaryKeyPropertyName);
				writer.WriteLine(") = value");
				writer.WriteLine("			End Set");
				writer.WriteLine("		End Property");
				
				writer.WriteLine("");
				
				// The return type name is built by appending "Collection" to the key type name.
				// For example, an Integer key gives IntegerCollection, and a class with that name
				// must be reachable through the imports.
				writer.Write("		Public ReadOnly Property Keys() As ");
				writer.Write(primaryKeyDataTypeName);
				writer.WriteLine("Collection");
				writer.WriteLine("			Get");
				writer.Write("				Dim nextKey As ");
				writer.WriteLine(primaryKeyDataTypeName);
				writer.Write("				Dim allKeys As New ");
				writer.Write(primaryKeyDataTypeName);
				writer.WriteLine("Collection				");
				writer.WriteLine("");
				writer.WriteLine("				For Each nextKey In Dictionary.Keys");
				writer.WriteLine("					allKeys.Add(nextKey)");
				writer.WriteLine("				Next ");
				writer.WriteLine("");
				writer.WriteLine("				Return allKeys");
				writer.WriteLine("			End Get");
				writer.WriteLine("		End Property");
				
				writer.WriteLine("");
				
				// Values copies every stored entity into a new instance of the model's collection
				// class, and that instance is what the property returns.
				writer.Write("		Public ReadOnly Property Values() As ");
				writer.WriteLine(model.CollectionClass.ClassName);
				writer.WriteLine("			Get");
				// The loop variable name is "next" followed by the entity class name. For example,
				// Customer gives nextCustomer.
				writer.Write("				Dim next");
				writer.Write(model.ClassName);
				writer.Write(" As ");
				writer.WriteLine(model.ClassName);
				writer.Write("				Dim ");
				writer.Write(model.CollectionClass.InstanceVariableName);
				writer.Write(" As New ");
				writer.Write(model.CollectionClass.ClassName);
				writer.WriteLine("				");
				writer.WriteLine("");
				writer.Write("				For Each next");
				writer.Write(model.ClassName);
				writer.WriteLine(" In Dictionary.Values");
				writer.Write("					");
				writer.Write(model.CollectionClass.InstanceVariableName);
				writer.Write(".Add(next");
				writer.Write(model.ClassName);
				writer.WriteLine(")");
				writer.WriteLine("				Next ");
				writer.WriteLine("");
				writer.Write("				Return ");
				writer.WriteLine(model.CollectionClass.InstanceVariableName);
				writer.WriteLine("			End Get");
				writer.WriteLine("		End Property");
				
				writer.WriteLine("");
				
				// The generated Add forwards to Dictionary.Add, which throws when the key is
				// already present. Replacing an existing entry goes through the Item setter
				// instead.
				writer.Write("		Public Sub Add(ByVal ");
				writer.Write(primaryKeyPropertyName);
				writer.Write(" As ");
				writer.Write(primaryKeyDataTypeName);
				writer.Write(", ByVal value As ");
				writer.Write(model.ClassName);
				writer.WriteLine(")");
				writer.Write("			Dictionary.Add(");
				writer.Write(primaryKeyPropertyName);
				writer.WriteLine(", value)");
				writer.WriteLine("		End Sub");
				
				writer.WriteLine("");
												
				writer.Write("		Public Function Contains(ByVal ");
				writer.Write(primaryKeyPropertyName);
				writer.Write(" As ");
				writer.Write(primaryKeyDataTypeName);
				writer.WriteLine(") As Boolean");
				writer.Write("			Return Dictionary.Contains(");
				writer.Write(primaryKeyPropertyName);
				writer.WriteLine(")");
				writer.WriteLine("		End Function");
				
				writer.WriteLine("");
				
				writer.Write("		Public Sub Remove(ByVal ");
				writer.Write(primaryKeyPropertyName);
				writer.Write(" As ");
				writer.Write(primaryKeyDataTypeName);
				writer.WriteLine(")");
				writer.Write("			Dictionary.Remove(");
				writer.Write(primaryKeyPropertyName);
				writer.WriteLine(")");
				writer.WriteLine("		End Sub");
				
				writer.WriteLine("");

				// DictionaryBase calls OnInsert before an entry is added. The generated check
				// throws `ArgumentException` when the key is not the full key type or the value is
				// not the entity class.
				writer.Write("		Protected Overrides Sub OnInsert(ByVal ");
				writer.Write(primaryKeyPropertyName);
				writer.WriteLine(" As [Object], ByVal value As [Object])");
				writer.Write("			If Not (TypeOf ");
				writer.Write(primaryKeyPropertyName);
				writer.Write(" Is ");
				writer.Write(primaryKeyFullDataTypeName);
				writer.WriteLine(") Then");
				writer.Write("				Throw New ArgumentException(\"");
				writer.Write(primaryKeyPropertyName);
				writer.Write(" must be of type ");
				writer.Write(primaryKeyDataTypeName);
				writer.Write(".\", \"");
				writer.Write(primaryKeyPropertyName);
				writer.WriteLine("\")");
				writer.WriteLine("			End If ");
				writer.WriteLine("      ");
				writer.Write("			If Not (TypeOf value Is ");
				// The TypeOf test uses the fully qualified entity class name built from the
				// default namespace, the model namespace and the class name.
				writer.Write(NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace, model.ClassName));
				writer.WriteLine(") Then");
				writer.Write("				Throw New ArgumentException(\"value must be of type ");
				writer.Write(model.ClassName);
				writer.WriteLine(".\", \"value\")");
				writer.WriteLine("			End If");
				writer.WriteLine("		End Sub");
				
				writer.WriteLine("");
				
				// OnRemove checks only the key type, and the value argument is not inspected.
				writer.Write("		Protected Overrides Sub OnRemove(ByVal ");
				writer.Write(primaryKeyPropertyName);
				writer.WriteLine(" As [Object], ByVal value As [Object])");
				writer.Write("			If Not (TypeOf ");
				writer.Write(primaryKeyPropertyName);
				writer.Write(" Is ");
				writer.Write(primaryKeyFullDataTypeName);
				writer.WriteLine(") Then");
				writer.Write("				Throw New ArgumentException(\"");
				writer.Write(primaryKeyPropertyName);
				writer.Write(" must be of type ");
				writer.Write(primaryKeyDataTypeName);
				writer.Write(".\", \"");
				writer.Write(primaryKeyPropertyName);
				writer.WriteLine("\")");
				writer.WriteLine("			End If");
				writer.WriteLine("		End Sub");
				
				writer.WriteLine("");

				// OnSet checks the key and the new value. The old value is not type-checked.
				writer.Write("		Protected Overrides Sub OnSet(ByVal ");
				writer.Write(primaryKeyPropertyName);
				writer.WriteLine(" As [Object], ByVal oldValue As [Object], ByVal newValue As [Object])");
				writer.Write("			If Not (TypeOf ");
				writer.Write(primaryKeyPropertyName);
				writer.Write(" Is ");
				writer.Write(primaryKeyFullDataTypeName);
				writer.WriteLine(") Then");
				writer.Write("				Throw New ArgumentException(\"");
				writer.Write(primaryKeyPropertyName);
				writer.Write(" must be of type ");
				writer.Write(primaryKeyDataTypeName);
				writer.Write(".\", \"");
				writer.Write(primaryKeyPropertyName);
				writer.WriteLine("\")");
				writer.WriteLine("			End If ");
				writer.WriteLine("");
				writer.Write("			If Not (TypeOf newValue Is ");
				writer.Write(NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace, model.ClassName));
				writer.WriteLine(") Then");
				writer.Write("				Throw New ArgumentException(\"newValue must be of type ");
				writer.Write(model.ClassName);
				writer.WriteLine(".\", \"newValue\")");
				writer.WriteLine("			End If");
				writer.WriteLine("		End Sub");
				
				writer.WriteLine("");

				// OnValidate repeats the OnInsert checks on the key and the value.
				writer.Write("		Protected Overrides Sub OnValidate(ByVal ");
				writer.Write(primaryKeyPropertyName);
				writer.WriteLine(" As [Object], ByVal value As [Object])");
				writer.Write("			If Not (TypeOf ");
				writer.Write(primaryKeyPropertyName);
				writer.Write(" Is ");
				writer.Write(primaryKeyFullDataTypeName);
				writer.WriteLine(") Then");
				writer.Write("				Throw New ArgumentException(\"");
				writer.Write(primaryKeyPropertyName);
				writer.Write(" must be of type ");
				writer.Write(primaryKeyDataTypeName);
				writer.Write(".\", \"");
				writer.Write(primaryKeyPropertyName);
				writer.WriteLine("\")");
				writer.WriteLine("			End If ");
				writer.WriteLine("");
				writer.Write("			If Not (TypeOf value Is ");
				writer.Write(NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace, model.ClassName));
				writer.WriteLine(") Then");
				writer.Write("				Throw New ArgumentException(\"value must be of type ");
				writer.Write(model.ClassName);
				writer.WriteLine(".\", \"value\")");
				writer.WriteLine("			End If");
				writer.WriteLine("		End Sub");
				
				writer.WriteLine("");
				
				// The Custom Code section is written last inside the class, so members the user
				// added are restored before End Class.
				writer.WriteLine(FileHelper.WriteUserCodeSection("Custom Code", model.ProgrammingLanguage, app));

				writer.WriteLine("	End Class");
				if (model.DictionaryClass.Namespace != null)
				{
					writer.WriteLine("End Namespace");
				}
			}
			finally
			{
				// Closing the writer flushes its buffered text to disk.
				writer.Close();
			}
		}
	}
}
