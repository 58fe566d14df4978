/*
 * Round-trips values through MySqlDbHelper's parameter adders and column readers against a real
 * MariaDB table. Each test inserts one row into helper_values, reads it back through Select and
 * compares what the typed and nullable readers return, including their failures on NULL, unknown
 * columns and fractional decimals.
 */
using System;
using IxlaZo.Common;
using IxlaZo.Sql;
using MySql.Data.MySqlClient;
using Xunit;

namespace IxlaZo.Tests
{
	/// <summary>
	/// Runs against the MariaDB on this machine; IXLAZO_MYSQL overrides the connection string.
	/// Each test works in its own temporary table, dropped with its unpooled connection.
	/// MySql.Data 6.9 reads every collation id at connect, so MariaDB 10.10+ needs
	/// old_mode NO_NULL_COLLATION_IDS, set globally before the tests run.
	/// </summary>
	public class MySqlDbHelperTests : IDisposable
	{
		/// <summary>
		/// One open connection per test instance; the temporary table exists only in this session,
		/// so every command must use it.
		/// </summary>
		private readonly MySqlConnection connection;

		public MySqlDbHelperTests()
		{
			connection = new MySqlConnection(Environment.GetEnvironmentVariable("IXLAZO_MYSQL")
				?? "server=127.0.0.1;database=ixlazo_test;uid=ixlazo;pwd=ixlazo;SslMode=None");
			connection.Open();
			// Column order here fixes the positional VALUES list in Insert; the unsigned TINYINT
			// holds 200 for the byte round trip, which a signed one, ending at 127, could not.
			new MySqlCommand("CREATE TEMPORARY TABLE helper_values (s VARCHAR(50), bin VARBINARY(20), i INT, l BIGINT, sh SMALLINT, "
				+ "d DECIMAL(10,2), f FLOAT, db DOUBLE, dt DATETIME, bo TINYINT(1), g CHAR(36), by1 TINYINT UNSIGNED)", connection).ExecuteNonQuery();
		}

		public void Dispose()
		{
			// Clearing the pool before disposing ends the session instead of returning it for
			// reuse, so the next test's CREATE TEMPORARY TABLE of the same name does not meet a
			// leftover table.
			MySqlConnection.ClearPool(connection);
			connection.Dispose();
		}

		private MySqlCommand Insert()
		{
			// With no column list, the twelve parameters must follow the table's column order.
			return new MySqlCommand("INSERT INTO helper_values VALUES (@s, @bin, @i, @l, @sh, @d, @f, @db, @dt, @bo, @g, @by1)", connection);
		}

		private MySqlDataReader Select()
		{
			// Each test adds one row, so the first Read must succeed; the caller disposes the
			// reader through using.
			MySqlDataReader reader = new MySqlCommand("SELECT * FROM helper_values", connection).ExecuteReader();
			Assert.True(reader.Read());
			return reader;
		}

		[Fact]
		public void RoundTripsValues()
		{
			Guid guid = Guid.NewGuid();
			// The time has whole seconds, which a DATETIME column without fractional digits keeps
			// exactly.
			DateTime when = new DateTime(2004, 12, 8, 13, 14, 15);
			MySqlCommand insert = Insert();
			MySqlDbHelper.AddStringToCommand(insert, "@s", "text");
			MySqlDbHelper.AddBytesToCommand(insert, "@bin", new byte[] { 1, 2, 3 });
			MySqlDbHelper.AddIntegerToCommand(insert, "@i", -5);
			MySqlDbHelper.AddInt64ToCommand(insert, "@l", 9000000000L);
			MySqlDbHelper.AddInt16ToCommand(insert, "@sh", 300);
			MySqlDbHelper.AddDecimalToCommand(insert, "@d", 12.9m);
			// 1.5 and 2.25 are exact binary fractions, so FLOAT and DOUBLE return them unchanged
			// and plain equality holds.
			MySqlDbHelper.AddSingleToCommand(insert, "@f", 1.5f);
			MySqlDbHelper.AddDoubleToCommand(insert, "@db", 2.25);
			MySqlDbHelper.AddDateTimeToCommand(insert, "@dt", when);
			MySqlDbHelper.AddBooleanToCommand(insert, "@bo", true);
			MySqlDbHelper.AddGuidToCommand(insert, "@g", guid);
			MySqlDbHelper.AddNullableByteToCommand(insert, "@by1", new NullableByte(200));
			insert.ExecuteNonQuery();

			using (MySqlDataReader reader = Select())
			{
				Assert.Equal("text", MySqlDbHelper.GetStringFromDbCol(reader, "s"));
				Assert.Equal(new byte[] { 1, 2, 3 }, MySqlDbHelper.GetBytesFromDbCol(reader, "bin"));
				Assert.Equal(-5, MySqlDbHelper.GetIntegerFromDbCol(reader, "i"));
				Assert.Equal(new NullableInt(-5), MySqlDbHelper.GetNullableIntFromDbCol(reader, "i"));
				Assert.Equal(9000000000L, MySqlDbHelper.GetInt64FromDbCol(reader, "l"));
				Assert.Equal(new NullableLong(9000000000L), MySqlDbHelper.GetNullableLongFromDbCol(reader, "l"));
				Assert.Equal((short)300, MySqlDbHelper.GetInt16FromDbCol(reader, "sh"));
				Assert.Equal(12.9m, MySqlDbHelper.GetDecimalFromDbCol(reader, "d"));
				// Reading the DECIMAL 12.9 as int gives 12: the fraction is dropped, not rounded
				// to 13.
				Assert.Equal(12, MySqlDbHelper.GetintFromDbCol(reader, "d"));
				Assert.Equal(1.5f, MySqlDbHelper.GetSingleFromDbCol(reader, "f"));
				Assert.Equal(2.25, MySqlDbHelper.GetDoubleFromDbCol(reader, "db"));
				Assert.Equal(when, MySqlDbHelper.GetDateFromDbCol(reader, "dt"));
				Assert.Equal(new NullableDateTime(when), MySqlDbHelper.GetNullableDateTimeFromDbCol(reader, "dt"));
				Assert.True(MySqlDbHelper.GetBooleanFromDbCol(reader, "bo"));
				Assert.Equal(guid, MySqlDbHelper.GetGuidFromDbCol(reader, "g"));
				Assert.Equal(new NullableByte(200), MySqlDbHelper.GetNullableByteFromDbCol(reader, "by1"));
			}
		}

