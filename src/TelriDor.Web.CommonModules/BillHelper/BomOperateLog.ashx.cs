/*
 * Serves the operation-log page for one BOM. The controller puts a grid data provider into the
 * page context. The provider later queries the BOM operation log table, filtered by BOM id and BOM
 * type. It turns each row into display columns with an operation label, operator, time, IP, and
 * the product and material codes and names.
 */
namespace TelriDor.Web.CommonModules.BillHelper
{
    using Galbenia;
    using Galbenia.Web.Ajax;
    using Galbenia.Web.Script;
    using TelriDor;
    using TelriDor.DbConnection;
    using TelriDor.PushMessageSDK;
    using TelriDor.Repository;
    using TelriDor.Web.BillPublicService;
    using TelriDor.Web.CommonModules.BillHelper;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core.Pages;
    using TelriDor.Web.Core.DataProviderQuery;
    using TelriDor.Web.FrameWorks;
    using TelriDor.Web.Logger;
    using TelriDor.Web.Models;
    using System;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Web;

    /// <summary>
    /// BomOperateLog 的摘要说明
    /// </summary>
    public class BomOperateLog : ParamsPagerController<BomOperateLogParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["grid"] = new BomOperateLogDataProvider(pageParams);
        }
    }

    [Serializable]
    public class BomOperateLogParam : PageBaseParams
    {
        public BomOperateLogParam()
        {
            // OperatorId comes from the session employee id, but the log query filters only on
            // BomId and BomType.
            this.OperatorId = SessionManager.EID;
        }

        public int OperatorId { get; set; }

        public int BomId { get; set; }

        public int BomType { get; set; }
    }


    [Serializable]
    public class BomOperateLogDataProvider : MemoryDataProviderBase<BomOperateLogParam>
    {
        public BomOperateLogDataProvider(BomOperateLogParam pageparam)
            : base(ConnectionUtils.GetSessionConnectionString, pageparam, true)
        {
            IsFirstSkipQuery = false;
        }

        /// <summary>
        /// Left empty; Query reads BomId and BomType directly from queryParams.
        /// </summary>
        public override void SetQueryParams(BomOperateLogParam argument)
        {

        }

        protected override DataTable Query()
        {
            var param = new SqlDbParameters();
            param.Add("@bomid", queryParams.BomId);
            param.Add("@bomtype", queryParams.BomType);

            DataTable dataSource = null;

            using (IDbContext cxt = DbContextFactory.Create())
            {
                // The CASE maps OperateType 1 to 10 to operation labels. A value of 0 yields an
                // empty string, and a value outside 0 to 10 yields NULL because there is no ELSE.
                // Style 21 in CONVERT formats OperateTime as yyyy-mm-dd hh:mi:ss.mmm text. All
                // three joins are inner joins, so a log row whose PID, MaterialPID or EID has no
                // matching product or employee row is left out. Rows come back oldest first, and
                // showdetail holds the same fixed text on every row.
                string sql = @"select 
                                                case when a.OperateType=0 then ''
                                                when a.OperateType=1 then '新增'
                                                when a.OperateType=2 then '复制新增'
                                                when a.OperateType=3 then '修改'
                                                when a.OperateType=4 then '批量修改物料'
                                                when a.OperateType=5 then '审核'
                                                when a.OperateType=6 then '反审核'
                                                when a.OperateType=7 then 'Excel导入'
                                                when a.OperateType=8 then '批量新增物料'
                                                when a.OperateType=9 then '批量删除物料'
                                                when a.OperateType=10 then '删除BOM' end operatetype,
                                                e.FullName fullname,
                                                CONVERT(varchar(100), a.OperateTime, 21) AS OperateTime,
                                                a.OperateIP ip,
                                                pp.UserCode pusercode,
                                                pp.FullName pfullname,
                                                mp.UserCode mpusercode,
                                                mp.FullName mpfullname,
                                                a.bomid,
                                                a.bomtype,
                                                a.id,
                                                '查看详情' showdetail
                                                from Bas_BomOperate_Log a
                                                inner join Bas_PType pp on a.PID=pp.PID
                                                inner join Bas_PType mp on a.MaterialPID=mp.PID
                                                inner join Bas_Employee e on a.EID=e.EID where a.bomid=@bomid and a.bomtype=@bomtype order by a.OperateTime";
                // Unlike the bill log, this runs inline SQL with the two parameters bound rather
                // than calling a stored procedure.
                dataSource = cxt.QueryDataTable(sql, param);

            }

            return dataSource;

        }
    }
}
