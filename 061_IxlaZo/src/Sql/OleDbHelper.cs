/*
 * Moves values between OLE DB result rows and command parameters, with one static method per value
 * type and direction. Getters look up a column by name with GetOrdinal and then read it with the
 * matching typed reader call. The nullable variants test IsDBNull first and return null instead of
 * reading. Adders append a parameter to the command's collection and turn a null argument into
 * DBNull.Value, so the provider sends SQL NULL. No state is kept between calls; the caller owns
 * the reader and command, must have moved the reader onto a row, and must add parameters in the
 * order the command text expects, since the OLE DB provider binds text-command parameters by
 * position.
 */
using System;
using System.Text;
using System.Data.OleDb;
using IxlaZo.Common;
using System.Data;

namespace IxlaZo.Sql
{
    /// <summary>
    /// Holds no fields, and every member is static, so callers use the class name directly.
    /// </summary>
    public class OleDbHelper
    {
        /// <summary>
        /// An instance adds nothing, since no member reads instance state.
        /// </summary>
        public OleDbHelper() { }

        #region getters and setters

        #region strings

        /// <summary>
        /// Returns the column's text, or null when the row holds SQL NULL. GetString requires a
        /// string column and throws otherwise, and GetOrdinal throws if the name is not in the
        /// result set.
        /// </summary>
        public static string GetStringFromDbCol(OleDbDataReader reader, string columnName)
        {
            int colOrd = reader.GetOrdinal(columnName);

            // The null test has to come first, because typed getters such as GetString throw on a
            // DBNull field instead of returning null.
            if (!reader.IsDBNull(colOrd))
            {
                return reader.GetString(colOrd);
            }
            else
            {
                return null;
            }
        }

        #endregion

        #region byte arrays

        /// <summary>
        /// Reads a whole binary column in two passes and returns null for SQL NULL; an empty but
        /// non-null field gives a zero-length array.
        /// </summary>
        public static byte[] GetBytesFromDbCol(OleDbDataReader reader, string columnName)
        {
            int colOrd = reader.GetOrdinal(columnName);

            if (!reader.IsDBNull(colOrd))
            {
                // With a null buffer, GetBytes copies nothing and returns the field's total
                // length, so this call only measures it. For a 5-byte field it returns 5.
                long length = reader.GetBytes(colOrd, 0, null, 0, int.MaxValue);

                // The buffer is sized from that count, giving 5 bytes for the field above.
                byte[] value = new byte[length];

                // The second pass copies from field offset 0 into buffer offset 0, filling all 5
                // bytes of the example in one call.
                reader.GetBytes(colOrd, 0, value, 0, (int)length);

                return value;
            }
            else
            {
                return null;
            }
        }

        #endregion

        #region objects

        /// <summary>
        /// Returns the field boxed as whatever .NET type the provider maps the column to, with SQL
        /// NULL turned into a plain null so callers need not compare against DBNull.Value.
        /// </summary>
        public static object GetObjectFromDbCol(OleDbDataReader reader, string columnName)
        {
            int colOrd = reader.GetOrdinal(columnName);

            if (!reader.IsDBNull(colOrd))
            {
                return reader.GetValue(colOrd);
            }
            else
            {
                return null;
            }
        }

        #endregion

        #region add to command

        /// <summary>
        /// A null string is sent as DBNull.Value so it reaches the database as SQL NULL; an empty
        /// string is not null and is sent as an empty value. The Add overload infers the parameter
        /// type from the value.
        /// </summary>
        public static void AddStringToCommand(OleDbCommand oleDbCommand, string paramName, string stringValue)
        {
            //create the parameter
            if (stringValue == null)
                oleDbCommand.Parameters.Add(paramName, DBNull.Value);   
            else
                oleDbCommand.Parameters.Add(paramName, stringValue);  
        }

        #region bytes

