/*
 * Checks the ASP.NET generators against sample output. Each WritesFile row gives a numbered output
 * folder, the item (a table class such as Product, or a project item such as Site.master), and an
 * extension that selects the language or page kind, followed by lines the generated text must
 * hold. Every row goes through GeneratorHarness.AssertWrites. The second theory works differently:
 * it writes a changed copy of GeneratorHarness.Sample to a temp file, adding a Product column that
 * looks up the composite-keyed Order_Detail, and searches the generated view code directly. The
 * temp copy is deleted in a finally block whatever the outcome.
 */
using System.IO;
using Xunit;

namespace Tests.Generators
{
	// ASP.NET pages, user controls and project items on the sample project (default namespace
	// Northwind, master page "Site"): Product has a nullable lookup to Category, a list filter, a
	// boolean and a date; Order_Detail has the composite key (OrderID int, LineNo string) with
	// updatable keys. A line starting with "!" must be absent.
	public class AspGeneratorTests
	{
		/// <summary>
		/// Several rows check the same column rules in different outputs. For Product, the
		/// CategoryID lookup becomes a ddl control, Discontinued a cb checkbox and ReleaseDate a
		/// compare validator of Type Date. Order_Detail's updatable composite key shows up as
		/// hdnOrderIDOriginal and hdnLineNoOriginal, which are passed to updateOrderDetail. Case
		/// 028 matches ASPEditASPXGenerator's markup: master "Site" gives ContentPlaceHolderID
		/// "cphSite", and the ProductName Size of 40 gives MaxLength="40". "!rfvCategoryID" holds
		/// only while the nullable CategoryID is not marked required, because
		/// WriteRequiredValidator runs only for required columns. The search rows (013, 014)
		/// require Discontinued to be absent, which keeps booleans out of search forms.
		/// </summary>
		[Theory]
		// add/edit
		[InlineData("001", "Product", ".cs", "namespace Northwind.Web", "public partial class ProductEdit : System.Web.UI.Page",
			"LoadProductInformation(int.Parse(Request.QueryString[PRODUCT_ID_PARAM]));", "private void LoadProductInformation(int productID)",
			"ddlCategoryID.Items.Insert(0, new System.Web.UI.WebControls.ListItem(\"(none)\", \"\"));", "ddlCategoryID.SelectedValue = product.CategoryID.ToString();",
			"product.CategoryID = WebUIHelper.GetNullableInt(ddlCategoryID.SelectedValue);", "product.Discontinued = WebUIHelper.Getbool(cbDiscontinued);")]
		[InlineData("002", "Order_Detail", ".vb", "Namespace Web", "Partial Class OrderDetailEdit",
			"loadOrderDetailInformation(Integer.Parse(Request.QueryString.Item(ORDER_ID_PARAM)), Request.QueryString.Item(LINE_NO_PARAM))",
			"Private Sub loadOrderDetailInformation(ByVal orderID As Integer, ByVal lineNo As String)", "hdnOrderIDOriginal.Value = CStr(orderDetail.OrderID)",
			"orderDetailDao.updateOrderDetail(orderDetail, WebUIHelper.getInteger(hdnOrderIDOriginal.Value), WebUIHelper.getString(hdnLineNoOriginal.Value))")]
		[InlineData("003", "Product", ".vb", "Public Class ProductEdit", "Inherits System.Web.UI.UserControl",
			"Protected WithEvents ddlCategoryID As System.Web.UI.WebControls.DropDownList", "Protected WithEvents cbDiscontinued As System.Web.UI.WebControls.CheckBox",
			"Protected WithEvents cvReleaseDate As System.Web.UI.WebControls.CompareValidator", "ByVal productID As Integer) As Product",
			"product.CategoryID = WebUIHelper.getNullableInteger(ddlCategoryID.SelectedValue)")]
		[InlineData("028", "Product", ".aspx",
			"<%@ Page Language=\"C#\" MasterPageFile=\"Site.master\" AutoEventWireup=\"true\" CodeFile=\"ProductEdit.aspx.cs\" Inherits=\"Northwind.Web.ProductEdit\" Title=\"Product Maintenance\" %>",
			"<asp:Content ID=\"ctProductEdit\" ContentPlaceHolderID=\"cphSite\" Runat=\"Server\">", "<input id=\"hdnProductID\" type=\"hidden\" runat=\"server\">",
			"<asp:textbox id=\"tbProductName\" CssClass=\"textEntry\" runat=\"server\" MaxLength=\"40\" size=\"30\">", "ControlToValidate=\"tbProductName\">Product Name is Required",
			"<asp:dropdownlist id=\"ddlCategoryID\"", "<asp:checkbox id=\"cbDiscontinued\"", "ControlToValidate=\"tbReleaseDate\" Type=\"Date\"", "</asp:Content>", "!rfvCategoryID")]
		// list
		[InlineData("005", "Product", ".cs", "public partial class ProductList : System.Web.UI.Page", "ICollection productCollection = null;",
			"else if (Request.Params[CATEGORY_ID_PARAM] != null)", "NullableInt.Parse(Request.Params[CATEGORY_ID_PARAM]));", "productCollection = productDao.ListProducts();",
			"private const int VIEW_LINK_COLUMN = 6;", "private const int DELETE_LINK_COLUMN = 8;", "productID = (int)dgProducts.DataKeys[e.Item.ItemIndex];",
			"protected String GetCategoryCategoryName(NullableInt categoryID)", "categoryCollectionDictionary, \"CategoryName\");")]
		[InlineData("006", "Product", ".vb", "Partial Class ProductList", "Protected categoryCollectionDictionary As CategoryDictionary",
			"ElseIf Request.Params.Item(CATEGORY_ID_PARAM) <> String.Empty Then", "productCollection = productDao.ListProducts()", "Private Const EDIT_LINK_COLUMN As Integer = 7",
			"productID = CType(dgProducts.DataKeys().Item(e.Item.ItemIndex()), Integer)",
			"Protected Function getCategoryCategoryName(ByVal categoryID As NullableInteger) As String", "categoryCollectionDictionary, \"CategoryName\")")]
		[InlineData("008", "Order_Detail", ".vb", "Public Class OrderDetailList", "Inherits System.Web.UI.UserControl", "Private Const DELETE_LINK_COLUMN As Integer = 6",
			"Public Const ORDER_ID_PARAM As String =  \"orderID\"", "Dim orderDetail As New OrderDetail(combinedKey)",
			"orderDetailDao.deleteOrderDetail(orderDetail.OrderID, orderDetail.LineNo)")]
		[InlineData("007", "Order_Detail", ".ascx",
			"<%@ Control Language=\"cs\" AutoEventWireup=\"false\" Codebehind=\"OrderDetailList.ascx.cs\" Inherits=\"Northwind.Web.OrderDetailList\"",
			"DataKeyField=\"CombinedKey\"", "<asp:BoundColumn HeaderText=\"Line No\" DataField=\"LineNo\"",
			"href='<%#\"OrderDetailEdit.aspx\" + \"?OrderID=\" + DataBinder.Eval(Container.DataItem, \"OrderID\")  + \"&LineNo=\" + DataBinder.Eval(Container.DataItem, \"LineNo\") %>'>Edit</a>")]
		[InlineData("032", "Product", ".aspx",
			"<%@ Page Language=\"C#\" MasterPageFile=\"Site.master\" AutoEventWireup=\"true\" CodeFile=\"ProductList.aspx.cs\" Inherits=\"Northwind.Web.ProductList\" Title=\"Product List\" %>",
			"<asp:Content ID=\"ctProductList\" ContentPlaceHolderID=\"cphSite\" Runat=\"Server\">", "AllowPaging=\"True\" PageSize=\"20\"", "DataKeyField=\"ProductID\"",
			"<%# GetCategoryCategoryName(((Northwind.Models.Product)Container.DataItem).CategoryID)%>", "DataFormatString=\"{0:d}\" SortExpression=\"ReleaseDate\"",
			"DataNavigateUrlFormatString=\"ProductView.aspx?ProductID={0}\"", "<asp:HyperLink id=\"lnkSearch\" runat=\"server\" NavigateUrl=\"ProductSearchPage.aspx\">")]
		// search
		[InlineData("013", "Product", ".cs", "public partial class ProductSearchPage : System.Web.UI.Page", "ddlCategoryID.Items.Insert(0, new ListItem(\"(any)\", \"\"));",
			"product.ProductName = WebUIHelper.GetString(tbProductName.Text);", "product.CategoryID = WebUIHelper.GetNullableInt(ddlCategoryID.SelectedValue);",
			"Response.Redirect(LIST_PAGE + \"?searchParams=\" + product.ValuesString);", "!product.Discontinued")]
		[InlineData("015", "Product", ".vb", "Partial Class ProductSearchPage", "InitForm()", "Private Function GetProductSearchFromControls() As ProductSearch",
			"productSearch.UnitPrice = WebUIHelper.GetNullableDecimal(tbUnitPrice.Text)", "Response.Redirect(LIST_PAGE & \"?searchParams=\" & productSearch.ValuesString)")]
		[InlineData("014", "Product", ".aspx",
			"<%@ Page Language=\"C#\" MasterPageFile=\"Site.master\" AutoEventWireup=\"true\" CodeFile=\"ProductSearchPage.aspx.cs\" Inherits=\"Northwind.Web.ProductSearchPage\" Title=\"Product Search\" %>",
			"<form id=\"ProductSearch\" method=\"post\" runat=\"server\">", "<asp:textbox id=\"tbProductName\" CssClass=\"textEntry\" runat=\"server\" MaxLength=\"40\" size=\"30\">",
			"<asp:dropdownlist id=\"ddlCategoryID\"", "ControlToValidate=\"tbUnitPrice\" Type=\"Double\"", "</asp:Content>", "!Discontinued")]
		// view detail
		[InlineData("017", "Product", ".cs", "public partial class ProductView : System.Web.UI.Page", "LoadProductInformation(int.Parse(Request.QueryString[PRODUCT_ID_PARAM]));",
			"private String GetCategoryLookup(DatabaseManager dbManager, int categoryID)", "lblCategoryIDValue.Text = GetCategoryLookup(dbManager, product.CategoryID.Value);",
			"lblDiscontinuedValue.Text = product.Discontinued ? \"Yes\" : \"No\";", "lblReleaseDateValue.Text = product.ReleaseDate.ToShortDateString();")]
		[InlineData("018", "Order_Detail", ".vb", "Partial Class OrderDetailView",
			"LoadOrderDetailInformation(CType(Request.QueryString.Item(ORDER_ID_PARAM), Integer), CType(Request.QueryString.Item(LINE_NO_PARAM), String))",
			"Private Sub LoadOrderDetailInformation(ByVal orderID As Integer, ByVal lineNo As String)", "orderDetail = orderDetailDao.FindOrderDetail(orderID, lineNo)",
			"lblLineNoValue.Text = Server.HtmlEncode(orderDetail.LineNo)")]
		[InlineData("019", "Product", ".ascx",
			"<%@ Control Language=\"cs\" AutoEventWireup=\"false\" Codebehind=\"ProductView.ascx.cs\" Inherits=\"Northwind.Web.ProductView\"",
			"<legend id=\"fsLegend\" runat=\"server\">Product</legend>", "<asp:label id=\"lblCategoryID\" runat=\"server\">Category ID:</asp:label>", "lblCategoryIDValue")]
		[InlineData("030", "Product", ".aspx",
			"<%@ Page Language=\"C#\" MasterPageFile=\"Site.master\" AutoEventWireup=\"true\" CodeFile=\"ProductView.aspx.cs\" Inherits=\"Northwind.Web.ProductView\" Title=\"Product Details\" %>",
			"<asp:Content ID=\"ctProductView\" ContentPlaceHolderID=\"cphSite\" Runat=\"Server\">", "ID=\"lnkList\">Product List</asp:LinkButton>",
			"<asp:label id=\"lblReleaseDateValue\" runat=\"server\"></asp:label>", "</asp:Content>")]
		// project items: menus list the three tables, linking to their search pages
		[InlineData("004", "Menu", ".ascx",
			"<%@ Control Language=\"c#\" AutoEventWireup=\"false\" Codebehind=\"Menu.ascx.cs\" Inherits=\"Northwind.Controls.Menu\"",
			"<td><a href=\"CategorySearchPage.aspx\">Categories</a></td>", "<td><a href=\"OrderDetailSearchPage.aspx\">Order Details</a></td>")]
		[InlineData("011", "Header.ascx", ".ascx",
			"<%@ Control Language=\"c#\" AutoEventWireup=\"false\" Codebehind=\"Header.ascx.cs\" Inherits=\"Northwind.Controls.Header\"",
			"<title>Northwind</title>", "<td><a href=\"ProductSearchPage.aspx\">Products</a></td><td>|</td>")]
		[InlineData("016", "Site.master", ".master", "<%@ Master Language=\"C#\" AutoEventWireup=\"true\" CodeFile=\"Site.master.cs\" Inherits=\"Site\" %>",
			"<td class=\"leftMenuItem\"><a href=\"ProductSearchPage.aspx\">Products</a></td>", "<asp:contentplaceholder id=\"cphSite\" runat=\"server\">")]
		[InlineData("026", "Default.aspx", ".aspx",
			"<%@ Page Language=\"C#\" MasterPageFile=\"Site.master\" AutoEventWireup=\"true\" CodeFile=\"Default.aspx.cs\" Inherits=\"Northwind._Default\" Title=\"Northwind\" %>",
			"<asp:Content ID=\"ctDefault\" ContentPlaceHolderID=\"cphSite\" Runat=\"Server\">")]
		[InlineData("009", "Footer.ascx", ".ascx",
			"<%@ Control Language=\"cs\" AutoEventWireup=\"false\" Codebehind=\"Footer.ascx.cs\" Inherits=\"Northwind.Controls.Footer\"", "<!-- End Content -->", "</html>", "!<td>")]
		[InlineData("010", "PageHeader", ".ascx",
			"<%@ Control Language=\"cs\" AutoEventWireup=\"false\" Codebehind=\"PageHeader.ascx.cs\" Inherits=\"Northwind.Controls.PageHeader\"",
			"<title>Northwind</title>", "<span id=\"divGreeting\" runat=\"server\"")]
		[InlineData("012", "Header.ascx", ".vb", "Namespace Controls", "Public Class Header", "Inherits System.Web.UI.UserControl", "End Namespace")]
		[InlineData("029", "Menu", ".cs", "namespace Northwind.Controls", "public class Menu : System.Web.UI.UserControl",
			"this.Load += new System.EventHandler(this.Page_Load);")]
		[InlineData("024", "Default.aspx", ".vb", "Partial Class _Default", "Inherits System.Web.UI.Page", "!Namespace")]
		[InlineData("025", "Site.master", ".vb", "Partial Class Site", "Inherits System.Web.UI.MasterPage")]
		public void WritesFile(string folder, string item, string extension, params string[] lines)
		{
			// Passes the row on unchanged. The three fixed arguments pick one generated output,
			// and every entry in lines, with or without a leading "!", is checked against that
			// output, so a new case needs only another InlineData row.
			GeneratorHarness.AssertWrites(folder, item, extension, lines);
		}

