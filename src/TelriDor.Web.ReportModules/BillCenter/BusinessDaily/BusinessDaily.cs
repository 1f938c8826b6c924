/*
 * Drives a daily business report page and the batch actions the page runs on the bills it lists.
 * Initialize fills Context with default dates, configuration and permission flags, lookup lists
 * and a data provider built from pageParams. The constructor resolves the public service and loads
 * the visible grid columns before anything else runs. The web methods handle audit, reverse audit,
 * pass, red-word, print, serial-number and filter requests, and each one opens and disposes its
 * own database context per call. CanAllModify runs a chain of database checks and returns an empty
 * string when a bill may be fully modified, or otherwise the message from the first check that
 * refuses it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Galbenia;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Application.Common.Dtos;
using TelriDor.Web.CoreModules.UI.Tools.AuditCheck;
using TelriDor.Web.CoreModules.UI.Tools.BacthPrint;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting;
using TelriDor.Web.ReportModules.Common.Dtos;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;

namespace TelriDor.Web.ReportModules.BillCenter.BusinessDaily
{
    /// <summary>
    /// Generic report controller over BusinessDailyPageParam. It also implements ILimitPageID,
    /// whose only member here returns a fixed column-limit code.
    /// </summary>
    public class BusinessDaily : ReportBaseController<BusinessDailyPageParam>, ILimitPageID
    {
        /// <summary>
        /// Returns the same constant on every call. No state or input affects it.
        /// </summary>
        public string GetLimitPageID()
        {
            const string limitCode = "REPORT.REPORTCENTER.BusinessDailyColumn";
            return limitCode;
        }

        /// <summary>
        /// base.Initialize runs first, so the base setup is complete before this method writes its
        /// own Context entries and page parameters.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Start and end date both default to today in the same format, so the first load
            // covers a single day.
            Context["startDate"] = GetCruDate();
            Context["endDate"] = GetCruDate();
            Context["showStype"] = UserConfigSetting.IfSType;
            // The page parameters are set from the context before the data provider is created, because the data
            // provider is built from pageParams and would otherwise start without these dates or
            // the IsFirst flag.
            base.pageParams.StartDate = Context["startDate"].ToString();
            base.pageParams.EndDate = Context["endDate"].ToString();
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            Context["serialnumberfunction"] = UserConfigSetting.SerialNumberFunction;
            Context["ifmulticode"] = UserConfigSetting.IfMultiCode;
            pageParams.IsFirst = true;
            Context["BusinessDailyDataSource"] = new BusinessDailyDataProvider(pageParams);
            // A comma-separated list of key=label pairs built by GetDropOrderList, used for the
            // sort drop-down.
            Context["orderListItems"] = GetDropOrderList();
            // Runs a database query on every page initialization. See GetBillTypeList for how the
            // list of types is chosen.
            Context["billTypes"] = GetBillTypeList();
            // True only when the finance setting is on and IsS1OrS3Version returns false. If
            // either condition fails, the flag is false.
            Context["isuseacsystem"] =
                TelriDor.Web.Config.UserConfigSetting.Finance && //判断账套财务系统是否开启
                !TelriDor.Web.Core.VersionInfo.IsS1OrS3Version();
            Context["IsForeignCurrency"] = TelriDor.Web.Config.UserConfigSetting.IsForeignCurrency;
            Context["ReportSettings_IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate;
            Context["ReportSettings_IfUseValidDate"] = UserConfigSetting.IfUseValidDate;
            Context["ReportSettings_IifUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber;
            Context["ReportSettings_IsFreeItem"] = UserConfigSetting.IsFreeItem;
            Context["IfMngCargospace"] = UserConfigSetting.mngcargospace;
            // The isA8 key holds the result of IsS9Version. Go by the call, not the key name.
            Context["isA8"] = VersionInfo.IsS9Version();
            Context["BillSettings_UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;
            // True only when the stored setting is exactly the string "1". Any other value,
            // including an empty one, gives false.
            Context["ProdcutClassify"] = SysDataSetting.ProdcutClassify == "1";
            // The permission flags stored from here down come straight from LimitSetting for the
            // current user. Some are the OR of two separate rights.
            Context["PrintButton"] = LimitSetting.LIMIT_SALE_DAYREPORT_PRINT; //打印
            Context["ExportButton"] = LimitSetting.LIMIT_SALE_DAYREPORT_EXPORT; //导出
            Context["ExpressPrint"] = UserConfigSetting.UseBillelectronicsPrint;
            Context["AllModifyVisible"] = LimitSetting.LIMIT_BILL_ALLOWEDITOVERALLBILL; // 全面修改
            Context["BatchAuditVisible"] = LimitSetting.LIMIT_BILLBACTHREVIEW;
            Context["LimitSetting_PASS"] = LimitSetting.LIMIT_BILL_PASS;
            Context["BatchCopyVisible"] = LimitSetting.LIMIT_ALLOW_COPYBILL ||
                                          LimitSetting.LIMIT_VCHMNG_DRAFT_COPY; //批量复制单据使用权限
            Context["LimitSetting_REDWORD"] = LimitSetting.LIMIT_REDWORD ||
                                              LimitSetting.LIMIT_REDOTHER_BILL; //批量生成红字单据使用权限
            Context["LimitSetting_Delete"] = LimitSetting.LIMIT_DELETE_PASS_BILL ||
                                             LimitSetting.LIMIT_VCHMNG_DRAFT_DELETE; //批量删除单据使用权限
            // An empty string means cost prices are shown. "****" is the mask value used when the
            // user lacks the cost-price right.
            Context["ReportSettings_CostPrice"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            // Profit needs both the cost-price and sale-price rights, because it involves both
            // figures. Missing either one masks it.
            Context["ReportSettings_Profit"] = (LimitSetting.LIMIT_CHECKCOSTPRICE && LimitSetting.LIMIT_CHECKSALEPRICE)
                ? ""
                : "****";
        }

        /// <summary>
        /// 公共服务应用层
        /// </summary>
        public IPublicAppService PublicAppService { get; }

        /// <summary>
        /// Runs before Initialize, so DtColumns is already loaded when the page setup starts.
        /// </summary>
        public BusinessDaily()
        {
            // The service is resolved in the constructor because the next line needs it at once to read
            // which grid columns are visible for this enterprise.
            PublicAppService = Resolve<IPublicAppService>();
            // The visible columns are looked up under the fixed key "indexAudit" and the current
            // session's EID, so each enterprise can have its own column set.
            DtColumns = PublicAppService.GetReportGridVisibleControlRight("indexAudit", SessionManager.EID);
        }

        
        /// <summary>
        /// The entity argument is not read. The result is always "LIMIT_SALE_DAYREPORT_SEARCH_0".
        /// </summary>
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            string configid = "LIMIT_SALE_DAYREPORT_SEARCH";
            return configid + "_0"; //0表示不是详细
        }

        public override ReportPageInfo GetPageInfo()
        {
            // The PageID here matches the prefix that InitConfigId returns.
            return new ReportPageInfo()
            {
                PageID = "LIMIT_SALE_DAYREPORT_SEARCH",
                PageTitle = "经营日报",
            };
        }

        #region Field

        private string GetCruDate()
        {
            // Uses invariant culture, so the digits and separators do not depend on the server's
            // regional settings.
            return DateTime.Today.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo);
        }

        private List<BillTypeDto> GetBillTypeList(List<BillType> excludeBillTypes = null)
        {
            // The first two branches are exclusive: EXISTS and NOT EXISTS test the same
            // ProdcutClassify=1 condition, so exactly one of the two type lists is used. The
            // longer list applies when classification is on. The third branch adds type 23 only
            // when the user config usegoodsallotintranandcheck equals 1.
            var sql =
                @"
                    SELECT a.*
                    FROM
                    (
                        SELECT Billtype,BillName,BillModule,BillModuleName,SortId,IndexTable,DetailTable
                        FROM dbo.Sys_BillName
                        WHERE EXISTS(
                            SELECT SubValue FROM Sys_SysData WHERE SubName='ProdcutClassify' AND SubValue=1
                        )
                        AND BillType IN (9,14,21,161,34,6,711,712,183,305,215,703,202,201,17,704,705,809,810,802,803,805,804,11,160,45,16)
                        UNION ALL
                        SELECT Billtype,BillName,BillModule,BillModuleName,SortId,IndexTable,DetailTable
                        FROM dbo.Sys_BillName
                        WHERE NOT EXISTS(
                            SELECT SubValue FROM Sys_SysData WHERE SubName='ProdcutClassify' AND SubValue=1
                        )
                        AND BillType IN (9,14,21,161,34,6,183,305,215,202,201,17,11,160,45,16)
                        UNION ALL
                        SELECT Billtype,BillName,BillModule,BillModuleName,SortId,IndexTable,DetailTable
                        FROM dbo.Sys_BillName
                        WHERE BillType=23
                        AND EXISTS
	                    (
		                    SELECT ConfigNo
		                    FROM Sys_UserConfig
		                    WHERE ConfigName='usegoodsallotintranandcheck' AND [Value]=1
	                    )
                    ) a
                   ";
            // ToList runs inside the using block, so all rows are read before the context is
            // disposed. The query has no parameters.
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create()) {
                var dataItem = context.Query<BillTypeDto>(sql);
                var items = dataItem.ToList();
                return items;
            }
        }


        [WebMethod]
        public bool HasDefine(int billtype)
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var hddefine = false;
                // Counts the user-defined columns set up for the header part (DetailPart=0) of the
                // given bill type that are both displayed and visible. The filters on uf and
                // ufName in WHERE drop any scc row without a matching column.
                var selectsql = @"select count(*) ct From Sys_Column_ConfigMoudle scc 
                left join  Sys_Column_UserDefine uf ON uf.ConfigModuleID = scc.ConfigModuleID  LEFT JOIN Sys_Column_UserDefineDisplayName ufName ON uf.ColumnID= ufName.ColumnID 
                where scc.BillType=@billtype and scc.DetailPart=0 and uf.IsDisplay=1 and ufName.visible = 1 ";
                var sqlParam = new SqlDbParameters();
                sqlParam.Add("@billtype", billtype);
                var state = context.ExecuteScalar<int>(selectsql, sqlParam);
                // Any count above zero gives true. Zero gives false.
                hddefine =  state > 0 ? true : false;
                return hddefine;
            }
        }

        [WebMethod]
        public BacthAuditOutput doBacthAduitBill(List<BillTypeIdDto> dtos)
        {
            // One connection is shared by every bill in the batch and passed into each
            // BacthAduitBill call.
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var aduitout = new BacthAuditOutput { };
                // Declared outside the try block, so failure messages collected before an
                // exception are still returned by the catch.
                var AuditOutputList = new List<AuditOutput>();
                try
                {
                    var _commonBasInfoManger = this.Resolve<ICommonBasInfoManger>();
                    foreach (var item in dtos)
                    {
                        // Convert.ToInt32 throws for an id outside the Int32 range. That exception
                        // goes to the catch, which stops processing the remaining bills.
                        var result = _commonBasInfoManger.BacthAduitBill(Convert.ToInt32(item.BillNumberId), item.BillType, item.BillCode, conn);
                        // A successful result whose AuditType is neither of the two known values
                        // is counted nowhere. For example, results NoNeedAudit, WaitAudit and a
                        // failure give counts 1, 1 and 1, plus one message entry.
                        if (result.Issuccess)
                        {
                            if (result.AuditType == "NoNeedAudit")
                            {
                                aduitout.NoNeedAuditCount += 1;
                            }
                            else if (result.AuditType == "WaitAudit")
                            {
                                aduitout.WaitAuditCount += 1;
                            }
                        }
                        else
                        {
                            var auditout = new AuditOutput();
                            aduitout.ErrorCount += 1;
                            auditout.data = result.Message;
                            AuditOutputList.Add(auditout);
                        }
                    }
                    aduitout.AuditOutput = AuditOutputList;
                    return aduitout;
                }
                catch (Exception)
                {
                    // Adds one generic error entry on top of the counts and messages gathered so
                    // far. The bills that were already processed keep their tallies.
                    var auditout = new AuditOutput();
                    auditout.data = "单据数据存在错误，无法提交审核!";
                    aduitout.ErrorCount += 1;
                    AuditOutputList.Add(auditout);
                    aduitout.AuditOutput = AuditOutputList;
                    return aduitout;
                }
            }

        }

        [WebMethod]
        public BillResultOutput BatchReverseAuditingBill(ReverseAuditingParams BillInfo, int errorCount = 0)
        {
            // Delegates the whole batch to the auditing provider. errorCount is passed through
            // unchanged.
            var auditingProvider = Resolve<TelriDor.Web.BillPublicService.Auditing.IBillAuditingProvider>();
            var data = auditingProvider.BatchReverseAuditingBill(BillInfo, errorCount);
            return data;
        }

        [WebMethod]
        public BillResultOutput AuditingBill(BillBatchPassInfoDto bills, int errorcount = 0)
        {
            // A new PassVchBatch is created per request, so no batch state is kept between calls.
            var passVchBatch = new PassVchBatch();
            return passVchBatch.BatchPass(bills, errorcount);
        }

        /// <summary>
        /// 批量红冲
        /// </summary>
        /// <param name="bills"></param>
        /// <param name="errorcount"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput RedWordBill(BillBatchPassInfoDto bills, int errorcount = 0)
        {
            // Uses the same per-call PassVchBatch pattern as AuditingBill, calling its red-word
            // batch method instead.
            var passVchBatch = new PassVchBatch();
            return passVchBatch.BatchRedWord(bills, errorcount);
        }

        [WebMethod]
        public bool IsSerialBill(List<BillTypeIdDto> dtos)
        {
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Groups the ids by bill type into pairs of (type, comma-joined ids). For example,
                // ids 5 and 7 of type 11 plus id 9 of type 34 become (11,"5,7") and (34,"9"). Each
                // id goes through Int64 conversion and back, so only numeric text reaches the SQL,
                // and a non-numeric id throws.
                var temp = dtos.AsEnumerable().GroupBy(c => new { c.BillType }).Select(s => new Tuple<int, string>(s
                    .Select(p => p.BillType).First(), String.Join(",", s.Select(p => Convert.ToInt64(p.BillNumberId, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture))))).ToList();
                foreach (var item in temp)
                {
                    // Reads the serial detail table name for this bill type. A null row means the
                    // type has no entry and is skipped.
                    var dataSerialTable = conn.ExecuteFirstRowSQL(string.Format("SELECT TOP 1 SerialDetailTable FROM SYS_BILLNAME WHERE BILLTYPE={0}", item.Item1));
                    if (dataSerialTable != null)
                    {
                        string serialTable = dataSerialTable[0].ToString();
                        // An empty table name means the type keeps no serial detail. Those bill
                        // types are skipped.
                        if (serialTable != "")
                        {
                            DataRow serialOrNotexist = conn.ExecuteFirstRowSQL(string.Format(@"IF EXISTS (SELECT  TOP 1 BILLNUMBERID FROM {0}  WHERE  BILLNUMBERID IN ({1}))
                                                                                                                        SELECT 1  AS RET  ELSE SELECT 0  AS RET ", serialTable, item.Item2));
                            // Returns true at the first bill type with any matching id. Later
                            // types are not checked. An empty input list or no hits gives false.
                            if (serialOrNotexist != null && serialOrNotexist[0].ToString() == "1")
                            { return true; }
                        }
                    }
                }
            }
            return false;
        }

        private bool CheckCanSerial()
        {
            // Returns the IsS1OrS3Version result directly.
            return VersionInfo.IsS1OrS3Version();
        }

        /// <summary>
        /// 根据单据Id,单据类型判断是否审核
        /// </summary>
        /// <param name="BillnumberID"></param>
        /// <param name="BillType"></param>
        /// <returns></returns>
        [WebMethod]
        [NeedSyncProxy]
        public bool IsContainAudit(long BillnumberID, int BillType)
        {
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                int count = 0;
                var sqlParam = new SqlDbParameters();
                sqlParam.Add("@BillNumberID", BillnumberID);
                sqlParam.Add("@BillType", BillType);
                //检查是否有审核事件
                count = conn.ExecuteScalar<int>(@"SELECT COUNT(*) FROM Bill_AuditingEvent WHERE BillNumberId = @BillNumberID AND BillType = @BillType", sqlParam);
                // Any number of auditing event rows above zero counts as audited, not only exactly
                // one.
                if (count == 0)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// 排序下拉选项
        /// </summary>
        /// <returns></returns>
        private string GetDropOrderList()
        {
            // Each pair is a sort column key and its display label. The keys are the column names
            // the report sorts by.
            var item = "billdate=单据日期,billcode=单据编号,billtype=单据类型,createdate=制单时间,lastupdatetime=修改时间,PostTime=过账时间";
            return item;
        }

        /// <summary>
        /// 检查单据是否包含序列号
        /// </summary>
        /// <param name="nbillids">逗号隔开的字符串</param>
        /// <returns></returns>
        [WebMethod]
        [NeedSyncProxy]
        public bool IsContainSerial(string nbillids)
        {
            int count = 0;
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sqlParam = new SqlDbParameters();
                // The whole comma-separated string goes to the procedure as one parameter. The
                // procedure splits it.
                sqlParam.Add("@BILLNUMBERIDS", nbillids);
                count = context.ExecuteReturnValueProcedure("Web_CheckContainSerial", sqlParam);
            }
            // Returns true when the procedure's return value is 0, and false for any other value.
            return count == 0;
        }

        /// <summary>
        /// 经营日报单据过滤数据
        /// </summary>
        /// <param name="dtos"></param>
        /// <returns></returns>
        [WebMethod]
        public List<BillTypeIdDto> GetFilterData(List<BillTypeIdDto> dtos)
        {
            List<BillTypeIdDto> result = new List<BillTypeIdDto>();
            // Columns.Add with a name only creates string columns, so ids and types are sent to
            // the procedure as text in a table-valued parameter.
            DataTable dt = new DataTable();
            var column = new string[] { "BillNumberID", "BillType" };
            foreach (var c in column) { dt.Columns.Add(c); }
            // An empty input list still sends an empty table. The result is whatever rows the
            // procedure returns for the current EID.
            foreach (var c in dtos)
            {
                DataRow row = dt.NewRow();
                row["BillNumberID"] = c.BillNumberId;
                row["BillType"] = c.BillType;
                dt.Rows.Add(row);
            }
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create()) {
                var param = new SqlDbParameters();
                param.Add("@EID", SessionManager.EID);
                param.Add("@SourceBill", dt);
                result = context.Query<BillTypeIdDto>("Web_GetFilterBillIndex", param).ToList();
            }
            return result;
        }

        /// <summary>
        /// 获取单据加载地址
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Delegates to the selector service, passing the bill type unchanged.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }



        /// <summary>
        /// 全面修改检查
        /// 全面修改是指可以调整某些单据的相关内容
        /// </summary>
        /// <param name="billnumberId"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        [WebMethod]
        public string CanAllModify(long billnumberId, BillType billType)
        {
            //1)必须激活的账套才能做全面修改
            //2)业务冻结时间
            //3)本期开始时间
            //4)单据是否已参加过结算
            //5)单据是否已开票
            //6)是否存在非按移动加权和全月平均法算的商品

            if (!TelriDor.Web.Config.SysDataSetting.IfValidateAccount)
            {
                // The activation setting is checked before any database work. An inactive account
                // is refused at once.
                return "未激活，不能全面修改！";
            }
            // message stays empty while every check passes. Most later checks run only while it is
            // empty, so the first refusal wins, although the expense checks return directly. An
            // empty result means the bill may be fully modified.
            string message = string.Empty;
            try
            {
                string sql = string.Empty;
                DateTime monthStartDate = new DateTime();
                DateTime frozendate = new DateTime();
                DateTime DateToCheck = new DateTime();
                using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    //录单日期必须大于冻结时间
                    if (message == string.Empty)
                    {
                        // The index table name depends on the bill type. The same row supplies
                        // billdate here and importtype for the expense-bill checks further down.
                        sql = "SELECT billdate,importtype FROM " + BillTypeOfTable.GetIndexTable(billType) + " WHERE BillNumberID=@billnumberid AND BillType=@billtype ";
                        var sqlParam = new SqlDbParameters();
                        sqlParam.Add("@billnumberid", billnumberId);
                        sqlParam.Add("@billtype", billType);
                        var data = conn.SelectFirstRow(sql, sqlParam);
                        if (data == null)
                        {
                            // A missing index row ends the method here with a refusal. All later
                            // checks assume this row exists.
                            return "单据不存在，不能全面修改!";
                        }
                        DateToCheck = Convert.ToDateTime(data["billdate"]);

                        sql = @"SELECT startdate FROM Sys_MonthProc WHERE SID=@SID AND MonthNo='本期'";
                        // Adds @SID to the same parameter set that already holds the bill id and
                        // type. Later queries reuse this set.
                        sqlParam.Add("@SID", UserInfoSetting.SID);
                        monthStartDate = Convert.ToDateTime(conn.SelectFirstRow(sql, sqlParam)["startdate"]);
                        // A bill dated before the current period's start date is refused, for
                        // example when the bill falls in an earlier closed period.
                        if (DateToCheck < monthStartDate)
                        {
                            message = "单据录单日期小于本期开始日期，不能全面修改!";
                        }

                        if (message == string.Empty)
                        {
                            // HAVING makes the query return no row at all when no frozen date
                            // exists. The null is then replaced by an empty HashObject, so the
                            // frozen-date check is skipped.
                            sql = @"SELECT MAX(frozendate)  frozendate FROM Sys_FrozenBusiness WHERE  frozendate IS NOT NULL
                                    HAVING MAX(frozendate)IS NOT NULL";
                            IHashObject dataFrozendate = conn.SelectFirstRow(sql);
                            if (dataFrozendate == null)
                            {
                                dataFrozendate = new HashObject();
                            }
                            if (dataFrozendate.Count != 0)
                            {
                                frozendate = Convert.ToDateTime(dataFrozendate["frozendate"]);
                                // A bill dated earlier than the latest business frozen date is
                                // refused.
                                if (DateToCheck < frozendate)
                                {
                                    message = "单据日期小于业务冻结时间，不能全面修改!";
                                }
                            }
                        }

                        // These six bill types skip the costing-method check entirely.
                        var excludeBillTypes = new List<int> { 66, 4, 36, 158, 806, 77 };
                        if (message == string.Empty && !excludeBillTypes.Contains((int)billType))
                        {
                            string unionSql = string.Empty;
                            // Only some bill types have a second detail table. When there is one,
                            // its products are unioned into the same name list.
                            if (!string.IsNullOrEmpty(BillTypeOfTable.GetDetailTable2(billType)))
                            {
                                unionSql = @"Union All
	                                    SELECT TOP 3 b.FullName  FROM " + BillTypeOfTable.GetDetailTable2(billType) + @" a 
	                                    INNER JOIN Bas_PType b ON a.PID=b.PID
                                        WHERE a.BillNumberID=@billnumberid AND a.BillType=@billtype AND b.CostingMethod NOT IN (0,2)";
                            }
                            // Builds one space-separated string from up to three names in each
                            // detail table, counting only products whose CostingMethod is not 0 or
                            // 2, and trims it. For example, products A and B give "A B", and no
                            // such products give an empty string.
                            sql = $@"
                                    DECLARE
	                                    @a		VARCHAR(MAX)
                                    SELECT @a=''
                                    SELECT @a+=a.FullName+' '
                                    FROM
                                    (
	                                    SELECT TOP 3 b.FullName  FROM {BillTypeOfTable.GetDetailTable(billType)} a 
	                                    INNER JOIN Bas_PType b ON a.PID=b.PID
                                        WHERE a.BillNumberID=@billnumberid AND a.BillType=@billtype AND b.CostingMethod NOT IN (0,2)
                                        {unionSql}
                                    ) a
                                   SELECT @a=LTRIM(RTRIM(ISNULL(@a,'')))
                                   SELECT @a FullName
                                    ";
                            // sqlParam also carries @SID from the period start query above. The query does not refer
                            // to it.
                            IHashObject datapid = conn.SelectFirstRow(sql, sqlParam);
                            if (datapid == null)
                            {
                                datapid = new HashObject();
                            }
                            if (datapid.Count != 0)
                            {
                                string sPIDName = string.Empty;
                                sPIDName = Convert.ToString(datapid["fullname"]);
                                // A non-empty name list means at least one product uses another
                                // costing method, so the bill is refused and the names are shown.
                                if (sPIDName != "")
                                {
                                    sPIDName = sPIDName.FormatPFullName();

                                    message = "单据中存在不是移动加权/全月平均的商品【" + sPIDName + "】等，不能全面修改!";
                                }
                            }
                        }
                        if (message == string.Empty)
                        {
                            // Applies only to self-made and subcontract material bills. It reuses
                            // sqlParam, whose bill id and type still match.
                            if (billType == BillType.SELFMADE_MATERIALBILL_VCHTYPE || billType == BillType.SUBCONTRACT_MATERIALBILL_VCHTYPE)
                            {
                                sql = "SELECT importtype FROM " + BillTypeOfTable.GetIndexTable(billType) + " WHERE BillNumberID=@billnumberid AND BillType=@billtype ";
                                var datasub = conn.SelectFirstRow(sql, sqlParam);
                                if (datasub == null)
                                {
                                    datasub = new HashObject();
                                }
                                if (datasub.Count != 0)
                                {
                                    int importtype = Convert.ToInt32(datasub["importtype"]);
                                    // For these two importtype values, the bill is refused only
                                    // when a source row joined through FromBillNumberID and
                                    // FromBillType is found in the same index table.
                                    if (importtype == -610 || importtype == -609)
                                    {
                                        sql = $"SELECT b.billcode FROM {BillTypeOfTable.GetIndexTable(billType)} a inner join {BillTypeOfTable.GetIndexTable(billType)} b on a.frombillnumberid=b.billnumberid and a.FromBillType=b.billtype WHERE a.BillNumberID=@billnumberid AND a.BillType=@billtype ";
                                        var fromdatasub = conn.QueryFirstOrDefault(sql, sqlParam);
                                        if (fromdatasub != null)
                                        {
                                            message = "由（委外）验收单生成的领料单（委外发料单）不能全面修改!";
                                        }
                                    }
                                }
                            }
                        }

                        string SettlementModify = string.Empty;
                        string SettlementModifyOption = string.Empty;
                        string InvoiceModify = string.Empty;
                        string InvoiceModifyOption = string.Empty;
                        string IndexTableName = string.Empty;
                        if (message == string.Empty)
                        {
                            // Picks the settlement and invoice config names and the index table
                            // for three pairs of bill types. The two queries below read these
                            // values.
                            switch ((int)billType) //已经参加过结算的单据;指货物参加过结算(如果收款参加过结算，货物还可以调整的)
                            {
                                case 6:
                                case 34:
                                    SettlementModify = "buybillsettlementmodify";
                                    SettlementModifyOption = "buybillsettlementmodifyoption";
                                    InvoiceModify = "buybillinvoicemodify";
                                    InvoiceModifyOption = "buybillinvoicemodifyoption";
                                    IndexTableName = "Bill_BuyIndex";
                                    break;
                                case 11:
                                case 45:
                                    SettlementModify = "salebillsettlementmodify";
                                    SettlementModifyOption = "salebillsettlementmodifyoption";
                                    InvoiceModify = "salebillinvoicemodify";
                                    InvoiceModifyOption = "salebillinvoicemodifyoption";
                                    IndexTableName = "Bill_SaleIndex";
                                    break;
                                case 804:
                                case 805:
                                    SettlementModify = "subcontractbillsettlementmodify";
                                    SettlementModifyOption = "subcontractbillsettlementmodifyoption";
                                    InvoiceModify = "subcontractbillinvoicemodify";
                                    InvoiceModifyOption = "subcontractbillinvoicemodifyoption";
                                    IndexTableName = "Bill_SubcontractIndex";
                                    break;
                            }
                        }
                        if (message == string.Empty)
                        {
                            // Runs the lookup only when both config values are 1. It returns the
                            // earliest non-red-word receivable or payable bill code that settled
                            // this bill, or otherwise an empty BillCode, which lets the check
                            // pass.
                            sql = @"
                                IF EXISTS(
                                    SELECT ConfigNo
                                    FROM Sys_Userconfig
                                    WHERE ConfigName=@settlementmodify AND Value=1
                                )
                                AND EXISTS(
                                    SELECT ConfigNo
                                    FROM Sys_Userconfig
                                    WHERE ConfigName=@settlementmodifyoption AND Value=1
                                )
                                BEGIN
                                    SELECT Top 1 c.BillCode
                                    FROM " + IndexTableName + @" a
                                    INNER JOIN Bill_CompleteTotal b
                                    ON a.BillNumberID=b.GoodsBillNumberID
                                    AND a.BillType=b.BillType
                                    INNER JOIN Bill_ARAPIndex c
                                    ON b.MoneyBillNumberID=c.BillNumberID
                                    WHERE a.BillNumberID=@BillNumberID AND a.BillType=@BillType AND c.RedWord=0
	                                ORDER BY c.BillDate
                                END
                                ELSE
                                BEGIN
                                    SELECT '' BillCode
                                END
                                ";
                            // Replaces the earlier parameter set with one that holds only the
                            // values this query needs.
                            sqlParam = new SqlDbParameters();
                            sqlParam.Add("@settlementmodify", SettlementModify);
                            sqlParam.Add("@settlementmodifyoption", SettlementModifyOption);
                            sqlParam.Add("@BillNumberID", billnumberId);
                            sqlParam.Add("@BillType", (int)billType);
                            IHashObject datameeting = conn.SelectFirstRow(sql, sqlParam);
                            if (datameeting == null)
                            {
                                datameeting = new HashObject();
                            }
                            if (datameeting.Count != 0)
                            {
                                string strBillCode = string.Empty;
                                strBillCode = Convert.ToString(datameeting["billcode"]);
                                if (strBillCode != "")
                                {
                                    message = "单据已经被【" + strBillCode + "】结算了，请取消结算后再执行全面修改";
                                }
                            }
                        }


                        if (message == string.Empty)
                        {
                            // Runs only when both invoice configs are 1. It finds the earliest
                            // invoice, by date, that draws on this bill through either invoice
                            // table, and only counts it when the bill's MakeOutMode is not 0. An
                            // empty code lets the check pass.
                            sql = @"
                            IF EXISTS(
                                    SELECT ConfigNo
                                    FROM Sys_Userconfig
                                    WHERE ConfigName=@invoicemodify AND Value=1
                                )
                                AND EXISTS(
                                    SELECT ConfigNo
                                    FROM Sys_Userconfig
                                    WHERE ConfigName=@invoicemodifyoption AND Value=1
                                )
                            BEGIN
                                SELECT b.BillCode
                                FROM " + IndexTableName + @" a
                                INNER JOIN
                                (
	                                SELECT TOP 1 b.FromBillNumberID,b.FromBillType,b.BillCode
	                                FROM
	                                (
		                                SELECT b.FromBillNumberID,b.FromBillType,c.BillCode,c.BillDate 
		                                FROM Bill_Invoice_PType b
		                                INNER JOIN Bill_InvoiceIndex c
		                                ON b.BillNumberID=c.BillNumberID AND b.BillType=c.BillType
		                                WHERE b.FromBillNumberID=@billnumberid AND b.FromBillType=@billtype
		                                UNION
		                                SELECT b.FromBillNumberID,b.FromBillType,c.BillCode,c.BillDate
		                                FROM Bill_InvoiceBill b
		                                INNER JOIN Bill_InvoiceIndex c
		                                ON b.BillNumberID=c.BillNumberID AND b.BillType=c.BillType
		                                WHERE b.FromBillNumberID=@billnumberid AND b.FromBillType=@billtype
	                                ) b
	                                ORDER BY b.BillDate
                                ) b
                                ON a.BillNumberId=b.FromBillNumberID AND a.BillType=b.FromBillType
                                WHERE a.BillNumberID = @billnumberid AND a.BillType=@billtype
                                AND a.MakeOutMode<> 0                               
                            END
                            ELSE
                            BEGIN
                                SELECT '' BillCode
                            END 
                            ";
                            sqlParam = new SqlDbParameters();
                            sqlParam.Add("@invoicemodify", InvoiceModify);
                            sqlParam.Add("@invoicemodifyoption", InvoiceModifyOption);
                            sqlParam.Add("@billnumberid", billnumberId);
                            sqlParam.Add("@billtype", (int)billType);
                            var datakp = conn.SelectFirstRow(sql, sqlParam);
                            if (datakp == null)
                            {
                                datakp = new HashObject();
                            }
                            if (datakp.Count != 0)
                            {
                                string strBillCode = string.Empty;
                                strBillCode = Convert.ToString(datakp["billcode"]);
                                if (strBillCode != "")
                                {
                                    // The invoice bill code is put into the message, so the user
                                    // knows which invoice to cancel first.
                                    message = "单据已经被【" + strBillCode + "】开票了，请取消开票后再执行全面修改";
                                }
                            }
                        }
                        //费用单
                        if (message == string.Empty && billType == BillType.EXPENSE_VCHTYPE)
                        {
                            // importtype comes from the index row (data) read above. The three generated
                            // kinds of expense bill are refused at once.
                            if (Convert.ToInt32(data["importtype"]) == -784)
                            {
                                // Expense-bill refusals from here on return at once instead of
                                // setting message. None of the later checks run after such a
                                // return.
                                return "组装拆卸生成的费用单，不能全面修改！";
                            }
                            if (Convert.ToInt32(data["importtype"]) == -785)
                            {
                                return "销售出库生成的费用单，不能全面修改！";
                            }
                            if (Convert.ToInt32(data["importtype"]) == -786)
                            {
                                return "采购入库生成的费用单，不能全面修改！";
                            }
                            // The sharing check runs only when the setting is on and its option
                            // equals 1. It finds the first non-red-word shared-fee bill sourced
                            // from this bill.
                            if (UserConfigSetting.ExpenseBillSharefeeModify
                                && UserConfigSetting.ExpenseBillSharefeeModifyOption == 1)
                            {
                                sql =
                                    "select top 1 b.billcode from Bill_SharedFeeBill a inner join Bill_SharedFeeIndex b on a.billnumberid=b.billnumberid and a.billtype=b.billtype where a.frombillnumberid=@billnumberid and a.frombilltype=@billtype and b.redword=0;";
                                // The query parameters are passed as an anonymous object, and the
                                // row is read through its billcode member.
                                var datafeemodify = conn.QueryFirstOrDefault(sql,
                                    new { billnumberid = billnumberId, billtype = billType });
                                if (datafeemodify != null)
                                {
                                    return $"单据已经被【{datafeemodify.billcode}】分摊了，请取消分摊后再执行全面修改!";
                                }
                            }
                            // Runs the settlement check against the receivable and payable index,
                            // gated by the expense settlement setting and its option in the same
                            // way.
                            if (UserConfigSetting.ExpenseBillSettlementModify &&
                                UserConfigSetting.ExpenseBillSettlementModifyOption == 1)
                            {
                                sql =
                                    "select top 1 c.billcode from Bill_CompleteTotal a INNER JOIN Bill_ARAPIndex c ON a.MoneyBillNumberID=c.BillNumberID  where a.GoodsBillNumberID=@billnumberid and a.billtype=@billtype and c.redword=0;";
                                var datasetlmodify = conn.QueryFirstOrDefault(sql,
                                    new { billnumberid = billnumberId, billtype = billType });
                                if (datasetlmodify != null)
                                {
                                    return $"单据已经被【{datasetlmodify.billcode}】结算了，请取消结算后再执行全面修改!";
                                }
                            }
                        }

                        //共享费用分摊单
                        if (message == string.Empty && billType == BillType.EXPENSE_CASH_VCHTYPE &&
                            UserConfigSetting.ExpenseBillSharefeeModify &&
                            UserConfigSetting.ExpenseBillSharefeeModifyOption == 1)
                        {
                            // Applies the same sharing lookup to the cash expense bill type. It
                            // uses the expense sharing settings as its gate.
                            sql =
                                "select top 1 b.billcode from Bill_SharedFeeBill a inner join Bill_SharedFeeIndex b on a.billnumberid=b.billnumberid and a.billtype=b.billtype where a.frombillnumberid=@billnumberid and a.frombilltype=@billtype and b.redword=0;";
                            var datafeemodify = conn.QueryFirstOrDefault(sql,
                                new { billnumberid = billnumberId, billtype = billType });
                            if (datafeemodify != null)
                            {
                                return $"单据已经被【{datafeemodify.billcode}】分摊了，请取消分摊后再执行全面修改!";
                            }
                        }


                        //委外费用单
                        if (message == string.Empty && billType == BillType.SUBCONTRACT_FEEBILL_VCHTYPE)
                        {
                            // For subcontract fee bills, the sharing check reads the subcontract
                            // fee and share-fee tables. It is gated by the subcontract settings.
                            if (UserConfigSetting.SubcontractSharefeeBillSharefeeModify &&
                                UserConfigSetting.SubcontractSharefeeBillSharefeeModifyOption == 1)
                            {
                                sql =
                                    "select top 1 b.billcode from Bill_SubcontractFeeBill a inner join Bill_SubcontractShareFeeIndex b on a.billnumberid=b.billnumberid and a.billtype=b.billtype where a.frombillnumberid=@billnumberid and a.frombilltype=@billtype and b.redword=0;";
                                var datafeemodify = conn.QueryFirstOrDefault(sql,
                                    new { billnumberid = billnumberId, billtype = billType });
                                if (datafeemodify != null)
                                {
                                    return $"单据已经被【{datafeemodify.billcode}】分摊了，请取消分摊后再执行全面修改!";
                                }
                            }
                            // The settlement check here has the same shape as the one for expense
                            // bills, but is gated by the subcontract settlement settings.
                            if (UserConfigSetting.SubcontractSharefeeBillSettlementModify &&
                                UserConfigSetting.SubcontractSharefeeBillSettlementModifyOption == 1)
                            {
                                sql =
                                    "select top 1 c.billcode from Bill_CompleteTotal a INNER JOIN Bill_ARAPIndex c ON a.MoneyBillNumberID=c.BillNumberID  where a.GoodsBillNumberID=@billnumberid and a.billtype=@billtype and c.redword=0;";
                                var datasetlmodify = conn.QueryFirstOrDefault(sql,
                                    new { billnumberid = billnumberId, billtype = billType });
                                if (datasetlmodify != null)
                                {
                                    return $"单据已经被【{datasetlmodify.billcode}】结算了，请取消结算后再执行全面修改!";
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes the returned text, so the caller receives a non-empty
                // string and treats it as a refusal.
                message = ex.Message;
            }
            return message;
        }

        [WebMethod]
        public BacthPrintHelper.ResultMsg BacthPrintBill(BillNumberIdDto dtos, int BillType)
        {
             // Passes the bill type first and then the ids. This order differs from the method's
             // own parameters.
             return ReportServiceContainer.PacketDataPrint(BillType, dtos);
        }

        /// <summary>
        /// Holds a bill type, a finance review value and a bill id. It uses the same key fields as
        /// the other bill DTOs.
        /// </summary>
        public class FinancialAuditDto
        {
           public int Billtype { get; set; }
           public int FinanceReview { get; set; }
           public long BillnumberId { get; set; }
        }

        /// <summary>
        /// 单据类型
        /// </summary>
        [EntityClass(LowerCaseKey = true)]
        public class BillTypeDto
        {
            /// <summary>
            /// 单据类型
            /// </summary>
            public int billtype { get; set; }
            /// <summary>
            /// 单据名称
            /// </summary>
            public string billname { get; set; }
            /// <summary>
            /// 单据分组码
            /// </summary>
            public string billmodule { get; set; }
            /// <summary>
            /// 单据分组名称
            /// </summary>
            public string billmodulename { get; set; }
            /// <summary>
            /// 排序字段
            /// </summary>
            public int sortid { get; set; }
            /// <summary>
            /// 主表名
            /// </summary>
            public string indextable { get; set; }
            /// <summary>
            /// 明细表名
            /// </summary>
            public string detailtable { get; set; }
        }
         
                
    }
 }
 #endregion
