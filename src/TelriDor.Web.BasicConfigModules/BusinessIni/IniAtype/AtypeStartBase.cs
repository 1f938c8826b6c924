/*
 * Builds the opening-balance list page for one business type, either "others" or "cashbank".
 * Initialize reads the type from the request and fills the shared page parameters: type, the
 * current user's SID and a Parid chosen by type. It hands these parameters to
 * AtypeStartBaseDataProvider, which runs the Web_GetItemsIni stored procedure for the grid. It
 * also puts the title, print and export permissions, an enabled flag and two cost totals into
 * Context for the view. The web methods let the client ask whether opening balances may still be
 * changed and whether a unit has children.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.CommonModules.ServiceUtils;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.DataValidate;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniAtype
{
    using ServiceUtils = TelriDor.Web.CommonModules.ServiceUtils.ServiceUtils;
    public class AtypeStartBase : ReportBaseController<AtypeStartBasePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            pageParams.type = Request["type"].ToString();

            pageParams.SID = UserInfoSetting.SID.ToString();

            Context["list"] = new AtypeStartBaseDataProvider(pageParams);

            Context["sidvalue"] = UserInfoSetting.SID.ToString();
            Context["typevalue"] = Request["type"].ToString();

            //用于三个版本
            if (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999")
            {
                if (Request["type"].ToString() == "others")
                {
                    Context["ProductVersion"] = true;
                }
                else
                {
                    Context["ProductVersion"] = false;
                }
            }
            else
            {
                Context["ProductVersion"] = false;
            }
            // Type "others" maps to Parid "00000" and type "cashbank" to "00001". Any other type
            // leaves Parid unset, gives an empty title and puts no isPrint or isExport keys in
            // Context.
            if (Request["type"].ToString().Equals("others"))
            {
                pageParams.Parid = "00000";
                Context["mtitle"] = "其他业务期初";
                Context["isPrint"] = LimitSetting.LIMIT_INI_OTHER_BUSSINESS_PRINT;
                Context["isExport"] = LimitSetting.LIMIT_INI_OTHER_BUSSINESS_EXPORT;
            }
            else if (Request["type"].ToString().Equals("cashbank"))
            {
                pageParams.Parid = "00001";
                Context["mtitle"] = "现金银行期初";
                Context["isPrint"] = LimitSetting.LIMIT_INI_BANK_PRINT;
                Context["isExport"] = LimitSetting.LIMIT_INI_BANK_EXPORT;
            }
            else
            {
                Context["mtitle"] = "";
            }
            // SID was stored as a string above, so it is turned back into an int here. The page is
            // enabled when GetIniSflag returns false for it.
            Context["IsEnabled"] = !ServiceUtils.GetIniSflag(Convert.ToInt32(pageParams.SID));

            // Both totals are always queried. The permission check below only decides whether the
            // numbers are shown or replaced by "****".
            var subcontractCost = GetSubcontractCostTotal();//委外加工更新成本
            var workShopCost = GetWorkShopCostTotal();//在制品更新成本
            if (LimitSetting.LIMIT_CHECKCOSTPRICE)
            {
                Context["SubcontractCostTotal"] = subcontractCost.ToTotal().ToString();
                Context["WorkShopCostTotal"] = workShopCost.ToTotal().ToString();
            }
            else
            {
                Context["SubcontractCostTotal"] = "****";
                Context["WorkShopCostTotal"] = "****";
            }
        }

        [WebMethod]
        public bool CanModifyIni()
        {
            bool open = false;

            // IsOpen is 1 when the current SID's row for ConfigNo 1 has a null or '0' Value. So
            // the method returns true only while that setting is still zero.
            string sql = @"SELECT CASE WHEN ISNULL(Value,'0')='0' THEN 1 ELSE 0 END IsOpen FROM Sys_SType_Config a INNER JOIN Sys_SType_UserConfig b ON a.ConfigNo = b.ConfigNo WHERE b.SID = @SID   AND a.ConfigNo=1 ";

            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters cmd = new SqlDbParameters();
                cmd.Add("@SID", UserInfoSetting.SID);

                open = context.QueryFirstOrDefault<bool>(sql, cmd);
            }
            return open;
        }

        /// <summary>
        /// 在制品更新成本
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public decimal GetWorkShopCostTotal()
        {
            decimal result = 0;
            // ISNULL around SUM makes a SID with no workshop rows return 0 instead of null.
            string sql = "SELECT ISNULL(SUM(CostTotal),0) CostTotal FROM Ini_Main_GoodsStocks_WorkShop WHERE SID=@SID";
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters cmd = new SqlDbParameters();
                cmd.Add("@SID", UserInfoSetting.SID);

                result = context.QueryFirstOrDefault<decimal>(sql, cmd);
            }
            return result;
        }

        /// <summary>
        /// 委外加工更新成本
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public decimal GetSubcontractCostTotal()
        {
            decimal result = 0;
            // This is the same pattern as the workshop total, but it reads the subcontract table.
            // A SID with no rows gives 0.
            string sql = "SELECT ISNULL(SUM(CostTotal),0) CostTotal FROM Ini_Main_GoodsStocks_Subcontract WHERE SID=@SID";
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters cmd = new SqlDbParameters();
                cmd.Add("@SID", UserInfoSetting.SID);

                result = context.QueryFirstOrDefault<decimal>(sql, cmd);
            }
            return result;
        }


        //判断单位是否包括下级
        [WebMethod]
        public bool IsNotSon(string sid)
        {
            // An empty sid and a comma-separated list of several sids both skip the lookup and
            // return true.
            if (string.IsNullOrEmpty(sid))
            {
                return true;//特殊处理
            }
            else if (sid.Contains(","))
            {
                return true; //如果多选则不判断
            }
            else
            {
                using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // For a single sid, the method reads sonnum from bas_stype. It returns true
                    // when that unit has one or more child units.
                    string sql = "select sonnum from bas_stype where sid=@sid";
                    SqlDbParameters cmd = new SqlDbParameters();
                    cmd.Add("@sid", sid);
                    var result = context.QueryFirstOrDefault(sql, cmd);
                    return result.sonnum > 0;
                }
            }
        }

        public override ReportPageInfo GetPageInfo()
        {
            string title = "";
            // The title uses the same type mapping as Initialize and stays empty for unknown
            // types.
            if (Request["type"].ToString().Equals("others"))
            {
                title = "其他业务期初";
            }
            else if (Request["type"].ToString().Equals("cashbank"))
            {
                title = "现金银行期初";
            }
            ReportPageInfo reportPage = new ReportPageInfo();
            reportPage.PageTitle = title;
            return reportPage;
        }
    }


    /// <summary>
    /// 数据查询
    /// </summary>
    [Serializable]
    public class AtypeStartBaseDataProvider : MemoryDataProviderBase<AtypeStartBasePageParam>
    {
        public AtypeStartBaseDataProvider(AtypeStartBasePageParam argument)
            : base(ConnectionUtils.GetSessionConnectionString,
            argument, false)
        {

        }

        /// <summary>
        /// Runs Web_GetItemsIni with the operator, type, SID and Parid. Parid goes through
        /// AsEmptyIfNull because it is unset for types other than "others" and "cashbank".
        /// </summary>
        protected override DataTable Query()
        {
            var cmd = new SqlDbParameters();
            cmd.Add("@OperatorId", queryParams.OperatorId);
            cmd.Add("@type", queryParams.type);
            cmd.Add("@SID", queryParams.SID);
            cmd.Add("@Parid", queryParams.Parid.AsEmptyIfNull());
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return context.QueryDataTable("Web_GetItemsIni", cmd,
                    commandType: CommandType.StoredProcedure
                  );
            }
        }

        /// <summary>
        /// 设置参数
        /// </summary>
        /// <param name="argument"></param>
        public override void SetQueryParams(AtypeStartBasePageParam argument)
        {
            // Only type, SID and Parid are copied here. OperatorId keeps the value set when
            // queryParams was constructed.
            this.queryParams.type = argument.type;
            this.queryParams.SID = argument.SID.AsEmptyIfNull();
            this.queryParams.Parid = argument.Parid.AsEmptyIfNull();
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // This asks the grid for a summary row over the "total" column.
            items.Add("total");
        }

    }

    [Serializable]
    public class AtypeStartBasePageParam : PageBaseParams
    {
        public AtypeStartBasePageParam()
            : base()
        {
            // Every new parameter object takes the operator id from the session's EID.
            OperatorId = SessionManager.EID;
        }
        public int OperatorId { get; set; }

        public string type { get; set; }
        public string SID { get; set; }

        public string Parid { get; set; }
    }
}
