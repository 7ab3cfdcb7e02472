/*
 * Wraps one SQLite connection, opened in the constructor, with at most one live command and
 * reader. Each ExecuteQuery disposes the previous pair before creating new ones. A returned reader
 * is therefore valid only until the next query or CloseSqlConnection, which disposes the reader,
 * then the command, then the connection.
 */
using System;
using Microsoft.Data.Sqlite;

/// <summary>
/// 用于实现数据库的调用
/// </summary>
public class DbAccess
{
    private SqliteConnection dbConnection;
    private SqliteCommand dbCommand;
    private SqliteDataReader reader;

    public DbAccess(string connectionString)
    {
        OpenDB(connectionString);
    }

    /// <summary>
    /// 打开数据库
    /// </summary>
    public void OpenDB(string connectionString)
    {
        dbConnection = new SqliteConnection(connectionString);
        dbConnection.Open();
    }

    /// <summary>
    /// 关闭数据库连接
    /// </summary>
    public void CloseSqlConnection()
    {
        // Disposal runs from the reader to the connection, the reverse of creation, and nulling
        // the fields makes a second call do nothing.
        if (reader != null)
        {
            reader.Dispose();
            reader = null;
        }
        if (dbCommand != null)
        {
            dbCommand.Dispose();
            dbCommand = null;
        }
        if (dbConnection != null)
        {
            dbConnection.Dispose();
            dbConnection = null;
        }
    }

    /// <summary>
    /// 执行SQL语句，values 依次绑定到 @p0、@p1 …
    /// </summary>
    public SqliteDataReader ExecuteQuery(string sqlQuery, params object[] values)
    {
        // Disposing here invalidates any reader an earlier call returned.
        if (reader != null)
        {
            reader.Dispose();
        }
        if (dbCommand != null)
        {
            dbCommand.Dispose();
        }
        dbCommand = dbConnection.CreateCommand();
        dbCommand.CommandText = sqlQuery;
        // Example: ExecuteQuery("SELECT * FROM t WHERE a=@p0 AND b=@p1", 5, null) binds @p0 to 5
        // and @p1 to NULL.
        for (int i = 0; i < values.Length; i++)
        {
            // A null argument becomes DBNull.Value, so it is sent as SQL NULL.
            dbCommand.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
        }
        reader = dbCommand.ExecuteReader();
        return reader;
    }
}
