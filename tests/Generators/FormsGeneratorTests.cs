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
