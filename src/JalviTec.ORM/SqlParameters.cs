/*
 * Collects named SQL parameters in one dictionary keyed by the name passed through
 * Utils.CleanKeyWord, so two names that clean to the same key overwrite each other and the last
 * one added wins. On demand the stored ParamInfo entries are converted into Dapper
 * DynamicParameters or a SqlSugar SugarParameter array, and each converted collection is kept in a
 * field so output values can be read back later through Get<T>. After a command runs, extension
 * code writes values back through ReSetValue, which updates both the dictionary entry and the
 * cached SugarParameter. DataTable values are sent to Dapper as table-valued parameters.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Linq;
using JalviTec.ORM.Common;
using SqlSugar;
using System.Data;
using System.Data.SqlTypes;
using DbType = System.Data.DbType;

namespace JalviTec.ORM
{
    /// <summary>
    /// 传入 Dapper、SqlSugar 的参数
    /// </summary>
    public class SqlParameters
    {
        /// <summary>
        /// Filled by GetDapperParameters and searched first by Get&lt;T&gt;; init replaces it with
        /// a fresh instance.
        /// </summary>
        private Dapper.DynamicParameters dynamicParameters = new DynamicParameters();

        /// <summary>
        /// Rebuilt by GetSugarParameters; ReSetValue and Get&lt;T&gt; search it by cleaned name.
        /// </summary>
        private IList<SugarParameter> sugarParameters = new List<SugarParameter>();

        /// <summary>
        /// The single source of truth; both converters read from it, keyed by the cleaned parameter
        /// name.
        /// </summary>
        private IDictionary<string, ParamInfo> parameters = new Dictionary<string, ParamInfo>();

        public SqlParameters()
        {
            init();
        }

        /// <summary>
        /// Each dictionary entry becomes an Input parameter with no DbType, keeping the raw key as
        /// Name; a null or empty dictionary leaves the set empty.
        /// </summary>
        internal SqlParameters(IDictionary<string, object> parameters)
        {
            init();
            if (parameters == null || parameters.Count() <= 0) return;
            foreach (var item in parameters)
            {
                var _key = item.Key;
                this.parameters[Utils.CleanKeyWord(_key)] = new ParamInfo
                {
                    Name = _key,
                    Value = item.Value,
                    ParameterDirection = System.Data.ParameterDirection.Input
                };
            }
        }

        /// <summary>
        /// The field initializers have already created the collections, so in the constructors this
        /// mainly clears them; the null check on parameters only creates a dictionary if the field
        /// is null.
        /// </summary>
        void init()
        {
            dynamicParameters = new DynamicParameters();
            parameters = parameters ?? new Dictionary<string, ParamInfo>();
            parameters?.Clear();
            sugarParameters?.Clear();
        }

        /// <summary>
        /// Copies value, DbType, direction, size, precision and scale from each SugarParameter;
        /// SqlDbType and TypeName stay unset.
        /// </summary>
        internal SqlParameters(IList<SugarParameter> parameters)
        {
            init();
            if (parameters == null || parameters.Count() <= 0) return;
            foreach (var item in parameters)
            {
                var _key = item.ParameterName;
                this.parameters[Utils.CleanKeyWord(_key)] = new ParamInfo
                {
                    Value = item.Value,
                    DbType = item.DbType,
                    Name = item.ParameterName,
                    ParameterDirection = item.Direction,
                    Precision = item.Precision,
                    Scale = item.Scale,
                    Size = item.Size
                };
            }
        }

        /// <summary>
        /// <para>param name.value 是Input ,不设置 type</para>
        /// </summary>
        /// <param name="name">对应 sqlSugar.IAdo 的 IDataParameterCollection DataReaderParameters 会返回记录</param>
        /// <param name="value"></param>
        public void Add(string name, object value)
        {
            // No DbType is set, so the target library infers the type from the value.
            AddParamInfo(name, value, direction: ParameterDirection.Input);
        }

        public void Add(string name, object value, DbType dbType)
        {
            AddParamInfo(name, value, dbType, ParameterDirection.Input);
        }

        public void AddOutParams(string name, object value, DbType dbType, int? size = null)
        {
            // The value becomes the initial value of an Output parameter; its result is read back
            // later through Get<T>.
            AddParamInfo(name, value, dbType, ParameterDirection.Output, size);
        }

        public void AddString(string name, string value, string nullDefaultValue = "")
        {
            // Null is replaced only when the default is not blank, so with the default "" a null
            // stays null; AddString("n", null, "x") stores "x".
            if (value == null && !string.IsNullOrWhiteSpace(nullDefaultValue))
            {
                value = nullDefaultValue;
            }
            AddParamInfo(name, value, DbType.String);
        }

        public void AddInt(string name, int? value, int? nullDefaultValue = null)
        {
            // A null value falls back to nullDefaultValue when one is given, e.g. AddInt("n",
            // null, 0) stores 0.
            if (!value.HasValue && nullDefaultValue.HasValue)
            {
                value = nullDefaultValue;
            }
            AddParamInfo(name, value, DbType.Int32);
        }

        public void AddDecimal(string name, decimal? value, int? nullDefaultValue = null)
        {
            if (!value.HasValue && nullDefaultValue.HasValue)
            {
                // The int default widens to decimal, so a default of 5 is stored as 5m.
                value = nullDefaultValue == null ? (decimal?)null : nullDefaultValue;
            }
            AddParamInfo(name, value, DbType.Decimal);
        }

        public void AddDataTable(string name, System.Data.DataTable value, string typeName = "")
        {
            // A blank typeName leaves TypeName unset; the value is marked SqlDbType.Structured.
            AddParamInfo(name, value, sqlDbType: SqlDbType.Structured, typeName: typeName);
        }

        public void Add(string name, System.Data.DataTable dt, string typeName)
        {
            AddParamInfo(name, dt, sqlDbType: SqlDbType.Structured, typeName: typeName);
        }

        /// <summary>
        /// 必须由底层的 SqlSugar ( SqlSugarContext
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <param name="direction"></param>
        public void Add(string name, object value, ParameterDirection direction)
        {
            // Only the direction is set; the DbType is left to inference.
            AddParamInfo(name, value, direction: direction);
        }

        public void Add(string name, object value, DbType? dbType = null, ParameterDirection? direction = null, int? size = null, byte? precision = null, byte? scale = null)
        {
            AddParamInfo(name, value, dbType, direction, size, precision, scale);
        }

        private void AddParamInfo(
            string name,
            object value,
            DbType? dbType = null,
            ParameterDirection? direction = null,
            int? size = null,
            byte? precision = null,
            byte? scale = null,
            SqlDbType? sqlDbType = null,
            string typeName = "")
        {
            // A DataTable value is marked Structured unless the caller passed another SqlDbType.
            if (value is System.Data.DataTable)
            {
                sqlDbType = sqlDbType ?? SqlDbType.Structured;
            }
            // Both the dictionary key and the stored Name use the cleaned form here, while the
            // constructors keep the raw name in Name.
            var _name = Utils.CleanKeyWord(name);
            var _paraminfo = new ParamInfo(_name, value);
            // Only options that were supplied are set; the rest stay null so the converters leave
            // the library defaults in place.
            if (dbType.HasValue)
            {
                _paraminfo.DbType = dbType;
            }

            if (direction.HasValue)
            {
                _paraminfo.ParameterDirection = direction;
            }

            if (size.HasValue)
            {
                _paraminfo.Size = size;
            }

            if (precision.HasValue)
            {
                _paraminfo.Precision = precision;
            }

            if (scale.HasValue)
            {
                _paraminfo.Scale = scale;
            }

            if (!string.IsNullOrWhiteSpace(typeName))
            {
                _paraminfo.TypeName = typeName;
            }

            if (sqlDbType.HasValue)
            {
                _paraminfo.SqlDbType = sqlDbType;
            }
            // Replaces any existing entry with the same cleaned name.
            parameters[_name] = _paraminfo;
        }

        /// <summary>
        /// Counts distinct cleaned names, not calls to Add.
        /// </summary>
        public int Count() => parameters.Count();

        internal sealed class ParamInfo
        {
            internal ParamInfo() { }

            internal ParamInfo(string name, object value)
            {
                Name = name;
                Value = value;
            }

            public string Name { get; set; }

            public object Value { get; set; }

            public ParameterDirection? ParameterDirection { get; set; }

            public DbType? DbType { get; set; }

            public int? Size { get; set; }

            public IDbDataParameter AttachedParam { get; set; }

            internal Action<object, SqlParameters> OutputCallback { get; set; }

            internal object OutputTarget { get; set; }

            internal bool CameFromTemplate { get; set; }

            public byte? Precision { get; set; }

            public byte? Scale { get; set; }

            public string TypeName { get; set; }

            public SqlDbType? SqlDbType { get; set; }

            /// <summary>
            /// Copies only the options that are set onto a new SugarParameter; a set SqlDbType goes
            /// into CustomDbType.
            /// </summary>
            internal SugarParameter ToSugarParameter()
            {
                var para = new SugarParameter(Name, Value);
                if (ParameterDirection.HasValue)
                {
                    para.Direction = ParameterDirection ?? System.Data.ParameterDirection.Input;
                }
                if (DbType.HasValue)
                {
                    para.DbType = DbType ?? System.Data.DbType.String;
                }
                if (Size.HasValue)
                {
                    para.Size = Size.GetValueOrDefault();
                }
                if (Precision.HasValue)
                {
                    para.Precision = Precision.GetValueOrDefault();
                }
                if (Scale.HasValue)
                {
                    para.Scale = Scale.GetValueOrDefault();
                }
                if (SqlDbType.HasValue)
                {
                    //System.Data.SqlClient
                    para.CustomDbType = SqlDbType;
                }

                if (!string.IsNullOrWhiteSpace(TypeName))
                {
                    para.TypeName = TypeName;
                }
                return para;
            }
        }

        /// <summary>
        /// 用于 Dapper
        /// </summary>
        /// <returns></returns>
        internal Dapper.DynamicParameters GetDapperParameters()
        {
            // Adds every entry to the same DynamicParameters field that Get<T> later searches, so
            // output values stay readable after Dapper runs; names go through Utils.AttKeyWord
            // first.
            foreach (var item in parameters.Values.ToArray())
            {
                var _val = item.Value;

                if (item.Value is System.Data.DataTable)
                {
                    // A blank TypeName passes null to AsTableValuedParameter instead of an empty
                    // string.
                    string _typeName = null;
                    if (!string.IsNullOrWhiteSpace(item.TypeName))
                    {
                        _typeName = item.TypeName;
                    }
                    _val = (item.Value as System.Data.DataTable).AsTableValuedParameter(_typeName);
                }

                dynamicParameters.Add(Utils.AttKeyWord(item.Name), _val, item.DbType, item.ParameterDirection, item.Size, item.Precision, item.Scale);
            }
            return dynamicParameters;
        }

        /// <summary>
        /// 用于 Sqlsugar ，如何判断 out put 参数类型
        /// https://stackoverflow.com/questions/22515241/using-sqlcommand-with-an-output-parameter
        ///
        ///SqlSugar.IAdo 是底层，需要自行设置输出 参数的 SqlDbType
        /// </summary>
        /// <returns></returns>
        internal SugarParameter[] GetSugarParameters()
        {
            // Cleared first so repeated calls do not append duplicate SugarParameter entries.
            sugarParameters.Clear();
            foreach (var item in parameters.Values.ToArray())
            {
                sugarParameters.Add(item.ToSugarParameter());
            }
            return sugarParameters.ToArray();
        }

        /// <summary>
        /// Returns null when no entry has the cleaned name.
        /// </summary>
        internal ParamInfo Get(string name)
        {
            if (parameters.TryGetValue(Utils.CleanKeyWord(name), out ParamInfo _p))
            {
                return _p;
            }
            return null;
        }

        /// <summary>
        /// A copy of the cleaned keys, so callers can iterate while values are reset.
        /// </summary>
        internal IEnumerable<string> ParameterNames => parameters.Keys.ToList();

        /// <summary>
        /// Updates the dictionary entry and the cached SugarParameter when present; an unknown name
        /// changes neither.
        /// </summary>
        internal void ReSetValue(string name, object value)
        {
            if (parameters.TryGetValue(Utils.CleanKeyWord(name), out ParamInfo _p))
            {
                _p.Value = value;
            }

            var sugarParam = sugarParameters?.Where(pre => Utils.CleanKeyWord(pre.ParameterName) == Utils.CleanKeyWord(name)).FirstOrDefault();
            if (sugarParam != null)
            {
                sugarParam.Value = value;
            }
        }

        public T Get<T>(string name)
        {
            // Lookup order is the Dapper parameters, then the SqlSugar cache, then the dictionary,
            // and the first hit wins; the Dapper branch passes the raw name to Dapper's Get.
            if (dynamicParameters.ParameterNames.Count() > 0 && dynamicParameters.ParameterNames.Any(pre => Utils.CleanKeyWord(pre) == Utils.CleanKeyWord(name)))
            {
                return dynamicParameters.Get<T>(name);
            }
            var sugarParam = sugarParameters?.Where(re => Utils.CleanKeyWord(re.ParameterName) == Utils.CleanKeyWord(name)).FirstOrDefault();
            if (sugarParam != null)
            {
                // DBNull or null gives default(T); any other value is cast directly, so a boxed
                // int read as long throws InvalidCastException.
                if (sugarParam.Value == DBNull.Value || sugarParam.Value == null)
                {
                    return default(T);
                }
                return (T)sugarParam.Value;
            }
            if (parameters.TryGetValue(Utils.CleanKeyWord(name), out ParamInfo _p))
            {
                if (_p.Value == DBNull.Value || _p.Value == null)
                {
                    return default(T);
                }
                return (T)_p.Value;
            }
            // A name found nowhere gives default(T) rather than throwing.
            return default(T);
        }
    }
}
