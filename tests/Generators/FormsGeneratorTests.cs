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
			string code = GeneratorHarness.Generate("068", "Product", ".cs");
			Assert.Contains("public class ProductEditForm : System.Windows.Forms.Form, IPersistentForm", code);
			Assert.Contains("private System.Windows.Forms.TextBox tbProductName;", code);
			Assert.Contains("private IxlaZo.Windows.ComboBoxWithBlank cbCategoryID;", code);
			Assert.Contains("private IxlaZo.Windows.NumericTextBox tbUnitPrice;", code);
			Assert.Contains("private System.Windows.Forms.CheckBox cbDiscontinued;", code);
			Assert.Contains("private IxlaZo.Windows.NullableDateTimePicker ndtpReleaseDate;", code);
			Assert.DoesNotContain("tbProductID", code);
			Assert.Contains("this.reqProductName.ControlToValidate = this.tbProductName;", code);
			Assert.Contains("product.CategoryID = FormHelper.GetNullableInt(cbCategoryID.SelectedValue.ToString());", code);
		}

		[Fact]
		public void ListFormHasGridColumnStylesAndRowHandlers()
		{
			string code = GeneratorHarness.Generate("069", "Product", ".cs");
			Assert.Contains("public class ProductListForm : System.Windows.Forms.Form", code);
			Assert.Contains("DataGridNullableNumericTextBoxColumn unitPriceColumnStyle = new DataGridNullableNumericTextBoxColumn();", code);
			Assert.Contains("unitPriceColumnStyle.IRazorNullableType = \"NullableDecimal\";", code);
			Assert.Contains("productNameColumnStyle.AddValidator(this.reqProductName);", code);
			Assert.Contains("categoryIDColumnStyle.DataSource = categoryCollection;", code);
			Assert.Contains("dgProducts.RowChanging += new RowChangingEventHandler(dgProducts_RowChanging);", code);
			Assert.Contains("return ProductEditForm.ShowNewProductDialog(this);", code);
		}

		[Fact]
		public void GeneratedCSharpCompilesAgainstIxlaZo()
		{
			// No plug-in writes the C# search classes, so this run leaves search out.
			string project = Path.GetTempFileName();
			File.WriteAllText(project, File.ReadAllText(GeneratorHarness.Sample).Replace("IsSearchIncluded=\"true\"", "IsSearchIncluded=\"false\""));
			List<string> sources = new List<string>();
			try
			{
				foreach (string number in new[] { "023", "020", "022", "021", "068", "069" })
					foreach (string table in new[] { "Category", "Product", "Order_Detail" })
						sources.Add(GeneratorHarness.Generate(number, table, ".cs", project));
			}
			finally
			{
				File.Delete(project);
			}
			CompilerParameters parameters = new CompilerParameters(new[] { typeof(IxlaZo.Grid.ValidatedDataGrid).Assembly.Location,
				"System.dll", "System.Data.dll", "System.Drawing.dll", "System.Windows.Forms.dll" }) { GenerateInMemory = true };
			List<string> errors = new List<string>();
			foreach (CompilerError error in new CSharpCodeProvider().CompileAssemblyFromSource(parameters, sources.ToArray()).Errors)
				if (!error.IsWarning)
					errors.Add(error.ToString());
			Assert.Empty(errors);
		}

		[Fact]
		public void MainFormHasDataMenuItemPerModel()
		{
			string code = GeneratorHarness.Generate("070", "MainForm", ".vb");
			Assert.Contains("Public Class MainForm", code);
			Assert.Contains("Me.mnuData.MenuItems.AddRange(New System.Windows.Forms.MenuItem() {Me.mnuCategories,Me.mnuProducts,Me.mnuOrderDetails})", code);
			Assert.Contains("Me.mnuProducts.Index = 1", code);
			Assert.Contains("ShowMdiChild(New ProductListForm)", code);
		}
	}
}
