/*
 * Backs the system configuration page and its client calls. Initialize loads stored settings
 * through FunctionConfigHelper, converts them to FunctionConfigBaseEntity and BillConfigEntity,
 * and fills Context and client context with values and enable flags derived from them, plus print
 * lists, price-name lists and calendar data. The web methods let the client probe the database
 * before a switch is flipped, for example for existing bills, stock, currencies or process data,
 * and run side actions such as calendar updates, deletions or period resets. Save opens a
 * transaction, runs PreSaveCheck, writes the configuration in a fixed sequence of helper calls,
 * runs AfterSave, commits, and then clears several setting caches. Nearly every method opens its
 * own database context from the factory resolved through IocInstance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Operator;
using TelriDor.Repository.Entitys;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.BasicConfigModules.Domain;
using TelriDor.Web.Config;
using System.Data;
using TelriDor.Web.Config.BaseInfoCache.Ptype;
using TelriDor.Web.BasicConfigModules.Base.PriceStrategy.DataSources;
using TelriDor.Web.DataValidate.SysManage;
using TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations;
using TelriDor.Web.DataValidate.SysManage.PriceTrackOptions;
using AutoMapper;
using Galbenia.AutoMappers;
using TelriDor.Web.Core.PictureManager;
using TelriDor.Web.DataValidate.SysManage.PriceStrategyConfig;
using TelriDor.Web.BillPublicService.Common;
using System.IO;
using Galbenia.Web.Common;
using System.Text;

namespace TelriDor.Web.BasicConfigModules.SysManage
{
    /// <summary>
    /// 系统配置主页面
    /// </summary>
    public class FunctionConfigBase : OperatorPage<FunctionConfigBasePageAction>
    {
        /// <summary>
        /// Logger
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Resolve<ILogger>();


        /// <summary>
        /// Used in Save to build a PriceTrackOptionsEntity from the submitted
        /// FunctionConfigBaseEntity before the price-tracking rows are written.
        /// </summary>
        private readonly ICreateMapper mapper = new CreateMapper();

        /// <summary>
        /// 页面初始化
        /// </summary>
        public override void Initialize()
        {
            // Base page setup runs before any Context entry below is written.
            base.Initialize();


            // This context serves the queries Initialize runs itself. Called helpers such as
            // ExistCosting_Source, getPrintData and GetStypeInitialled each open a context of
            // their own.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The helper's Settings dictionary is the source for both entity conversions
                // below, and its CanModify value feeds several enable flags further down.
                var helper = new FunctionConfigHelper(db);
                JavaScriptSerializer jsSerializer = JavaScriptSerializer.CreateInstance();
                // These keys hold lists that the entity cannot convert; print and strategy data
                // are added later by getPrintData. Removing them keeps ConvertToType from failing
                // on them.
                helper.Settings.Remove("sale");
                helper.Settings.Remove("buy");
                helper.Settings.Remove("stock");
                helper.Settings.Remove("arap");
                helper.Settings.Remove("account");
                helper.Settings.Remove("repair");
                helper.Settings.Remove("other");
                helper.Settings.Remove("salegrid");
                helper.Settings.Remove("buygrid");
                helper.Settings.Remove("selfmade");
                helper.Settings.Remove("exceptioncostingstrategy");
                // ConvertToType fills the entity's properties from the Settings keys that are left
                // after the removals above.
                FunctionConfigBaseEntity functionConfigEntity = jsSerializer.ConvertToType<FunctionConfigBaseEntity>(helper.Settings);
                //收款单付款单是否显示
                var UseBillMoneyDateList = functionConfigEntity.UseBillMoneyDate.Split(',').Where(item => item.IsNotNullOrEmpty()).ToDictionary(item => item, item => item);
                // Each of these six flags is 1 when its code is among the keys and 0 otherwise.
                // With the list "4,66", only PayBill and GatheringBill become 1.
                functionConfigEntity.CommissionBillstsh = UseBillMoneyDateList.ContainsKey("144") ? 1 : 0;
                functionConfigEntity.CommissionBillstjs = UseBillMoneyDateList.ContainsKey("145") ? 1 : 0;
                functionConfigEntity.CommissionBillwtfh = UseBillMoneyDateList.ContainsKey("140") ? 1 : 0;
                functionConfigEntity.CommissionBillwtjs = UseBillMoneyDateList.ContainsKey("141") ? 1 : 0;
                functionConfigEntity.PayBill = UseBillMoneyDateList.ContainsKey("66") ? 1 : 0;
                functionConfigEntity.GatheringBill = UseBillMoneyDateList.ContainsKey("4") ? 1 : 0;

                // Settings are taken as they were when the page loaded. The client compares
                // against these values, such as inicostingoption and oldexpensetoar.
                Context["arlimitenabled"] = functionConfigEntity.arlimitcontrol == 1;
                var costing = functionConfigEntity.Costing;
                var costingoption = functionConfigEntity.costingoption;
                base.AddClientContext("inicostingoption", costingoption);
                // Serializing with Json.NET and reading the text back with JavaScriptSerializer
                // turns the entity into a plain dictionary. getPrintData later extends that
                // dictionary, and the result becomes Context["sysSettings"].
                var dataMapper = Newtonsoft.Json.JsonConvert.SerializeObject(functionConfigEntity);
                // The full serialized configuration is written at debug level. The guard turns a
                // null or empty serialization into an empty string.
                Logger.Debug("系统配置（页面加载）：配置数据：" + (!string.IsNullOrEmpty(dataMapper) ? dataMapper : ""));
                //序列化功能配置参数
                IDictionary<string, object> entityTips = jsSerializer.Deserialize<IDictionary<string, object>>(dataMapper);
                // Starts as true and is turned off only when DoubleUnit is 0. Any other DoubleUnit
                // value, including values other than 1, leaves it on.
                Context["enableddoublebarcode"] = true;
                if (functionConfigEntity.DoubleUnit == 0)
                {
                    Context["enableddoublebarcode"] = false;
                }
                //序列化单据配置参数
                BillConfigEntity billConfigEntity = jsSerializer.ConvertToType<BillConfigEntity>(helper.Settings);
                Context["t9show"] = UserConfigSetting.IfSType;
                //==========================基础系统配置界面开始=========================//
                Context["enablelowcontrolprice"] = false;
                // isexpensetoarenabled runs its own count query. It returns true when no matching
                // type-36 fund bills with a client counterparty exist.
                Context["isexpensetoarenabled"] = isexpensetoarenabled();
                Context["oldexpensetoar"] = functionConfigEntity.expensetoar;
                Context["enablehighcontrolprice"] = false;
                if (billConfigEntity.TopBuyPriceCheck != "1")
                {
                    Context["enablehighcontrolprice"] = true;
                }
                if (billConfigEntity.LowSalePriceCheck != "1")
                {
                    Context["enablelowcontrolprice"] = true;
                }

                // These two flags share gridtype 4. gridtype 1 sets only the tax-rate flag,
                // gridtype 2 sets only the discount flag, and 4 sets both. Any other value leaves
                // both false.
                Context["alltaxrateenabled"] = functionConfigEntity.gridtype == 1 || functionConfigEntity.gridtype == 4;
                Context["zekouvalueenabled"] = functionConfigEntity.gridtype == 2 || functionConfigEntity.gridtype == 4;
                // The ternary has the same value as the comparison alone, so the flag is true only
                // for IfUseProduceDate 1.
                Context["producedatedefaultbilldateenabled"] = functionConfigEntity.IfUseProduceDate == 1 ? true : false;
                // Opening-balance editing counts as allowed whenever iniCanModify is anything but
                // "1", including null or empty.
                Context["inicanmodify"] = functionConfigEntity.iniCanModify != "1";
                // Both keys carry the same helper.CanModify value. mngserialEnabled adds the
                // requirement that the serial-number function is 1.
                Context["serialnumberfunctionEnabled"] = helper.CanModify;
                Context["canModify"] = helper.CanModify;
                Context["mngserialEnabled"] = helper.CanModify && functionConfigEntity.serialnumberfunction == 1;
                // Reads Context["inicanmodify"], set above, so that assignment has to run first.
                Context["isFreeterm"] = functionConfigEntity.Mngserial == 1 && (bool)Context["inicanmodify"] && functionConfigEntity.serialnumberfunction == 1;
                // Draft saving can require serials only when both the serial-number function and
                // Mngserial are 1.
                Context["draftsaveneedserialEnabled"] = functionConfigEntity.serialnumberfunction == 1 && functionConfigEntity.Mngserial == 1;
                Context["goodsnumberdefaultdateEnable"] = functionConfigEntity.IfUseGoodsNumber == 1 ? true : false;
                Context["costing"] = costing;
                // True when at least one non-empty code was parsed from UseBillMoneyDate.
                Context["isusebillmoneydate"] = UseBillMoneyDateList.Count != 0;
                // Promotion cost editing is allowed for costing codes 0, 2 and 4. Code 1, code 3
                // and any other value leave it false.
                Context["promotcostmodiy"] = costing == 0 || costing == 4 || costing == 2;
                //系统配置（只读、成本修改不不判断也可以进去） 问题点：52229
                if (SysDataSetting.IfValidateAccount && functionConfigEntity.iniCanModify == "1")
                {
                    Context["iscutoffline"] = false;//允许消账
                }
                else
                {
                    Context["iscutoffline"] = true;//不允许消账
                }

                // The two data sources are built with 1 for the sale list and 2 for the purchase
                // list. The save methods also use 1 for sale and 2 for purchase as UseType.
                Context["salelist"] = new SalePriceStrategyDataSourceProvider(1);
                Context["buylist"] = new SalePriceStrategyDataSourceProvider(2);

                // Costing changes are allowed only for an admin user, and only while iniCanModify
                // is not "1".
                Context.Add("costingmodiy", functionConfigEntity.iniCanModify != "1" && UserInfoSetting.IsAdmin);
                // This is the negation of ExistCosting_Source, so it is true when no costing
                // source rows exist. It is also true when the query fails, because the method
                // returns false on error.
                Context.Add("existcostrecord", !this.ExistCosting_Source());
                // Costing code 1, or any code outside 0, 2, 3 and 4, keeps this false. The listed
                // codes still need iniCanModify to be something other than "1".
                Context.Add("costingEnable", (costing == 0 || costing == 2 || costing == 4 || costing == 3) && functionConfigEntity.iniCanModify != "1");
                // && binds before ?:, so the control is locked only when all three conditions
                // hold: iniCanModify is "1", costing is not 1, and the option is on.
                Context.Add("goodsnumberEnable", functionConfigEntity.iniCanModify == "1" && functionConfigEntity.Costing != 1 && functionConfigEntity.IfUseGoodsNumber == 1 ? false : true);
                // Produce date and valid date follow the same lock rule as goods number above,
                // each with its own usage flag.
                Context.Add("producedateEnable", functionConfigEntity.iniCanModify == "1" && functionConfigEntity.Costing != 1 && functionConfigEntity.IfUseProduceDate == 1 ? false : true);
                Context.Add("validdateEnable", functionConfigEntity.iniCanModify == "1" && functionConfigEntity.Costing != 1 && functionConfigEntity.IfUseValiddate == 1 ? false : true);
                // Once free items, double units or foreign currency are on (value 1), their
                // controls are disabled. Turning them off is refused separately by PreSaveCheck
                // when data depends on them.
                Context.Add("isfreeitemEnabled", functionConfigEntity.IsFreeItem == 1 ? false : true);
                Context.Add("doubleunitEnabled", functionConfigEntity.DoubleUnit == 1 ? false : true);
                Context.Add("isforeigncurrencyEnabled", functionConfigEntity.IsForeignCurrency == 1 ? false : true);
                // Negative stock is editable only when helper.CanModify is true, costing is 0, and
                // iniCanModify is not "1".
                Context.Add("allownegativestockenable", helper.CanModify && costing == 0 && functionConfigEntity.iniCanModify != "1");
                // This flag is set to true unconditionally. Whether the counterparty setting
                // actually changed is checked on save in SaveConfigData.
                Context.Add("btypeallenable", true);
                // The parameter section stays editable unless Aloneusebsys is "1".
                Context.Add("parameterenable", functionConfigEntity.Aloneusebsys != "1");
                Context.Add("isuseacsystem", functionConfigEntity.Isuseacsystem == "1");
                // The T9 option needs both an S9 version and the accounting system switched on
                // ("1").
                Context.Add("showT9", VersionInfo.IsS9Version() && functionConfigEntity.Isuseacsystem == "1");
                // Cargo space stays editable when it is off, or when iniCanModify is "0".
                Context.Add("iscargo", functionConfigEntity.MngcargoSpace == 0 || functionConfigEntity.iniCanModify == "0");
                Context.Add("isphysicalsstock", functionConfigEntity.IsPhysicalsStock == 1);
                // Entry-code controls stay enabled unless IfUseEntryCodeExt is 1.
                Context.Add("ckenabel", !(functionConfigEntity.IfUseEntryCodeExt == 1));
                // Execute returns the selected 0 or 1 flag.
                Context.Add("ifassetsinit", db.Execute(@"IF EXISTS(SELECT TOP 1 1 FROM dbo.bas_SType WHERE IfAssetsIni = 1) SELECT 1 ELSE SELECT 0", null, null, null, null) == 1);//判断固定资产的科目是否存在期初
                // S1 and S3 versions always get false. Otherwise GetStypeInitialled returns true
                // when no Sys_SType_UserConfig row with ConfigNo=1 exists.
                Context.Add("isInitial", !VersionInfo.IsS1OrS3Version() && GetStypeInitialled());//判断是否进行期初录入
                //==========================基础系统配置界面结束=========================//
                Context["journalenable"] = false;
                // GetListItems returns "value=label" pairs. The VIP entry 4 is included only when
                // VIP management is on.
                Context["ListItems"] = GetListItems();
                Context["MulStockConfigDataSource"] = new MulStockConfigDataSource(0);
                // The checked multi-stock bill types arrive as a comma list, for example "17,21",
                // or as "" when none are checked.
                Context["hBillTypes"] = getBillType();
                Context["stockCaption"] = "仓储类";
                // Product classify codes "1" and "999" add the production (100) print group. The
                // same test gates ProdcutClassify below.
                if (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999")
                {
                    // The codes 1, 2, 3, 5, 6, 20 and 100 are the same flags getPrintData passes
                    // to Web_BillPrintConfig, so each tab has its own print list.
                    Context["PrintlistItems"] = "1=销售类,2=采购类,3=仓储类,5=往来类,6=财务类,100=生产类,20=其他类";
                }
                else
                {
                    Context["PrintlistItems"] = "1=销售类,2=采购类,3=仓储类,5=往来类,6=财务类,20=其他类";
                }

                // True when no product is marked IsService = 1. It is also false when the query
                // fails, because UnUseServiceProduct returns false on error.
                Context["canmodifyservice"] = UnUseServiceProduct();
                // Two keys that differ only in case carry different rules. The first needs both
                // valid date and produce date; the second needs only valid date.
                Context["invalidGoodsForbidSaleEnabled"] = functionConfigEntity.IfUseValiddate == 1 && functionConfigEntity.IfUseProduceDate == 1 ? true : false;
                Context["invalidgoodsforbidsaleEnabled"] = functionConfigEntity.IfUseValiddate == 1;

                // True only for costing codes 3 and 0.
                Context["qBillTypes"] = functionConfigEntity.Costing == 3 || functionConfigEntity.Costing == 0;
                // Uses the same gridtype test as alltaxrateenabled, so gridtype 1 or 4 enables it.
                Context["ptypetaxpreEnabled"] = functionConfigEntity.gridtype == 1 || functionConfigEntity.gridtype == 4;
                // These three flags read the cached UserConfigSetting and PriceTrackSetting, not
                // the entity loaded above. Each needs third-party pay together with its own
                // tracking switch equal to 1.
                Context["salebtypeflagEnabled"] = UserConfigSetting.UsedThirdPartyPay && PriceTrackSetting.salepricetrack == 1;
                Context["buybtypeflagEnabled"] = UserConfigSetting.UsedThirdPartyPay && PriceTrackSetting.buypricetrack == 1;
                Context["entrustprocessingbtypeflagEnabled"] = UserConfigSetting.UsedThirdPartyPay && PriceTrackSetting.enableentrustprocessingpricetracking == 1;
                // Once third-party pay is on (1), its control is locked.
                Context["usedthirdpartypayEnabled"] = functionConfigEntity.usedthirdpartypay == 1 ? false : true;
                // The password fields are enabled only when the matching price check mode is "3".
                Context["lowpwdEnabled"] = functionConfigEntity.lowsalepricecheck == "3";
                Context["toppwdEnabled"] = functionConfigEntity.topbuypricecheck == "3";
                Context["serialnumberprintdefaultEnabled"] = functionConfigEntity.serialnumberfunction == 1 ? true : false;

                // Sent as client context alongside the Context entries. IfValidateAccount is sent
                // again further down under a capitalised key.
                AddClientContext("gridtype", functionConfigEntity.gridtype);
                AddClientContext("ifvalidateaccount", SysDataSetting.IfValidateAccount);
                // storetype 2 shows the cloud section and storetype 1 shows the server path. Any
                // other value hides both.
                Context["gjpcloudvisible"] = functionConfigEntity.storetype == 2;
                Context["serverfilepathvisible"] = functionConfigEntity.storetype == 1;
                Context["userptypebrandEnabled"] = (functionConfigEntity.userptypebrand == 1 ? false : true);
                // Loads calendar rows for today's date, formatted as yyyy-MM-dd, through the "LS"
                // mode of Gp_DealWorkCalendar.
                Context["calendarData"] = GetCalendarData(DateTime.Now.ToString("yyyy-MM-dd"));
                // Adds the print lists, the password and the exception strategy to the entity
                // dictionary under the keys removed earlier.
                Context["sysSettings"] = getPrintData(entityTips);
                // Uses the same ProdcutClassify test as the print group above. It is stored both
                // in Context and in client context.
                Context["ProdcutClassify"] = SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999";
                AddClientContext("ProdcutClassify", SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999");
                // Each list holds "id= name" pairs for the given price field names in request
                // order. Fields that the price-name service does not return are left out.
                Context["pricenamelist"] = GetSetPrice(new List<string> { "prebuyprice1", "prebuyprice2", "prebuyprice3", "prebuyprice4", "prebuyprice5", "recprice", "refercostprice", "nearbyprice", "selectzero" });
                Context["controlsalepricelist"] = GetSetPrice(new List<string> { "presaleprice1", "presaleprice2", "presaleprice3", "presaleprice4", "presaleprice5", "presaleprice6", "presaleprice7", "presaleprice8", "presaleprice9", "presaleprice10", "retailprice", "topsaleprice", "lowsaleprice", "recsaleprice" });
                Context["controlbuypricelist"] = GetSetPrice(new List<string> { "prebuyprice1", "prebuyprice2", "prebuyprice3", "prebuyprice4", "prebuyprice5", "topbuyprice", "recprice" });
                AddClientContext("IfValidateAccount", SysDataSetting.IfValidateAccount);
                // True when any process-related bill or BOM row exists. PreSaveCheck calls the
                // same method to refuse switching process management off.
                Context["CancelProcessFunction"] = doCancelProcessFunction();
                // Version flags for the client. S3ProdcutClassify combines the S3 check with the
                // same classify test used above.
                Context["S1"] = VersionInfo.IsS1Version();
                Context["S3ProdcutClassify"] = VersionInfo.IsS3Version() && (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999");
            }
        }

        /// <summary>
        /// Callable from the client and also used by Initialize, which negates its result. The
        /// query is built to produce exactly one row holding 0 or 1.
        /// </summary>
        [WebMethod]
        public bool ExistCosting_Source()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                StringBuilder sql = new StringBuilder();
                sql.Append("IF EXISTS(SELECT TOP 1 1 FROM Costing_Source) ");
                sql.Append("SELECT 1 ");
                sql.Append("ELSE SELECT 0");
                try
                {
                    object[] states = db.ExecuteFirstRowSQL(sql.ToString()).ItemArray;
                    // The cast expects the IF EXISTS result as an int. Any error is logged and
                    // read as "no rows".
                    return (int)states[0] == 1;
                }
                catch (Exception e)
                {
                    this.Logger.Log(LogLevel.Error, e.Message, e);
                    return false;
                }
            }
        }

        /// <summary>
        /// 更新调拨草稿单据是否需要调拨签收
        /// </summary>
        /// <param name="cancel"></param>
        [WebMethod]
        public void UpdateAllotInTran(bool cancel)
        {
            // The update runs on its own context with no explicit transaction.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                // The flag is inverted: cancel=true stores 0 (receipt not needed), and false
                // stores 1. Only draft bills of types 17 and 21 change.
                parameters.Add("@cancel", cancel ? 0 : 1);
                string sql = @"UPDATE dbo.Bill_StockIndex SET IsNeedAllotReceive = @cancel WHERE BillType IN (17,21) AND Draft = 1";
                // The affected-row count is discarded, and the client gets no result back.
                db.Execute(sql, parameters);
            }
        }

        /// <summary>
        /// 检测是否存在调拨在途数据
        /// </summary>
        [WebMethod]
        public bool CheckIsExistAllotInTran()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // UNION ALL of two TOP 1 probes, so there are zero to two rows. Any row means
                // stock is in transit.
                string sql = $@" SELECT TOP 1  1 FROM Main_GoodsStocks_Allot WHERE Qty > 0
                UNION ALL
                SELECT TOP 1  1 FROM Ini_Main_GoodsStocks_Allot WHERE Qty > 0";
                // Both probes are limited to one row each, so the table holds at most two rows.
                DataTable dt = db.QueryDataTable(sql, null, null, null, CommandType.Text, true);
                // A null table is treated like an empty one, so no stock counts as in transit.
                if (dt == null || dt.Rows.Count == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// 存在工序相关单据时不允许取消工序
        /// </summary>
        [WebMethod]
        public bool doCancelProcessFunction()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // IF EXISTS over a UNION ALL of seven probes: ProcedureType above 1 in three
                    // self-made product tables and the two BOM tables, plus handover bills of type
                    // 708 and dispatch bills of type 707. The lines starting with -- are SQL
                    // comments and are not run.
                    string selSql = @"IF EXISTS(
                SELECT BillNumberID FROM Bill_SelfMadeTaskBill_Product WHERE ProcedureType >1
                UNION ALL
                SELECT BillNumberID FROM Bill_SelfMadeReceiveBill_Product WHERE ProcedureType > 1
                UNION ALL
                SELECT BillNumberID FROM Bill_SelfMadeMaterialBill_Product WHERE ProcedureType > 1
                UNION ALL
                SELECT ProcedureType FROM Bas_BomIndex WHERE ProcedureType > 1
                UNION ALL
                SELECT ProcedureType FROM Bas_OrderBomIndex WHERE ProcedureType > 1
                UNION ALL
                SELECT BillNumberID FROM Bill_SelfMadeHandOverIndex WHERE BillType = 708
                UNION ALL
                SELECT BillNumberID FROM Bill_SelfMadeDispatchIndex WHERE BillType = 707
                --UNION ALL
                --SELECT BillNumberID FROM Bill_SelfMadeTicketIndex WHERE BillType = 709
                )
                 SELECT 1 AS result
                 ELSE
                 SELECT 0 AS result
                ";
                    var dr = db.SelectFirstRow(selSql);
                    // The result is read as a string, so the integer 1 is compared as "1". A query
                    // error is logged and read as "no process bills".
                    return dr.GetValue<string>("result", "0") == "1";
                }
                catch (Exception ex)
                {
                    Logger.Log(LogLevel.Error, ex.Message, ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// 获取日历数据
        /// </summary>
        /// <returns>日历数据</returns>
        [WebMethod]
        public IHashObjectList GetCalendarData(string date)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                // Runs the procedure as a select in mode "LS" with ispubDay 0. DealWorkCalendar
                // calls the same procedure as a non-query, with a mode and day flag chosen by the
                // caller.
                parameters.Add("@cmode", "LS");
                parameters.Add("@ispubDay", 0);
                parameters.Add("@mdate", date);
                return db.Select("Gp_DealWorkCalendar", parameters, commandType: CommandType.StoredProcedure);
            }
        }

        [WebMethod]
        public bool VerifyBravaDor(string CloudAccount, string CloudAccountPwd)
        {
            // The account is built only from the two arguments. GetToken fills Token through its
            // out parameter.
            BravaDorManager bravaDorManager = new BravaDorManager();
            BravaDorAccount GraspAccount = new BravaDorAccount();
            GraspAccount.CloudAccount = CloudAccount;
            GraspAccount.CloudAccountPwd = CloudAccountPwd;
            string Token;
            // A missing token returns true. As written, true means verification failed.
            bravaDorManager.GetToken(GraspAccount, out Token);
            if (string.IsNullOrEmpty(Token))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 处理工作日历为周日类
        /// </summary>
        [WebMethod]
        public void DealWorkCalendar(string mdate, int ispubDay, string cmode)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@cmode", cmode);
                parameters.Add("@ispubDay", ispubDay);
                parameters.Add("@mdate", mdate);
                // No result is returned to the caller.
                db.ExecuteNonQueryProcedure("Gp_DealWorkCalendar", parameters);
            }
        }

        /// <summary>
        /// 保存系统配置
        /// </summary>
        [WebMethod]
        public bool Save(FunctionConfigBaseEntity data, int inicanmodify)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // The data is serialized twice: once for the empty check and once for the log
                    // text.
                    Logger.Debug("系统配置（保存）：配置数据：" + (!string.IsNullOrEmpty(Newtonsoft.Json.JsonConvert.SerializeObject(data)) ? Newtonsoft.Json.JsonConvert.SerializeObject(data) : ""));
                    // The transaction is opened on this context only. Helpers such as
                    // SaveConfigData and SavePrintData create their own contexts, so whether they
                    // join this transaction depends on the factory.
                    db.BeginTransaction();
                    // Checks run before any write. A thrown check therefore only needs the
                    // rollback in the catch block, which leaves nothing half-saved from this
                    // method.
                    PreSaveCheck(data);
                    //保存系统配置
                    SaveConfigData(data, inicanmodify);
                    //保存仓储类上级库存
                    SaveConfigData(data.strStockList);
                    //销售定价策略应用
                    SaveSalePriceStrategy(data.salegrid);
                    //采购定价策略应用
                    SaveBuyPriceStrategy(data.buygrid);
                    //费用追踪
                    PriceTrackOptionsEntity SalePriceTrackOptions = mapper.Map<PriceTrackOptionsEntity>(data, new MapperconfigExpression(ex => ex.CreateAutoAttributeMaps(typeof(PriceTrackOptionsEntity))));
                    // The bool result is not read here. A missing row only stops the price-track
                    // writes, while an exception from them reaches the catch block below.
                    SavePriceTackOptions(SalePriceTrackOptions);
                    //保存数量、单价、金额等参数格式化配置
                    this.SaveDigitConfiguration(data);
                    //保存单据打印设置
                    SavePrintData(data);
                    //保存异常成本出库策略数据
                    SaveExceptionCostingStrategyData(data);
                    //保存特殊情况处理
                    AfterSave(data);
                    // Caches are cleared only after commit, so readers never load settings that
                    // might still roll back.
                    db.Commit();
                    // All five setting caches are invalidated on every successful save, whether or
                    // not their fields changed.
                    PriceTrackSetting.InvalidateCache();
                    UserConfigSetting.InvalidateCache();
                    SysDataSetting.InvalidateCache();
                    TelriDor.Web.Config.DigitConfigSetting.InvalidateCache();
                    MulStockSetting.InvalidateCache();


                    //清除成本核算法相关基础资料的缓存
                    if (data.hdCosting != data.Costing && data.Costing != 4)
                    {
                        PtypeBaseInfoSetting.RefreshAllCacheBaseInfoWrap();
                    }
                    // The user-group flag takes priority. When it is 1, only login-user limits are
                    // deleted; Tag=1 also deletes group limits; otherwise login-user limits are
                    // re-added.
                    if (data.IfUseUserGroup == 1)
                    {
                        DeleteUserGroupLimit(false);
                    }
                    else if (data.Tag == 1)
                    {
                        DeleteUserGroupLimit(true);
                    }
                    else
                    {
                        //启用人员组功能时不能要添加登录用户权限
                        updateUserLimit();
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    // Rollback is attempted only when a transaction was actually started, which
                    // matters when BeginTransaction itself throws.
                    if (db.HasBeginTransaction())
                    {
                        db.Rollback();
                    }
                    // The full exception is logged before only its message is passed on.
                    LogWrite.Exception(ex);

                    // Every failure reaches the client as a MessageException carrying only the
                    // message text, and this happens after the rollback.
                    throw new MessageException(ex.Message);
                }
            }
        }

        /// <summary>
        /// Every failure is a plain Exception whose text is a user message. Save catches it, rolls
        /// back, and forwards the text as a MessageException.
        /// </summary>
        public void PreSaveCheck(FunctionConfigBaseEntity data)
        {
            // This context is used only for reads, and no rows are written during the checks.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Turning off process management is refused while any process-related bill or BOM
                // row exists; doCancelProcessFunction returns true in that case.
                if (data.allowprocessfunction == 0 && doCancelProcessFunction() == true)
                {
                    throw new Exception("存在工序相关单据，不允许取消勾选【启用工序管理功能】配置！");
                }
                // Products whose ItemTypeid is anything other than 0 or -1 count as having a free
                // item. Any such row blocks switching free items off.
                if (data.IsFreeItem == 0)
                {
                    var ptypeSql = @"SELECT PID FROM dbo.Bas_PType WHERE ItemTypeid NOT IN (0,-1)";
                    var result = db.Select(ptypeSql);
                    if (result != null && result.Count > 0)
                    {
                        throw new Exception("商品档案中有商品有自由项，配置不能取消勾选“启用自由项”");
                    }
                }
                if (data.DoubleUnit == 0)
                {
                    // A product with more than one unit row counts as multi-unit.
                    var ptypeSql = @"SELECT PID FROM dbo.Bas_PType_Unit_Assist GROUP BY PID HAVING COUNT(*) > 1";
                    var result = db.Select(ptypeSql);
                    if (result != null && result.Count > 0)
                    {
                        throw new Exception("商品档案中有商品有多单位，配置不能取消勾选“启用多单位”");
                    }
                }
                if (data.IsForeignCurrency == 0)
                {
                    var ptypeSql = @"SELECT CID FROM dbo.Ac_Currency ";
                    var result = db.Select(ptypeSql);
                    // One currency row is allowed, since the base currency always stays. Two or
                    // more rows block turning foreign currency off.
                    if (result != null && result.Count > 1)
                    {
                        throw new Exception("已存在多币种，配置不能取消勾选“启用外币核算”");
                    }
                }
                // At least one rule is required, because a strategy row with no price rule cannot
                // be used.
                if (data.exceptioncostingstrategy.Count == 0)
                {
                    throw new Exception("异常成本出库策略至少需要一行取价规则，请确认后重试！");
                }
                // Finds price ids that appear more than once. For example, values [3,5,3] give Ids
                // ["3"].
                List<string> Ids = data.exceptioncostingstrategy.GroupBy(x => x.GetValue<string>("value")).Where(x => x.Count() > 1).Select(x => x.Key).ToList();
                // The price-name service is called even when Ids is empty. In that case the loop
                // below does nothing and no error is raised.
                IHashObjectList hashObjectList = IocInstance.Resolve<IPublicAppService>().GetPriceNameById(Ids);
                // Each duplicated price adds its setname entry, so all duplicates are reported
                // together in one message.
                string filtrate = "";
                foreach (var Id in Ids)
                {
                    // The lookup lowercases the id before matching. First throws if the price-name
                    // service returns no row for a duplicated id.
                    var data1 = hashObjectList.First(a => a["id"].ToString().ToLower() == Id);
                    filtrate += string.Format("【{0}】重复\r\n\r\n", data1["setname"].ToString());
                }

                if (filtrate != "")
                {
                    // Trim(',') has no effect here, because entries end with line breaks rather
                    // than commas.
                    filtrate = "异常成本出库策略取价规则不能重复：\r\n\r\n" + filtrate.Trim(',') + "请确认后重试！";
                    throw new Exception(filtrate);
                }
            }
        }
        /// <summary>
        /// 取消第三方支付联动
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public void CancelThird()
        {
            // Sets both the purchase and sale counterparty flags to 1 in the price-tracking
            // config. The cache is cleared after the context is disposed, so later reads of
            // PriceTrackSetting do not keep the old values.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string sql = $@"UPDATE bas_pricetrackconfig set value = 1 where name in ('buybtypeflag','salebtypeflag')";
                db.Execute(sql);
            }
            PriceTrackSetting.InvalidateCache();
        }
        /// <summary>
        /// 判断是否选中质检系统签收单据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool QcCanCancel(int type)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // type 0 checks order bills through their write-back rows, type 1 self-made task
                // products, and type 2 subcontract task products. Any other type skips the queries
                // and returns true.
                if (type == 0)
                {
                    // A row blocks cancelling when PQType is 1 or 2 and quality check is not done
                    // (IsQCDone 0 or null). ToList loads every such row only to count them.
                    var select = db.Queryable<Bill_OrderBill>().LeftJoin<Bill_OrderWriteBack>((OB, OWK) => OB.BillNumberID == OWK.Billnumberid && OB.ID == OWK.BillID && OB.BillType == OWK.Billtype)
                .Where((OB, OWK) => (OB.PQType == 1 || OB.PQType == 2) && (OWK.IsQCDone == 0 || OWK.IsQCDone == null)).ToList();
                    if (select.Count > 0)
                    {
                        return false;
                    }
                }
                else if (type == 1)
                {
                    var select = db.Queryable<Bill_SelfMadeTaskBill_Product>().Where(OB => (OB.PQType == 1 || OB.PQType == 2) && (OB.IsQCDone == 0 || OB.IsQCDone == null)).ToList();
                    if (select.Count > 0)
                    {
                        return false;
                    }
                }
                else if (type == 2)
                {
                    var select = db.Queryable<Bill_SubcontractTaskBill_Product>().Where(OB => (OB.PQType == 1 || OB.PQType == 2) && (OB.IsQCDone == 0 || OB.IsQCDone == null)).ToList();
                    if (select.Count > 0)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        [WebMethod]
        public string Mngcargospace()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                //单据明细
                string cargoSql = @"SELECT TOP 1
            a.FullName
    FROM    ( SELECT    BCT.FullName
              FROM      Ini_Main_GoodsStocks_Qty IMGSQ
                        INNER JOIN Bas_CargoType BCT ON IMGSQ.CargoID = BCT.CargoID
                                                        AND BCT.IsDefault = 0
              UNION ALL
              SELECT    BCT.FullName
              FROM      Main_GoodsStocks_Order MGO
                        INNER JOIN dbo.Bas_CargoType BCT ON MGO.CargoID = BCT.CargoID
                                                            AND BCT.IsDefault = 0
              UNION ALL
              SELECT    BCT.FullName
              FROM      Main_GoodsStocks_Draft MGD
                        INNER JOIN dbo.Bas_CargoType BCT ON MGD.CargoID = BCT.CargoID
                                                            AND BCT.IsDefault = 0
              UNION ALL
              SELECT    BCT.FullName
              FROM      ( SELECT    CargoID ,
                                    BillNumberID ,
                                    BillType
                          FROM      Bill_BuyBackBill
                          UNION ALL
                          SELECT    CargoID ,
                                    BillNumberId ,
                                    BillType
                          FROM      Bill_BuyBill
                          UNION ALL
                          SELECT    CargoID ,
                                    BillNumberID ,
                                    BillType
                          FROM      Bill_BuyGoodsExchangeBill
                          UNION ALL
                          SELECT    CargoID ,
                                    BillNumberId ,
                                    BillType
                          FROM      Bill_SaleBill
                          UNION ALL
                          SELECT    CargoID ,
                                    BillNumberID ,
                                    BillType
                          FROM      Bill_SaleBackBill
                          UNION ALL
                          SELECT    CargoID ,
                                    BillNumberId ,
                                    BillType
                          FROM      Bill_SaleGoodsExchangeBill
                          UNION ALL
                          SELECT    CargoID ,
                                    BillNumberID ,
                                    BillType
                          FROM      Bill_RetailBill
                          UNION ALL
                          SELECT    CargoID ,
                                    BillNumberID ,
                                    BillType
                          FROM      Bill_RetailBackBill
                          UNION ALL
                          SELECT    CargoID ,
                                    BillNumberID ,
                                    BillType
                          FROM      Bill_StockCheck
                          UNION ALL
                          SELECT    CargoID ,
                                    BillNumberID ,
                                    BillType
                          FROM      dbo.Bill_OtherInOutBill
                          UNION ALL
                          SELECT    CargoID ,
                                    BillNumberID ,
                                    BillType
                          FROM      Bill_StockCheck
                          UNION ALL
                          SELECT    InCargoID CargoID ,
                                    BillNumberID ,
                                    BillType
                          FROM      Bill_MoveBill
                          UNION ALL
                          SELECT    OutCargoID CargoID ,
                                    BillNumberID ,
                                    BillType
                          FROM      Bill_MoveBill
                          UNION ALL
                          SELECT    InCargoID CargoID ,
                                    BillNumberID ,
                                    BillType
                          FROM      Bill_MovebjBill
                          UNION ALL
                          SELECT    OutCargoID CargoID ,
                                    BillNumberID ,
                                    BillType
                          FROM      Bill_MovebjBill
                           UNION ALL
                          SELECT    CargoID ,
                                    BillNumberID ,
                                    BillType
                          FROM      Bill_LoseBill
                          UNION ALL
                          SELECT    CargoID ,
                                    BillNumberID ,
                                    BillType
                          FROM      Bill_OverFlowBill
                          UNION ALL
                          SELECT    CargoID ,
                                    BillNumberID ,
                                    BillType
                          FROM      Bill_VipPointExchangeBill
                          UNION ALL
                          SELECT CargoID,BillNumberID,BillType FROM Bill_SelfMadeMaterialBackBill
                          UNION ALL
                          SELECT CargoID,BillNumberID,BillType FROM Bill_SelfMadeMaterialBill
                          UNION ALL
                          SELECT CargoID,BillNumberID,BillType FROM Bill_SubcontractMaterialBackBill
                          UNION ALL
                          SELECT CargoID,BillNumberID,BillType FROM Bill_SubcontractMaterialBill
                          UNION ALL
                          SELECT CargoID,BillNumberID,BillType FROM Bill_SubcontractTaskBill
                          UNION ALL
                          SELECT CargoID,BillNumberID,BillType FROM Bill_SelfMadeReceiveBill_Product
                          UNION ALL
                          SELECT CargoID,BillNumberID,BillType FROM Bill_SubcontractReceiveBill_Product
                          UNION ALL
                          SELECT CargoID,BillNumberID,BillType FROM Bill_SubcontractBackBill_Product
                          UNION ALL
                          SELECT CargoID,BillNumberID,BillType FROM Bill_SelfMadeTaskBill	
                        ) bill
                        INNER JOIN dbo.V_BillIndexTable v ON v.BillNumberId = bill.BillNumberID
                                                            AND v.BillType = bill.BillType
                        INNER JOIN dbo.Bas_CargoType BCT ON bill.CargoID = BCT.CargoID
                                                            AND BCT.IsDefault = 0
                                                            AND v.IsIni = 0
              UNION ALL
              SELECT    BCT.FullName
              FROM      dbo.Bill_OrderBill Ord
                        INNER JOIN dbo.Bas_CargoType BCT ON BCT.CargoID = Ord.CargoID  AND BCT.IsDefault = 0
              UNION ALL
              SELECT bct.FullName FROM Bill_StockCheck sc 
			  INNER JOIN dbo.Bas_CargoType bct ON bct.CargoID = sc.CargoID AND bct.IsDefault = 0
            ) a;
            ";
                // A null row is replaced with an empty HashObject, so the GetValue call below
                // falls back to its default instead of failing.
                IHashObject cargoInfo = db.SelectFirstRow(cargoSql);

                if (cargoInfo == null)
                {
                    cargoInfo = new HashObject();
                }
                // Returns the first non-default cargo location in use, or "" when none exists. A
                // non-empty name blocks turning cargo space off.
                return cargoInfo.GetValue<string>("fullname", "");
            }
        }

        #region 系统配置打印接口
        /// <summary>
        /// Calls Web_BillPrintConfig once for each flag 1, 2, 3, 5, 6, 8, 20 and 100. The results
        /// are stored under sale, buy, stock, arap, account, repair, other and selfmade, the keys
        /// Initialize removed and CreateTable reads back on save.
        /// </summary>
        private IDictionary<string, object> getPrintData(IDictionary<string, object> dic)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Every call gets its own parameter collection with the same IsT9 and IsCP values
                // and a different flag.
                SqlDbParameters parameters = new SqlDbParameters();
                IHashObjectList result = new HashObjectList();

                //销售类单据        
                parameters.Add("IsT9", VersionInfo.IsS9Version());
                parameters.Add("IsCP", UserConfigSetting.Assets);
                parameters.Add("flag", 1);
                result = db.Select("Web_BillPrintConfig", parameters, commandType: CommandType.StoredProcedure);
                dic.Add("sale", result);

                //采购类单据
                SqlDbParameters parameters21 = new SqlDbParameters();
                parameters21.Add("IsT9", VersionInfo.IsS9Version());
                parameters21.Add("IsCP", UserConfigSetting.Assets);
                parameters21.Add("flag", 2);
                result = db.Select("Web_BillPrintConfig", parameters21, commandType: CommandType.StoredProcedure);
                dic.Add("buy", result);

                //仓储类单据
                SqlDbParameters parameters22 = new SqlDbParameters();
                parameters22.Add("IsT9", VersionInfo.IsS9Version());
                parameters22.Add("IsCP", UserConfigSetting.Assets);
                parameters22.Add("flag", 3);
                result = db.Select("Web_BillPrintConfig", parameters22, commandType: CommandType.StoredProcedure);
                dic.Add("stock", result);

                //往来类单据
                SqlDbParameters parameters2 = new SqlDbParameters();
                parameters2.Add("IsT9", VersionInfo.IsS9Version());
                parameters2.Add("IsCP", UserConfigSetting.Assets);
                parameters2.Add("flag", 5);
                result = db.Select("Web_BillPrintConfig", parameters2, commandType: CommandType.StoredProcedure);
                dic.Add("arap", result);

                //财务类单据
                SqlDbParameters parameters3 = new SqlDbParameters();
                parameters3.Add("IsT9", VersionInfo.IsS9Version());
                parameters3.Add("IsCP", UserConfigSetting.Assets);
                parameters3.Add("flag", 6);
                result = db.Select("Web_BillPrintConfig", parameters3, commandType: CommandType.StoredProcedure);
                dic.Add("account", result);

                //会员类单据
                SqlDbParameters parameters5 = new SqlDbParameters();
                parameters5.Add("IsT9", VersionInfo.IsS9Version());
                parameters5.Add("IsCP", UserConfigSetting.Assets);
                parameters5.Add("flag", 8);
                result = db.Select("Web_BillPrintConfig", parameters5, commandType: CommandType.StoredProcedure);
                dic.Add("repair", result);

                //其他类功能
                SqlDbParameters parameters20 = new SqlDbParameters();
                parameters20.Add("IsT9", VersionInfo.IsS9Version());
                parameters20.Add("IsCP", UserConfigSetting.Assets);
                parameters20.Add("flag", 20);
                result = db.Select("Web_BillPrintConfig", parameters20, commandType: CommandType.StoredProcedure);
                dic.Add("other", result);

                //生产类单据
                SqlDbParameters ParametersSelfMade = new SqlDbParameters();
                ParametersSelfMade.Add("IsT9", VersionInfo.IsS9Version());
                ParametersSelfMade.Add("IsCP", UserConfigSetting.Assets);
                ParametersSelfMade.Add("flag", 100);
                result = db.Select("Web_BillPrintConfig", ParametersSelfMade, commandType: CommandType.StoredProcedure);
                dic.Add("selfmade", result);

                // The print password goes out under "password". SavePrintData sends data.password
                // back to GP_SaveBillPrintConfig.
                dic.Add("password", getPassWord());
                // The return value is not needed, because the method adds its list to the same
                // dictionary instance.
                getExceptionCostingStrategyData(dic);

                return dic;
            }
        }

        private IDictionary<string, object> getExceptionCostingStrategyData(IDictionary<string, object> dic)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters p = new SqlDbParameters();
                IHashObjectList result = new HashObjectList();

                // These are the rows that SaveExceptionCostingStrategyData writes, returned as a
                // list for the client grid. PreSaveCheck reads each row's "value" on save.
                result = db.Select("select * from Sys_Userconfig_ExceptionCostingStrategy", p, commandType: CommandType.Text);

                dic.Add("exceptioncostingstrategy", result);

                return dic;
            }
        }

        private string getPassWord()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Reads the single fullPrintPassword config row. A missing row yields an empty
                // string.
                var result = db.SelectFirstRow("SELECT Value AS password FROM Sys_Userconfig WHERE ConfigName = 'fullPrintPassword'");
                if (result == null)
                {
                    result = new HashObject();
                }
                return result.GetValue<string>("password", "");
            }
        }

        public string getBillType()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string returnValue = "";
                // Only rows with IsChecked = 1 contribute to the list.
                string sql = "SELECT BillType FROM dbo.Sys_MulStockConfig WHERE IsChecked = 1";
                // Builds a comma list of checked bill types, for example "17,21". With no rows it
                // returns "".
                foreach (DataRow dr in db.QueryDataTable(sql).Rows)
                {
                    if (returnValue == "")
                    {
                        returnValue = dr["billtype"].ToString();
                    }
                    else
                    {
                        returnValue = returnValue + "," + dr["billtype"].ToString();
                    }
                }
                return returnValue;
            }
        }
        #endregion
        /// <summary>
        /// 生成业务类型checkboxList
        /// </summary>
        /// <returns>业务类型checkboxList</returns>
        [WebMethod]
        public string GetListItems()
        {
            StringBuilder listItemString = new StringBuilder();
            // Without VIP management the result is "0=销售类,1=采购类,2=仓储类,5=成本费用管理". With it, "4=会员类"
            // sits before entry 5.
            listItemString.Append("0=销售类,");
            listItemString.Append("1=采购类,");
            listItemString.Append("2=仓储类,");
            if (UserConfigSetting.UseVipManage)
            {
                listItemString.Append("4=会员类,");
            }
            listItemString.Append("5=成本费用管理,");
            // Always true, because the fixed entries are appended. Only the trailing comma is
            // removed.
            if (listItemString.Length > 1)
            {
                return listItemString.ToString().Substring(0, listItemString.Length - 1);
            }
            else
            {
                return "";
            }

        }

        /// <summary>
        /// 判断期初录入是否录入过
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool GetStypeInitialled()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sqlString = "SELECT COUNT(*)  FROM Sys_SType_UserConfig WHERE ConfigNo=1";
                var count = db.Execute(sqlString);
                // True when no ConfigNo=1 row exists. Execute is expected to return the COUNT
                // value here.
                return count == 0;
            }
        }
        /// <summary>
        /// 账套验证
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool ReadIfValidateAccount()
        {
            // Passes the cached setting straight through and runs no query.
            return SysDataSetting.IfValidateAccount;
        }
        /// <summary>
        /// 类别启用控制
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string ReadIniCanModify()
        {
            // Passes the cached text value straight through. Initialize compares the entity's copy
            // of this value against "1".
            return UserConfigSetting.IniCanModify;
        }

        [WebMethod]
        public bool checkGoodsStocksLockQty()
        {
            return false;
        }
        /// <summary>
        /// 检验未处理的回写待成本核算的数据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool CheckIsExistDraftAndOrder()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // True when any bill index row is an opening-balance or draft bill.
                string sql = @"IF EXISTS(
             SELECT BillNumberId FROM dbo.V_BillIndexTable WHERE IsIni = 1 OR Draft = 1)
             SELECT 1 AS result
             ELSE
             SELECT 0 AS result
            ";
                var dr = db.SelectFirstRow(sql, null, null, null, CommandType.Text, true);
                return dr.GetValue<string>("result", "0") == "1";

            }
        }

        [WebMethod]
        public bool CheckIsExistDraftAndOrderCostingBill()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The same as CheckIsExistDraftAndOrder, but excluding the listed bill types.
                string sql = @"IF EXISTS(
             SELECT BillNumberId FROM dbo.V_BillIndexTable WHERE (IsIni = 1 OR Draft = 1) AND BILLTYPE NOT IN (116,115,128,129,130,131,189,190,4,66,450,36,158,77,93,159
                ,181
                ,312
                ,204
                ,700
                ,701
                ,708
                ,709
                ,707
                ,800
                ,801
                ))
             SELECT 1 AS result
             ELSE
             SELECT 0 AS result
            ";
                // Reads the single 0/1 row the same way as CheckIsExistDraftAndOrder.
                var dr = db.SelectFirstRow(sql, null, null, null, CommandType.Text, true);
                return dr.GetValue<string>("result", "0") == "1";

            }
        }

        /// <summary>
        /// 检测保本保利价格审核
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool existBill_AdjustPriceIndex()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Looks for adjust-price bills of AdjustType 1 or 2 that are neither red-worded
                // nor draft. The flag is read as bool, with false as the default.
                string sql = @"IF EXISTS(
            select top 1 1 from  Bill_AdjustPriceIndex where (AdjustType =1 or AdjustType =2 ) and redword=0 and draft=0)
             SELECT 1 AS result
             ELSE
             SELECT 0 AS result
            ";
                var dr = db.SelectFirstRow(sql, null, null, null, CommandType.Text, true);

                return dr.GetValue<bool>("result", false);
            }
        }
        /// <summary>
        /// 成本修改同步到商品档案中
        /// </summary>
        [WebMethod]
        public void ChangeCostPrice()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // For each product, the plain average of CostPrice over its rows with a non-empty
                // ProduceDate is written to every row of that product. For example, dated rows of
                // 10 and 20 set all of that PID's rows, undated ones included, to 15. Products
                // with no dated rows are not matched by the inner join and keep their prices.
                string sql = @"  UPDATE Main_GoodsStocks_Qty SET CostPrice = P.price FROM Main_GoodsStocks_Qty M
            INNER JOIN (SELECT  SUM(CostPrice)/COUNT(*) AS price,pid FROM dbo.Main_GoodsStocks_Qty
            WHERE  ISNULL(ProduceDate, '') <> ''
            GROUP BY PID) P ON P.PID = M.PID";
                db.Execute(sql);
            }
        }
        /// <summary>
        /// 检测库存为负数或不存在的数据
        /// </summary>
        [WebMethod]
        public bool GetGoodsStocksTotal()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // True when any opening stock has a negative cost total or any opening quantity
                // row is negative.
                string sql = @"IF EXISTS(SELECT TOP 1 1 FROM Ini_Main_GoodsStocks WHERE CostTotal<0) OR EXISTS(SELECT TOP 1 1 FROM Ini_Main_GoodsStocks_Qty WHERE Qty<0)
SELECT 1 AS result
ELSE
SELECT 0 AS result";
                var dr = db.SelectFirstRow(sql, null, null, null, CommandType.Text, true);
                return dr.GetValue<string>("result", "0") == "1";
            }

        }
        /// <summary>
        /// 设置科目应收应付
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public object[] StypeSaleralation()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {

                // Position 0 holds the bool verdict and position 1 holds the message. The verdict
                // starts as true with an empty message.
                object[] result = new object[2];
                bool ifuse = true;
                string errorMsg = string.Empty;
                //存在不符合的依附关系
                var strTempSql = @"SELECT TOP 1
                                                                1
                                                        FROM    Main_SType_InnerARTotal A
                                                        WHERE   NOT EXISTS(SELECT 1
                                                                             FROM   dbo.Bas_SType B
                                                                             WHERE(A.SID = B.SID
                                                                                      AND A.SID2 = B.VerifyID
                                                                                    )
                                                                                    OR(A.SID = B.VerifyID
                                                                                         AND A.SID2 = B.TypeId
                                                                                       )); ";
                var strTemp = db.Execute(strTempSql);
                // Execute's result is compared as text "1". Execute returns the TOP 1 probe value.
                if (strTemp != null && strTemp.ToString().Equals("1"))
                {
                    ifuse = false;
                    errorMsg = "期初内部应收不符合启用条件，请先进行调整！";
                }
                //以应收2102结算科目的其他收入单 
                var otherInComeSql = @" 
                                                           SELECT TOP 1
                                                                    1
                                                           FROM     ( SELECT DISTINCT
                                                                                b.SID ,
                                                                                a.AID AS stypeid2
                                                                      FROM      dbo.Bill_CredenceIndex b
                                                                                JOIN Bill_AccountCredence a ON b.BillNumberId = a.BillNumberID
                                                                                          AND a.AID = 28
                                                                      WHERE     b.BillType = 159
                                                                                AND a.Draft = 1
                                                                    ) A
                                                           WHERE    NOT EXISTS ( SELECT 1
                                                                                 FROM   dbo.Bas_SType B
                                                                                 WHERE  ( A.SID = B.TypeId
                                                                                          AND A.STypeID2 = B.VerifyID
                                                                                        )
                                                                                        OR ( A.SID = B.VerifyID
                                                                                          AND A.STypeID2 = B.TypeId
                                                                                          ) );
                                                                                    ";
                var otherInComeSqlTemp = db.Execute(otherInComeSql);
                if (otherInComeSqlTemp != null && otherInComeSqlTemp.ToString().Equals("1"))
                {
                    ifuse = false;
                    // If both checks fail, this message replaces the one set above.
                    errorMsg = "存在单据不符合此规则，请先进行调整！";
                }
                result[0] = ifuse;
                result[1] = errorMsg;
                return result;
            }
        }

        [WebMethod]
        public bool GetGoodsStocksData()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // True when any opening stock row carries a produce date or a valid date.
                string sql = @"SELECT COUNT(*) as result FROM Ini_Main_GoodsStocks_Qty WHERE ISNULL(ProduceDate,'')<>'' OR ISNULL(ValidDate,'')<>''";
                bool flag = db.SelectFirstRow(sql, null, null, null, CommandType.Text, true).GetValue<int>("result", 0) > 0;
                return flag;
            }
        }

        /// <summary>
        /// 是否存在异常费用
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool isexpensetoarenabled()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Counts type-36 fund bills that are either posted non-opening bills or opening
                // bills, where the bill's unit or its dealing unit is a client. The method returns
                // true only when that count is 0.
                var sql = @"select count(f.BillNumberId) from (SELECT a.BillNumberId,a.DealBID,a.BID,a.BillType ,a.IsIni FROM Bill_FundIndex a
                                 --UNION ALL SELECT BillnumberID, FeeBID, FeeBID, BillType FROM Bill_FeeAccount
                                  where (a.IsIni=0 and a.Draft=0) or (a.IsIni=1)  ) f 
                                   join Bas_BType b on f.BID = b.BID join Bas_BType t on f.DealBID = t.BID
                                    where f.BillType IN (36)  and(b.IsClient = 1 or t.IsClient = 1)";
                return db.ExecuteScalar<int>(sql) == 0;
            }
        }

        /// <summary>
        /// 添加启用批次效期设置
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool GetGoodsStocksDataNoValidate()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Unlike GetGoodsStocksData, any opening stock row counts here, with or without
                // dates.
                string sql = @"SELECT COUNT(*) as result FROM Ini_Main_GoodsStocks_Qty";
                bool flag = db.SelectFirstRow(sql, null, null, null, CommandType.Text, true).GetValue<int>("result", 0) > 0;
                return flag;
            }
        }

        /// <summary>
        /// 检测是否可以取消启用
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public int GetCancelCheckLimit(int flag)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("flag", flag);
                // The procedure's return value is passed to the client unchanged.
                int returnValue = db.ExecuteReturnValueProcedure("Gp_GetCancelCheckLimit", parameters);
                return returnValue;
            }
        }

        /// <summary>
        /// 检测是否填入反单位
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public object doCountFundAccountResult()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {

                IHashObject parameters = new HashObject();
                // The procedure is called with type 1 and an empty bill number, and its result
                // object is returned as is.
                parameters["type"] = 1;
                parameters["billnumberid"] = "";

                object returnObj = db.Execute("Web_GetFundAccountIsRed", parameters);
                return returnObj;
            }
        }

        /// <summary>
        /// 是否含有收付款单和存量资产
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool IfHasTellerData()
        {

            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Any of three probes makes this true: checked, non-red-worded type-310 bills,
                // non-initial journal details, or non-initial bank statement details.
                string sql = @"IF EXISTS(SELECT TOP 1 1 FROM dbo.BillIndex WHERE BillType = 310 AND RedWord = 0 AND ifcheck='t') ";
                sql += "OR EXISTS(SELECT TOP 1 1 FROM dbo.Te_Journal_Detail WHERE IsInit = 0) ";
                sql += "OR EXISTS(SELECT TOP 1 1 FROM dbo.Te_BankStatementDetail WHERE IsInit = 0) ";
                sql += "SELECT 1 AS result ELSE SELECT 0 AS result ";
                return db.SelectFirstRow(sql).GetValue<int>("result") == 1;
            }
        }
        /// <summary>
        /// 是否链接财务
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool IfConnectAc()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string sql = @" IF EXISTS(SELECT TOP 1 1 FROM dbo.Te_StartPeriod WHERE IsConnect = 1) SELECT 1 as result ";
                sql += " ELSE SELECT 0 as result ";
                // The return is inverted: true means no period is connected.
                return db.SelectFirstRow(sql).GetValue<int>("result") == 0;
            }
        }
        [WebMethod]
        public bool DeletePhysicalsStockData()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // A failure is logged and reported as false instead of being thrown to the
                    // client.
                    db.ExecuteNonQueryProcedure("Gp_DeleteFactStockData");
                    return true;
                }
                catch (Exception ex)
                {
                    LogWrite.Exception(ex);
                    return false;
                }
            }
        }
        /// <summary>
        /// 检测是否切换了数量，金额等物理列
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public IHashObject CheckIsChangeDigit()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The result starts as success with an empty message. If the procedure throws, the
                // result is flipped to false and carries the error text.
                var result = new HashObject();
                result["result"] = true;
                result["msg"] = string.Empty;
                try
                {
                    db.ExecuteNonQueryProcedure("CheckIsChangeDigit");
                }
                catch (Exception ex)
                {
                    result["result"] = false;
                    result["msg"] = ex.Message;
                    return result;
                }
                return result;
            }
        }

        /// <summary>
        /// 是否存在作价数据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool IsNotExistsAppraisalInfo()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Counts non-red-worded bills of types 400 to 403, receipts of types 404 and 405,
                // and type-57 bills with AdPriceType 2. True means none exist.
                var sql = @"SELECT COUNT(1)
                                FROM
                                (
	                                SELECT 1 AS A FROM dbo.BillIndex WHERE BillType IN(400,401,402,403) AND RedWord = 0
	                                UNION ALL
	                                SELECT 1 FROM dbo.ReceiptBillIndex WHERE BillType IN(404,405) AND RedWord = 0
	                                UNION ALL
	                                SELECT 1 FROM dbo.BillIndex WHERE BillType = 57 AND AdPriceType = 2 AND RedWord = 0
                                ) AS A";
                return Convert.ToInt32(db.Execute(sql)) == 0 ? true : false;
            }
        }
        [WebMethod]
        public void DeleteAppraisalBill()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The procedure's return value is discarded.
                db.ExecuteReturnValueProcedure("Gp_DeleteAppraisalBill");
            }
        }
        /// <summary>
        /// 检测科目是否被使用过
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool GetAccountStypeIsUse()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The probe yields 1 when a used account-period row exists. The method returns
                // true only when Execute gives back 1.
                string sql = @"SELECT TOP 1 1 FROM Ac_AccountsPeroid_Stype WHERE IsUse=1";
                return db.Execute(sql) == 1;
            }
        }
        /// <summary>
        /// 检测固定资产是否有数据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool GetAssetsCardsCount()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Execute returns the selected 0 or 1, so true means at least one asset card
                // exists.
                string sql = @"IF EXISTS(SELECT TOP 1 1 FROM Ac_AssetsCards) SELECT 1 ELSE SELECT 0";
                return db.Execute(sql) == 1;
            }
        }
        [WebMethod]
        public bool UpdateAccountsPeroid(int value)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@Value", value);
                    // When @Value is 1, the current and start period fields are first reset from
                    // SType_UserConfig. The SysData 'assets' value is then written for any value.
                    // Failures are logged and returned as false.
                    string sql = @"if(@Value=1)
	BEGIN
		UPDATE Ac_AccountsPeroid_Stype
		SET
			SFYear=S.SFYear,
			FYear=S.SFYear,
			SFPeriod=S.SFPeriod,
			FPeriod=S.SFPeriod
		FROM Ac_AccountsPeroid_Stype P
		INNER JOIN SType_UserConfig S ON S.StypeId=P.Stypeid
	END
UPDATE SysData SET SubValue=@Value WHERE SubName='assets'";
                    db.Execute(sql, parameters);
                    return true;
                }
                catch (Exception ex)
                {
                    LogWrite.Exception(ex);
                    return false;
                }
            }
        }
        /// <summary>
        /// 科目期初会计期间是否一致
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool isStypePeriodIdentical()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                StringBuilder sql = new StringBuilder();
                sql.Append(" SELECT COUNT(*) ");
                sql.Append(" FROM ");
                sql.Append(" ( ");
                sql.Append(" SELECT DISTINCT ISNULL(T2.FYear,(SELECT SubValue FROM dbo.sysdata WHERE SubName ='fyear') ) AS Fyear,ISNULL(T2.FPeriod, (SELECT SubValue FROM dbo.sysdata WHERE SubName ='FPeriod') ) AS Fperiod ");
                sql.Append(" FROM dbo.SType T1  ");
                sql.Append(" LEFT JOIN dbo.Ac_AccountsPeroid_Stype T2 ON T1.TypeId = T2.Stypeid  ");
                sql.Append(" WHERE T1.IsSelfVerify = 1 AND T1.TypeId <> '00000' AND T1.sonnum = 0");
                sql.Append(" )T ");
                // Exactly one distinct year/period pair means all self-verifying leaf accounts
                // share one period. Accounts with no period row fall back to the sysdata values.
                return db.Execute(sql.ToString()) == 1;
            }
        }
        /// <summary>
        /// 不启用独立会计且有存量资产时切换账套 存量资产不会删除链接财务成功时续用历史科目
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool IsExistsGDZCInit()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Sums Total00 for the current account set over leaf items under the given code
                // prefix. ISNULL turns no rows into 0, so the result is false.
                string sqlString = @"SELECT ISNULL(SUM(Total00),0) AS Total00 FROM dbo.AType_Total WHERE STypeId = @StypeID AND ATypeID IN(SELECT nId FROM Ac_Items WHERE nTypeId LIKE '0000100002%' AND SonNum=0)";
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@StypeID", UserInfoSetting.StypeID);
                var result = Convert.ToInt32(db.Execute(sqlString, parameters));
                return (result > 0 ? true : false);
            }
        }
        /// <summary>
        /// 当前账套是否初始化过
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool isStypeInit()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // True when any account config row has Value 0, or when the table is empty.
                string sqlString = @"IF EXISTS(SELECT TOP 1 1 FROM dbo.SType_UserConfig WHERE Value = 0) ";
                sqlString += " OR NOT EXISTS(SELECT TOP 1 1 FROM dbo.SType_UserConfig) SELECT 1 ELSE SELECT 0";
                return db.Execute(sqlString) == 1;
            }
        }
        /// <summary>
        /// 删除类别基础资料和初始数据
        /// </summary>
        /// <param name="flag">0 类别基础资料 1 启用批号效期管理2启用商品自定义</param>
        /// <returns></returns>
        [WebMethod]
        public bool deleteInitData(int flag)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                IHashObject parameters = new HashObject();
                parameters["flag"] = flag;
                // The flag values are listed in the parameter notes. The result is true when the
                // non-query call reports a non-zero count.
                var result = db.ExecuteNonQueryProcedure("GP_Switch_DeleteInitData", parameters) != 0;
                return result;
            }
        }
        [WebMethod]
        public IHashObjectList AssetsChangeCheck()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                IHashObjectList result = new HashObjectList();
                // ExecuteProcedureEx returns an array of result tables, and the branch below
                // depends on how many come back.
                var dataSet = db.ExecuteProcedureEx("Web_AssetsChangeCheck", null);
                IHashObject i1 = new HashObject();
                // With one result set only the message is returned. Otherwise three sets are
                // expected: a summary row, then two detail tables.
                if (dataSet.Length < 2)
                {
                    // Expects the first table to hold at least one row. Only its first cell is
                    // sent back, as "info".
                    i1["info"] = dataSet[0].Rows[0][0];
                    result.Add(i1);
                }
                else
                {
                    // The summary columns are read by position 0 to 4, so the procedure's column
                    // order must stay fixed.
                    var dr = dataSet[0].Rows[0];
                    i1["info"] = dr[0];
                    i1["sfullname"] = dr[1];
                    i1["itemtotal"] = dr[2];
                    i1["atypetotal"] = dr[3];
                    i1["depatypetotal"] = dr[4];
                    result.Add(i1);

                    // The two detail tables go into a second list item under "table" and "table1".
                    // The client therefore receives one item, or two.
                    IHashObject hashObjecttable = new HashObject();
                    var list = new HashObjectList();
                    foreach (DataRow row in dataSet[1].Rows)
                    {
                        IHashObject item = new HashObject();
                        item["ausercode"] = row[0];
                        item["atotal"] = row[1];
                        list.Add(item);
                    }
                    hashObjecttable["table"] = list;
                    var list1 = new HashObjectList();
                    foreach (DataRow row in dataSet[2].Rows)
                    {
                        IHashObject item = new HashObject();
                        item["dusercode"] = row[0];
                        item["dtotal"] = row[1];
                        list1.Add(item);
                    }
                    hashObjecttable["table1"] = list1;
                    result.Add(hashObjecttable);

                }

                return result;
            }
        }
        [WebMethod]
        public void UpdateSysDataAssets(int type)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Period fields are reset from account config only when enabling assets without
                // the accounting system and from an off state.
                if (!UserConfigSetting.isuseacsystem && UserConfigSetting.Assets == 0 && type == 1)
                {
                    db.Execute(@"UPDATE Ac_AccountsPeroid_Stype
			SET
				SFYear=S.SFYear,
				FYear=S.SFYear,
				SFPeriod=S.SFPeriod,
				FPeriod=S.SFPeriod
			FROM Ac_AccountsPeroid_Stype P
			INNER JOIN SType_UserConfig S ON S.StypeId=P.Stypeid");
                }
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@type", type);
                // The SQL names @Type while the parameter is @type. This relies on SQL Server
                // parameter names not being case-sensitive.
                db.Execute(@"UPDATE SysData SET SubValue=@Type WHERE SubName='assets'", parameters);
            }
        }

        [WebMethod]
        public bool DoBtypeAll()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The scalar from GP_CheckBtype is narrowed to Int16, and only the value 1 counts
                // as true.
                var flag = Convert.ToInt16(db.ExecuteScalar<int>(@"GP_CheckBtype", commandType: CommandType.StoredProcedure));
                return flag == 1;
            }
        }
        private bool UnUseServiceProduct()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                StringBuilder sql = new StringBuilder();
                // The 0/1 values are swapped compared with ExistCosting_Source, so an error return
                // of false reads as "cannot change".
                sql.Append("IF EXISTS(SELECT TOP 1 1 FROM dbo.Bas_PType WHERE IsService = 1) ");
                sql.Append("SELECT 0 ");
                sql.Append("ELSE SELECT 1");
                try
                {
                    object[] states = db.ExecuteFirstRowSQL(sql.ToString()).ItemArray;
                    // The result is inverted: 1 means no service products exist, so the service
                    // setting can change.
                    return (int)states[0] == 1;
                }
                catch (Exception e)
                {
                    this.Logger.Log(LogLevel.Error, e.Message, e);
                    return false;
                }
            }
        }
        #region 更新用户权限
        /// <summary>
        /// 更新用户权限
        /// </summary>
        private void updateUserLimit()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The procedure name is passed to Execute as the statement text. Save reaches this
                // only when neither the user-group flag nor Tag is 1.
                db.Execute(@"Sys_AddLoginUserLimit");
            }
        }

        #endregion
        /// <summary>
        /// 保存 打印配置
        /// </summary>
        public void SavePrintData(FunctionConfigBaseEntity data)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                //创建表
                DataTable dt = new DataTable();
                this.CreateTable(dt, data);

                SqlDbParameters p = new SqlDbParameters();
                p.Add("@password", data.password);
                p.Add("@details", dt);
                db.ExecuteNonQueryProcedure("GP_SaveBillPrintConfig", p);
            }
        }

        /// <summary>
        /// 创建Datatable
        /// </summary>
        private void CreateTable(DataTable dt, FunctionConfigBaseEntity data)
        {
            // Eight int columns, one for each field copied from a print-setting row.
            dt.Columns.Add("billtypes", typeof(int));
            dt.Columns.Add("billtype", typeof(int));
            dt.Columns.Add("addstate", typeof(int));
            dt.Columns.Add("savestate", typeof(int));
            dt.Columns.Add("passstate", typeof(int));
            dt.Columns.Add("savealert", typeof(int));
            dt.Columns.Add("passalert", typeof(int));
            dt.Columns.Add("printnum", typeof(int));
            //创建Datatable行
            var ConfigArr = new string[] { "sale", "buy", "stock", "arap", "account", "repair", "other", "selfmade" };
            IDictionary<string, object> data1 = new Dictionary<string, object>();
            data1.Add("sale", data.sale);
            data1.Add("buy", data.buy);
            data1.Add("stock", data.stock);
            data1.Add("arap", data.arap);
            data1.Add("account", data.account);
            data1.Add("repair", data.repair);
            data1.Add("other", data.other);
            data1.Add("selfmade", data.selfmade);
            // Rows are added in the fixed ConfigArr order. Each list must hold hash objects; a
            // null list throws at the foreach.
            foreach (var Config in ConfigArr)
                foreach (IHashObject item in data1[Config] as IList)
                {
                    var dr = dt.NewRow();
                    //赋值
                    dr["billtypes"] = item["billtypes"];
                    dr["billtype"] = item["billtype"];
                    dr["addstate"] = item["addstate"];
                    dr["savestate"] = item["savestate"];
                    dr["passstate"] = item["passstate"];
                    dr["savealert"] = item["savealert"];
                    dr["passalert"] = item["passalert"];
                    // A missing print count is stored as 0. The other columns are copied as sent.
                    dr["printnum"] = item.GetValue<int>("printnum", 0);
                    dt.Rows.Add(dr);
                }
        }

        /// <summary>
        /// 保存异常成本核算策略 数据
        /// </summary>
        public void SaveExceptionCostingStrategyData(FunctionConfigBaseEntity data)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The strategy is fully replaced. Rows are deleted, then re-inserted in the order
                // sent.
                string sql = $@"
                    DELETE FROM Sys_Userconfig_ExceptionCostingStrategy";
                // Old rows are deleted before the inserts. PreSaveCheck has already refused an
                // empty list, so at least one insert follows.
                db.Execute(sql);
                var Index = 1;
                foreach (var item in data.exceptioncostingstrategy)
                {
                    SqlDbParameters p = new SqlDbParameters();
                    // Each insert copies FiledName and Id from Bas_PriceNameSet. A value with no
                    // matching Id inserts nothing, but Index still grows. For example, values 3,
                    // 99, 5 with no Id 99 store ShowOrder 1 and 3.
                    p.Add("@Value", item.GetValue<int>("value"));
                    p.Add("@ShowOrder", Index);

                    sql = $@"
                    INSERT INTO Sys_Userconfig_ExceptionCostingStrategy(ShowOrder,PriceName, Value)
                    SELECT @ShowOrder,FiledName,Id FROM Bas_PriceNameSet WHERE Id = @Value";
                    db.Execute(sql, p);
                    Index++;
                }
            }
        }
        /// <summary>
        /// Passes the comma list of checked bill types to Qp_DealMulStockConfig. The message in the
        /// wrapped exception includes the full text of the original exception. Save does not use
        /// the returned value.
        /// </summary>
        private int SaveConfigData(string billtypes)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters p = new SqlDbParameters();
                var i = 0;
                try
                {
                    p.Add("@billtypes", billtypes);
                    i = db.ExecuteReturnValueProcedure("Qp_DealMulStockConfig", p);
                }
                catch (Exception ex)
                {
                    throw new Exception("执行保存算法失败！" + ex);
                }
                return i;
            }
        }
        /// <summary>
        /// 绑定模型值
        /// </summary>
        /// <typeparam name="T1"></typeparam>
        /// <typeparam name="T2"></typeparam>
        /// <param name="model1"></param>
        /// <param name="model2"></param>
        /// <returns></returns>
        protected static T1 BindModelValue<T1, T2>(T1 model1, T2 model2) where T1 : class where T2 : class
        {

            // Copies each public property of model2 onto a same-named property of model1, skipping
            // Id. Names missing on T1 are skipped through ?., and a type mismatch makes SetValue
            // throw.
            var o1Type = model1.GetType();
            var o2Type = model2.GetType();
            var model2Properties = o2Type.GetProperties();
            var notFill = new List<string> { "Id" };
            foreach (var prop in model2Properties)
            {
                if (!notFill.Contains(prop.Name))
                {
                    o1Type.GetProperty(prop.Name)?.SetValue(model1, prop.GetValue(model2));
                }
            }
            return model1;
        }

        /// <summary>
        /// 保存费用追踪
        /// </summary>
        /// <param name="PriceTrackOptions">需要保存的数据</param>
        /// <returns></returns>
        public bool SavePriceTackOptions(PriceTrackOptionsEntity PriceTrackOptions)
        {
            //取参数实例所有属性
            var propertyinfoArray = PriceTrackOptions.GetType().GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            //判断
            if (propertyinfoArray.Length == 0)
            {
                return false;
            }
            //使用一个事物保存全部数据
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                // Runs in its own transaction, separate from the one opened in Save.
                var trans = db.BeginTransaction();
                foreach (var property in propertyinfoArray)
                {
                    try
                    {
                        //属性名称
                        var name = property.Name;
                        //属性值
                        var value = property.GetValue(PriceTrackOptions);
                        // Each property name must equal a Name already present in
                        // Bas_PriceTrackConfig, because this statement only updates existing rows.
                        var sql = "UPDATE Bas_PriceTrackConfig SET Value = @Value WHERE Name = @Name";
                        // The same parameter collection is reused on each pass, and @Name and
                        // @Value are added again each time.
                        parameters.Add("@Name", name);
                        parameters.Add("@Value", value);
                        var row = db.Execute(sql, parameters, transaction: trans);
                        // A zero row count means no config row has that name. The save stops and
                        // returns false rather than inserting a row.
                        if (row <= 0)
                        {
                            db.Rollback();
                            return false;
                        }
                    }
                    catch
                    {
                        db.Rollback();
                        throw;
                    }
                }
                // Commit is called once, after every property is written.
                db.Commit();
                return true;
            }
        }

        /// <summary>
        /// 保存销售定价策略
        /// </summary>
        /// <param name="datalist">需要保存的数据</param>
        /// <returns></returns>
        private int SaveSalePriceStrategy(List<PriceStrategyConfigEntity> datalist)
        {
            string sql = "";
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@ProductVersion", VersionInfo.ProductTag.ToString());
            // Only the first row's IsSys flag decides whether user rows are deleted. An empty list
            // throws here before any SQL is built.
            if (!datalist[0].IsSys)
            {
                // System rows (IsSys=1) are never deleted. Inserted rows are always IsSys=0.
                sql += " delete from Bas_PriceRules_Config where ProductVersion=@ProductVersion and UseType=1 and IsSys=0 ";
            }
            // The suffix starts at 0, and the parameter names and the SQL text use the same index.
            var index = 0;
            foreach (var item in datalist)
            {
                // Each row gets parameters with an index suffix, so one batch can carry every row.
                // For example, three rows use @PriorityOrder0..2 and @PriceType0..2.
                sql += " insert into Bas_PriceRules_Config (ProductVersion,UseType,PriorityOrder,PriceType,IsSys) VALUES(@ProductVersion,1,@PriorityOrder"
                 + index + ",@PriceType" + index + ",0) ";
                parameters.Add("@PriorityOrder" + index, item.PriorityOrder);
                parameters.Add("@PriceType" + index, item.PriceType);
                index++;
            }
            //使用一个事物保存全部数据
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return db.Execute(sql, parameters);
            }
        }

        /// <summary>
        /// 保存采购定价策略
        /// </summary>
        /// <param name="datalist">需要保存的数据</param>
        /// <returns></returns>
        private int SaveBuyPriceStrategy(List<PriceStrategyConfigEntity> datalist)
        {
            string sql = "";
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@ProductVersion", VersionInfo.ProductTag.ToString());
            // This mirrors SaveSalePriceStrategy with UseType=2 for purchases. An empty list
            // throws here.
            if (!datalist[0].IsSys)
            {
                sql += " delete from Bas_PriceRules_Config where ProductVersion=@ProductVersion and UseType=2 and IsSys=0 ";
            }
            var index = 0;
            foreach (var item in datalist)
            {
                // Uses indexed parameter names, as in the sale version, so all inserts run as one
                // batch.
                sql += " insert into Bas_PriceRules_Config (ProductVersion,UseType,PriorityOrder,PriceType,IsSys) VALUES(@ProductVersion,2,@PriorityOrder"
                 + index + ",@PriceType" + index + ",0) ";
                parameters.Add("@PriorityOrder" + index, item.PriorityOrder);
                parameters.Add("@PriceType" + index, item.PriceType);
                index++;
            }
            //使用一个事物保存全部数据
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return db.Execute(sql, parameters);
            }
        }

        /// <summary>
        /// 保存特色处理
        /// </summary>
        private void AfterSave(FunctionConfigBaseEntity data)
        {
            #region 1.序列号管理

            // Any SerialRelation other than 1 is treated as 2. Clearing happens only when this
            // differs from the state the page loaded with.
            int SerialRelation = data.SerialRelation == 1 ? 1 : 2;
            //启用序列号之间的关系才能保存成功
            if (SerialRelation != data.checkSerialRelationState)
            {
                // SerialRelation was mapped to 1 or 2 just above, so exactly one of these two
                // cases runs when the state changed.
                switch (SerialRelation)
                {
                    case 1:
                        //清空序列号期初信息
                        ClearSerialInitInfo();
                        break;
                    case 2:
                        //清空序列号之间的关系
                        ClearSerialRelation();
                        break;
                }
            }

            if (data.MngLendSerial == 1 && data.SerialRelation == 1)
            {
                ClearInitLendSerial();
            }
            // When serial relations are on, the initial serial dates are trimmed to match the
            // selected costing code and date options.
            if (data.SerialRelation == 1)
            {
                // The keys built here are the ones ChangeCostAlgorithm reads. Costing travels as a
                // string and is converted back with Convert.ToInt32.
                IHashObject costingType = new HashObject();
                costingType["costing"] = data.Costing.ToString();
                costingType["ifuseproducedate"] = data.IfUseProduceDate == 1;
                costingType["ifusegoodsnumber"] = data.IfUseGoodsNumber == 1;
                costingType["ifusevaliddate"] = data.IfUseValiddate == 1;
                ChangeCostAlgorithm(costingType);
            }

            #endregion
            #region 清空商品“数量/时间物理列参数”
            // Turning goods numbers off resets IfUseGoodsNum on every product, including the root
            // row.
            if (data.IfUseGoodsNumber == 0)
            {
                ClearPtypeUseGoodsNum();
            }
            #endregion

            //启用效期维度
            if (data.ifDoCacelValidDate == 1)
            {
                // Voids the active promotion rules of style 2 and queues each voided rule for its
                // accounts through PosIsUpdateData.
                InvaildAllBuyIndateData();
            }

        }

        /// <summary>
        /// 保存数量，金额单价等数字格式
        /// </summary>
        /// <param name="data"></param>
        private void SaveDigitConfiguration(FunctionConfigBaseEntity data)
        {
            // Eight number-format rows, itemId 1 to 8. Each takes its digits and format from
            // matching pairs of entity properties.
            var items = new List<DigitConfiguration>();
            items.Add(new DigitConfiguration() { itemId = 1, columnName = "qty", decimalDigit = data.Qty, NumberFormat = data.QtyNumberFormat });
            items.Add(new DigitConfiguration() { itemId = 2, columnName = "price", decimalDigit = data.Price, NumberFormat = data.PriceNumberFormat });
            items.Add(new DigitConfiguration() { itemId = 3, columnName = "total", decimalDigit = data.Total, NumberFormat = data.TotalNumberFormat });
            items.Add(new DigitConfiguration() { itemId = 4, columnName = "discount", decimalDigit = data.Discount, NumberFormat = data.DiscountNumberFormat });
            items.Add(new DigitConfiguration() { itemId = 5, columnName = "tax", decimalDigit = data.Tax, NumberFormat = data.TaxNumberFormat });
            items.Add(new DigitConfiguration() { itemId = 6, columnName = "exchangeRate", decimalDigit = data.ExchangeRate, NumberFormat = data.ExchangeRateNumberFormat });
            items.Add(new DigitConfiguration() { itemId = 7, columnName = "percentage", decimalDigit = data.Percentage, NumberFormat = data.PercentageNumberFormat });
            items.Add(new DigitConfiguration() { itemId = 8, columnName = "translateRate", decimalDigit = data.TranslateRate, NumberFormat = data.TranslateRateNumberFormat });
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {

                foreach (var item in items)
                {
                    SqlDbParameters p = new SqlDbParameters();
                    p.Add("@itemId", item.itemId);
                    p.Add("@columnName", item.columnName);
                    p.Add("@DecimalDigit", item.decimalDigit);
                    p.Add("@NumberFormat", item.NumberFormat);
                    // Rows are matched by columnName, and itemId is not used in the WHERE clause.
                    // The names must match the existing rows, or that format is not saved.
                    db.Execute("UPDATE Sys_DigitConfiguration SET DecimalDigit=@DecimalDigit,NumberFormat=@NumberFormat WHERE columnName=@columnName", p);
                }
                //更改参数格式调整库存数量格式
                db.ExecuteNonQueryProcedure("ChangeDigitUpdateBasicData");
            }
        }
        /// <summary>
        /// 保存系统配置到当前数据库
        /// </summary>
        private void SaveConfigData(FunctionConfigBaseEntity data, int inicanmodify)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                //检查往来单位参数是否有变化，需要清除选择器文件和配置缓存
                IHashObject checkEntity = db.SelectFirstRow("select Value from dbo.Sys_Userconfig where ConfigName='btypeall'");
                // A missing btypeall row is treated as a change, so selector folders and the
                // config cache are cleared in that case too.
                if ((checkEntity == null) || (data.BTypeAll != checkEntity.GetValue<int>("value")))
                {
                    // Walks the whole application folder and deletes every directory whose path
                    // contains "selector_". These appear to be generated selector files, rebuilt
                    // after the counterparty setting changes.
                    Test(AppDomain.CurrentDomain.BaseDirectory, "selector_");
                    Settings.ClearConfigCache();
                }

                //取消启用系统配置采购类-保存仓储类参数，仓库设置保存成功后再自动更新单据上的上级仓储
                if (data.MngcargoSpace == 0 && data.Flag == 1)
                {
                    // Runs only when cargo space is off and Flag is 1.
                    db.ExecuteNonQueryProcedure("GP_UpdateCargoIDDefault");
                }
                //切换为移动平均成本不启用批次效期属性
                if (data.hdCosting != data.Costing && data.Costing == 1)
                {
                    // Switching to costing code 1 clears IfUseGoodsNum on every product except the
                    // root type '00000'.
                    db.Execute("UPDATE dbo.Bas_PType SET IfUseGoodsNum=0 WHERE Typeid!='00000'");
                }

                //更改成本核算方式
                if (data.hdCosting != data.Costing && data.Costing != 3 && data.Costing != 0)
                {
                    // A switch from code 0 to code 2 is the one change that keeps draft batch
                    // dates.
                    if (data.hdCosting != 0 || data.Costing != 2)
                    {
                        var ClearOrderSql = @"UPDATE dbo.Bill_BuyBill SET ValidDate='',ProduceDate='' FROM  Bill_BuyBill a INNER JOIN dbo.Bill_BuyIndex b ON a.BillNumberId = b.BillNumberId WHERE b.draft=1
                    UPDATE dbo.Bill_BuyGoodsExchangeBill SET ValidDate='',ProduceDate='' FROM  Bill_BuyGoodsExchangeBill a INNER JOIN dbo.Bill_BuyIndex b ON a.BillNumberId = b.BillNumberId WHERE b.draft=1 AND InOrOut = 0
                    UPDATE dbo.Bill_RetailBackBill SET ValidDate='',ProduceDate='' FROM  Bill_RetailBackBill a INNER JOIN dbo.Bill_RetailIndex b ON a.BillNumberId = b.BillNumberId WHERE b.draft=1
                    UPDATE dbo.Bill_SaleBackBill SET ValidDate='',ProduceDate='' FROM  Bill_SaleBackBill a INNER JOIN dbo.Bill_SaleIndex b ON a.BillNumberId = b.BillNumberId WHERE b.draft=1
                    UPDATE dbo.Bill_SaleGoodsExchangeBill SET ValidDate='',ProduceDate='' FROM  Bill_SaleGoodsExchangeBill a INNER JOIN dbo.Bill_SaleIndex b ON a.BillNumberId = b.BillNumberId WHERE b.draft=1 AND InOrOut = 0
                    UPDATE dbo.Bill_SaleBackBill SET ValidDate='',ProduceDate='' FROM  Bill_SaleBackBill a INNER JOIN dbo.Bill_SaleIndex b ON a.BillNumberId = b.BillNumberId WHERE b.draft=1
                    UPDATE dbo.Bill_OtherInOutBill SET ValidDate='',ProduceDate='' FROM  Bill_OtherInOutBill a INNER JOIN dbo.Bill_StockIndex b ON a.BillNumberId = b.BillNumberId WHERE b.draft=1 AND  b.BillType = 201
                    UPDATE dbo.Bill_OverFlowBill SET ValidDate='',ProduceDate='' FROM  Bill_OverFlowBill a INNER JOIN dbo.Bill_StockIndex b ON a.BillNumberId = b.BillNumberId WHERE b.draft=1 
                    UPDATE dbo.Bill_PacketBill SET ValidDate='',ProduceDate='' FROM  Bill_PacketBill a INNER JOIN dbo.Bill_StockIndex b ON a.BillNumberId = b.BillNumberId WHERE b.draft=1 AND InOrOut = 0
                    UPDATE dbo.Bill_SelfMadeReceiveBill_Product SET ValidDate='',ProduceDate='' FROM  Bill_SelfMadeReceiveBill_Product a INNER JOIN dbo.Bill_SelfMadeIndex b ON a.BillNumberId = b.BillNumberId WHERE b.draft=1 
                    UPDATE dbo.Bill_SubcontractReceiveBill_Product SET ValidDate='',ProduceDate='' FROM  Bill_SubcontractReceiveBill_Product a INNER JOIN dbo.Bill_SubcontractIndex b ON a.BillNumberId = b.BillNumberId WHERE b.draft=1";
                        db.Execute(ClearOrderSql);
                    }
                }
                //“科目可修改”若为“否”，则不能执行开账后的成本核算方式保存操作
                string sql = "SELECT Value FROM Sys_SType_UserConfig a INNER JOIN Bas_SType b ON  a.SID=b.SID WHERE a.ConfigNo=1 AND a.Value=1 ";
                // dr is null when no open account config row exists, and then the check below
                // passes.
                var dr = db.SelectFirstRow(sql, null, null, null, CommandType.Text, true);
                // This check runs after the draft-bill clean-up and the IfUseGoodsNum update
                // above. Throwing here relies on the outer transaction in Save to undo those
                // writes.
                if (dr != null && dr.GetValue<string>("value") == "1" && inicanmodify == 0)
                {
                    throw new Exception("系统已开账，请关闭该窗口后再重新设置！");
                }
                //取消商品数据权限精细化管理时，恢复商品的全部权限
                if (data.commoditydatapermissiontofinemanagement == 0)
                {
                    // Every row of Sys_PType_L gets all seven permission flags set to 1.
                    var sql1 = @" UPDATE dbo.Sys_PType_L SET IsAll = 1, IsAddNew = 1, IsCanModify = 1, IsClassify = 1, IsStop = 1, IsDelete = 1, IsUse = 1";
                    db.Execute(sql1);
                }
                // Built after the updates above. Every value in the hash is a string, and property
                // names are lowercased.
                var sysParameter = ConvertEntityToHash(data);
                var iter = sysParameter.GetEnumerator();
                GetSysSetting();
                while (iter.MoveNext())
                {
                    // The print password is skipped here because SavePrintData writes it through
                    // GP_SaveBillPrintConfig. Saving it again as a plain config row would
                    // duplicate it.
                    if (iter.Current.Key.ToLower() == "fullprintpassword")
                    {
                        continue;
                    }
                    // Null properties become "False" and so are stored as "0". ConvertEntityToHash
                    // already drops nulls, though, so this branch is reached only if the hash
                    // changes.
                    string value = iter.Current.Value == null ? "False" : iter.Current.Value.ToString();
                    // Booleans are stored as 1/0 because the config table keeps text. For example,
                    // True is stored as "1" and False as "0"; any other value is stored as its
                    // ToString() text.
                    if (value == "True")
                    {
                        value = "1";
                    }
                    else if (value == "False")
                    {
                        value = "0";
                    }
                    //单据保护
                    if (iter.Current.Key.ToLower() == "ifbillcode")
                    {
                        value = value == "1" ? "1" : "0";
                    }
                    // The key is compared case-sensitively. That works only because
                    // ConvertEntityToHash lowercases every property name.
                    if (iter.Current.Key == "costing")
                    {
                        // Costing values reach this point as strings, so the old code is compared
                        // as text. For example, hdCosting 0 against value "1" counts as a switch
                        // and writes one change record through Gp_CostingTypeChange.
                        if (data.hdCosting.ToString() != value)
                        {
                            // Only a switch to code 1 refreshes produce and valid dates on
                            // products. Other switches skip that procedure.
                            if (value == "1")
                            {
                                //更新商品上的效期和生产日期
                                db.ExecuteNonQueryProcedure("Gp_UpdateProduceAndValidDateByConfig");
                            }
                            // The caller's IP and the session EID go into the costing change
                            // record together with the text below.
                            string userIP = Galbenia.Web.Common.WebUtils.GetIP();
                            string[] costingArr = new string[] { "移动加权平均", "先进先出", "全月平均", "手工指定", "按商品设置" };
                            // costingArr is indexed by the old and new costing codes, so the
                            // labels must stay in code order, 0 through 4. A code outside 0..4
                            // throws here, which rolls back the whole save.
                            string operateContext = string.Format("从【{0}成本核算法】切换到【{1}成本核算法】", costingArr[data.hdCosting], costingArr[value.ParseToInt()]);
                            SqlDbParameters p = new SqlDbParameters();
                            p.Add("@costing", value);
                            p.Add("@ip", userIP);
                            p.Add("@EID", SessionManager.EID);
                            p.Add("@OperateContext", operateContext);
                            db.ExecuteNonQueryProcedure("Gp_CostingTypeChange", p);
                        }
                    }
                    // A new parameter set is made for each key, so no value carries over from the
                    // previous key.
                    SqlDbParameters parameters = new SqlDbParameters();
                    // inicanmodify is never written back through Web_SaveConfig. Its state comes
                    // from the separate inicanmodify argument of Save, not from the entity.
                    if (iter.Current.Key == "inicanmodify")
                    {
                        continue;
                    }
                    parameters.Add("@ConfigName", iter.Current.Key);
                    parameters.Add("@value", value ?? string.Empty);
                    // One Web_SaveConfig call is made for each remaining non-null property. Each
                    // call writes one config name and its text value.
                    db.ExecuteNonQueryProcedure("Web_SaveConfig", parameters);
                }

                //现存的单据都取消了仓储类单据可修改 那么单据表中的仓储设置也取消掉
                if (data.hdMngcargoSpace == 1 && data.MngcargoSpace == 0)
                {
                    // Runs only when cargo space changes from 1 to 0 compared with the state held
                    // in hdMngcargoSpace.
                    db.ExecuteNonQueryProcedure("Gp_UpdateBillCargoByConfig");
                }
            }
        }

        /// <summary>
        /// 更新即期预计效期
        /// </summary>
        private void UpdateIniFactFlag()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                db.ExecuteNonQueryProcedure("UpdateIniFactFlag");
            }
        }

        /// <summary>
        /// Searches depth-first. Once a matching directory is found it is deleted whole, and its
        /// contents are not searched further.
        /// </summary>
        private void Test(string path, string pathFilter)
        {
            foreach (string directory in Directory.GetDirectories(path))
            {
                if (directory.Contains(pathFilter))
                {
                    DeleteSelectorFile(directory);
                    continue;
                }
                // A directory that does not match is searched further, so matches at any depth are
                // found.
                Test(directory, pathFilter);
            }
        }
        /// <summary>
        /// Deletes the tree bottom-up, because Directory.Delete without the recursive flag fails on
        /// any folder that is not empty. The root path is removed last.
        /// </summary>
        public void DeleteSelectorFile(string path)
        {
            string[] childDirArray, childFileArray;
            // Example: for path/a/b/f.txt, DeleteSelectorFile(path) recurses into a because a has
            // a subfolder. That call deletes f.txt, then b, then a itself, before the loop moves
            // on.
            foreach (string directory in Directory.GetDirectories(path))
            {
                childDirArray = Directory.GetDirectories(directory);
                childFileArray = Directory.GetFiles(directory);
                if (childDirArray.Length > 0)
                {
                    DeleteSelectorFile(directory);
                    continue;
                }
                if (childFileArray.Length > 0)
                {
                    foreach (string childFile in childFileArray)
                    {
                        File.Delete(childFile);
                    }
                    // This folder has no subfolders, so it can be deleted once its files are
                    // gone.
                    Directory.Delete(directory);
                }
                else if (childFileArray.Length == 0 && childDirArray.Length == 0)
                {
                    // An empty child folder is deleted directly.
                    Directory.Delete(directory);
                }
            }
            // The root folder's own files go last, just before the root folder itself.
            foreach (string file in Directory.GetFiles(path))
            {
                File.Delete(file);
            }
            Directory.Delete(path);
        }

        /// <summary>
        /// 系统配置类 转换 IHashObject公共方法
        /// </summary>
        /// <param name="config">系统配置环境类</param>
        /// <returns>Hash对象</returns>
        private IHashObject ConvertEntityToHash(FunctionConfigBaseEntity config)
        {
            // Property names are lowercased so that config names match the lowercase keys used by
            // Web_SaveConfig and the comparisons in SaveConfigData. Null values are left out, so
            // those settings are not written at all.
            PropertyInfo[] propertyInfoArray = typeof(FunctionConfigBaseEntity).GetProperties(BindingFlags.Instance | BindingFlags.Public);
            // The hash keeps lowercased property names as keys, and every value is stored as
            // ToString() text.
            var result = new HashObject();
            foreach (var propertyInfo in propertyInfoArray)
            {
                var name = propertyInfo.Name.ToLower();
                var value = propertyInfo.GetValue(config);
                if (value != null)
                {
                    result.Add(name, value.ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// 清空系统中存在的权限
        /// </summary>
        /// <param name="isall">清空系统中所有权限，主要指取消使用人员组权限是，已设置的权限将全部清空,如果是切换采购类单据可修改且选择了大类小类权限则此字段false处理</param>
        [WebMethod]
        public void DeleteUserGroupLimit(bool isall)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // When isall is true, group limits are cleared as well as login-user limits.
                if (isall == true)
                {
                    // Group limits are deleted first, then login-user limits.
                    db.Execute("DELETE FROM Sys_LimitGroupLimit");
                    db.Execute("DELETE FROM Sys_LoginUserLimit");
                }
                else
                {
                    db.Execute("DELETE FROM Sys_LoginUserLimit");
                }
            }
        }

        /// <summary>
        /// 获取当前系统配置的值
        /// </summary>
        /// <returns></returns>
        private IHashObject GetSysSetting()
        {
            return new HashObject();
        }

        private void PosCheckSet()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                db.ExecuteNonQueryProcedure("PosCheckSave");
            }
        }

        /// <summary>
        /// 清理序列号期初信息
        /// </summary>
        /// <returns></returns>
        private int ClearSerialInitInfo()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Both serial tables are emptied in one batch, and the affected-row count is
                // returned.
                string sql = @"DELETE FROM Main_CruPtypeSerial;
                               DELETE FROM Main_InitPtypeSerial;
                              
                               ";
                return db.Execute(sql);
            }
        }

        /// <summary>
        /// 清空序列号之间的关系
        /// </summary>
        private void ClearSerialRelation()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The procedure name is run as statement text through Execute.
                db.Execute("Gp_ClearSerialRelation");
            }
        }

        /// <summary>
        /// 清空序列号成本金额
        /// </summary>
        private void ClearCostPrice()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sql = "UPDATE Main_InitPtypeSerial SET CostPrice = 0";
                db.Execute(sql);
            }
        }
        /// <summary>
        /// 清空序列号期初借 
        /// </summary>
        private void ClearInitLendSerial()
        {
        }
        /// <summary>
        /// 成本算法切换
        /// </summary>
        /// <param name="obj">切换成本算法对象</param>
        private void ChangeCostAlgorithm(IHashObject obj)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string sql = string.Empty;
                // The costing string from AfterSave is converted back to an int. Only codes 0 and
                // 3 have a case.
                switch (Convert.ToInt32(obj["costing"]))
                {
                    // Code 0 clears only the dimensions that are turned off, and only when at
                    // least one is on. "PID=PID," keeps the SET list valid if nothing else is
                    // appended, and TrimEnd removes the last comma.
                    case 0:
                        //效期字段数量之前的条件成立了，自身并没有限定流入的条件，所以改动为修改后的内容，否则期初有效期信息也会被清理
                        if ((Convert.ToBoolean(obj["ifuseproducedate"])) || (Convert.ToBoolean(obj["ifusegoodsnumber"])) || (Convert.ToBoolean(obj["ifusevaliddate"])))
                        {
                            // Example: with produce date on and the other two off, the statement
                            // becomes "SET PID=PID,GoodsNumber = '',ValidDate = ''".
                            sql = @"UPDATE Main_InitPtypeSerial SET  PID=PID,";
                            if (!Convert.ToBoolean(obj["ifuseproducedate"]))
                            {
                                sql += "ProduceDate = '',";
                            }
                            if (!Convert.ToBoolean(obj["ifusegoodsnumber"]))
                            {
                                sql += "GoodsNumber = '',";
                            }
                            if (!Convert.ToBoolean(obj["ifusevaliddate"]))
                            {
                                sql += "ValidDate = '',";
                            }
                            sql = sql.TrimEnd(',');
                        }
                        break;
                    case 3:
                        // Code 3 builds SQL only when at least one dimension is off, so the SET
                        // list always has an item before the last comma is cut.
                        if ((!Convert.ToBoolean(obj["ifuseproducedate"])) || (!Convert.ToBoolean(obj["ifusegoodsnumber"])) || (!Convert.ToBoolean(obj["ifusevaliddate"])))
                        {
                            // Example: with only valid date off, the statement becomes "UPDATE
                            // Main_InitPtypeSerial SET ValidDate = ''".
                            sql = @"UPDATE Main_InitPtypeSerial SET ";
                            if (!Convert.ToBoolean(obj["ifuseproducedate"]))
                            {
                                sql += "ProduceDate = '',";
                            }
                            if (!Convert.ToBoolean(obj["ifusegoodsnumber"]))
                            {
                                sql += "GoodsNumber = '',";
                            }
                            if (!Convert.ToBoolean(obj["ifusevaliddate"]))
                            {
                                sql += "ValidDate = '',";
                            }
                            // Cuts the trailing comma. At least one clause is present because the
                            // condition above required one dimension to be off.
                            sql = sql.Substring(0, sql.Length - 1);
                        }
                        break;
                }
                // Any costing code other than 0 or 3 leaves sql empty, so nothing runs.
                if (!string.IsNullOrEmpty(sql))
                {
                    db.Execute(sql);
                }
            }
        }


        /// <summary>
        /// 清除商品档案中数量时间物理列属性
        /// </summary>
        private void ClearPtypeUseGoodsNum()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sql = @"UPDATE Bas_PType SET IfUseGoodsNum = 0";
                db.Execute(sql);
            }
        }
        /// <summary>
        /// 作废所有未作废的按效期促销的促销规则
        /// </summary>
        private void InvaildAllBuyIndateData()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {

                // Voids every rule that is not already voided (BillStatus 3) and has
                // PromoStylePtype 2. An empty result returns early.
                var ids = db.Select(@"SELECT ID FROM  dbo.Bas_PromoRule Where BillStatus<>3 and PromoStylePtype = 2") as IList;
                // A null or empty result ends the method before any rule is changed.
                if (ids == null || ids.Count <= 0)
                {
                    return;
                }
                foreach (var dr in ids)
                {
                    // The id is read as a string and passed to both the account lookup and the
                    // update.
                    var id = ((IHashObject)dr).GetValue<string>("id");
                    // The account list is read before the update so that the change can be queued
                    // for each account.
                    var styleid = GetStype(db, id);
                    SqlDbParameters parameters = new SqlDbParameters();
                    // InvalidMan is set to the current user's type id, and InvalidDate comes from
                    // the server's getDate().
                    parameters.Add("@InvalidMan", UserInfoSetting.UserTypeID);
                    parameters.Add("@ID", id);
                    db.Execute(@"UPDATE Bas_PromoRule SET BillStatus=3,InvalidMan=@InvalidMan,InvalidDate=getDate()  WHERE ID = @ID", parameters);
                    // Runs on the same context as the update above, once for each voided rule.
                    UpdatePromoRuleDeleteFlag(db, id.ToString(), styleid);
                }
            }
        }

        /// <summary>
        /// 获取促销规则适用的账套，逗号分隔
        /// </summary>
        /// <param name="db"></param>
        /// <param name="promoRuleID"></param>
        /// <returns></returns>
        private string GetStype(IDbContext db, string promoRuleID)
        {
            // Builds a comma list of account ids and drops the trailing comma. For example, "A,B,"
            // becomes "A,B". With no rows the list is set to ",", which yields an empty string.
            string sql = "declare @id varchar(max) = ''\r\n" +
                "select @id = @id+s.StypeID+',' from promoRule p inner join PromoRule_Stype s on p.ID = s.PromoRuleID where p.ID = @PromoRuleID\r\n" +
                "if @id = null or @id = ''\r\n\t" +
                "set @id = ','\r\n" +
                "select SUBSTRING(@id,1,LEN(@id) - 1) as id";
            // The rule id is passed as a parameter, not concatenated into the SQL.
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@PromoRuleID", promoRuleID);

            var dr = db.SelectFirstRow(sql, parameters);
            // No row yields an empty account list.
            if (dr == null)
            {
                return "";
            }
            return dr.GetValue<string>("id", "");
        }

        /// <summary>
        /// 记录促销规则需要同步到门店的数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="stypeid"></param>
        private void UpdatePromoRuleDeleteFlag(IDbContext db, string id, string stypeid)
        {
            // The table type is fixed to "PosIsUpdateData_S" for every queued rule.
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@tbType", "PosIsUpdateData_S");
            parameters.Add("@TId", id);
            parameters.Add("@StypeID", stypeid);
            // Delete-then-insert keeps one queued row per rule and account, even when the rule is
            // voided again.
            db.Execute("DELETE PosIsUpdateData WHERE tbType=@tbType AND TId=@TId AND StypeID =@StypeID ", parameters);
            // f_split splits the comma list, so one queue row is inserted for each account id.
            db.Execute("INSERT INTO PosIsUpdateData (tbType,TId,StypeID) SELECT @tbType,@TId,a FROM dbo.f_split(@StypeID,',')", parameters);
        }


        /// <summary>
        /// 返回设置价格名称
        /// </summary>
        /// <param name="prices"></param>
        /// <returns></returns>
        private string GetSetPrice(List<string> prices)
        {
            // Looks up the price names for all requested field names in a single service call.
            var list = IocInstance.Resolve<IPublicAppService>().GetPriceNameByFiledName(prices);
            string returnData = "";
            foreach (var price in prices)
            {
                // A requested field name with no match yields null, which the check below skips.
                var data = list.FirstOrDefault(a => a.GetValue("filedname", "").ToLower() == price);
                //防止台扬服务器努出现编码让查询这个编码不 出来数据
                if (data != null && data.Count() > 0)
                {
                    var pricename = data.GetValue("setname", "");
                    var value = data.GetValue("id", "");
                    if (!string.IsNullOrWhiteSpace(value) && !string.IsNullOrWhiteSpace(pricename))
                    {
                        // Builds "id= name" pairs separated by commas, for example "3= Name,7=
                        // Other". The last comma is trimmed below.
                        returnData += string.Format("{0}= {1},", value, pricename);
                    }
                }
            }
            // Removes the trailing comma. The result is "" when no field matched.
            return returnData.Trim(',');
        }

        /// <summary>
        /// Private holder for one number-format row. It is filled in SaveDigitConfiguration and
        /// then written to Sys_DigitConfiguration.
        /// </summary>
        class DigitConfiguration
        {
            public int itemId { get; set; }

            public string columnName { get; set; }

            public int decimalDigit { get; set; }

            public int NumberFormat { get; set; }
        }

    }
}
