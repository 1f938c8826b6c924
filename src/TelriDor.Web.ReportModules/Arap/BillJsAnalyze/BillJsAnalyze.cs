/*
 * Serves a login-protected report page on bill settlement and invoicing. Initialize fills the view
 * context with defaults, a currency list, permission values and a data provider, and the web
 * methods act on bills the user picks. doStopSk and doStopInvoice reduce comma-separated id lists
 * to numeric ids with ToSafeIdList, build one multi-statement SQL batch per call and run it with
 * bound flag parameters. BatchInvoice and BatchSkFk hand bill lists to the invoice, gathering or
 * payment application services. GetBillType and Update read and write the selected bill types in
 * Sys_ARAP_BillType_Config rows with ReportType 2, split into a sales family and a purchase
 * family.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.IO;
using TelriDor.DbConnection;
using JalviTec.ORM;
using System.Data;
using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json;
using TelriDor.Web.CommonModules;
using TelriDor.Web.CoreModules.Application.Application.Arap.InvoiceBill;
using TelriDor.Web.CoreModules.Application.Arap.GatheringBill;
using TelriDor.Web.CoreModules.Application.Arap.PaymentBill;

namespace TelriDor.Web.ReportModules.Arap.BillJsAnalyze
{
    /// <summary>
    /// 单据结算开票分析(窗体类)
    /// </summary>
    [NeedLogin]
    public class BillJsAnalyze : ReportBaseController<BillJsAnalyzePageParam>
    {
        #region 事件
        /// <summary>
        /// Seeds the page's view context under fixed keys, after base.Initialize has run: the
        /// bill-type list, the default date range, the currency list, the foreign-currency and
        /// sub-type switches, the data provider, the print, export, gathering and payment
        /// permission values, and the product classification setting.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // GetBillType treats any type other than 0 as purchase, so this default is the
            // comma-separated list of selected purchase-side bill types.
            this.Context["billtype"] = GetBillType("1");
            this.Context["startdate"] = TelriDor.Web.Config.UserConfigSetting.MothFirstDay;
            this.Context["enddate"] = TelriDor.Web.Config.UserConfigSetting.NowDate;
            this.Context["accurrency"] = GetAC_CURRENCY();
            this.Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            this.Context["showStype"] =  UserConfigSetting.IfSType;
            // The provider is built from this controller's pageParams, and the provider object
            // itself is stored, not data loaded from it.
            this.Context["BillJsCxDataSource"] = new BillJsAnalyzeDataProvider(this.pageParams);
            this.Context["isprint"] = TelriDor.Web.Config.LimitSetting.LIMIT_COMPLETE_BILL_ANALYZE_PRINT;
            this.Context["isexport"] = TelriDor.Web.Config.LimitSetting.LIMIT_COMPLETE_BILL_ANALYZE_EXPORT;
            this.Context["ProdcutClassify"] = SysDataSetting.ProdcutClassify;
            this.Context["gatheringbill"] = TelriDor.Web.Config.LimitSetting.LIMIT_GATHERING_BILL;
            this.Context["paybill"] = TelriDor.Web.Config.LimitSetting.LIMIT_PAY_BILL;
            // Computed by querying Sys_SysData directly, while ProdcutClassify above is read from
            // SysDataSetting.
            this.Context["IsSubcontract"] = IsSubcontract();
        }

        /// <summary>
        /// Returns the AC_CURRENCY rows (cid, fullname aliased as cfullname, rate) with an extra
        /// first row, cid 0 named "所有币种", which gives the currency choice an all-currencies entry.
        /// </summary>
        private IHashObjectList GetAC_CURRENCY()
        {
            for (int i = 0; i < 3; i++)
            {
                using (var context = CreateDbContext())
                {
                    var list = context.Select("SELECT cid,fullname as cfullname,rate FROM AC_CURRENCY");
                    list.Insert(0, new HashObject() { { "cid", 0 }, { "cfullname", "所有币种" } });
                }

            }
            // The returned list comes from this context only; the context is disposed when the
            // using block ends.
            using (var context = CreateDbContext())
            {
                var list = context.Select("SELECT cid,fullname as cfullname,rate FROM AC_CURRENCY");
                // newList refers to the same list object as list, so the row inserted through
                // newList is present in the list that is returned.
                var newList = list;
                // The inserted row has only cid and cfullname, with no rate key, unlike the rows
                // read from the table.
                newList.Insert(0, new HashObject() { { "cid", 0 }, { "cfullname", "所有币种" } });
                return list;
            }
        }
        #endregion

        #region 页面信息
        /// <summary>
        /// 返回页面性息
        /// </summary>
        /// <returns></returns>
        public override ReportPageInfo GetPageInfo()
        {
            // PageID follows the same LIMIT_COMPLETE_BILL_ANALYZE_ naming as the print and export
            // settings read in Initialize.
            return new ReportPageInfo
            {
                PageID = "LIMIT_COMPLETE_BILL_ANALYZE_SEARCH",
                PageTitle = "单据结算开票分析"
            };
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// 判断是否选择按照商品分类
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool IsSubcontract()
        {
            // Exposed as a web method and also called from Initialize; each call opens its own
            // context from the factory resolved through IocInstance.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Yields true when the ProdcutClassify row in Sys_SysData has SubValue '1' or
                // '999' and false for other values; GetBillType keys off the same SubValue values
                // when deciding whether types 804, 805, 806, 130 and 131 may be listed.
                return db.ExecuteScalar<bool>(@"SELECT CASE WHEN (SubValue='1' OR SubValue='999') THEN 1 ELSE 0 END FROM dbo.Sys_SysData WHERE SubName='ProdcutClassify'
                ");
            }

        }

        /// <summary>
        /// 过滤ID列表,只保留数字ID
        /// </summary>
        /// <param name="idList">逗号分隔的ID列表</param>
        /// <returns>过滤后的ID列表</returns>
        private static string ToSafeIdList(string idList)
        {
            // Null and empty input are returned unchanged, so a null list stays null for the
            // caller.
            if (string.IsNullOrEmpty(idList))
            {
                return idList;
            }
            // Splits on commas, trims each piece and keeps only pieces that long.TryParse accepts,
            // so " 12, abc,,7" becomes "12,7"; a signed piece such as "-3" is kept. If nothing
            // parses, the result is the empty string, which the callers' != string.Empty tests
            // then skip.
            return string.Join(",", idList.Split(',')
                .Select(id => id.Trim())
                .Where(id => { long value; return long.TryParse(id, out value); }));
        }
        #endregion

        #region 公共方法
        /// <summary>
        /// 获取选择器加载URL
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Delegates to SelectorUtilsService for the selector loading URL of the given bill
            // type; nothing else happens here.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// 批量停止收款功能
        /// </summary>
        /// <param name="buyList"></param>
        /// <param name="retailList"></param>
        /// <param name="subcontractList"></param>
        /// <param name="ifstopMoney"></param>
        /// <param name="saleList"></param>
        /// <returns>执行结果</returns>
        [WebMethod]
        public int doStopSk(string buyList, string saleList, string retailList, string subcontractList, string addebtList, string arapList, string fundList, string vipList, string subcontractsharefeeList,string btypeList,string ifstopMoney)
        {
            // Each list is reduced to numeric ids before being concatenated into the IN clauses
            // below.
            buyList = ToSafeIdList(buyList);
            saleList = ToSafeIdList(saleList);
            subcontractList = ToSafeIdList(subcontractList);
            addebtList = ToSafeIdList(addebtList);
            arapList = ToSafeIdList(arapList);
            fundList = ToSafeIdList(fundList);
            vipList = ToSafeIdList(vipList);
            subcontractsharefeeList = ToSafeIdList(subcontractsharefeeList);
            btypeList = ToSafeIdList(btypeList);

            // Statements are appended into one batch, one UPDATE per non-empty list, and the whole
            // batch runs in a single Execute call at the end.
            string strSql = "";

            // 更新销售单
            if (saleList != string.Empty)
            {
                // Every UPDATE sets ifstopMoney from the same @isstopMoney parameter, so one call
                // either stops or resumes collection for all chosen bills together.
                strSql = strSql + @" UPDATE a  set ifstopMoney = @isstopMoney  FROM Bill_SaleIndex a where a.BillNumberId in (" + saleList + ") ";
            }
            // 更新采购单
            if (buyList != string.Empty)
            {
                strSql = strSql + @" UPDATE a  set ifstopMoney = @isstopMoney FROM Bill_BuyIndex a where a.BillNumberId in (" + buyList + ") ";
            }
            // 更新委外加工单
            if (subcontractList != string.Empty)
            {
                strSql = strSql + @" UPDATE a set ifstopMoney = @isstopMoney FROM Bill_SubcontractIndex a where a.BillNumberId in (" + subcontractList + ") ";
            }
            // 更新其他收支单
            if (addebtList != string.Empty)
            {
                // The Bill_AddebtBill detail rows are updated only when btypeList also has ids,
                // and then only rows whose BID is in that list.
                if (!string.IsNullOrEmpty(btypeList))
                {
                    strSql = strSql + @" UPDATE a  set ifstopMoney = @isstopMoney FROM Bill_AddebtBill a where a.BillNumberId in (" + addebtList + ") AND BID in (" + btypeList + ") ";
                }

                // The Bill_ARAPIndex header of an addebt bill changes only when none of its
                // Bill_AddebtBill rows differs from the requested value; with ifstopMoney 1 and
                // detail rows {1, 0}, the header keeps its old value. Since this runs after the
                // detail UPDATE in the same batch, rows just set count as matching; with btypeList
                // empty, only bills whose details already match are changed.
                strSql = strSql + @" UPDATE a  set ifstopMoney = @isstopMoney FROM Bill_ARAPIndex a where a.BillNumberId in (" + addebtList + ") AND NOT EXISTS ( SELECT b.BillNumberID FROM Bill_AddebtBill b WHERE b.BillNumberID=a.BillNumberID AND b.IfStopMoney<>@ifstopMoney) ";
            }
            // 更新往来对账单
            if (arapList != string.Empty)
            {
                // Plain index update with no detail check, unlike the addebt branch above.
                strSql = strSql + @" UPDATE a  set ifstopMoney = @isstopMoney FROM Bill_ARAPIndex a where a.BillNumberId in (" + arapList + ") ";
            }

            // 更新资金往来
            if (fundList != string.Empty)
            {
                // Each remaining list updates its own index table by BillNumberId with the same
                // flag.
                strSql = strSql + @" UPDATE a  set ifstopMoney = @isstopMoney FROM Bill_FundIndex a where a.BillNumberId in (" + fundList + ") ";
            }

            // 更新会员充值单
            if (vipList != string.Empty)
            {
                strSql = strSql + @" UPDATE a set ifstopMoney = @isstopMoney  FROM Bill_VIPChargeIndex a  where a.BillNumberId in (" + vipList + ") ";
            }
            // 更新委外加工生成费用单
            if (subcontractsharefeeList != string.Empty)
            {
                strSql = strSql + @" UPDATE a  set ifstopMoney = @isstopMoney FROM Bill_SubcontractShareFeeIndex a where a.BillNumberId in (" + subcontractsharefeeList + ") ";
            }

            SqlDbParameters parameters = new SqlDbParameters();
            // Every statement's SET uses @isstopMoney, bound to the ifstopMoney string as passed
            // in.
            parameters.Add("@isstopMoney", ifstopMoney);
            // @ifstopMoney is bound only when the addebt statement that references it was
            // appended; both names carry the same value.
            if (addebtList != string.Empty)
            {
                parameters.Add("@ifstopMoney", ifstopMoney);
            }
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Returns Execute's result for the whole batch.
                return context.Execute(strSql, parameters);
            }
        }

        /// <summary>
        /// 批量停止开票
        /// </summary>
        /// <param name="buyList"></param>
        /// <param name="retailList"></param>
        /// <param name="subcontractList"></param>
        /// <param name="isInvoiceStop"></param>
        /// <param name="saleList"></param>
        /// <returns>执行结果</returns>
        [WebMethod]
        public int doStopInvoice(string buyList, string saleList, string retailList, string subcontractList,string isInvoiceStop)
        {
            // Same numeric filtering as doStopSk, here including retailList.
            buyList = ToSafeIdList(buyList);
            saleList = ToSafeIdList(saleList);
            retailList = ToSafeIdList(retailList);
            subcontractList = ToSafeIdList(subcontractList);

            // For each non-empty family the batch sets isInvoiceStop on every detail table,
            // recomputes isInvoiceDone per detail row, then updates the family's index table from
            // those detail values, so the statements must stay in this order.
            string strSql = "";
            if (saleList != string.Empty)
            {
                // Sets the stop flag on all sale rows of the chosen bills, however they were
                // invoiced.
                strSql = strSql + " UPDATE Bill_SaleBill set isInvoiceStop = @isInvoiceStop where BillNumberId in (" + saleList + ")   ";

                // Per row, isInvoiceDone becomes 2 when the flag is 1 or InvoiceMQty has reached
                // MQty, 1 when IniInvoiceMQty or InvoiceMQty is non-zero, otherwise 0; for example
                // MQty 10, InvoiceMQty 4 and flag 0 gives 1.
                strSql = strSql + " UPDATE Bill_SaleBill set isInvoiceDone=case when @ifInvoiceStop=1 OR Bill_SaleBill.MQty<=Bill_SaleBill.InvoiceMQty THEN 2 ELSE CASE WHEN  Bill_SaleBill.IniInvoiceMQty<>0 OR Bill_SaleBill.InvoiceMQty<>0  THEN 1 ELSE  0 END END where BillNumberId in (" + saleList + ")  ";

                //  如果是手工开票进行特殊处理
                if (isInvoiceStop == "1")
                {
                    // This text starts with AND and is appended straight after the previous
                    // UPDATE, so it narrows that UPDATE's WHERE: when stopping, isInvoiceDone is
                    // recomputed only for bills listed as FromBillNumberID on an invoice with
                    // MakeOutMode 2 and FromBillType 11, while the stop flag above still covers
                    // every chosen bill.
                    strSql = strSql + " AND BillNumberID IN (SELECT DISTINCT a.FromBillNumberID FROM Bill_Invoice_PType a INNER JOIN Bill_InvoiceIndex b ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType WHERE b.MakeOutMode=2 AND a.FromBillType IN (11) AND a.FromBillNumberId in (" + saleList + ") ) ";
                }
                // 处理销售退货
                strSql = strSql + " UPDATE Bill_SaleBackBill set isInvoiceStop = @isInvoiceStop where BillNumberId in (" + saleList + ")  ";

                // Same per-row rule for the sale return detail table.
                strSql = strSql + " UPDATE Bill_SaleBackBill set isInvoiceDone=case when @ifInvoiceStop=1 OR Bill_SaleBackBill.MQty<=Bill_SaleBackBill.InvoiceMQty THEN 2 ELSE CASE WHEN Bill_SaleBackBill.IniInvoiceMQty<>0 OR Bill_SaleBackBill.InvoiceMQty<>0  THEN 1 ELSE  0 END END where BillNumberId in (" + saleList + ")  ";

                if (isInvoiceStop == "1")
                {
                    // Same narrowing as for sales, keyed on FromBillType 45.
                    strSql = strSql + " AND BillNumberID IN (SELECT DISTINCT a.FromBillNumberID FROM Bill_Invoice_PType a INNER JOIN Bill_InvoiceIndex b ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType WHERE b.MakeOutMode=2 AND a.FromBillType IN (45) AND a.FromBillNumberId in (" + saleList + ") ) ";
                }

                // 处理销售换货
                strSql = strSql + " UPDATE Bill_SaleGoodsExchangeBill set isInvoiceStop = @isInvoiceStop where BillNumberId in (" + saleList + ")";

                // Same per-row rule for the sale exchange detail table.
                strSql = strSql + " UPDATE Bill_SaleGoodsExchangeBill set isInvoiceDone=case when @ifInvoiceStop=1 OR Bill_SaleGoodsExchangeBill.MQty<=Bill_SaleGoodsExchangeBill.InvoiceMQty THEN 2 ELSE CASE WHEN Bill_SaleGoodsExchangeBill.IniInvoiceMQty<>0 OR Bill_SaleGoodsExchangeBill.InvoiceMQty<>0  THEN 1 ELSE  0 END END where BillNumberId in (" + saleList + ")  ";

                if (isInvoiceStop == "1")
                {
                    // Same narrowing, keyed on FromBillType 160.
                    strSql = strSql + " AND BillNumberID IN (SELECT DISTINCT a.FromBillNumberID FROM Bill_Invoice_PType a INNER JOIN Bill_InvoiceIndex b ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType WHERE b.MakeOutMode=2 AND a.FromBillType IN (160) AND a.FromBillNumberId in (" + saleList + ") ) ";
                }

                // Header status: 2 when stopping; otherwise 0 if no row of that bill and bill type
                // in the three sale tables has isInvoiceDone 1 or 2, 2 if none has 0 or 1, else 1.
                // Rows {0, 0} give 0, {2, 2} give 2, {0, 2} give 1, and a bill with no detail rows
                // gives 0. It reads the values written by the statements above.
                strSql = strSql + @"
                        UPDATE a 
                        SET isInvoiceStop = @isInvoiceStop,
                        isInvoiceDone=
                        CASE WHEN @ifInvoiceStop=1 THEN 2
                        ELSE 
	                        CASE WHEN NOT EXISTS(
	                        	SELECT b.ID FROM Bill_SaleBill b
	                        	WHERE b.BillNumberId=a.BillNumberID AND b.BillType=a.BillType AND b.IsInvoiceDone IN (1,2)
                                UNION ALL
                                SELECT b.ID FROM Bill_SaleBackBill b
	                        	WHERE b.BillNumberId=a.BillNumberID AND b.BillType=a.BillType AND b.IsInvoiceDone IN (1,2)
                                UNION ALL
                                SELECT b.ID FROM Bill_SaleGoodsExchangeBill b
	                        	WHERE b.BillNumberId=a.BillNumberID AND b.BillType=a.BillType AND b.IsInvoiceDone IN (1,2)
	                        )
	                        THEN 0
	                        WHEN NOT EXISTS(
	                        	SELECT b.ID FROM Bill_SaleBill b
	                        	WHERE b.BillNumberId=a.BillNumberID AND b.BillType=a.BillType AND b.IsInvoiceDone IN (0,1)
                                UNION ALL
                                SELECT b.ID FROM Bill_SaleBackBill b
	                        	WHERE b.BillNumberId=a.BillNumberID AND b.BillType=a.BillType AND b.IsInvoiceDone IN (0,1)
                                UNION ALL
                                SELECT b.ID FROM Bill_SaleGoodsExchangeBill b
	                        	WHERE b.BillNumberId=a.BillNumberID AND b.BillType=a.BillType AND b.IsInvoiceDone IN (0,1)
	                        )
	                        THEN 2
	                        ELSE 1
	                        END
                        END
                        FROM Bill_SaleIndex a
                        WHERE a.BillNumberId in (" + saleList + ") ";


            }
            // Retail family with two detail tables and the same three steps; the narrowing filters
            // use FromBillType 305 and 215.
            if (retailList != string.Empty)
            {
                strSql = strSql + " UPDATE Bill_RetailBill set isInvoiceStop = @isInvoiceStop where BillNumberId in (" + retailList + ")   ";

                // Same per-row quantity rule as for the sale tables.
                strSql = strSql + " UPDATE Bill_RetailBill set isInvoiceDone=case when @ifInvoiceStop=1 OR Bill_RetailBill.MQty<=Bill_RetailBill.InvoiceMQty THEN 2 ELSE CASE WHEN Bill_RetailBill.IniInvoiceMQty<>0 OR Bill_RetailBill.InvoiceMQty<>0  THEN 1 ELSE  0 END END where BillNumberId in (" + retailList + ")   ";

                if (isInvoiceStop == "1")
                {
                    strSql = strSql + " AND BillNumberID IN (SELECT DISTINCT a.FromBillNumberID FROM Bill_Invoice_PType a INNER JOIN Bill_InvoiceIndex b ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType WHERE b.MakeOutMode=2 AND a.FromBillType IN (305) AND a.FromBillNumberId in (" + retailList + ") ) ";
                }

                strSql = strSql + " UPDATE Bill_RetailBackBill set isInvoiceStop = @isInvoiceStop where BillNumberId in (" + retailList + ") ";

                strSql = strSql + " UPDATE Bill_RetailBackBill set isInvoiceDone=case when @ifInvoiceStop=1 OR Bill_RetailBackBill.MQty<=Bill_RetailBackBill.InvoiceMQty THEN 2 ELSE CASE WHEN Bill_RetailBackBill.IniInvoiceMQty<>0 OR Bill_RetailBackBill.InvoiceMQty<>0  THEN 1 ELSE  0 END END where BillNumberId in (" + retailList + ")  ";

                if (isInvoiceStop == "1")
                {
                    strSql = strSql + " AND BillNumberID IN (SELECT DISTINCT a.FromBillNumberID FROM Bill_Invoice_PType a INNER JOIN Bill_InvoiceIndex b ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType WHERE b.MakeOutMode=2 AND a.FromBillType IN (215) AND a.FromBillNumberId in (" + retailList + ") ) ";
                }

                // Same header rule as for sales, but only Bill_RetailBill and Bill_RetailBackBill
                // feed Bill_RetailIndex.
                strSql = strSql + @"
                        UPDATE a 
                        SET isInvoiceStop = @isInvoiceStop,
                        isInvoiceDone=
                        CASE WHEN @ifInvoiceStop=1 THEN 2
                        ELSE 
	                        CASE WHEN NOT EXISTS(
	                        	SELECT b.ID FROM Bill_RetailBill b
	                        	WHERE b.BillNumberId=a.BillNumberID AND b.BillType=a.BillType AND b.IsInvoiceDone IN (1,2)
                                UNION ALL
                                SELECT b.ID FROM Bill_RetailBackBill b
	                        	WHERE b.BillNumberId=a.BillNumberID AND b.BillType=a.BillType AND b.IsInvoiceDone IN (1,2)
	                        )
	                        THEN 0
	                        WHEN NOT EXISTS(
	                        	SELECT b.ID FROM Bill_RetailBill b
	                        	WHERE b.BillNumberId=a.BillNumberID AND b.BillType=a.BillType AND b.IsInvoiceDone IN (0,1)
                                UNION ALL
                                SELECT b.ID FROM Bill_RetailBackBill b
	                        	WHERE b.BillNumberId=a.BillNumberID AND b.BillType=a.BillType AND b.IsInvoiceDone IN (0,1)
	                        )
	                        THEN 2
	                        ELSE 1
	                        END
                        END
                        FROM Bill_RetailIndex a
                        WHERE a.BillNumberId in (" + retailList + ") ";
            }
            // Purchase family with buy, buy-back and buy-exchange detail tables; the narrowing
            // filters use FromBillType 34, 6 and 161.
            if (buyList != string.Empty)
            {
                strSql = strSql + " UPDATE Bill_BuyBill set isInvoiceStop = @isInvoiceStop where BillNumberId in (" + buyList + ")   ";

                strSql = strSql + " UPDATE Bill_BuyBill set isInvoiceDone=case when @ifInvoiceStop=1 OR Bill_BuyBill.MQty<=Bill_BuyBill.InvoiceMQty THEN 2 ELSE CASE WHEN Bill_BuyBill.IniInvoiceMQty<>0 OR Bill_BuyBill.InvoiceMQty<>0  THEN 1 ELSE  0 END END where BillNumberId in (" + buyList + ")    ";

                if (isInvoiceStop == "1")
                {
                    strSql = strSql + " AND BillNumberID IN (SELECT DISTINCT a.FromBillNumberID FROM Bill_Invoice_PType a INNER JOIN Bill_InvoiceIndex b ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType WHERE b.MakeOutMode=2 AND a.FromBillType IN (34) AND a.FromBillNumberId in (" + buyList + ") ) ";
                }

                strSql = strSql + " UPDATE Bill_BuyBackBill set isInvoiceStop = @isInvoiceStop where BillNumberId in (" + buyList + ")   ";

                strSql = strSql + " UPDATE Bill_BuyBackBill set isInvoiceDone=case when @ifInvoiceStop=1 OR Bill_BuyBackBill.MQty<=Bill_BuyBackBill.InvoiceMQty THEN 2 ELSE CASE WHEN Bill_BuyBackBill.IniInvoiceMQty<>0 OR Bill_BuyBackBill.InvoiceMQty<>0  THEN 1 ELSE  0 END END where BillNumberId in (" + buyList + ")   ";

                if (isInvoiceStop == "1")
                {
                    strSql = strSql + " AND BillNumberID IN (SELECT DISTINCT a.FromBillNumberID FROM Bill_Invoice_PType a INNER JOIN Bill_InvoiceIndex b ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType WHERE b.MakeOutMode=2 AND a.FromBillType IN (6) AND a.FromBillNumberId in (" + buyList + ") ) ";
                }

                strSql = strSql + " UPDATE Bill_BuyGoodsExchangeBill set isInvoiceStop = @isInvoiceStop where BillNumberId in (" + buyList + ")   ";

                strSql = strSql + " UPDATE Bill_BuyGoodsExchangeBill set isInvoiceDone=case when @ifInvoiceStop=1 OR Bill_BuyGoodsExchangeBill.MQty<=Bill_BuyGoodsExchangeBill.InvoiceMQty THEN 2 ELSE CASE WHEN Bill_BuyGoodsExchangeBill.IniInvoiceMQty<>0 OR Bill_BuyGoodsExchangeBill.InvoiceMQty<>0  THEN 1 ELSE  0 END END where BillNumberId in (" + buyList + ")   ";

                if (isInvoiceStop == "1")
                {
                    strSql = strSql + " AND BillNumberID IN (SELECT DISTINCT a.FromBillNumberID FROM Bill_Invoice_PType a INNER JOIN Bill_InvoiceIndex b ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType WHERE b.MakeOutMode=2 AND a.FromBillType IN (161) AND a.FromBillNumberId in (" + buyList + ") ) ";
                }

                // Bill_BuyIndex takes its status from the three buy detail tables by the same
                // 0/1/2 rule.
                strSql = strSql + @"
                        UPDATE a 
                        SET isInvoiceStop = @isInvoiceStop,
                        isInvoiceDone=
                        CASE WHEN @ifInvoiceStop=1 THEN 2
                        ELSE 
	                        CASE WHEN NOT EXISTS(
	                        	SELECT b.ID FROM Bill_BuyBill b
	                        	WHERE b.BillNumberId=a.BillNumberID AND b.BillType=a.BillType AND b.IsInvoiceDone IN (1,2)
                                UNION ALL
                                SELECT b.ID FROM Bill_BuyBackBill b
	                        	WHERE b.BillNumberId=a.BillNumberID AND b.BillType=a.BillType AND b.IsInvoiceDone IN (1,2)
                                UNION ALL
                                SELECT b.ID FROM Bill_BuyGoodsExchangeBill b
	                        	WHERE b.BillNumberId=a.BillNumberID AND b.BillType=a.BillType AND b.IsInvoiceDone IN (1,2)
	                        )
	                        THEN 0
	                        WHEN NOT EXISTS(
	                        	SELECT b.ID FROM Bill_BuyBill b
	                        	WHERE b.BillNumberId=a.BillNumberID AND b.BillType=a.BillType AND b.IsInvoiceDone IN (0,1)
                                UNION ALL
                                SELECT b.ID FROM Bill_BuyBackBill b
	                        	WHERE b.BillNumberId=a.BillNumberID AND b.BillType=a.BillType AND b.IsInvoiceDone IN (0,1)
                                UNION ALL
                                SELECT b.ID FROM Bill_BuyGoodsExchangeBill b
	                        	WHERE b.BillNumberId=a.BillNumberID AND b.BillType=a.BillType AND b.IsInvoiceDone IN (0,1)
	                        )
	                        THEN 2
	                        ELSE 1
	                        END
                        END
                        FROM Bill_BuyIndex a
                        WHERE a.BillNumberId in (" + buyList + ") ";
            }
            // Subcontract family with receive and back product tables; the narrowing filters use
            // FromBillType 804 and 805.
            if (subcontractList != string.Empty)
            {
              
                strSql = strSql + " UPDATE Bill_SubcontractReceiveBill_Product set isInvoiceStop = @isInvoiceStop where BillNumberId in (" + subcontractList + ")  ";

                // Unlike the other tables, the fully-invoiced test compares Qty, not MQty, with
                // InvoiceMQty.
                strSql = strSql + " UPDATE Bill_SubcontractReceiveBill_Product set isInvoiceDone=case when @ifInvoiceStop=1 OR Bill_SubcontractReceiveBill_Product.Qty<=Bill_SubcontractReceiveBill_Product.InvoiceMQty THEN 2 ELSE CASE WHEN Bill_SubcontractReceiveBill_Product.IniInvoiceMQty<>0 OR Bill_SubcontractReceiveBill_Product.InvoiceMQty<>0 THEN 1 ELSE  0 END END where BillNumberId in (" + subcontractList + ")  ";

                if (isInvoiceStop == "1")
                {
                    strSql = strSql + " AND BillNumberID IN (SELECT DISTINCT a.FromBillNumberID FROM Bill_Invoice_PType a INNER JOIN Bill_InvoiceIndex b ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType WHERE b.MakeOutMode=2 AND a.FromBillType IN (804) AND a.FromBillNumberId in (" + subcontractList + ") ) ";
                }
                strSql = strSql + " UPDATE Bill_SubcontractBackBill_Product set isInvoiceStop = @isInvoiceStop where BillNumberId in (" + subcontractList + ") ";

                strSql = strSql + " UPDATE Bill_SubcontractBackBill_Product set isInvoiceDone=case when @ifInvoiceStop=1 OR Bill_SubcontractBackBill_Product.Qty<=Bill_SubcontractBackBill_Product.InvoiceMQty THEN 2 ELSE CASE WHEN Bill_SubcontractBackBill_Product.IniInvoiceMQty<>0 OR Bill_SubcontractBackBill_Product.InvoiceMQty<>0 THEN 1 ELSE  0 END END where BillNumberId in (" + subcontractList + ")  ";

                if (isInvoiceStop == "1")
                {
                    strSql = strSql + " AND BillNumberID IN (SELECT DISTINCT a.FromBillNumberID FROM Bill_Invoice_PType a INNER JOIN Bill_InvoiceIndex b ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType WHERE b.MakeOutMode=2 AND a.FromBillType IN (805) AND a.FromBillNumberId in (" + subcontractList + ") ) ";
                }

                // Bill_SubcontractIndex takes its status from the two product tables by the same
                // 0/1/2 rule.
                strSql = strSql + @"
                        UPDATE a 
                        SET isInvoiceStop = @isInvoiceStop,
                        isInvoiceDone=
                        CASE WHEN @ifInvoiceStop=1 THEN 2
                        ELSE 
	                        CASE WHEN NOT EXISTS(
	                        	SELECT b.ID FROM Bill_SubcontractReceiveBill_Product b
	                        	WHERE b.BillNumberId=a.BillNumberID AND b.BillType=a.BillType AND b.IsInvoiceDone IN (1,2)
                                UNION ALL
                                SELECT b.ID FROM Bill_SubcontractBackBill_Product b
	                        	WHERE b.BillNumberId=a.BillNumberID AND b.BillType=a.BillType AND b.IsInvoiceDone IN (1,2)
	                        )
	                        THEN 0
	                        WHEN NOT EXISTS(
	                        	SELECT b.ID FROM Bill_SubcontractReceiveBill_Product b
	                        	WHERE b.BillNumberId=a.BillNumberID AND b.BillType=a.BillType AND b.IsInvoiceDone IN (0,1)
                                 UNION ALL
                                SELECT b.ID FROM Bill_SubcontractBackBill_Product b
	                        	WHERE b.BillNumberId=a.BillNumberID AND b.BillType=a.BillType AND b.IsInvoiceDone IN (0,1)
	                        )
	                        THEN 2
	                        ELSE 1
	                        END
                        END
                        FROM Bill_SubcontractIndex a
                        WHERE a.BillNumberId in (" + subcontractList + ") ";
            }

            // Both parameter names carry the same isInvoiceStop string; the SET clauses use
            // @isInvoiceStop and the CASE tests use @ifInvoiceStop.
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@isInvoiceStop", isInvoiceStop);
            parameters.Add("@ifInvoiceStop", isInvoiceStop);

            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Runs the whole batch in one call and returns Execute's result.
                return context.Execute(strSql, parameters);
            }
        }

        /// <summary>
        /// 批量生成发票
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public IList<ResultOutput> BatchInvoice(BatchGenInvoiceDto dto)
        {
            // Resolves the invoice service, binds it to the bill type converted from dto.BillType,
            // then returns the ResultOutput list from BatchGenInvoiceBill for dto.BillList;
            // binding happens before generation.
            IInvoiceBillAppService service = Resolve<IInvoiceBillAppService>();
            service.Bind(dto.BillType.ToBillType());
            return service.BatchGenInvoiceBill(dto.BillList);
        }

        /// <summary>
        /// <para>批量收/付款</para>
        /// </summary>
        /// <param name="AID">主账户插入0否则1</param>
        /// <param name="IsPost">0为收款,其余为付款</param>
        /// <param name="dto">BillListWithIDDto数据</param>
        /// <returns>批量审核结果</returns>
        [WebMethod]
        public IList<CreateBillResultOutput> BatchSkFk(int AID, int IsPost, BillListWithIDDto dto)
        {
            // The per-batch limit comes from UserConfigSetting.BillMaxCount and is passed to
            // whichever service is chosen.
            int maxCount = UserConfigSetting.BillMaxCount;
            // Only GATHERING_VCHTYPE goes to the gathering service; every other bill type goes to
            // the payment service.
            if ((BillType)dto.BillType.ToBillType() == BillType.GATHERING_VCHTYPE)
            {
                IGatheringBillAppService service = Resolve<IGatheringBillAppService>();
                service.Bind(dto.BillType.ToBillType());
                // AID and IsPost are forwarded unchanged with two literal zeros, the limit and the
                // bill ids.
                return service.BatchGenGatheringBill(AID, IsPost, 0, 0, maxCount, dto.BillIDList);
            }
            else
            {
                IPaymentBillAppService service = Resolve<IPaymentBillAppService>();
                service.Bind(dto.BillType.ToBillType());
                // Same call shape as the gathering branch, on the payment service bound to the
                // same bill type.
                return service.BatchGenPaymentBill(AID, IsPost, 0, 0, maxCount, dto.BillIDList);
            }
        }

        /// <summary>
        /// 加载分析类型
        /// </summary>
        /// <param name="type">0销售 1采购</param>
        /// <returns>单据类型 billtype的string类型</returns>
        [WebMethod]
        public string GetBillType(string type)
        {

            // The type argument is bound as a parameter; Initialize calls this method with "1".
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@type", type);
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The outer batch evaluates the CASE on @type while building @SQL, so the executed
                // text holds a fixed IN list and no parameter; doubled quotes inside the literal
                // become single quotes. The query takes selected ReportType 2 rows, keeps all of
                // them when ProdcutClassify is '1' or '999', drops 804, 805, 806, 130 and 131 when
                // it is '0', and joins BillType values with FOR XML PATH; STUFF drops the leading
                // comma, so 11 and 45 give "11,45". @type 0 selects the sales list, any other
                // value the purchase list.
                return context.ExecuteScalar<string>(@" DECLARE @SQL VARCHAR(MAX)
           SET @SQL = '
           SELECT STUFF((
           SELECT '','' + CONVERT(VARCHAR, BillType) FROM [Sys_ARAP_BillType_Config] where IsSelected = 1 AND  ReportType =2
           AND
           (
                EXISTS(SELECT SubValue FROM dbo.Sys_SysData WHERE SubName=''ProdcutClassify'' AND (SubValue=''1'' OR SubValue=''999'')) OR
               (EXISTS(SELECT SubValue FROM dbo.Sys_SysData WHERE SubName=''ProdcutClassify'' AND (SubValue=''0'')) AND BillType NOT IN (804,805,806,130,131))
           )
           AND '+CASE WHEN @type = 0 then'BILLTYPE IN (12,46,36,11,45,305,215,141,148,149,93,85,160,167,168,172,178,186,195,196,200,179,181,312,182,450,115,116,424,426)' else 'BILLTYPE IN (34,6,145,151,150,84,161,170,36,450,128,129,130,131,423,804,805,806)' end+'
            FOR XML PATH('''')), 1, 1, '''')'
          exec(@SQL)", parameters);
            }
        }

        /// <summary>
        /// 保存单据分析类型
        /// </summary>
        /// <param name="Billtype">拼接后的billtype字符</param>
        /// <param name="type">0为销售相关单据类型否则为采购相关单据</param>
        [WebMethod]
        public void Update(string Billtype, string type)
        {
            // Saves the selection for one family; Billtype is the comma-separated list chosen on
            // the page.
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@Billtype", Billtype);
                //获取默认配置
                string basebtype = "12,46,36,11,45,305,215,141,148,149,93,85,160,167,168,172,178,186,195,196,200,179,181,312,182,450,115,116,424,426";
                // Any type other than "0" selects the purchase defaults, following the same split
                // as GetBillType.
                if (type != "0")
                {
                    basebtype = "34,6,145,151,150,84,161,170,36,450,128,129,423,804,805,806,130,131";
                }
                parameters.Add("@basebtype", basebtype);
                // First clears IsSelected on every ReportType 2 row of the family's default types,
                // then sets it on the submitted types, so a type left out of the selection ends up
                // cleared; the order matters. The second UPDATE matches any ReportType 2 row named
                // in Billtype, not only the family's defaults. Both lists go through dbo.f_split
                // with a comma, and the ExecuteScalar result is discarded.
                context.ExecuteScalar<string>(@"UPDATE [Sys_ARAP_BillType_Config] SET IsSelected = 0 where ReportType =2  AND billtype in (SELECT * from dbo.f_split(@basebtype,','))
            UPDATE [Sys_ARAP_BillType_Config] SET IsSelected = 1 where Billtype in(SELECT * from dbo.f_split(@Billtype,',')) and ReportType =2", parameters);
            }
        }
        #endregion
    }
}
