/*
 * Drives the 往来对账明细表 report page and its client calls. Initialize runs first: it stores the
 * selected bill types in pageParams, then fills Context with permission flags, masks for amounts
 * the user may not view, the currency list, column switches derived from CheckMode and user
 * settings, and two data providers built from the same pageParams. The web methods then serve the
 * page. Three list queries share one stored procedure and differ only in resultType.
 * dealCheckAccount and doReconciliation set or toggle the check-account mark. GetBillType and
 * Update read and save the per-EID bill type selection. BatchSkFk generates gathering and payment
 * bills in one call.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Arap.GatheringBill;
using TelriDor.Web.CoreModules.Application.Arap.PaymentBill;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.ReportModules.Arap.BillJsAnalyze;
using System.Collections.Generic;
using System.Data;
using System.Linq;


namespace TelriDor.Web.ReportModules.Arap.ArApAuditAccount.SummaryDetail
{
    /// <summary>
    /// 往来对账明细表
    /// </summary>
    public class ArApAuditAccountSummaryDetail : ReportBaseController<ArApAuditAccountSummaryDetailPageParam>
    {
        public IPublicAppService PublicAppService;
        /// <summary>
        /// Resolves IPublicAppService once per page instance; within this class it is used only by
        /// BatchSkFk to save the generation record.
        /// </summary>
        public ArApAuditAccountSummaryDetail()
        {
            PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();

            // Sets the bill type list on pageParams before either data provider is created from
            // pageParams below.
            pageParams.BillType = GetBillType();
            Context["BillSettings_UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;//是否启用三方支付
            var currencyResults = GetAccountCurrency();
            Context["Currencies"] = currencyResults;
            var isForeignCurrency = UserConfigSetting.IsForeignCurrency;
            Context["IsForeignCurrency"] = isForeignCurrency;
            // The label shown for the 往来 wording becomes 结算 when third-party payment is enabled;
            // the flag itself is also put in Context above so the page can branch on it.
            if(UserConfigSetting.UsedThirdPartyPay)
                {
                Context["brains"] = "结算";
            }
            else
            {
                Context["brains"] = "往来";
            }
            Context["isExport"] = LimitSetting.LIMIT_BTYPE_RECONCILIATION_SUMMARY_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_BTYPE_RECONCILIATION_SUMMARY_PRINT;
            Context["isSearch"] = LimitSetting.LIMIT_BTYPE_RECONCILIATION_SUMMARY_SEARCH;

            // An empty string means the amount may be shown and "****" means it is masked. The
            // combined viewARAP mask is cleared only when both the receivable and the payable view
            // rights are held.
            Context["viewAR"] = LimitSetting.LIMIT_AMOUNTRECEIVABLE_DETAIL_VIEW ? "" : "****";
            Context["viewAP"] = LimitSetting.LIMIT_AMOUNTPAYABLE_DETAIL_VIEW ? "" : "****";
            Context["viewARAP"] = LimitSetting.LIMIT_AMOUNTRECEIVABLE_DETAIL_VIEW && LimitSetting.LIMIT_AMOUNTPAYABLE_DETAIL_VIEW ? "" : "****";

            // Two separate provider instances are built from the same pageParams, one for the main
            // grid and one for the detail grid, under different Context keys.
            var dataSource = new ArApAuditAccountSummaryDetailDataProvider(pageParams);
            var dataource_detail = new ArApAuditAccountSummaryDetailDataProvider(pageParams);
            Context["ArApAuditAccountSummaryDetailDataSource_grid"] = dataSource;
            Context["ArApAuditAccountSummaryDetailDataSource_grid_detail"] = dataource_detail;

            var gridtype = UserConfigSetting.Gridtype;
            var checkMode = pageParams.CheckMode;
            // Each of the following column flags can be true only when CheckMode is 1 or 2 and the
            // matching user setting is on. For any other CheckMode, including 0, every one is
            // false.
            if (checkMode == 2 || checkMode == 1)
            {
                if (UserConfigSetting.IfMultiCode)//多码模式
                {
                    Context["ifmulticode"] = true;
                }
                else
                {
                    Context["ifmulticode"] = false;
                }
            }
            else
            {
                Context["ifmulticode"] = false;
            }
            if (checkMode == 2 || checkMode == 1)
            {
                if (UserConfigSetting.mngcargospace) //货位显示
                {
                    Context["usecargo"] = true;
                }
                else
                {
                    Context["usecargo"] = false;
                }
            }
            else
            {
                Context["usecargo"] = false;
            }
            if (checkMode == 2 || checkMode == 1)
            {
                if (UserConfigSetting.IsFreeItem) //是否使用自定义栏目
                {
                    Context["usefreeitem"] = true;
                }
                else
                {
                    Context["usefreeitem"] = false;
                }
            }
            else
            {
                Context["usefreeitem"] = false;
            }
            if (checkMode == 2 || checkMode == 1)
            {
                if (UserConfigSetting.IfUseGoodsNumber) //批号显示
                {
                    Context["usegoodsnumber"] = true;

                }
                else
                {
                    Context["usegoodsnumber"] = false;
                }
            }
            else
            {
                Context["usegoodsnumber"] = false;
            }
            if (checkMode == 2 || checkMode == 1)
            {
                if (UserConfigSetting.IfUseProduceDate) //生产日期显示
                {
                    Context["useproducate"] = true;
                }
                else
                {
                    Context["useproducate"] = false;
                }
            }
            else
            {
                Context["useproducate"] = false;
            }
            if (checkMode == 2 || checkMode == 1)
            {
                if (UserConfigSetting.IfUseValidDate) //有效期显示
                {
                    Context["usevaliddate"] = true;
                }
                else
                {
                    Context["usevaliddate"] = false;
                }
            }
            else 
            {
                Context["usevaliddate"] = false;
            }
            // Gridtype picks the extra money columns. With 2 only discount is shown, with 1 only
            // tax, and with 4 both. For example, CheckMode 1, gridtype 4 and foreign currency on
            // gives showDiscount, showDiscountForeginCurrency, showTax and showTaxForeginCurrency
            // all true, while gridtype 3 gives all four false.
            if (checkMode == 2 || checkMode == 1)
            {
                if (gridtype == 2 || gridtype == 4)//折扣显示
                {
                    Context["showDiscount"] = true;
                    if (isForeignCurrency)
                    {
                        Context["showDiscountForeginCurrency"] = true;
                    }
                    else
                    {
                        Context["showDiscountForeginCurrency"] = false;
                    }
                }
                else
                {
                    Context["showDiscount"] = false;
                    Context["showDiscountForeginCurrency"] = false;
                }
            }
            else
            {
                Context["showDiscount"] = false;
                Context["showDiscountForeginCurrency"] = false;
            }
            if (checkMode == 2 || checkMode == 1)
            {
                if (gridtype == 1 || gridtype == 4) //税额显示
                {
                    Context["showTax"] = true;
                    if (isForeignCurrency)
                    {
                        Context["showTaxForeginCurrency"] = true;
                    }
                    else
                    {
                        Context["showTaxForeginCurrency"] = false;
                    }
                }
                else
                {
                    Context["showTax"] = false;
                    Context["showTaxForeginCurrency"] = false;
                }
            }
            else
            {
                Context["showTax"] = false;
                Context["showTaxForeginCurrency"] = false;
            }
            // When opened from the menu the currency id is 0, which matches the 综合本位币 entry that
            // GetAccountCurrency puts first. Otherwise the caller's CID is kept.
            if (pageParams.IsMenu) {
                Context["cid"] = 0;
            } else {
                Context["cid"] = pageParams.CID; //币别
            }
            if (checkMode == 2 || checkMode == 1)
            {
                if (UserConfigSetting.DoubleUnit) //双单位
                {
                    Context["showDoubleUnit"] = true;
                }
                else
                {
                    Context["showDoubleUnit"] = false;
                }
            }
            else
            {
                Context["showDoubleUnit"] = false;
            }

            // Unlike the flags above, bill detail is shown for every CheckMode except 0, so a
            // value such as 3 still shows it.
            if (checkMode == 0)//往来
            {
                Context["showBillDetail"] = false;//单据明细
                Context["showBillDetailForeginCurrency"] = false;//单据明细
            }
            else
            {
                Context["showBillDetail"] = true;//单据明细
                if (isForeignCurrency)
                {
                    Context["showBillDetailForeginCurrency"] = true;
                }
                else
                {
                    Context["showBillDetailForeginCurrency"] = false;
                }
            }
        }

        #region 自定义代码

        [WebMethod]
        public DataTable doSumARAPTotal(string billnumberidList, string billtypeList, string billidList, string bidList)
        {
            // Each web method opens its own context from the factory, and the using block disposes
            // it on return or on exception.
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dynamicParameters = new SqlDbParameters();
                dynamicParameters.Add("@billnumberidList", billnumberidList);
                dynamicParameters.Add("@billtypeList", billtypeList);
                dynamicParameters.Add("@billidList", billidList);
                dynamicParameters.Add("@bidList", bidList);
                dynamicParameters.Add("@resultType", 2);
                var dataTable = dbContext.QueryDataTable("Web_Query_ArApBillList", dynamicParameters, null, 36000, CommandType.StoredProcedure);

                return dataTable;
            }
        }
        [WebMethod]
        public DataTable getARBillLIst(string billnumberidList, string billtypeList, string billidList, string bidList)
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dynamicParameters = new SqlDbParameters();
                dynamicParameters.Add("@billnumberidList", billnumberidList);
                dynamicParameters.Add("@billtypeList", billtypeList);
                dynamicParameters.Add("@billidList", billidList);
                dynamicParameters.Add("@bidList", bidList);
                dynamicParameters.Add("@resultType", 3);
                var dataTable = dbContext.QueryDataTable("Web_Query_ArApBillList", dynamicParameters, null, 36000, CommandType.StoredProcedure);
                return dataTable;
            }

        }
        [WebMethod]
        public DataTable getAPBillLIst(string billnumberidList, string billtypeList, string billidList, string bidList)
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dynamicParameters = new SqlDbParameters();
                dynamicParameters.Add("@billnumberidList", billnumberidList);
                dynamicParameters.Add("@billtypeList", billtypeList);
                dynamicParameters.Add("@billidList", billidList);
                dynamicParameters.Add("@bidList", bidList);
                dynamicParameters.Add("@resultType", 4);
                var dataTable = dbContext.QueryDataTable("Web_Query_ArApBillList", dynamicParameters, null, 36000, CommandType.StoredProcedure);
                return dataTable;
            }
        }
        /// <summary>
        /// Sends the four lists and dealType to Web_SetCheckAccount. It always returns an empty
        /// string when the procedure completes, so the caller learns of a failure only through an
        /// exception.
        /// </summary>
        [WebMethod]
        public string dealCheckAccount(string billnumberidList, string billtypeList, string billidList, string bidList,int dealType)
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dynamicParameters = new SqlDbParameters();
                dynamicParameters.Add("@billnumberidList", billnumberidList);
                dynamicParameters.Add("@billtypeList", billtypeList);
                dynamicParameters.Add("@billidList", billidList);
                dynamicParameters.Add("@bidList", bidList);
                dynamicParameters.Add("@dealType", dealType);
               
                dbContext.ExecuteNonQueryProcedure("Web_SetCheckAccount", dynamicParameters, null, 36000);

                return "";
            }
        }
        /// <summary>
        /// Flips IsCheckAccount between '1' and '0' for one bill. The index table is chosen by the
        /// bill type code, grouped as marked by the branch comments. Types not listed return "1"
        /// without touching the database.
        /// </summary>
        [WebMethod]
        public string doReconciliation(string billnumberid, string billtype,string bid)
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dynamicParameters = new SqlDbParameters();
                dynamicParameters.Add("@billnumberid", billnumberid);
                dynamicParameters.Add("@billtype", billtype);
                dynamicParameters.Add("@bid", bid);
                // For these fund types, only the Bill_AddebtBill row matching both the bill number
                // and the partner bid is toggled. Bill_ARAPIndex is then set to 1 if no unchecked
                // Bill_AddebtBill row remains for that bill, and to 0 otherwise. So a bill with
                // two partner rows is marked checked only after both are toggled to 1.
                if (billtype == "129" || billtype == "128" || billtype == "115" || billtype == "116")//资金 
                {
                    return dbContext.ExecuteScalar<string>("UPDATE Bill_AddebtBill SET IsCheckAccount= (CASE WHEN IsCheckAccount='1' THEN '0' ELSE '1' END) WHERE BILLNUMBERID=@billnumberid and bid = @bid " +
                        " UPDATE Bill_ARAPIndex SET IsCheckAccount = 1 WHERE BillNumberID = @BillNumberID AND NOT EXISTS(SELECT BillNumberID FROM Bill_AddebtBill b WHERE b.IsCheckAccount = 0 AND b.BillNumberID = @BillNumberID) " +
                        "UPDATE Bill_ARAPIndex SET IsCheckAccount = 0 WHERE BillNumberID = @BillNumberID AND EXISTS(SELECT BillNumberID FROM Bill_AddebtBill b WHERE b.IsCheckAccount = 0 AND b.BillNumberID = @BillNumberID)", dynamicParameters);

                }
                else if (billtype == "116" || billtype == "115" || billtype == "129" || billtype == "128" || billtype == "190" || billtype == "4" || billtype == "66" || billtype == "450" || billtype == "189")//资金 
                {
                    // Toggles the whole bill in Bill_ARAPIndex; bid is passed but not used by this
                    // statement.
                    return dbContext.ExecuteScalar<string>("UPDATE Bill_ARAPIndex SET IsCheckAccount= (CASE WHEN IsCheckAccount='1' THEN '0' ELSE '1' END) WHERE BILLNUMBERID=@billnumberid",
                                                            dynamicParameters);
                }
                else if (billtype == "159")//凭证
                {
                    return dbContext.ExecuteScalar<string>("UPDATE Bill_CredenceIndex SET IsCheckAccount= (CASE WHEN IsCheckAccount='1' THEN '0' ELSE '1' END) WHERE BILLNUMBERID=@billnumberid", dynamicParameters);

                }
                else if (billtype == "36" || billtype == "93")//收支单
                {
                    return dbContext.ExecuteScalar<string>("UPDATE Bill_FundIndex SET IsCheckAccount= (CASE WHEN IsCheckAccount='1' THEN '0' ELSE '1' END) WHERE BILLNUMBERID=@billnumberid", dynamicParameters);

                }
                else if (billtype == "305" || billtype == "215")//零售单
                {
                    return dbContext.ExecuteScalar<string>("UPDATE Bill_RetailIndex SET IsCheckAccount= (CASE WHEN IsCheckAccount='1' THEN '0' ELSE '1' END) WHERE BILLNUMBERID=@billnumberid", dynamicParameters);

                }
                else if (billtype == "145" || billtype == "160" || billtype == "11" || billtype == "45")//销售单
                {
                    return dbContext.ExecuteScalar<string>("UPDATE Bill_SaleIndex SET IsCheckAccount= (CASE WHEN IsCheckAccount='1' THEN '0' ELSE '1' END) WHERE BILLNUMBERID=@billnumberid", dynamicParameters);
                }
                else if (billtype == "181" || billtype == "312")//会员卡业务
                {
                    return dbContext.ExecuteScalar<string>("UPDATE Bill_VIPChargeIndex SET IsCheckAccount= (CASE WHEN IsCheckAccount='1' THEN '0' ELSE '1' END) WHERE BILLNUMBERID=@billnumberid", dynamicParameters);
                }
                else if (billtype == "34" || billtype == "6" || billtype == "161")//采购单
                {
                    return dbContext.ExecuteScalar<string>("UPDATE Bill_BuyIndex SET IsCheckAccount= (CASE WHEN IsCheckAccount='1' THEN '0' ELSE '1' END) WHERE BILLNUMBERID=@billnumberid", dynamicParameters);
                }
                else if (billtype == "804" || billtype == "805")//外销采购/外销销售
                {
                    return dbContext.ExecuteScalar<string>("UPDATE Bill_SubcontractIndex SET IsCheckAccount= (CASE WHEN IsCheckAccount='1' THEN '0' ELSE '1' END) WHERE BILLNUMBERID=@billnumberid", dynamicParameters);
                }
                else if (billtype == "806")//外销调价单
                {
                    return dbContext.ExecuteScalar<string>("UPDATE Bill_SubcontractShareFeeIndex SET IsCheckAccount= (CASE WHEN IsCheckAccount='1' THEN '0' ELSE '1' END) WHERE BILLNUMBERID=@billnumberid", dynamicParameters);
                }
                else
                {
                    return "1";
                }

            }

        }
        /// <summary>
        /// Returns one row of contact, bank, tax and limit fields for the partner, with ISNULL
        /// turning missing assist values into '' or 0. Contacts with ShowOrder 0 and 1 fill the
        /// first and second link fields. Credit is read for the current SID. When no contact or
        /// credit row exists, the scalar subquery yields NULL rather than the ISNULL default,
        /// because ISNULL applies only inside a returned row.
        /// </summary>
        [WebMethod]
        public DataTable GetBtypeInfo(int bid)
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dynamicParameters = new SqlDbParameters();
                dynamicParameters.Add("@bid", bid);
                dynamicParameters.Add("@sid", UserInfoSetting.SID);
                var sql = @"
                SELECT UserCode s_usercode,ISNULL(b.Tel1,'') s_tel1,ISNULL(b.Tel2,'') s_tel2,ISNULL(b.Tel3,'') s_tel3,
                ISNULL(b.fax,'') s_fax,ISNULL(b.email,'') s_email,ISNULL(b.www,'') www,ISNULL(b.postcode,'') s_postcode,
                ISNULL(b.telandaddress,'') s_telandaddress,ISNULL(b.bankandacount,'') s_bankandacount,
                ISNULL(b.bank,'') s_bank,ISNULL(b.bankname,'') s_bankname,ISNULL(b.taxnumber,'') s_taxnumber,
                ISNULL(b.arlimittime,0) s_arlimittime,ISNULL(b.paymentltime,0) s_paymentltime,
                (SELECT ISNULL(c.LinkMan,'')  FROM Bas_BType_LinkMan c WHERE c.BID=@bid AND c.ShowOrder=0) s_linkman1,
                (SELECT ISNULL(c.LinkTel,'')  FROM Bas_BType_LinkMan c WHERE c.BID=@bid AND c.ShowOrder=0) s_linktel1,
                (SELECT ISNULL(c.LinkMobile,'')  FROM Bas_BType_LinkMan c WHERE c.BID=@bid AND c.ShowOrder=0) s_linkmobile1,
                (SELECT ISNULL(c.LinkAddress,'')  FROM Bas_BType_LinkMan c WHERE c.BID=@bid AND c.ShowOrder=0) s_linkaddress1,
                (SELECT ISNULL(c.LinkMan,'')  FROM Bas_BType_LinkMan c WHERE c.BID=@bid AND c.ShowOrder=1) s_linkman2,
                (SELECT ISNULL(c.LinkTel,'')  FROM Bas_BType_LinkMan c WHERE c.BID=@bid AND c.ShowOrder=1) s_linktel2,
                (SELECT ISNULL(c.LinkMobile,'')  FROM Bas_BType_LinkMan c WHERE c.BID=@bid AND c.ShowOrder=1) s_linkmobile2,
                (SELECT ISNULL(c.LinkAddress,'')  FROM Bas_BType_LinkMan c WHERE c.BID=@bid AND c.ShowOrder=1) s_linkaddress2,
                (SELECT ISNULL(d.Credit,0) FROM Bas_Btype_Credit d WHERE d.BID=@bid AND d.SID=@sid) s_credit,
                (SELECT CASE WHEN e.IsClient=1 THEN '客户' WHEN a.IsClient=2 THEN '供货商' ELSE '' END s_btypetype FROM Bas_BType e WHERE e.BID=@bid)  s_btypetype
                FROM Bas_BType a
                LEFT JOIN Bas_BType_Assist b
                ON a.BID=b.BID
                WHERE a.BID=@bid
                ";
                var dataTable = dbContext.QueryDataTable(sql, dynamicParameters);
                return dataTable;
            }

        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Passes straight through to SelectorUtilsService for the page URL of a bill type.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        #endregion

        /// <summary>
        /// The config id ignores entity and is always "LIMIT_BTYPE_RECONCILIATION_SUMMARY_0".
        /// </summary>
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            //跟进PageId+ConfigIDSuffix进行区分字段
            string pageID = "LIMIT_BTYPE_RECONCILIATION_SUMMARY";
            return string.Format("{0}_0", pageID);
        }

        /// <summary>
        /// 获取币别信息
        /// </summary>
        /// <returns></returns>
        private List<AcCurrencyDto> GetAccountCurrency()
        {
            // Builds the currency list with a fixed CID 0 entry, 综合本位币, first, followed by every
            // non-deleted currency in descending sysrow order.
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var accountCurrency = new List<AcCurrencyDto>
                {
                    new AcCurrencyDto
                    {
                        CID = 0,
                        FullName = "综合本位币"
                    }
                };
                var results = dbContext.Query<AcCurrencyDto>("SELECT cid,usercode,fullname,Sysrow,basistype,rate FROM ac_currency WHERE Deleted = 0 order by sysrow desc");
                accountCurrency.AddRange(results);
                return accountCurrency;
            }
        }

        //按钮配置项
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_BTYPE_RECONCILIATION_SEARCH_DETAIL_SUMMARY",
                PageTitle = "往来对账明细表"
            };
        }

        /// <summary>
        /// Returns the selected ReportType 1 bill types as one comma-joined string, for example
        /// rows 11 and 34 give "11,34". STUFF drops the leading comma that FOR XML PATH leaves. The
        /// user's own rows in Sys_ARAP_BillType_UserConfig are used once any exist for this EID;
        /// until then the global Sys_ARAP_BillType_Config selection applies. Types 804, 805 and 806
        /// are left out unless Sys_SysData has ProdcutClassify with SubValue 1 or 999.
        /// </summary>
        [WebMethod]
        public string GetBillType()
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                int eid = SessionManager.EID;
                var dynamicParameters = new SqlDbParameters();
                dynamicParameters.Add("@EID", eid);

                return dbContext.ExecuteScalar<string>(@"
           IF NOT EXISTS(SELECT EID FROM Sys_ARAP_BillType_UserConfig WHERE EID=@EID AND ReportType=1)
           BEGIN
                SELECT STUFF((
                SELECT ',' + CONVERT(VARCHAR, BillType) FROM[Sys_ARAP_BillType_Config] where IsSelected = 1 and ReportType =1
                AND
                (
                    EXISTS(SELECT TOP 1 1 FROM dbo.Sys_SysData WHERE SubName='ProdcutClassify' AND (SubValue='1' OR SubValue='999'))
                    OR (NOT EXISTS(SELECT TOP 1 1 FROM dbo.Sys_SysData WHERE SubName='ProdcutClassify' AND (SubValue='1' OR SubValue='999'))  AND BillType NOT IN (804,805,806))
                )
                FOR XML PATH('')), 1, 1, '')
           END
           ELSE
           BEGIN
                SELECT STUFF((
                SELECT ',' + CONVERT(VARCHAR, BillType) FROM[Sys_ARAP_BillType_UserConfig] where IsSelected = 1 and ReportType =1 AND EID=@EID
                AND
                (
                    EXISTS(SELECT TOP 1 1 FROM dbo.Sys_SysData WHERE SubName='ProdcutClassify' AND (SubValue='1' OR SubValue='999'))
                    OR (NOT EXISTS(SELECT TOP 1 1 FROM dbo.Sys_SysData WHERE SubName='ProdcutClassify' AND (SubValue='1' OR SubValue='999'))  AND BillType NOT IN (804,805,806))
                )
                FOR XML PATH('')), 1, 1, '')
           END ",
                                    dynamicParameters);
            }
        }

        //更新按钮状态
        [WebMethod]
        public void Update(string Billtype)
        {
            // Saves the user's bill type selection. On the first save for this EID, every
            // ReportType 1 type from the global config is copied in as unselected; on later saves
            // all are cleared. Then the types in the comma list are set to selected. For example,
            // "11,34" leaves exactly those two selected. After this, GetBillType reads the user
            // rows instead of the global ones.
            int eid = SessionManager.EID;
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dynamicParameters = new SqlDbParameters();
                dynamicParameters.Add("@Billtype", Billtype);
                dynamicParameters.Add("@EID", eid);
                var result = dbContext.ExecuteScalar<string>(@"
            IF NOT EXISTS(SELECT EID FROM Sys_ARAP_BillType_UserConfig WHERE EID=@EID AND ReportType=1)
            BEGIN
                INSERT Sys_ARAP_BillType_UserConfig(BillType,EID,IsSelected,ReportType)
                SELECT BillType,@EID,0,1
                FROM Sys_ARAP_BillType_Config
                WHERE ReportType=1
            END
            ELSE
            BEGIN
                UPDATE [Sys_ARAP_BillType_UserConfig] SET IsSelected = 0  where ReportType =1 AND EID=@EID
            END

            UPDATE [Sys_ARAP_BillType_UserConfig] SET IsSelected = 1 WHERE ReportType =1 AND EID=@EID AND Billtype in(SELECT * from dbo.f_split(@Billtype,','))", dynamicParameters);
            }
        }

        /// <summary>
        /// Generates gathering bills for the receivable list and payment bills for the payable
        /// list. Each side runs only when its BillType is positive and its id list is non-empty.
        /// Both sides use the GridCount from input.
        /// </summary>
        [WebMethod]
        public IList<CreateBillResultOutput> BatchSkFk(int arAID, int apAID, int IsPost, int EID, int DID, BillListWithIDDto ardto, BillListWithIDDto apdto, GenBillInput input)
        {
            // The account ids passed as arguments overwrite those on input, so the record saved
            // below carries them.
            input.ARAID = arAID;
            input.APAID = apAID;
            int GridCount = input.GridCount;
            IList<CreateBillResultOutput> arResult = new List<CreateBillResultOutput>();
            IList<CreateBillResultOutput> apResult = new List<CreateBillResultOutput>();
            if (ardto.BillType > 0 && ardto.BillIDList.Count > 0)
            {
                IGatheringBillAppService gatheringBillAppService = Resolve<IGatheringBillAppService>();
                // The service is bound to the bill type before generation so it works on that
                // type.
                gatheringBillAppService.Bind(ardto.BillType.ToBillType());
                arResult = gatheringBillAppService.BatchGenGatheringBill(arAID, IsPost, EID, DID, GridCount, ardto.BillIDList);

            }
            if (apdto.BillType > 0 && apdto.BillIDList.Count > 0)
            {
                IPaymentBillAppService paymentBillAppService = Resolve<IPaymentBillAppService>();
                paymentBillAppService.Bind(apdto.BillType.ToBillType());
                apResult = paymentBillAppService.BatchGenPaymentBill(apAID, IsPost, EID, DID, GridCount, apdto.BillIDList);

            }
            IList<CreateBillResultOutput> result = new List<CreateBillResultOutput>();
            // When receivable results exist, result is that same list and the payable results are
            // appended after them. For example, 2 AR outputs and 3 AP outputs return 5 outputs, AR
            // first.
            if (arResult.Count > 0)
            {
                result = arResult;
            }
            if (apResult.Count > 0)
            {
                for (int i = 0; i < apResult.Count; i++)
                {
                    result.Add(apResult[i]);

                }
            }
            //如果要记录，则进行记录
            if (input.Record)
            {
                // The record's billtype is always set to AccountsPayable, whichever sides were
                // generated.
                var obj = input.ToHashObject(false, true);
                obj["billtype"] = BillType.AccountsPayable;

                PublicAppService.SetGenPQBillRecord(obj);
            }
            return result;

        }

    }
}
