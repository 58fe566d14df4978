/*
 * Exercises the helpers that read control text or raw strings as typed or nullable values, lock an
 * edit form, toggle sort direction, and edit query strings and request parameters; nullable
 * getters map empty text to null, plain ones throw.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using IxlaZo.Common;
using IxlaZo.Web;
using IxlaZo.Windows;
using Xunit;
using WebTextBox = System.Web.UI.WebControls.TextBox;
using WebCheckBox = System.Web.UI.WebControls.CheckBox;

namespace IxlaZo.Tests
{
	/// <summary>
	/// Tests sharing the "WinForms" collection run one after another, so forms opened by different
	/// test classes are not open together.
	/// </summary>
	[Collection("WinForms")]
	public class FormHelperTests
	{
		public FormHelperTests()
		{
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
		}

		[Fact]
		public void ReadsTypedAndNullableValues()
		{
			using (System.Windows.Forms.TextBox textBox = new System.Windows.Forms.TextBox())
			{
				textBox.Text = "42";
				Assert.Equal(42, FormHelper.GetInteger(textBox));
				Assert.Equal(new NullableInt16(42), FormHelper.GetNullableInt16(textBox.Text));
				textBox.Text = "";
				Assert.Null(FormHelper.getText(textBox));
				Assert.Null(FormHelper.GetNullableDate(textBox));
			}
			Assert.Equal(1.5m, FormHelper.GetDecimal("1.5"));
			Assert.Equal(new DateTime(2004, 12, 8), FormHelper.GetNullableDateTime("2004-12-08").Value);
			Assert.Null(FormHelper.GetNullableGuid(null));
			// An unchecked box is expected to read as false, not as null.
			using (System.Windows.Forms.CheckBox checkBox = new System.Windows.Forms.CheckBox())
				Assert.False(FormHelper.GetNullableBoolean(checkBox).Value);
		}

		/// <summary>
		/// Assert.Throws matches the exact type, so empty text must raise a plain Exception, blank
		/// text FormatException, and 99999999999, beyond an int's range, OverflowException.
		/// </summary>
		[Theory]
		[InlineData("", typeof(Exception))]
		[InlineData("  ", typeof(FormatException))]
		[InlineData("99999999999", typeof(OverflowException))]
		public void NonNullableGetterRejects(string text, Type exception)
		{
			Assert.Throws(exception, () => FormHelper.GetInteger(text));
		}

		[Fact]
		public void DisableAllControlsKeepsLabelsAndCloseButtons()
		{
			using (EditForm form = new EditForm())
			{
				GroupBox group = new GroupBox();
				System.Windows.Forms.TextBox nested = new System.Windows.Forms.TextBox();
				System.Windows.Forms.CheckBox check = new System.Windows.Forms.CheckBox();
				Label label = new Label();
				group.Controls.Add(nested);
				form.Controls.AddRange(new Control[] { group, check, label });
				// Expected below: the nested text box is locked through ReadOnly and stays
				// enabled, the check box is disabled, the label and group box are left alone, and
				// of the form's buttons only Apply is turned off.
				FormHelper.DisableAllControls(form);
				Assert.True(nested.ReadOnly);
				Assert.True(nested.Enabled);
				Assert.False(check.Enabled);
				Assert.True(label.Enabled && group.Enabled);
				Assert.True(form.Ok.Enabled && form.Cancel.Enabled);
				Assert.False(form.Apply.Enabled);
			}
		}
	}

	public class WebUIHelperTests
	{
		public WebUIHelperTests()
		{
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
		}

		[Fact]
		public void ReadsTypedAndNullableValues()
		{
			WebTextBox textBox = new WebTextBox();
			textBox.Text = "17";
			Assert.Equal(17, WebUIHelper.GetInteger(textBox));
			textBox.Text = "";
			Assert.Null(WebUIHelper.GetString(textBox));
			Assert.Null(WebUIHelper.GetNullableDate(textBox));
			Assert.Equal(new NullableByte(255), WebUIHelper.GetNullableByte("255"));
			Assert.Equal(2.5, WebUIHelper.GetDouble("2.5"));
			WebCheckBox checkBox = new WebCheckBox();
			checkBox.Checked = true;
			Assert.True(WebUIHelper.GetNullableBoolean(checkBox).Value);
		}

		/// <summary>
		/// A null string must raise exactly Exception, not a subclass; 256 is past a byte's 255.
		/// </summary>
		[Theory]
		[InlineData(null, typeof(Exception))]
		[InlineData("256", typeof(OverflowException))]
		[InlineData("x", typeof(FormatException))]
		public void NonNullableGetterRejects(string text, Type exception)
		{
			Assert.Throws(exception, () => WebUIHelper.GetByte(text));
		}

		[Fact]
		public void NullableGetterStillRejectsBadText()
		{
			// The nullable getter maps only missing text to null; malformed text still throws.
			Assert.Throws<FormatException>(() => WebUIHelper.GetNullableGuid("not-a-guid"));
		}

		/// <summary>
		/// Rows trace the rule: the same property with toggle on flips the last direction, a new
		/// property with toggle on starts Ascending, toggle off keeps the last direction, and no
		/// last direction gives Ascending.
		/// </summary>
		[Theory]
		[InlineData("Ascending", "Name", "Name", true, ListSortDirection.Descending)]
		[InlineData("Descending", "Name", "Name", true, ListSortDirection.Ascending)]
		[InlineData("Descending", "Name", "Age", true, ListSortDirection.Ascending)]
		[InlineData("Descending", "Name", "Age", false, ListSortDirection.Descending)]
		[InlineData(null, null, "Age", false, ListSortDirection.Ascending)]
		public void SortDirectionTogglesOnSameProperty(string last, string lastProperty, string newProperty, bool toggle, ListSortDirection expected)
		{
			Assert.Equal(expected, WebUIHelper.GetSortDirection(last, lastProperty, newProperty, toggle));
		}
	}

	public class RequestHelperTests
	{
		/// <summary>
		/// Removing a parameter drops it with its joining "&amp;" wherever it stands, and names
		/// match case-sensitively, so "A" leaves "a=1" in place.
		/// </summary>
		[Theory]
		[InlineData("p.aspx?a=1&b=2", "b", "p.aspx?a=1")]
		[InlineData("p.aspx?a=1&b=2&c=3", "a", "p.aspx?b=2&c=3")]
		[InlineData("p.aspx?a=1&b=2&c=3", "b", "p.aspx?a=1&c=3")]
		[InlineData("p.aspx?a=1", "A", "p.aspx?a=1")]
		public void RemovesQueryStringParameter(string query, string name, string expected)
		{
			Assert.Equal(expected, RequestHelper.RemoveQueryStringParameter(query, name));
		}

		/// <summary>
		/// The new pair is joined with "?" when the URL has no query yet and with "&amp;"
		/// otherwise.
		/// </summary>
		[Theory]
		[InlineData("p.aspx", "p.aspx?id=5")]
		[InlineData("p.aspx?a=1", "p.aspx?a=1&id=5")]
		public void AddsQueryStringParameter(string query, string expected)
		{
			Assert.Equal(expected, RequestHelper.AddQueryStringParameter(query, "id", "5"));
		}

		[Fact]
		public void ReadsTypedRequestParameters()
		{
			// Builds a request from a query string alone, so parameters can be read without a
			// server.
			HttpRequest request = new HttpRequest("p.aspx", "http://localhost/p.aspx", "id=5&name=ann&empty=&bad=x");
			Assert.Equal(5, RequestHelper.getIntegerParameter(request, "id"));
			Assert.Equal("ann", RequestHelper.getStringParameter(request, "name"));
			// An empty value reads as null, a missing one raises exactly Exception and unparsable
			// text FormatException.
			Assert.Null(RequestHelper.getStringParameter(request, "empty"));
			Assert.Throws<Exception>(() => RequestHelper.getIntegerParameter(request, "missing"));
			Assert.Throws<FormatException>(() => RequestHelper.getIntegerParameter(request, "bad"));
		}
	}
}
