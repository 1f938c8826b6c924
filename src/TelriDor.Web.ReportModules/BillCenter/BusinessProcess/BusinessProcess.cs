/*
 * Serves a bill-history report page. Initialize fills the page Context with default dates,
 * column-visibility flags, permission flags, the bill-type list and a data provider built from the
 * page parameters, while the constructor loads the user's grid column rights. The other public
 * members are web methods the page calls on demand: bulk financial-audit updates, checks for
 * custom columns, serial-number rows, audit events and print rights, pass-through calls for load
 * URLs and express and batch printing, and CanAllModify, a long chain of checks on whether a bill
 * may be fully edited. Each method that touches the database opens its own context from the
 * resolved factory in a using block and disposes it before returning, so calls share no
 * connection.
 */
using Galbenia.Web.Ajax;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using UI = Galbenia.Web.Script.UI;
using System.Data.SqlClient;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script;
using TelriDor.Versions;
using TelriDor.Web.ReportModules.Common.Dtos;
using TelriDor.Web.CoreModules.UI.Tools.Print;
using static TelriDor.Web.CoreModules.UI.Tools.Print.BillElectronicsService;
using TelriDor.Web.CoreModules.UI.Tools.BacthPrint;
using TelriDor.Web.CoreModules.Application.Application.Common.Dtos;


namespace TelriDor.Web.ReportModules.BillCenter.BusinessProcess
{
    //运营历程
    public class BusinessProcess:ReportBaseController<BusinessProcessPageParam>
    {

        /// <summary>
        /// Sets both ends of the default range to today and copies them into pageParams. IsFirst is
        /// also set before the data provider is built, so the provider receives parameters for a
        /// single-day first load.
        /// </summary>
        public override void Initialize()
        {
             base.Initialize();
             // Both dates come from the same helper, so the first load always covers just the
             // current day.
             Context["startDate"] = GetCruDate();
             Context["endDate"] = GetCruDate();
             Context["defaulTtime"] = "00:00:00";
             Context["isConfirmLimit"] = LimitSetting.LIMIT_TELLER_FUNDSMOVEBILLRECOGNISEDIN;//核销按钮
             Context["FinanceVisible"] = LimitSetting.LIMIT_FINANCE_AUDITING;//财务审核列
            //默认最新单据，且菜单栏有【工资发放单】时，默认勾选【显示在途单据】选框
            Context["isConfirmVisible"] = pageParams.BillType != null && pageParams.BillType.Split(',').Count() > 0 && Array.IndexOf(pageParams.BillType.Split(','), "310") > -1 ? true : false;
            // The page's date fields and the provider's parameters are taken from the same Context
            // values, so both start on the same range.
            pageParams.StartDate = Context["startDate"].ToString();
            pageParams.EndDate = Context["endDate"].ToString();
            pageParams.IsFirst = true;
            // Built only after StartDate, EndDate and IsFirst are assigned, because pageParams is
            // handed to its constructor. Moving this line above those assignments would build the
            // provider from unset values.
            Context["BusinessProcessDataSource"] = new BusinessProcessDataProvider(pageParams);
            // The value is a single comma-separated "key=label" string, not a collection; see
            // GetDropOrderList.
            Context["orderListItems"] = GetDropOrderList();//dropdownlist列表数据



            // Enabled only when the user setting is on and the version is neither S1 nor S3.
            Context["isuseacsystem"] = UserConfigSetting.isuseacsystem && !VersionInfo.IsS1OrS3Version();
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            // Every column-visibility flag from here down starts as true. None of them depends on
            // a setting.
            Context["billdateVisible"] = true;
            Context["billcodeVisible"] = true;
            Context["printcountVisible"] = true;
            Context["stypename"] = "分支机构";
            Context["isCapitalTransfer"] = false;
            // Called with no exclusions, so only the version and user-setting filters inside
            // GetBillTypeList apply.
            Context["billTypes"] = GetBillTypeList();
            Context["billtypeVisible"] = true;
            Context["issalebill"] = true;
            Context["totalqtyVisible"] = true;
            Context["ntotalmoneyVisible"] = true;
            Context["ntotalinmoneyVisible"] = true;
            Context["cwcheckVisible"] = true;
            Context["checkenameVisible"] = true;
            Context["checktimeVisible"] = true;
            Context["updateefullnameVisible"] = true;
            Context["lastupdatetimeVisible"] = true;
            Context["postnameVisible"] = true;
            Context["posttimeVisible"] = true;
            Context["commentVisible"] = true;
            Context["explainVisible"] = true;
            Context["npreferencemoneyVisible"] = true;


            // The key is isA8, but its value comes from the S9 version check.
            Context["isA8"] = VersionInfo.IsS9Version();
            Context["BillSettings_UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;
            // True only for the setting values "1" and "999"; any other value, including empty,
            // gives false.
            Context["ProdcutClassify"] = SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999";
            // Print and export buttons are tied to their own permission flags, read once when the
            // page initializes.
            Context["PrintButton"] = LimitSetting.LIMIT_VCH_PROGRESS_PRINT;
            Context["ExportButton"] = LimitSetting.LIMIT_VCH_PROGRESS_EXPORT;
            Context["BatchCopyVisible"] = LimitSetting.LIMIT_ALLOW_COPYBILL;
            // Express-bill printing is driven by a user setting rather than a permission, unlike
            // the buttons around it.
            Context["ExpressPrint"] = UserConfigSetting.UseBillelectronicsPrint;
            Context["AllModifyVisible"] = LimitSetting.LIMIT_BILL_ALLOWEDITOVERALLBILL;


        }

        /// <summary>
        /// Ignores the entity and always returns the page id with the suffix "_0", that is
        /// "LIMIT_VCH_SEARCH_0".
        /// </summary>
        public override string InitConfigId(UI.ConfigIdCreatorEntity entity)
        {
            string PageId = "LIMIT_VCH_SEARCH";
            return string.Format("{0}_0", PageId);
        }

        /// <summary>
        /// Uses the same page id that InitConfigId builds its config id from.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {

            return new ReportPageInfo()
            {
                PageID = "LIMIT_VCH_SEARCH",
                PageTitle = "经营历程",
            };
        }

