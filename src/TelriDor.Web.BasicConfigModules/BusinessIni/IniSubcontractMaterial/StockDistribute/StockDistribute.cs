/*
 * Serves the opening stock distribution of one subcontract material. The controller's Initialize
 * puts a provider built from pageParams into Context, along with two report settings. The provider
 * copies PID, EndDatePoint and SID into queryParams. Query passes these, together with the current
 * session's employee ID, to the stored procedure GP_Ini_SubcontractMaterial_Distribute and returns
 * its result as a DataTable.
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
namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniSubcontractMaterial.StockDistribute
{
    /// <summary>
    /// 表示 投入品初始化库存分布
    /// </summary>
    public class IniSubcontractMaterialDistribute : ParamsPagerController<IniSubcontractMaterialDestributePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The provider is stored under the IniSubcontractMaterialDistributeDataSource key
            // after base.Initialize has run, so it is built from pageParams as they stand at that
            // point.
            Context["IniSubcontractMaterialDistributeDataSource"] = new IniSubcontractMaterialDestributeProvider(pageParams);
            // The value is an empty string when LIMIT_CHECKCOSTPRICE is true and the mask "****"
            // when it is false.
            Context["ReportSettings_CostPrice"] = TelriDor.Web.Config.LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            Context["ReportSettings_DoubleUnit"] = TelriDor.Web.Config.UserConfigSetting.DoubleUnit;
        }
    }
    /// <summary>
    ///表示 投入品期初分布的参数
    /// </summary>
    [Serializable]
    public class IniSubcontractMaterialDestributePageParam : PageBaseParams
    {
        /// <summary>
        /// 表示 PID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 表示 日期
        /// </summary>
        public string EndDatePoint { get; set; }
        /// <summary>
        /// 表示 部门
        /// </summary>
        public string SID { get; set; }
    }

    /// <summary>
    /// 表示投入品期初分布数据提供者
    /// </summary>
    [Serializable]
    public class IniSubcontractMaterialDestributeProvider : MemoryDataProviderBase<IniSubcontractMaterialDestributePageParam>
    {
        /// <summary>
        /// 投入品期初分布数据提供者
        /// </summary>
        /// <param name="pageparam"></param>
        public IniSubcontractMaterialDestributeProvider(IniSubcontractMaterialDestributePageParam pageparam)
            : base(ConnectionUtils.GetSessionConnectionString, pageparam, true)
        {
            IsFirstSkipQuery = false;
        }

        public override void SetQueryParams(IniSubcontractMaterialDestributePageParam argument)
        {
            queryParams.PID = argument.PID;
            queryParams.EndDatePoint = argument.EndDatePoint;
            queryParams.SID = argument.SID;
        }

        protected override DataTable Query()
        {
            SqlDbParameters cmd = new SqlDbParameters();
            // The operator is read from SessionManager.EID each time the query runs, not taken
            // from the page parameters.
            cmd.Add("@OperatorID", SessionManager.EID);
            cmd.Add("@PID", queryParams.PID);
            cmd.Add("@EndDatePoint", queryParams.EndDatePoint.AsEmptyIfNull());
            cmd.Add("@SID", queryParams.SID.AsEmptyIfNull());
            DataTable dt = null;
            using (IDbContext db = DbContextFactory.Create())
            {               
                // Runs as a stored procedure. Null is passed in the fourth slot, where the tree
                // provider passes 3600.
                dt = db.QueryDataTable("GP_Ini_SubcontractMaterial_Distribute", cmd, null,null, CommandType.StoredProcedure);
            }
            return dt;
        }
    }
}
