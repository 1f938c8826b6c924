/*
 * Looks up serial numbers for one product and one subcontract party in main_InitPTypeSerial. Only
 * rows in state 40 are returned, and the serial must contain the search text. SerialPageParam
 * carries the criteria, and SetQueryParams copies them into queryParams. Query then reads
 * queryParams to build a parameterised SQL text command. It runs that command in a short-lived
 * database context and returns the rows as a DataTable sorted by serial.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core;
using JalviTec.ORM;
using Galbenia;
using Galbenia.Web;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniSubcontractMaterial.Serial
{
    [Serializable]
    public class SerialDataProvider : MemoryDataProviderBase<SerialPageParam>
    {
        public SerialDataProvider(SerialPageParam pageparam)
            : base(ConnectionUtils.GetSessionConnectionString, pageparam, true)
        {
            // Cleared on every construction, whereas the tree provider clears it only when IfLine
            // is 1.
            IsFirstSkipQuery = false;
        }

        public override void SetQueryParams(SerialPageParam argument)
        {
            queryParams.PID = argument.PID;
            queryParams.BID = argument.BID;
            queryParams.SID = argument.SID;
            queryParams.QuerySerial = argument.QuerySerial;
        }

        protected override DataTable Query()
        {
            SqlDbParameters cmd = new SqlDbParameters();
            // The wildcards are joined to the parameter inside SQL, so the search text stays a
            // bound value. QuerySerial "A1" gives the pattern '%A1%', which matches "XA12". An
            // empty value gives '%%', which matches every non-NULL serial.
            string sql = "Select Serial,remarks1,remarks2 From main_InitPTypeSerial where PID=@PID and SubcontractBID=@BID and state=40 and serial like '%' + @QuerySerial + '%' order by serial";
            cmd.Add("@PID", queryParams.PID);
            cmd.Add("@BID", queryParams.BID);
            cmd.Add("@QuerySerial", queryParams.QuerySerial.AsEmptyIfNull());
            DataTable dt = null;
            // The context is disposed when the block ends, but the DataTable is already filled and
            // remains usable after that.
            using (IDbContext db = DbContextFactory.Create())
            {
                dt = db.QueryDataTable(sql, cmd, null, null, CommandType.Text);
            }
            return dt;
        }
    }
    /// <summary>
    /// 表示 收回单据---序列号的查询参数
    /// </summary>
    [Serializable]
    public class SerialPageParam : PageBaseParams
    {
        /// <summary>
        /// 表示 PID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 表示 经手人
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 表示 经手人全称
        /// </summary>
        public string BFullName { get; set; }
        /// <summary>
        /// 表示 仓库
        /// </summary>
        public string SID { get; set; }
        /// <summary>
        /// 表示 模糊查询语句
        /// </summary>
        public string QuerySerial { get; set; }
        /// <summary>
        /// 表示 往来业务员
        /// </summary>
        public string toBtypeid { get; set; }
        /// <summary>
        /// 表示 发货<40>
        /// </summary>
        public string State { get; set; }
    }
}
