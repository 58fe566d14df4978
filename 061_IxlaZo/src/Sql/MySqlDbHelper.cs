using System;
using System.Text;
using System.Data;
using System.Data.SqlTypes;
using System.Data.Common;
using System.Windows.Forms;
using MySql;
using MySql.Data.MySqlClient;
using IxlaZo.Common;

namespace IxlaZo.Sql {
	/// <summary>
	/// Stateless collection of static helpers. Every reader method looks up the column by name on
	/// the reader's current row. Every Add method appends a new parameter and does not replace an
	/// existing one with the same name, so adding the same name twice leaves duplicates in the
	/// collection.
	/// </summary>
	public class MySqlDbHelper {

		public MySqlDbHelper() {
		}

		// STRING STUFF

		// Get a string value from the given column of the MySqlDataReader.
		public static string GetStringFromDbCol(MySqlDataReader reader, string columnName) {
			// GetOrdinal throws if the name is not in the result set, so a misspelled column fails
			// here rather than returning null.
			int colPos = reader.GetOrdinal(columnName);
			// A database NULL becomes a C# null. This lets the caller tell a NULL apart from an
			// empty string.
			if (!reader.IsDBNull(colPos)) {
				return reader.GetString(colPos);
			} else return null;
		}

		// BYTES STUFF

		// Get a byte[] from the given column of the MySqlDataReader.
		public static byte[] GetBytesFromDbCol(MySqlDataReader reader, string columnName) {
			int colPos = reader.GetOrdinal(columnName);
			if (!reader.IsDBNull(colPos)) {
				// Called with a null buffer, GetBytes returns the column's total length without
				// copying anything, so this first call only sizes the array. The second call then
				// copies that many bytes from offset zero.
				long bufferSize = reader.GetBytes(colPos, 0, null, 0, int.MaxValue);
				byte[] val = new byte[bufferSize];
				// The length is cast to int for the copy, so a value longer than int.MaxValue
				// bytes does not fit in a single array read.
				reader.GetBytes(colPos, 0, val, 0, (int) bufferSize);
				return val;
			} else return null;
		}

		// OBJECT STUFF

		// Get an object from the given column of the MySqlDataReader.
		public static object GetObjectFromDbCol(MySqlDataReader reader, string columnName) {
			int colPos = reader.GetOrdinal(columnName);
			if (!reader.IsDBNull(colPos)) {
				// GetValue returns the provider's own boxed type for the column. DBNull is already
				// turned into null here, so callers never see DBNull.Value.
				return reader.GetValue(colPos);
			} else return null;
		}

		// Add a string to the specified command
		public static void AddStringToCommand(MySqlCommand mySqlCommand, string paramName, string stringValue) {
			// A C# null is never passed through as a parameter value. It is replaced by
			// DBNull.Value so the command sends SQL NULL.
			if (stringValue == null) mySqlCommand.Parameters.Add(paramName, DBNull.Value);
			else mySqlCommand.Parameters.Add(paramName, stringValue);
		}

		// Add a byte array to the specified command
		public static void AddBytesToCommand(MySqlCommand mySqlCommand, string paramName, byte[] val) {
			if (val == null) mySqlCommand.Parameters.Add(paramName, DBNull.Value);
			else mySqlCommand.Parameters.Add(paramName, val);
		}

		// Add a byte array as a TimeStamp
		public static void AddTimestampToCommand(MySqlCommand mySqlCommand, string paramName, byte[] val) {
			if (val == null) {
				// A null value gets an explicit Timestamp type, so the database still sees a
				// timestamp parameter even though DBNull carries no type. A non-null array is
				// added untyped, and the type is then inferred from byte[].
				MySqlParameter param = new MySqlParameter(paramName, MySqlDbType.Timestamp);
				param.Value = DBNull.Value;
				mySqlCommand.Parameters.Add(param);
			}
			else mySqlCommand.Parameters.Add(paramName, val);
		}

