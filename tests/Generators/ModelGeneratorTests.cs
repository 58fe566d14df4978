using Xunit;

namespace Tests.Generators
{
	public class ModelGeneratorTests
	{
		[Fact]
		public void CSharpModelHasPropertiesAndCombinedKey()
		{
			string code = GeneratorHarness.Generate("023", "Order_Detail", ".cs");
			Assert.Contains("namespace Northwind.Models", code);
			Assert.Contains("public class OrderDetail : IEditableObject", code);
			Assert.Contains("public int OrderID", code);
			Assert.Contains("this.orderDetailData.orderID = int.Parse(paramValues[0]);", code);
			Assert.Contains("this.orderDetailData.lineNo = paramValues[1];", code);
		}
	}
}
