using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Generators
{
	// Models, collections, dictionaries and search models on the sample project: Product has nullable
	// columns and a lookup, Order_Detail the composite key (OrderID int, LineNo string).
	public class ModelGeneratorTests
	{
		/// <summary>
		/// Each case gives a plugin folder, the item it generates, the output extension and the
		/// lines the written file must contain.
		/// </summary>
		[Theory]
		[InlineData("023", "Order_Detail", ".cs", "namespace Northwind.Models", "public class OrderDetail : IEditableObject", "internal String lineNo;", "public int OrderID",
			"this.orderDetailData.orderID = int.Parse(paramValues[0]);", "this.orderDetailData.lineNo = paramValues[1];",
			"return this.orderDetailData.orderID.ToString() + KEY_DELIMITER + this.orderDetailData.lineNo.ToString();")]
		[InlineData("027", "Product", ".vb", "Public Class Product", "Private _categoryID As NullableInteger", "Public Property ProductID() As Integer",
			"Public Property UnitPrice() As NullableDecimal", "Public Property ReleaseDate() As NullableDate")]
		[InlineData("037", "Order_Detail", ".java", "package Northwind.Models;", "public class OrderDetail {", "private String lineNo;", "public int getOrderID() {",
			"orderID = Integer.parseInt(tokenizer.nextToken());", "lineNo = tokenizer.nextToken();", "return orderID + KEY_DELIMITER + lineNo;")]
		[InlineData("066", "Order_Detail", ".vb", "Namespace Models", "Public Class OrderDetail", "Friend lineNo As String", "Public Property Discount() As Double",
			"Private orderDetailData As OrderDetailValues", "Me.orderDetailData.orderID = CType(params(0), Integer)", "Return Me.orderDetailData.orderID.ToString() & KEY_DELIMITER & Me.orderDetailData.lineNo.ToString()")]
		[InlineData("020", "Product", ".cs", "public class ProductCollection : CollectionBase", "public Product this[ int index ]", "public int Add( Product value )",
			"if ( !(value is Northwind.Models.Product) )", "public void SortUnitPrice()", "Sort(\"UnitPrice\");")]
		[InlineData("033", "Product", ".java", "public class ProductCollection extends AbstractCollection {", "public boolean add(Product product) {")]
		[InlineData("063", "Product", ".vb", "Public Class ProductCollection", "Default Public Property Item(ByVal index As Integer) As Product",
			"If Not (TypeOf value Is Northwind.Models.Product) Then", "InnerList.Sort(New IxlaZo.Common.ClassSorter(propertyName, sortDirection))",
			"InnerList.Sort(New IxlaZo.Common.ClassSorter(propertyName, sortDirection, lookupValues, lookupSortProperty))")]
		[InlineData("022", "Product", ".cs", "public class ProductDictionary : DictionaryBase", "public Product this[ int ProductID ]", "public intCollection Keys",
			"public ProductCollection Values", "if ( !(ProductID is System.Int32) )")]
		[InlineData("036", "Product", ".java", "public class ProductDictionary extends AbstractMap {", "public void put(Integer ProductID, Product product) {")]
		[InlineData("065", "Product", ".vb", "Default Public Property Item(ByVal ProductID As Integer) As Product", "Public ReadOnly Property Keys() As IntegerCollection",
			"If Not (TypeOf ProductID Is System.Int32) Then")]
		[InlineData("039", "Product", ".java", "public class ProductSearch", "private Integer categoryID;", "private BigDecimal unitPrice;",
			"categoryID = TypeHelper.getInteger(tokens[2]);", "if (categoryID != null) {")]
		[InlineData("067", "Product", ".vb", "Public Class ProductSearch", "Private _categoryID As NullableInteger", "_categoryID = NullableInteger.Parse(params(2))",
			"If Not _unitPrice Is Nothing Then")]
		public void WritesClassMembersAndKeys(string folder, string item, string extension, params string[] lines)
		{
			GeneratorHarness.AssertWrites(folder, item, extension, lines);
		}

		[Fact]
		public void SearchModelHoldsOnlySearchedColumns()
		{
			// Going by the test name, the "!" entries are columns the search model must leave out.
			GeneratorHarness.AssertWrites("039", "Product", ".java", new[] { "!discontinued", "!productID" });
		}

		[Theory]
		[InlineData("023", "Product", ".cs", "Custom Code")]
		[InlineData("066", "Product", ".vb", "Custom Member Variables")]
		[InlineData("045", "Messages", ".properties", "Custom Properties")]
		[InlineData("016", "Site.master", ".master", "premenu")]
		public void UserCodeSectionSurvivesRegeneration(string folder, string item, string extension, string section)
		{
			// A fresh temp file on every run keeps runs from reading each other's output. The "N"
			// format writes the Guid as 32 hex digits without hyphens.
			string output = Path.Combine(Path.GetTempPath(), "gen-" + Guid.NewGuid().ToString("N") + extension);
			try
			{
				SourceCutter.Runner.Run(GeneratorHarness.Sample, GeneratorHarness.PluginFolder(folder), item, output);
				var lines = File.ReadAllLines(output).ToList();
				// If the marker is missing, FindIndex gives -1 and the line goes to the top of the
				// file. The test then fails in the checks below rather than here.
				lines.Insert(lines.FindIndex(l => l.Contains("BEGIN USER CODE: " + section)) + 1, "kept by hand");
				File.WriteAllLines(output, lines);
				// The second run writes to the same path, so the hand-written line must come
				// through it between the BEGIN and END markers.
				SourceCutter.Runner.Run(GeneratorHarness.Sample, GeneratorHarness.PluginFolder(folder), item, output);
				string[] regenerated = File.ReadAllLines(output);
				// If the line was dropped, at is -1 and the indexing below throws, which fails the
				// test.
				int at = Array.FindIndex(regenerated, l => l == "kept by hand");
				Assert.Contains("BEGIN USER CODE: " + section, regenerated[at - 1]);
				Assert.Contains("END USER CODE: " + section, regenerated[at + 1]);
			}
			finally
			{
				// Runs even when an assert fails, so no temp files are left behind.
				File.Delete(output);
			}
		}
	}
}