		// Get a Nullable int from the given column of the MySqlDataReader.
		public static NullableInt GetNullableIntFromDbCol(MySqlDataReader reader, string columnName) {
			int colPos = reader.GetOrdinal(columnName);
			if (!reader.IsDBNull(colPos)) {
				// The value goes through its text form rather than GetInt32, so any column type
				// whose ToString gives a plain integer is accepted, such as a decimal with no
				// fractional part or an unsigned type. A value with a fraction or outside the int
				// range makes Parse throw.
				int val = int.Parse(reader.GetValue(colPos).ToString());
				return new NullableInt(val);
			} else return null;
		}

		// Add a Nullable int to the specified command
		public static void AddNullableIntToCommand(MySqlCommand mySqlCommand, string paramName, NullableInt val) {
			if (val == null) mySqlCommand.Parameters.Add(paramName, DBNull.Value);
			else mySqlCommand.Parameters.Add(paramName, val.Value);
		}

		public static NullableInteger GetNullableIntegerFromDbCol(MySqlDataReader reader, string columnName) {
			int colPos = reader.GetOrdinal(columnName);
			// GetInt32 needs the column to be readable as a 32-bit integer. Unlike
			// GetNullableIntFromDbCol, this does not go through text first.
			if (!reader.IsDBNull(colPos)) return new NullableInteger(reader.GetInt32(colPos));
			else return null;
		}

		public static void AddNullableIntegerToCommand(MySqlCommand mySqlCommand, string paramName, NullableInteger val) {
			if (val == null) mySqlCommand.Parameters.Add(paramName, DBNull.Value);
			else mySqlCommand.Parameters.Add(paramName, val.Value);
		}

		public static NullableLong GetNullableLongFromDbCol(MySqlDataReader reader, string columnName) {
			int colPos = reader.GetOrdinal(columnName);
			if (!reader.IsDBNull(colPos)) return new NullableLong(reader.GetInt64(colPos));
			else return null;
		}

		public static void AddNullableLongToCommand(MySqlCommand mySqlCommand, string paramName, NullableLong val) {
			if (val == null) mySqlCommand.Parameters.Add(paramName, DBNull.Value);
			else mySqlCommand.Parameters.Add(paramName, val.Value);
		}

		public static NullableShort GetNullableShortFromDbCol(MySqlDataReader reader, string columnName) {
			int colPos = reader.GetOrdinal(columnName);
			if (!reader.IsDBNull(colPos)) return new NullableShort(reader.GetInt16(colPos));
			else return null;
		}

		public static void AddNullableShortToCommand(MySqlCommand mySqlCommand, string paramName, NullableShort val) {
			if (val == null) mySqlCommand.Parameters.Add(paramName, DBNull.Value);
			else mySqlCommand.Parameters.Add(paramName, val.Value);
		}

		// Get an int from the given column of the MySqlDataReader.
		public static int GetIntegerFromDbCol(MySqlDataReader reader, string columnName) {
			int colPos = reader.GetOrdinal(columnName);
			// There is no null check here. A NULL in the column makes this throw instead of
			// returning a default, so use the Nullable variant for optional columns.
			return reader.GetInt32(colPos);
		}

		public static long GetInt64FromDbCol(MySqlDataReader reader, string columnName) {
			int colPos = reader.GetOrdinal(columnName);
			return reader.GetInt64(colPos);
		}

		// Add an int to the specified command
		public static void AddIntegerToCommand(MySqlCommand mySqlCommand, string paramName, int val) {
			mySqlCommand.Parameters.Add(paramName, val);
		}

		// Add a decimal to the specified command
		public static void AddDecimalToCommand(MySqlCommand mySqlCommand, string paramName, decimal val) {
			// The Decimal type is set explicitly, not inferred from the boxed value.
			MySqlParameter param = new MySqlParameter(paramName, MySqlDbType.Decimal);
			param.Value = val;
			mySqlCommand.Parameters.Add(param); 
		}

		// Add a single to the specified command
		public static void AddSingleToCommand(MySqlCommand mySqlCommand, string paramName, float val) {
			mySqlCommand.Parameters.Add(paramName, val);
		}

		public static void AddInt16ToCommand(MySqlCommand mySqlCommand, string paramName, Int16 val) {
			mySqlCommand.Parameters.Add(paramName, val);
		}

