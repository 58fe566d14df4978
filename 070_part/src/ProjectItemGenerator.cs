    /*
     * Writes a VB.NET Windows Forms MDI parent form to outputFilePath. The form has a File menu
     * with Exit and a Data menu holding one item per included model, plus click handlers that open
     * each model's list form as an MDI child. Before the file is overwritten, the existing user
     * code sections are read into app, which is then passed to WriteUserCodeSection for the
     * "Custom Imports" block. Each pass over the included models looks up the model's
     * TableConfiguration by name and builds identifiers from its ClassNamePlural. The writer is
     * closed in a finally block, so the file handle is released even when generation throws.
     */
    using System;
    using System.IO;
    using System.Text;
    using SourceCutter;
    using SourceCutter.Generators;
    using SourceCutter.Models;
 
    public class ProjectItemGenerator : IProjectItemGenerator
    {
        public void generateCode(ProjectItemParams projectItem, string outputFilePath, SourceCutterProject project, SourceCutterApplication app)
        {
            // This must run before the StreamWriter is created, because StreamWriter(string)
            // truncates an existing file and the old user sections would then be lost.
            app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, projectItem.ProgrammingLanguage);
 
            // StreamWriter(string) creates or overwrites the file. If an exception is thrown
            // below, the file is left partly written and then closed by the finally block.
            StreamWriter sw = new StreamWriter(outputFilePath);
 
            try
            {
                // Reassigned by every lookup in the passes below, so it carries no state from one
                // pass to the next.
                TableConfiguration tableConfig = null;
                ProjectItemModelCollection models = projectItem.IncludedProjectItemModels;
 
                // Write generated code out to buffer
                sw.WriteLine("Imports IxlaZo.Exceptions");
                // The user section comes right after the fixed Imports line and before any
                // Namespace or Class line, so imports a user adds there stay at the top of the
                // file, where VB requires them.
                sw.WriteLine(FileHelper.WriteUserCodeSection("Custom Imports", projectItem.ProgrammingLanguage, app));
                sw.WriteLine("");
 
                // The Namespace wrapper is optional. The closing End Namespace near the end uses
                // the same null test, so the two always appear together.
                if (projectItem.Namespace != null)
                {
                    sw.Write("Namespace ");
                    sw.WriteLine(projectItem.Namespace);
                }
 
                sw.Write("Public Class ");
                sw.WriteLine(projectItem.ClassNameNoExtension);

                sw.WriteLine("    Inherits System.Windows.Forms.Form");
                sw.WriteLine("");
                sw.WriteLine("#Region \" Windows Form Designer generated code \"");
                sw.WriteLine("");
                sw.WriteLine("    Public Sub New()");
                sw.WriteLine("        MyBase.New()");
                sw.WriteLine("");
                sw.WriteLine("        'This call is required by the Windows Form Designer.");
                sw.WriteLine("        InitializeComponent()");
                sw.WriteLine("");
                sw.WriteLine("        'Add any initialization after the InitializeComponent() call");
                sw.WriteLine("");
                sw.WriteLine("    End Sub");
                sw.WriteLine("");
                sw.WriteLine("    'Form overrides dispose to clean up the component list.");
                sw.WriteLine("    Protected Overloads Overrides Sub Dispose(ByVal disposing As Boolean)");
                sw.WriteLine("        If disposing Then");
                sw.WriteLine("            If Not (components Is Nothing) Then");
                sw.WriteLine("                components.Dispose()");
                sw.WriteLine("            End If");
                sw.WriteLine("        End If");
                sw.WriteLine("        MyBase.Dispose(disposing)");
                sw.WriteLine("    End Sub");
                sw.WriteLine("");
                sw.WriteLine("    'Required by the Windows Form Designer");
                sw.WriteLine("    Private components As System.ComponentModel.IContainer");
                sw.WriteLine("");
                sw.WriteLine("    'NOTE: The following procedure is required by the Windows Form Designer");
                sw.WriteLine("    'It can be modified using the Windows Form Designer.  ");
                sw.WriteLine("    'Do not modify it using the code editor.");
                // These fixed fields sit alongside one field per model, named mnu plus
                // ClassNamePlural. Plural names must therefore differ from each other and from
                // Data, File and FileExit, or the generated class declares the same field twice.
                sw.WriteLine("    Friend WithEvents mnuMain As System.Windows.Forms.MainMenu");
                sw.WriteLine("    Friend WithEvents mnuData As System.Windows.Forms.MenuItem");
	        	sw.WriteLine("    Friend WithEvents mnuFile As System.Windows.Forms.MenuItem");
                sw.WriteLine("    Friend WithEvents mnuFileExit As System.Windows.Forms.MenuItem\t");

                foreach (ProjectItemModel model in models)
                {
                    // The result's Model is read without a check, so every included model is
                    // expected to have a matching table configuration.
                    tableConfig = project.TableConfigurations.FindByModelName(model.ModelName);
                    sw.Write("\tFriend WithEvents mnu");
                    sw.Write(tableConfig.Model.ClassNamePlural);
                    sw.WriteLine(" As System.Windows.Forms.MenuItem");
                }

                sw.WriteLine("    <System.Diagnostics.DebuggerStepThrough()> Private Sub InitializeComponent()");
                sw.WriteLine("        Me.mnuMain = New System.Windows.Forms.MainMenu");
                sw.WriteLine("        Me.mnuData = New System.Windows.Forms.MenuItem");
    			sw.WriteLine("\t\tMe.mnuFile = New System.Windows.Forms.MenuItem");
                sw.WriteLine("        Me.mnuFileExit = New System.Windows.Forms.MenuItem");

                // The fields declared above are instantiated here, in the same model order.
                foreach (ProjectItemModel model in models)
                {
                    tableConfig = project.TableConfigurations.FindByModelName(model.ModelName);
                    sw.Write("\t\tMe.mnu");
                    sw.Write(tableConfig.Model.ClassNamePlural);
                    sw.WriteLine(" = New System.Windows.Forms.MenuItem");
                }

                sw.WriteLine("        '");
                sw.WriteLine("        'mnuMain");
                sw.WriteLine("        '");
                // File is listed before Data, which matches the Index values 0 and 1 assigned to
                // them below.
                sw.WriteLine("        Me.mnuMain.MenuItems.AddRange(New System.Windows.Forms.MenuItem() {Me.mnuFile, Me.mnuData})");
                sw.WriteLine("        '");
                sw.WriteLine("        'mnuData");
                sw.WriteLine("        '");
                sw.WriteLine("        Me.mnuData.Index = 1");

                // Builds the Data submenu's array contents. For plurals Customers and Orders the
                // loop gives "Me.mnuCustomers,Me.mnuOrders", because a comma is appended only
                // while i < count - 1. With no models the builder stays empty and the generated
                // literal is {}.
                int count = models.Count;
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < count; i++)
                {
                    tableConfig = project.TableConfigurations.FindByModelName(models[i].ModelName);
                    sb.Append("Me.mnu" + tableConfig.Model.ClassNamePlural + (((i < count - 1)) ? "," : ""));
                }

                sw.Write("        Me.mnuData.MenuItems.AddRange(New System.Windows.Forms.MenuItem() {");
                sw.Write(sb.ToString());
                sw.WriteLine("})");
                sw.WriteLine("        Me.mnuData.Text = \"&Data\"");

                sw.WriteLine("\t\t'mnuFile");
                sw.WriteLine("        '");
                sw.WriteLine("        Me.mnuFile.Index = 0");
                sw.WriteLine("        Me.mnuFile.MenuItems.AddRange(New System.Windows.Forms.MenuItem() {Me.mnuFileExit})");
                sw.WriteLine("        Me.mnuFile.Text = \"&File\"");
                sw.WriteLine("        '");
                sw.WriteLine("        'mnuFileExit");
                sw.WriteLine("        '");
                sw.WriteLine("        Me.mnuFileExit.Index = 0");
                sw.WriteLine("        Me.mnuFileExit.Text = \"E&xit\"");

                // menuIndex numbers the Data items 0, 1, 2 and so on in model order, the same
                // order as the AddRange list above, so each item's Index matches its position.
                // Each caption is the plural name followed by "...", for example "Orders...".
                int menuIndex = 0;
                foreach (ProjectItemModel model in models)
                {
                    tableConfig = project.TableConfigurations.FindByModelName(model.ModelName);
                    sw.WriteLine("\t\t'");
                    sw.Write("        'mnu");
                    sw.WriteLine(tableConfig.Model.ClassNamePlural);
                    sw.WriteLine("        '");
                    sw.Write("        Me.mnu");
                    sw.Write(tableConfig.Model.ClassNamePlural);
                    sw.Write(".Index = ");
                    sw.WriteLine(menuIndex++);
                    sw.Write("        Me.mnu");
                    sw.Write(tableConfig.Model.ClassNamePlural);
                    sw.Write(".Text = \"");
                    sw.Write(tableConfig.Model.ClassNamePlural);
                    sw.WriteLine("...\"");
                }

                sw.WriteLine("\t\t\t");
                sw.WriteLine("        '");
                sw.WriteLine("        'ParentForm");
                sw.WriteLine("        '");
                // IsMdiContainer = True is what lets the generated ShowMdiChild set this form as
                // the MdiParent of the forms it opens. Me.Menu attaches the main menu built above.
                sw.WriteLine("        Me.AutoScaleBaseSize = New System.Drawing.Size(5, 13)");
                sw.WriteLine("        Me.ClientSize = New System.Drawing.Size(292, 266)");
                sw.WriteLine("        Me.IsMdiContainer = True");
                sw.WriteLine("        Me.Menu = Me.mnuMain");
                sw.Write("        Me.Name = \"");
                sw.Write(projectItem.ClassNameNoExtension);
                sw.WriteLine("\"");
                sw.Write("        Me.Text = \"");
                // The caption uses the display-label form of the project name, while Me.Name keeps
                // the raw class name.
                sw.Write(SourceCutter.Models.NameHelper.convertCodeNameToDisplayLabelName(project.Name));
                sw.WriteLine("\"");
                sw.WriteLine("        Me.WindowState = System.Windows.Forms.FormWindowState.Maximized");
                sw.WriteLine("");
                sw.WriteLine("    End Sub");
                sw.WriteLine("");
                sw.WriteLine("#End Region");
                sw.WriteLine("");
                // This generated helper is shared by every model click handler written below.
                sw.WriteLine("    Private Sub ShowMdiChild(ByVal frm As Form)");
                sw.WriteLine("        frm.MdiParent = Me");
                sw.WriteLine("        frm.Show()");
                sw.WriteLine("    End Sub");
                sw.WriteLine("");

                // Form specific stuff
                FormParams formParams = null;
                // Only models whose configuration has a Form with a non-null ListClassName get a
                // click handler. Other models still get a declared, populated Data item, but no
                // Handles clause is attached to it.
                foreach (ProjectItemModel model in models)
                {
                    tableConfig = project.TableConfigurations.FindByModelName(model.ModelName);
                    formParams = tableConfig.Form;
                    if (formParams != null)
                    {
                        if (formParams.ListClassName != null)
                        {
                            sw.WriteLine("");
                            sw.Write("\tPrivate Sub mnu");
                            sw.Write(tableConfig.Model.ClassNamePlural);
                            sw.Write("_Click(ByVal sender As System.Object, ByVal e As System.EventArgs) Handles mnu");
                            sw.Write(tableConfig.Model.ClassNamePlural);
                            sw.WriteLine(".Click");
                            sw.WriteLine("\t\tTry");
                            // The generated handler creates a new instance of the list class on
                            // each click and shows it as an MDI child.
                            sw.Write("\t\t\tShowMdiChild(New ");
                            sw.Write(formParams.ListClassName);
                            sw.WriteLine(")");
                            sw.WriteLine("\t\tCatch ex As Exception");
                            // Any exception from creating or showing the list form goes to
                            // ExceptionDialogBox, from the IxlaZo.Exceptions import written first.
                            // Its caption is the display-label form of the plural name, for
                            // example "Error Loading " followed by that label.
                            sw.Write("\t\t\tExceptionDialogBox.ShowExceptionDialog(ex, \"Error Loading ");
                            sw.Write(SourceCutter.Models.NameHelper.convertCodeNameToDisplayLabelName(tableConfig.Model.ClassNamePlural));
                            sw.WriteLine("\")");
                            sw.WriteLine("\t\tEnd Try");
                            sw.WriteLine("\tEnd Sub");
                        }
                    }
                }

                sw.WriteLine("");
                // The File > Exit handler closes this parent form.
                sw.WriteLine("    Private Sub mnuFileExit_Click(ByVal sender As System.Object, ByVal e As System.EventArgs) Handles mnuFileExit.Click");
                sw.WriteLine("        Close()");
                sw.WriteLine("    End Sub");
                sw.WriteLine("End Class");
                // This is the same null test as the opening Namespace line, so End Namespace is
                // written exactly when Namespace was.
                if (projectItem.Namespace != null)
                {
                    sw.WriteLine("End Namespace");
                }
                sw.WriteLine("");
            }
            finally
            {
                // Flush the content of the buffer to file and end the writing
                sw.Close();
            }
        }
    }
