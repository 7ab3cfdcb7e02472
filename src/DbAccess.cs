/// <summary>
/// 用于实现数据库的调用
/// </summary>
public class DbAccess
{
    /// <summary>
    /// Only forwards the string to OpenDB, which does nothing, so no connection is made.
    /// </summary>
    public DbAccess(string connectionString)
    {
        OpenDB(connectionString);
    }

    /// <summary>
    /// 打开数据库
    /// </summary>
    public void OpenDB(string connectionString)
    {
    }

    /// <summary>
    /// 关闭数据库连接
    /// </summary>
    public void CloseSqlConnection()
    {
    }
}
