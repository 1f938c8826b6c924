/*
 * Holds connection settings for one database as plain mutable properties, each backed by its own
 * field with no checks. In the shown code only DBName is ever filled, when EncryptUtils reads the
 * connection settings file.
 */
namespace TtFxTSeriesSecurity
{
    /// <summary>
    /// 连接串实体类
    /// </summary>
    public class ConnectionEntity
    {
        /// <summary>
        /// Every string field starts as null and each getter returns whatever its setter last
        /// stored.
        /// </summary>
        private string _dbServer;
        private string _dbUserName;
        private string _dbPassword;
        private string _dbName;
        /// <summary>
        /// MaxPool and MinPool default to 0 and accept any int, and nothing here keeps MinPool at
        /// or below MaxPool.
        /// </summary>
        private int _maxPool;
        private int _minPool;

        /// <summary>
        /// 数据库服务器
        /// </summary>
        public string DBServer
        {
            get { return _dbServer; }
            set { _dbServer = value; }
        }
        /// <summary>
        /// 账号
        /// </summary>
        public string DBUserName
        {
            get { return _dbUserName; }
            set { _dbUserName = value; }
        }
        /// <summary>
        /// 密码
        /// </summary>
        public string DBPassword
        {
            get { return _dbPassword; }
            set { _dbPassword = value; }
        }
        /// <summary>
        /// 数据库名称
        /// </summary>
        public string DBName
        {
            get { return _dbName; }
            set { _dbName = value; }
        }
        /// <summary>
        /// 最大池
        /// </summary>
        public int MaxPool
        {
            get { return _maxPool; }
            set { _maxPool = value; }
        }
        /// <summary>
        /// 最小池
        /// </summary>
        public int MinPool
        {
            get { return _minPool; }
            set { _minPool = value; }
        }
    }
}
