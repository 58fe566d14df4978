/*
 * Writes C# source for a typed collection class that derives from CollectionBase and holds
 * instances of the model's class. The output is written to outputFilePath in fixed order: using
 * lines, an optional namespace block, the class members, one Sort method per table column, then a
 * preserved user code section. User code sections are read from the old file first and stored on
 * app, which carries them to the WriteUserCodeSection call near the end. Names come from the
 * project's default namespace combined through NameHelper with the model's and the collection
 * class's namespaces.
 */
using System;
using System.Collections;
using System.IO;
using SourceCutter;
using SourceCutter.Generators;
using SourceCutter.Models;

public class CollectionCodeGenerator : IModelCodeGenerator
{
	public void generateCode(ModelParams model, string outputFilePath, SourceCutterProject project, SourceCutterApplication app)
	{
		// This must run before the StreamWriter is created, because that constructor overwrites
		// the file and the existing sections would be lost.
		app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);
		StreamWriter sw = new StreamWriter( outputFilePath );
		try
		{
			sw.WriteLine("using System;");
			sw.WriteLine("using System.Collections;");
            sw.WriteLine("using IxlaZo.Common;");
			
			string namespaceName;
			// The collection class's own namespace is only recorded here, never written as a
			// using, since the generated class is declared inside it. It lets the check below skip
			// the model's namespace when both resolve to the same name, and the ContainsKey guard
			// also keeps Hashtable.Add from throwing on a duplicate key.
			Hashtable usings = new Hashtable();
			namespaceName = NameHelper.getFullClassName( project.DefaultNamespace, model.CollectionClass.Namespace, null );
			if ( namespaceName != null )
			{
				usings.Add( namespaceName, namespaceName );
			}
			namespaceName = NameHelper.getFullClassName( project.DefaultNamespace, model.Namespace, null );
			if ( namespaceName != null && !usings.ContainsKey(namespaceName))
			{
				usings.Add( namespaceName, namespaceName );
				sw.Write("using ");
				sw.Write( namespaceName );
				sw.WriteLine(";");
			}

			sw.WriteLine("");
			// The same condition is repeated before the closing brace at the end, so the two
			// checks must stay identical or the braces will not balance.
			if ( project.DefaultNamespace != null || model.CollectionClass.Namespace != null )
			{
				sw.Write("namespace ");
				sw.WriteLine(NameHelper.getFullClassName( project.DefaultNamespace, model.CollectionClass.Namespace,null));
				sw.WriteLine("{");
			}
			sw.Write("	public class ");
			sw.Write(model.CollectionClass.ClassName);
			sw.WriteLine(" : CollectionBase");
			sw.WriteLine("	{");
			// The indexer casts the stored object back to the model class, so callers get typed
			// items without casting.
			sw.Write("		public ");
			sw.Write(model.ClassName);
			sw.WriteLine(" this[ int index ]");
			sw.WriteLine("		{");
			sw.WriteLine("			get");
			sw.WriteLine("			{");
			sw.Write("				return( (");
			sw.Write(model.ClassName);
			sw.WriteLine(") List[index] );");			
			sw.WriteLine("			}");
			sw.WriteLine("			set");
			sw.WriteLine("			{");
			sw.WriteLine("				List[index] = value;");
			sw.WriteLine("			}");
			sw.WriteLine("		}");
			sw.WriteLine("");
			sw.Write("		public int Add( ");
			sw.Write(model.ClassName);
			sw.WriteLine(" value )");
			sw.WriteLine("		{");
			sw.WriteLine("			return( List.Add( value ) );");
			sw.WriteLine("		}");
			sw.WriteLine("");
			sw.Write("		public int IndexOf( ");
			sw.Write(model.ClassName);
			sw.WriteLine(" value )	");
			sw.WriteLine("		{");
			sw.WriteLine("			return( List.IndexOf( value ) );");
			sw.WriteLine("		}");
			sw.WriteLine("");
			sw.Write("		public void Insert( int index, ");
			sw.Write(model.ClassName);
			sw.WriteLine(" value )");
			sw.WriteLine("		{");
			sw.WriteLine("			List.Insert( index, value );");
			sw.WriteLine("		}");
			sw.WriteLine("");
			sw.Write("		public void Remove( ");
			sw.Write(model.ClassName);
			sw.WriteLine(" value )");
			sw.WriteLine("		{");
			sw.WriteLine("			List.Remove( value );");
			sw.WriteLine("		}");
			sw.WriteLine("");
			sw.Write("		public bool Contains( ");
			sw.Write(model.ClassName);
			sw.WriteLine(" value )");
			sw.WriteLine("		{");
			// This writes a comment into the generated file, not into this generator.
			sw.Write("			// If value is not of type ");
			sw.Write(model.ClassName);
			sw.WriteLine(", this will return false.");
			sw.WriteLine("			return( List.Contains( value ) );");
			sw.WriteLine("		}");
			sw.WriteLine("");
			sw.WriteLine("		protected override void OnInsert( int index, Object value )");
			sw.WriteLine("		{");
			// The type checks use the namespace-qualified class name, so they resolve even without
			// a using line, while the exception messages use only the short class name.
			sw.Write("			if ( !(value is ");
			sw.Write(NameHelper.getFullClassName( project.DefaultNamespace,model.Namespace, model.ClassName ));
			sw.WriteLine(") )");
			sw.Write("				throw new ArgumentException( \"value must be of type ");
			sw.Write(model.ClassName);
			sw.WriteLine(".\", \"value\" );");
			sw.WriteLine("		}");
			sw.WriteLine("");
			sw.WriteLine("		protected override void OnRemove( int index, Object value )");
			sw.WriteLine("		{");
			sw.Write("			if ( !(value is ");
			sw.Write(NameHelper.getFullClassName( project.DefaultNamespace,model.Namespace, model.ClassName ) );
			sw.WriteLine(") )");
			sw.Write("				throw new ArgumentException( \"value must be of type ");
			sw.Write(model.ClassName);
			sw.WriteLine(".\", \"value\" );");
			sw.WriteLine("		}");
			sw.WriteLine("");
			sw.WriteLine("		protected override void OnSet( int index, Object oldValue, Object newValue )");
			sw.WriteLine("		{");
			sw.Write("			if ( !(newValue is ");
			sw.Write(NameHelper.getFullClassName( project.DefaultNamespace,model.Namespace, model.ClassName ));
			sw.WriteLine(") )");
			sw.Write("				throw new ArgumentException( \"newValue must be of type ");
			sw.Write(model.ClassName);
			sw.WriteLine(".\", \"newValue\" );");
			sw.WriteLine("		}");
			sw.WriteLine("");
			// Unlike the three hooks above, this generated exception passes no parameter name.
			sw.WriteLine("		protected override void OnValidate( Object value )");
			sw.WriteLine("		{");
			sw.Write("			if ( !(value is ");
			sw.Write(NameHelper.getFullClassName(project.DefaultNamespace,model.Namespace, model.ClassName ));
			sw.WriteLine(") )");
			sw.Write("				throw new ArgumentException( \"value must be of type ");
			sw.Write(model.ClassName);
			sw.WriteLine(".\" );");
			sw.WriteLine("		}");
			sw.WriteLine("		");

			// Example: a column whose CodePropertyName is "Name" yields SortName(), which calls
			// Sort("Name") with the name as a string literal.
			for ( int propertyCount = 0; propertyCount < model.Table.Columns.Count; ++propertyCount )			
			{
				TableColumn property = model.Table.Columns[ propertyCount ];
                // This call uses the format overload, so any literal brace added to this string
                // would have to be doubled.
                sw.WriteLine("		public void Sort{0}()", property.CodePropertyName);
                sw.WriteLine("		{");
                sw.WriteLine("            Sort(\"{0}\");", property.CodePropertyName);
                sw.WriteLine("        }");
                sw.WriteLine("");
			}
            sw.WriteLine("		");
            // The one-argument overload sorts ascending by delegating to the two-argument one.
            sw.WriteLine("		public void Sort(string propertyName)");
            sw.WriteLine("		{");
            sw.WriteLine("            Sort(propertyName, System.ComponentModel.ListSortDirection.Ascending);");
            sw.WriteLine("        }");
            sw.WriteLine("");
            sw.WriteLine("        public void Sort(string propertyName, System.ComponentModel.ListSortDirection sortDirection)");
            sw.WriteLine("		{");
            // Sorting InnerList directly reorders the items without going through CollectionBase's
            // OnSet and OnValidate hooks.
            sw.WriteLine("            InnerList.Sort(new IxlaZo.Common.ClassSorter(propertyName, sortDirection));");
            sw.WriteLine("        }");
            sw.WriteLine("");
            // The lookup overloads pass an IDictionary and a property name on to ClassSorter along
            // with the sort property and direction.
            sw.WriteLine("        public void Sort(string propertyName, IDictionary lookupValues, string lookupSortProperty)");
            sw.WriteLine("		{");
            sw.WriteLine("            Sort(propertyName, System.ComponentModel.ListSortDirection.Ascending, lookupValues, lookupSortProperty);");
            sw.WriteLine("        }");
            sw.WriteLine("");
            sw.WriteLine("        public void Sort(string propertyName, System.ComponentModel.ListSortDirection sortDirection,");
            sw.WriteLine("                IDictionary lookupValues, string lookupSortProperty)");
            sw.WriteLine("		{");
            sw.WriteLine("            InnerList.Sort(new IxlaZo.Common.ClassSorter(propertyName, sortDirection, lookupValues, lookupSortProperty));");
            sw.WriteLine("        }");
            sw.WriteLine("");
			// The preserved user section is placed inside the class, before its closing brace.
			sw.WriteLine(FileHelper.WriteUserCodeSection("Custom Code",model.ProgrammingLanguage,app));
			sw.WriteLine("	}");
			if ( project.DefaultNamespace != null || model.CollectionClass.Namespace != null )
			{
				sw.WriteLine("}");
			}
		}
		finally
		{
			// Closing in finally flushes and releases the file even when writing throws partway.
			sw.Close();
		}
	}
}