        /// <summary>
        /// Get-only; it is assigned once in the constructor and reused for the life of the
        /// controller.
        /// </summary>
        public IPublicAppService PublicAppService { get; }
        /// <summary>
        /// 构造函数
        /// </summary>
        public BusinessProcess()
        {
            // Must be resolved before the next line, which calls it.
            PublicAppService = Resolve<IPublicAppService>();
            // Column rights are loaded for the "indexAudit" grid and the session's EID when the
            // controller is constructed. The instance therefore holds the rights of the user whose
            // request created it.
            DtColumns = PublicAppService.GetReportGridVisibleControlRight("indexAudit", SessionManager.EID);
        }

        /// <summary>
        /// 批量更新单据财务审核状态
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>

        [WebMethod]
        public void  UpdateBillCwCheck(List<FinancialAuditDto> list)
        {
            // Without the finance-audit permission the method returns without error and changes
            // nothing, so the caller cannot tell that nothing happened. With the permission, items
            // are executed one at a time on one connection. If one item throws, the items before
            // it stay updated and the items after it are not processed.
            if (!LimitSetting.LIMIT_FINANCE_AUDITING)
            {
                return;
            }

            using (IDbContext cn = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
            {
                // An empty list opens the connection and does nothing. A null list throws when
                // foreach starts.
                foreach (var item in list)
                {
                    SqlDbParameters p = new SqlDbParameters();
                    p.Add("@val",item.FinanceReview);
                    p.Add("@billnumberId",item.BillnumberId);
                    p.Add("@billtype",item.Billtype);
                    // The auditor column gets the current user's EID only when FinanceReview is 1.
                    // Any other value stores 0. For example, FinanceReview = 1 records the EID,
                    // and FinanceReview = 0 clears the auditor to 0.
                    p.Add("@cwchecker", item.FinanceReview == 1?SessionManager.EID:0);


                    // The batch updates only when the bill's first RedWord in V_BillIndexTable is
                    // 0. If no row matches, the subquery yields NULL, the comparison is not true,
                    // and nothing is updated. The same id and type pair is applied to every index
                    // table because the code does not pick the bill's own table; tables that lack
                    // the row just update zero rows.
                    string sql = @"
                    IF((SELECT TOP 1 RedWord FROM  V_BillIndexTable WHERE BillNumberId=@billnumberId AND BILLTYPE = @billtype)=0)
                    BEGIN
                        UPDATE   Bill_ARAPIndex SET FinanceReview=@val,FinancialAuditor=@cwchecker  WHERE BillNumberId=@billnumberId AND billtype = @billtype
                        UPDATE   Bill_RetailIndex SET FinanceReview=@val,FinancialAuditor=@cwchecker  WHERE BillNumberId=@billnumberId AND billtype = @billtype
                        UPDATE   Bill_FeeIndex SET FinanceReview=@val,FinancialAuditor=@cwchecker  WHERE BillNumberId=@billnumberId AND billtype = @billtype
                        UPDATE   Bill_CredenceIndex  SET FinanceReview=@val,FinancialAuditor=@cwchecker  WHERE BillNumberId=@billnumberId AND billtype = @billtype
                        UPDATE   Bill_FundIndex SET FinanceReview=@val,FinancialAuditor=@cwchecker  WHERE BillNumberId=@billnumberId AND billtype = @billtype
                        UPDATE   Bill_BuyIndex SET FinanceReview=@val,FinancialAuditor=@cwchecker  WHERE BillNumberId=@billnumberId AND billtype = @billtype
                        UPDATE  Bill_AdjustPriceIndex SET FinanceReview=@val,FinancialAuditor=@cwchecker  WHERE BillNumberId=@billnumberId AND billtype = @billtype
                        UPDATE  Bill_SaleIndex SET FinanceReview=@val,FinancialAuditor=@cwchecker  WHERE BillNumberId=@billnumberId AND billtype = @billtype
                        UPDATE  Bill_StockIndex SET FinanceReview=@val,FinancialAuditor=@cwchecker  WHERE BillNumberId=@billnumberId AND billtype = @billtype
                        UPDATE  Bill_SharedFeeIndex SET FinanceReview=@val,FinancialAuditor=@cwchecker  WHERE BillNumberId=@billnumberId AND billtype = @billtype
                        UPDATE  Bill_VIPChargeIndex SET FinanceReview=@val,FinancialAuditor=@cwchecker  WHERE BillNumberId=@billnumberId AND billtype = @billtype
                        UPDATE  Bill_VipPointExchangeIndex SET FinanceReview=@val,FinancialAuditor=@cwchecker  WHERE BillNumberId=@billnumberId AND billtype = @billtype  
                        UPDATE  Bill_SelfMadeIndex SET FinanceReview=@val,FinancialAuditor=@cwchecker  WHERE BillNumberId=@billnumberId AND billtype = @billtype
                        UPDATE  Bill_SubcontractIndex SET FinanceReview=@val,FinancialAuditor=@cwchecker  WHERE BillNumberId=@billnumberId AND billtype = @billtype  
                        UPDATE  Bill_SelfMadeShareFeeIndex SET FinanceReview=@val,FinancialAuditor=@cwchecker  WHERE BillNumberId=@billnumberId AND billtype = @billtype
                        UPDATE  Bill_SubcontractShareFeeIndex SET FinanceReview=@val,FinancialAuditor=@cwchecker  WHERE BillNumberId=@billnumberId AND billtype = @billtype 
                        UPDATE  Bill_SelfMadeStockIndex SET FinanceReview=@val,FinancialAuditor=@cwchecker  WHERE BillNumberId=@billnumberId AND billtype = @billtype    
                        UPDATE  Bill_SubcontractStockIndex SET FinanceReview=@val,FinancialAuditor=@cwchecker  WHERE BillNumberId=@billnumberId AND billtype = @billtype              
                    END
                ";
                    // One round trip per item, all with the same SQL text and fresh parameters.
                    cn.Execute(sql, p);
                }
            }
        }

        #region  单据加载

        /// <summary>
        /// Formats with the invariant culture, so the result is always "yyyy-MM-dd" with dashes and
        /// a Gregorian year whatever the server culture is. The day is the server's local date.
        /// </summary>
        private string GetCruDate()
        {
            return DateTime.Today.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo);
        }
        /// <summary>
        /// 获取单据类型
        /// </summary>
        /// <returns></returns>
        private List<BillTypeDto> GetBillTypeList(List<BillType> excludeBillTypes = null) 
        {
            // When Assets is 1, names come from Sys_BillName as stored. Otherwise the rows for
            // bill types 84, 85 and 78 get fixed names written in the query, and every other type
            // keeps its stored BillName.
            string sql = UserConfigSetting.Assets == 1 ? "SELECT Billtype,BillName,BillModule,BillModuleName,SortId,IndexTable,DetailTable FROM dbo.Sys_BillName "
                                                          : @"SELECT Billtype,
                    CASE billtype WHEN 84 THEN '固定资产购买单'
                    WHEN 85 THEN '固定资产变卖单'
                    WHEN 78 THEN '固定资产折旧单'
                    ELSE BillName END AS BillName,BillModule,BillModuleName,SortId,IndexTable,DetailTable
                    FROM dbo.Sys_BillName";

            // On S6 and S9 versions a fixed set of bill types is removed from the list.
            if (VersionInfo.IsS6Version()|| VersionInfo.IsS9Version())
            {
                sql += " where billtype not in (177,178,179,180,182,186,191,197,198,200,196,192,195)";
            }

            // The S1/S3 exclusion list repeats the S6/S9 list and adds further codes.
            if (VersionInfo.IsS1OrS3Version())
            {
                sql += " where billtype not in (177,178,179,180,182,186,191,197,198,200,196,192,195,165,166,167,168,169,170,171,172,173,174,175,148,150,149,151,139,126)";
            }

            // Adds "where 1=1" when no version filter was added, so every later filter can start
            // with " and ". For example, on a version with neither filter the query ends "... FROM
            // dbo.Sys_BillName where 1=1 and billtype not in (187,188)" when IfSType is off.
            if (!sql.Contains(" where "))
            {
                sql += " where 1=1";
            }

            // Types 187 and 188 are shown only when IfSType is on.
            if (!UserConfigSetting.IfSType)
            {
                sql += " and billtype not in (187,188)";
            }

            // CheckCanSerial is the S1/S3 version check, so type 203 appears only on those
            // versions.
            if (!CheckCanSerial())
            {
                sql += " and billtype not in (203)";
            }

            // The invoice types 400 to 405 are listed only when the invoice setting is on.
            if (!UserConfigSetting.IsInvoice)
            {
                sql += " and billtype not in (400,401,402,403,404,405)";
            }
          
            // A null or empty list adds nothing. Otherwise each enum member is cast to its int
            // value. For example, members with values 11 and 45 append " and billtype not
            // in(11,45) ".
            if (excludeBillTypes != null && excludeBillTypes.Count > 0)
            {
                sql += " and billtype not in(" + string.Join(",", excludeBillTypes.ToList().ConvertAll(item => ((int)item).ToString()))+") ";
            }

            using (IDbContext cn = IocInstance.Resolve<IDbContextFactory>( string.Empty).Create())
            {
                // Rows are mapped onto BillTypeDto, whose properties are lower-case to match the
                // lower-case keys its EntityClass attribute requests.
                return cn.Query<BillTypeDto>(sql).ToList();
            }
        }