		// Add a guid to the specified command
		public static void AddGuidToCommand(MySqlCommand mySqlCommand, string paramName, Guid val) {
			mySqlCommand.Parameters.Add(paramName, val);
		}

		// Add a Int64 to the specified command
		public static void AddInt64ToCommand(MySqlCommand mySqlCommand, string paramName, long val) {
			mySqlCommand.Parameters.Add(paramName, val);
		}

		public static int GetintFromDbCol(MySqlDataReader reader, string columnName) {
			int colPos = reader.GetOrdinal(columnName);
			// The column is read as a decimal and the cast to int drops any fraction toward zero,
			// so 12.9 becomes 12 and -12.9 becomes -12. A value outside the int range throws
			// OverflowException.
			return (int) reader.GetDecimal(colPos);
		}

		public static void AddintToCommand(MySqlCommand mySqlCommand, string paramName, int val) {
			mySqlCommand.Parameters.Add(paramName, val);
		}

		// Add a DateTime to the specified command
		public static void AddDateToCommand(MySqlCommand mySqlCommand, string paramName, DateTime val) {
			mySqlCommand.Parameters.Add(paramName, val);
		}

		// Add a DateTime to the specified command
		public static void AddDateTimeToCommand(MySqlCommand mySqlCommand, string paramName, DateTime val) {
			mySqlCommand.Parameters.Add(paramName, val);
		}

		// Get a DateTime value from the specified column
		public static DateTime GetDateFromDbCol(MySqlDataReader reader, string columnName) {
			// This delegates to GetDateTimeFromDbCol, so a date column and a date-time column are
			// read the same way and any time part is kept.
			return GetDateTimeFromDbCol(reader, columnName);
		}

		// Get a DateTime value from the specified column
		public static DateTime GetDateTimeFromDbCol(MySqlDataReader reader, string columnName) {
			int colPos = reader.GetOrdinal(columnName);
			// A NULL column throws here. Use GetNullableDateTimeFromDbCol for optional values.
			return reader.GetDateTime(colPos);
		}

		// Get a NullableDate value from the specified column
		public static NullableDate GetNullableDateFromDbCol(MySqlDataReader reader, string columnName) {
			int colPos = reader.GetOrdinal(columnName);
			if (!reader.IsDBNull(colPos)) 
				return new NullableDate(reader.GetDateTime(colPos));
			else 
				return null;
			}

		public static void AddNullableDateToCommand(MySqlCommand mySqlCommand, string paramName, NullableDate val) {
			if (val == null) mySqlCommand.Parameters.Add(paramName, DBNull.Value);
			else mySqlCommand.Parameters.Add(paramName, val.Value);
		}

		// Get a NullableDateTime value from the specified column
		public static NullableDateTime GetNullableDateTimeFromDbCol(MySqlDataReader reader, string columnName) {
			int colPos = reader.GetOrdinal(columnName);
			if (!reader.IsDBNull(colPos)) 
				return new NullableDateTime(reader.GetDateTime(colPos));
			else 
				return null;
			}

		public static void AddNullableDateTimeToCommand(MySqlCommand mySqlCommand, string paramName, NullableDateTime val) {
			if (val == null) mySqlCommand.Parameters.Add(paramName, DBNull.Value);
			else mySqlCommand.Parameters.Add(paramName, val.Value);
		}

		// Get a bool value from the specified column
		public static bool GetboolFromDbCol(MySqlDataReader reader, string columnName) {
			// This is an alias for GetBooleanFromDbCol. Both names exist for callers, so changing
			// one changes both.
			return GetBooleanFromDbCol(reader, columnName);
		}

		// Get a bool value from the specified column
		public static bool GetBooleanFromDbCol(MySqlDataReader reader, string columnName) {
			int colPos = reader.GetOrdinal(columnName);
			return reader.GetBoolean(colPos);
		}

		// Add a bool to the specified command
		public static void AddboolToCommand(MySqlCommand mySqlCommand, string paramName, bool val) {
			// This is an alias that forwards to AddBooleanToCommand.
			AddBooleanToCommand(mySqlCommand, paramName, val);
		}

