/*
 * Builds the settings view for the stock in/out report and saves the user's choices back.
 * Initialize first lets ShowT9 set version-dependent keys. It then reads the session EID's row
 * from Sys_StockInOut_Config to fill the four column-group flags. Next it asks
 * Web_QueryKinOutStockConfig, once per bill-type code, whether that type is selected, and
 * publishes each answer as a boolean in Context. Whether the config row exists goes to
 * ConvertUserChecked, which flips every bill-type answer when there is no row. SaveUserConfig
 * writes the choices through Gp_KinOutStockUserConfig.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using System.Linq;
using System.Web;

namespace TelriDor.Web.ReportModules.Stocks.KinOutStock
{
    public class KinOutStockConfig : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            // ShowT9 runs before the config is read; on an S9 version it returns without setting
            // innerInStock_v, cxs_v or T3Hide.
            ShowT9();
            // All four column groups default to shown, and only a config row whose flag converts
            // to false turns one off, so a user with no saved row sees every group.
            bool showInstock = true;
            bool showOutstock = true;
            bool showstock = true;
            bool shownqty = true;
            // The data provider applies the same classification test ("1" or "999") to decide
            // whether its default bill-type list gets the 703–805 codes.
            if (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999")
            {
                Context["ShowProduct"] = true;
            }
            else
            {
                Context["ShowProduct"] = false;
            }
            DataRow userConfig = GetKinOutStockConfig();
            if (userConfig != null)
            {

                // Convert.ToBoolean throws on DBNull, so when the row exists each of these four
                // flag columns must hold a value.
                if (!System.Convert.ToBoolean(userConfig["IsShowInStock"]))
                {
                    showInstock = false;
                }
                if (!System.Convert.ToBoolean(userConfig["IsShowOutStock"]))
                {
                    showOutstock = false;
                }
                if (!System.Convert.ToBoolean(userConfig["IsShowStock"]))
                {
                    showstock = false;
                }
                if (!System.Convert.ToBoolean(userConfig["IsShowNQty"]))
                {
                    shownqty = false;
                }
            }
            Context["showinstock"] = showInstock;
            Context["showoutstock"] = showOutstock;
            Context["showstock"] = showstock;
            // shownqty1 exposes the double-unit setting alone, while shownqty also needs the user
            // flag; e.g. DoubleUnit false hides the quantity group even when IsShowNQty is true.
            Context["shownqty1"] = UserConfigSetting.DoubleUnit;
            Context["shownqty"] = UserConfigSetting.DoubleUnit && shownqty;
            Context["IsInvoice"] = UserConfigSetting.IsInvoice;
            // nullDt is true when the user has no saved row; ConvertUserChecked then inverts each
            // bill-type lookup, so a lookup of true becomes false and a lookup of false becomes
            // true.
            bool nullDt = userConfig == null;
            // Each line below opens its own database context and calls the stored procedure once,
            // so every added flag costs one more round trip during Initialize.
            Context["showcg"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(34));
            Context["showxsth"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(45));
            Context["showlsth"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(215));
            Context["showby"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(14));
            Context["showtjdbrk"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(17));
            Context["showbjdbrk"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(21));
            Context["showdbthrk"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(23));
            Context["showczrk"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(16));
            if (VersionInfo.IsS1OrS3Version())
            {
                Context["ishz"] = false;
            }
            else
            {
                Context["ishz"] = true;
            }
            Context["showhz"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(126));
            Context["showwtdxth"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(142));
            Context["showstdxsh"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(144));
            Context["showspwxrk"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(173));
            Context["showcghhrk"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(161));
            Context["showxshhrk"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(160));
            Context["showxs"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(11));
            Context["showls"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(305));
            Context["showcgth"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(6));
            Context["showbs"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(9));
            // Negative codes go to the procedure unchanged and are separate keys from their
            // positive counterparts, e.g. -17 feeds showtjdbck while 17 feeds showtjdbrk.
            Context["showtjdbck"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(-17));
            Context["showbjdbck"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(-21));
            Context["showczck"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(-16));
            Context["showzs"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(139));
            Context["showwtdxfh"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(140));
            Context["showstdxth"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(146));
            Context["showspwxck"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(174));
            Context["showcghhck"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(-161));
            Context["showxshhck"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(-160));
            Context["showzjghck"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(168));
            Context["showwxd"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(-166));
            Context["showsmwxd"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(-172));
            Context["showV3"] = VersionInfo.IsS6Version();
            Context["showFirstRepair"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(178));
            Context["showIntegralOut"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(183));
            Context["showinneroutstock"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(187));
            Context["showinnerinstock"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(188));
            Context["showotheroutstock"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(202));
            Context["showotherinstock"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(201));
            Context["showzginstock"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(400));
            Context["showzgback"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(401));
            Context["showsendptype"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(402));
            Context["showsendptypeback"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(403));
            Context["showcxs"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(12));
            Context["showcxsth"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(46));

            // These codes are looked up for every user here, although the provider adds them to
            // its default list only for classification 1 or 999.
            Context["showmaterialback"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(704));
            Context["showrecieve"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(705));
            Context["showsubmaterialback"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(803));
            Context["showsubrecieve"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(804));
            Context["showmaterial"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(703));
            Context["showsubmaterial"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(802));
            Context["showsubback"] = ConvertUserChecked(nullDt, GetKinOutStockConfigBill(805));
        }

        /// <summary>
        /// Sets version-dependent visibility keys. An S9 version returns at once, so for any other
        /// version isInnerInStockHide is always true; S1/S3 then overrides innerInStock_v to false
        /// and sets T3Hide to false.
        /// </summary>
        private void ShowT9()
        {
            if (VersionInfo.IsS9Version())
            {
                return;
            }
            bool isInnerInStockHide = !VersionInfo.IsS9Version();
            Context["innerInStock_v"] = isInnerInStockHide;
            Context["cxs_v"] = UserConfigSetting.CombinAtionProduct;
            if (VersionInfo.IsS1OrS3Version())
            {
                Context["T3Hide"] = false;
                Context["innerInStock_v"] = false;
            }
        }

        /// <summary>
        /// Returns the first Sys_StockInOut_Config row for the session EID, or null when the query
        /// yields no table or no rows; the data provider has an identical lookup.
        /// </summary>
        private DataRow GetKinOutStockConfig()
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parms = new SqlDbParameters();
                parms.Add("@EID", SessionManager.EID);
                DataTable query = context.QueryDataTable("select * from Sys_StockInOut_Config where EID=@EID", parms);
                if (query != null && query.Rows.Count > 0)
                {
                    return query.Rows[0];
                }
                return null;
            }
        }

        /// <summary>
        /// Passes value through when a config row exists and negates it when none does; e.g. isNull
        /// true with value true gives false.
        /// </summary>
        private bool ConvertUserChecked(bool isNull, bool value)
        {
            if (isNull)
            {
                return !value;
            }
            return value;
        }
        /// <summary>
        /// Asks Web_QueryKinOutStockConfig about one bill type for the session EID and maps a
        /// result of 0 to true and any other number to false, e.g. 1 gives false. It is static and
        /// uses its own context for each call.
        /// </summary>
        public static bool GetKinOutStockConfigBill(int billType)
        {
            int queryResult;

            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Any failure in the call is replaced by a plain Exception with a fixed message,
                // so callers do not see the underlying database error.
                try
                {
                    SqlDbParameters parms = new SqlDbParameters();
                    parms.Add("@EID", SessionManager.EID);
                    parms.Add("@billType", billType);
                    queryResult = context.QueryFirstOrDefault<int>("dbo.Web_QueryKinOutStockConfig", parms, context.Transaction, null, CommandType.StoredProcedure);
                }
                catch
                {
                    throw new Exception("读取用户配置信息失败！");
                }
                if (queryResult == 0)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Sends all five choices to Gp_KinOutStockUserConfig in one call, with the session EID as
        /// the operator id. strBillTypes is passed through as given, and any failure surfaces as an
        /// Exception with a fixed message.
        /// </summary>
        [WebMethod]
        public void SaveUserConfig(string strBillTypes, bool shownqty, bool showinstock, bool showoutstock, bool showstock)
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    SqlDbParameters parms = new SqlDbParameters();
                    parms.Add("@chvOperatorId", SessionManager.EID);
                    parms.Add("@strBillTypes", strBillTypes);
                    parms.Add("@shownqty", shownqty);
                    parms.Add("@showinstock", showinstock);
                    parms.Add("@showoutstock", showoutstock);
                    parms.Add("@showstock", showstock);
                    context.ExecuteNonQueryProcedure("Gp_KinOutStockUserConfig", parms);
                }
                catch
                {
                    throw new Exception("保存用户配置信息失败！");
                }
            }
        }
    }
}