        [WebMethod]
        public bool HasDefine(int billtype)
        {
            // Counts user-defined columns on the header part (DetailPart = 0) of this bill type
            // that are marked for display. Rows from the left join with no user-defined column are
            // dropped by the uf.IsDisplay = 1 filter, so the result is true only when at least one
            // displayed custom header column exists.
            using (IDbContext cn = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
            {
                string defineSql = @"select count(*) ct From Sys_Column_ConfigMoudle scc 
left join  Sys_Column_UserDefine uf ON uf.ConfigModuleID = scc.ConfigModuleID  LEFT JOIN Sys_Column_UserDefineDisplayName ufName ON uf.ColumnID= ufName.ColumnID 
where scc.BillType=@billtype and scc.DetailPart=0 and uf.IsDisplay=1 ";

                SqlDbParameters pp = new SqlDbParameters();
                pp.Add("@billtype",billtype);
                return cn.ExecuteScalar<int>(defineSql, pp) > 0;
            }
        }

        [WebMethod]
        public bool IsSerialBill(List<BillTypeIdDto> dtos)
        {
            // Returns true as soon as any requested bill is found in its type's serial-detail
            // table, and false when none is found or dtos is empty.
            using (IDbContext cn = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
            {

                // Groups the ids by bill type, so each type's serial table is queried once. For
                // example, the inputs (11, 1), (11, 2), (45, 3) give two groups: type 11 with ids
                // [1, 2] and type 45 with [3]. Every group has at least one id.
                foreach (var item in dtos.AsEnumerable().GroupBy(c => new { c.BillType }).Select(s => new { BillType = s.First().BillType, BillNumberIds = s.Select(p => p.BillNumberId).ToList() }).ToList())
                {

                    SqlDbParameters typeParams = new SqlDbParameters();
                    typeParams.Add("@billtype", item.BillType);
                    string st = "SELECT TOP 1 SerialDetailTable FROM SYS_BILLNAME WHERE BILLTYPE=@billtype";

                    // A null row means the type is not in SYS_BILLNAME; that group is skipped.
                    var tbl = cn.SelectFirstRow(st, typeParams);

                    if (tbl != null)
                    {
                        // Convert.ToString turns a database NULL into an empty string, so a
                        // missing table name and a blank one are treated alike by the check below.
                        string serialtable = Convert.ToString(tbl["serialdetailtable"]);

                        // An empty name means the type has no serial-detail table, and its ids are
                        // not checked.
                        if (serialtable != "")
                        {
                            SqlDbParameters idParams = new SqlDbParameters();
                            List<string> idNames = new List<string>();
                            // Gives each id its own numbered parameter ("@billnumberid0",
                            // "@billnumberid1", ...) so the IN list is built from parameter names,
                            // not values.
                            for (int i = 0; i < item.BillNumberIds.Count; i++)
                            {
                                string name = "@billnumberid" + i;
                                idParams.Add(name, item.BillNumberIds[i]);
                                idNames.Add(name);
                            }

                            // The table name comes from the SYS_BILLNAME lookup and is placed
                            // directly in the text; only the ids are passed as parameters. The
                            // batch always returns one row with RET set to 1 or 0.
                            string strsql = $@"IF EXISTS (SELECT  TOP 1 BILLNUMBERID FROM {serialtable}  WHERE  BILLNUMBERID IN ({string.Join(",", idNames)}))
                                                                                                                        SELECT 1  AS RET  ELSE SELECT 0  AS RET ";

                            var chkTbl = cn.SelectFirstRow(strsql, idParams);

                            if (chkTbl != null)
                            {
                                // RET is compared as text, so only a value whose string form is
                                // exactly "1" counts as a hit.
                                if (Convert.ToString(chkTbl["ret"]) == "1")
                                {
                                    return true;
                                }
                            }
                        }

                    }
                }
            }
            // Reached only when no group found any of its ids.
            return false;
        }

        private bool CheckCanSerial()
        {
            // The serial-number bill type is tied to the S1/S3 version check, not to a separate
            // setting.
            return VersionInfo.IsS1OrS3Version();
        }

        //判断是否包含审批单据
        [WebMethod]
        [NeedSyncProxy]
        public bool IsContainAudit(long BillnumberID, int BillType)
        {
            //判断是否是审批单据
            using (IDbContext cn = IocInstance.Resolve<IDbContextFactory>( string.Empty).Create())
            {
                // Returns true when Bill_AuditingEvent holds at least one row for this bill id and
                // type, and false when it holds none.
                SqlDbParameters pp = new SqlDbParameters();
                pp.Add("@BillNumberID", BillnumberID);
                pp.Add("@BillType", BillType);
                if (cn.ExecuteScalar<int>("SELECT COUNT(*) FROM Bill_AuditingEvent WHERE BillNumberId = @BillNumberID AND BillType = @BillType", pp) == 0)
                    return false;

                return true;
            }



        }

        private string GetDropOrderList()
        {
            // Pairs are "key=label" separated by commas. The "{0}" just after the dealbtype label
            // is filled by string.Format at the end, so any text appended before that call must
            // contain no braces.
            string data = "billdate=单据日期,billcode=单据编号,printcount=打印次数,billtype=单据类型,etype=职员,dtype=部门,dealbtype=往来单位{0},totalqty=合计数量,atype=银行账户,totalinmoney=收付款金额,financereview=财务审核,makername=制单人,createdate=制单时间,revisername=修改人,lastupdatetime=修改时间,PostTime=过账时间,comment=摘要,explain=说明,ntotalmoney=原币合计金额,ntotalinmoney=原币收付款金额,currencyname=币种,redreason=红冲原因";
            // The branch column is offered for sorting only when IfSType is on.
            if (UserConfigSetting.IfSType)
            {
                data += ",stype=分支机构";
            }
            // The totalmoney entry is appended only when IsForeignCurrency is on.
            if (UserConfigSetting.IsForeignCurrency)
            {
                data += ",totalmoney=合计金额";
            }

            // When UsedThirdPartyPay is on, a btype entry is inserted right after dealbtype.
            // Otherwise the placeholder becomes empty and dealbtype is followed directly by
            // totalqty.
            data = string.Format(data, UserConfigSetting.UsedThirdPartyPay ? ",btype=结算单位" : "");

            return data;
        }
        #endregion

        #region  判断批次
        //判断是否含有序列号
        [WebMethod]
        [NeedSyncProxy]
        public bool IsContainSerial(string nbillids)
        {
            // The ids reach the stored procedure as one string parameter, in whatever format the
            // caller sends. The procedure's return value is inverted here: 0 gives true, and any
            // other value gives false.
            int retVal = 0;
            using (IDbContext cn = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
            {
                SqlDbParameters p = new SqlDbParameters();

                p.Add("@BILLNUMBERIDS", nbillids);

                retVal = cn.ExecuteReturnValueProcedure("Web_CheckContainSerial", p);
            }
            if (retVal != 0)
                return false;

            return true;
        }
        #endregion

        #region  绑定单据

        /// <summary>
        /// Passes the bill type straight to SelectorUtilsService and returns its result unchanged.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        #endregion

        #region 快递单打印

        /// <summary>
        /// Resolves the electronics service on each call and returns its per-bill results as given.
        /// </summary>
        [WebMethod]
        public List<ExpressBirdHelper.ExpressResultInfo> ExpressPrint(List<BillTypeInfoDto> dtos)
        {
            return Resolve<IBillElectronicsService>().ExpressPrint(dtos);
        }


        #endregion

        #region 配送单、销售单打印


        /// <summary>
        /// Returns true only for a retail sale with the retail-print right or a sale with the
        /// sale-print right. Every other bill type returns false whatever rights the user has.
        /// </summary>
        [WebMethod]
        public bool CheckPrint(int billType)
        {
            if (billType == (int)BillType.RETAILSALE_VCHTYPE && LimitSetting.LIMIT_RETAIL_PRINT)
            {
                return true;
            }
            else if (billType == (int)BillType.SALE_VCHTYPE && LimitSetting.LIMIT_SALE_PRINT)
            {
                return true;
            }
            return false;
        }

        #endregion

        #region 全面修改
        /// <summary>
        /// One row of an UpdateBillCwCheck request. FinanceReview goes straight into the index
        /// tables, and the value 1 also records the current user as auditor.
        /// </summary>
        public class FinancialAuditDto
        {
            public int Billtype { get; set; }
            public int FinanceReview { get; set; }
            public long BillnumberId { get; set; }
        }

        /// <summary>
        /// Returns an empty string when full modification is allowed, or otherwise a message. Each
        /// check runs only while err is still empty, so the first failure wins. The fee-bill and
        /// freight checks return their message directly, and any exception's message is also
        /// returned as err.
        /// </summary>
        [WebMethod]
        public string CanAllModify(long billnumberId, BillType billType)
        {
            // An unactivated account is refused before any database work.
            if (!SysDataSetting.IfValidateAccount)
            {
                return "未激活，不能全面修改！";
            }
            string err = string.Empty;
            try
            {
                string sql = string.Empty;
                using (IDbContext cn = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
                {
                    SqlDbParameters p = new SqlDbParameters();
                    IHashObject billRow = null;
                    DateTime billDate = DateTime.MinValue;
                    // err was just set to empty, so this first block always runs.
                    if (err == string.Empty)
                    {
                        //判断单据的录单日期
                        sql = String.Format("SELECT billdate,importtype FROM {0} WHERE BillNumberID=@billnumberid AND BillType=@billtype ", BillTypeOfTable.GetIndexTable(billType));
                        p.Add("@billnumberid", billnumberId);
                        // These parameters stay on p and are reused by the period, costing-method
                        // and import-type queries that follow. @SID is added to the same set
                        // below.
                        p.Add("@billtype", billType);

                        billRow = cn.SelectFirstRow(sql, p);
                        if (billRow == null)
                        {
                            return "单据不存在，不能全面修改!";
                        }

                        // billDate is also used by the frozen-date check, which is why it is
                        // declared outside this block.
                        billDate = Convert.ToDateTime(billRow["billdate"]);//单据的录单日期

                        sql = "SELECT startdate FROM Sys_MonthProc WHERE SID=@SID AND MonthNo='本期'";
                        p.Add("@SID", UserInfoSetting.SID);
                        // Expects a current-period row for the user's SID. If there is none,
                        // indexing the null row throws, and the catch returns the exception
                        // message as the result.
                        DateTime startDate = Convert.ToDateTime(cn.SelectFirstRow(sql, p)["startdate"]);//启用日期
                        // A bill dated before the current period's start is refused. For example,
                        // a bill from the previous period fails, and a bill on the start date
                        // passes.
                        if (billDate < startDate)
                        {
                            err = "单据录单日期小于本期开始日期，不能全面修改!";
                        }



                    }

                    //判断是否在业务冻结日之前

                    if (err == string.Empty)
                    {
                        // HAVING makes the query return no row at all when no frozen date exists.
                        // The null is then replaced with an empty HashObject, and its zero Count
                        // skips the check.
                        sql = @"SELECT MAX(frozendate)  frozendate FROM Sys_FrozenBusiness WHERE  frozendate IS NOT NULL
                                    HAVING MAX(frozendate)IS NOT NULL";
                        IHashObject row = cn.SelectFirstRow(sql);
                        if (row == null)
                        {
                            row = new HashObject();
                        }
                        IHashObject dr = row;

                        if (dr.Count != 0)
                        {
                            DateTime frozendate = Convert.ToDateTime(dr["frozendate"]);
                            // Only bills strictly earlier than the latest frozen date are refused;
                            // a bill on that date passes.
                            if (billDate < frozendate)
                            {
                                err = "单据日期小于业务冻结时间，不能全面修改!";
                            }
                        }
                    }

                    // Bill types in this list skip the costing-method check, since they are left
                    // out by the condition below.
                    List<BillType> noCostMethod = new List<BillType>() { BillType.PAYMENT_VCHTYPE, BillType.StockBill, BillType.FeeBill, BillType.RetreatFreightBill, BillType.SUBCONTRACT_FEEBILL_VCHTYPE, BillType.AssembleDisassembleBill };
                    //判断商品核算方式是否全部为移动加权
                    if (err == string.Empty && !noCostMethod.Contains(billType))
                    {
                        string unionAll = string.Empty;
                        // A second detail table is added with UNION ALL only when BillTypeOfTable
                        // returns one for this type.
                        if (!string.IsNullOrEmpty(BillTypeOfTable.GetDetailTable2(billType)))
                        {
                            unionAll = $@"Union All
	                                    SELECT TOP 3 b.FullName  FROM {BillTypeOfTable.GetDetailTable2(billType)} a 
	                                    INNER JOIN Bas_PType b ON a.PID=b.PID
                                        WHERE a.BillNumberID=@billnumberid AND a.BillType=@billtype AND b.CostingMethod NOT IN (0,2)";
                        }

                        // Joins up to three product names from each detail table whose
                        // CostingMethod is neither 0 nor 2, separated by spaces and trimmed. An
                        // empty result means every product passes. For example, two offending
                        // products A and B give "A B".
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
                                        {unionAll}
                                    ) a
                                   SELECT @a=LTRIM(RTRIM(ISNULL(@a,'')))
                                   SELECT @a FullName
                                    ";
                        // Runs with p, which still holds @billnumberid and @billtype from the
                        // first query.
                        IHashObject tmp = cn.SelectFirstRow(sql, p);
                        if (tmp == null)
                        {
                            tmp = new HashObject();
                        }
                        IHashObject dr = tmp;
                        if (dr.Count != 0)
                        {
                            string FullName = string.Empty;
                            FullName = Convert.ToString(dr["fullname"]);
                            if (FullName != "")
                            {
                                err = "单据中存在不是移动加权/全月平均的商品【" + FullName + "】等，不能全面修改!";
                            }
                        }
                    }
                    //判断是否是委外领料
                    if (err == string.Empty)
                    {
                        // Only TallyBill and VchStockAlterBill are checked. Their import types
                        // -610 and -609 are refused with the message below.
                        if (billType == BillType.TallyBill || billType == BillType.VchStockAlterBill)
                        {
                            sql = String.Format("SELECT importtype FROM {0} WHERE BillNumberID=@billnumberid AND BillType=@billtype ", BillTypeOfTable.GetIndexTable(billType));
                            IHashObject row = cn.SelectFirstRow(sql, p);
                            if (row == null)
                            {
                                row = new HashObject();
                            }
                            IHashObject dr = row;

                            if (dr.Count != 0)
                            {
                                int importType = Convert.ToInt32(dr["importtype"]);
                                if (importType == -610 || importType == -609)
                                {
                                    err = "由（委外）验收单生成的领料单（委外发料单）不能全面修改!";
                                }
                            }
                        }
                    }
                    //判断是否开启了采购入库结算单修改、结算单选项了修改
                    string buysettlementmodify = String.Empty;
                    string buysettlementmodifyoption = String.Empty;
                    string buyinvoicemodify = String.Empty;
                    string buyinvoicemodifyoption = String.Empty;
                    string indextable = string.Empty;
                    if (err == string.Empty)
                    {
                        // Maps purchase, sale and subcontract types to the config names and index
                        // table used by the settlement and invoice checks. Other types leave all
                        // five strings empty.
                        switch (billType)
                        {
                            case BillType.BUY_VCHTYPE:
                            case BillType.PurchaseApplyBill:
                                buysettlementmodify = "buybillsettlementmodify";
                                buysettlementmodifyoption = "buybillsettlementmodifyoption";
                                buyinvoicemodify = "buybillinvoicemodify";
                                buyinvoicemodifyoption = "buybillinvoicemodifyoption";
                                indextable = "Bill_BuyIndex";
                                break;
                            case BillType.SALE_VCHTYPE:
                            case BillType.SALEBACK_VCHTYPE:
                                buysettlementmodify = "salebillsettlementmodify";
                                buysettlementmodifyoption = "salebillsettlementmodifyoption";
                                buyinvoicemodify = "salebillinvoicemodify";
                                buyinvoicemodifyoption = "salebillinvoicemodifyoption";
                                indextable = "Bill_SaleIndex";
                                break;
                            case BillType.SubcontractBill:
                            case BillType.ReplaceoffBill:
                                buysettlementmodify = "subcontractbillsettlementmodify";
                                buysettlementmodifyoption = "subcontractbillsettlementmodifyoption";
                                buyinvoicemodify = "subcontractbillinvoicemodify";
                                buyinvoicemodifyoption = "subcontractbillinvoicemodifyoption";
                                indextable = "Bill_SubcontractIndex";
                                break;
                            default:
                                break;

                        }
                    }

                    if (err == string.Empty)
                    {
                        // Looks for a settlement only when both config entries have Value 1. It
                        // then returns the code of the earliest non-red-word money bill linked to
                        // this goods bill through Bill_CompleteTotal. Otherwise it returns an
                        // empty BillCode, which passes.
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
                                    FROM " + indextable + @" a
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
                        // A new parameter set is built because this query uses names that differ
                        // from the earlier ones.
                        p = new SqlDbParameters();
                        p.Add("@settlementmodify", buysettlementmodify);
                        p.Add("@settlementmodifyoption", buysettlementmodifyoption);
                        p.Add("@BillNumberID", billnumberId);
                        p.Add("@BillType", (int)billType);
                        IHashObject row = cn.SelectFirstRow(sql, p);
                        if (row == null)
                        {
                            row = new HashObject();
                        }
                        IHashObject dr = row;

                        if (dr.Count != 0)
                        {
                            string BillCode = string.Empty;
                            BillCode = Convert.ToString(dr["billcode"]);
                            if (BillCode != "")
                            {
                                err = "单据已经被【" + BillCode + "】结算了，请取消结算后再执行全面修改";
                            }
                        }
                    }

                    if (err == string.Empty)
                    {
                        // With both invoice settings on, finds the earliest invoice taken from
                        // either Bill_Invoice_PType or Bill_InvoiceBill that references this bill.
                        // It is only counted when the bill's MakeOutMode is not 0.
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
                                FROM " + indextable + @" a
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
                        // A fresh set again, matching the parameter names of the invoice query.
                        p = new SqlDbParameters();
                        p.Add("@invoicemodify", buyinvoicemodify);
                        p.Add("@invoicemodifyoption", buyinvoicemodifyoption);
                        p.Add("@billnumberid", billnumberId);
                        p.Add("@billtype", (int)billType);
                        IHashObject row = cn.SelectFirstRow(sql, p);
                        if (row == null)
                        {
                            row = new HashObject();
                        }
                        IHashObject dr = row;
                        if (dr.Count != 0)
                        {
                            string BillCode = string.Empty;
                            BillCode = Convert.ToString(dr["billcode"]);
                            if (BillCode != "")
                            {
                                err = "单据已经被【" + BillCode + "】开票了，请取消开票后再执行全面修改";
                            }
                        }
                    }

                    //费用单：组装拆卸生成的不能全面修改
                    if (err == string.Empty && billType == BillType.FeeBill)
                    {
                        // Reuses the index row loaded at the start instead of querying importtype
                        // again.
                        IHashObject dr = billRow;

                        // Fee bills with import type -784, -785 or -786 are refused at once with a
                        // message for each type.
                        if (Convert.ToInt32((dr["importtype"])) == -784)
                        {
                            return "组装拆卸生成的费用单，不能全面修改！";
                        }
                        else if (Convert.ToInt32((dr["importtype"])) == -785)
                        {
                            return "销售出库生成的费用单，不能全面修改！";
                        }
                        else if (Convert.ToInt32((dr["importtype"])) == -786)
                        {
                            return "采购入库生成的费用单，不能全面修改！";
                        }

                        //费用单：判断运费单是否被分摊
                        if (UserConfigSetting.ExpenseBillSharefeeModify && UserConfigSetting.ExpenseBillSharefeeModifyOption == 1)
                        {
                            sql = "select top 1 b.billcode from Bill_SharedFeeBill a inner join Bill_SharedFeeIndex b on a.billnumberid=b.billnumberid and a.billtype=b.billtype where a.frombillnumberid=@billnumberid and a.frombilltype=@billtype and b.redword=0;";
                            // Parameters are passed as an anonymous object, and the row comes back
                            // dynamic, so billcode is read by name. A null result means no
                            // non-red-word sharing bill exists.
                            var obj = cn.QueryFirstOrDefault(sql, new { billnumberId, billType });
                            if (obj != null)
                            {
                                return string.Format("单据已经被【{0}】分摊了，请取消分摊后再执行全面修改!", obj.billcode);
                            }
                        }
                        //费用单：判断是否结算
                        if (UserConfigSetting.ExpenseBillSettlementModify && UserConfigSetting.ExpenseBillSettlementModifyOption == 1)
                        {
                            // Follows Bill_CompleteTotal from this fee bill to non-red-word money
                            // bills and reports the first one found.
                            sql = "select top 1 c.billcode from Bill_CompleteTotal a INNER JOIN Bill_ARAPIndex c ON a.MoneyBillNumberID=c.BillNumberID  where a.GoodsBillNumberID=@billnumberid and a.billtype=@billtype and c.redword=0;";
                            var obj = cn.QueryFirstOrDefault(sql, new { billnumberId, billType });
                            if (obj != null)
                            {
                                return String.Format("单据已经被【{0}】结算了，请取消结算后再执行全面修改!", obj.billcode);
                            }
                        }
                    }


                    //返运费：判断是否被分摊
                    if (err == string.Empty && billType == BillType.RetreatFreightBill)
                    {
                        // Returned-freight bills are gated by the same expense-bill sharing
                        // settings as fee bills.
                        if (UserConfigSetting.ExpenseBillSharefeeModify && UserConfigSetting.ExpenseBillSharefeeModifyOption == 1)
                        {
                            sql = "select top 1 b.billcode from Bill_SharedFeeBill a inner join Bill_SharedFeeIndex b on a.billnumberid=b.billnumberid and a.billtype=b.billtype where a.frombillnumberid=@billnumberid and a.frombilltype=@billtype and b.redword=0;";
                            var obj = cn.QueryFirstOrDefault(sql, new { billnumberId, billType });
                            if (obj != null)
                            {
                                return string.Format("单据已经被【{0}】分摊了，请取消分摊后再执行全面修改!", obj.billcode);
                            }
                        }
                    }

                    //运费单：判断是否被分摊
                    if (err == string.Empty && billType == BillType.SUBCONTRACT_FEEBILL_VCHTYPE)
                    {
                        //委外分摊费用单
                        if (UserConfigSetting.SubcontractSharefeeBillSharefeeModify && UserConfigSetting.SubcontractSharefeeBillSharefeeModifyOption == 1)
                        {
                            sql = "select top 1 b.billcode from Bill_SubcontractFeeBill a inner join Bill_SubcontractShareFeeIndex b on a.billnumberid=b.billnumberid and a.billtype=b.billtype where a.frombillnumberid=@billnumberid and a.frombilltype=@billtype and b.redword=0;";
                            var obj = cn.QueryFirstOrDefault(sql, new { billnumberId, billType });
                            if (obj != null)
                            {
                                return string.Format("单据已经被【{0}】分摊了，请取消分摊后再执行全面修改!", obj.billcode);
                            }
                        }

                        //判断委外运费是否结算
                        if (UserConfigSetting.SubcontractSharefeeBillSettlementModify && UserConfigSetting.SubcontractSharefeeBillSettlementModifyOption == 1)
                        {
                            sql = "select top 1 c.billcode from Bill_CompleteTotal a INNER JOIN Bill_ARAPIndex c ON a.MoneyBillNumberID=c.BillNumberID  where a.GoodsBillNumberID=@billnumberid and a.billtype=@billtype and c.redword=0;";
                            var obj = cn.QueryFirstOrDefault(sql, new { billnumberId, billType });
                            if (obj != null)
                            {
                                return String.Format("单据已经被【{0}】结算了，请取消结算后再执行全面修改!", obj.billcode);
                            }
                        }

                    }




                }
            }
            catch (Exception ex)
            {
                // Any failure, including a missing period row, becomes the returned message, so
                // the page treats it like a refusal.
                err = ex.Message;
            }
            // An empty string here means every check passed.
            return err;
        }

        #endregion


        #region 批量打印 
        /// <summary>
        /// Forwards to ReportServiceContainer.PacketDataPrint with the bill type first and the ids
        /// second, which is the reverse of this method's parameter order.
        /// </summary>
        [WebMethod]
        public BacthPrintHelper.ResultMsg BacthPrintBill(BillNumberIdDto dtos, int BillType)
        {
            return ReportServiceContainer.PacketDataPrint(BillType, dtos);
        }


        #endregion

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
            /// 模块
            /// </summary>
            public string billmodule { get; set; }
            /// <summary>
            /// 模块名称
            /// </summary>
            public string billmodulename { get; set; }
            /// <summary>
            /// 排序
            /// </summary>
            public int sortid { get; set; }
            /// <summary>
            /// 索引表
            /// </summary>
            public string indextable { get; set; }
            /// <summary>
            /// 明细表
            /// </summary>
            public string detailtable { get; set; }
        }
    }


}
