using System.Collections;
using JalviTec.ORM;

namespace TelriDor.DbConnection
{
    /// <summary>
    /// SqlParameter参数类
    /// </summary>
    public sealed class SqlDbParameters:SqlParameters, IEnumerable
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public SqlDbParameters():base()
        {
           
        }
    
        /// <summary>
        /// Adds a parameter and hands the parameters back, so adds can be chained
        /// </summary>
        public new SqlDbParameters Add(string name, object value)
        {
            base.Add(name, value);
            return this;
        }

        /// <summary>
        /// Adds a typed parameter with its direction (an output one, say), chained as above
        /// </summary>
        public SqlDbParameters Add(string name, object value, System.Data.DbType dbType, System.Data.ParameterDirection direction)
        {
            base.Add(name, value, dbType, direction);
            return this;
        }

        /// <summary>
        /// Adds a typed parameter with its direction, size, precision and scale (a decimal output one, say), chained as above
        /// </summary>
        public SqlDbParameters Add(string name, object value, System.Data.DbType dbType, System.Data.ParameterDirection direction, int? size, byte? precision, byte? scale)
        {
            base.Add(name, value, dbType, direction, size, precision, scale);
            return this;
        }

        /// <summary>
        /// Sets an input parameter by name (dp["@name"] = value), as Add does
        /// </summary>
        public object this[string name]
        {
            set { base.Add(name, value); }
        }

        /// <summary>
        /// 传给 Dapper 的参数对象
        /// </summary>
        public object GetParameters()
        {
            return GetDapperParameters();
        }

        /// <summary>
        /// 参数名(可用集合初始化 { { "@name", value } } 加入参数)
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ParameterNames.GetEnumerator();
        }

        public new SqlDbParameters AddOutParams(string name, object value, System.Data.DbType dbType, int? size = null)
        {
            base.AddOutParams(name, value, dbType, size);
            return this;
        }
    }
}