        /// <summary>
        /// Uses the same null-to-DBNull rule as strings; an empty array is sent as a zero-length
        /// value, not as NULL.
        /// </summary>
        public static void AddBytesToCommand(OleDbCommand oleDbCommand, string paramName, byte[] val)
        {
            if (val == null)
                oleDbCommand.Parameters.Add(paramName, DBNull.Value);   
            else
                oleDbCommand.Parameters.Add(paramName, val);
        }

        /// <summary>
        /// Only the null branch fixes the parameter type, to DBTimeStamp. A non-null array goes
        /// through the inferring Add overload, so its type is whatever the provider infers from
        /// byte[].
        /// </summary>
        public static void AddTimestampToCommand(OleDbCommand oleDbCommand, string paramName, byte[] val)
        {
            if (val == null)
            {
                // The type is named on the parameter here rather than inferred from the DBNull
                // value.
                OleDbParameter param = new OleDbParameter(paramName, OleDbType.DBTimeStamp );
                param.Value = DBNull.Value;   
                oleDbCommand.Parameters.Add(param);
            }
            else
            {
                oleDbCommand.Parameters.Add(paramName, val);                
            }
        }

        #endregion

        #region NullableInt

        /// <summary>
        /// This getter does not call GetInt32, unlike the other nullable getters. It accepts any
        /// column whose text form parses as an int.
        /// </summary>
        public static NullableInt GetNullableIntFromDbCol(OleDbDataReader reader, string columnName)
        {
            int colOrd = reader.GetOrdinal(columnName);

            if (!reader.IsDBNull(colOrd))
            {
                // The value goes through ToString and int.Parse, so a smallint 42 gives "42" and
                // then 42. A fractional value such as 42.5, or one outside the Int32 range, makes
                // Parse throw. Parse uses the current culture.
                int tempInt = int.Parse(reader.GetValue(colOrd).ToString());

                NullableInt value = new NullableInt(tempInt);

                return value;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Writes val.Value for a present wrapper and DBNull.Value for null. Every nullable adder
        /// below that uses the inferring Add overload repeats this pattern.
        /// </summary>
        public static void AddNullableIntToCommand(OleDbCommand oleDbCommand, string paramName, NullableInt val)
        {
            if (val == null)
                oleDbCommand.Parameters.Add(paramName, DBNull.Value);   
            else
                oleDbCommand.Parameters.Add(paramName, val.Value );
        }

        #endregion

        #region NullableInteger

        /// <summary>
        /// Reads through GetInt32, which requires the column to hold a 32-bit integer.
        /// GetNullableIntFromDbCol, by contrast, converts through text.
        /// </summary>
        public static NullableInteger GetNullableIntegerFromDbCol(OleDbDataReader reader, string columnName)
        {
            int colOrd = reader.GetOrdinal(columnName);

            if (!reader.IsDBNull(colOrd))
            {
                NullableInteger value = new NullableInteger(reader.GetInt32(colOrd));

                return value;
            }
            else
            {
                return null;
            }
        }

        public static void AddNullableIntegerToCommand(OleDbCommand oleDbCommand, string paramName, NullableInteger val)
        {
            if (val == null)
                oleDbCommand.Parameters.Add(paramName, DBNull.Value);   
            else
                oleDbCommand.Parameters.Add(paramName, val.Value );
        }

        #endregion

        #region NullableLong

        /// <summary>
        /// Same shape with GetInt64, so the column must be a 64-bit integer type.
        /// </summary>
        public static NullableLong GetNullableLongFromDbCol(OleDbDataReader reader, string columnName)
        {
            int colOrd = reader.GetOrdinal(columnName);

            if (!reader.IsDBNull(colOrd))
            {
                NullableLong value = new NullableLong(reader.GetInt64(colOrd));

                return value;
            }
            else
            {
                return null;
            }
        }

        public static void AddNullableLongToCommand(OleDbCommand oleDbCommand, string paramName, NullableLong val)
        {
            if (val == null)
                oleDbCommand.Parameters.Add(paramName, DBNull.Value);   
            else
                oleDbCommand.Parameters.Add(paramName, val.Value );
        }

        #endregion

        #region NullableShort

        /// <summary>
        /// Same shape with GetInt16, for 16-bit integer columns.
        /// </summary>
        public static NullableShort GetNullableShortFromDbCol(OleDbDataReader reader, string columnName)
        {
            int colOrd = reader.GetOrdinal(columnName);

            if (!reader.IsDBNull(colOrd))
            {
                NullableShort value = new NullableShort(reader.GetInt16(colOrd));

                return value;
            }
            else
            {
                return null;
            }
        }

        public static void AddNullableShortToCommand(OleDbCommand oleDbCommand, string paramName, NullableShort val)
        {
            if (val == null)
                oleDbCommand.Parameters.Add(paramName, DBNull.Value);   
            else
                oleDbCommand.Parameters.Add(paramName, val.Value );
        }

        #endregion

        #region int

        /// <summary>
        /// Reads with no IsDBNull test, so a NULL field makes GetInt32 throw. Use
        /// GetNullableIntegerFromDbCol where the column allows NULL.
        /// </summary>
        public static int GetIntegerFromDbCol(OleDbDataReader reader, string columnName)
        {
            int colOrd = reader.GetOrdinal(columnName);

            return reader.GetInt32(colOrd);
        }

        /// <summary>
        /// Works like GetIntegerFromDbCol for 64-bit values, and a NULL field likewise throws.
        /// </summary>
        public static Int64 GetInt64FromDbCol(OleDbDataReader reader, string columnName)
        {
            int colOrd = reader.GetOrdinal(columnName);

            return reader.GetInt64(colOrd);
        }

        /// <summary>
        /// The non-nullable adders have no null branch, and the parameter type comes from the
        /// value's .NET type.
        /// </summary>
        public static void AddIntegerToCommand(OleDbCommand oleDbCommand, string paramName, int val)
        {
            oleDbCommand.Parameters.Add(paramName, val);
        }

        /// <summary>
        /// Unlike the other plain adders, this one builds the parameter with OleDbType.Decimal set
        /// explicitly instead of leaving the type to inference.
        /// </summary>
        public static void AddDecimalToCommand(OleDbCommand oleDbCommand, string paramName, decimal val)
        {
            OleDbParameter param = new OleDbParameter(paramName, OleDbType.Decimal);
            param.Value = val;
            oleDbCommand.Parameters.Add(param);        
        }

        public static void AddSingleToCommand(OleDbCommand oleDbCommand, string paramName, Single val)
        {
            oleDbCommand.Parameters.Add(paramName, val);        
        }

        public static void AddInt16ToCommand(OleDbCommand oleDbCommand, string paramName, Int16 val)
        {
            oleDbCommand.Parameters.Add(paramName, val);
        }

        public static void AddGuidToCommand(OleDbCommand oleDbCommand, string paramName, Guid val)
        {
            oleDbCommand.Parameters.Add(paramName, val);
        }

        public static void AddInt64ToCommand(OleDbCommand oleDbCommand, string paramName, Int64 val)
        {
            oleDbCommand.Parameters.Add(paramName, val);
        }
        
        #endregion

        #region getters

        #region Int32

        /// <summary>
        /// Performs the same read as GetIntegerFromDbCol under another name; AddintToCommand
        /// likewise matches AddIntegerToCommand.
        /// </summary>
        public static Int32 GetintFromDbCol(OleDbDataReader reader, string columnName)
        {
            int colOrd = reader.GetOrdinal(columnName);

            return reader.GetInt32(colOrd);
        }

        public static void AddintToCommand(OleDbCommand oleDbCommand, string paramName, int val)
        {
            oleDbCommand.Parameters.Add(paramName, val);
        }

        #endregion

        #region DateTime

        /// <summary>
        /// Forwards to GetDateTimeFromDbCol, so the time part is kept; nothing here truncates the
        /// value to a date.
        /// </summary>
        public static DateTime GetDateFromDbCol(OleDbDataReader reader, string columnName)
        {
            return GetDateTimeFromDbCol(reader, columnName);
        }

        /// <summary>
        /// GetDateTime throws on NULL and on non-date columns. The nullable date getters below test
        /// IsDBNull first.
        /// </summary>
        public static DateTime GetDateTimeFromDbCol(OleDbDataReader reader, string columnName)
        {
            int colOrd = reader.GetOrdinal(columnName);

            return reader.GetDateTime(colOrd);
        }

        /// <summary>
        /// Sends the full DateTime, time included, exactly as AddDateTimeToCommand does.
        /// </summary>
        public static void AddDateToCommand(OleDbCommand oleDbCommand, string paramName, DateTime val)
        {
            oleDbCommand.Parameters.Add(paramName, val);
        }

        public static void AddDateTimeToCommand(OleDbCommand oleDbCommand, string paramName, DateTime val)
        {
            oleDbCommand.Parameters.Add(paramName, val);
        }
        
        #endregion

        #region NullableDate

        /// <summary>
        /// Wraps the DateTime it reads unchanged, time included.
        /// </summary>
        public static NullableDate GetNullableDateFromDbCol(OleDbDataReader reader, string columnName)
        {
            int colOrd = reader.GetOrdinal(columnName);

            if (!reader.IsDBNull(colOrd))
            {
                NullableDate value = new NullableDate(reader.GetDateTime(colOrd));

                return value;
            }
            else
            {
                return null;
            }
        }

        public static void AddNullableDateToCommand(OleDbCommand oleDbCommand, string paramName, NullableDate val)
        {
            if (val == null)
                oleDbCommand.Parameters.Add(paramName, DBNull.Value);   
            else
                oleDbCommand.Parameters.Add(paramName, val.Value );
        }

        #endregion

        #region NullableDateTime

        /// <summary>
        /// Follows the same steps as GetNullableDateFromDbCol but returns a NullableDateTime
        /// wrapper.
        /// </summary>
        public static NullableDateTime GetNullableDateTimeFromDbCol(OleDbDataReader reader, string columnName)
        {
            int colOrd = reader.GetOrdinal(columnName);

            if (!reader.IsDBNull(colOrd))
            {
                NullableDateTime value = new NullableDateTime(reader.GetDateTime(colOrd));

                return value;
            }
            else
            {
                return null;
            }
        }

        public static void AddNullableDateTimeToCommand(OleDbCommand oleDbCommand, string paramName, NullableDateTime val)
        {
            if (val == null)
                oleDbCommand.Parameters.Add(paramName, DBNull.Value);   
            else
                oleDbCommand.Parameters.Add(paramName, val.Value );
        }
        
        #endregion

        #region bool

        /// <summary>
        /// Forwards to GetBooleanFromDbCol; AddboolToCommand likewise forwards to
        /// AddBooleanToCommand.
        /// </summary>
        public static bool GetboolFromDbCol(OleDbDataReader reader, string columnName)
        {
            return GetBooleanFromDbCol(reader, columnName);
        }

        /// <summary>
        /// GetBoolean throws on NULL; use GetNullableBooleanFromDbCol when the column can be NULL.
        /// </summary>
        public static bool GetBooleanFromDbCol(OleDbDataReader reader, string columnName)
        {
            int colOrd = reader.GetOrdinal(columnName);

            return reader.GetBoolean(colOrd);
        }

        public static void AddboolToCommand(OleDbCommand oleDbCommand, string paramName, bool val)
        {
            AddBooleanToCommand(oleDbCommand, paramName, val);
        }

        public static void AddBooleanToCommand(OleDbCommand oleDbCommand, string paramName, bool val)
        {
            oleDbCommand.Parameters.Add(paramName, val);
        }

        #endregion

        #region Nullables

        /// <summary>
        /// The nullable getters in this region share one pattern: they test IsDBNull first, then
        /// wrap the matching typed read (GetDouble here) in the nullable type, or return null for
        /// SQL NULL. Each typed read requires the column to already be that type and does no
        /// conversion.
        /// </summary>
        public static NullableDouble GetNullableDoubleFromDbCol(OleDbDataReader reader, string columnName)
        {
            int colOrd = reader.GetOrdinal(columnName);

            if (!reader.IsDBNull(colOrd))
            {
                double tempDouble = reader.GetDouble(colOrd);
                NullableDouble value = new NullableDouble(tempDouble);

                return value;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// GetDecimal requires a decimal-compatible column. There is no text conversion as in
        /// GetNullableIntFromDbCol.
        /// </summary>
        public static NullableDecimal GetNullableDecimalFromDbCol(OleDbDataReader reader, string columnName)
        {
            int colOrd = reader.GetOrdinal(columnName);

            if (!reader.IsDBNull(colOrd))
            {
                decimal tempDecimal = reader.GetDecimal(colOrd);
                NullableDecimal value = new NullableDecimal(tempDecimal);

                return value;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The plain getters from here to GetGuidFromDbCol skip the IsDBNull test, so a NULL field
        /// throws instead of yielding a default.
        /// </summary>
        public static decimal GetDecimalFromDbCol(OleDbDataReader reader, string columnName)
        {
            int colOrd = reader.GetOrdinal(columnName);

            return reader.GetDecimal(colOrd);
        }

        public static float GetSingleFromDbCol(OleDbDataReader reader, string columnName)
        {
            int colOrd = reader.GetOrdinal(columnName);

            return reader.GetFloat(colOrd);
        }

        public static short GetInt16FromDbCol(OleDbDataReader reader, string columnName)
        {
            int colOrd = reader.GetOrdinal(columnName);

            return reader.GetInt16(colOrd);
        }

        public static Guid GetGuidFromDbCol(OleDbDataReader reader, string columnName)
        {
            int colOrd = reader.GetOrdinal(columnName);

            return reader.GetGuid(colOrd);
        }

        public static NullableSingle GetNullableSingleFromDbCol(OleDbDataReader reader, string columnName)
        {
            int colOrd = reader.GetOrdinal(columnName);

            if (!reader.IsDBNull(colOrd))
            {
                Single tempSingle = reader.GetFloat(colOrd);
                NullableSingle value = new NullableSingle(tempSingle);

                return value;
            }
            else
            {
                return null;
            }
        }

        public static NullableInt16 GetNullableInt16FromDbCol(OleDbDataReader reader, string columnName)
        {
            int colOrd = reader.GetOrdinal(columnName);

            if (!reader.IsDBNull(colOrd))
            {
                Int16 tempInt16 = reader.GetInt16(colOrd);
                NullableInt16 value = new NullableInt16(tempInt16);

                return value;
            }
            else
            {
                return null;
            }
        }

        public static NullableInt32 GetNullableInt32FromDbCol(OleDbDataReader reader, string columnName)
        {
            int colOrd = reader.GetOrdinal(columnName);

            if (!reader.IsDBNull(colOrd))
            {
                Int32 tempInt32 = reader.GetInt32(colOrd);
                NullableInt32 value = new NullableInt32(tempInt32);

                return value;
            }
            else
            {
                return null;
            }
        }

        public static NullableInt64 GetNullableInt64FromDbCol(OleDbDataReader reader, string columnName)
        {
            int colOrd = reader.GetOrdinal(columnName);

            if (!reader.IsDBNull(colOrd))
            {
                Int64 tempInt64 = reader.GetInt64(colOrd);
                NullableInt64 value = new NullableInt64(tempInt64);

                return value;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// GetByte reads an 8-bit unsigned value; the matching AddNullableByteToCommand declares
        /// its parameter as UnsignedTinyInt.
        /// </summary>
        public static NullableByte GetNullableByteFromDbCol(OleDbDataReader reader, string columnName)
        {
            int colOrd = reader.GetOrdinal(columnName);

            if (!reader.IsDBNull(colOrd))
            {
                Byte tempByte = reader.GetByte(colOrd);
                NullableByte value = new NullableByte(tempByte);

                return value;
            }
            else
            {
                return null;
            }
        }

        public static NullableGuid GetNullableGuidFromDbCol(OleDbDataReader reader, string columnName)
        {
            int colOrd = reader.GetOrdinal(columnName);

            if (!reader.IsDBNull(colOrd))
            {
                Guid tempGuid = reader.GetGuid(colOrd);
                NullableGuid value = new NullableGuid(tempGuid);

                return value;
            }
            else
            {
                return null;
            }
        }

        public static NullableBoolean GetNullableBooleanFromDbCol(OleDbDataReader reader, string columnName)
        {
            int colOrd = reader.GetOrdinal(columnName);

            if (!reader.IsDBNull(colOrd))
            {
                bool tempBool = reader.GetBoolean(colOrd);
                NullableBoolean value = new NullableBoolean(tempBool);

                return value;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The adders in this region follow the same null rule as AddNullableIntToCommand. The
        /// exceptions are those that set an OleDbType explicitly: the decimal, byte, tiny int and
        /// binary adders.
        /// </summary>
        public static void AddNullableDoubleToCommand(OleDbCommand oleDbCommand, string paramName, NullableDouble val)
        {
            if (val == null)
                oleDbCommand.Parameters.Add(paramName, DBNull.Value);   
            else
                oleDbCommand.Parameters.Add(paramName, val.Value );
        }

        public static void AddNullableBooleanToCommand(OleDbCommand oleDbCommand, string paramName, NullableBoolean val)
        {
            if (val == null)
                oleDbCommand.Parameters.Add(paramName, DBNull.Value);   
            else
                oleDbCommand.Parameters.Add(paramName, val.Value );
        }

        /// <summary>
        /// Both branches declare OleDbType.Decimal, so the parameter's type stays the same for a
        /// present value and for NULL, matching AddDecimalToCommand.
        /// </summary>
        public static void AddNullableDecimalToCommand(OleDbCommand oleDbCommand, string paramName, NullableDecimal val)
        {
            if (val == null)
            {
                OleDbParameter param = new OleDbParameter(paramName, OleDbType.Decimal);
                param.Value = DBNull.Value; 
                oleDbCommand.Parameters.Add(param);
            }
            else
            {
                OleDbParameter param = new OleDbParameter(paramName, OleDbType.Decimal);
                     param.Value = val.Value; 
                oleDbCommand.Parameters.Add(param);
            }
        }

        public static void AddNullableSingleToCommand(OleDbCommand oleDbCommand, string paramName, NullableSingle val)
        {
            if (val == null)
                oleDbCommand.Parameters.Add(paramName, DBNull.Value);   
            else
                oleDbCommand.Parameters.Add(paramName, val.Value );
        }

        public static void AddNullableInt16ToCommand(OleDbCommand oleDbCommand, string paramName, NullableInt16 val)
        {
            if (val == null)
                oleDbCommand.Parameters.Add(paramName, DBNull.Value);   
            else
                oleDbCommand.Parameters.Add(paramName, val.Value );
        }

        /// <summary>
        /// Writes val.Value, a byte from 0 to 255, into an UnsignedTinyInt parameter, or
        /// DBNull.Value when the wrapper is null.
        /// </summary>
        public static void AddNullableByteToCommand(OleDbCommand oleDbCommand, string paramName, NullableByte val)
        {
            if (val == null)
            {
                // Both branches declare UnsignedTinyInt, so the parameter type does not depend on
                // whether a value is present.
                OleDbParameter param = new OleDbParameter(paramName, OleDbType.UnsignedTinyInt);
                param.Value = DBNull.Value; 
                oleDbCommand.Parameters.Add(param);
            }
            else
            {
                OleDbParameter param = new OleDbParameter(paramName, OleDbType.UnsignedTinyInt);
                     param.Value = val.Value; 
                oleDbCommand.Parameters.Add(param);
            }
        }

        /// <summary>
        /// Takes the same NullableByte wrapper as AddNullableByteToCommand but declares the signed
        /// OleDbType.TinyInt. The two adders differ only in that declared type.
        /// </summary>
        public static void AddTinyIntToCommand(OleDbCommand oleDbCommand, string paramName, NullableByte val)
        {
            if (val == null)
            {
                OleDbParameter param = new OleDbParameter(paramName, OleDbType.TinyInt);
                param.Value = DBNull.Value; 
                oleDbCommand.Parameters.Add(param);
            }
            else
            {
                OleDbParameter param = new OleDbParameter(paramName, OleDbType.TinyInt);
                     param.Value = val.Value; 
                oleDbCommand.Parameters.Add(param);
            }
        }

        /// <summary>
        /// Declares the fixed-length OleDbType.Binary in both branches. AddVarBinaryToCommand is
        /// the same with the variable-length VarBinary type, and AddBytesToCommand leaves the type
        /// to inference.
        /// </summary>
        public static void AddBinaryToCommand(OleDbCommand oleDbCommand, string paramName, byte[] val)
        {
            if (val == null)
            {
                OleDbParameter param = new OleDbParameter(paramName, OleDbType.Binary);
                param.Value = DBNull.Value; 
                oleDbCommand.Parameters.Add(param);
            }
            else
            {
                OleDbParameter param = new OleDbParameter(paramName, OleDbType.Binary);
                     param.Value = val; 
                oleDbCommand.Parameters.Add(param);
            }
        }

        /// <summary>
        /// Both branches declare VarBinary, so a null array and a present one bind with the same
        /// parameter type.
        /// </summary>
        public static void AddVarBinaryToCommand(OleDbCommand oleDbCommand, string paramName, byte[] val)
        {
            if (val == null)
            {
                OleDbParameter param = new OleDbParameter(paramName, OleDbType.VarBinary);
                param.Value = DBNull.Value;
                oleDbCommand.Parameters.Add(param);
            }
            else
            {
                OleDbParameter param = new OleDbParameter(paramName, OleDbType.VarBinary);
                param.Value = val;
                oleDbCommand.Parameters.Add(param);
            }
        }

        public static void AddNullableGuidToCommand(OleDbCommand oleDbCommand, string paramName, NullableGuid val)
        {
            if (val == null)
                oleDbCommand.Parameters.Add(paramName, DBNull.Value);   
            else
                oleDbCommand.Parameters.Add(paramName, val.Value );
        }

        public static void AddNullableInt64ToCommand(OleDbCommand oleDbCommand, string paramName, NullableInt64 val)
        {
            if (val == null)
                oleDbCommand.Parameters.Add(paramName, DBNull.Value);   
            else
                oleDbCommand.Parameters.Add(paramName, val.Value );
        }

        /// <summary>
        /// Passes any object through the inferring Add overload and applies only the null-to-DBNull
        /// rule, so the value's runtime type decides the parameter type. A caller already holding
        /// DBNull.Value gets it passed through unchanged.
        /// </summary>
        public static void AddObjectToCommand(OleDbCommand oleDbCommand, string paramName, object val)
        {
            if (val == null)
                oleDbCommand.Parameters.Add(paramName, DBNull.Value);   
            else
                oleDbCommand.Parameters.Add(paramName, val );
        }

        #endregion

        /// <summary>
        /// GetDouble throws on NULL; GetNullableDoubleFromDbCol handles columns that can be NULL.
        /// </summary>
        public static double GetDoubleFromDbCol(OleDbDataReader reader, string columnName)
        {
            int colOrd = reader.GetOrdinal(columnName);

            return reader.GetDouble(colOrd);
        }

        public static void AddDoubleToCommand(OleDbCommand oleDbCommand, string paramName, double val)
        {
            oleDbCommand.Parameters.Add(paramName, val);
        }
        #endregion

        #endregion
        #endregion
    }
}