		[Fact]
		public void RoundTripsNulls()
		{
			MySqlCommand insert = Insert();
			MySqlDbHelper.AddStringToCommand(insert, "@s", null);
			MySqlDbHelper.AddBytesToCommand(insert, "@bin", null);
			MySqlDbHelper.AddNullableIntToCommand(insert, "@i", null);
			MySqlDbHelper.AddNullableInt64ToCommand(insert, "@l", null);
			MySqlDbHelper.AddNullableInt16ToCommand(insert, "@sh", null);
			MySqlDbHelper.AddNullableDecimalToCommand(insert, "@d", null);
			MySqlDbHelper.AddNullableSingleToCommand(insert, "@f", null);
			MySqlDbHelper.AddNullableDoubleToCommand(insert, "@db", null);
			MySqlDbHelper.AddNullableDateToCommand(insert, "@dt", null);
			MySqlDbHelper.AddNullableBooleanToCommand(insert, "@bo", null);
			MySqlDbHelper.AddNullableGuidToCommand(insert, "@g", null);
			// The untyped adder with null fills by1, so every column of this row is NULL.
			MySqlDbHelper.AddObjectToCommand(insert, "@by1", null);
			insert.ExecuteNonQuery();

			using (MySqlDataReader reader = Select())
			{
				Assert.Null(MySqlDbHelper.GetStringFromDbCol(reader, "s"));
				Assert.Null(MySqlDbHelper.GetBytesFromDbCol(reader, "bin"));
				Assert.Null(MySqlDbHelper.GetNullableIntegerFromDbCol(reader, "i"));
				Assert.Null(MySqlDbHelper.GetNullableInt64FromDbCol(reader, "l"));
				Assert.Null(MySqlDbHelper.GetNullableInt16FromDbCol(reader, "sh"));
				Assert.Null(MySqlDbHelper.GetNullableDecimalFromDbCol(reader, "d"));
				Assert.Null(MySqlDbHelper.GetNullableSingleFromDbCol(reader, "f"));
				Assert.Null(MySqlDbHelper.GetNullableDoubleFromDbCol(reader, "db"));
				Assert.Null(MySqlDbHelper.GetNullableDateFromDbCol(reader, "dt"));
				Assert.Null(MySqlDbHelper.GetNullableBooleanFromDbCol(reader, "bo"));
				Assert.Null(MySqlDbHelper.GetNullableGuidFromDbCol(reader, "g"));
				Assert.Null(MySqlDbHelper.GetObjectFromDbCol(reader, "by1"));
				// A plain reader fails on NULL and any reader fails on an unknown column;
				// ThrowsAny also accepts derived exception types.
				Assert.ThrowsAny<Exception>(() => MySqlDbHelper.GetIntegerFromDbCol(reader, "i"));
				Assert.ThrowsAny<Exception>(() => MySqlDbHelper.GetStringFromDbCol(reader, "nosuch"));
			}
		}

		[Fact]
		public void NullableIntRejectsFraction()
		{
			// Only d is given, so the other columns are NULL.
			MySqlCommand insert = new MySqlCommand("INSERT INTO helper_values (d) VALUES (@d)", connection);
			MySqlDbHelper.AddNullableDecimalToCommand(insert, "@d", new NullableDecimal(12.5m));
			insert.ExecuteNonQuery();
			// Unlike the truncating int reader above, the nullable int reader refuses 12.5 with
			// FormatException.
			using (MySqlDataReader reader = Select())
				Assert.Throws<FormatException>(() => MySqlDbHelper.GetNullableIntFromDbCol(reader, "d"));
		}
	}
}
