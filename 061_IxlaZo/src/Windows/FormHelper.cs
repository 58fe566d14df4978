using System;
using System.Windows.Forms;
using System.Text;
using Razor = IxlaZo.Common;

namespace IxlaZo.Windows
{
	/// <summary>
	/// This class has various GUI utility methods, most of which are straight line data
	/// conversions which are handy when saving data from forms with Razor
	/// dataobjects. A collection of methods are always for two reasons - generic
	/// types are not supported in .NET and we want to accept both null and non-null
	/// values appropriately.
	/// </summary>
	public class FormHelper
	{
		/// <summary>
		/// default constructor.
		/// </summary>
		public FormHelper() {}

		/// <summary>
		/// Only null and "" give null. Whitespace is returned unchanged.
		/// </summary>
		public static String getText(TextBox textBox)
		{
			if(textBox.Text == null || textBox.Text.Length == 0)
				return null;
			else
				return textBox.Text;
		}

		public static String GetString(TextBox textBox)
		{
			return GetString(textBox.Text);
		}

		public static String GetString(String str)
		{
			return GetText(str);
		}

		public static int GetInteger(TextBox textBox)
		{
			return GetInteger(textBox.Text);
		}

		public static int Getint(String str)
		{
			return (GetInteger(str));
		}

		/// <summary>
		/// Empty text throws instead of returning 0. int.Parse uses the current culture and throws
		/// on non-numeric text or values outside the int range. The other non-nullable getters
		/// follow the same pattern.
		/// </summary>
		public static int GetInteger(String str)
		{
			String text = GetText(str);
			if(text != null)
				return int.Parse(text);

			throw new Exception("Null value not allowed for Integer types.");
		}

		public static decimal GetDecimal(String str)
		{
			String text = GetText(str);
			if(text != null)
				return decimal.Parse(text);

			throw new Exception("Null value not allowed for Decimal types.");
		}

		public static Int64 GetInt64(String str)
		{
			String text = GetText(str);
			if(text != null)
				return Int64.Parse(text);

			throw new Exception("Null value not allowed for Int64 types.");
		}

		/// <summary>
		/// The nullable getters return null for null or "" but still throw on text that does not
		/// parse.
		/// </summary>
		public static Razor.NullableInt64 GetNullableInt64(String str)
		{
			String text = GetText(str);
			if(text != null)
				return new Razor.NullableInt64(Int64.Parse(text));
			return null;
		}

		public static DateTime GetDate(String str)
		{
			return GetDateTime(str);
		}

		public static DateTime GetDateTime(String str)
		{
			String text = GetText(str);
			if(text != null)
				return DateTime.Parse(text);

			throw new Exception("Null value not allowed for DateTime types.");
			}

		public static Razor.NullableDate GetNullableDate(TextBox textBox)
		{
			return GetNullableDate(textBox.Text);
			}

		public static Razor.NullableDate GetNullableDate(String str)
		{
			String text = GetText(str);
			if(text != null)
				return new Razor.NullableDate(DateTime.Parse(text));
			return null;
			}

		public static Razor.NullableDateTime GetNullableDateTime(String str)
		{
			String text = GetText(str);
			if(text != null)
				return new Razor.NullableDateTime(DateTime.Parse(text));
			return null;
			}

		public static Razor.NullableInt GetNullableInt(String str)
		{
			String text = GetText(str);
			if(text != null)
				return new Razor.NullableInt(int.Parse(text));
			return null;
		}

		public static Razor.NullableInteger GetNullableInteger(String str)
		{
			String text = GetText(str);
			if(text != null)
				return new Razor.NullableInteger(int.Parse(text));
			return null;
		}

		public static Razor.NullableDecimal GetNullableDecimal(String str)
		{
			String text = GetText(str);
			if(text != null)
				return new Razor.NullableDecimal(decimal.Parse(text));
			return null;
			}

		public static bool GetBoolean(CheckBox checkBox)
		{
			return checkBox.Checked;
		}

		public static bool Getbool(CheckBox checkBox)
		{
			return checkBox.Checked;
		}

		public static Razor.NullableBoolean GetNullableBoolean(CheckBox checkBox)
		{
			// Never null. An unchecked box gives false.
			return new Razor.NullableBoolean(checkBox.Checked);
		}

