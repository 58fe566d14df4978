/*
 * Writes the C# source of a Windows Forms list screen for one model: a form class whose
 * ValidatedDataGrid shows the rows a data-access class lists, with optional New, View, Edit and
 * Delete buttons. The single method writes the output file from top to bottom: using directives,
 * the namespace and class header, fields, a designer-style InitializeComponent, LoadTable, the
 * grid table style method and the event handlers. User-written regions are read from the old file
 * before it is overwritten and are written back at three fixed points. The form's Include flags
 * and dao.IsPrimaryKeyUpdated are tested again in each section, so a control or field declared in
 * one section is also created, placed and wired in the others.
 */
using System;
using System.Collections.Generic;
using SourceCutter.Models;
using SourceCutter.Generators;
using SourceCutter;
using System.IO;
using System.Collections;

/// <summary>
/// Keeps no fields of its own. Everything it writes comes from the method arguments, plus the
/// user-code sections that the method stores on app for the duration of the call.
/// </summary>
public class WindowsFormListGenerator : IFormUserInterfaceCodeGenerator {
    /// <summary>
    /// The output is produced in one pass with no buffering, so the order of the Write calls is
    /// exactly the order of the generated source. model supplies the table columns and class names,
    /// dao the data-access class and whether keys may change, form the list class name and feature
    /// flags, project the default namespace, and app carries the preserved user code between the
    /// read step and the write steps.
    /// </summary>
    public void generateCode(ModelParams model, DaoParams dao, FormParams form, String outputFilePath, SourceCutterProject project, SourceCutterApplication app) {
        // This must run before the StreamWriter below opens the path, because opening it truncates
        // the file. The sections are stored on app so that each later WriteUserCodeSection call
        // can take the matching region back out by its title.
        app.ExistingUserCodeSections =FileHelper.GetUserCodeSections (outputFilePath, model.ProgrammingLanguage);
        // This overwrites outputFilePath. The only content carried over from the old file is what
        // GetUserCodeSections above collected into app.ExistingUserCodeSections.
        StreamWriter fs = new StreamWriter(outputFilePath);
        // The finally block closes the writer even when reading a model property throws partway
        // through. In that case the file is left holding whatever had been written so far.
        try {
            // Stays null unless dao.IsPrimaryKeyUpdated is set and the table has primary-key
            // columns. When it is filled, it becomes the comma-separated key argument list that
            // the generated Update and Delete calls pass to the data-access class.
            String keys = null;
            // Fixed imports that every generated list form gets. The grid, validation-exception,
            // SQL and common helpers come from the IxlaZo namespaces named here.
            fs.WriteLine("using System;");
            fs.WriteLine("using System.Drawing;");
            fs.WriteLine("using System.Collections;");
            fs.WriteLine("using System.ComponentModel;");
            fs.WriteLine("using System.Windows.Forms;");
            fs.WriteLine("using IxlaZo.Grid;");
            fs.WriteLine("using IxlaZo.Exceptions;");
            fs.WriteLine("using IxlaZo.Sql;");
            fs.WriteLine("using IxlaZo.Common;");

            //Track uniqueness. DB and collection class may be in same namespace
            String referencedNamespace = null;
            // Used as a set, with each key stored as its own value. Hashtable.Add throws on a
            // duplicate key, so every Add below sits behind a ContainsKey check.
            Hashtable referencedNamespaces = new Hashtable();

            // The form's own namespace is only recorded here and no using line is written for it.
            // A later namespace equal to this string is therefore skipped as well.
            referencedNamespace = form.ListNamespace;
            if (referencedNamespace != null)
                referencedNamespaces.Add(referencedNamespace, referencedNamespace);

            // getFullClassName joins the project default namespace with the model's namespace. A
            // null result means no namespace, and no using line is written for it.
            referencedNamespace = NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace, null);
            if (referencedNamespace != null && (!referencedNamespaces.ContainsKey(referencedNamespace))) {
                referencedNamespaces.Add(referencedNamespace, referencedNamespace);

                fs.Write("using ");
                fs.Write(referencedNamespace);
                fs.WriteLine(";");
            }

            // Same pattern for the data-access class namespace. When it equals the model
            // namespace, the set check suppresses a second identical using line.
            referencedNamespace = NameHelper.getFullClassName(project.DefaultNamespace, dao.Namespace, null);
            if (referencedNamespace != null && (!referencedNamespaces.ContainsKey(referencedNamespace))) {
                referencedNamespaces.Add(referencedNamespace, referencedNamespace);

                fs.Write("using ");
                fs.Write(referencedNamespace);
                fs.WriteLine(";");
            }

            // model.CollectionClass is dereferenced unconditionally here, so it must be non-null
            // even when UseStrongCollections is false.
            referencedNamespace = NameHelper.getFullClassName(project.DefaultNamespace, model.CollectionClass.Namespace, null);
            if (referencedNamespace != null && (!referencedNamespaces.ContainsKey(referencedNamespace))) {
                referencedNamespaces.Add(referencedNamespace, referencedNamespace);

                fs.Write("using ");
                fs.Write(referencedNamespace);
                fs.WriteLine(";");
            }
            // model.DictionaryClass is likewise dereferenced directly. Its namespace is imported
            // only when none of the earlier namespaces matched it.
            referencedNamespace = NameHelper.getFullClassName(project.DefaultNamespace, model.DictionaryClass.Namespace, null);
            if (referencedNamespace != null && (!referencedNamespaces.ContainsKey(referencedNamespace))) {
                referencedNamespaces.Add(referencedNamespace, referencedNamespace);

                fs.Write("using ");
                fs.Write(referencedNamespace);
                fs.WriteLine(";");
            }

            // Usercode import section
            fs.WriteLine(FileHelper.WriteUserCodeSection("Custom Imports", model.ProgrammingLanguage, app));
            // Blank line between the imports and the optional namespace block.
            fs.WriteLine("");


            // The namespace block is opened when either part is set. The closing brace near the
            // end tests the same condition, and the two tests must stay identical or the braces
            // will not balance.
            if (project.DefaultNamespace != null || form.ListNamespace != null) {
                fs.Write("namespace ");
                fs.WriteLine(NameHelper.getFullClassName(project.DefaultNamespace, form.ListNamespace, null));
                fs.WriteLine("{");
            }
            // Class header. The generated class derives directly from System.Windows.Forms.Form
            // and is named form.ListClassName.
            fs.WriteLine("	/// <summary>");
            fs.Write("	/// Summary description for ");
            fs.Write(form.ListClassName);
            fs.WriteLine(".");
            fs.WriteLine("	/// </summary>");
            fs.Write("	public class ");
            fs.Write(form.ListClassName);
            fs.WriteLine(" : System.Windows.Forms.Form");
            fs.WriteLine("	{");

            // usercode member variable section
            fs.WriteLine(FileHelper.WriteUserCodeSection("Custom Member Variables", model.ProgrammingLanguage, app));

            // The mapping name must match the runtime type name of whatever is assigned to the
            // grid's DataSource in LoadTable. For example, with strong collections off and
            // ClassName "Customer", the constant becomes "Customer[]", which is the name of the
            // array type built there.
            fs.Write("		private const String DATAGRID_MAPPING_NAME = \"");
            fs.Write(model.UseStrongCollections ? model.CollectionClass.ClassName : model.ClassName + "[]");
            fs.WriteLine("\";");
            fs.WriteLine("		");
            // firstKey decides whether a ", " separator goes in front of the next key expression.
            // declaredLookupFields keeps a lookup collection field from being declared twice when
            // two columns share one lookup.
            bool firstKey = true;
            Hashtable declaredLookupFields = new Hashtable();
	        /**
	         * Generate the member variables holding the original primary keys
	         * and the collections for the lookup columns.
	         */
            foreach (TableColumn field in model.Table.Columns) {
                // For each key column, the generated Hashtable maps a row object to its key value
                // as it was loaded or last saved. Update and Delete can then address the database
                // row by its old key after the user has changed the key in the grid.
                if (field.IsPrimaryKeyField && dao.IsPrimaryKeyUpdated) {
                    String dataType = field.LanguageDataType;
                    fs.Write("		private Hashtable original");
                    fs.Write(field.CodePropertyName);
                    fs.WriteLine(" = new Hashtable();");

                    // Concatenating a null string gives "", so the first key contributes only its
                    // converted expression. For key columns A then B, keys becomes
                    // conv(originalA[inst]) followed by ", conv(originalB[inst])". The expression
                    // names model.InstanceVariableName, so it compiles only where a local of that
                    // name exists, as it does in the generated RowChanging and RowDeleting
                    // handlers.
                    keys = keys + (firstKey ? "" : ", ") + DotNetHelper.ConvertValueType(dataType, "original" + field.CodePropertyName + "[" + model.InstanceVariableName + "]");
                    firstKey = false;
                }

                // Declares one form-level field per distinct lookup collection, keyed by its
                // instance variable name. LoadTable fills it, and getDataGridTableStyle uses it as
                // the combo-box DataSource. Its type is the lookup's collection class when that
                // model uses strong collections, and ICollection otherwise.
                if (field.Lookup != null && !declaredLookupFields.ContainsKey(field.Lookup.Model.CollectionClass.InstanceVariableName)) {
                    declaredLookupFields.Add(field.Lookup.Model.CollectionClass.InstanceVariableName, field.Lookup.Model.CollectionClass.InstanceVariableName);
                    fs.Write("		private ");
                    fs.Write(field.Lookup.Model.UseStrongCollections ? field.Lookup.Model.CollectionClass.ClassName : "ICollection");
                    fs.Write(" ");
                    fs.Write(field.Lookup.Model.CollectionClass.InstanceVariableName);
                    fs.WriteLine(";");
                }

            }


	        /*
             * Create the validators
             */
            foreach (TableColumn field in model.Table.Columns) {
                // Declares validator fields. The same filter, which skips boolean types and uses
                // IsRequired for req and a non-null compare type for cmp, is repeated in the
                // construction, BeginInit, property and EndInit passes. All five loops have to
                // change together, or the generated code will refer to fields that do not exist.
                String dataType = field.LanguageDataType;
                {
                    //No validation for boolean
                    if (!DotNetHelper.IsBooleanType(dataType)) {

                        if (field.IsRequired) {
                            fs.Write("		private IxlaZo.Validation.RequiredFieldValidator req");
                            fs.Write(field.CodePropertyName);
                            fs.WriteLine(";");
                        }

                        // A null result means no type check applies to this data type. Otherwise
                        // the string is used as a member name of ValidationDataType, and later
                        // code compares it against "Integer" and "Double".
                        String typeToCheck = DotNetHelper.getCompareValidatorTypeForType(dataType, model.ProgrammingLanguage);
                        if (typeToCheck != null) {
                            fs.Write("		private IxlaZo.Validation.CompareValidator cmp");
                            fs.Write(field.CodePropertyName);
                            fs.WriteLine(";");
                        }
                    }
                }
            }
            // The grid field is named "dg" plus the plural class name. Every later reference to
            // the grid rebuilds that name the same way, including the event handler names.
            fs.Write("		private IxlaZo.Grid.ValidatedDataGrid dg");
            fs.Write(model.ClassNamePlural);
            fs.WriteLine(";");
            fs.WriteLine("		private System.Windows.Forms.Button btnClose;");
            // btnClose is always declared. The other four buttons follow their form flags, and the
            // same flags guard their construction, placement, Controls.Add calls and handlers.
            if (form.IncludeEdit)
                fs.WriteLine("		private System.Windows.Forms.Button btnEdit;");
            if (form.IncludeAdd)
                fs.WriteLine("		private System.Windows.Forms.Button btnNew;");
            if (form.IncludeDelete)
                fs.WriteLine("		private System.Windows.Forms.Button btnDelete;");
            if (form.IncludeReadOnly)
                fs.WriteLine("		private System.Windows.Forms.Button btnView;");
            fs.WriteLine("	");

            fs.WriteLine("		/// <summary>");
            fs.WriteLine("		/// Required designer variable.");
            fs.WriteLine("		/// </summary>");
            // The standard designer components container. The generated Dispose disposes it when
            // it is non-null.
            fs.WriteLine("		private System.ComponentModel.Container components = null;");
            fs.WriteLine("");
            // The constructor runs InitializeComponent before Init. Init loads the data into the
            // grid, so the grid and its validators have to exist first.
            fs.Write("		public ");
            fs.Write(form.ListClassName);
            fs.WriteLine("()");
            fs.WriteLine("		{");
            fs.WriteLine("			//");
            fs.WriteLine("			// Required for Windows Form Designer support");
            fs.WriteLine("			//");
            fs.WriteLine("			InitializeComponent();");
            fs.WriteLine("");
            fs.WriteLine("			Init();");
            fs.WriteLine("		}");
            fs.WriteLine("");
            fs.WriteLine("		/// <summary>");
            fs.WriteLine("		/// Clean up any resources being used.");
            fs.WriteLine("		/// </summary>");
            // Standard Form disposal pattern. Only the components container is released
            // explicitly, and the base class handles the controls.
            fs.WriteLine("		protected override void Dispose( bool disposing )");
            fs.WriteLine("		{");
            fs.WriteLine("			if( disposing )");
            fs.WriteLine("			{");
            fs.WriteLine("				if(components != null)");
            fs.WriteLine("				{");
            fs.WriteLine("					components.Dispose();");
            fs.WriteLine("				}");
            fs.WriteLine("			}");
            fs.WriteLine("			base.Dispose( disposing );");
            fs.WriteLine("		}");
            fs.WriteLine("");
            // The region mirrors the Visual Studio designer layout so that the generated form can
            // be opened in the designer.
            fs.WriteLine("		#region Windows Form Designer generated code");
            fs.WriteLine("		/// <summary>");
            fs.WriteLine("		/// Required method for Designer support - do not modify");
            fs.WriteLine("		/// the contents of this method with the code editor.");
            fs.WriteLine("		/// </summary>");
            fs.WriteLine("		private void InitializeComponent()");
            fs.WriteLine("		{");
            
            
            // First designer pass: constructs the validator objects whose fields were declared
            // above, using the same per-column filter.
            foreach (TableColumn field in model.Table.Columns) {
                String dataType = field.LanguageDataType;
                {
                    //No validation for boolean
                    if (!DotNetHelper.IsBooleanType(dataType)) {

                        if (field.IsRequired) {
                            fs.Write("			this.req");
                            fs.Write(field.CodePropertyName);
                            fs.WriteLine(" = new IxlaZo.Validation.RequiredFieldValidator();");
                        }
                        String typeToCheck = DotNetHelper.getCompareValidatorTypeForType(dataType, model.ProgrammingLanguage);
                        if (typeToCheck != null)
                        {

                            fs.Write("			this.cmp");
                            fs.Write(field.CodePropertyName);
                            fs.WriteLine(" = new IxlaZo.Validation.CompareValidator();");
                        }   
                    }
                }
            }
            // Constructs the grid and the buttons. Buttons are created only for the enabled
            // features, which matches their field declarations.
            fs.Write("			this.dg");
            fs.Write(model.ClassNamePlural);
            fs.WriteLine(" = new IxlaZo.Grid.ValidatedDataGrid();");
            fs.WriteLine("			this.btnClose = new System.Windows.Forms.Button();");
            if (form.IncludeEdit)
                fs.WriteLine("			this.btnEdit = new System.Windows.Forms.Button();");
            if (form.IncludeAdd)
                fs.WriteLine("			this.btnNew = new System.Windows.Forms.Button();");
            if (form.IncludeDelete)
                fs.WriteLine("			this.btnDelete = new System.Windows.Forms.Button();");
            if (form.IncludeReadOnly)
                fs.WriteLine("			this.btnView = new System.Windows.Forms.Button();");
            // BeginInit is called on each validator through ISupportInitialize. The loop after the
            // form properties calls EndInit on exactly the same set, so both filters must match.
            foreach (TableColumn field in model.Table.Columns) {
                String dataType = field.LanguageDataType;
                {
                    //No validation for boolean
                    if (!DotNetHelper.IsBooleanType(dataType)) {

                        if (field.IsRequired) {
                            fs.Write("			((System.ComponentModel.ISupportInitialize)(this.req");
                            fs.Write(field.CodePropertyName);
                            fs.WriteLine(")).BeginInit();");
                        }
                        String typeToCheck = DotNetHelper.getCompareValidatorTypeForType(dataType, model.ProgrammingLanguage);
                        if (typeToCheck != null) {
                            fs.Write("			((System.ComponentModel.ISupportInitialize)(this.cmp");
                            fs.Write(field.CodePropertyName);
                            fs.WriteLine(")).BeginInit();");
                        }
                    }
                }
            }
            // The grid is put into initialization mode last, and its EndInit is written after the
            // validators' EndInit calls.
            fs.Write("			((System.ComponentModel.ISupportInitialize)(this.dg");
            fs.Write(model.ClassNamePlural);
            fs.WriteLine(")).BeginInit();");

            // Suspends layout while control properties are set. It pairs with the
            // ResumeLayout(false) written just before InitializeComponent closes.
            fs.WriteLine("			this.SuspendLayout();");
            foreach (TableColumn field in model.Table.Columns) {
                String dataType = field.LanguageDataType;
                {
                    //No validation for boolean
                    if (!DotNetHelper.IsBooleanType(dataType)) {
                        // A required validator gets the message "<DisplayLabel> is required" and
                        // an IconPadding of -15, which pulls its error icon 15 pixels back toward
                        // the cell.
                        if (field.IsRequired) {
                            fs.WriteLine("			//");
                            fs.Write("			// req");
                            fs.WriteLine(field.CodePropertyName);
                            fs.WriteLine("			// ");
                            fs.Write("			this.req");
                            fs.Write(field.CodePropertyName);
                            fs.Write(".ErrorMessage = \"");
                            fs.Write(field.DisplayLabel);
                            fs.WriteLine(" is required\";");
                            fs.Write("			this.req");
                            fs.Write(field.CodePropertyName);
                            fs.WriteLine(".IconPadding = -15;");
                        }
                        // Configures the compare validator. Its Type is the ValidationDataType
                        // member named by typeToCheck, and its Operator is DataTypeCheck, so it
                        // checks only that the text parses as that type.
                        String typeToCheck = DotNetHelper.getCompareValidatorTypeForType(dataType, model.ProgrammingLanguage);
                        if (typeToCheck != null) {
                            fs.WriteLine("			//");
                            fs.Write("			// cmp");
                            fs.WriteLine(field.CodePropertyName);
                            fs.WriteLine("			// ");
                            fs.Write("			this.cmp");
                            fs.Write(field.CodePropertyName);
                            fs.Write(".ErrorMessage = \"");
                            fs.Write(field.DisplayLabel);
                            fs.Write(" must be ");
                            // Picks the article for the message. With DisplayLabel "Quantity",
                            // "Integer" gives "Quantity must be an Integer", and "Double" gives
                            // "Quantity must be a Double".
                            fs.Write(typeToCheck == "Integer" ? "an " + typeToCheck : "a " + typeToCheck);
                            fs.WriteLine("\";");
                            fs.Write("			this.cmp");
                            fs.Write(field.CodePropertyName);
                            fs.WriteLine(".IconPadding = -15;");
                            fs.Write("			this.cmp");
                            fs.Write(field.CodePropertyName);
                            fs.Write(".Type = IxlaZo.Validation.ValidationDataType.");
                            fs.Write(typeToCheck);
                            fs.WriteLine(";");
                            fs.Write("			this.cmp");
                            fs.Write(field.CodePropertyName);
                            fs.WriteLine(".Operator = IxlaZo.Validation.ValidationCompareOperator.DataTypeCheck;");
                        }
                    }
                }
            }
            // The grid is anchored on all four sides at (8, 8) with a size of 800 by 312, so it
            // stretches as the form is resized. Its TabIndex is 11.
            fs.WriteLine("			//");
            fs.Write("			// dg");
            fs.WriteLine(model.ClassNamePlural);
            fs.WriteLine("			//");
            fs.Write("			this.dg");
            fs.Write(model.ClassNamePlural);
            fs.WriteLine(".Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top");
            fs.WriteLine("				| System.Windows.Forms.AnchorStyles.Bottom)");
            fs.WriteLine("				| System.Windows.Forms.AnchorStyles.Left)");
            fs.WriteLine("				| System.Windows.Forms.AnchorStyles.Right)));");
            fs.Write("			this.dg");
            fs.Write(model.ClassNamePlural);
            fs.Write(".CaptionText = \"");
            // The caption is the plural class name converted to a display label. The form title
            // further down uses the same text.
            fs.Write(NameHelper.convertCodeNameToDisplayLabelName(model.ClassNamePlural));
            fs.WriteLine("\";");
            fs.Write("			this.dg");
            fs.Write(model.ClassNamePlural);
            fs.WriteLine(".DataMember = \"\";");
            fs.Write("			this.dg");
            fs.Write(model.ClassNamePlural);
            fs.WriteLine(".HeaderForeColor = System.Drawing.SystemColors.ControlText;");
            fs.Write("			this.dg");
            fs.Write(model.ClassNamePlural);
            fs.WriteLine(".Location = new System.Drawing.Point(8, 8);");
            fs.Write("			this.dg");
            fs.Write(model.ClassNamePlural);
            fs.Write(".Name = \"dg");
            fs.Write(model.ClassNamePlural);
            fs.WriteLine("\";");
            fs.Write("			this.dg");
            fs.Write(model.ClassNamePlural);
            fs.WriteLine(".Size = new System.Drawing.Size(800, 312);");
            fs.Write("			this.dg");
            fs.Write(model.ClassNamePlural);
            fs.WriteLine(".TabIndex = 11;");
            fs.WriteLine("			//");
            fs.WriteLine("			// btnClose");
            fs.WriteLine("			//");
            // Close is anchored bottom-right at (728, 328), so it stays in the lower right corner
            // when the form grows. Its click handler is generated unconditionally further down.
            fs.WriteLine("			this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));");
			fs.WriteLine("			this.btnClose.Location = new System.Drawing.Point(728, 328);");
            fs.WriteLine("			this.btnClose.Name = \"btnClose\";");
            fs.WriteLine("			this.btnClose.TabIndex = 12;");
            fs.WriteLine("			this.btnClose.Text = \"&Close\";");
			fs.WriteLine("			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);");

			int xOffset = 8;	//display the add/del/update buttons starting at x=8
			int xIncrement = 80;//put the next button 80px to the right of the previous one
			// Buttons are placed left to right in the order New, View, Edit, Delete, and only the
			// enabled ones take a slot. With only New and Edit enabled, New sits at x=8 and Edit
			// at x=88. With all four, they sit at 8, 88, 168 and 248. The TabIndex values (16, 18,
			// 15, 17) do not follow this visual order.
			if (form.IncludeAdd)
			{
				fs.WriteLine("			//");
				fs.WriteLine("			// btnNew");
				fs.WriteLine("			//");
				fs.WriteLine("			this.btnNew.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));");
				fs.Write("			this.btnNew.Location = new System.Drawing.Point(");
				fs.Write(xOffset);
				fs.WriteLine(", 328);");
				fs.WriteLine("			this.btnNew.Name = \"btnNew\";");
				fs.WriteLine("			this.btnNew.TabIndex = 16;");
				fs.WriteLine("			this.btnNew.Text = \"&New...\";");
				fs.WriteLine("			this.btnNew.Click += new System.EventHandler(this.btnNew_Click);");
				xOffset += xIncrement;
			}
			// View takes the next free slot after New. With New disabled it moves to x=8.
			if (form.IncludeReadOnly)
			{
				fs.WriteLine("			//");
				fs.WriteLine("			// btnView");
				fs.WriteLine("			//");
				fs.WriteLine("			this.btnView.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));");
				fs.Write("			this.btnView.Location = new System.Drawing.Point(");
				fs.Write(xOffset);
				fs.WriteLine(", 328);");
				fs.WriteLine("			this.btnView.Name = \"btnView\";");
				fs.WriteLine("			this.btnView.TabIndex = 18;");
				fs.WriteLine("			this.btnView.Text = \"&View...\";");
				fs.WriteLine("			this.btnView.Click += new System.EventHandler(this.btnView_Click);");
				xOffset += xIncrement;
			}
			// Edit follows New and View. Its click handler and the grid's EditItem handler are
			// both generated under the same IncludeEdit flag.
			if (form.IncludeEdit)
			{
				fs.WriteLine("			//");
				fs.WriteLine("			// btnEdit");
				fs.WriteLine("			//");
				fs.WriteLine("			this.btnEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));");
				fs.Write("			this.btnEdit.Location = new System.Drawing.Point(");
				fs.Write(xOffset);
				fs.WriteLine(", 328);");
				fs.WriteLine("			this.btnEdit.Name = \"btnEdit\";");
				fs.WriteLine("			this.btnEdit.TabIndex = 15;");
				fs.WriteLine("			this.btnEdit.Text = \"&Edit...\";");
				fs.WriteLine("			this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);");
				xOffset += xIncrement;
			}
			// Delete always takes the last slot among the enabled buttons, with its own x offset
			// applied in the same way.
			if (form.IncludeDelete)
			{
				fs.WriteLine("			//");
				fs.WriteLine("			// btnDelete");
				fs.WriteLine("			//");
				fs.WriteLine("			this.btnDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));");
				fs.Write("			this.btnDelete.Location = new System.Drawing.Point(");
				fs.Write(xOffset);
				fs.WriteLine(", 328);");
				fs.WriteLine("			this.btnDelete.Name = \"btnDelete\";");
				fs.WriteLine("			this.btnDelete.TabIndex = 17;");
				fs.WriteLine("			this.btnDelete.Text = \"&Delete\";");
				fs.WriteLine("			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);");
				xOffset += xIncrement;
			}
			fs.WriteLine("			// ");
            fs.Write("			// ");
            fs.WriteLine(form.ListClassName);
            fs.WriteLine("			// ");
            // A client width of 816 equals the grid's left margin of 8, plus its width of 800,
            // plus a matching right margin of 8. MinimumSize limits how far the user can shrink
            // the form.
            fs.WriteLine("			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);");
            fs.WriteLine("			this.ClientSize = new System.Drawing.Size(816, 358);");
            fs.WriteLine("			this.MinimumSize = new System.Drawing.Size(424, 168);");
            // Controls are added only for buttons that were constructed. Adding a button that was
            // never created would put a null into the Controls collection.
            fs.WriteLine("			this.Controls.Add(this.btnClose);");
            if (form.IncludeReadOnly)
            	fs.WriteLine("			this.Controls.Add(this.btnView);");
            if (form.IncludeDelete)
				fs.WriteLine("			this.Controls.Add(this.btnDelete);");
            if (form.IncludeAdd)
	            fs.WriteLine("			this.Controls.Add(this.btnNew);");
            if (form.IncludeEdit)
	            fs.WriteLine("			this.Controls.Add(this.btnEdit);");
            fs.Write("			this.Controls.Add(this.dg");
            fs.Write(model.ClassNamePlural);
            fs.WriteLine(");");
            fs.Write("			this.Name = \"");
            fs.Write(form.ListClassName);
            fs.WriteLine("\";");
            // The form opens centered and then maximized, so at startup the anchors decide the
            // final positions rather than the fixed coordinates.
            fs.WriteLine("			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;");
            fs.Write("			this.Text = \"");
            fs.Write(NameHelper.convertCodeNameToDisplayLabelName(model.ClassNamePlural));
            fs.WriteLine("\";");
            fs.WriteLine("			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;");


            // Ends initialization for the same validator set that BeginInit started, in column
            // order, using the identical filter.
            foreach (TableColumn field in model.Table.Columns) {
                String dataType = field.LanguageDataType;
                {
                    //No validation for boolean
                    if (!DotNetHelper.IsBooleanType(dataType)) {

                        if (field.IsRequired) {
                            fs.Write("			((System.ComponentModel.ISupportInitialize)(this.req");
                            fs.Write(field.CodePropertyName);
                            fs.WriteLine(")).EndInit();");
                        }
                        String typeToCheck = DotNetHelper.getCompareValidatorTypeForType(dataType, model.ProgrammingLanguage);
                        if (typeToCheck != null) {
                            fs.Write("			((System.ComponentModel.ISupportInitialize)(this.cmp");
                            fs.Write(field.CodePropertyName);
                            fs.WriteLine(")).EndInit();");
                        }
                    }
                }
            }
            fs.Write("			((System.ComponentModel.ISupportInitialize)(this.dg");
            fs.Write(model.ClassNamePlural);
            fs.WriteLine(")).EndInit();");
            // Resumes layout without forcing an immediate layout pass. The maximized window state
            // triggers one when the form is shown.
            fs.WriteLine("			this.ResumeLayout(false);");
            fs.WriteLine("");
            fs.WriteLine("		}");
            fs.WriteLine("		#endregion");
            fs.WriteLine("");

            // Init only delegates to LoadTable. It is a separate method so that the constructor
            // and any user code have one entry point.
            fs.WriteLine("		private void Init()");
            fs.WriteLine("		{");
            fs.WriteLine("			LoadTable();");
            fs.WriteLine("		}");
            fs.WriteLine("");
            // LoadTable opens one DatabaseManager for all list calls. It declares a local
            // collection variable with the same name as the collection's instance variable, typed
            // the same way as the lookup fields.
            fs.WriteLine("		private void LoadTable()");
            fs.WriteLine("		{");
            fs.WriteLine("			DatabaseManager dbManager = new DatabaseManager();");
            fs.Write("			");
            fs.Write(model.UseStrongCollections ? model.CollectionClass.ClassName : "ICollection");
            fs.Write(" ");
            fs.Write(model.CollectionClass.InstanceVariableName);
            fs.WriteLine(";");
            fs.WriteLine("");
            fs.WriteLine("			try");
            fs.WriteLine("			{");
            // The main data-access object is built on the shared dbManager, so it runs on the same
            // connection that the finally block closes.
            fs.Write("				");
            fs.Write(dao.ClassName);
            fs.Write(" ");
            fs.Write(dao.InstanceVariableName);
            fs.Write(" = new ");
            fs.Write(dao.ClassName);
            fs.WriteLine("(dbManager);");
            // A lookup data-access object is created for each distinct lookup. Two columns with the
            // same lookup share one declaration of the variable.
            Hashtable declaredLookupDaos = new Hashtable();
            foreach (TableColumn field in model.Table.Columns) {
                if (field.Lookup != null && !declaredLookupDaos.ContainsKey(field.Lookup.Dao.InstanceVariableName)) {
                    declaredLookupDaos.Add(field.Lookup.Dao.InstanceVariableName, field.Lookup.Dao.InstanceVariableName);
                    fs.Write("				");
                    fs.Write(field.Lookup.Dao.ClassName);
                    fs.Write(" ");
                    fs.Write(field.Lookup.Dao.InstanceVariableName);
                    fs.Write(" = new ");
                    fs.Write(field.Lookup.Dao.ClassName);
                    fs.WriteLine("(dbManager);");
                }
            }
            fs.WriteLine("");
            // Fills the local collection with the List<Plural> method of the data-access object.
            // Then each lookup column assigns its lookup's list to the form field declared
            // earlier.
            fs.Write("				");
            fs.Write(model.CollectionClass.InstanceVariableName);
            fs.Write(" = ");
            fs.Write(dao.InstanceVariableName);
            fs.Write(".List");
            fs.Write(model.ClassNamePlural);
            fs.WriteLine("();");
            // Unlike the declarations, this loop does not skip repeated lookups, so a lookup
            // shared by two columns is listed once per column. The declaring loop above guarantees
            // the lookup data-access variable exists.
            foreach (TableColumn field in model.Table.Columns) {
                if (field.Lookup != null) {
                    fs.Write("				");
                    fs.Write(field.Lookup.Model.CollectionClass.InstanceVariableName);
                    fs.Write(" = ");
                    fs.Write(field.Lookup.Dao.InstanceVariableName);
                    fs.Write(".List");
                    fs.Write(field.Lookup.Model.ClassNamePlural);
                    fs.WriteLine("();");
                }
            }
            // The connection is closed in finally whether or not a list call throws. Everything
            // after this point works only on the objects already in memory.
            fs.WriteLine("			}");
            fs.WriteLine("			finally");
            fs.WriteLine("			{");
            fs.WriteLine("				dbManager.CloseConnection();");
            fs.WriteLine("			}");
            // Snapshots the loaded key of every row into the original<Key> tables. This runs
            // before the grid is bound, so the stored keys reflect the database values and not the
            // user's edits.
            if (dao.IsPrimaryKeyUpdated) {
                fs.WriteLine("");
                fs.Write("			foreach (");
                fs.Write(model.ClassName);
                fs.Write(" next");
                fs.Write(model.ClassName);
                fs.Write(" in ");
                fs.Write(model.CollectionClass.InstanceVariableName);
                fs.WriteLine(")");
                fs.WriteLine("			{");
                foreach (TableColumn field in model.Table.Columns) {
                    if (field.IsPrimaryKeyField) {
                        fs.Write("				original");
                        fs.Write(field.CodePropertyName);
                        fs.Write(".Add(next");
                        fs.Write(model.ClassName);
                        fs.Write(", " + "next");
                        fs.Write(model.ClassName);
                        fs.Write(".");
                        fs.Write(field.CodePropertyName);
                        fs.WriteLine(");");
                    }
                }
                fs.WriteLine("			}");
            }
            // Existing table styles are cleared before the one from getDataGridTableStyle is
            // added. That method reads the lookup fields, so it must be called after they were
            // filled above.
            fs.WriteLine("");
            fs.Write("			dg");
            fs.Write(model.ClassNamePlural);
            fs.WriteLine(".TableStyles.Clear();");
            fs.Write("			dg");
            fs.Write(model.ClassNamePlural);
            fs.WriteLine(".TableStyles.Add(getDataGridTableStyle());");
            if (model.UseStrongCollections) { //ArrayLists aren't strong enough
                fs.Write("			dg");
                fs.Write(model.ClassNamePlural);
                fs.Write(".DataSource = ");
                fs.Write(model.CollectionClass.InstanceVariableName);
                fs.WriteLine(";");
            } else {
                // A weakly typed collection is copied into a ClassName[] array. The array's type
                // name matches DATAGRID_MAPPING_NAME, which lets the table style apply. For
                // ClassName "Customer", the DataSource becomes a Customer[].
                fs.Write("			dg");
                fs.Write(model.ClassNamePlural);
                fs.Write(".DataSource = (");
                fs.Write(model.ClassName);
                fs.Write("[])new ArrayList(");
                fs.Write(model.CollectionClass.InstanceVariableName);
                fs.Write(").ToArray(typeof(");
                fs.Write(model.ClassName);
                fs.WriteLine("));");
            }
            fs.WriteLine("");
            // RowChanging is wired when either add or edit is enabled, which is the same condition
            // that generates its handler further down.
            if (form.IncludeEdit || form.IncludeAdd) {
                fs.Write("			dg");
                fs.Write(model.ClassNamePlural);
                fs.Write(".RowChanging += new RowChangingEventHandler(dg");
                fs.Write(model.ClassNamePlural);
                fs.WriteLine("_RowChanging);");
            }
            // Without delete, the grid hides its delete menu and ignores the Delete key, so rows
            // cannot be removed from the grid at all.
            if (form.IncludeDelete) {
                fs.Write("			dg");
                fs.Write(model.ClassNamePlural);
                fs.Write(".RowDeleting += new RowDeletingEventHandler(dg");
                fs.Write(model.ClassNamePlural);
                fs.WriteLine("_RowDeleting);");
            } else {
                fs.Write("			dg");
                fs.Write(model.ClassNamePlural);
                fs.WriteLine(".ShowDeleteMenu = false;");
                fs.Write("			dg");
                fs.Write(model.ClassNamePlural);
                fs.WriteLine(".AllowDeleteKey = false;");
            }
            // Without edit, only the edit menu is hidden. Cells can still be changed, and
            // RowChanging still fires if add is enabled.
            if (form.IncludeEdit) {
                fs.Write("			dg");
                fs.Write(model.ClassNamePlural);
                fs.Write(".EditItem += new EditItemEventHandler(dg");
                fs.Write(model.ClassNamePlural);
                fs.WriteLine("_EditItem);");
            } else {
                fs.Write("			dg");
                fs.Write(model.ClassNamePlural);
                fs.WriteLine(".ShowEditMenu = false;");
            }
            // Without add, the add menu and the grid's add row are both hidden, so no new row can
            // be started.
            if (form.IncludeAdd) {
                fs.Write("			dg");
                fs.Write(model.ClassNamePlural);
                fs.Write(".AddItem += new AddItemEventHandler(dg");
                fs.Write(model.ClassNamePlural);
                fs.WriteLine("_AddItem);");
            } else {
                fs.Write("			dg");
                fs.Write(model.ClassNamePlural);
                fs.WriteLine(".ShowAddMenu = false;");
                fs.Write("			dg");
                fs.Write(model.ClassNamePlural);
                fs.WriteLine(".ShowAddRow(false);");
            }
            // Column widths are fitted last, after the style and DataSource are in place, and
            // looked up by the same mapping name.
            fs.Write("			DataGridHelper.MaximizeColumnWidths(dg");
            fs.Write(model.ClassNamePlural);
            fs.WriteLine(", DATAGRID_MAPPING_NAME);");
            fs.WriteLine("		}	");
            fs.WriteLine("");

            /**
             * Generate the datagrid styles method - uses new .net datagrid styles and validated data grid objects
             */
            fs.WriteLine("		private DataGridTableStyle getDataGridTableStyle()");
            // The generated method builds one DataGridTableStyle mapped to DATAGRID_MAPPING_NAME,
            // with one column style per column that has IsInList set, in table column order.
            fs.WriteLine("		{");
            fs.WriteLine("			DataGridTableStyle dataGridTableStyle = new DataGridTableStyle();");
            fs.WriteLine("			dataGridTableStyle.MappingName = DATAGRID_MAPPING_NAME;");
            // Chooses a column style in this order: lookup columns first; then IRazor-nullable
            // types as boolean, numeric, date or text; then plain boolean, numeric, date and
            // finally the validated text box. Every style variable is named CodeVariableName plus
            // "ColumnStyle", and the validator lines at the end of this loop reuse that name.
            foreach (TableColumn field in model.Table.Columns) {
                String dataType = field.LanguageDataType;
                String validationType = DotNetHelper.getCompareValidatorTypeForType(dataType, model.ProgrammingLanguage);
                if (field.IsInList) {
                    //if lookup
                    if (field.Lookup != null) {
                        // A lookup column becomes a combo box. The constructor flag adds a blank
                        // entry, the display and value member names pick fields from the lookup
                        // rows, and MappingName binds it to the row property.
                        fs.WriteLine("");
                        fs.Write("			DataGridComboBoxColumn ");
                        fs.Write(field.CodeVariableName);
                        fs.Write("ColumnStyle = new DataGridComboBoxColumn(");
                        fs.Write(field.IsBlankLookupIncluded ? "true" : "false");
                        fs.WriteLine(");");
                        fs.Write("			");
                        fs.Write(field.CodeVariableName);
                        fs.Write("ColumnStyle.DisplayMemberName = \"");
                        fs.Write(field.LookupTextField);
                        fs.WriteLine("\";");
                        fs.Write("			");
                        fs.Write(field.CodeVariableName);
                        fs.Write("ColumnStyle.ValueMemberName = \"");
                        fs.Write(field.LookupValueField);
                        fs.WriteLine("\";");
                        fs.Write("			");
                        fs.Write(field.CodeVariableName);
                        fs.Write("ColumnStyle.MappingName = \"");
                        fs.Write(field.CodePropertyName);
                        fs.WriteLine("\";");
                        fs.Write("			");
                        fs.Write(field.CodeVariableName);
                        fs.Write("ColumnStyle.HeaderText = \"");
                        fs.Write(field.DisplayLabel);
                        fs.WriteLine("\";");
                        if (field.IsBlankLookupIncluded) {
                            fs.Write("			");
                            fs.Write(field.CodeVariableName);
                            fs.Write("ColumnStyle.BlankItemText = \"");
                            fs.Write(field.BlankLookupText);
                            fs.WriteLine("\";");
                        }
                        // The combo's DataSource is the form field that LoadTable filled, so it
                        // holds rows only when this method is called after that load, as LoadTable
                        // does.
                        fs.Write("			");
                        fs.Write(field.CodeVariableName);
                        fs.Write("ColumnStyle.DataSource = ");
                        fs.Write(field.Lookup.Model.CollectionClass.InstanceVariableName);
                        fs.WriteLine(";");
                        // For nullable types, the type name is passed through as a string so the
                        // column can convert values to and from that type.
                        if (DotNetHelper.IsIRazorNullableType(dataType)) {
                            fs.Write("			");
                            fs.Write(field.CodeVariableName);
                            fs.Write("ColumnStyle.IRazorNullableType = \"");
                            fs.Write(dataType);
                            fs.WriteLine("\";");
                        }
                        fs.WriteLine("");
                        fs.Write("			dataGridTableStyle.GridColumnStyles.Add(");
                        fs.Write(field.CodeVariableName);
                        fs.WriteLine("ColumnStyle);");
                    } else if (DotNetHelper.IsIRazorNullableType(dataType)) {
                        //if boolean 
                        if (DotNetHelper.IsBooleanType(dataType)) {
                            // A nullable boolean gets a dedicated column style. The boolean check
                            // comes before the numeric and date checks, so a boolean never falls
                            // through to them.
                            fs.Write("			DataGridNullableBooleanColumn ");
                            fs.Write(field.CodeVariableName);
                            fs.WriteLine("ColumnStyle = new DataGridNullableBooleanColumn();");
                            fs.Write("			");
                            fs.Write(field.CodeVariableName);
                            fs.Write("ColumnStyle.MappingName = \"");
                            fs.Write(field.CodePropertyName);
                            fs.WriteLine("\";");
                            fs.Write("			");
                            fs.Write(field.CodeVariableName);
                            fs.Write("ColumnStyle.HeaderText = \"");
                            fs.Write(field.DisplayLabel);
                            fs.WriteLine("\";");
                            fs.WriteLine("");
                            fs.Write("			dataGridTableStyle.GridColumnStyles.Add(");
                            fs.Write(field.CodeVariableName);
                            fs.WriteLine("ColumnStyle);			");
                        }
                            // if integer
                        else if (validationType == "Integer" || validationType == "Double") {
                            // Integer and Double nullable values share the numeric text box. The
                            // data type string is passed as IRazorNullableType.
                            fs.WriteLine("");
                            fs.Write("			DataGridNullableNumericTextBoxColumn ");
                            fs.Write(field.CodeVariableName);
                            fs.WriteLine("ColumnStyle = new DataGridNullableNumericTextBoxColumn();");
                            fs.Write("			");
                            fs.Write(field.CodeVariableName);
                            fs.Write("ColumnStyle.MappingName = \"");
                            fs.Write(field.CodePropertyName);
                            fs.WriteLine("\";");
                            fs.Write("			");
                            fs.Write(field.CodeVariableName);
                            fs.Write("ColumnStyle.HeaderText = \"");
                            fs.Write(field.DisplayLabel);
                            fs.WriteLine("\";");
                            fs.Write("			");
                            fs.Write(field.CodeVariableName);
                            fs.Write("ColumnStyle.IRazorNullableType = \"");
                            fs.Write(dataType);
                            fs.WriteLine("\";");
                            // Decimals are blocked only for "Integer". A "Double" column keeps the
                            // style's default setting.
                            if (validationType == "Integer") {
                                fs.Write("			");
                                fs.Write(field.CodeVariableName);
                                fs.WriteLine("ColumnStyle.IsDecimalAllowed = false;");
                            }
                            fs.Write("			dataGridTableStyle.GridColumnStyles.Add(");
                            fs.Write(field.CodeVariableName);
                            fs.WriteLine("ColumnStyle);");
                        }
                            // if date
                        else if (DotNetHelper.IsDateType(dataType)) {
                            // Nullable dates use the date-time picker column, and it is also told
                            // the nullable type name.
                            fs.WriteLine("");
                            fs.Write("			DataGridNullableDateTimePickerColumn ");
                            fs.Write(field.CodeVariableName);
                            fs.WriteLine("ColumnStyle = new DataGridNullableDateTimePickerColumn();");
                            fs.Write("			");
                            fs.Write(field.CodeVariableName);
                            fs.Write("ColumnStyle.MappingName = \"");
                            fs.Write(field.CodePropertyName);
                            fs.WriteLine("\";");
                            fs.Write("			");
                            fs.Write(field.CodeVariableName);
                            fs.Write("ColumnStyle.HeaderText = \"");
                            fs.Write(field.DisplayLabel);
                            fs.WriteLine("\";");
                            fs.Write("			");
                            fs.Write(field.CodeVariableName);
                            fs.Write("ColumnStyle.IRazorNullableType = \"");
                            fs.Write(dataType);
                            fs.WriteLine("\";");
                            fs.WriteLine("");
                            fs.Write("			dataGridTableStyle.GridColumnStyles.Add(");
                            fs.Write(field.CodeVariableName);
                            fs.WriteLine("ColumnStyle);");
                        }
                            // else text
                        else {
                            // Any other nullable type falls back to a text box column that carries
                            // the nullable type name.
                            fs.WriteLine("");
                            fs.Write("			DataGridIRazorNullableTextBoxColumn ");
                            fs.Write(field.CodeVariableName);
                            fs.WriteLine("ColumnStyle = new DataGridIRazorNullableTextBoxColumn();");
                            fs.Write("			");
                            fs.Write(field.CodeVariableName);
                            fs.Write("ColumnStyle.MappingName = \"");
                            fs.Write(field.CodePropertyName);
                            fs.WriteLine("\";");
                            fs.Write("			");
                            fs.Write(field.CodeVariableName);
                            fs.Write("ColumnStyle.HeaderText = \"");
                            fs.Write(field.DisplayLabel);
                            fs.WriteLine("\";");
                            fs.Write("			");
                            fs.Write(field.CodeVariableName);
                            fs.Write("ColumnStyle.IRazorNullableType = \"");
                            fs.Write(dataType);
                            fs.WriteLine("\";");
                            fs.WriteLine("");
                            fs.Write("			dataGridTableStyle.GridColumnStyles.Add(");
                            fs.Write(field.CodeVariableName);
                            fs.WriteLine("ColumnStyle);");
                        }
                    } else if (DotNetHelper.IsBooleanType(dataType)) {
                        // This branch runs only for booleans that are not IRazor-nullable.
                        // IsNullableType is a separate test here: when it is false, AllowNull is
                        // turned off so the checkbox has no third, null state.
                        fs.WriteLine("");
                        fs.Write("			DataGridBoolColumn ");
                        fs.Write(field.CodeVariableName);
                        fs.WriteLine("ColumnStyle = new DataGridBoolColumn();");
                        if (!DotNetHelper.IsNullableType(dataType)) {
                            fs.Write("			");
                            fs.Write(field.CodeVariableName);
                            fs.WriteLine("ColumnStyle.AllowNull = false;");
                        }
                        fs.Write("			");
                        fs.Write(field.CodeVariableName);
                        fs.Write("ColumnStyle.MappingName = \"");
                        fs.Write(field.CodePropertyName);
                        fs.WriteLine("\";");
                        fs.Write("			");
                        fs.Write(field.CodeVariableName);
                        fs.Write("ColumnStyle.HeaderText = \"");
                        fs.Write(field.DisplayLabel);
                        fs.WriteLine("\";");
                        fs.WriteLine("");
                        fs.Write("			dataGridTableStyle.GridColumnStyles.Add(");
                        fs.Write(field.CodeVariableName);
                        fs.WriteLine("ColumnStyle);			");
                    } else if (validationType == "Integer" || validationType == "Double") {
                        // Numeric columns of non-nullable types use the plain numeric text box,
                        // with the same Integer rule against decimals.
                        fs.WriteLine("");
                        fs.Write("			DataGridNumericTextBoxColumn ");
                        fs.Write(field.CodeVariableName);
                        fs.WriteLine("ColumnStyle = new DataGridNumericTextBoxColumn();");
                        fs.Write("			");
                        fs.Write(field.CodeVariableName);
                        fs.Write("ColumnStyle.MappingName = \"");
                        fs.Write(field.CodePropertyName);
                        fs.WriteLine("\";");
                        fs.Write("			");
                        fs.Write(field.CodeVariableName);
                        fs.Write("ColumnStyle.HeaderText = \"");
                        fs.Write(field.DisplayLabel);
                        fs.WriteLine("\";");
                        if (validationType == "Integer") {
                            fs.Write("			");
                            fs.Write(field.CodeVariableName);
                            fs.WriteLine("ColumnStyle.IsDecimalAllowed = false;");
                        }
                        fs.Write("			dataGridTableStyle.GridColumnStyles.Add(");
                        fs.Write(field.CodeVariableName);
                        fs.WriteLine("ColumnStyle);");
                    } else if (DotNetHelper.IsDateType(dataType)) {
                        // Non-nullable dates reuse the nullable date picker class but set no
                        // IRazorNullableType.
                        fs.WriteLine("");
                        fs.Write("			DataGridNullableDateTimePickerColumn ");
                        fs.Write(field.CodeVariableName);
                        fs.WriteLine("ColumnStyle = new DataGridNullableDateTimePickerColumn();");
                        fs.Write("			");
                        fs.Write(field.CodeVariableName);
                        fs.Write("ColumnStyle.MappingName = \"");
                        fs.Write(field.CodePropertyName);
                        fs.WriteLine("\";");
                        fs.Write("			");
                        fs.Write(field.CodeVariableName);
                        fs.Write("ColumnStyle.HeaderText = \"");
                        fs.Write(field.DisplayLabel);
                        fs.WriteLine("\";");
                        fs.WriteLine("");
                        fs.Write("			dataGridTableStyle.GridColumnStyles.Add(");
                        fs.Write(field.CodeVariableName);
                        fs.WriteLine("ColumnStyle);");
                    } else {
                        // Every remaining type gets the validated text box. It has no
                        // type-specific settings and relies on the validators attached below.
                        fs.WriteLine("");
                        fs.Write("			DataGridValidatedTextBoxColumn ");
                        fs.Write(field.CodeVariableName);
                        fs.WriteLine("ColumnStyle = new DataGridValidatedTextBoxColumn();");
                        fs.Write("			");
                        fs.Write(field.CodeVariableName);
                        fs.Write("ColumnStyle.MappingName = \"");
                        fs.Write(field.CodePropertyName);
                        fs.WriteLine("\";");
                        fs.Write("			");
                        fs.Write(field.CodeVariableName);
                        fs.Write("ColumnStyle.HeaderText = \"");
                        fs.Write(field.DisplayLabel);
                        fs.WriteLine("\";");
                        fs.WriteLine("");
                        fs.Write("			dataGridTableStyle.GridColumnStyles.Add(");
                        fs.Write(field.CodeVariableName);
                        fs.WriteLine("ColumnStyle);				");
                    }

                    //No validation for boolean
                    if (!DotNetHelper.IsBooleanType(dataType)) {
                        // Validators are attached only to listed, non-boolean columns. A lookup
                        // column gets only the required validator, and the compare validator is
                        // attached only when there is no lookup.
                        if (field.IsRequired) {
                            fs.Write("			");
                            fs.Write(field.CodeVariableName);
                            fs.Write("ColumnStyle.AddValidator(this.req");
                            fs.Write(field.CodePropertyName);
                            fs.WriteLine(");");
                        }

                        if (validationType != null && field.Lookup == null) {
                            fs.Write("			");
                            fs.Write(field.CodeVariableName);
                            fs.Write("ColumnStyle.AddValidator(this.cmp");
                            fs.Write(field.CodePropertyName);
                            fs.WriteLine(");");
                        }
                    }
                }
            }
            fs.WriteLine("");
            fs.WriteLine("			return dataGridTableStyle;");
            fs.WriteLine("		}");
            fs.WriteLine("");
            // The generated handler casts the row and opens its own connection. A new row is
            // inserted and an existing row is updated. Any exception is shown and sets e.Cancel,
            // and the connection is closed in finally.
            if (form.IncludeEdit || form.IncludeAdd) {
                fs.Write("		private void dg");
                fs.Write(model.ClassNamePlural);
                fs.WriteLine("_RowChanging(object rowItem, int rowNum, bool newRow, CancelEventArgs e)");
                fs.WriteLine("		{");
                fs.WriteLine("			DatabaseManager dbManager = new DatabaseManager();");
                fs.WriteLine("");
                fs.WriteLine("			try");
                fs.WriteLine("			{");
                fs.Write("				");
                fs.Write(model.ClassName);
                fs.Write(" ");
                fs.Write(model.InstanceVariableName);
                fs.Write(" = (");
                fs.Write(model.ClassName);
                fs.WriteLine(")rowItem;");
                fs.Write("				");
                fs.Write(dao.ClassName);
                fs.Write(" ");
                fs.Write(dao.InstanceVariableName);
                fs.Write(" = new ");
                fs.Write(dao.ClassName);
                fs.WriteLine("(dbManager);");
                fs.WriteLine("");
                fs.WriteLine("				if (newRow)");
                fs.WriteLine("				{");
                // When add is off, the new-row branch contains only a comment, so a new row
                // triggers no database call.
                if (form.IncludeAdd) {
                    fs.Write("					");
                    fs.Write(dao.InstanceVariableName);
                    fs.Write(".Add");
                    fs.Write(model.ClassName);
                    fs.Write("(");
                    fs.Write(model.InstanceVariableName);
                    fs.WriteLine(");");
                    fs.WriteLine("");

                    // After a successful insert, the row's current key is recorded as its original
                    // key. A later edit of this row can then find it by that key.
                    if (dao.IsPrimaryKeyUpdated) {
                        foreach (TableColumn field in model.Table.Columns) {
                            if (field.IsPrimaryKeyField) {
                                fs.WriteLine("					//Add key to the original keys");
                                fs.Write("					original");
                                fs.Write(field.CodePropertyName);
                                fs.Write(".Add(");
                                fs.Write(model.InstanceVariableName);
                                fs.Write(", " + model.InstanceVariableName + ".");
                                fs.Write(field.CodePropertyName);
                                fs.WriteLine(");");
                            }
                        }
                    }
                } else {
                    fs.WriteLine("					//Add Functionality not supported");
                }
                fs.WriteLine("				}");
                fs.WriteLine("				else");
                fs.WriteLine("				{");
                if (form.IncludeEdit) {
                    // Update receives the row together with the keys expression, which reads the
                    // stored original keys and so addresses the row as it was before the edit.
                    // After the call, the stored key is replaced by the current value. Remove
                    // comes before Add because Hashtable.Add throws when the key is already
                    // present.
                    if (dao.IsPrimaryKeyUpdated) {
                        fs.Write("					");
                        fs.Write(dao.InstanceVariableName);
                        fs.Write(".Update");
                        fs.Write(model.ClassName);
                        fs.Write("(");
                        fs.Write(model.InstanceVariableName);
                        fs.Write(", ");
                        fs.Write(keys);
                        fs.WriteLine(");");

                        foreach (TableColumn field in model.Table.Columns) {
                            if (field.IsPrimaryKeyField) {
                                fs.WriteLine("					//Update original key after a successful save");
                                fs.Write("					original");
                                fs.Write(field.CodePropertyName);
                                fs.Write(".Remove(");
                                fs.Write(model.InstanceVariableName);
                                fs.WriteLine(");");
                                fs.Write("					original");
                                fs.Write(field.CodePropertyName);
                                fs.Write(".Add(");
                                fs.Write(model.InstanceVariableName);
                                fs.Write(", " + model.InstanceVariableName + ".");
                                fs.Write(field.CodePropertyName);
                                fs.WriteLine(");");
                            }
                        }
                    } else {
                        // When keys cannot change, the data-access Update takes only the row
                        // object.
                        fs.Write("					");
                        fs.Write(dao.InstanceVariableName);
                        fs.Write(".Update");
                        fs.Write(model.ClassName);
                        fs.Write("(");
                        fs.Write(model.InstanceVariableName);
                        fs.WriteLine(");");
                    }
                } else {
                    fs.WriteLine("					//Edit Functionality not supported");
                }
                fs.WriteLine("				}");
                fs.WriteLine("			}");
                fs.WriteLine("			catch (Exception ex)");
                fs.WriteLine("			{");
                // The message box caption is "Error Saving" followed by the class name converted
                // to a display label.
                fs.Write("				MessageBox.Show(ex.Message, \"Error Saving ");
                fs.Write(NameHelper.convertCodeNameToDisplayLabelName(model.ClassName));
                fs.WriteLine("\");");
                fs.WriteLine("				e.Cancel = true;");
                fs.WriteLine("			}");
                fs.WriteLine("			finally");
                fs.WriteLine("			{");
                fs.WriteLine("				dbManager.CloseConnection();");
                fs.WriteLine("			}");
                fs.WriteLine("		}");
            }
            fs.WriteLine("");
            //close button click
            fs.WriteLine("		private void btnClose_Click(object sender, System.EventArgs e)");
            // The form closes only when SaveCurrentRow returns true. A false result leaves the
            // form open with the current row in place.
            fs.WriteLine("		{");
            fs.Write("			if (dg");
            fs.Write(model.ClassNamePlural);
            fs.WriteLine(".SaveCurrentRow())");
            fs.WriteLine("			{");
            fs.WriteLine("				Close();");
            fs.WriteLine("			}");
            fs.WriteLine("		}");
            fs.WriteLine("");
            // New and the grid's AddItem event are generated together. Errors from AddRowItem are
            // shown in ExceptionDialogBox and are not rethrown.
            if (form.IncludeAdd) {
                //new button click
                fs.WriteLine("		private void btnNew_Click(object sender, System.EventArgs e)");
                fs.WriteLine("		{");
                fs.WriteLine("			try");
                fs.WriteLine("			{");
                fs.Write("				dg");
                fs.Write(model.ClassNamePlural);
                fs.WriteLine(".AddRowItem();");
                fs.WriteLine("			}");
                fs.WriteLine("			catch (Exception ex)");
                fs.WriteLine("			{");
                fs.Write("				ExceptionDialogBox.ShowExceptionDialog(ex, \"Error Adding ");
                fs.Write(NameHelper.convertCodeNameToDisplayLabelName(model.ClassName));
                fs.WriteLine("\");");
                fs.WriteLine("			}");
                fs.WriteLine("		}");
                fs.WriteLine("");
                // dg add event
                fs.Write("		private object dg");
                // The AddItem handler returns whatever the add/edit form's ShowNew<Class>Dialog
                // returns. With key tracking, the key of a non-null result is recorded first.
                // After an exception it returns null.
                fs.Write(model.ClassNamePlural);
                fs.WriteLine("_AddItem(CancelEventArgs e)");
                fs.WriteLine("		{");
                fs.WriteLine("			try");
                fs.WriteLine("			{");
                if (dao.IsPrimaryKeyUpdated) {
                    fs.Write("				");
                    fs.Write(model.ClassName);
                    fs.Write(" ");
                    fs.Write(model.InstanceVariableName);
                    fs.Write(" = ");
                    fs.Write(form.AddEditClassName);
                    fs.Write(".ShowNew");
                    fs.Write(model.ClassName);
                    fs.WriteLine("Dialog(this);");
                    fs.Write("				if (");
                    fs.Write(model.InstanceVariableName);
                    fs.WriteLine(" != null)");
                    fs.WriteLine("				{");
                    foreach (TableColumn field in model.Table.Columns) {
                        if (field.IsPrimaryKeyField) {
                            fs.WriteLine("					//Add key to the original keys");
                            fs.Write("					original");
                            fs.Write(field.CodePropertyName);
                            fs.Write(".Add(");
                            fs.Write(model.InstanceVariableName);
                            fs.Write(", " + model.InstanceVariableName + ".");
                            fs.Write(field.CodePropertyName);
                            fs.WriteLine(");");
                        }
                    }
                    fs.WriteLine("				}");
                    fs.WriteLine("");
                    fs.Write("				return ");
                    fs.Write(model.InstanceVariableName);
                    fs.WriteLine(";");
                } else {
                    fs.Write("				return ");
                    fs.Write(form.AddEditClassName);
                    fs.Write(".ShowNew");
                    fs.Write(model.ClassName);
                    fs.WriteLine("Dialog(this);");
                }
                fs.WriteLine("			}");
                fs.WriteLine("			catch (Exception ex)");
                fs.WriteLine("			{");
                fs.Write("				ExceptionDialogBox.ShowExceptionDialog(ex, \"Error Adding ");
                fs.Write(NameHelper.convertCodeNameToDisplayLabelName(model.ClassName));
                fs.WriteLine("\");");
                fs.WriteLine("				return null;");
                fs.WriteLine("			}");
                fs.WriteLine("		}");
            }
            if (form.IncludeReadOnly) {
                fs.WriteLine("");
                //view button click
                fs.WriteLine("		private void btnView_Click(object sender, System.EventArgs e)");
                fs.WriteLine("		{");
                fs.WriteLine("			//ADD LOGIC TO OPEN VIEW FORM");
                fs.WriteLine("		}");
            }
            // The Edit button and the grid's EditItem handler are generated as a pair under
            // IncludeEdit.
            if (form.IncludeEdit) {
                fs.WriteLine("");
                //edit button click
                fs.WriteLine("		private void btnEdit_Click(object sender, System.EventArgs e)");
                fs.WriteLine("		{");
                fs.WriteLine("			try");
                fs.WriteLine("			{");
                fs.Write("				dg");
                fs.Write(model.ClassNamePlural);
                fs.WriteLine(".EditRowItem();");
                fs.WriteLine("			}");
                fs.WriteLine("			catch (Exception ex)");
                fs.WriteLine("			{");
                fs.Write("				ExceptionDialogBox.ShowExceptionDialog(ex, \"Error Editing ");
                fs.Write(NameHelper.convertCodeNameToDisplayLabelName(model.ClassName));
                fs.WriteLine("\");");
                fs.WriteLine("			}");
                fs.WriteLine("		}");
                fs.WriteLine("");
                // dg edit event
                fs.Write("		private void dg");
                // The EditItem handler opens Show<Class>Dialog for the selected row. A null result
                // from the dialog sets e.Cancel, and a null rowItem does nothing.
                fs.Write(model.ClassNamePlural);
                fs.WriteLine("_EditItem(object rowItem, int rowNum, CancelEventArgs e)");
                fs.WriteLine("		{");
                fs.WriteLine("			try");
                fs.WriteLine("			{");
                fs.WriteLine("				//If a row is selected.");
                fs.WriteLine("				if (rowItem != null) ");
                fs.WriteLine("				{");
                fs.Write("					if (");
                fs.Write(form.AddEditClassName);
                fs.Write(".Show");
                fs.Write(model.ClassName);
                fs.Write("Dialog(this, (");
                fs.Write(model.ClassName);
                fs.WriteLine(")rowItem) == null)");
                fs.WriteLine("					{");
                fs.WriteLine("						e.Cancel = true;");
                fs.WriteLine("					}");
                fs.WriteLine("				}");
                fs.WriteLine("			}");
                fs.WriteLine("			catch (Exception ex)");
                fs.WriteLine("			{");
                fs.Write("				ExceptionDialogBox.ShowExceptionDialog(ex, \"Error Editing ");
                fs.Write(NameHelper.convertCodeNameToDisplayLabelName(model.ClassName));
                fs.WriteLine("\");");
                fs.WriteLine("			}");
                fs.WriteLine("		}");
            }
            fs.WriteLine("");
            // The Delete button only asks the grid to delete its current row. The database delete
            // itself happens in the RowDeleting handler below.
            if (form.IncludeDelete) {
                //delete button click
                fs.WriteLine("		private void btnDelete_Click(object sender, System.EventArgs e)");
                fs.WriteLine("		{");
                fs.WriteLine("			try");
                fs.WriteLine("			{");
                fs.Write("				dg");
                fs.Write(model.ClassNamePlural);
                fs.WriteLine(".DeleteRowItem();");
                fs.WriteLine("			}");
                fs.WriteLine("			catch (Exception ex)");
                fs.WriteLine("			{");
                fs.Write("				ExceptionDialogBox.ShowExceptionDialog(ex, \"Error Deleting ");
                fs.Write(NameHelper.convertCodeNameToDisplayLabelName(model.ClassName));
                fs.WriteLine("\");");
                fs.WriteLine("			}");
                fs.WriteLine("		}");
                fs.WriteLine("");
                // dg delete event
                fs.Write("		private void dg");
                // Mirrors RowChanging: it casts the row, opens a connection, deletes, shows any
                // error while setting e.Cancel, and closes the connection in finally.
                fs.Write(model.ClassNamePlural);
                fs.WriteLine("_RowDeleting(object rowItem, int rowNum, bool newRow, CancelEventArgs e)");
                fs.WriteLine("		{");
                fs.WriteLine("			DatabaseManager dbManager = new DatabaseManager();");
                fs.WriteLine("");
                fs.WriteLine("			try");
                fs.WriteLine("			{");
                fs.Write("				");
                fs.Write(model.ClassName);
                fs.Write(" ");
                fs.Write(model.InstanceVariableName);
                fs.Write(" = (");
                fs.Write(model.ClassName);
                fs.WriteLine(")rowItem;");
                fs.Write("				");
                fs.Write(dao.ClassName);
                fs.Write(" ");
                fs.Write(dao.InstanceVariableName);
                fs.Write(" = new ");
                fs.Write(dao.ClassName);
                fs.WriteLine("(dbManager);");
                fs.WriteLine("");
                // With key tracking, Delete uses the original keys, and afterwards the row's
                // entries are removed from the original<Key> tables. Otherwise the argument list
                // comes from getPrimaryKeyFunctionParameterForInstance and is built from the row's
                // current values.
                if (dao.IsPrimaryKeyUpdated) {
                    fs.Write("				");
                    fs.Write(dao.InstanceVariableName);
                    fs.Write(".Delete");
                    fs.Write(model.ClassName);
                    fs.Write("(");
                    fs.Write(keys);
                    fs.WriteLine(");");

                    foreach (TableColumn field in model.Table.Columns) {
                        if (field.IsPrimaryKeyField) {
                            fs.WriteLine("				//Remove original key");
                            fs.Write("				original");
                            fs.Write(field.CodePropertyName);
                            fs.Write(".Remove(");
                            fs.Write(model.InstanceVariableName);
                            fs.WriteLine(");");
                        }
                    }
                } else {
                    fs.Write("				");
                    fs.Write(dao.InstanceVariableName);
                    fs.Write(".Delete");
                    fs.Write(model.ClassName);
                    fs.Write("(");
                    fs.Write(model.Table.getPrimaryKeyFunctionParameterForInstance(model.DatabaseInfo, model.InstanceVariableName));
                    fs.WriteLine(");");
                }
                fs.WriteLine("			}");
                fs.WriteLine("			catch (Exception ex)");
                fs.WriteLine("			{");
                fs.Write("				MessageBox.Show(ex.Message, \"Error Deleting ");
                fs.Write(NameHelper.convertCodeNameToDisplayLabelName(model.ClassName));
                fs.WriteLine("\");");
                fs.WriteLine("				e.Cancel = true;");
                fs.WriteLine("			}");
                fs.WriteLine("			finally");
                fs.WriteLine("			{");
                fs.WriteLine("				dbManager.CloseConnection();");
                fs.WriteLine("			}");
                fs.WriteLine("		}");
            }

            // The "Custom Code" user section goes last inside the class, so preserved methods are
            // placed after all generated members.
            fs.WriteLine("");
            fs.WriteLine(FileHelper.WriteUserCodeSection("Custom Code", model.ProgrammingLanguage, app));
            fs.WriteLine("	}");
            // Closes the namespace under exactly the condition that opened it.
            if (project.DefaultNamespace != null || form.ListNamespace != null) {
                fs.WriteLine("}");
            }
        } finally {
            // Closing the writer flushes the buffered text. Until this runs, the file on disk may
            // be incomplete.
            fs.Close();
        }
    }
}
