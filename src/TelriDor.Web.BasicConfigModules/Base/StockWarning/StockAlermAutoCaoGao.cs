/*
 * Serves the stock alarm report page in either upper-limit mode (ntype 2) or lower-limit mode (any
 * other ntype), and lets the user generate CaoGao documents from the alarm rows. Initialize fills
 * Context with captions, flags and permission switches for the view, and hands the page parameters
 * to a StockAlermAutoCaoGaoDataProvider that supplies the rows. The view can call IfShowAutoCaoGao
 * to decide whether the generate action applies to the chosen warehouse, then call AutoCaoGao.
 * AutoCaoGao runs Gp_StockAlermUpOrDownDataAutoCaoGao in one transaction and returns its return
 * value together with the bcode output.
 */
using Galbenia;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using System;
using System.Data;
using System.Linq;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using TelriDor.Web.Core;

namespace TelriDor.Web.BasicConfigModules.Base.StockWarning {
    [NeedLogin]
    public class StockAlermAutoCaoGao : ReportBaseController<StockAlermAutoCaoGaoPageParam> {
        /// <summary>
        /// Runs base.Initialize first so pageParams and Context are ready, then publishes every
        /// value the view binds to. Nearly each flag depends on ntype, so all of them change
        /// together when the mode changes.
        /// </summary>
        public override void Initialize() {
            base.Initialize();
            Context["kid"] = pageParams.KID;
            Context["ntype"] = pageParams.ntype;

            Context["rtype"] = pageParams.rtype;
            Context["virtualstock"] = pageParams.virtualstock.ToString();
            Context["isLoginHit"] = pageParams.isLoginHit.ToString();
            Context["IsT9Version"] = VersionInfo.IsS9Version();

            Context["ReportSettingsDoubleUnit"] = UserConfigSetting.DoubleUnit;

            // ntype 2 selects the upper-limit caption and ConfigID 5300703. Every other value, not
            // only 3, gets the lower-limit caption and 5300704.
            if (pageParams.ntype == 2) {
                Context["colname1"] = "上限";
                Context["colID1"] = "上限";
                Context["ConfigID"] = 5300703;
                Context["numvalue"] = pageParams.numValue;
            } else {
                Context["colname1"] = "下限";
                Context["colID1"] = "下限";
                Context["numvalue"] = pageParams.numValue;
                Context["ConfigID"] = 5300704;
            }
            
            Context["StockAlermAutoCaoGaoDataSource"] = new StockAlermAutoCaoGaoDataProvider(pageParams);
            // Without the cost-price permission the view receives the mask text "****". With it,
            // the view receives an empty string.
            Context["showCostPrice"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";

            // showsx is true only for ntype 2 and showxx only for ntype 3. An ntype such as 1
            // therefore shows lower-limit captions while both flags stay false.
            Context["showsx"] = (pageParams.ntype == 2);
            Context["showxx"] = (pageParams.ntype == 3);
            // The virtual-stock column needs both a mode of 2 or 3 and the user's isVirtualStock
            // setting.
            Context["showaa"] = (((pageParams.ntype == 3)|| (pageParams.ntype == 2)) && UserConfigSetting.isVirtualStock);

            Context["virtualqtysql"] = UserConfigSetting.VirtualQtySQL;

            Context["showexpression"] = ((pageParams.ntype == 3) && LimitSetting.LIMIT_VIRTUALSTOCKSTATUS_EXPRESS_SET);

            // Print and export use the same split as the captions: ntype 2 checks the UP
            // permissions, and any other value checks the DOWN permissions.
            Context["allowPrint"] = (pageParams.ntype == 2 && LimitSetting.LIMIT_STOCKALERM_UP_PRINT) || (pageParams.ntype != 2 && LimitSetting.LIMIT_STOCKALERM_DOWN_PRINT);
            Context["allowExport"] = (pageParams.ntype == 2 && LimitSetting.LIMIT_STOCKALERM_UP_EXPORT) || (pageParams.ntype != 2 && LimitSetting.LIMIT_STOCKALERM_DOWN_EXPORT);
        }

        /// <summary>
        /// The page id and title follow the same ntype rule as Initialize, so permission checks
        /// match the captions shown.
        /// </summary>
        public override ReportPageInfo GetPageInfo() {
            if (pageParams.ntype == 2)
                return new ReportPageInfo { PageID = "LIMIT_STOCKALERM_UP_SEARCH", PageTitle = "库存上限报警" };
            else
                return new ReportPageInfo { PageID = "LIMIT_STOCKALERM_DOWN_SEARCH", PageTitle = "库存下限报警" };
        }

        /// <summary>
        /// The config id always comes from IdentityID(), and the passed entity is ignored.
        /// </summary>
        public override string InitConfigId(ConfigIdCreatorEntity entity) {
            return IdentityID();
        }

        /// <summary>
        /// Returns true at once, with no query, for a null or empty id, for "00000", or for a list
        /// such as "001,002" that splits into more than one entry. Otherwise it is true only when
        /// the first sonnum value read from Bas_Stock for that typeid is positive. When no row is
        /// found, FirstOrDefault gives 0, so the result is false.
        /// </summary>
        [WebMethod]
        public bool IfShowAutoCaoGao(string ktypeid) {
            string[] arrktypeid = (ktypeid ?? "").Split(',');
            if (string.IsNullOrEmpty(ktypeid) || ktypeid == "00000" || arrktypeid.Length > 1) return true;
            using (var dbContextt = CreateDbContext()) {
                var paramst = new SqlDbParameters();
                paramst.Add("@ktypeid", ktypeid);
                var otherStocks = dbContextt.Query<int>("select sonnum from Bas_Stock where typeid=@ktypeid ", paramst);
                if (otherStocks != null && otherStocks.FirstOrDefault() > 0)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Returns the first row that SelectFirstRow gives for this KID, holding only fullname. The
        /// context is disposed before the row is returned.
        /// </summary>
        public IHashObject GetKfullname(int kid) {
            IHashObject row = null;
            using (var dbContext = CreateDbContext()) {
                var parms = new SqlDbParameters();
                parms.Add("@kid", kid);
                row = dbContext.SelectFirstRow("select fullname from BAS_STOCK where KID = @kid", parms);
            }
            return row;
        }

        [WebMethod]
        public object[] AutoCaoGao(string KTypeId, string usercode, string fullname, int flag, int bflag, int rtype, string chk, decimal numvalue, int EID, string PID, 
           int bKID, string virtualstock,int unitType,int preprice) {
            int result = 0;
            string bcode = "";
            using (var dbContext = CreateDbContext()) {
                var parameters = new SqlDbParameters();
                parameters.Add("@OperatorId", SessionManager.EID);
                parameters.Add("@KTypeId", KTypeId);
                parameters.Add("@UserCode", usercode);
                parameters.Add("@FullName", fullname);
                parameters.Add("@Flag", flag);
                parameters.Add("@bFlag", bflag);
                parameters.Add("@rtype", rtype);
                parameters.Add("@chk", chk);
                parameters.Add("@numvalue", numvalue);
                parameters.Add("@EID", EID);
                parameters.Add("@Ptypeid", PID);
                // The procedure fills @bcode. It is read back after the call, and this happens
                // whether the work is committed or rolled back.
                parameters.Add("@bcode", "", System.Data.DbType.String, System.Data.ParameterDirection.Output);
                parameters.Add("@KID1", bKID);
                parameters.Add("@virtualstock", virtualstock);
                parameters.Add("@virtualqtysql", UserConfigSetting.VirtualQtySQL);
                parameters.Add("@unittype", unitType);
                parameters.Add("@preprice", preprice);

                // The transaction is passed into the procedure call, so everything the procedure
                // writes is kept or discarded as one unit.
                var trans = dbContext.BeginTransaction();
               
                try {
                    result = dbContext.ExecuteReturnValueProcedure("Gp_StockAlermUpOrDownDataAutoCaoGao", parameters, trans, 999);
                    bcode = parameters.Get<string>("@bcode");
                    // A return value of 0 is the only one that commits. Any other value, for
                    // example 1, rolls back, but is still returned to the caller together with
                    // bcode.
                    if (result == 0) {
                        dbContext.Commit();
                    }
                    else {
                        dbContext.Rollback();
                    }
                    return new object[] { result, bcode };
                } catch (Exception ex) {
                    // Rolls back only if a transaction is still open. The error is then rethrown
                    // with a fixed prefix, and the original exception is appended as text.
                    if (dbContext.HasBeginTransaction()) {
                        dbContext.Rollback();
                    }
                    throw new Exception("执行生成草稿算法出错！" + ex);
                }
            }
        }
    }
}