		// Add a bool to the specified command
		public static void AddBooleanToCommand(MySqlCommand mySqlCommand, string paramName, bool val) {
			mySqlCommand.Parameters.Add(paramName, val);
		}

		// Get a NullableDouble value from the specified column
		public static NullableDouble GetNullableDoubleFromDbCol(MySqlDataReader reader, string columnName) {
			int colPos = reader.GetOrdinal(columnName);
			if (!reader.IsDBNull(colPos)) 
				return new NullableDouble(reader.GetDouble(colPos));
			else 
				return null;
			}

		// Get a NullableDecimal value from the specified column
		public static NullableDecimal GetNullableDecimalFromDbCol(MySqlDataReader reader, string columnName) {
			int colPos = reader.GetOrdinal(columnName);
			if (!reader.IsDBNull(colPos)) 
				return new NullableDecimal(reader.GetDecimal(colPos));
			else 
				return null;
			}

		// Get a decimal value from the specified column
		public static decimal GetDecimalFromDbCol(MySqlDataReader reader, string columnName) {
			int colPos = reader.GetOrdinal(columnName);
			return reader.GetDecimal(colPos);
		}

		public static float GetSingleFromDbCol(MySqlDataReader reader, string columnName) {
			int colPos = reader.GetOrdinal(columnName);
			return reader.GetFloat(colPos);
		}

		public static Int16 GetInt16FromDbCol(MySqlDataReader reader, string columnName) {
			int colPos = reader.GetOrdinal(columnName);
			return reader.GetInt16(colPos);
		}

		// Get a guid value from the specified column
		public static Guid GetGuidFromDbCol(MySqlDataReader reader, string columnName) {
			int colPos = reader.GetOrdinal(columnName);
			return reader.GetGuid(colPos);
		}

		// Get a NullableSingle value from the specified column
		public static NullableSingle GetNullableSingleFromDbCol(MySqlDataReader reader, string columnName) {
			int colPos = reader.GetOrdinal(columnName);
			if (!reader.IsDBNull(colPos)) 
				return new NullableSingle(reader.GetFloat(colPos));
			else 
				return null;
			}

		// Get a NullableInt16 value from the specified column
		public static NullableInt16 GetNullableInt16FromDbCol(MySqlDataReader reader, string columnName) {
			int colPos = reader.GetOrdinal(columnName);
			if (!reader.IsDBNull(colPos)) 
				return new NullableInt16(reader.GetInt16(colPos));
			else 
				return null;
			}

		public static NullableInt32 GetNullableInt32FromDbCol(MySqlDataReader reader, string columnName) {
			int colPos = reader.GetOrdinal(columnName);
			if (!reader.IsDBNull(colPos)) 
				return new NullableInt32(reader.GetInt32(colPos));
			else 
				return null;
			}

		public static NullableInt64 GetNullableInt64FromDbCol(MySqlDataReader reader, string columnName) {
			int colPos = reader.GetOrdinal(columnName);
			if (!reader.IsDBNull(colPos)) 
				return new NullableInt64(reader.GetInt64(colPos));
			else 
				return null;
			}

		public static NullableByte GetNullableByteFromDbCol(MySqlDataReader reader, string columnName) {
			int colPos = reader.GetOrdinal(columnName);
			if (!reader.IsDBNull(colPos)) 
				return new NullableByte(reader.GetByte(colPos));
			else 
				return null;
			}

		// Get a NullableGuid value from the specified column
		public static NullableGuid GetNullableGuidFromDbCol(MySqlDataReader reader, string columnName) {
			int colPos = reader.GetOrdinal(columnName);
			if (!reader.IsDBNull(colPos)) 
				return new NullableGuid(reader.GetGuid(colPos));
			else 
				return null;
			}

		// Get a NullableBoolean value from the specified column
		public static NullableBoolean GetNullableBooleanFromDbCol(MySqlDataReader reader, string columnName) {
			int colPos = reader.GetOrdinal(columnName);
			if (!reader.IsDBNull(colPos)) 
				return new NullableBoolean(reader.GetBoolean(colPos));
			else 
				return null;
			}

