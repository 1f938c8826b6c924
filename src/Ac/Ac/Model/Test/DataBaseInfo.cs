namespace Ac.Model.Test
{
    /// <summary>
    /// Id is a public field, not a property, so serializers and mappers that read only properties
    /// skip it.
    /// </summary>
    public class DataBaseInfo
    {
        public  int Id;
        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 连接字符串
        /// </summary>
        public string ConnectionString { get; set; }
        /// <summary>
        /// 库名
        /// </summary>
        public string DbName { get; set; }

    }
}
