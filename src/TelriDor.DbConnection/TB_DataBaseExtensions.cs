/*
 * Builds DataTables shaped like a SQL Server user-defined table type, so that lists can be passed
 * as table-valued parameters. ToTbTable gets the type's columns from GetTBFieldWithDB, which
 * queries the system catalog views and maps each SQL type name to a CLR type through getType. The
 * column list is cached in a static concurrent dictionary keyed by database and type name. Each
 * entity becomes one row, with values taken from an optional callback or else from a property of
 * the same name. The conversion time is logged at debug level.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using Galbenia.Logging;

namespace TelriDor.DbConnection
{
    /// <summary>
    /// 转换表值函数
    /// </summary>
    public static class TB_DataBaseExtensions
    {
        #region 字段
        /// <summary>
        /// 缓存
        /// </summary>
        static ConcurrentDictionary<string, IList<TBTypeEntity>> Caches = null;
        /// <summary>
        /// pro
        /// </summary>
        const string profx = "TT";
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        static TB_DataBaseExtensions()
        {
            // The cache is shared by all callers for the life of the type, and no code here
            // removes entries.
            Caches = new ConcurrentDictionary<string, IList<TBTypeEntity>>();
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// 获取数据名
        /// </summary>
        /// <param name="db">数据</param>
        /// <param name="tbParamsName">表参名</param>
        private static string getKey(IDbContext db, string tbParamsName)
        {
            // The context must also be an IDbConnection, or the cast throws; its current database
            // name keeps same-named table types in different databases apart.
            string dbname = ((IDbConnection)db).Database;
            // E.g. database "Sales" and type "OrderType" give the key "TT_Sales_OrderType".
            return $"{profx}_{dbname}_{tbParamsName}";
        }
        #endregion

        #region 公共方法
        /// <summary>
        /// 转换表值
        /// </summary>
        /// <typeparam name="TEntity">列表类型</typeparam>
        /// <param name="db">数据库</param>
        /// <param name="tbParamsName">自定义表类型—表的名称</param>
        /// <param name="list">行参数</param>
        /// <param name="fun">自定义值 funx(列表，参数返回值) funx（"ColumnName",objectEntity）</param>
        /// <returns>DataTable</returns>
        public static DataTable ToTbTable<TEntity>(this IDbContext db, string tbParamsName, IList<TEntity> list, Func<string, object, object> fun = null) where TEntity : class, new()
        {
            var sw = new Stopwatch();
            sw.Start();
            var name = getKey(db, tbParamsName);
            // Under concurrent first calls the factory may run more than once, but only one result
            // is kept. An empty result is cached too, so an unknown type keeps failing without
            // querying again.
            var fields = Caches.GetOrAdd(name, (factory) =>
            {
                return db.GetTBFieldWithDB(tbParamsName);
            });

            // Thrown when the type does not exist or none of its columns has a mapped CLR type.
            if (fields.Count <= 0)
            {
                throw new FatalException("表值参数不存在");
            }

            DataTable dt = new DataTable();
            foreach (TBTypeEntity item in fields)
            {
                if (item.Type == null || item.ParamsName == null) continue;
                // Columns are added in the catalog's column order, so the table's layout follows
                // the type's definition.
                dt.Columns.Add(item.ParamsName, item.Type);
            }

            foreach (TEntity item in list)
            {
                DataRow dr = dt.NewRow();
                foreach (TBTypeEntity field in fields)
                {
                    if (field.Type == null || field.ParamsName == null) continue;
                    // The callback receives the column name and the entity. Returning null falls
                    // back to the property lookup, so it cannot force a null value by itself.
                    object filedValue = fun != null ? fun(field.ParamsName, item) : null;
                    if (filedValue == null)
                        filedValue = getEntityValue(item, field.ParamsName);

                    // The value must be convertible to the column's CLR type, or the DataRow
                    // assignment throws.
                    dr[field.ParamsName] = filedValue;
                }
                if (dr != null)
                    dt.Rows.Add(dr);
            }
            sw.Stop();
            Galbenia.Logging.Log.Debug($"表值函数转换花费时间：{sw.ElapsedMilliseconds}毫秒");
            return dt;
        }

        /// <summary>
        /// 获取对象属性对应的值
        /// </summary>
        /// <typeparam name="TEntity">列表类型</typeparam>
        /// <param name="entity">实体对象</param>
        /// <param name="fieldName">实体属性名称</param>
        static object getEntityValue<TEntity>(TEntity entity, string fieldName)
        {
            // The match ignores case, e.g. column "OrderNo" matches property "orderNo". A missing
            // property yields DBNull rather than an error.
            var prop = typeof(TEntity).GetProperty(fieldName, BindingFlags.Public | BindingFlags.IgnoreCase | BindingFlags.Instance);
            if (prop == null)
                return DBNull.Value;
            return prop.GetValue(entity, null) ?? DBNull.Value;
        }

        /// <summary>
        /// 获取表值参数
        /// </summary>
        /// <param name="db">数据库</param>
        /// <param name="tbParamsName">自定义表类型—表的名称</param>
        /// <returns>返回自定义表类型列表</returns>
        public static IList<TBTypeEntity> GetTBFieldWithDB(this IDbContext db, string tbParamsName)
        {
            // Reads every column of the named table type, with its type name and position, ordered
            // by column_id, which is the definition order.
            var sql = @"
                            SELECT

                                c.[object_id] as 'id'
	                            ,c.name as 'name'
	                            ,t.name AS 'dbtype'/*自定义表类型的列类型*/
	                            ,c.column_id as colorder
                             FROM sys.table_types tt
                                    JOIN sys.columns c ON c.[object_id]=tt.type_table_object_id
                                    JOIN sys.types t ON c.user_type_id=t.user_type_id
                            WHERE tt.name= @tableTypeName
                            ORDER BY tt.name, c.column_id";
            var parameter = new SqlDbParameters();
            parameter.Add("@tableTypeName", tbParamsName);
            // Runs inside the context's current transaction, if any.
            var hashObjects = db.Select(sql, parameter, db.Transaction);
            if (hashObjects == null)
                hashObjects = new Galbenia.Web.Script.HashObjectList();
            var list = hashObjects;
            if (list == null || list.Count <= 0)
                return new List<TBTypeEntity>();

            IList<TBTypeEntity> entity = new List<TBTypeEntity>();
            foreach (var item in list)
            {
                // Columns whose SQL type getType does not recognise are dropped from the result.
                var type = getType(item.GetValue<string>("dbtype"));
                if (type == null)
                    continue;
                string name = item.GetValue<string>("name");
                int id = item.GetValue<int>("id");
                int colorder = item.GetValue<int>("colorder");
                entity.Add(new TBTypeEntity() { ID = id, ParamsName =name, Type = type, ColOrder = colorder });
            }

            return entity;
        }

        static Type getType(string dbType)
        {
            // Trimming and lowercasing let variants such as "NVarChar " match. float, numeric,
            // decimal and money all map to decimal; time, date, datetime and datetime2 map to
            // DateTime.
            switch (dbType.Trim().ToLower())
            {
                case "bigint":
                    return typeof(long);
                case "int":
                    return typeof(int);
                case "float":
                case "numeric":
                case "decimal":
                    return typeof(decimal);
                case "time":
                case "date":
                case "datetime2":
                case "datetime":
                    return typeof(DateTime);
                case "bit":
                    return typeof(bool);
                case "tinyint":
                    return typeof(byte);
                case "smallint":
                    return typeof(short);
                case "money":
                    return typeof(decimal);
                case "uniqueidentifier":
                    return typeof(Guid);
                case "char":
                case "nchar":
                case "varchar":
                case "nvarchar":
                case "text":
                case "xml":
                    return typeof(string);
                default: // 字段类型配置错误
                    return null;
            }
        }
        #endregion
    }
}
