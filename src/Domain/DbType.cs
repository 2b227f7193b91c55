namespace Domain
{
    /// <summary>
    /// 数据库类型
    /// </summary>
    public enum DbType
    {
        Sqlite,

        SqlServer
    }
}
