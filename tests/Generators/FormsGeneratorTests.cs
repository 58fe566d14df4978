/*
 * Checks the Windows Forms generators. The edit, list and main-form outputs must contain given
 * lines, and the generated C# for all three sample tables must compile together against the IxlaZo
 * assembly. Expected lines go through GeneratorHarness.AssertWrites as in the ASP.NET tests, where
 * a leading "!" marks a line that must be absent. The compile test instead calls
 * GeneratorHarness.Generate on a modified copy of the sample project and feeds the sources
 * straight to the C# compiler.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using Microsoft.CSharp;
using Xunit;

namespace Tests.Generators
{
	public class FormsGeneratorTests
	{
		[Fact]
		public void EditFormHasControlPerColumnAndRequiredValidator()
		{
			// Each column maps to its own control kind: a plain text box, a blank-capable combo
			// for the lookup, a numeric box, a check box and a nullable date picker. ProductID
			// gets no text box at all.
			GeneratorHarness.AssertWrites("068", "Product", ".cs", new[] {
				"public class ProductEditForm : System.Windows.Forms.Form, IPersistentForm",
				"private System.Windows.Forms.TextBox tbProductName;",
				"private IxlaZo.Windows.ComboBoxWithBlank cbCategoryID;",
				"private IxlaZo.Windows.NumericTextBox tbUnitPrice;",
				"private System.Windows.Forms.CheckBox cbDiscontinued;",
				"private IxlaZo.Windows.NullableDateTimePicker ndtpReleaseDate;",
				"!tbProductID",
				"this.reqProductName.ControlToValidate = this.tbProductName;",
				"product.CategoryID = FormHelper.GetNullableInt(cbCategoryID.SelectedValue.ToString());" });
		}

		[Fact]
		public void ListFormHasGridColumnStylesAndRowHandlers()
		{
			GeneratorHarness.AssertWrites("069", "Product", ".cs", new[] {
				"public class ProductListForm : System.Windows.Forms.Form",
				"DataGridNullableNumericTextBoxColumn unitPriceColumnStyle = new DataGridNullableNumericTextBoxColumn();",
				"unitPriceColumnStyle.IRazorNullableType = \"NullableDecimal\";",
				"productNameColumnStyle.AddValidator(this.reqProductName);",
				"categoryIDColumnStyle.DataSource = categoryCollection;",
				"dgProducts.RowChanging += new RowChangingEventHandler(dgProducts_RowChanging);",
				"return ProductEditForm.ShowNewProductDialog(this);" });
		}

		[Fact]
		public void GeneratedCSharpCompilesAgainstIxlaZo()
		{
			// No plug-in writes the C# search classes, so this run leaves search out. A second
			// lookup to Category shares the first one's lookup members.
			string project = Path.GetTempFileName();
			// The sample is copied to a temp file so the shared sample stays unchanged. Both edits
			// are plain string replacements on its XML text.
			File.WriteAllText(project, File.ReadAllText(GeneratorHarness.Sample).Replace("IsSearchIncluded=\"true\"", "IsSearchIncluded=\"false\"")
				.Replace("<Column Name=\"UnitPrice\"", "<Column Name=\"AltCategoryID\" DbType=\"int\" Lookup=\"Category\" LookupTextField=\"CategoryName\" /><Column Name=\"UnitPrice\""));
			List<string> sources = new List<string>();
			try
			{
				// Six generators times three tables give 18 sources compiled into one assembly, so
				// types a generator writes for one table must not clash with those written for
				// another.
				foreach (string number in new[] { "023", "020", "022", "021", "068", "069" })
					foreach (string table in new[] { "Category", "Product", "Order_Detail" })
						sources.Add(GeneratorHarness.Generate(number, table, ".cs", project));
			}
			finally
			{
				// Runs even if a generator throws, so no temp file is left behind.
				File.Delete(project);
			}
			// The IxlaZo assembly is located through a type it defines. GenerateInMemory keeps the
			// compiler from writing an output file.
			CompilerParameters parameters = new CompilerParameters(new[] { typeof(IxlaZo.Grid.ValidatedDataGrid).Assembly.Location,
				"System.dll", "System.Data.dll", "System.Drawing.dll", "System.Windows.Forms.dll" }) { GenerateInMemory = true };
			List<string> errors = new List<string>();
			// Warnings are ignored. Each error's text is collected so that a failure lists them
			// all.
			foreach (CompilerError error in new CSharpCodeProvider().CompileAssemblyFromSource(parameters, sources.ToArray()).Errors)
				if (!error.IsWarning)
					errors.Add(error.ToString());
			Assert.Empty(errors);
		}

		[Fact]
		public void MainFormHasDataMenuItemPerModel()
		{
			// Menu items follow the table order Category, Product, Order_Detail, which puts
			// Products at index 1.
			GeneratorHarness.AssertWrites("070", "MainForm", ".vb", new[] {
				"Public Class MainForm",
				"Me.mnuData.MenuItems.AddRange(New System.Windows.Forms.MenuItem() {Me.mnuCategories,Me.mnuProducts,Me.mnuOrderDetails})",
				"Me.mnuProducts.Index = 1",
				"ShowMdiChild(New ProductListForm)" });
		}
	}
}
