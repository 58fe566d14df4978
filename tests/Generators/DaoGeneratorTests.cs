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
			// ADD_DB_COLS leaves out the identity key ProductID, so the insert has five
			// placeholders and the new key is read back from lastIdentity; the contains search
			// wraps ProductName in % for LIKE, while UnitPrice uses >=.
			GeneratorHarness.AssertWrites("021", "Product", ".cs", new[] {
				"ADD_DB_COLS = \"[ProductName], [CategoryID], [UnitPrice], [Discontinued], [ReleaseDate]\";",
				"DB_COLS = \"[ProductID], [ProductName], [CategoryID], [UnitPrice], [Discontinued], [ReleaseDate]\";",
				"product.CategoryID = OleDbHelper.GetNullableIntFromDbCol(reader, \"CategoryID\");",
				"\" FROM [Product]\" +",
				"\"[ProductName] LIKE ?\";",
				"\"[UnitPrice] >= ?\";",
				"OleDbHelper.AddStringToCommand(selectCommand, \"?\", \"%\" + searchParams.ProductName + \"%\");",
				"public ProductCollection ListProductsForCategoryID(IxlaZo.Common.NullableInt categoryID)",
				"\"?, ?, ?, ?, ?)\";",
				"product.ProductID = Convert.ToInt32(lastIdentity);",
				"public Product FindProduct(int productID)",
				"\" WHERE [ProductID] = ?\";" });
		}

		[Fact]
		public void JavaDaoUpdatesCompositeKey()
		{
			// The update binds the four DB_COLS as parameters 1 to 4, so the original key parts
			// follow at 5 (OrderID) and 6 (LineNo) for the WHERE clause.
			GeneratorHarness.AssertWrites("035", "Order_Detail", ".java", new[] {
				"DB_COLS = \"[OrderID], [LineNo], [Quantity], [Discount]\";",
				"public int updateOrderDetail(OrderDetail orderDetail, int orderIDOriginal, String lineNoOriginal) throws SQLException {",
				"\" WHERE [OrderID] = ? AND [LineNo] = ?\";",
				"SqlHelper.setPreparedStatementint(ps, 5, orderIDOriginal);",
				"SqlHelper.setPreparedStatementString(ps, 6, lineNoOriginal);",
				"public OrderDetail findOrderDetail(int orderID, String lineNo) throws SQLException {",
				"orderDetailDictionary.put(nextOrderDetail.getCombinedKey(), nextOrderDetail);" });
		}

		[Fact]
		public void VisualBasicDaoReadsAndFinds()
		{
			GeneratorHarness.AssertWrites("064", "Product", ".vb", new[] {
				"Protected Const ADD_DB_COLS As String = \"[ProductName], [CategoryID], [UnitPrice], [Discontinued], [ReleaseDate]\"",
				"product.CategoryID = OleDbHelper.GetNullableIntegerFromDbCol(reader, \"CategoryID\")",
				"OleDbHelper.AddNullableIntegerToCommand(selectCommand, \"?\", searchParams.CategoryID)",
				"Public Function ListProductsForCategoryID(categoryID As IxlaZo.Common.NullableInteger) As ProductCollection",
				"Public Function FindProduct(ByVal productID As Integer) As Product" });
		}
	}
}
