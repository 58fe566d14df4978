/*
 * Generates a VB.NET source file for a strongly typed collection class over a single item type,
 * writing it line by line to the output path. It first captures the user-editable sections already
 * in that file, then recreates it from scratch and reinserts those sections at three fixed points:
 * imports, member variables, and custom code. The emitted class derives from CollectionBase,
 * checks item types in its insert, remove, set and validate hooks, and raises ListChanged from the
 * completion hooks. It also implements IBindingList with sorting, searching and indexing reported
 * as unsupported, and an IValidatedList member that controls the AllowNew flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SourceCutter;
using SourceCutter.Models;
using System.IO;
using SourceCutter.Generators;

/// <summary>
/// Generator plugged into the SourceCutter model pipeline; it keeps no state of its own between
/// calls, so everything it writes comes from the arguments passed to generateCode.
/// </summary>
public class CollectionCodeGenerator : SourceCutter.Generators.IModelCodeGenerator
{
    /// <summary>
    /// Writes the whole collection class for one model; model.ClassName is the item type,
    /// model.CollectionClass supplies the collection's own class name and namespace, and app
    /// carries the preserved user code between the read at the top and the section writes below.
    /// </summary>
    public void generateCode(ModelParams model, string outputFilePath, SourceCutterProject project, SourceCutterApplication app)
    {

        // This read has to happen before the StreamWriter is created, because that constructor
        // overwrites the existing file; reading afterwards would find no user code left to
        // preserve.
        app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);

        StreamWriter writer = new StreamWriter(outputFilePath);
        // The finally block closes the writer even if a helper call throws partway, so the file
        // keeps only the text written up to that point.
        try
        {
            writer.WriteLine("Imports System.Collections");
            writer.WriteLine("Imports IxlaZo.Common");
            writer.WriteLine("Imports System.ComponentModel");
            writer.WriteLine("Imports IxlaZo.Grid");

            // Only used to keep the item-type Imports line from repeating the namespace the
            // collection class is declared in; Hashtable.Add throws on a duplicate key, hence the
            // ContainsKey guard below.
            Hashtable namespaces = new Hashtable();
            String thisNamespace = model.CollectionClass.Namespace;

            // The collection's own namespace is recorded without writing an Imports line, since
            // the generated class is declared inside it anyway.
            if (thisNamespace != null)
                namespaces.Add(thisNamespace, thisNamespace);

            // Add import for item type
            thisNamespace = NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace, null);
            // Example: with the collection in A.B and the item type resolving to A.B, no line is
            // written; if the item resolves to A.C, the output gets "Imports A.C".
            if (thisNamespace != null && !namespaces.ContainsKey(thisNamespace))
            {
                namespaces.Add(thisNamespace, thisNamespace);
                writer.Write("Imports ");
                writer.WriteLine(thisNamespace);
            }

            // The preserved "Custom Imports" section goes after all generated Imports lines so
            // user imports stay in the file's import block.
            writer.WriteLine(FileHelper.WriteUserCodeSection("Custom Imports", model.ProgrammingLanguage, app));
            writer.WriteLine();

            // The Namespace wrapper is written only when the collection has a namespace; the
            // matching End Namespace at the bottom checks the same condition so the block stays
            // balanced.
            if (model.CollectionClass.Namespace != null)
            {
                writer.Write("Namespace ");
                writer.WriteLine(model.CollectionClass.Namespace);
            }

            writer.Write("\tPublic Class ");
            writer.WriteLine(model.CollectionClass.ClassName);
            writer.WriteLine("\t\tInherits CollectionBase");
            writer.WriteLine("\t\tImplements IBindingList, IValidatedList");
            writer.WriteLine();

            writer.WriteLine(FileHelper.WriteUserCodeSection("Custom Member Variables", model.ProgrammingLanguage, app));

            // Defaults to True and changes only through the emitted SetAllowNew; the AllowNew
            // property reports it to binding consumers.
            writer.WriteLine("\t\tPrivate _allowNew As Boolean = True");
            writer.WriteLine();

            // Typed indexer over the untyped List from CollectionBase; the getter casts to the
            // item class, and a bad cast there surfaces as an exception at runtime.
            writer.Write("\t\tDefault Public Property Item(ByVal index As Integer) As ");
            writer.WriteLine(model.ClassName);
            writer.WriteLine("\t\t\tGet");
            writer.Write("\t\t\t\tReturn CType(List(index), ");
            writer.Write(model.ClassName);
            writer.WriteLine(")");
            writer.WriteLine("\t\t\tEnd Get");
            writer.Write("\t\t\tSet(ByVal Value As ");
            writer.Write(model.ClassName);
            writer.WriteLine(")");
            writer.WriteLine("\t\t\t\tList(index) = value");
            writer.WriteLine("\t\t\tEnd Set");
            writer.WriteLine("\t\tEnd Property");
            writer.WriteLine();

            // Add, IndexOf, Insert, Remove and Contains are typed wrappers that delegate to List,
            // so each call still passes through the On* hooks generated below.
            writer.Write("\t\tPublic Function Add(ByVal value As " + model.ClassName + ") As Integer");
            writer.WriteLine();
            writer.WriteLine("\t\t\tReturn List.Add(value)");
            writer.WriteLine("\t\tEnd Function");
            writer.WriteLine();

            writer.Write("\t\tPublic Function IndexOf(ByVal value As " + model.ClassName + ") As Integer");
            writer.WriteLine();
            writer.WriteLine("\t\t\tReturn List.IndexOf(value)");
            writer.WriteLine("\t\tEnd Function");
            writer.WriteLine();

            writer.Write("\t\tPublic Sub Insert(ByVal index As Integer, ByVal value As " + model.ClassName + ")");
            writer.WriteLine();
            writer.WriteLine("\t\t\tList.Insert(index, value)");
            writer.WriteLine("\t\tEnd Sub");
            writer.WriteLine();

            writer.Write("\t\tPublic Sub Remove(ByVal value As " + model.ClassName + ")");
            writer.WriteLine();
            writer.WriteLine("\t\t\tList.Remove(value)");
            writer.WriteLine("\t\tEnd Sub");
            writer.WriteLine();

            writer.Write("\t\tPublic Function Contains(ByVal value As " + model.ClassName + ") As Boolean");
            writer.WriteLine();
            writer.WriteLine("\t\t\tReturn List.Contains(value)");
            writer.WriteLine("\t\tEnd Function");
            writer.WriteLine();

            writer.WriteLine("\t\tProtected Overrides Sub OnInsert(ByVal index As Integer, ByVal value As Object)");
            // The type check uses the fully qualified item name from getFullClassName, while the
            // error message uses only the short class name.
            writer.Write("\t\t\tIf Not (TypeOf value Is " + NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace, model.ClassName) + ") Then");
            writer.WriteLine();
            writer.Write("\t\t\t\tThrow New ArgumentException(\"value must be of type " + model.ClassName + ".\", \"value\")");
            writer.WriteLine();
            writer.WriteLine("\t\t\tEnd If");
            writer.WriteLine("\t\tEnd Sub");
            writer.WriteLine();
            // The same check on removal means removing an object of another type throws
            // ArgumentException instead of being silently ignored.
            writer.WriteLine("\t\tProtected Overrides Sub OnRemove(ByVal index As Integer, ByVal value As Object)");
            writer.Write("\t\t\tIf Not (TypeOf value Is " + NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace, model.ClassName) + ") Then");
            writer.WriteLine();
            writer.Write("\t\t\t\tThrow New ArgumentException(\"value must be of type " + model.ClassName + ".\", \"value\")");
            writer.WriteLine();
            writer.WriteLine("\t\t\tEnd If");
            writer.WriteLine("\t\tEnd Sub");
            writer.WriteLine();

            // Only newValue is checked; the old value already passed the checks when it was
            // inserted.
            writer.WriteLine("\t\tProtected Overrides Sub OnSet(ByVal index As Integer, ByVal oldValue As Object, ByVal newValue As Object)");
            writer.Write("\t\t\tIf Not (TypeOf newValue Is " + NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace, model.ClassName) + ") Then");
            writer.WriteLine();
            writer.Write("\t\t\t\tThrow New ArgumentException(\"newValue must be of type " + model.ClassName + ".\", \"newValue\")");
            writer.WriteLine();
            writer.WriteLine("\t\t\tEnd If");
            writer.WriteLine("\t\tEnd Sub");
            writer.WriteLine();

            // Unlike the three hooks above, this message gives no parameter name.
            writer.WriteLine("\t\tProtected Overrides Sub OnValidate(ByVal value As Object)");
            writer.Write("\t\t\tIf Not (TypeOf value Is " + NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace, model.ClassName) + ") Then");
            writer.WriteLine();
            writer.Write("\t\t\t\tThrow New ArgumentException(\"value must be of type " + model.ClassName + ".\")");
            writer.WriteLine();
            writer.WriteLine("\t\t\tEnd If");
            writer.WriteLine("\t\tEnd Sub");
            writer.WriteLine();

            // The completion hooks call the base method first and then raise ListChanged with the
            // affected index, so a bound grid is notified only after the list has actually
            // changed.
            writer.WriteLine("\t\tProtected Overrides Sub OnInsertComplete(ByVal index As Integer, ByVal value As Object)");
            writer.WriteLine("\t\t\tMyBase.OnInsertComplete(index, value)");
            writer.WriteLine();
            writer.WriteLine("\t\t\tRaiseEvent ListChanged(Me, New ListChangedEventArgs(ListChangedType.ItemAdded, index))");
            writer.WriteLine("\t\tEnd Sub");
            writer.WriteLine();

            writer.WriteLine("\t\tProtected Overrides Sub OnSetComplete(ByVal index As Integer, ByVal oldValue As Object, ByVal newValue As Object)");
            writer.WriteLine("\t\t\tMyBase.OnSetComplete(index, oldValue, newValue)");
            writer.WriteLine();
            writer.WriteLine("\t\t\tRaiseEvent ListChanged(Me, New ListChangedEventArgs(ListChangedType.ItemChanged, index))");
            writer.WriteLine("\t\tEnd Sub");
            writer.WriteLine();

            writer.WriteLine("\t\tProtected Overrides Sub OnRemoveComplete(ByVal index As Integer, ByVal value As Object)");
            writer.WriteLine("\t\t\tMyBase.OnRemoveComplete(index, value)");
            writer.WriteLine();
            writer.WriteLine("\t\t\tRaiseEvent ListChanged(Me, New ListChangedEventArgs(ListChangedType.ItemDeleted, index))");
            writer.WriteLine("\t\tEnd Sub");
            writer.WriteLine();

            // Clear raises a Reset notification with index -1, since no single row index describes
            // the change.
            writer.WriteLine("\t\tProtected Overrides Sub OnClearComplete()");
            writer.WriteLine("\t\t\tMyBase.OnClearComplete()");
            writer.WriteLine();
            writer.WriteLine("\t\t\tRaiseEvent ListChanged(Me, New ListChangedEventArgs(ListChangedType.Reset, -1))");
            writer.WriteLine("\t\tEnd Sub");
            writer.WriteLine();

            // IValidatedList Interface

            writer.WriteLine("\t\tPublic Sub SetAllowNew(ByVal value As Boolean) Implements IxlaZo.Grid.IValidatedList.SetAllowNew");
            writer.WriteLine("\t\t\t_allowNew = value");
            writer.WriteLine("\t\tEnd Sub");
            writer.WriteLine();

            // IBindingList Interface

            writer.WriteLine("\t\tPublic Sub AddIndex(ByVal [property] As System.ComponentModel.PropertyDescriptor) Implements System.ComponentModel.IBindingList.AddIndex");
            // Each IBindingList indexing, sorting and search member throws NotSupportedException,
            // which agrees with SupportsSorting and SupportsSearching returning False further
            // down.
            writer.WriteLine("\t\t\tThrow New NotSupportedException");
            writer.WriteLine("\t\tEnd Sub");
            writer.WriteLine();

            writer.WriteLine("\t\tPublic Function AddNew() As Object Implements System.ComponentModel.IBindingList.AddNew");
            // The local variable takes its name from model.InstanceVariableName and is created
            // with As New, so the item class must have a parameterless constructor for the output
            // to compile.
            writer.Write("\t\t\tDim ");
            writer.Write(model.InstanceVariableName);
            writer.Write(" As New ");
            writer.WriteLine(model.ClassName);

            // Adding through List rather than InnerList runs OnInsert and OnInsertComplete, so the
            // new row raises an ItemAdded notification.
            writer.Write("\t\t\tList.Add(" + model.InstanceVariableName + ")");
            writer.WriteLine();

            writer.Write("\t\t\tReturn " + model.InstanceVariableName);
            writer.WriteLine();
            writer.WriteLine("\t\tEnd Function");
            writer.WriteLine();

            writer.WriteLine("\t\tPublic ReadOnly Property AllowEdit() As Boolean Implements System.ComponentModel.IBindingList.AllowEdit");
            writer.WriteLine("\t\t\tGet");
            writer.WriteLine("\t\t\t\tReturn True");
            writer.WriteLine("\t\t\tEnd Get");
            writer.WriteLine("\t\tEnd Property");
            writer.WriteLine();

            writer.WriteLine("\t\tPublic ReadOnly Property AllowNew() As Boolean Implements System.ComponentModel.IBindingList.AllowNew");
            writer.WriteLine("\t\t\tGet");
            // This is the only place the _allowNew field is read.
            writer.WriteLine("\t\t\t\tReturn _allowNew");
            writer.WriteLine("\t\t\tEnd Get");
            writer.WriteLine("\t\tEnd Property");
            writer.WriteLine();

            writer.WriteLine("\t\tPublic ReadOnly Property AllowRemove() As Boolean Implements System.ComponentModel.IBindingList.AllowRemove");
            writer.WriteLine("\t\t\tGet");
            writer.WriteLine("\t\t\t\tReturn True");
            writer.WriteLine("\t\t\tEnd Get");
            writer.WriteLine("\t\tEnd Property");
            writer.WriteLine();

            writer.WriteLine("\t\tPublic Sub ApplySort(ByVal [property] As System.ComponentModel.PropertyDescriptor, ByVal direction As System.ComponentModel.ListSortDirection) Implements System.ComponentModel.IBindingList.ApplySort");
            writer.WriteLine("\t\t\tThrow New NotSupportedException");
            writer.WriteLine("\t\tEnd Sub");
            writer.WriteLine();

            writer.WriteLine("\t\tPublic Function Find(ByVal [property] As System.ComponentModel.PropertyDescriptor, ByVal key As Object) As Integer Implements System.ComponentModel.IBindingList.Find");
            writer.WriteLine("\t\t\tThrow New NotSupportedException");
            writer.WriteLine("\t\tEnd Function");
            writer.WriteLine();

            writer.WriteLine("\t\tPublic ReadOnly Property IsSorted() As Boolean Implements System.ComponentModel.IBindingList.IsSorted");
            writer.WriteLine("\t\t\tGet");
            writer.WriteLine("\t\t\t\tReturn False");
            writer.WriteLine("\t\t\tEnd Get");
            writer.WriteLine("\t\tEnd Property");
            writer.WriteLine();

            // The event is declared once here and raised from the four completion hooks above.
            writer.WriteLine("        \tPublic Event ListChanged(ByVal sender As Object, ByVal e As System.ComponentModel.ListChangedEventArgs) Implements System.ComponentModel.IBindingList.ListChanged");
            writer.WriteLine();

            writer.WriteLine("\t\tPublic Sub RemoveIndex(ByVal [property] As System.ComponentModel.PropertyDescriptor) Implements System.ComponentModel.IBindingList.RemoveIndex");
            writer.WriteLine("\t\t\tThrow New NotSupportedException");
            writer.WriteLine("\t\tEnd Sub");
            writer.WriteLine();

            writer.WriteLine("\t\tPublic Sub RemoveSort() Implements System.ComponentModel.IBindingList.RemoveSort");
            writer.WriteLine("\t\t\tThrow New NotSupportedException");
            writer.WriteLine("\t\tEnd Sub");
            writer.WriteLine();

            writer.WriteLine("\t\tPublic ReadOnly Property SortDirection() As System.ComponentModel.ListSortDirection Implements System.ComponentModel.IBindingList.SortDirection");
            writer.WriteLine("\t\t\tGet");
            // New on an enum gives its default value, which for ListSortDirection is Ascending.
            writer.WriteLine("\t\t\t\tReturn New System.ComponentModel.ListSortDirection");
            writer.WriteLine("\t\t\tEnd Get");
            writer.WriteLine("\t\tEnd Property");
            writer.WriteLine();

            writer.WriteLine("\t\tPublic ReadOnly Property SortProperty() As System.ComponentModel.PropertyDescriptor Implements System.ComponentModel.IBindingList.SortProperty");
            writer.WriteLine("\t\t\tGet");
            writer.WriteLine("\t\t\t\tReturn Nothing");
            writer.WriteLine("\t\t\tEnd Get");
            writer.WriteLine("\t\tEnd Property");
            writer.WriteLine();

            // True because the completion hooks raise ListChanged for add, set, remove and clear.
            writer.WriteLine("\t\tPublic ReadOnly Property SupportsChangeNotification() As Boolean Implements System.ComponentModel.IBindingList.SupportsChangeNotification");
            writer.WriteLine("\t\t\tGet");
            writer.WriteLine("\t\t\t\tReturn True");
            writer.WriteLine("\t\t\tEnd Get");
            writer.WriteLine("\t\tEnd Property");
            writer.WriteLine();

            writer.WriteLine("\t\tPublic ReadOnly Property SupportsSearching() As Boolean Implements System.ComponentModel.IBindingList.SupportsSearching");
            writer.WriteLine("\t\t\tGet");
            writer.WriteLine("\t\t\t\tReturn False");
            writer.WriteLine("\t\t\tEnd Get");
            writer.WriteLine("\t\tEnd Property");
            writer.WriteLine();

            writer.WriteLine("\t\tPublic ReadOnly Property SupportsSorting() As Boolean Implements System.ComponentModel.IBindingList.SupportsSorting");
            writer.WriteLine("\t\t\tGet");
            writer.WriteLine("\t\t\t\tReturn False");
            writer.WriteLine("\t\t\tEnd Get");
            writer.WriteLine("\t\tEnd Property");
            writer.WriteLine();

            // A public sort outside IBindingList: it sorts InnerList with a ClassSorter built from
            // a property name and direction. Going through InnerList skips the CollectionBase
            // hooks, so sorting raises no ListChanged event.
            writer.WriteLine("\t\tPublic Sub Sort(ByVal propertyName As String, ByVal sortDirection As System.ComponentModel.ListSortDirection)");
            writer.WriteLine("\t\t\tInnerList.Sort(New IxlaZo.Common.ClassSorter(propertyName, sortDirection))");
            writer.WriteLine("\t\tEnd Sub");
            writer.WriteLine();

            // Overload that also passes a lookup dictionary and lookup sort property on to
            // ClassSorter; like the first overload it works on InnerList and sends no
            // notification.
            writer.WriteLine("\t\tPublic Sub Sort(ByVal propertyName As String, ByVal sortDirection As System.ComponentModel.ListSortDirection, ByVal lookupValues As IDictionary, ByVal lookupSortProperty As String)");
            writer.WriteLine("\t\t\tInnerList.Sort(New IxlaZo.Common.ClassSorter(propertyName, sortDirection, lookupValues, lookupSortProperty))");
            writer.WriteLine("\t\tEnd Sub");
            writer.WriteLine();

            // The "Custom Code" section is written before End Class so that preserved user members
            // stay inside the generated class.
            writer.WriteLine(FileHelper.WriteUserCodeSection("Custom Code", model.ProgrammingLanguage, app));

            writer.WriteLine("\tEnd Class");

            if (model.CollectionClass.Namespace != null)
            {
                writer.WriteLine("End Namespace");
            }
        }
        finally
        {
            // Closing flushes the buffered text to disk; nothing written above reaches the file
            // until this runs.
            writer.Close();
        }

    }
}
