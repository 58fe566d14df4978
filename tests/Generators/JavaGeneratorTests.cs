/*
 * Checks the Java generators against sample output in the same way as the ASP.NET tests. Each row
 * gives a numbered output folder, the item (a table class or a project file such as web.xml or
 * faces-config.xml), the extension, and the lines the generated text must hold. The rows cover two
 * page styles whose pieces refer to each other. In the command style, Controller builds a
 * RazorCommandFactory whose COMMAND_PACKAGE is Northwind.commands, the package of ProductCommand
 * in row 038. In the JSF style, faces-config.xml names the Northwind.web beans that the h: pages
 * bind to.
 */
using Xunit;

namespace Tests.Generators
{
	// JSP and JSF pages, beans and project items on the sample project (internationalized): Product has
	// a lookup to Category and the list filter CategoryID, Order_Detail the composite, updatable key.
	// A line starting with "!" must be absent.
	public class JavaGeneratorTests
	{
		[Theory]
		[InlineData("038", "Product", ".java", "package Northwind.commands;", "public class ProductCommand implements RazorCommand {",
			"public final static String CATEGORY_ID_PARAM = \"categoryID\";", "public final static int ITEMS_PER_PAGE = 20;",
			"product.setUnitPrice(RequestHelper.getBigDecimalParameter(request, UNIT_PRICE_PARAM));",
			"else if (RequestHelper.getStringParameter(request, CATEGORY_ID_PARAM) != null)", "productCollection = productDao.listProductsForCategoryID(",
			"if (!\"POST\".equals(request.getMethod())) {")]
		[InlineData("054", "Order_Detail", ".jsp", "<jsp:useBean id=\"orderDetail\" class=\"Northwind.Models.OrderDetail\" scope=\"request\"/>",
			"<input type=\"hidden\" name=\"functionalArea\" value=\"orderDetailArea\">",
			"<input type=\"hidden\" name=\"lineNoOriginal\" value=\"<c:out value=\"${requestScope.lineNoOriginal}\"/>\">",
			"<razor:text beanName=\"orderDetail\" property=\"lineNo\"", "maxLength=\"10\" size=\"10\" />")]
		[InlineData("056", "Product", ".jsp", "<c:forEach var=\"product\" items=\"${productCollection}\" varStatus=\"rowInfo\">",
			"<razor:lookup beanName=\"product\" property=\"categoryID\"", "items=\"categoryCollectionMap\" ", "&sort=unitPrice&sortDirection=1",
			"<td><a href='<c:out value=\"${editProductUrl}&productID=${product.productID}\"/>'>Edit</a></td>", "recordsPerPage=\"20\"",
			"<td><form method=\"post\" action='<c:out value=\"${deleteProductUrl}&productID=${product.productID}\"/>'")]
		[InlineData("058", "Product", ".jsp", "<jsp:useBean id=\"productSearch\" class=\"Northwind.Models.ProductSearch\" scope=\"request\"/>",
			"<razor:text beanName=\"productSearch\" property=\"productName\"", "blankText=\"(any)\"", "!property=\"discontinued\"")]
		[InlineData("059", "Product", ".jsp", "<td class=\"viewValue\"><c:out value=\"${product.productName}\"/></td>",
			"<razor:checkboxFormat beanName=\"product\" property=\"discontinued\"/>", "itemTextProperty=\"categoryName\"",
			"<fmt:formatDate value=\"${product.releaseDate}\" pattern=\"MM/dd/yyyy\"/>")]
		[InlineData("040", "Product", ".jsp", "<h:form id=\"frmProductMaintenance\">", "value=\"#{productEditBean.product.productName}\">",
			"<f:validateLength maximum=\"40\"/>", "<f:selectItems value=\"#{productEditBean.categorySelectItems}\"/>",
			"<h:outputLabel styleClass=\"entryLabel\" value=\"#{bundle.Product_unitPrice}:\" id=\"lblUnitPrice\"/>",
			"<h:commandButton id=\"btnSave\" value=\"#{bundle.Save}\" actionListener=\"#{productEditBean.saveProduct}\"/>")]
		[InlineData("041", "Order_Detail", ".java", "package Northwind.web;", "public class OrderDetailEditBean {", "private String lineNoOriginal;",
			"String lineNo = FacesRequestHelper.getStringParameter(LINE_NO_PARAM);", "orderDetailDao.updateOrderDetail(orderDetail, orderIDOriginal, lineNoOriginal);",
			"public int getOrderIDOriginal() {")]
		[InlineData("043", "Product", ".jsp", "<h:dataTable value=\"#{productListBean.productCollection}\" var=\"product\"",
			"<h:outputText value=\"#{productListBean.categoryCollectionMap[product.categoryID].categoryName}\"/>", "<f:param name=\"sort\" value=\"unitPrice\"/>",
			"actionListener=\"#{productListBean.deleteProduct}\">", "<h:outputText value=\"#{bundle.AddProduct}\"/>")]
		[InlineData("044", "Product", ".java", "public class ProductListBean {", "private int rowsPerPage = 20;",
			"public final static String CATEGORY_ID_PARAM = \"categoryID\";", "else if (FacesRequestHelper.getStringParameter(CATEGORY_ID_PARAM) != null)",
			"productCollection = productDao.listProductsForCategoryID(", "Integer.valueOf(FacesRequestHelper.getStringParameter(CATEGORY_ID_PARAM))).toList();",
			"public Map getCategoryCollectionMap() {")]
		[InlineData("048", "Product", ".jsp", "value=\"#{productSearchBean.productSearch.productName}\">", "<f:selectItems value=\"#{productSearchBean.categorySelectItems}\"/>",
			"value=\"#{bundle.Product_unitPriceSearch}\"", "actionListener=\"#{productSearchBean.searchProducts}\"/>")]
		[InlineData("049", "Product", ".java", "public class ProductSearchBean {", "private ProductSearch productSearch;",
			"\"categoryID\", \"categoryName\", true, \"(any)\");", "public void searchProducts(ActionEvent actionEvent) throws Exception {",
			"FacesUtils.getBundleString(\"MatchAll\")")]
		[InlineData("050", "Product", ".jsp", "<h:outputText value=\"#{productViewBean.category.categoryName}\"/>",
			"<h:outputText value=\"#{productViewBean.product.discontinued ? 'Yes' : 'No'}\"/>", "<h:outputText value=\"#{bundle.ProductList}\"/>")]
		[InlineData("051", "Product", ".java", "public class ProductViewBean {", "public final static String PRODUCT_ID_PARAM = \"productID\";",
			"product = productDao.findProduct(productID);", "category = categoryDao.findCategory(product.getCategoryID().intValue());")]
		[InlineData("031", "postcontent.jsp", ".jsp", "<f:subview id=\"postcontent\">", "</f:subview>", "!<td>")]
		[InlineData("042", "faces-config.xml", ".xml", "<message-bundle>northwind</message-bundle>", "<managed-bean-name>productListBean</managed-bean-name>",
			"<managed-bean-class>Northwind.web.ProductListBean</managed-bean-class>", "<managed-bean-class>Northwind.web.OrderDetailSearchBean</managed-bean-class>")]
		[InlineData("045", "Messages", ".properties", "# BEGIN USER CODE: Custom Properties", "Product_unitPriceSearch=Unit Price",
			"ProductDeletePrompt=Are you sure you want to delete this Product?", "OrderDetailListHeader=Order Details", "MatchAll=Match All",
			"Denotesarequiredfield=Denotes a required field")]
		[InlineData("046", "header.jsp", ".jsp", "<h:outputLink value=\"product_search.jsp\">", "<h:outputText value=\"Order Details\"/>", "<!-- BEGIN USER CODE: premenu -->")]
		[InlineData("047", "precontent.jsp", ".jsp", "<f:loadBundle basename=\"northwind\" var=\"bundle\"/>", "<title>Northwind</title>",
			"<h:outputLink value=\"category_search.jsp\" id=\"lnkCategories\">")]
		[InlineData("052", "web.xml", ".xml", "<servlet-class>javax.faces.webapp.FacesServlet</servlet-class>", "<url-pattern>/faces/*</url-pattern>")]
		[InlineData("060", "web.xml", ".xml", "<servlet-class>Northwind.controller.Controller</servlet-class>", "<url-pattern>/controller</url-pattern>")]
		[InlineData("034", "RazorCommandFactory", ".java", "package Northwind.controller;", "public class RazorCommandFactory {",
			"COMMAND_PACKAGE = \"Northwind.commands\";")]
		[InlineData("053", "Controller", ".java", "package Northwind.controller;", "public class Controller extends HttpServlet {",
			"RazorCommandFactory factory = new RazorCommandFactory();")]
		[InlineData("055", "welcome.jsp", ".jsp", "<jsp:include page=\"/WEB-INF/precontent.jsp\" flush=\"true\"/>", "Welcome to Northwind")]
		[InlineData("057", "footer.jsp", ".jsp", "<!-- End Content -->", "</body>", "</html>")]
		public void WritesPageBeanOrItem(string folder, string item, string extension, params string[] lines)
		{
			// Hands the row to the same harness as the ASP.NET tests. The folder number alone
			// tells outputs apart, since item and extension can repeat, as web.xml does in 052 and
			// 060.
			GeneratorHarness.AssertWrites(folder, item, extension, lines);
		}
	}
}
