/*
 * Writes the C# source of a Windows Forms add/edit dialog for one table's model class, using the
 * model, DAO, form and project settings. One method streams the whole file from top to bottom:
 * imports, the class header, fields for the visible columns, two private constructors with static
 * Show dialogs, load and read-back methods, a designer-style InitializeComponent, and cancel and
 * save methods. Most sections sort a column the same way: lookup first, then boolean, then date
 * (nullable or plain), then everything else. Each section rebuilds control names from a prefix
 * plus the column's CodePropertyName, so the sections only fit together while those branches and
 * prefixes stay in step. User code sections are read from the existing output file before it is
 * overwritten, then handed through app to the helper that writes the named user sections.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

using SourceCutter.Models;
using SourceCutter.Generators;

/// <summary>
/// A form generator that will generate a windows form to edit database records from 
/// a table.
/// </summary>
public class WindowsFormEditGenerator : IFormUserInterfaceCodeGenerator
{
	/// <summary>
	/// Writes the generated form to outputFilePath and returns nothing; the side effects are the
	/// written file and the ExistingUserCodeSections property set on app.
	/// </summary>
	public void generateCode(ModelParams model, DaoParams dao, FormParams form, 
		string outputFilePath, SourceCutterProject project, SourceCutterApplication app) {
		
		// Must run before the StreamWriter below is created, because that constructor truncates an
		// existing file, and reading afterwards would see an already emptied file.
		app.ExistingUserCodeSections = 
			SourceCutter.FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);
		
		// Opened outside the try, so the finally only runs once the writer exists; it then closes
		// the writer even when a helper call throws partway through and leaves a partial file.
		StreamWriter sw = new StreamWriter(outputFilePath);
		
		try {
			//Generate imports
			sw.WriteLine("using System;");
			sw.WriteLine("using System.Drawing;");
			sw.WriteLine("using System.Collections;");
			sw.WriteLine("using System.ComponentModel;");
			sw.WriteLine("using System.Windows.Forms;");
			sw.WriteLine("using IxlaZo.Windows;");
			sw.WriteLine("using System.IO;");
			sw.WriteLine("using IxlaZo.Common;");
			sw.WriteLine("using IxlaZo.Sql;");
			sw.WriteLine("using IxlaZo.Exceptions;");
			
			string importLine;
			
			//Print unique list of imports
			Hashtable hashImports = new Hashtable();
			
			//There may be times where the same import is listed twice.
			//This adds complexity because we have to keep track of the previous
			//imports generated, and then only add them if they are unique.
			
			importLine = form.AddEditNamespace;
			// The form's own namespace is only recorded, not written, so a model or DAO namespace
			// string equal to it gets no using line. The match is on exact strings, and this value
			// is not combined with DefaultNamespace the way the two below are.
			if (importLine != null) {
				hashImports.Add(importLine, importLine);
			}
			
			// Namespace of the model classes, built from the project default namespace and the
			// model's own namespace.
			importLine = NameHelper.getFullClassName(
									project.DefaultNamespace, model.Namespace, null);
			// Written only when the helper produced a name and that exact name is not in the table
			// yet; it is then recorded so the DAO namespace is checked against it.
			if (importLine != null && !hashImports.ContainsKey(importLine)) {
				hashImports.Add(importLine, importLine);
				sw.Write("using ");
				sw.Write(importLine);
				sw.WriteLine(";");
			}
			
			// For example, when the model and DAO share a namespace, the helper yields the same
			// string twice, the check below finds it in the table, and only one using line is
			// emitted.
			importLine = NameHelper.getFullClassName(
									project.DefaultNamespace, dao.Namespace, null);
			if (importLine != null && !hashImports.ContainsKey(importLine)) {
				hashImports.Add(importLine, importLine);
				sw.Write("using ");
				sw.Write(importLine);
				sw.WriteLine(";");
			}
			
			// User code between the Custom Imports markers goes right after the generated imports;
			// the helper receives app, whose ExistingUserCodeSections was filled at the start of
			// this method.
			sw.WriteLine(SourceCutter.FileHelper.WriteUserCodeSection(
											"Custom Imports", model.ProgrammingLanguage, app));

			sw.WriteLine("");
			
			// A namespace block is opened when either namespace part is set. The closing brace at
			// the end of the method tests the same condition, so the two must change together or
			// the braces in the output no longer balance.
			if (project.DefaultNamespace != null || form.AddEditNamespace != null) {
				sw.Write("namespace ");
				sw.WriteLine(
					NameHelper.getFullClassName(
							project.DefaultNamespace, form.AddEditNamespace, null));
				sw.WriteLine("{");
			}
			sw.WriteLine("	/// <summary>");
			sw.Write("	/// Summary description for ");
			sw.Write(form.AddEditClassName);
			sw.WriteLine(".");
			sw.WriteLine("	/// </summary>");
			sw.Write("	public class ");
			sw.Write(form.AddEditClassName);
			// Header of the generated form class; it derives from Form and names IPersistentForm,
			// next to the PersistentFormDecorator field that both constructors set.
			sw.WriteLine(
							" : System.Windows.Forms.Form, IPersistentForm");
			sw.WriteLine("	{");
			// The Custom Member Variables section opens the class body, ahead of all generated
			// fields.
			sw.WriteLine(SourceCutter.FileHelper.WriteUserCodeSection(
								"Custom Member Variables", model.ProgrammingLanguage, app));

			//
			// GENERATE MEMBER VARIABLES
			//
			sw.Write("		private ");
			// Field holding the record being edited. The modify constructor sets it, the add
			// constructor leaves it null, and SaveChanges replaces it with the saved object.
			sw.Write(model.ClassName);
			sw.Write(" ");
			sw.Write(model.InstanceVariableName);
			sw.WriteLine(";");
			sw.WriteLine(
						"		private PersistentFormDecorator persistentFormDecorator;");
			sw.WriteLine("		private bool addMode = false;");
			sw.WriteLine("");
			
			string dataType;
			string sizeType;
			
			// Declares the fields for each column. The branch order here (lookup, boolean, date,
			// other) is repeated in InitializeComponent and in the Controls.Add loop; a column
			// must land in the same branch in each of them, or a control is used without being
			// declared or created.
			foreach (TableColumn col in model.Table.Columns ) {
				dataType = col.LanguageDataType;
				sizeType = DotNetHelper.getCompareValidatorTypeForType(
					dataType, model.ProgrammingLanguage);
				

				// An Original field is declared for every primary key column, hidden or not, when
				// the DAO updates keys. Load...Information fills it, and SaveChanges passes it to
				// the DAO update call after the updated object.
				if (col.IsPrimaryKeyField && dao.IsPrimaryKeyUpdated) {
					//Add member variable to store the original primary key value
					sw.Write("		private ");
					sw.Write(dataType);
					sw.Write(" ");
					sw.Write(col.CodeVariableName);
					sw.WriteLine("Original;");
				}
				
				if (!col.IsHidden) {
					// Lookup is tested before the data type, so a lookup column gets a combo box
					// even if its type is boolean or a date, and its branch declares no compare
					// validator.
					if(col.Lookup != null) { 
					sw.Write("		private System.Windows.Forms.Label lbl");
					sw.Write(col.CodePropertyName);
					sw.WriteLine(";");
					sw.Write("		private IxlaZo.Windows.ComboBoxWithBlank cb");
					sw.Write(col.CodePropertyName);
					sw.WriteLine(";");
					// Required validators are declared for combo boxes, nullable date pickers and
					// text boxes, but not for check boxes or plain date pickers.
					if(col.IsRequired) { 					
						sw.Write("		private IxlaZo.Validation.");						
						sw.Write("RequiredFieldValidator req");
						sw.Write(col.CodePropertyName);
						sw.WriteLine(";");
					}
				}
			else if ( DotNetHelper.IsBooleanType(dataType) ) {
					sw.Write("		private System.Windows.Forms.Label lbl");
					sw.Write(col.CodePropertyName);
					sw.WriteLine(";");
					sw.Write("		private System.Windows.Forms.CheckBox cb");
					sw.Write(col.CodePropertyName);
					sw.WriteLine(";");
				}  else if ( DotNetHelper.IsDateType(dataType)) {
					// IsIRazorNullableType chooses between a NullableDateTimePicker (ndtp prefix,
					// with optional validators) and a standard DateTimePicker (dtp prefix, no
					// validators).
					if(DotNetHelper.IsIRazorNullableType(dataType) ) {
						sw.Write("		private System.Windows.Forms.Label lbl");
						sw.Write(col.CodePropertyName);
						sw.WriteLine(";");
						sw.Write(
						"		private IxlaZo.Windows.NullableDateTimePicker ndtp");
						sw.Write(col.CodePropertyName);
						sw.WriteLine(";");
						if(col.IsRequired) { 					
							sw.Write("		private IxlaZo.Validation.");						
							sw.Write("RequiredFieldValidator req");
							sw.Write(col.CodePropertyName);
							sw.WriteLine(";");
						}
						// A compare validator is declared only when getCompareValidatorTypeForType
						// returns a type name for the column's data type.
						if ( sizeType != null ) {
							sw.Write("		private IxlaZo.Validation.CompareValidator cmp");
							sw.Write(col.CodePropertyName);
							sw.WriteLine(";");
						}
					} else { // Not nullable Date		
						sw.Write("		private System.Windows.Forms.Label lbl");
						sw.Write(col.CodePropertyName);
						sw.WriteLine(";");
						sw.Write(
							"		private System.Windows.Forms.DateTimePicker dtp");
						sw.Write(col.CodePropertyName);
						sw.WriteLine(";");
					}
				} else {		
					sw.Write("		private System.Windows.Forms.Label lbl");
					sw.Write(col.CodePropertyName);
					sw.WriteLine(";");		
					// The Integer and Double compare types get a NumericTextBox, and any other
					// value, null included, gets a plain TextBox. InitializeComponent tests the
					// same two strings when it creates the control.
					if (sizeType == "Integer" || sizeType == "Double") {
						sw.Write(
							"		private IxlaZo.Windows.NumericTextBox tb");
						sw.Write(col.CodePropertyName);
						sw.WriteLine(";");
					} else {
						sw.Write(
							"		private System.Windows.Forms.TextBox tb");
						sw.Write(col.CodePropertyName);
						sw.WriteLine(";");
					}
					if(col.IsRequired) { 					
						sw.Write("		private IxlaZo.Validation.RequiredFieldValidator req");
						sw.Write(col.CodePropertyName);
						sw.WriteLine(";");
					}
					if ( sizeType != null) {
						sw.Write("		private IxlaZo.Validation.CompareValidator cmp");
						sw.Write(col.CodePropertyName);
						sw.WriteLine(";");
					}
				}	
			}
			} 
			
			// Controls that every generated form has, whatever its columns.
			sw.WriteLine("		private IxlaZo.Validation.FormValidator formValidator;");
			sw.WriteLine("		private IxlaZo.Validation.ValidationSummary validationSummary;");
			sw.WriteLine("		private System.Windows.Forms.Button btnCancel;");
			sw.WriteLine("		private System.Windows.Forms.Button btnOk;");

			sw.WriteLine("		private System.Windows.Forms.Button btnApply;");
			sw.WriteLine("		/// <summary>");
			sw.WriteLine("		/// Required designer variable.");
			sw.WriteLine("		/// </summary>");
			// Left null by the generated code; the generated Dispose checks it for null before
			// disposing it.
			sw.WriteLine("		private System.ComponentModel.Container components = null;");
			sw.WriteLine("");

			//
			// MODIFY CONSTRUCTOR
			//
			sw.Write("		//Constructor used to modify existing ");
			sw.Write(model.ClassNamePlural);
			sw.WriteLine(".");
			// The modify constructor is private; callers reach it through the static Show...Dialog
			// method written below.
			sw.Write("		private ");
			sw.Write(form.AddEditClassName);
			sw.Write("(");
			sw.Write(model.ClassName);
			sw.Write(" ");
			sw.Write(model.InstanceVariableName);
			sw.WriteLine(")");
			sw.WriteLine("		{");
			sw.WriteLine("			//");
			sw.WriteLine("			// Required for Windows Form Designer support");
			sw.WriteLine("			//");
			sw.WriteLine("			InitializeComponent();");
			sw.WriteLine("");			
			// Starts an edit on the passed record when it implements IEditableObject, so a later
			// CancelChanges can call CancelEdit and roll back what the form changed.
			sw.Write("			if (");
			sw.Write(model.InstanceVariableName);
			sw.WriteLine(" is IEditableObject)");
			sw.WriteLine("			{");
			sw.Write("				((IEditableObject)");
			sw.Write(model.InstanceVariableName);			
			sw.WriteLine(").BeginEdit();");
			sw.WriteLine("			}");
			sw.WriteLine("");
			sw.Write("			this.");
			sw.Write(model.InstanceVariableName);			
			sw.Write(" = ");
			sw.Write(model.InstanceVariableName);			
			sw.WriteLine(";");
			sw.WriteLine("			addMode = false;");
			// InitControls runs before Load...Information, so the combo boxes already hold their
			// data lists when Load sets their SelectedValue.
			sw.WriteLine("			InitControls();");			
			sw.Write("			Load");
			sw.Write(model.ClassName);
			sw.WriteLine("Information();");			
			// In both constructors the decorator is created last, after the controls have been set
			// up and filled.
			sw.WriteLine("			persistentFormDecorator = new PersistentFormDecorator(this);");
			sw.WriteLine("		}");
			sw.WriteLine("");

			//
			// ADD CONSTRUCTOR
			//
			sw.Write("		//Constructor used to create new ");
			sw.Write(model.ClassNamePlural);
			sw.WriteLine(".");
			sw.Write("		private ");
			sw.Write(form.AddEditClassName);
			sw.WriteLine("()");
			sw.WriteLine("		{");
			sw.WriteLine("			//");
			sw.WriteLine("			// Required for Windows Form Designer support");
			sw.WriteLine("			//");
			sw.WriteLine("			InitializeComponent();");
			sw.WriteLine("");
			// No record is assigned here; the instance field stays null until SaveChanges builds
			// one from the controls.
			sw.WriteLine("			addMode = true;");
			sw.WriteLine("			InitControls();");		
			sw.WriteLine("			persistentFormDecorator = new PersistentFormDecorator(this);");	
			sw.WriteLine("		}");
			sw.WriteLine("");

			// Static entry point for adding. It shows the dialog modally and then returns the
			// instance field, which is null unless a save ran before the dialog closed.
			sw.Write("		public static ");			
			sw.Write(model.ClassName);
			sw.Write(" ShowNew");
			sw.Write(model.ClassName);
			sw.WriteLine("Dialog(Form parent)");
			sw.WriteLine("		{	");
			sw.Write("			");
			sw.Write(form.AddEditClassName);
			sw.Write(" new");
			sw.Write(model.ClassName);
			sw.Write("Dialog = new ");
			sw.Write(form.AddEditClassName);
			sw.WriteLine("();");
			sw.Write("			new");
			sw.Write(model.ClassName);
			sw.WriteLine("Dialog.ShowDialog(parent);");
			sw.WriteLine("");
			sw.Write("			return new");
			sw.Write(model.ClassName);
			sw.Write("Dialog.");
			sw.Write(model.InstanceVariableName);
			sw.WriteLine(";");
			sw.WriteLine("		}");			
			sw.WriteLine("");

			// Static entry point for editing. The control-reading method returns the same object
			// it is given, so after a save the caller gets back the record it passed, updated in
			// place.
			sw.Write("		public static ");			
			sw.Write(model.ClassName);
			sw.Write(" Show");
			sw.Write(model.ClassName);
			sw.Write("Dialog(Form parent, ");
			sw.Write(model.ClassName);
			sw.Write(" ");
			sw.Write(model.InstanceVariableName);
			sw.WriteLine(")");
			sw.WriteLine("		{	");
			sw.Write("			");
			sw.Write(form.AddEditClassName);
			sw.Write(" ");
			sw.Write(model.ClassName);
			sw.Write("Dialog = new ");
			sw.Write(form.AddEditClassName);
			sw.Write("(");
			sw.Write(model.InstanceVariableName);
			sw.WriteLine(");");
			sw.Write("			");
			sw.Write(model.ClassName);
			sw.WriteLine("Dialog.ShowDialog(parent);");
			sw.WriteLine("");
			sw.Write("			return ");
			sw.Write(model.ClassName);
			sw.Write("Dialog.");
			sw.Write(model.InstanceVariableName);
			sw.WriteLine(";");
			sw.WriteLine("		}");			
			sw.WriteLine("");
			
			// The generated InitControls loads every lookup list through one DatabaseManager and
			// binds each list to its combo box; both constructors call it.
			sw.WriteLine("		private void InitControls()");
			sw.WriteLine("		{");
			sw.WriteLine("			DatabaseManager dbManager = new DatabaseManager();");
			// Tracks the local names already declared in the generated method, so columns that
			// share a lookup model or DAO produce one declaration instead of a duplicate local.
			// The same table holds the collection names and, in the next loop, the DAO names.
			Hashtable declaredVariables = new Hashtable();
			foreach (TableColumn col in model.Table.Columns ) {
			if(!col.IsHidden && col.Lookup != null && !declaredVariables.ContainsKey(col.Lookup.Model.CollectionClass.InstanceVariableName)) {
					declaredVariables.Add(col.Lookup.Model.CollectionClass.InstanceVariableName, null);
					sw.Write("			ICollection ");
					// The local's name comes from the lookup model's collection class. Two columns
					// that share a lookup model share the declaration.
					sw.Write(col.Lookup.Model.CollectionClass.InstanceVariableName);					
					sw.WriteLine(";");				
				}
			}
			sw.WriteLine("");
			sw.WriteLine("			try");
			sw.WriteLine("			{");
			// DAO locals are declared inside the generated try, so they are built on the dbManager
			// that the generated finally closes.
			foreach (TableColumn col in model.Table.Columns ) {
				if(!col.IsHidden && col.Lookup != null && !declaredVariables.ContainsKey(col.Lookup.Dao.InstanceVariableName)) {
						declaredVariables.Add(col.Lookup.Dao.InstanceVariableName, null);
						sw.Write("				");						
						sw.Write(col.Lookup.Dao.ClassName);
						sw.Write(" ");
						sw.Write(col.Lookup.Dao.InstanceVariableName);
						sw.Write(" = new ");
						sw.Write(col.Lookup.Dao.ClassName);
						sw.WriteLine("(dbManager);");
					}
			}
			sw.WriteLine("");
			// Runs for every visible lookup column without the duplicate check, so two columns
			// that share a lookup model each emit a List call into the same local.
			foreach (TableColumn col in model.Table.Columns ) {
				if(!col.IsHidden && col.Lookup != null) {				
					sw.Write("				");
					sw.Write(col.Lookup.Model.CollectionClass.InstanceVariableName);
					sw.Write(" = ");
					sw.Write(col.Lookup.Dao.InstanceVariableName);
					sw.Write(".List");
					sw.Write(col.Lookup.Model.ClassNamePlural);					
					sw.WriteLine("();");
				}				
			}
			sw.WriteLine("			}");
			sw.WriteLine("			finally");
			sw.WriteLine("			{");
			// The connection is closed in the generated finally; if a List call throws, the
			// exception leaves InitControls and so also the constructor that called it.
			sw.WriteLine("				dbManager.CloseConnection();");
			sw.WriteLine("			}");
			sw.WriteLine("");
			// Binding is written after the try, once every list has been fetched.
			foreach (TableColumn col in model.Table.Columns ) {
			if(!col.IsHidden && col.Lookup != null) {
				sw.WriteLine("			//Populate ComboBox");
				sw.Write("			cb");
				sw.Write(col.CodePropertyName);
				sw.Write(".DisplayMember = \"");
				sw.Write(col.LookupTextField);
				sw.WriteLine("\";");
				sw.Write("			cb");
				sw.Write(col.CodePropertyName);
				sw.Write(".ValueMember = \"");
				sw.Write(col.LookupValueField);
				sw.WriteLine("\";");
				// When IsBlankLookupIncluded is false the blank entry is turned off; otherwise it
				// stays on and shows BlankLookupText.
				if(!col.IsBlankLookupIncluded) { 
					sw.Write("			cb");
					sw.Write(col.CodePropertyName);
					sw.WriteLine(".AddBlank = false;");					
				} else {
					sw.Write("			cb");
					sw.Write(col.CodePropertyName);
					sw.Write(".BlankItemText = \"");
					sw.Write(col.BlankLookupText);					
					sw.WriteLine("\";");
				}
					// Data is set last, after the display member, value member and blank settings
					// are in place.
					sw.Write("			cb");
					sw.Write(col.CodePropertyName);
					sw.Write(".Data = ");
					sw.Write(col.Lookup.Model.CollectionClass.InstanceVariableName);
					sw.WriteLine(";");
				}
			}
			sw.WriteLine("		}");
			sw.WriteLine("");
			
			// The generated Load...Information copies the record into the controls; only the
			// modify constructor calls it.
			sw.Write("		private void Load");
			sw.Write(model.ClassName);
			sw.WriteLine("Information()");
			sw.WriteLine("		{");
			bool isNullable;
			foreach (TableColumn col in model.Table.Columns ) {
				dataType = col.LanguageDataType;
				// isNullable comes from the type name. It decides the null guard and, for check
				// boxes, the .Value suffix.
				isNullable = DotNetHelper.IsNullableType(dataType);
				// Copies the current key into its Original field before any edit, for the update
				// call in SaveChanges.
				if (col.IsPrimaryKeyField && dao.IsPrimaryKeyUpdated) {
					//Store the original primary key value
					sw.Write("				");
					sw.Write(col.CodeVariableName);
					sw.Write("Original = ");
					sw.Write(model.InstanceVariableName);
					sw.Write(".");
					sw.Write(col.CodePropertyName);										
					sw.WriteLine(";");
				}
				
				if (!col.IsHidden) {
					
					// For nullable types the control assignment is wrapped in an if, so a null
					// property leaves the control as InitializeComponent set it.
					if (isNullable) {
						sw.Write("			if (");
						sw.Write(model.InstanceVariableName);
						sw.Write(".");
						sw.Write(col.CodePropertyName);										
						sw.WriteLine(" != null)");
						sw.WriteLine("			{");
					}
					
					if (col.Lookup != null) {
						sw.Write("				cb");
						sw.Write(col.CodePropertyName);
						sw.Write(".SelectedValue = ");
						sw.Write(model.InstanceVariableName);
						sw.Write(".");						
						// Lookup values get .Value only when the type name starts with Nullable;
						// this test is separate from isNullable above.
						sw.Write(col.CodePropertyName +
							(dataType.StartsWith("Nullable") ? ".Value" : ""));
						sw.WriteLine(";");
					} else if(DotNetHelper.IsBooleanType(dataType)) {
						sw.Write("				cb");
						sw.Write(col.CodePropertyName);
						sw.Write(".Checked = ");
						sw.Write(model.InstanceVariableName);
						sw.Write(".");						
						sw.Write(col.CodePropertyName);
						// Check boxes add .Value when isNullable is true, and then this line is
						// already inside the null guard.
						sw.Write((isNullable ? ".Value" : ""));
						sw.WriteLine(";	");
					} else if(DotNetHelper.IsDateType(dataType)) {
						// Both date pickers are filled through Text with the short date string,
						// not through a typed value property.
						if(DotNetHelper.IsIRazorNullableType(dataType) ) {
							sw.Write("				ndtp");
							sw.Write(col.CodePropertyName);
							sw.Write(".Text = ");
							sw.Write(model.InstanceVariableName);
							sw.Write(".");						
							sw.Write(col.CodePropertyName);
							sw.WriteLine(".ToShortDateString();");
						} else { // not nullable date
							sw.Write("				dtp");
							sw.Write(col.CodePropertyName);
							sw.Write(".Text = ");
							sw.Write(model.InstanceVariableName);
							sw.Write(".");						
							sw.Write(col.CodePropertyName);
							sw.WriteLine(".ToShortDateString();");
						}
					} else {					
						// Everything else goes into the text box through ToString; with instance
						// variable item and property Price, this writes tbPrice.Text =
						// item.Price.ToString();.
						sw.Write("				tb");
						sw.Write(col.CodePropertyName);
						sw.Write(".Text = ");
						sw.Write(model.InstanceVariableName);
						sw.Write(".");
						sw.Write(col.CodePropertyName);
						sw.Write(".");
						sw.Write((DotNetHelper.IsDateType(dataType) ? 
									"ToShortDateString()" : "ToString()"));
						
						sw.WriteLine(";");
					}
					
					if (isNullable) {
						sw.WriteLine("			}");
					}
				}
			}
			sw.WriteLine("		}");
			sw.WriteLine("");
			
			
			// The generated Get...FromControls writes the control values onto the object passed in
			// and returns that same object. SaveChanges passes a new object in add mode and the
			// current record in edit mode.
			sw.Write("		public ");
			sw.Write(model.ClassName);
			sw.Write(" Get");
			sw.Write(model.ClassName);
			sw.Write("FromControls(");
			sw.Write(model.ClassName);
			sw.Write(" ");
			sw.Write(model.InstanceVariableName);
			sw.WriteLine(")");
			sw.WriteLine("		{");

			foreach(TableColumn col in model.Table.Columns) {
				if (!col.IsHidden) {
					dataType = col.LanguageDataType;
					if(col.IsAutoGenerated) {
						sw.WriteLine("			if (!addMode) {");
					}
					// A combo box with no selection leaves the property as it was, unless the
					// column IsNullable, in which case the else branch writes null.
					if ( col.Lookup != null) {
						sw.Write("			if (cb");
						sw.Write(col.CodePropertyName);
						sw.WriteLine(".SelectedValue != null)");
						sw.WriteLine("			{");
						sw.Write("				");
						sw.Write(model.InstanceVariableName);
						sw.Write(".");
						sw.Write(col.CodePropertyName);
						// The FormHelper method is named after the data type: a LanguageDataType
						// of Decimal and property Rate produce
						// FormHelper.GetDecimal(cbRate.SelectedValue.ToString()).
						sw.Write(" = FormHelper.Get");
						sw.Write(dataType);
						sw.Write("(cb");
						sw.Write(col.CodePropertyName);
						sw.WriteLine(".SelectedValue.ToString());");
						sw.WriteLine("			}");
						if (col.IsNullable) {
							sw.WriteLine("			else");
							sw.WriteLine("			{");
							sw.Write("				");
							sw.Write(model.InstanceVariableName);
							sw.Write(".");
							sw.Write(col.CodePropertyName);
							sw.WriteLine(" = null;");
							sw.WriteLine("			}");
						}
					} else if (DotNetHelper.IsBooleanType(dataType)) {
						// Check boxes pass the control itself to FormHelper rather than its Text.
						sw.Write("			");
						sw.Write(model.InstanceVariableName);
						sw.Write(".");
						sw.Write(col.CodePropertyName);
						sw.Write(" = FormHelper.Get");
						sw.Write(dataType);
						sw.Write("(cb");
						sw.Write(col.CodePropertyName);
						sw.WriteLine(");");
					} else if (DotNetHelper.IsDateType(dataType)) {
						// Both date pickers are read back through their Text, the same property
						// Load...Information filled.
						if (DotNetHelper.IsIRazorNullableType(dataType)) {
							sw.Write("			");
							sw.Write(model.InstanceVariableName);
							sw.Write(".");
							sw.Write(col.CodePropertyName);
							sw.Write(" = FormHelper.Get");
							sw.Write(dataType);
							sw.Write("(ndtp");
							sw.Write(col.CodePropertyName);
							sw.WriteLine(".Text);");
						} else {
							sw.Write("			");
							sw.Write(model.InstanceVariableName);
							sw.Write(".");
							sw.Write(col.CodePropertyName);
							sw.Write(" = FormHelper.Get");
							sw.Write(dataType);
							sw.Write("(dtp");
							sw.Write(col.CodePropertyName);
							sw.WriteLine(".Text);");
						}
					} else {
						sw.Write("			");
						sw.Write(model.InstanceVariableName);
						sw.Write(".");
						sw.Write(col.CodePropertyName);
						sw.Write(" = FormHelper.Get");
						sw.Write(dataType);
						sw.Write("(tb");
						sw.Write(col.CodePropertyName);
						sw.WriteLine(".Text);");
					} 
					if (col.IsAutoGenerated) {					
						sw.WriteLine("			} // End if not Add Mode");
					}
				}
			}
			sw.WriteLine("");
			// Returns the parameter, so in edit mode the caller's record is the object that was
			// modified.
			sw.Write("			return ");
			sw.Write(model.InstanceVariableName);
			sw.WriteLine(";");
			sw.WriteLine("		}");
			sw.WriteLine("");


			//
			// DISPOSE METHOD
			//
			sw.WriteLine("		/// <summary>");
			sw.WriteLine("		/// Clean up any resources being used.");
			sw.WriteLine("		/// </summary>");
			// Standard dispose pattern for the generated form; components is disposed only when
			// disposing is true.
			sw.WriteLine("		protected override void Dispose( bool disposing )");
			sw.WriteLine("		{");
			sw.WriteLine("			if( disposing )");
			sw.WriteLine("			{");
			sw.WriteLine("				if(components != null)");
			sw.WriteLine("				{");
			sw.WriteLine("					components.Dispose();");
			sw.WriteLine("				}");
			sw.WriteLine("			}");
			sw.WriteLine("			base.Dispose( disposing );");
			sw.WriteLine("		}");
			sw.WriteLine("");

			//
			// INITIALIZE COMPONENT METHOD
			//
			sw.WriteLine("		#region Windows Form Designer generated code");
			sw.WriteLine("		/// <summary>");
			sw.WriteLine("		/// Required method for Designer support - do not modify");
			sw.WriteLine("		/// the contents of this method with the code editor.");
			sw.WriteLine("		/// </summary>");
			sw.WriteLine("		private void InitializeComponent()");
			sw.WriteLine("		{");
			// A ResourceManager for the form type is created at the start of the generated
			// InitializeComponent.
			sw.WriteLine("			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(" + form.AddEditClassName + "));");

			// CONTROL INSTANTIATION
			foreach (TableColumn col in model.Table.Columns ) {
				// Creation mirrors the declaration loop branch for branch, including which
				// validators exist for each column.
				if (!col.IsHidden) {
					dataType = col.LanguageDataType;
					sizeType = DotNetHelper.getCompareValidatorTypeForType(dataType, model.ProgrammingLanguage);

					sw.Write("			this.lbl");
					sw.Write(col.CodePropertyName);
					sw.WriteLine(" = new System.Windows.Forms.Label();");

					if (col.Lookup != null) {
						sw.Write("			this.cb");
						sw.Write(col.CodePropertyName);
						sw.WriteLine(" = new IxlaZo.Windows.ComboBoxWithBlank();");
						if (col.IsRequired) {
							sw.Write("			this.req");
							sw.Write(col.CodePropertyName);
							sw.WriteLine(" = new IxlaZo.Validation.RequiredFieldValidator();");
						}
					} else if (DotNetHelper.IsBooleanType(dataType)) {
						sw.Write("			this.cb");
						sw.Write(col.CodePropertyName);
						sw.WriteLine(" = new System.Windows.Forms.CheckBox();");
					} else if (DotNetHelper.IsDateType(dataType)) {
						if (DotNetHelper.IsIRazorNullableType(dataType)) {
							sw.Write("			this.ndtp");
							sw.Write(col.CodePropertyName);
							sw.WriteLine(" = new IxlaZo.Windows.NullableDateTimePicker();");
							if (col.IsRequired) {
								sw.Write("			this.req");
								sw.Write(col.CodePropertyName);
								sw.WriteLine(" = new IxlaZo.Validation.RequiredFieldValidator();");
							}
							if (sizeType != null) {
								sw.Write("			this.cmp");
								sw.Write(col.CodePropertyName);
								sw.WriteLine(" = new IxlaZo.Validation.CompareValidator();");
							}
						} else { // Not nullable date
							sw.Write("			this.dtp");
							sw.Write(col.CodePropertyName);
							sw.WriteLine(" = new System.Windows.Forms.DateTimePicker();");
						}
					} else {
						if (sizeType == "Integer" || sizeType == "Double") {
							sw.Write("			this.tb");
							sw.Write(col.CodePropertyName);
							sw.WriteLine(" = new IxlaZo.Windows.NumericTextBox();");
						} else {
							sw.Write("			this.tb");
							sw.Write(col.CodePropertyName);
							sw.WriteLine(" = new System.Windows.Forms.TextBox();");
						}
						if (col.IsRequired) {
							sw.Write("			this.req");
							sw.Write(col.CodePropertyName);
							sw.WriteLine(" = new IxlaZo.Validation.RequiredFieldValidator();");
						}
						if (sizeType != null) {
							sw.Write("			this.cmp");
							sw.Write(col.CodePropertyName);
							sw.WriteLine(" = new IxlaZo.Validation.CompareValidator();");
						}
					}
				}
			}
			// The shared validators and buttons are created after the column controls.
			sw.WriteLine("			this.formValidator = new IxlaZo.Validation.FormValidator();");
			sw.WriteLine("			this.validationSummary = new IxlaZo.Validation.ValidationSummary();");
			sw.WriteLine("			this.btnCancel = new System.Windows.Forms.Button();");
			sw.WriteLine("			this.btnOk = new System.Windows.Forms.Button();");
			sw.WriteLine("			this.btnApply = new System.Windows.Forms.Button();");

			// Emits BeginInit for the validators created above. The EndInit loop after
			// Controls.Add repeats exactly the same conditions, so the calls pair up.
			foreach (TableColumn col in model.Table.Columns ) {
				if (!col.IsHidden) {
					dataType = col.LanguageDataType;
					// Required validators exist for any non-boolean column except a plain date,
					// matching the declaration branches; boolean and plain date columns have none.
					if (col.IsRequired && !DotNetHelper.IsBooleanType(dataType)) {
						if (!DotNetHelper.IsDateType(dataType) || 
							DotNetHelper.IsIRazorNullableType(dataType)) {
							
							sw.Write("			((System.ComponentModel.ISupportInitialize)(this.req");
							sw.Write(col.CodePropertyName);
							sw.WriteLine(")).BeginInit();");
						}
					}
					sizeType = DotNetHelper.getCompareValidatorTypeForType(dataType, model.ProgrammingLanguage);
					// Lookup columns and plain dates are left out because their branches create no
					// compare validator.
					if (sizeType != null && col.Lookup == null) {
						if (!DotNetHelper.IsDateType(dataType) || 
							DotNetHelper.IsIRazorNullableType(dataType)) {
							
							sw.Write("			((System.ComponentModel.ISupportInitialize)(this.cmp");
							sw.Write(col.CodePropertyName);
							sw.WriteLine(")).BeginInit();");
						}
					}
				}
			}
			// The form validator's BeginInit follows those of the column validators, and
			// SuspendLayout holds off layout while the properties below are set.
			sw.WriteLine("			((System.ComponentModel.ISupportInitialize)(this.formValidator)).BeginInit();");
			sw.WriteLine("			this.SuspendLayout();");
			
			// Layout is worked out here, at generation time, and written into the output as
			// literal numbers. controlX puts the inputs after the widest label: with a maximum
			// label width of 100, labels start at x 8 and controls at 8 + 100 + 8 = 116.
			int labelWidth = DotNetHelper.GetMaximumLabelWidth(model.Table.Columns);
			int leftPadding = 8; //Amount of space to skip from the left side of the form
			int labelX = leftPadding;// @ left padding
			int controlX = leftPadding + labelWidth  + 8; // To the right of the label + padding 8
			int labelHeight = 23;
			int textBoxHeight = 20;
			int textBoxSkip = 24;
			int comboBoxHeight = 21;
			int checkBoxSkip = 24;
			int checkBoxWidth = 16;
			int buttonWidth = 75;
			int buttonPadding = 8;
			// currentY is the running y coordinate. Each visible column advances it by textBoxSkip
			// (24). For example, three visible columns put the buttons at y = 80.
			int currentY = 8;
			// tabIndex goes up once per label, once per input control and once per button, in
			// column order. With two visible columns the labels and inputs take 0 to 3, and OK,
			// Cancel and Apply take 4, 5 and 6.
			int tabIndex = 0;
			// controlWidth is the widest input width seen plus 12, and never below 196; it sets
			// the form width and the button positions.
			int controlWidth = 196;
			int currentControlX = 0;
			sizeType = null;
			
			// CONTROL PROPERTIES
			foreach (TableColumn col in model.Table.Columns ) {
				// Writes each visible column's label and input properties at the running y
				// position.
				if (!col.IsHidden) {
					dataType = col.LanguageDataType;
					sizeType = DotNetHelper.getCompareValidatorTypeForType(dataType, model.ProgrammingLanguage);

					sw.WriteLine("			//");
					sw.Write("			// lbl");
					sw.WriteLine(col.CodePropertyName);
					sw.WriteLine("			//");
					sw.Write("			this.lbl");
					sw.Write(col.CodePropertyName);
					sw.Write(".Location = new System.Drawing.Point(");
					sw.Write(labelX);
					sw.Write(", ");
					sw.Write(currentY);
					sw.WriteLine(");");

					sw.Write("			this.lbl");
					sw.Write(col.CodePropertyName);
					sw.Write(".Name = \"lbl");
					sw.Write(col.CodePropertyName);
					sw.WriteLine("\";");
					sw.Write("			this.lbl");
					sw.Write(col.CodePropertyName);
					sw.Write(".Size = new System.Drawing.Size(");
					sw.Write(labelWidth);
					sw.Write(", ");
					sw.Write(labelHeight);
					sw.WriteLine(");");	
					sw.Write("			this.lbl");
					sw.Write(col.CodePropertyName);
					sw.Write(".TabIndex = ");
					sw.Write(tabIndex++);
					sw.WriteLine(";");
					sw.Write("			this.lbl");
					sw.Write(col.CodePropertyName);
					sw.Write(".Text = \"");
					// The label text is the DisplayLabel followed by a colon.
					sw.Write(col.DisplayLabel);
					sw.WriteLine(":\";");
					
					
					
					if(col.Lookup != null) {
						// Combo boxes get a fixed width of 240; after this column, 240 + 12 = 252
						// replaces the starting controlWidth of 196.
						currentControlX = 240;
						
						sw.WriteLine("			//");
						sw.Write("			// cb");
						sw.WriteLine(col.CodePropertyName);
						sw.WriteLine("			//");
						sw.Write("			this.cb");
						sw.Write(col.CodePropertyName);
						// Anchoring left and right lets the input stretch when the form is
						// widened; check boxes are not anchored this way.
						sw.WriteLine(".Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) ");
						sw.WriteLine("				| System.Windows.Forms.AnchorStyles.Right)));");
						sw.Write("			this.cb");
						sw.Write(col.CodePropertyName);
						// DropDownList keeps the user from typing values that are not in the list.
						sw.WriteLine(".DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;");

						sw.Write("			this.cb");
						sw.Write(col.CodePropertyName);
						sw.Write(".Location = new System.Drawing.Point(");
						sw.Write(controlX);
						sw.Write(", ");
						sw.Write(currentY);
						sw.WriteLine(");");
						sw.Write("			this.cb");
						sw.Write(col.CodePropertyName);
						sw.Write(".Name = \"cb");
						sw.Write(col.CodePropertyName);
						sw.WriteLine("\";");
						sw.Write("			this.cb");
						sw.Write(col.CodePropertyName);
						sw.Write(".Size = new System.Drawing.Size(");
						sw.Write(currentControlX);
						sw.Write(", ");
						sw.Write(comboBoxHeight);
						sw.WriteLine(");");
						sw.Write("			this.cb");
						sw.Write(col.CodePropertyName);
						sw.Write(".TabIndex = ");
						sw.Write(tabIndex++);
						sw.WriteLine(";");
						// Only a required validator is wired to a combo box; for a DisplayLabel of
						// Price the ErrorMessage becomes Price is required.
						if (col.IsRequired) {
							sw.WriteLine("			//");
							sw.Write("			// req");
							sw.WriteLine(col.CodePropertyName);
							sw.WriteLine("			// ");
							sw.Write("			this.req");
							sw.Write(col.CodePropertyName);
							sw.Write(".ControlToValidate = this.cb");
							sw.Write(col.CodePropertyName);
							sw.WriteLine(";");
							sw.Write("			this.req");
							sw.Write(col.CodePropertyName);
							sw.Write(".ErrorMessage = \"");
							sw.Write(col.DisplayLabel);
							sw.WriteLine(" is required\";");
							sw.Write("			this.req");
							sw.Write(col.CodePropertyName);
							sw.WriteLine(".IconPadding = 0;");
						}

					} else if (DotNetHelper.IsBooleanType(dataType)) {
						sw.WriteLine("			//");
						sw.Write("			// cb");
						sw.WriteLine(col.CodePropertyName);
						sw.WriteLine("			//");
						sw.Write("			this.cb");
						sw.Write(col.CodePropertyName);
						sw.Write(".Location = new System.Drawing.Point(");
						sw.Write(controlX);
						sw.Write(", ");
						sw.Write(currentY);
						sw.WriteLine(");");			
						sw.Write("			this.cb");
						sw.Write(col.CodePropertyName);
						sw.Write(".Name = \"cb");
						sw.Write(col.CodePropertyName);
						sw.WriteLine("\";");
						sw.Write("			this.cb");
						sw.Write(col.CodePropertyName);
						sw.Write(".Size = new System.Drawing.Size(");
						// Check boxes are sized 16 by 24, with checkBoxSkip used as the height.
						sw.Write(checkBoxWidth);
						sw.Write(", ");
						sw.Write(checkBoxSkip);
						sw.WriteLine(");");
						sw.Write("			this.cb");
						sw.Write(col.CodePropertyName);
						sw.Write(".TabIndex = ");
						sw.Write(tabIndex++);
						sw.WriteLine(";");
					} else if ( DotNetHelper.IsDateType(dataType) ) {
						
						if(DotNetHelper.IsIRazorNullableType(dataType) ) {
							sw.WriteLine("			//");
							sw.Write("			// ndtp");
							sw.WriteLine(col.CodePropertyName);
							sw.WriteLine("			//");

							sw.Write("			this.ndtp");
							sw.Write(col.CodePropertyName);
							sw.WriteLine(
								".Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) ");
							sw.WriteLine("				| System.Windows.Forms.AnchorStyles.Right)));");
							sw.Write("			this.ndtp");
							sw.Write(col.CodePropertyName);
							sw.Write(".Location = new System.Drawing.Point(");
							sw.Write(controlX);
							sw.Write(", ");
							sw.Write(currentY);
							sw.WriteLine(");");			
							sw.Write("			this.ndtp");
							sw.Write(col.CodePropertyName);
							sw.Write(".Name = \"ndtp");
							sw.Write(col.CodePropertyName);
							sw.WriteLine(
							"\";");
							sw.Write("			this.ndtp");
							sw.Write(col.CodePropertyName);
							// Date pickers have a fixed width of 96 and do not set
							// currentControlX.
							sw.Write(".Size = new System.Drawing.Size(96");
							sw.Write(", ");
							sw.Write(textBoxHeight);
							sw.WriteLine(");");
							sw.Write("			this.ndtp");
							sw.Write(col.CodePropertyName);
							sw.Write(".TabIndex = ");
							sw.Write(tabIndex++);
							sw.WriteLine(";");	
							if(col.IsRequired) {
								sw.WriteLine("			//");
								sw.Write("			// req");
								sw.WriteLine(col.CodePropertyName);
								sw.WriteLine("			// ");
								sw.Write("			this.req");
								sw.Write(col.CodePropertyName);
								sw.Write(".ControlToValidate = this.ndtp");
								sw.Write(col.CodePropertyName);
								sw.WriteLine(";");
								sw.Write("			this.req");
								sw.Write(col.CodePropertyName);
								sw.Write(".ErrorMessage = \"");
								sw.Write(col.DisplayLabel);
								sw.WriteLine(" is required\";");
								sw.Write("			this.req");
								sw.Write(col.CodePropertyName);
								sw.WriteLine(".IconPadding = 0;");
							}
							if (sizeType != null) {
								sw.WriteLine("			//");
								sw.Write("			// cmp");
								sw.WriteLine(col.CodePropertyName);
								sw.WriteLine("			// ");
								sw.Write("			this.cmp");
								sw.Write(col.CodePropertyName);
								sw.Write(".ControlToValidate = this.ndtp");
								sw.Write(col.CodePropertyName);
								sw.WriteLine(";");
								sw.Write("			this.cmp");
								sw.Write(col.CodePropertyName);
								sw.Write(".ErrorMessage = \"");
								sw.Write(col.DisplayLabel);
								sw.Write(" must be ");
								// The article follows the type name: Integer gives must be an
								// Integer, and any other name gives must be a, as in must be a
								// Double.
								sw.Write((sizeType == "Integer" ? "an " : "a ") + sizeType);
								sw.WriteLine("\";");
								sw.Write("			this.cmp");
								sw.Write(col.CodePropertyName);
								sw.WriteLine(".IconPadding = 0;");
								sw.Write("			this.cmp");
								sw.Write(col.CodePropertyName);
								// sizeType is written out as a ValidationDataType member name, so
								// the helper's return values must be names in that enum.
								sw.Write(".Type = IxlaZo.Validation.ValidationDataType.");
								sw.Write(sizeType);
								sw.WriteLine(";");
								sw.Write("			this.cmp");
								sw.Write(col.CodePropertyName);
								sw.WriteLine(".Operator = IxlaZo.Validation.ValidationCompareOperator.DataTypeCheck;");
							}
						} else { // Not nullable date		
							sw.WriteLine("			//");
							sw.Write("			// dtp");
							sw.WriteLine(col.CodePropertyName);
							sw.WriteLine("			//");
							sw.Write("			this.dtp");
							sw.Write(col.CodePropertyName);
							sw.WriteLine(
							".Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) ");
							sw.WriteLine("				| System.Windows.Forms.AnchorStyles.Right)));");
							sw.Write("			this.dtp");
							sw.Write(col.CodePropertyName);
							// Plain date pickers show the short date format, matching the
							// ToShortDateString text that Load...Information writes into them.
							sw.WriteLine(
							".Format = System.Windows.Forms.DateTimePickerFormat.Short;");
							sw.Write("			this.dtp");
							sw.Write(col.CodePropertyName);
							sw.Write(".Location = new System.Drawing.Point(");
							sw.Write(controlX);
							sw.Write(", ");
							sw.Write(currentY);
							sw.WriteLine(");");			
							sw.Write("			this.dtp");
							sw.Write(col.CodePropertyName);
							sw.Write(".Name = \"dtp");
							sw.Write(col.CodePropertyName);
							sw.WriteLine("\";");
							sw.Write("			this.dtp");
							sw.Write(col.CodePropertyName);
							sw.Write(".Size = new System.Drawing.Size(96");
							sw.Write(", ");
							sw.Write(textBoxHeight);
							sw.WriteLine(");");
							sw.Write("			this.dtp");
							sw.Write(col.CodePropertyName);
							sw.Write(".TabIndex = ");
							sw.Write(tabIndex++);
							sw.WriteLine(";");
						}
					} else {

						// The text box width comes from GetPreferredTextBoxWidth and feeds the
						// form width calculation below.
						currentControlX = DotNetHelper.GetPreferredTextBoxWidth(col);
	
						sw.WriteLine("			//");
						sw.Write("			// tb");
						sw.WriteLine(col.CodePropertyName);
						sw.WriteLine("			//");
						sw.Write("			this.tb");
						sw.Write(col.CodePropertyName);
						sw.WriteLine(
					".Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) ");
						sw.WriteLine("				| System.Windows.Forms.AnchorStyles.Right)));");
						sw.Write("			this.tb");
						sw.Write(col.CodePropertyName);
						sw.Write(".Location = new System.Drawing.Point(");
						sw.Write(controlX);
						sw.Write(", ");
						sw.Write(currentY);
						sw.WriteLine(");");
						// MaxLength is set only when the column has a size.
						if(col.Size != null) {
							sw.Write("			this.tb");
							sw.Write(col.CodePropertyName);
							sw.Write(".MaxLength = ");
							sw.Write(col.Size.Value);
							sw.WriteLine(";");
						}
						sw.Write("			this.tb");
						sw.Write(col.CodePropertyName);
						sw.Write(".Name = \"tb");
						sw.Write(col.CodePropertyName);
						sw.WriteLine("\";");
						sw.Write("			this.tb");
						sw.Write(col.CodePropertyName);
						sw.Write(".Size = new System.Drawing.Size(");
						sw.Write(currentControlX);
						sw.Write(", ");
						sw.Write(textBoxHeight);
						sw.WriteLine(");");
						sw.Write("			this.tb");
						sw.Write(col.CodePropertyName);
						sw.Write(".TabIndex = ");
						sw.Write(tabIndex++);
						sw.WriteLine(";");
						sw.Write("			this.tb");
						sw.Write(col.CodePropertyName);
						sw.WriteLine(".Text = \"\";");
						// Integer columns reject decimals, while Double leaves IsDecimalAllowed at
						// its default; only Integer and Double columns have a NumericTextBox.
						if(sizeType == "Integer") {						
							sw.Write("			this.tb");
							sw.Write(col.CodePropertyName);
							sw.WriteLine(".IsDecimalAllowed = false;");								
						} 
						if(col.IsRequired) { 					
							sw.WriteLine("			//");
							sw.Write("			// req");
							sw.WriteLine(col.CodePropertyName);
							sw.WriteLine("			// ");
							sw.Write("			this.req");
							sw.Write(col.CodePropertyName);
							sw.Write(".ControlToValidate = this.tb");
							sw.Write(col.CodePropertyName);
							sw.WriteLine(";");
							sw.Write("			this.req");
							sw.Write(col.CodePropertyName);
							sw.Write(".ErrorMessage = \"");
							sw.Write(col.DisplayLabel);
							sw.WriteLine(" is required\";");
							sw.Write("			this.req");
							sw.Write(col.CodePropertyName);
							sw.WriteLine(".IconPadding = 0;");
						}
						if (sizeType != null) {
							sw.WriteLine("			//");
							sw.Write("			// cmp");
							sw.WriteLine(col.CodePropertyName);
							sw.WriteLine("			// ");
							sw.Write("			this.cmp");
							sw.Write(col.CodePropertyName);
							sw.Write(".ControlToValidate = this.tb");
							sw.Write(col.CodePropertyName);
							sw.WriteLine(";");
							sw.Write("			this.cmp");
							sw.Write(col.CodePropertyName);
							sw.Write(".ErrorMessage = \"");
							sw.Write(col.DisplayLabel);
							sw.Write(" must be ");
							sw.Write((sizeType == "Integer" ? "an " : "a ") + 
								sizeType);
							sw.WriteLine("\";");
							sw.Write("			this.cmp");
							sw.Write(col.CodePropertyName);
							sw.WriteLine(".IconPadding = 0;");
							sw.Write("			this.cmp");
							sw.Write(col.CodePropertyName);
							sw.Write(".Type = IxlaZo.Validation.ValidationDataType.");
							sw.Write(sizeType);
							sw.WriteLine(";");
							sw.Write("			this.cmp");
							sw.Write(col.CodePropertyName);
							sw.WriteLine(".Operator = IxlaZo.Validation.ValidationCompareOperator.DataTypeCheck;");
						}
					}	
					// Every visible column moves the row down by the same 24 pixels, whatever the
					// height of its control.
					currentY += textBoxSkip;
					// Adds 12 of right margin to the input width; for a 300-wide text box, 312
					// exceeds 196 and becomes the new controlWidth.
					currentControlX += 12;
					if(currentControlX > controlWidth) {
						controlWidth = currentControlX;
					}
				}

			} 
			
			sw.WriteLine("			// ");
			sw.WriteLine("			// formValidator");
			sw.WriteLine("			// ");

			// The summary lists validation errors as bullets under the caption Error Saving,
			// followed by the model's display name.
			sw.WriteLine("			this.validationSummary.SetDisplayMode(this.formValidator, IxlaZo.Validation.ValidationSummaryDisplayMode.BulletList);");
			sw.Write("			this.validationSummary.SetErrorCaption(this.formValidator, \"Error Saving ");
			sw.Write(NameHelper.convertCodeNameToDisplayLabelName(model.ClassName));			
			sw.WriteLine("\");");
			sw.WriteLine("			this.validationSummary.SetErrorMessage(this.formValidator, \"Please correct the following:\");");
			sw.WriteLine("			this.formValidator.HostingForm = this;");
			sw.WriteLine("			this.validationSummary.SetShowSummary(this.formValidator, true);");
						
			sw.WriteLine("			//");
			sw.WriteLine("			// btnOk");
			sw.WriteLine("			//");
			
			sw.WriteLine("			this.btnOk.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);");
			sw.Write("			this.btnOk.Location = new System.Drawing.Point(");
			// The buttons sit right-aligned in one row at the current y. The form width is
			// labelWidth + controlWidth + 24, which is 320 for 100 and 196; each button slot is 75
			// + 8 = 83, so OK is at 320 - 249 = 71, Cancel at 154 and Apply at 237.
			sw.Write((labelWidth + controlWidth + 24)  - (buttonWidth + buttonPadding) * 3);
			sw.Write(", ");
			sw.Write(currentY);
			sw.WriteLine(");");
			sw.WriteLine("			this.btnOk.Name = \"btnOk\";");
			sw.Write("			this.btnOk.TabIndex = ");
			sw.Write(tabIndex++);
			sw.WriteLine(";");
			sw.WriteLine("			this.btnOk.Text = \"OK\";");
			sw.WriteLine("			//");
			sw.WriteLine("			// btnCancel");
			sw.WriteLine("			//");
			
			sw.WriteLine("			this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);");
			sw.Write("			this.btnCancel.Location = new System.Drawing.Point(");			
			sw.Write((labelWidth + controlWidth + 24) - (buttonWidth + buttonPadding) * 2);
			sw.Write(", ");
			sw.Write(currentY);
			sw.WriteLine(");");
			sw.WriteLine("			this.btnCancel.Name = \"btnCancel\";");
			sw.Write("			this.btnCancel.TabIndex = ");
			sw.Write(tabIndex++);
			sw.WriteLine(";");
			sw.WriteLine("			this.btnCancel.Text = \"Cancel\";");
			sw.WriteLine("			//");
			sw.WriteLine("			// btnApply");
			sw.WriteLine("			//");
		
			sw.WriteLine("			this.btnApply.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right); ");
			
			//No need to have it enabled by default since they already have accept and cancel.
			sw.WriteLine("			this.btnApply.Enabled = false;");			
			
			sw.Write("			this.btnApply.Location = new System.Drawing.Point(");
			sw.Write((labelWidth + controlWidth + 24) - (buttonWidth + buttonPadding));
			sw.Write(", ");
			sw.Write(currentY);
			sw.WriteLine(");");
			
			sw.WriteLine("			this.btnApply.Name = \"btnApply\";");
			sw.Write("			this.btnApply.TabIndex = ");
			sw.Write(tabIndex++);
			sw.WriteLine(";");
			sw.WriteLine("			this.btnApply.Text = \"&Apply\";");
			// The button row takes one more 24-pixel step; with three visible columns the buttons
			// are at 80 and currentY becomes 104.
			currentY += textBoxSkip;

			//
			// MAIN FORM PROPERTIES
			//
						
			sw.WriteLine("			//");
			sw.Write("			// "); 
			sw.WriteLine(form.AddEditClassName);
			sw.WriteLine("			//");
			sw.WriteLine("			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);");
			// The client height is currentY + 8, which is 112 in the three-column example.
			sw.Write("			this.ClientSize = new System.Drawing.Size(");
			sw.Write((labelWidth + controlWidth + 24));
			sw.Write(", ");
			sw.Write((currentY + 8));
			sw.WriteLine(");");
			// The minimum size uses the same width but a height of currentY + 38, which is 142 in
			// the three-column example.
			sw.Write("			this.MinimumSize = new System.Drawing.Size(");
			sw.Write((labelWidth + controlWidth + 24));
			sw.Write(", ");
			sw.Write((currentY + 38));
			sw.WriteLine(");");
			
			//Add all the controls to the form
			foreach (TableColumn col in model.Table.Columns ) {
				// Controls are added in column order, using the same branch order as the
				// declarations; only the label and the input control are added here, not the
				// validators.
				if (!col.IsHidden) {
					sw.Write("			this.Controls.Add(this.lbl");
					sw.Write(col.CodePropertyName);
					sw.WriteLine(");");
					dataType = col.LanguageDataType;
					if(col.Lookup != null) {
						sw.Write("			this.Controls.Add(this.cb");
						sw.Write(col.CodePropertyName);
						sw.WriteLine(");");
						
					} else if( DotNetHelper.IsBooleanType(dataType) ) { 
						sw.Write("			this.Controls.Add(this.cb");
						sw.Write(col.CodePropertyName);
						sw.WriteLine(");");
					}  else if ( DotNetHelper.IsDateType(dataType)) {
						if(DotNetHelper.IsIRazorNullableType(dataType) ) {
							sw.Write("			this.Controls.Add(this.ndtp");
							sw.Write(col.CodePropertyName);
							sw.WriteLine(");");
						} else { //Not nullable date
							sw.Write("			this.Controls.Add(this.dtp");
							sw.Write(col.CodePropertyName);
							sw.WriteLine(");");
						}
					} else {
						sw.Write("			this.Controls.Add(this.tb");
						sw.Write(col.CodePropertyName);
						sw.WriteLine(");");
						sizeType = DotNetHelper.getCompareValidatorTypeForType(dataType, model.ProgrammingLanguage);
					}
				}
			}
						
			// Enter activates OK; the generated form sets no CancelButton.
			sw.WriteLine("			this.AcceptButton = this.btnOk;");			
			sw.WriteLine("			this.Controls.Add(this.btnApply);");
			sw.WriteLine("			this.Controls.Add(this.btnCancel);");
			sw.WriteLine("			this.Controls.Add(this.btnOk);");
			sw.WriteLine("			this.MaximizeBox = false;");
			sw.WriteLine("			this.MinimizeBox = false;");			
			sw.Write("			this.Name = \"");
			sw.Write(form.AddEditClassName);
			sw.WriteLine("\";");
			sw.WriteLine(
				"			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;");
			sw.Write("			this.Text = \"");
			sw.Write(NameHelper.convertCodeNameToDisplayLabelName(form.AddEditClassName));
			sw.WriteLine("\";");
			
			// Ends initialization for the same validators that got BeginInit, under identical
			// conditions.
			foreach (TableColumn col in model.Table.Columns ) {
				if (!col.IsHidden) {
					dataType = col.LanguageDataType;
					if (col.IsRequired && !DotNetHelper.IsBooleanType(dataType)) {
						if (!DotNetHelper.IsDateType(dataType) || 
							DotNetHelper.IsIRazorNullableType(dataType)) {
							
							sw.Write("			((System.ComponentModel.ISupportInitialize)(this.req");
							sw.Write(col.CodePropertyName);
							sw.WriteLine(")).EndInit();");
						}
					}					
					sizeType = DotNetHelper.getCompareValidatorTypeForType(dataType, model.ProgrammingLanguage);
					if (sizeType != null && col.Lookup == null) {
						if (!DotNetHelper.IsDateType(dataType) || 
							DotNetHelper.IsIRazorNullableType(dataType)) {
							
							sw.Write("			((System.ComponentModel.ISupportInitialize)(this.cmp");
							sw.Write(col.CodePropertyName);
							sw.WriteLine(")).EndInit();");
						}
					}
				}
			}	
			
			sw.WriteLine("			((System.ComponentModel.ISupportInitialize)(this.formValidator)).EndInit();");
			// ResumeLayout(false) ends the SuspendLayout above without forcing an immediate
			// layout.
			sw.WriteLine("			this.ResumeLayout(false);");
			sw.WriteLine("");
			sw.WriteLine("		}");
			sw.WriteLine("		#endregion");
			sw.WriteLine("");
			
			// Public accessors for the three buttons.
			sw.WriteLine("		public Button GetOk()");
			sw.WriteLine("		{");
			sw.WriteLine("			return btnOk;");
			sw.WriteLine("		}");
			sw.WriteLine("");
			
			sw.WriteLine("		public Button GetApply()");
			sw.WriteLine("		{");
			sw.WriteLine("			return btnApply;");
			sw.WriteLine("		}");
			sw.WriteLine("");
			
			sw.WriteLine("		public Button GetCancel()");
			sw.WriteLine("		{");
			sw.WriteLine("			return btnCancel;");
			sw.WriteLine("		}");
			sw.WriteLine("");
			
			// The generated CancelChanges rolls back the edit through IEditableObject; in add mode
			// the field is null, the is test fails and nothing happens.
			sw.WriteLine("		public void CancelChanges()");
			sw.WriteLine("		{");
			sw.Write("			if (");
			sw.Write(model.InstanceVariableName);
			sw.WriteLine(" is IEditableObject)");
			sw.WriteLine("			{");
			sw.Write("				((IEditableObject)");
			sw.Write(model.InstanceVariableName);
			sw.WriteLine(").CancelEdit();");
			sw.WriteLine("			}");
			sw.WriteLine("		}");
			sw.WriteLine("");
			
	
			// The generated SaveChanges validates, copies the controls into a record, adds or
			// updates it through the DAO and returns true. Failed validation returns false without
			// touching the record, and any exception is shown in a dialog and also returns false.
			sw.WriteLine("		public bool SaveChanges()");
			sw.WriteLine("		{");
			sw.WriteLine(
"			DatabaseManager dbManager = new DatabaseManager();			");
			sw.WriteLine("");
			sw.WriteLine("			try");
			sw.WriteLine("			{");
			sw.WriteLine("				formValidator.Validate();");
			sw.WriteLine("				if (formValidator.IsValid) ");
			sw.WriteLine("				{");
			sw.WriteLine("					//Ensure an edit transaction has begun prior to obtaining values from controls");
			// A previous successful save ended the edit with the EndEdit below, so this call opens
			// a new edit before the controls are read again.
			sw.Write("					if (");
			sw.Write(model.InstanceVariableName);
			sw.WriteLine(" is IEditableObject)");
			sw.WriteLine("					{");
			sw.Write("						((IEditableObject)");
			sw.Write(model.InstanceVariableName);
			sw.WriteLine(").BeginEdit();");
			sw.WriteLine("					}");
			sw.WriteLine("");
			sw.Write("					");
			sw.Write(model.ClassName);
			sw.Write(" updated");
			sw.Write(model.ClassName);
			sw.WriteLine(";");
			sw.WriteLine("");
			// A DAO is created for each save, on the same dbManager that the generated finally
			// closes.
			sw.Write("					");
			sw.Write(dao.ClassName);
			sw.Write(" ");
			sw.Write(dao.InstanceVariableName);
			sw.Write(" = new ");
			sw.Write(dao.ClassName);
			sw.WriteLine("(dbManager);");
			sw.WriteLine("");
			// In add mode a new record is filled from the controls and added; addMode is then
			// cleared, so the next save updates the object just added.
			sw.WriteLine("					if (addMode)");
			sw.WriteLine("					{");
			sw.Write("						//Create a new ");
			sw.WriteLine(model.ClassName);
			sw.Write("						updated");
			sw.Write(model.ClassName);
			sw.Write(" = Get");
			sw.Write(model.ClassName);
			sw.Write("FromControls(new ");
			sw.Write(model.ClassName);
			sw.WriteLine("());");
			sw.Write("						");
			sw.Write(dao.InstanceVariableName);
			sw.Write(".Add");
			sw.Write(model.ClassName);
			sw.Write("(updated");
			sw.Write(model.ClassName);
			sw.WriteLine(");");
			sw.WriteLine("						//Set addMode to false in case only apply is clicked.");
			sw.WriteLine("						addMode = false;");
			sw.WriteLine("					}");
			sw.WriteLine("					else");
			sw.WriteLine("					{");
			sw.Write("						//Update existing ");
			sw.WriteLine(model.ClassName);
			sw.Write("						updated");
			sw.Write(model.ClassName);
			sw.Write(" = Get");
			sw.Write(model.ClassName);
			sw.Write("FromControls(");
			sw.Write(model.InstanceVariableName);
			sw.WriteLine(");");
			// When keys may change, the update call also receives the Original value of every
			// primary key column, in column order.
			if (dao.IsPrimaryKeyUpdated) {	
				StringBuilder additionalParams = new StringBuilder();
				foreach (TableColumn col in model.Table.Columns ) {
					if (col.IsPrimaryKeyField) {
						dataType = col.LanguageDataType;					
						// For key columns with variable names id and code, this builds ",
						// idOriginal, codeOriginal", and the call becomes Update...(updated...,
						// idOriginal, codeOriginal).
						additionalParams.Append(", ");
						additionalParams.Append(col.CodeVariableName);
						additionalParams.Append("Original");
					}
				}				
				sw.Write("						");
				sw.Write(dao.InstanceVariableName);
				sw.Write(".Update");
				sw.Write(model.ClassName);
				sw.Write("(updated");
				sw.Write(model.ClassName +
					additionalParams.ToString());
				sw.WriteLine(");");
			} else {
				sw.Write("						");
				sw.Write(dao.InstanceVariableName);
				sw.Write(".Update");
				sw.Write(model.ClassName);
				sw.Write("(updated");
				sw.Write(model.ClassName);
				sw.WriteLine(");");
			}
			sw.WriteLine("					}");
			sw.WriteLine("");
			sw.Write("					//If ");
			sw.Write(model.InstanceVariableName);
			sw.Write(" is sucessfully added or updated set the new ");
			sw.Write(model.InstanceVariableName);
			sw.WriteLine(" to the instance member.");
			// The saved object becomes the instance field, which the static Show methods return
			// after the dialog closes.
			sw.Write("					");
			sw.Write(model.InstanceVariableName);
			sw.Write(" = updated");
			sw.Write(model.ClassName);
			sw.WriteLine(";");
			// After a save the Original fields take the current key values, so the next update
			// receives the keys as just saved.
			foreach (TableColumn col in model.Table.Columns ) {
				if (col.IsPrimaryKeyField && dao.IsPrimaryKeyUpdated) {
					//Store the new original primary key value
					sw.Write("					");
					sw.Write(col.CodeVariableName);
					sw.Write("Original = ");
					sw.Write(model.InstanceVariableName);
					sw.Write(".");
					sw.Write(col.CodePropertyName);										
					sw.WriteLine(";");
				}
			}
			// EndEdit closes the edit begun in the constructor or at the top of SaveChanges.
			sw.Write("					if (");
			sw.Write(model.InstanceVariableName);
			sw.WriteLine(" is IEditableObject)");
			sw.WriteLine("					{");
			sw.Write("						((IEditableObject)");
			sw.Write(model.InstanceVariableName);
			sw.WriteLine(").EndEdit();");
			sw.WriteLine("					}");
			sw.WriteLine("");
			sw.WriteLine("					return true;");
			sw.WriteLine("				} else {");
			sw.WriteLine("					 // If not valid");
			sw.WriteLine("					return false;");
			sw.WriteLine("				}");
			sw.WriteLine("			}");
			// Any exception from validation, from reading the controls or from the DAO is shown
			// through ExceptionDialogBox and reported to the caller as false.
			sw.WriteLine("			catch (Exception ex)");
			sw.WriteLine("			{");
			sw.Write("				ExceptionDialogBox.ShowExceptionDialog(ex, \"Error Saving ");
			sw.Write(NameHelper.convertCodeNameToDisplayLabelName(model.ClassName));
			sw.WriteLine("\");");
			sw.WriteLine("				return false;");
			sw.WriteLine("			}");
			// The connection is closed on every path, including a failed validation that never
			// reached the DAO.
			sw.WriteLine("			finally");
			sw.WriteLine("			{");
			sw.WriteLine("				dbManager.CloseConnection();");
			sw.WriteLine("			}");
			sw.WriteLine("		}");
			sw.WriteLine("");

			// The Custom Code section comes at the end of the class body, after all generated
			// members.
			sw.WriteLine(SourceCutter.FileHelper.WriteUserCodeSection(
				"Custom Code", model.ProgrammingLanguage, app));
			
			//
			// END CLASS AND NAMESPACE
			//
			sw.WriteLine("	}");
			// Matches the opening condition, so the namespace brace is closed only when one was
			// opened.
			if (project.DefaultNamespace != null || form.AddEditNamespace != null) {
				sw.WriteLine("}");
			}
		}
		finally {
			 // Closing flushes the buffered output to the file and releases it, even when
			 // generation throws.
			 sw.Close(); 
		}
	}
}
