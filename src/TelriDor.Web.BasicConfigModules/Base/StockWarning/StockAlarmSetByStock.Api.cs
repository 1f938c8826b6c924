/*
 * Drives the per-warehouse alarm settings report and saves limit edits made on it. Initialize
 * reads the warehouse KID, product type and warehouse name from the page parameters and looks up
 * the warehouse's typeId through GetKtypeID. It then hands the parameters to a
 * StockAlarmSetByStockDataProvider for the grid. DealAlerm is the web method that stores upper
 * limit, lower limit and order quantity for one product through a stored procedure.
 */
using System;
using System.Linq;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Base.StockWarning
{
    /// <summary> 
    /// 库存数量超限报警情况统计
    /// </summary> 
    [Galbenia.Web.Script.NeedLogin]
    public class StockAlarmSetByStock : ParamsPagerController<StockAlarmSetByStockPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["kid"] = pageParams.KID;
            // Kept in context next to kid because DealAlerm takes the warehouse typeId, not the
            // numeric KID, as its ktypeid argument.
            Context["ktypeid"] = GetKtypeID(pageParams.KID);
            Context["ptypeid"] = pageParams.PtypeID;
            Context["caption"] = "仓库【 " + pageParams.KFullName + " 】的报警设置情况表";
            Context["StockAlertSetByStock"] = new StockAlarmSetByStockDataProvider(pageParams);
        }

        /// <summary>
        /// Returns the first typeId found for the KID. An empty result gives null from
        /// FirstOrDefault; "" is returned only when Query itself returns null.
        /// </summary>
        public string GetKtypeID(int kid) {
            using (var c = IocInstance.Resolve<IDbContextFactory>().Create()) {
                var d = new SqlDbParameters();
                d.Add("@kid", kid);
                var ret = c.Query<string>("SELECT typeId FROM dbo.Bas_Stock WHERE KID=@kid",d);
                if (ret == null) return "";
                return ret.FirstOrDefault();
            }
        }

        [Galbenia.Web.Ajax.WebMethod]
        public int DealAlerm(string ptypeid,decimal sx,decimal xx,decimal kc,string ktypeid,int pid,int isfo)
        {
            int ret = 0;
            using (var c = IocInstance.Resolve<IDbContextFactory>().Create()) {
                var d = new SqlDbParameters();
                d.Add("@ptypeid", ptypeid);
                d.Add("@sx", sx);
                d.Add("@xx", xx);
                d.Add("@kc", kc);
                d.Add("@ktypeid", ktypeid);
                d.Add("@type", 1);
                d.Add("@pid", pid);
                d.Add("@isfo", isfo);
                d.Add("@operatorid", SessionManager.EID);
                
                try
                {
                    ret = c.ExecuteReturnValueProcedure("Gp_DealStockAlermSetData", d);
                }
                catch (Exception ex)
                {
                    // Any failure is rethrown as a new exception carrying only the fixed
                    // save-failed message, so the caller receives no database error details.
                    throw new Exception("保存上下限失败！");
                    
                }
            }
            return ret;
        }
    }
}
