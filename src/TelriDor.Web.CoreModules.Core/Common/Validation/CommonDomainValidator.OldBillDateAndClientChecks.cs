/*
 * Adds two database-backed checks to the shared validator. One compares a supplied bill date with
 * the billdate stored for a record in a caller-named table. The other reads the IsClient flag of a
 * Bas_BType row. Both queries run through DbContext inside its current transaction.
 */
using TelriDor.Web.Data.Domain.Download;
using TelriDor.Web.Entities;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Enum;
using TelriDor.Web.Models.Filter;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Services.Impls;

namespace TelriDor.Web.CoreModules.Core.Common.Validation
{
    public partial class CommonDomainValidator
    {
        /// <summary>
        /// Returns true only when billdate is earlier than the stored billdate. A missing row
        /// yields DateTime.MinValue, so the result is false. An unparsable billdate makes
        /// DateTime.Parse throw.
        /// </summary>
        public bool CheckOldBillDate(string tablename, long billnumberid, string billdate)
        {
            bool ret = false;
            // The table name is concatenated into the SQL, so only word characters, dots and
            // brackets pass, as in "dbo.[Bill]". A null name skips this check.
            if (tablename != null && !Regex.IsMatch(tablename, @"^[\w\.\[\]]+$"))
            {
                throw new ArgumentException("Invalid table name.", "tablename");
            }
            //调取单据日期
            string sqlbilldate = "select billdate from " + tablename + " where billnumberid=@billnumberid";
            SqlDbParameters par = new SqlDbParameters();
            par.Add("@billnumberid", billnumberid);
            object o = DbContext.QueryFirstOrDefault(sqlbilldate, par, DbContext.Transaction);
            //过账日期
            DateTime fiscaldate = o == null ? DateTime.MinValue : ((dynamic)o).billdate;
            //单据日期小于过账日期
            if (DateTime.Parse(billdate) < fiscaldate)
            {
                ret = true;
            }
            return ret;
        }
        public int GetIsClient(int bid)
        {
            // bid is formatted straight into the SQL text; as an int it renders only as a number.
            string sqlGetBtypeList = " SELECT  IsClient FROM dbo.Bas_BType WHERE bid={0}";
            
            var BTypeList = DbContext.QueryFirstOrDefault(string.Format(sqlGetBtypeList,bid), null, DbContext.Transaction);

            // -1 stands for either no row or a null flag; any other value is converted to int.
            if(BTypeList == null || BTypeList.IsClient == null)
            {
                return -1;
            }

            return Convert.ToInt32(BTypeList.IsClient);
        }

    }
}
