/*
 * Tests code generation for the sample project by running generator plugins, each named by a
 * folder, over a sample item and checking the text they write. Most cases pass expected lines to
 * GeneratorHarness.AssertWrites. One case compiles the generated C# Order_Detail model in memory
 * and round-trips its combined key through reflection. Another runs SourceCutter.Runner twice on
 * the same output file to check that a hand-written line inside a user code section outlives
 * regeneration.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using Microsoft.CSharp;
using Xunit;

namespace Tests.Generators
{
	// Models, collections, dictionaries and search models on the sample project: Product has nullable
	// columns and a lookup, Order_Detail the composite key (OrderID int, LineNo string).
	public class ModelGeneratorTests
	{
		/// <summary>
		/// Each row gives the plugin folder, the sample item and the output extension, then the
		/// lines expected in the output. The Order_Detail and search rows pin the same escaping in
		/// every language: "~" is written as "~0" before the delimiter is written as "~1", and
		/// reading undoes the two in reverse order.
		/// </summary>
		[Theory]
		[InlineData("023", "Order_Detail", ".cs", "namespace Northwind.Models", "public class OrderDetail : IEditableObject", "internal String lineNo;", "public int OrderID",
			"this.orderDetailData.orderID = int.Parse(paramValues[0]);",
			"this.orderDetailData.lineNo = paramValues[1].Replace(\"~1\", KEY_DELIMITER.ToString()).Replace(\"~0\", \"~\");",
			"return this.orderDetailData.orderID.ToString() + KEY_DELIMITER + this.orderDetailData.lineNo.Replace(\"~\", \"~0\").Replace(KEY_DELIMITER.ToString(), \"~1\");")]
		[InlineData("027", "Product", ".vb", "Public Class Product", "Private _categoryID As NullableInteger", "Public Property ProductID() As Integer",
			"Public Property UnitPrice() As NullableDecimal", "Public Property ReleaseDate() As NullableDate")]
		[InlineData("027", "Order_Detail", ".vb", "_lineNo = CType(params(1).Replace(\"~1\", KEY_DELIMITER).Replace(\"~0\", \"~\"), String)",
			"Return _orderID.ToString() & KEY_DELIMITER & _lineNo.Replace(\"~\", \"~0\").Replace(KEY_DELIMITER, \"~1\")")]
		[InlineData("037", "Order_Detail", ".java", "package Northwind.Models;", "public class OrderDetail {", "private String lineNo;", "public int getOrderID() {",
			"String[] keyValues = combinedKey.split(KEY_DELIMITER, -1);", "orderID = Integer.parseInt(keyValues[0]);",
			"lineNo = keyValues[1].replace(\"~1\", KEY_DELIMITER).replace(\"~0\", \"~\");",
			"return orderID + KEY_DELIMITER + lineNo.replace(\"~\", \"~0\").replace(KEY_DELIMITER, \"~1\");")]
		[InlineData("066", "Order_Detail", ".vb", "Namespace Models", "Public Class OrderDetail", "Friend lineNo As String", "Public Property Discount() As Double",
			"Private orderDetailData As OrderDetailValues", "Me.orderDetailData.orderID = CType(params(0), Integer)",
			"Me.orderDetailData.lineNo = CType(params(1).Replace(\"~1\", KEY_DELIMITER).Replace(\"~0\", \"~\"), String)",
			"Return Me.orderDetailData.orderID.ToString() & KEY_DELIMITER & Me.orderDetailData.lineNo.Replace(\"~\", \"~0\").Replace(KEY_DELIMITER, \"~1\")")]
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
			"categoryID = TypeHelper.getInteger(tokens[2]);", "if (categoryID != null) {",
			"productName = productName.replace(\"~1\", VALUE_DELIMITER).replace(\"~0\", \"~\");",
			"values.append(productName.replace(\"~\", \"~0\").replace(VALUE_DELIMITER, \"~1\"));")]
		[InlineData("067", "Product", ".vb", "Public Class ProductSearch", "Private _categoryID As NullableInteger", "_categoryID = NullableInteger.Parse(params(2))",
			"If Not _unitPrice Is Nothing Then", "_productName = Replace(Replace(params(1), \"~1\", VALUE_DELIMITER), \"~0\", \"~\")",
			"values.Append(_productName.Replace(\"~\", \"~0\").Replace(VALUE_DELIMITER, \"~1\"))")]
		public void WritesClassMembersAndKeys(string folder, string item, string extension, params string[] lines)
		{
			// All checking is left to the harness; the row values are passed on unchanged.
			GeneratorHarness.AssertWrites(folder, item, extension, lines);
		}

		/// <summary>
		/// This case runs the generated code instead of matching its text, so an encoder and
		/// decoder that each match the expected lines but disagree with each other would fail here.
		/// </summary>
		[Fact]
		public void CombinedKeyKeepsStringKeyHoldingDelimiter()
		{
			// The C# model of Order_Detail, keyed on OrderID and LineNo, reparses its own CombinedKey.
			CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(
				new CompilerParameters(new[] { typeof(IxlaZo.Grid.ValidatedDataGrid).Assembly.Location, "System.dll" }) { GenerateInMemory = true },
				GeneratorHarness.Generate("023", "Order_Detail", ".cs"));
			// The source above is compiled in memory against the assembly holding
			// IxlaZo.Grid.ValidatedDataGrid and System.dll, and the model type is then looked up
			// by its full name.
			Type type = results.CompiledAssembly.GetType("Northwind.Models.OrderDetail");
			object detail = Activator.CreateInstance(type);
			type.GetProperty("OrderID").SetValue(detail, 5);
			// The value holds "~1", the escape sequence itself. Encoding turns "~" into "~0"
			// first, so that part goes out as "~01". Decoding replaces "~1" before "~0", and "~01"
			// contains no "~1", so only "~0" becomes "~" and "A_~1" comes back whole.
			type.GetProperty("LineNo").SetValue(detail, "A_~1");
			// With one argument, CreateInstance picks the constructor taking the combined key
			// string. Per the 023 row, the generated code reads paramValues[0] as OrderID through
			// int.Parse and paramValues[1] as LineNo.
			object parsed = Activator.CreateInstance(type, type.GetProperty("CombinedKey").GetValue(detail));
			// The values are read from the new instance, not from the one that produced the key.
			Assert.Equal(5, type.GetProperty("OrderID").GetValue(parsed));
			Assert.Equal("A_~1", type.GetProperty("LineNo").GetValue(parsed));
		}

		[Fact]
		public void SearchModelHoldsOnlySearchedColumns()
		{
			GeneratorHarness.AssertWrites("039", "Product", ".java", new[] { "!discontinued", "!productID" });
		}

		/// <summary>
		/// Each row names the user code section whose BEGIN and END markers the output must
		/// contain. The rows cover C#, VB, a properties file and a master page.
		/// </summary>
		[Theory]
		[InlineData("023", "Product", ".cs", "Custom Code")]
		[InlineData("066", "Product", ".vb", "Custom Member Variables")]
		[InlineData("045", "Messages", ".properties", "Custom Properties")]
		[InlineData("016", "Site.master", ".master", "premenu")]
		public void UserCodeSectionSurvivesRegeneration(string folder, string item, string extension, string section)
		{
			// A fresh temp path per run keeps the cases apart, and the name keeps the extension of
			// the expected output.
			string output = Path.Combine(Path.GetTempPath(), "gen-" + Guid.NewGuid().ToString("N") + extension);
			try
			{
				// The first run writes the file from scratch.
				SourceCutter.Runner.Run(GeneratorHarness.Sample, GeneratorHarness.PluginFolder(folder), item, output);
				var lines = File.ReadAllLines(output).ToList();
				// The hand-written line goes directly below the section's BEGIN marker. If no line
				// contains the marker, FindIndex gives -1, so the line goes to the top.
				lines.Insert(lines.FindIndex(l => l.Contains("BEGIN USER CODE: " + section)) + 1, "kept by hand");
				File.WriteAllLines(output, lines);
				// The second run writes to the same path, which now holds the edit.
				SourceCutter.Runner.Run(GeneratorHarness.Sample, GeneratorHarness.PluginFolder(folder), item, output);
				string[] regenerated = File.ReadAllLines(output);
				// If regeneration dropped the line, at is -1 and reading regenerated[at - 1]
				// throws, failing the test.
				int at = Array.FindIndex(regenerated, l => l == "kept by hand");
				// Together with the next check, this requires the line to sit immediately between
				// the two markers, with nothing regenerated inside the section.
				Assert.Contains("BEGIN USER CODE: " + section, regenerated[at - 1]);
				Assert.Contains("END USER CODE: " + section, regenerated[at + 1]);
			}
			finally
			{
				// This runs even when an assertion fails, and File.Delete does not throw when the
				// file was never written.
				File.Delete(output);
			}
		}
	}
}
