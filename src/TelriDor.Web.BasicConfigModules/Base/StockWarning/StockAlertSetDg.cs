/*
 * Serves the dialog that sets stock alarm limits for one item, identified by pid, within an
 * optional warehouse and branch. Initialize resolves the item's typeid and the warehouse KID, then
 * passes both with the display fields and a StockAlertSetDgDataProvider to the view. The dialog
 * has its own copies of DealAlerm and DealAlertPlSet, which call the same stored procedures as
 * StockAlermSet. DealAlerm sends different @isfo and @type values, and DealAlertPlSet takes KID as
 * a string.
 */
using Galbenia;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using System;
using System.Data;
using System.IO;
using JalviTec.ORM;
using TelriDor.DbConnection;

using TelriDor.Versions;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core;

namespace TelriDor.Web.BasicConfigModules.Base.StockWarning {
    [NeedLogin]
    public class StockAlertSetDg : ParamsPagerController<StockAlertSetDgPageParam> {

        public override void Initialize() {
            base.Initialize();
            Context["pid"] = pageParams.pid.ToString();
            // The item's typeid is looked up from bas_ptype by pid and taken from the returned
            // row.
            Context["ptypeid"] = GetPtypeid(Convert.ToInt32(pageParams.pid))["typeid"];
            Context["usercode"] = pageParams.usercode.ToString();
            Context["fullname"] = pageParams.fullname.ToString();
            Context["fusercode"] = pageParams.fusercode.ToString();
            Context["ffullname"] = pageParams.ffullname.ToString();
            Context["unit1"] = pageParams.unit1.ToString();
            // Null stypeid and ktypeid are replaced with empty strings before the ToString calls
            // below use them.
            if (pageParams.stypeid == null)
                pageParams.stypeid = "";
            if (pageParams.ktypeid == null)
                pageParams.ktypeid = "";
            // With an empty ktypeid the lookup finds no warehouse, so mkid is left null.
            IHashObject krow = GetKtypeid(pageParams.ktypeid.ToString());
            Context["mkid"] = krow == null ? null : krow["kid"];
            Context["stypeid"] = pageParams.stypeid.ToString();
            Context["ktypeid"] = pageParams.ktypeid.ToString();
            Context["caption"] = pageParams.caption.ToString();
            Context["StockAlertSetDgDataSource"] = new StockAlertSetDgDataProvider(pageParams);

            // The branch selector is shown only when VersionInfo.IsS9Version() is true.
            Context["isShowStype"] = VersionInfo.IsS9Version();
        }

        #region 私有方法
        /// <summary>
        /// Returns the first bas_ptype row for this PID, holding only typeid.
        /// </summary>
        public IHashObject GetPtypeid(int PID) {
            IHashObject row = null;
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create()) {
                var parms = new SqlDbParameters();
                parms.Add("@PID", PID);
                row = dbContext.SelectFirstRow("select typeid from bas_ptype where PID = @PID", parms);
            }
            return row;
        }
        /// <summary>
        /// Looks up the warehouse KID by its typeid in BAS_STOCK. Initialize relies on a null
        /// result to leave mkid unset.
        /// </summary>
        public IHashObject GetKtypeid(string ktyprid) {
            IHashObject row = null;
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create()) {
                var parms = new SqlDbParameters();
                parms.Add("@ktyprid", ktyprid);
                row = dbContext.SelectFirstRow("select KID from BAS_STOCK where typeid = @ktyprid", parms);
            }
            return row;
        }
        #endregion


        #region 库存上下限批量处理
        [WebMethod]
        public int DealAlerm(string ptypeid, decimal sx, decimal xx, decimal kc, int pid, string ktypeid) {
            int result = 0;
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create()) {
                var parameters = new SqlDbParameters();

                parameters.Add("@ptypeid", ptypeid);
                parameters.Add("@pid", pid);
                parameters.Add("@isfo", '1');
                parameters.Add("@sx", sx);
                parameters.Add("@xx", xx);
                parameters.Add("@kc", kc);
                parameters.Add("@ktypeid", ktypeid);
                parameters.Add("@type", 0);
                parameters.Add("@operatorid", SessionManager.EID);
                try {
                    result = dbContext.ExecuteReturnValueProcedure("Gp_DealStockAlermSetData", parameters);
                } catch (Exception) {
                    throw new Exception("保存上下限失败！");
                }
            }
            return result;
        }
        #endregion


        #region 自动设置库存上下限
        [WebMethod]
        public object[] DealAlertPlSet(string usercode, string fullname, string ptypid, string querytype, string kid, string d11, string d12, decimal d13, string d21, string d22, decimal d23, string d31, string d32, decimal d33) {
            int iop = 0;
            string LeftFullName;
            string RightFullName;
            // Created outside a using block. The finally clause below disposes it whether the call
            // returns or throws.
            var dbContext = IocInstance.Resolve<IDbContextFactory>().Create();
            try {
                var param = new SqlDbParameters();
                param.Add("@OperatorID", SessionManager.EID);
                param.Add("@PUserCode", usercode);
                param.Add("@PFullName", fullname);
                param.Add("@KID", kid);
                param.Add("@UpFormula", d11);
                param.Add("@UpCalculate", d12);
                param.Add("@UpFactor", d13);
                param.Add("@DownFormula", d21);
                param.Add("@DownCalculate", d22);
                param.Add("@DownFactor", d23);
                param.Add("@OrderFormula", d31);
                param.Add("@OrderCalculate", d32);
                param.Add("@OrderFactor", d33);
                param.Add("@LeftFullName", "", System.Data.DbType.String, System.Data.ParameterDirection.Output);
                param.Add("@RightFullName", "", System.Data.DbType.String, System.Data.ParameterDirection.Output);
                param.Add("@ptypeids", ptypid);
                param.Add("@querytype", querytype);
                try {
                    dbContext.Execute("GP_StockAlarmAutoSet", param, commandType: CommandType.StoredProcedure);

                    LeftFullName = param.Get<string>("@LeftFullName");
                    RightFullName = param.Get<string>("@RightFullName");
                    if (LeftFullName.Equals("") && RightFullName.Equals(""))
                        iop = 0;
                    if (LeftFullName.Equals("") && !RightFullName.Equals(""))
                        iop = -1;
                    if (!LeftFullName.Equals("") && RightFullName.Equals(""))
                        iop = -2;
                    if (!LeftFullName.Equals("") && !RightFullName.Equals(""))
                        iop = -3;
                    return new object[] { iop, LeftFullName, RightFullName };

                } catch (Exception) {
                    throw new Exception("保存上下限失败！");
                }
            } finally {
                if (dbContext != null)
                    dbContext.Dispose();
            }
        }
        #endregion
    }
}
