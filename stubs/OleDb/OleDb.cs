// Stand-in for the Jet OLE DB 4.0 engine (System.Data.OleDb), which can't be had here:
// only the members CMConnection calls, handing each statement on to SQLite through Mono.Data.Sqlite.
// The file is the connection string's Data Source (backslashes as path separators); the rest is ignored.
// A missing file is built from the schema script <program folder>\data\<file name>.sql.
using System;
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public class OleDbConnection
	{
		internal SqliteConnection Sqlite;
		private string file;

		public string ConnectionString
		{
			set
			{
				DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
				builder.ConnectionString = value;
				file = builder["Data Source"].ToString().Replace('\\', Path.DirectorySeparatorChar);
			}
		}

		public void Open()
		{
			if (Sqlite != null)
				throw new InvalidOperationException("The connection is already open.");
			bool create = !File.Exists(file);
			SqliteConnection con = new SqliteConnection("Data Source=" + file);
			con.Open();
			try
			{
				if (create)
				{
					string script = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"), Path.GetFileNameWithoutExtension(file) + ".sql");
					SqliteCommand cmd = new SqliteCommand(File.ReadAllText(script), con);
					cmd.ExecuteNonQuery();
				}
				else
				{
					// Reads the header, so a file that is no database fails here as Jet's Open does.
					new SqliteCommand("SELECT COUNT(*) FROM sqlite_master", con).ExecuteScalar();
				}
			}
			catch
			{
				con.Close();
				if (create)
					File.Delete(file);
				throw;
			}
			Sqlite = con;
		}

		public void Close()
		{
			if (Sqlite != null)
			{
				Sqlite.Close();
				Sqlite = null;
			}
		}

		public OleDbTransaction BeginTransaction()
		{
			if (Sqlite == null)
				throw new InvalidOperationException("The connection is closed.");
			return new OleDbTransaction(Sqlite.BeginTransaction());
		}
	}

	public class OleDbTransaction
	{
		internal SqliteTransaction Sqlite;

		internal OleDbTransaction(SqliteTransaction tran)
		{
			Sqlite = tran;
		}

		public void Commit()
		{
			Sqlite.Commit();
		}

		public void Rollback()
		{
			Sqlite.Rollback();
		}
	}

	public class OleDbCommand
	{
		private OleDbConnection connection;
		private OleDbTransaction transaction;
		private string text;

		public OleDbConnection Connection
		{
			set { connection = value; }
		}

		public string CommandText
		{
			set { text = value; }
		}

		public OleDbTransaction Transaction
		{
			get { return transaction; }
			set { transaction = value; }
		}

		private SqliteCommand Create()
		{
			if (connection == null || connection.Sqlite == null)
				throw new InvalidOperationException("The connection is closed.");
			SqliteCommand cmd = new SqliteCommand(text, connection.Sqlite);
			if (transaction != null)
				cmd.Transaction = transaction.Sqlite;
			return cmd;
		}

		public int ExecuteNonQuery()
		{
			return Create().ExecuteNonQuery();
		}

		public OleDbDataReader ExecuteReader()
		{
			return new OleDbDataReader(Create().ExecuteReader());
		}
	}

	public class OleDbDataReader
	{
		private SqliteDataReader reader;

		internal OleDbDataReader(SqliteDataReader reader)
		{
			this.reader = reader;
		}

		public bool Read()
		{
			return reader.Read();
		}

		/// <summary>
		/// Like the OLE DB provider, throws on NULL and on values that are not text.
		/// </summary>
		public string GetString(int ordinal)
		{
			object value = reader.GetValue(ordinal);
			if (!(value is string))
				throw new InvalidCastException("Specified cast is not valid.");
			return (string)value;
		}

		public void Close()
		{
			reader.Close();
		}
	}
}