		/**
		* Gets a String from a String object. Returns null if the string
		* object is null or has zero length. This method is used to
		* help the programmer in the generic methods.
		*/
		private static String GetText(String str)
		{
			// Whitespace is not treated as missing, so "  " reaches the Parse calls and throws
			// there.
			if(str!=null && str.Length > 0)
				return str;

			return null;
		}



		/**
		* Gets a double from a String object.
		*/
		public static double GetDouble(String str)
		{
			String text = GetText(str);
			if(text != null)
				return double.Parse(text);

			throw new Exception("Null value not allowed for double types.");
		}

		public static float GetSingle(String str)
		{
			String text = GetText(str);
			if(text != null)
				return float.Parse(text);

			throw new Exception("Null value not allowed for Single types.");
		}

		public static Razor.NullableSingle GetNullableSingle(String str)
		{
			String text = GetText(str);
			if(text != null)
				return new Razor.NullableSingle(float.Parse(text));
			else
				return null;
		}

		public static short GetInt16(String str)
		{
			String text = GetText(str);
			if(text != null)
				return short.Parse(text);

			throw new Exception("Null value not allowed for Int16 types.");
			}

		public static Razor.NullableInt16 GetNullableInt16(String str)
		{
			String text = GetText(str);
			if(text != null)
				return new Razor.NullableInt16(short.Parse(text));
			else
				return null;
		}

		public static Razor.NullableDouble GetNullableDouble(String str)
		{
			String text = GetText(str);
			if(text != null)
				return new Razor.NullableDouble(double.Parse(text));
			else
				return null;
		}

		/// <summary>
		/// Returns the text itself, unconverted.
		/// </summary>
		public static object GetObject(String str)
		{
			String text = GetText(str);
			if(text != null)
				return text;
			else
				return null;
		}

		public static byte GetByte(String str)
		{
			String text = GetText(str);
			if(text != null)
				return byte.Parse(text);

			throw new Exception("Null value not allowed for Byte types.");
		}

		public static Razor.NullableByte GetNullableByte(String str)
		{
			String text = GetText(str);
			if(text != null)
				return new Razor.NullableByte(byte.Parse(text));
			else
				return null;
		}

		/// <summary>
		/// Encoding.Default is the machine's ANSI code page, so the same text can give different
		/// bytes on different machines.
		/// </summary>
		public static byte[] GetBytes(String str)
		{
			String text = GetText(str);
			if(text != null)
				return System.Text.Encoding.Default.GetBytes(text);
			else
				return null;
		}


		public static Guid GetGuid(String str)
		{
			String text = GetText(str);
			if(text != null)
				return new Guid(text);

			throw new Exception("Null value not allowed for Guid types.");
		}

		public static Razor.NullableGuid GetNullableGuid(String str)
		{
			String text = GetText(str);
			if(text != null)
				return new Razor.NullableGuid(new Guid(text));
			else
				return null;
		}

		/**
		* Disables all controls that are under the given parent,
		* unless the control is a Label or GroupBox, in which case it is ignored.
		*/
		public static void DisableAllControls(Control parent)
		{
			foreach (Control c in parent.Controls)
			{
				// Labels and GroupBoxes are left enabled, so recursion is what reaches the
				// controls nested inside them.
				if(c.HasChildren)
					DisableAllControls(c);

				if(!(c is Label) && !(c is GroupBox)) 
				{
					// ReadOnly keeps the text selectable and copyable, which Enabled = false would
					// not.
					if(c is TextBox) 
					{
						((TextBox)c).ReadOnly = true;
					}
					else 
					{
						/*
						 * For other types of components, 
						 * it would be nice not to disable so that
						 * they can be copied in Windows. But didn't want
						 * to leave these as ReadOnly=true since then
						 * combo boxes don't gray out (although they become
						 * uneditable) and checkboxes can be toggled!
						 */
						c.Enabled = false;
					}
				}
			}

			// For forms that can Save, always allow Cancel and Ok (to close, not save)
			if(parent is IPersistentForm)
			{
				// Runs after the loop because the loop may have just disabled these buttons. It
				// only applies when parent itself is the form, not in the nested calls.
				IPersistentForm persistentForm = (IPersistentForm)parent;
				Button aCancel = persistentForm.GetCancel();
				Button aOk = persistentForm.GetOk();
				if(aCancel!=null) aCancel.Enabled = true;
				if (aOk!=null) aOk.Enabled = true;
			}
		}
	}
}
