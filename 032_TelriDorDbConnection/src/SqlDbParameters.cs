using JalviTec.ORM;

namespace TelriDor.DbConnection
{
    /// <summary>
    /// SqlParameter参数类
    /// </summary>
    public sealed class SqlDbParameters:SqlParameters
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public SqlDbParameters():base()
        {
           
        }
    }
}
