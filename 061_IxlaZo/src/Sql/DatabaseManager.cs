using System.Data.SqlClient;
using System.Data.OleDb;
using System.Configuration;

namespace IxlaZo.Sql
{
	/// <summary>
    /// This class manages connections and transactions to one database.  It can either read
    /// the DB connection string from a config file (passing no parameters into it's constructor)
    /// or you can pass the connection string in.  This class does not manage multiple connections,
    /// but this is for two reasons:  One is that it's tough to share the transaction with multiple
    /// connections..and therefore doesn't make managing transactions to multiple databases at
    /// the same time easy.  The other is that for most small database applications, which is the
    /// focus target here, multiple connections is RARELY necessary, and having multiple DatabaseManager's
    /// to hook up doesn't pay as much dividends.
    /// 
    /// The developer need only use one DatabaseManager class per database connection to manage that
    /// databases connections, commands, etc.  A simple scenario is to set up a DatabaseManager for your application
    /// as a public or private variable (or class instance, let's say), and in your application,
    /// at any point you can create a new SqlCommand object and pass along you
    /// DatabaseManager.GetSqlConnection() object to the constructor.  This will ensure that the
    /// caller of the command will always have an open (or local) connection that it can work with.
    /// 
    /// Transaction playing is also very easy...just call sqlDb.BeginSqlTransaction(), and use the connection
    /// object to create SqlCommand()'s to be run inside the transaction.  Then, when you need to either
    /// commit or rollback the transaction, call sqlDb.CommitSqlTransaction() or
    /// sqlDb.RollbackSqlTransaction().
    /// 
    /// Any exceptions that are thrown are merely passed along - you, the developer,
    /// will need to add try-catches as needed.
	/// </summary>
	public class DatabaseManager
	{
        public const string DB_CONNECT_STRING = "DbConnectString";

		/// <summary>
		/// Each provider has at most one connection and one current transaction. All commands on
		/// that connection should share them.
		/// </summary>
		private OleDbConnection oleDbConnection;
        private OleDbTransaction oleDbTran;

		private SqlConnection sqlConnection;
        private SqlTransaction sqlTran;

        private string dbConnectionString;

        private bool oleDbConnectionCreated = false;
        private bool sqlConnectionCreated = false;

        public DatabaseManager()
		{}

        public DatabaseManager(string dbConnectString)
        {
            dbConnectionString = dbConnectString;
        }
        private string GetDbConnectionString()
        {
            // Read from the config file only when no string was passed to the constructor, and
            // read at most once.
            if (dbConnectionString == null)
               dbConnectionString = ConfigurationSettings.AppSettings.Get(DB_CONNECT_STRING);
                        
            return dbConnectionString;
        }

        /// <summary>
        /// The first call opens the connection and later calls return that same object. After
        /// CloseConnection the next call opens a new connection.
        /// </summary>
        public SqlConnection GetSqlConnection()
        {
            if (!sqlConnectionCreated)
            {
                sqlConnection = new SqlConnection(GetDbConnectionString());
                sqlConnection.Open();
                sqlConnectionCreated = true;
            }

            return sqlConnection;
        }

        public OleDbConnection GetOleDbConnection()
        {
            if (!oleDbConnectionCreated)
            {
                oleDbConnection = new OleDbConnection(GetDbConnectionString());
                oleDbConnection.Open();
                oleDbConnectionCreated = true;
            }

            return oleDbConnection;
        }
        public void CloseConnection()
        {
            if (sqlConnectionCreated)
                sqlConnection.Close();
            if (oleDbConnectionCreated)
                oleDbConnection.Close();
            sqlConnectionCreated = false;
            oleDbConnectionCreated = false;
        }

        public SqlTransaction BeginSqlTransaction()
        {
            // Replaces any earlier transaction reference without committing or rolling it back.
            sqlTran = GetSqlConnection().BeginTransaction();
            
            return sqlTran;
        }
        public void CommitSqlTransaction()
        {
            // Throws if no transaction was begun. The reference is cleared only after Commit
            // succeeds.
            sqlTran.Commit();
            sqlTran = null;
        }
        
        public void RollbackSqlTransaction()
        {
            sqlTran.Rollback();
            sqlTran = null;
        }

        public SqlTransaction CurrentSqlTransaction
        {
            get
            {
                return sqlTran;
            }
            set
            {
                sqlTran = value;
            }
        }

        public OleDbTransaction BeginOleDbTransaction()
        {
            oleDbTran = GetOleDbConnection().BeginTransaction();
            
            return oleDbTran;
        }
        public void CommitOleDbTransaction()
        {
            oleDbTran.Commit();
            oleDbTran = null;
        }
        
        public void RollbackOleDbTransaction()
        {
            oleDbTran.Rollback();
            oleDbTran = null;
        }

        public OleDbTransaction CurrentOleDbTransaction 
        {
            get
            {
                return oleDbTran;
            }
            set
            {
                oleDbTran = value;
            }
        }
    }    
}
