/*
 * Reads and writes the twenty custom values kept for each base data record. Reading goes through a
 * stored procedure keyed by the lowercased base type and the typeid, and yields the first row or
 * null. Writing builds SQL against a bracket-quoted table named from the base type plus
 * '_CustomColumns'. It fills typeid and Costom1 to Costom20 from the caller's hash object, after
 * CustormConvert turns each value into a string or null. UpdateCostomField inserts or updates in
 * one batch, while AddCostomField only inserts.
 */
using System;
using System.Data;
using TelriDor.DbConnection;
using Galbenia.Web.Script;
using JalviTec.ORM;
using System.Text;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.BasicConfigModules.Base.Common
{
    /// <summary>
    /// 客户自定义字段服务.
    /// </summary>
    [NeedLogin]
    public class CostomFieldServer
    {
        /// <summary>
        /// 获取指定客户指定自定义字段.
        /// </summary>
        /// <param name="typeid">TypeID.</param>
        /// <param name="tableName">表名.</param>
        /// <returns>返回DataRow.</returns>
        public static DataRow GetCostomField(string typeid, string tableName)
        {

            // Stays null when the procedure returns no rows, so callers receive null rather than
            // an empty row.
            DataRow m_DataRow = null;
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters sqlparams = new SqlDbParameters();
                // The name is lowercased before it is passed, so 'Bas_Stock' and 'bas_stock' reach
                // the procedure as the same value.
                sqlparams.Add("@BaseType", tableName.ToLower());   //基础资料类型
                sqlparams.Add("@TypeId", typeid);

                DataTable _CostomField = db.QueryDataTable("GP_GetBaseInforCustomData", sqlparams, null, null, CommandType.StoredProcedure);
                if (_CostomField.Rows.Count > 0)
                {
                    m_DataRow = _CostomField.Rows[0];
                }
            }


            return m_DataRow;

        }

        /// <summary>
        /// 更新客户自定义字段.
        /// </summary>
        /// <param name="data">Data.</param>
        /// <param name="baseType">基础资料类型名.</param>
        public static void UpdateCostomField(IHashObject data, string baseType)
        {
            // The comparison is exact and case-sensitive. Only 'gtype' is redirected, and it then
            // writes to GBtype_CustomColumns; any other value is used as given.
            if (baseType == "gtype")
            {
                baseType = "GBtype"; //商品特殊
            }
            StringBuilder sql = new StringBuilder();
            string customTable = QuoteTableName(baseType + "_CustomColumns");

            // One batch chooses between insert and update depending on whether a row with this
            // typeid exists, so the same call serves both new and existing records.
            sql.Append(string.Format("IF NOT EXISTS(SELECT TOP 1 ID FROM {0} WHERE typeid=@typeid) ", customTable));
            sql.Append("  BEGIN ");
            // Without a column list, the INSERT fills columns in table order, so the table's
            // insertable columns must be typeid followed by Costom1 to Costom20, twenty-one values
            // in all.
            sql.Append(string.Format("      INSERT INTO {0} VALUES (@typeid,@Costom1,@Costom2,@Costom3,@Costom4,@Costom5,@Costom6,@Costom7,@Costom8,@Costom9,@Costom10,@Costom11,@Costom12,@Costom13,@Costom14,@Costom15,@Costom16,@Costom17,@Costom18,@Costom19,@Costom20) ", customTable));
            sql.Append("  END ");
            sql.Append(" ELSE ");
            sql.Append("  BEGIN ");
            sql.Append(string.Format("      UPDATE {0} SET  Costom1=@Costom1,Costom2=@Costom2,Costom3=@Costom3,Costom4=@Costom4,Costom5=@Costom5,Costom6=@Costom6,Costom7=@Costom7,Costom8=@Costom8,Costom9=@Costom9,Costom10=@Costom10,Costom11=@Costom11,Costom12=@Costom12,Costom13=@Costom13,Costom14=@Costom14,Costom15=@Costom15,Costom16=@Costom16,Costom17=@Costom17,Costom18=@Costom18,Costom19=@Costom19,Costom20=@Costom20 WHERE typeid=@typeid ", customTable));
            sql.Append("  END ");

            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters paramer = new SqlDbParameters();

                // A missing typeid key becomes an empty string. Missing Costom keys default to
                // null and stay null through CustormConvert. Keys are looked up in lowercase, such
                // as 'costom1'.
                paramer.Add("@typeid", data.GetValue<string>("typeid", string.Empty));      //基础资料ID
                paramer.Add("@Costom1", CustormConvert(data.GetValue<object>("costom1", null)));
                paramer.Add("@Costom2", CustormConvert(data.GetValue<object>("costom2", null)));
                paramer.Add("@Costom3", CustormConvert(data.GetValue<object>("costom3", null)));
                paramer.Add("@Costom4", CustormConvert(data.GetValue<object>("costom4", null)));
                paramer.Add("@Costom5", CustormConvert(data.GetValue<object>("costom5", null)));
                paramer.Add("@Costom6", CustormConvert(data.GetValue<object>("costom6", null)));
                paramer.Add("@Costom7", CustormConvert(data.GetValue<object>("costom7", null)));
                paramer.Add("@Costom8", CustormConvert(data.GetValue<object>("costom8", null)));
                paramer.Add("@Costom9", CustormConvert(data.GetValue<object>("costom9", null)));
                paramer.Add("@Costom10", CustormConvert(data.GetValue<object>("costom10", null)));
                paramer.Add("@Costom11", CustormConvert(data.GetValue<object>("costom11", null)));
                paramer.Add("@Costom12", CustormConvert(data.GetValue<object>("costom12", null)));
                paramer.Add("@Costom13", CustormConvert(data.GetValue<object>("costom13", null)));
                paramer.Add("@Costom14", CustormConvert(data.GetValue<object>("costom14", null)));
                paramer.Add("@Costom15", CustormConvert(data.GetValue<object>("costom15", null)));
                paramer.Add("@Costom16", CustormConvert(data.GetValue<object>("costom16", null)));
                paramer.Add("@Costom17", CustormConvert(data.GetValue<object>("costom17", null)));
                paramer.Add("@Costom18", CustormConvert(data.GetValue<object>("costom18", null)));
                paramer.Add("@Costom19", CustormConvert(data.GetValue<object>("costom19", null)));
                paramer.Add("@Costom20", CustormConvert(data.GetValue<object>("costom20", null)));

                // The whole insert-or-update text runs as one command on a context opened just for
                // this call.
                db.Execute(sql.ToString(), paramer);
            }
        }

        private static string QuoteTableName(string name)
        {
            var parts = name.Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = "[" + parts[i].Replace("]", "]]") + "]";
            }
            return string.Join(".", parts);
        }

        private static object CustormConvert(object value)
        {
            // Null passes through unchanged, so the column receives a database null rather than
            // text.
            if (value == null) return value;
            if (value is DateTime)
            {
                // A DateTime becomes year-month-day text in the invariant culture, dropping the
                // time of day; the trailing ToString adds nothing.
                return ((DateTime)value).ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo).ToString();
            }

            // Every other value, numbers and booleans included, is sent as its ToString text.
            return value.ToString();
        }

        /// <summary>
        /// 添加客户自定义字段.
        /// </summary>
        /// <param name="data">Data.</param>
        /// <param name="baseType">基础资料类型名.</param>
        public static void AddCostomField(IHashObject data, string baseType)
        {
            if (baseType == "gtype")
            {
                baseType = "GBtype"; //商品特殊
            }
            StringBuilder sql = new StringBuilder();

            // Inserts without checking for an existing row; UpdateCostomField is the path that
            // handles a typeid that may already have a row.
            sql.Append("INSERT INTO " + QuoteTableName(baseType + "_CustomColumns") + " VALUES (@typeid,@Costom1,@Costom2,@Costom3,@Costom4,@Costom5,@Costom6,@Costom7,@Costom8,@Costom9,@Costom10,@Costom11,@Costom12,@Costom13,@Costom14,@Costom15,@Costom16,@Costom17,@Costom18,@Costom19,@Costom20)");

            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters paramer = new SqlDbParameters();

                // Parameters are built exactly as in UpdateCostomField, so both methods accept the
                // same keys and defaults.
                paramer.Add("@typeid", data.GetValue<string>("typeid", string.Empty));      //基础资料ID
                paramer.Add("@Costom1", CustormConvert(data.GetValue<object>("costom1", null)));
                paramer.Add("@Costom2", CustormConvert(data.GetValue<object>("costom2", null)));
                paramer.Add("@Costom3", CustormConvert(data.GetValue<object>("costom3", null)));
                paramer.Add("@Costom4", CustormConvert(data.GetValue<object>("costom4", null)));
                paramer.Add("@Costom5", CustormConvert(data.GetValue<object>("costom5", null)));
                paramer.Add("@Costom6", CustormConvert(data.GetValue<object>("costom6", null)));
                paramer.Add("@Costom7", CustormConvert(data.GetValue<object>("costom7", null)));
                paramer.Add("@Costom8", CustormConvert(data.GetValue<object>("costom8", null)));
                paramer.Add("@Costom9", CustormConvert(data.GetValue<object>("costom9", null)));
                paramer.Add("@Costom10", CustormConvert(data.GetValue<object>("costom10", null)));
                paramer.Add("@Costom11", CustormConvert(data.GetValue<object>("costom11", null)));
                paramer.Add("@Costom12", CustormConvert(data.GetValue<object>("costom12", null)));
                paramer.Add("@Costom13", CustormConvert(data.GetValue<object>("costom13", null)));
                paramer.Add("@Costom14", CustormConvert(data.GetValue<object>("costom14", null)));
                paramer.Add("@Costom15", CustormConvert(data.GetValue<object>("costom15", null)));
                paramer.Add("@Costom16", CustormConvert(data.GetValue<object>("costom16", null)));
                paramer.Add("@Costom17", CustormConvert(data.GetValue<object>("costom17", null)));
                paramer.Add("@Costom18", CustormConvert(data.GetValue<object>("costom18", null)));
                paramer.Add("@Costom19", CustormConvert(data.GetValue<object>("costom19", null)));
                paramer.Add("@Costom20", CustormConvert(data.GetValue<object>("costom20", null)));

                db.Execute(sql.ToString(), paramer);
            }
        }
    }
}
