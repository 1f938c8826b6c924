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
    
        /// <summary>
        /// 传给 Dapper 的参数对象
        /// </summary>
        public object GetParameters()
        {
            return GetDapperParameters();
        }
    }
}
