/*
 * Sizes grid columns to fit their content and reads row fields by reflection. MaximizeColumnWidths
 * sets each column style of a table style to the widest measured text among its header and its
 * values, each shown the way its column type formats it, plus one space of padding. GetFieldValue
 * reads a named field or property from a row object. StopCellEditing ends the current edit through
 * the grid's currency manager, so pending cell text reaches the data source.
 */
namespace IxlaZo.Grid
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Reflection;
	using System.Collections;
	using IxlaZo.Common;

	public class DataGridHelper
	{
		public DataGridHelper()
		{
		}
		public static void MaximizeColumnWidths(DataGrid dataGrid, string tableName)
		{
			foreach (DataGridColumnStyle dgcs in dataGrid.TableStyles[tableName].GridColumnStyles)
				DataGridHelper.MaximizeColumnWidth(dataGrid, tableName, dgcs.MappingName);
		}

		public static void MaximizeColumnWidth(DataGrid dataGrid, string tableName, string columnName)
		{
			int width = DataGridHelper.LongestField(dataGrid, tableName, columnName);
			dataGrid.TableStyles[tableName].GridColumnStyles[columnName].Width = width;
		}

		private static int LongestField(DataGrid dataGrid, string tableName, string columnName)
		{
			CurrencyManager myCurrencyManager = (CurrencyManager) dataGrid.BindingContext[dataGrid.DataSource, dataGrid.DataMember];
			int maxSize = 0;
			// Measuring with the grid's own Graphics and font gives widths in the same pixels the
			// grid draws with.
			Graphics g = dataGrid.CreateGraphics();
			// One space's width, rounded up, is added once to the final width as padding.
			int padWidth = (int) Math.Ceiling(g.MeasureString(" ",dataGrid.Font).Width);
			string item;
			int itemWidth;
			// The data source itself must be an IList of row objects, and rows are read from it
			// directly by index; any other kind of source makes this cast throw.
			IList dataList = (IList) dataGrid.DataSource;
			int itemCount = dataList.Count;
			// The header width is the starting minimum. An empty list gives a header 40 pixels
			// wide with a 4-pixel space a column width of 44.
			maxSize =  (int) Math.Ceiling(g.MeasureString(dataGrid.TableStyles[tableName].GridColumnStyles[columnName].HeaderText,dataGrid.Font).Width);

			DataGridColumnStyle colStyle = dataGrid.TableStyles[tableName].GridColumnStyles[columnName];
			// look up
			if ((colStyle.GetType() == typeof(DataGridLookupTextBoxColumn))
				|| (colStyle.GetType() == typeof(DataGridComboBoxColumn)))
			{
				// Lookup and combo columns are measured once, from the longest display value with
				// three leading spaces, rather than row by row.
				item = "   " + ((DataGridLookupTextBoxColumn) colStyle).GetLongestDisplayValue();
				itemWidth = (int) Math.Ceiling(g.MeasureString(item,dataGrid.Font).Width);
				if (itemWidth > maxSize) maxSize = itemWidth;
			}
			// nullable date (will also handle date)
			else if (colStyle is DataGridNullableDateTimePickerColumn) 
			{
				DataGridNullableDateTimePickerColumn col = (DataGridNullableDateTimePickerColumn) colStyle;
				string dateFormat = col.DateFormat;
				int descSize = 0;
				// Enabled date columns add 20 pixels to every value's width; disabled ones measure
				// the text alone.
				if (! col.Disabled) descSize = 20;

				for(int loop=0;loop<itemCount;loop++) 
				{
					item = "";
					// With a nullable type set, the field holds an INullableDateTime and a null
					// row measures as empty text plus descSize; otherwise the field must hold a
					// DateTime.
					if (col.IRazorNullableType != null) 
					{
						INullableDateTime nDate = (INullableDateTime) DataGridHelper.GetFieldValue(dataList[loop], columnName);
						if (nDate != null)
							item = nDate.ToString(dateFormat);
					} 
					else 
					{
						DateTime date = (DateTime) DataGridHelper.GetFieldValue(dataList[loop], columnName);
						item = date.ToString(dateFormat);
					}
					itemWidth = (int) Math.Ceiling(g.MeasureString(item,dataGrid.Font).Width) + descSize;
					if (itemWidth > maxSize) maxSize = itemWidth;
				}
			}
			// date
			else if (colStyle is DataGridDateTimePickerColumn) 
			{
				DataGridDateTimePickerColumn col = (DataGridDateTimePickerColumn) colStyle;
				string dateFormat = null;
				int descSize = 0;
				if (! col.Disabled) descSize = 20;

				// The format string is chosen to match GetColumnValueAtRow: the custom string, or
				// the current culture's long date, short date or short time pattern.
				if (col.DateFormat == DateTimePickerFormat.Custom)
					dateFormat = col.DateTimePicker.CustomFormat;
				else 
				{
					System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CurrentCulture;
					System.Globalization.DateTimeFormatInfo dtf = ci.DateTimeFormat;
					switch (col.DateFormat)
					{
						case DateTimePickerFormat.Long:
							dateFormat = dtf.LongDatePattern;
							break;
						case DateTimePickerFormat.Short:
							dateFormat = dtf.ShortDatePattern;
							break;
						case DateTimePickerFormat.Time:
							dateFormat = dtf.ShortTimePattern;
							break;
						default:
							// Any other Format value falls back to month/day/year.
							dateFormat = "MM/dd/yyyy";
							break;
					}
				}
				for(int loop=0;loop<itemCount;loop++) 
				{
					DateTime date = (DateTime) DataGridHelper.GetFieldValue(dataList[loop], columnName);
					item = date.ToString(dateFormat);
					itemWidth = (int) Math.Ceiling(g.MeasureString(item,dataGrid.Font).Width) + descSize;
					if (itemWidth > maxSize) maxSize = itemWidth;
				}
			}
			else 
			{
				for(int loop=0;loop<itemCount;loop++) 
				{
					item = DataGridHelper.GetFieldStringValue(dataList[loop], columnName);
					itemWidth = (int) Math.Ceiling(g.MeasureString(item,dataGrid.Font).Width);
					if (itemWidth > maxSize) maxSize = itemWidth;
				}
			}
			// Example: if the widest value measures 93 pixels and a space measures 4, the column
			// becomes 97 pixels wide.
			return maxSize + padWidth;
		}

		public static string GetFieldStringValue(Object item, string fieldName)
		{
			// A null field gives null instead of a string.
			Object val = DataGridHelper.GetFieldValue(item, fieldName);
			if (val != null) 
				return val.ToString();
			else 
				return null;
		}

		public static Object GetFieldValue(Object item, string fieldName)
		{ 
			Type itemType = item.GetType();
			// Looks up a field or property with this name on the row's runtime type. A missing
			// member throws, and a null item throws at GetType.
			return itemType.InvokeMember(fieldName, BindingFlags.GetField | BindingFlags.GetProperty, null, item, new Object[] {});
	
		}

        /// <summary>
        /// Stops editing of the currently edited cell.  Guarantees all data is saved back to the DataTable.
        /// </summary>
        /// <param name="dataGrid">DataGrid to stop editing</param>
        public static void StopCellEditing(DataGrid dataGrid)
        {
            // Without a data source there is no currency manager whose edit could be ended.
            if (dataGrid.DataSource != null)
            {
                CurrencyManager cm = (CurrencyManager)dataGrid.BindingContext[dataGrid.DataSource, dataGrid.DataMember];
                cm.EndCurrentEdit();
            }
        }

	}
}