		// Add a NullableDouble to the specified command
		public static void AddNullableDoubleToCommand(MySqlCommand mySqlCommand, string paramName, NullableDouble val) {
			if (val == null) mySqlCommand.Parameters.Add(paramName, DBNull.Value);
			else mySqlCommand.Parameters.Add(paramName, val.Value);
		}

		// Add a NullableBoolean to the specified command
		public static void AddNullableBooleanToCommand(MySqlCommand mySqlCommand, string paramName, NullableBoolean val) {
			if (val == null) mySqlCommand.Parameters.Add(paramName, DBNull.Value);
			else mySqlCommand.Parameters.Add(paramName, val.Value);
		}

		// Add a NullableDecimal to the specified command
		public static void AddNullableDecimalToCommand(MySqlCommand mySqlCommand, string paramName, NullableDecimal val) {
			if (val == null) {
				// Both branches set the Decimal type explicitly instead of letting it be inferred
				// from the value, so a null and a non-null value bind as the same parameter type.
				MySqlParameter param = new MySqlParameter(paramName, MySqlDbType.Decimal);
				param.Value = DBNull.Value;
				mySqlCommand.Parameters.Add(param);
			}
			else {
				MySqlParameter param = new MySqlParameter(paramName, MySqlDbType.Decimal);
				param.Value = val.Value;
				mySqlCommand.Parameters.Add(param);
			}
		}

		// Add a NullableSingle to the specified command
		public static void AddNullableSingleToCommand(MySqlCommand mySqlCommand, string paramName, NullableSingle val) {
			if (val == null) mySqlCommand.Parameters.Add(paramName, DBNull.Value);
			else mySqlCommand.Parameters.Add(paramName, val.Value);
		}

		// Add a NullableInt16 to the specified command
		public static void AddNullableInt16ToCommand(MySqlCommand mySqlCommand, string paramName, NullableInt16 val) {
			if (val == null) mySqlCommand.Parameters.Add(paramName, DBNull.Value);
			else mySqlCommand.Parameters.Add(paramName, val.Value);
		}

		public static void AddNullableByteToCommand(MySqlCommand mySqlCommand, string paramName, NullableByte val) {
			if (val == null) {
				// Both branches set the UByte type explicitly, so a null value is sent as a
				// byte-typed parameter just like a present one. UByte is unsigned like byte;
				// MySqlDbType.Byte is signed and overflows above 127.
				MySqlParameter param = new MySqlParameter(paramName, MySqlDbType.UByte);
				param.Value = DBNull.Value;
				mySqlCommand.Parameters.Add(param);
			}
			else {
				MySqlParameter param = new MySqlParameter(paramName, MySqlDbType.UByte);
				param.Value = val.Value;
				mySqlCommand.Parameters.Add(param);
			}
		}

		// Add a NullableGuid to the specified command
		public static void AddNullableGuidToCommand(MySqlCommand mySqlCommand, string paramName, NullableGuid val) {
			if (val == null) mySqlCommand.Parameters.Add(paramName, DBNull.Value);
			else mySqlCommand.Parameters.Add(paramName, val.Value);
		}

		public static void AddNullableInt64ToCommand(MySqlCommand mySqlCommand, string paramName, NullableInt64 val) {
			if (val == null) mySqlCommand.Parameters.Add(paramName, DBNull.Value);
			else mySqlCommand.Parameters.Add(paramName, val.Value);
		}

		// Add an object to the specified command
		public static void AddObjectToCommand(MySqlCommand mySqlCommand, string paramName, object val) {
			// Only a null reference is mapped to DBNull. Any other value, DBNull.Value included,
			// is passed through as it is, and its type is inferred.
			if (val == null) mySqlCommand.Parameters.Add(paramName, DBNull.Value);
			else mySqlCommand.Parameters.Add(paramName, val);
		}

		// Get a double from the given column of the MySqlDataReader.
		public static double GetDoubleFromDbCol(MySqlDataReader reader, string columnName) {
			int colPos = reader.GetOrdinal(columnName);
			return reader.GetDouble(colPos);
		}

		// Add a double to the specified command
		public static void AddDoubleToCommand(MySqlCommand mySqlCommand, string paramName, double val) {
			mySqlCommand.Parameters.Add(paramName, val);
		}
	}
}
