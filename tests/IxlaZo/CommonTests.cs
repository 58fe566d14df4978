/*
 * Checks the shared IxlaZo.Common value types and helpers by their observable results: parsing
 * text into nullable wrappers by type name, comparing and equating those wrappers, typed
 * collections that refuse foreign elements, a reflection-driven sorter, a property copier and
 * comparer, and a string splitter. Person is the sample class for the sorter, copier and comparer
 * cases, and People builds the fixed list whose expected orders are traced below.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using IxlaZo.Common;
using IxlaZo.Common.Collections;
using Xunit;

namespace IxlaZo.Tests
{
	public class NullableTypesTests
	{
		public NullableTypesTests()
		{
			// xUnit builds a new instance for every test, so this runs before each one; under the
			// invariant culture "1.5" and "0.25" parse with "." as the decimal separator on any
			// machine.
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
		}

		/// <summary>
		/// Each expected value carries the CLR type the wrapper should hold, as in (byte)200 or
		/// 9000000000L, because a boxed int 7 does not equal a boxed long 7.
		/// </summary>
		[Theory]
		[InlineData(CommonTypes.NULLABLE_BOOLEAN, "True", true)]
		[InlineData(CommonTypes.NULLABLE_BYTE, "200", (byte)200)]
		[InlineData(CommonTypes.NULLABLE_DOUBLE, "1.5", 1.5)]
		[InlineData(CommonTypes.NULLABLE_FLOAT, "2.5", 2.5f)]
		[InlineData(CommonTypes.NULLABLE_INT, "-7", -7)]
		[InlineData(CommonTypes.NULLABLE_INT_16, "-7", (short)-7)]
		[InlineData(CommonTypes.NULLABLE_INT_32, "7", 7)]
		[InlineData(CommonTypes.NULLABLE_INT_64, "9000000000", 9000000000L)]
		[InlineData(CommonTypes.NULLABLE_INTEGER, "7", 7)]
		[InlineData(CommonTypes.NULLABLE_LONG, "5", 5L)]
		[InlineData(CommonTypes.NULLABLE_SHORT, "5", (short)5)]
		[InlineData(CommonTypes.NULLABLE_SINGLE, "0.25", 0.25f)]
		public void ParsesByTypeName(string typeName, string text, object expected)
		{
			IRazorNullable parsed = CommonTypes.GetRazorNullableTypeByName(typeName).ParseValue(text);
			// The runtime class name must equal the type-name constant itself, so each constant
			// has to spell its wrapper class exactly.
			Assert.Equal(typeName, parsed.GetType().Name);
			Assert.Equal(expected, parsed.GetValue());
		}

		[Fact]
		public void ParsesDecimalDateAndGuid()
		{
			Assert.Equal(12.34m, NullableDecimal.Parse("12.34").Value);
			Assert.Equal(new DateTime(2003, 1, 2, 14, 0, 0), NullableDate.Parse("2003-01-02 14:00").Value);
			Assert.Equal("2003-01-02", ((INullableDateTime)NullableDateTime.Parse("2003-01-02")).ToString("yyyy-MM-dd"));
			Guid g = Guid.NewGuid();
			Assert.Equal(g, CommonTypes.GetRazorNullableTypeByName(CommonTypes.NULLABLE_GUID).ParseValue(g.ToString()).GetValue());
		}

		[Theory]
		[InlineData(CommonTypes.NULLABLE_INT, null)]
		[InlineData(CommonTypes.NULLABLE_DATE, "")]
		[InlineData(CommonTypes.NULLABLE_BOOLEAN, "")]
		public void NullOrEmptyParsesToNull(string typeName, string text)
		{
			// Both null and empty text yield a null wrapper rather than a wrapper holding a
			// default value.
			Assert.Null(CommonTypes.GetRazorNullableTypeByName(typeName).ParseValue(text));
		}

		/// <summary>
		/// Non-numeric text gives FormatException, while a number out of range gives
		/// OverflowException: 40000 exceeds a short's 32767 and 256 exceeds a byte's 255; "1" is
		/// not accepted as a boolean.
		/// </summary>
		[Theory]
		[InlineData(CommonTypes.NULLABLE_INT, "abc", typeof(FormatException))]
		[InlineData(CommonTypes.NULLABLE_SHORT, "40000", typeof(OverflowException))]
		[InlineData(CommonTypes.NULLABLE_BYTE, "256", typeof(OverflowException))]
		[InlineData(CommonTypes.NULLABLE_BOOLEAN, "1", typeof(FormatException))]
		[InlineData(CommonTypes.NULLABLE_GUID, "x", typeof(FormatException))]
		public void BadTextThrows(string typeName, string text, Type exception)
		{
			Assert.Throws(exception, () => CommonTypes.GetRazorNullableTypeByName(typeName).ParseValue(text));
		}

		[Fact]
		public void UnknownTypeNameGivesNull()
		{
			Assert.Null(CommonTypes.GetRazorNullableTypeByName("nullableint"));
		}

		[Fact]
		public void CompareAndEquals()
		{
			Assert.True(CommonTypes.CompareRazorNullables(new NullableInt(3), new NullableInt(5)) < 0);
			// Null is ordered before any value and two nulls compare equal, so nulls sort first
			// when ascending.
			Assert.True(CommonTypes.CompareRazorNullables(null, new NullableInt(5)) < 0);
			Assert.True(CommonTypes.CompareRazorNullables(new NullableInt(5), null) > 0);
			Assert.Equal(0, CommonTypes.CompareRazorNullables(null, null));
			Assert.True(new NullableBoolean(false).CompareTo(new NullableBoolean(true)) < 0);
			// Wrappers of different types with the same value do not match: comparing throws
			// ArgumentException, and Equals returns false, even between the date and date-time
			// wrappers.
			Assert.Throws<ArgumentException>(() => new NullableLong(1).CompareTo(new NullableShort(1)));
			Assert.Equal(new NullableLong(5), new NullableLong(5));
			Assert.False(new NullableLong(5).Equals(new NullableShort(5)));
			Assert.False(new NullableDate(DateTime.Today).Equals(new NullableDateTime(DateTime.Today)));
		}
	}

	public class CollectionsTests
	{
		[Fact]
		public void TypedCollectionsAddFindAndRemove()
		{
			shortCollection shorts = new shortCollection();
			shorts.Add(3);
			shorts.Insert(0, 5);
			Assert.Equal(1, shorts.IndexOf(3));
			Assert.Equal((short)5, shorts[0]);

			SingleCollection singles = new SingleCollection();
			singles.Add(1.5f);
			Assert.True(singles.Contains(1.5f));

			StringCollection strings = new StringCollection();
			strings.Add("abc");
			// Lookups are case-sensitive: "ABC" is not found after adding "abc".
			Assert.Equal(-1, strings.IndexOf("ABC"));

			NullableShortCollection nShorts = new NullableShortCollection();
			nShorts.Add(new NullableShort(4));
			Assert.True(nShorts.Contains(new NullableShort(4)));

			NullableSingleCollection nSingles = new NullableSingleCollection();
			nSingles.Add(new NullableSingle(float.NaN));
			// Unlike the == operator on floats, the collection is expected to treat NaN as equal
			// to NaN, so IndexOf returns 0 and Remove empties it.
			Assert.Equal(0, nSingles.IndexOf(new NullableSingle(float.NaN)));
			nSingles.Remove(new NullableSingle(float.NaN));
			Assert.Empty(nSingles);

			IntegerCollection ints = new IntegerCollection();
			ints.Add(7);
			Assert.True(ints.Contains(7));
			ints.Remove(7);
			Assert.False(ints.Contains(7));
		}

		[Fact]
		public void UntypedValuesAreRejected()
		{
			// Through the untyped IList interface no conversion is made: a boxed int is refused by
			// the short collection and a boxed short by the integer collection, each with
			// ArgumentException.
			Assert.Throws<ArgumentException>(() => ((IList)new shortCollection()).Add(5));
			Assert.Throws<ArgumentException>(() => ((IList)new IntegerCollection()).Add((short)5));
			Assert.Throws<ArgumentException>(() => ((IList)new StringCollection()).Add(5));
			NullableShortCollection nShorts = new NullableShortCollection();
			nShorts.Add(new NullableShort(1));
			Assert.Throws<ArgumentException>(() => ((IList)nShorts)[0] = new NullableSingle(1));
		}
	}

	public class Person
	{
		public string Name { get; set; }
		public int Age { get; set; }
		public Person Boss { get; set; }
		public int Code { get; set; }
		public NullableInt32 Key { get; set; }
		public string ReadOnly { get { return "r"; } }
	}

	public class ClassSorterTests
	{
		private static string Names(ArrayList list)
		{
			string s = "";
			foreach (Person p in list)
				s += (p == null ? "-" : p.Name) + " ";
			return s.Trim();
		}

		private static ArrayList People()
		{
			Person ann = new Person { Name = "ann", Age = 40 };
			Person bob = new Person { Name = "Bob", Age = 30 };
			// Order before sorting is cy, Bob, null, Al; cy's boss is Bob (age 30), Al's is ann
			// (age 40), and Bob has no boss.
			return new ArrayList { new Person { Name = "cy", Age = 20, Boss = bob }, bob, null, new Person { Name = "Al", Age = 50, Boss = ann } };
		}

		/// <summary>
		/// Traced on People: by Name the null comes first ascending and last descending; by
		/// Boss.Age, Bob, whose Boss is null, goes before cy (boss 30) and Al (boss 40).
		/// </summary>
		[Theory]
		[InlineData("Name", ListSortDirection.Ascending, "- Al Bob cy")]
		[InlineData("Name", ListSortDirection.Descending, "cy Bob Al -")]
		[InlineData("Age", ListSortDirection.Ascending, "- cy Bob Al")]
		[InlineData("Boss.Age", ListSortDirection.Ascending, "- Bob cy Al")]
		public void SortsByPropertyPathAndDirection(string sortBy, ListSortDirection direction, string expected)
		{
			ArrayList list = People();
			list.Sort(new ClassSorter(sortBy, direction));
			Assert.Equal(expected, Names(list));
		}

		[Fact]
		public void CaseInsensitiveUnlessTurnedOff()
		{
			ClassSorter sorter = new ClassSorter("Name", ListSortDirection.Ascending);
			Person lower = new Person { Name = "a" }, upper = new Person { Name = "A" };
			// Comparison ignores case by default, so "a" and "A" compare equal until
			// CaseInsensitive is set false.
			Assert.Equal(0, sorter.Compare(lower, upper));
			sorter.CaseInsensitive = false;
			Assert.NotEqual(0, sorter.Compare(lower, upper));
		}

		[Fact]
		public void SortsByLookedUpProperty()
		{
			Hashtable lookup = new Hashtable { { 1, new Person { Name = "zed" } }, { 2, new Person { Name = "amy" } } };
			ArrayList list = new ArrayList { new Person { Name = "one", Code = 1, Key = new NullableInt32(1) }, new Person { Name = "none", Code = 9 }, new Person { Name = "two", Code = 2, Key = new NullableInt32(2) } };
			// Code is used as a key into lookup and the found Person's Name decides the order: 1
			// gives "zed", 2 gives "amy", 9 finds nothing, so ascending is none, two, one.
			list.Sort(new ClassSorter("Code", ListSortDirection.Ascending, lookup, "Name"));
			Assert.Equal("none two one", Names(list));
			// The NullableInt32 keys are expected to find entries stored under plain ints, and the
			// null Key puts "none" last when descending.
			list.Sort(new ClassSorter("Key", ListSortDirection.Descending, lookup, "Name"));
			Assert.Equal("one two none", Names(list));
		}
	}

	public class ClassValueCopierComparerTests
	{
		[Fact]
		public void CopiesAndComparesProperties()
		{
			Person boss = new Person { Name = "b" };
			Person source = new Person { Name = "x", Age = 3, Boss = boss };
			Person copy = new Person();
			new ClassValueCopier(typeof(Person)).Copy(source, copy);
			Assert.Equal("x", copy.Name);
			Assert.Same(boss, copy.Boss);
			ClassValueComparer comparer = new ClassValueComparer(typeof(Person));
			Assert.True(comparer.Compare(source, copy));
			copy.Age = 4;
			Assert.False(comparer.Compare(source, copy));
			// After removing Age from the comparer, the differing ages 3 and 4 no longer count.
			comparer.RemovePropertyComparer("Age");
			Assert.True(comparer.Compare(source, copy));
		}

		[Fact]
		public void RemovedPropertyIsNotCopied()
		{
			ClassValueCopier copier = new ClassValueCopier(typeof(Person));
			// The removed property keeps the target's own value while the others, here Age, are
			// still copied.
			copier.RemovePropertyCopier("Name");
			Person copy = new Person { Name = "keep" };
			copier.Copy(new Person { Name = "x", Age = 9 }, copy);
			Assert.Equal("keep", copy.Name);
			Assert.Equal(9, copy.Age);
		}

		[Fact]
		public void NullsCompareEqualOnlyToNull()
		{
			ClassValueComparer comparer = new ClassValueComparer(typeof(Person));
			Assert.True(comparer.Compare(new Person(), new Person()));
			Assert.False(comparer.Compare(new Person(), new Person { Name = "x" }));
		}
	}

	public class StringHelperTests
	{
		[Theory]
		[InlineData("a,,b", "a|null|b")]
		[InlineData("", "null")]
		[InlineData("a;b,c", "a|b|c")]
		public void SplitTurnsEmptyPartsIntoNull(string input, string expected)
		{
			// Both ',' and ';' split; each empty piece becomes null, so "a,,b" gives a, null, b
			// and the empty string gives one null element.
			string[] parts = StringHelper.Split(input, new char[] { ',', ';' });
			Assert.Equal(expected, string.Join("|", Array.ConvertAll(parts, p => p ?? "null")));
		}

		[Fact]
		public void SplitOfNullIsNull()
		{
			Assert.Null(StringHelper.Split(null, new char[] { ',' }));
		}
	}
}
