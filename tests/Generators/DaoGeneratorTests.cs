using Xunit;

namespace Tests.Generators
{
	// DAOs on the sample project: Product has an identity key, nullable columns, searched columns
	// (ProductName contains, CategoryID equals, UnitPrice at least) and is found by CategoryID;
	// Order_Detail has a composite key that the DAO may update.
	public class DaoGeneratorTests
	{
		[Fact]
		public void CSharpDaoReadsWritesAndSearches()
		{
			string code = GeneratorHarness.Generate("021", "Product", ".cs");
			Assert.Contains("ADD_DB_COLS = \"[ProductName], [CategoryID], [UnitPrice], [Discontinued], [ReleaseDate]\";", code);
			Assert.Contains("DB_COLS = \"[ProductID], [ProductName], [CategoryID], [UnitPrice], [Discontinued], [ReleaseDate]\";", code);
			Assert.Contains("product.CategoryID = OleDbHelper.GetNullableIntFromDbCol(reader, \"CategoryID\");", code);
			Assert.Contains("\" FROM [Product]\" +", code);
			Assert.Contains("\"[ProductName] LIKE ?\";", code);
			Assert.Contains("\"[UnitPrice] >= ?\";", code);
			Assert.Contains("OleDbHelper.AddStringToCommand(selectCommand, \"?\", \"%\" + searchParams.ProductName + \"%\");", code);
			Assert.Contains("public ProductCollection ListProductsForCategoryID(IxlaZo.Common.NullableInt categoryID)", code);
			Assert.Contains("\"?, ?, ?, ?, ?)\";", code);
			Assert.Contains("product.ProductID = Convert.ToInt32(lastIdentity);", code);
			Assert.Contains("public Product FindProduct(int productID)", code);
			Assert.Contains("\" WHERE [ProductID] = ?\";", code);
		}

		[Fact]
		public void JavaDaoUpdatesCompositeKey()
		{
			string code = GeneratorHarness.Generate("035", "Order_Detail", ".java");
			Assert.Contains("DB_COLS = \"[OrderID], [LineNo], [Quantity], [Discount]\";", code);
			Assert.Contains("public int updateOrderDetail(OrderDetail orderDetail, int orderIDOriginal, String lineNoOriginal) throws SQLException {", code);
			Assert.Contains("\" WHERE [OrderID] = ? AND [LineNo] = ?\";", code);
			Assert.Contains("SqlHelper.setPreparedStatementint(ps, 5, orderIDOriginal);", code);
			Assert.Contains("SqlHelper.setPreparedStatementString(ps, 6, lineNoOriginal);", code);
			Assert.Contains("public OrderDetail findOrderDetail(int orderID, String lineNo) throws SQLException {", code);
			Assert.Contains("orderDetailDictionary.put(nextOrderDetail.getCombinedKey(), nextOrderDetail);", code);
		}

		[Fact]
		public void VisualBasicDaoReadsAndFinds()
		{
			string code = GeneratorHarness.Generate("064", "Product", ".vb");
			Assert.Contains("Protected Const ADD_DB_COLS As String = \"[ProductName], [CategoryID], [UnitPrice], [Discontinued], [ReleaseDate]\"", code);
			Assert.Contains("product.CategoryID = OleDbHelper.GetNullableIntegerFromDbCol(reader, \"CategoryID\")", code);
			Assert.Contains("OleDbHelper.AddNullableIntegerToCommand(selectCommand, \"?\", searchParams.CategoryID)", code);
			Assert.Contains("Public Function ListProductsForCategoryID(categoryID As IxlaZo.Common.NullableInteger) As ProductCollection", code);
			Assert.Contains("Public Function FindProduct(ByVal productID As Integer) As Product", code);
		}
	}
}
