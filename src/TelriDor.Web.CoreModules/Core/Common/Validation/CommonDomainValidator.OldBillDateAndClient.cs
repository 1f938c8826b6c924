/*
 * Reads stored values through IDbContext inside its current transaction: one method reports
 * whether a submitted bill date is earlier than the saved one, the other returns a business unit's
 * client flag or -1.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.Core.Common.Validation
{    
    public partial class CommonDomainValidator
    {
        /// <summary>
        /// 检查单据日期是否早于已保存的单据日期
        /// </summary>
        /// <param name="tablename">保存的单据表名</param>
        /// <param name="billnumberid">单据id</param>
        /// <param name="billdate">单据日期</param>
        /// <returns>单据日期早于已保存日期时返回true</returns>
        public bool CheckOldBillDate(string tablename, long billnumberid, string billdate)
        {
            bool result = false;
            // Table names cannot be bound as parameters, so the name is concatenated into the SQL
            // and only letters, digits, underscores, dots and brackets are accepted.
            if (tablename == null || !Regex.IsMatch(tablename, @"^[\w\.\[\]]+$"))
                throw new ArgumentException("Invalid table name.", "tablename");
            string sql = "select billdate from " + tablename + " where billnumberid=@billnumberid";
            var para = new SqlDbParameters();
            para.Add("@billnumberid", billnumberid);
            var date = IDbContext.QueryFirstOrDefault(sql, para, IDbContext.Transaction);

            // Without a saved row the date is MinValue, so a new bill returns false;
            // DateTime.Parse throws on an unparsable billdate.
            DateTime cominDate = (date == null ? DateTime.MinValue : date.billdate);
            var date2 = DateTime.Parse(billdate);
            if (date2 < cominDate)
                result = true;
            return result;
        }
        /// <summary>
        /// 获取往来单位是否是客户
        /// </summary>
        /// <param name="bid">往来单位id</param>
        /// <returns>未找到或未设置时返回-1，否则返回是否客户</returns>
        public int GetIsClient(int bid)
        {
            int result = 0;
            string sql = @" SELECT  IsClient FROM dbo.Bas_BType WHERE bid={0}";
            var val = IDbContext.QueryFirstOrDefault(string.Format(sql, bid), null, IDbContext.Transaction);
            // A missing row and a NULL IsClient both yield -1; a stored 1 converts to 1.
            if (val == null || val.IsClient == null)
            {
                return -1;
            }
            else
            {
                result = Convert.ToInt32(val.IsClient);
            }
            return result;

        }

    }
}