		/// <summary>
		/// Covers a column the sample project does not have: a Product column whose lookup target,
		/// Order_Detail, has a composite key. The expected line builds the OrderDetail from the
		/// column value converted to a string (ToString() in C#, CStr in VB). This uses the
		/// combined-key constructor also seen in row 008, not the int form that row 017 expects for
		/// the single-key Category lookup.
		/// </summary>
		[Theory]
		[InlineData("017", ".cs", "OrderDetail orderDetail = new OrderDetail(product.OrderLine.ToString());")]
		[InlineData("018", ".vb", "Dim orderDetail As New OrderDetail(CStr(product.OrderLine))")]
		public void ViewBuildsCompositeKeyLookupFromColumnValue(string folder, string extension, string line)
		{
			// Product's OrderLine holds the combined key of Order_Detail.
			string project = Path.GetTempFileName();
			// GetTempFileName creates an empty file with a unique name, and the sample project
			// text is written into it. Replace inserts the nullable string OrderLine column, with
			// Lookup Order_Detail, just before every UnitPrice column element. If the sample held
			// no such element, the copy would be identical to the sample.
			File.WriteAllText(project, File.ReadAllText(GeneratorHarness.Sample).Replace("<Column Name=\"UnitPrice\"",
				"<Column Name=\"OrderLine\" DbType=\"string\" IsNullable=\"true\" Lookup=\"Order_Detail\" LookupTextField=\"Quantity\" /><Column Name=\"UnitPrice\""));
			// The try starts only after the temp project is written. The finally then deletes it
			// whether Assert.Contains passes or throws, so a failing assertion does not leave the
			// file behind.
			try
			{
				// With two string arguments, Assert.Contains checks for a substring in the text
				// Generate returns for the changed project, so spacing must match exactly. A
				// leading "!" here would be searched for literally.
				Assert.Contains(line, GeneratorHarness.Generate(folder, "Product", extension, project));
			}
			finally
			{
				// Runs after Generate and the assertion have finished or thrown.
				File.Delete(project);
			}
		}
	}
}
