/*
 * Exposes operator permission flags as static read-only bool properties on the partial
 * LimitSetting class. They cover export rights for stock reports, an import right for stock
 * checks, per-bill-type rights (bill, submit, load, print, export, modify, view, delete) and
 * search rights for receivable, payable, settlement and invoice reports. Each getter passes the
 * OperatorLimit member with its own name to GetValue and returns that result unchanged. Nothing
 * here stores or caches a value, so every read calls GetValue again and reports what it returns at
 * that moment. The properties have no order dependency and can be read in any sequence. The
 * #define line has to stay above the using directives, because C# only allows symbol definitions
 * before the first other token in a file.
 */
#define MES
using Galbenia;
using TelriDor.Web.Core;
using System.Web;
using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json.Linq;

namespace TelriDor.Web.Config
{
    public static partial class LimitSetting
    {
        #region 报损报溢汇总-导出
        /// <summary>
        /// The region label is the only description of this right, since it has no summary tag. Its
        /// key is the OperatorLimit member with the same name.
        /// </summary>
        public static bool LIMIT_LOSTOVERFLOW_GATHER_EXPORT
        {
            // Like every getter in this class, it evaluates on each access rather than once, so a
            // change in what GetValue reports shows up on the next read.
            get { return GetValue(OperatorLimit.LIMIT_LOSTOVERFLOW_GATHER_EXPORT); }
        }
        #endregion

        #region 调拨单
        /// <summary>调拨单-导出</summary> 
        public static bool LIMIT_STORAGE_DRAFTCENTER_EXPORT
        {
            // Stock-report export rights start here and share one shape: pass the OperatorLimit
            // key with the property's name to GetValue. To add a report, add the key and copy this
            // pattern with matching names, because the compiler binds the key by name and a
            // misspelling fails to build rather than falling back.
            get { return GetValue(OperatorLimit.LIMIT_STORAGE_DRAFTCENTER_EXPORT); }
        }
        #endregion     
               
        #region 库存表
        /// <summary>库存表-导出</summary> 
        public static bool LIMIT_STORAGE_PROGRESS_EXPORT
        {
            // Export right for the stock table. It is a separate key from the balance and
            // distribution exports below, so granting one does not imply the others.
            get { return GetValue(OperatorLimit.LIMIT_STORAGE_PROGRESS_EXPORT); }
        }
        #endregion

		#region 库存结存
		/// <summary>库存结存-导出</summary> 
		public static bool LIMIT_STORAGE_BALANCE_EXPORT
		{
			// This block is indented with tabs, unlike its neighbours. Indentation has no effect
			// on the compiled property.
			get { return GetValue(OperatorLimit.LIMIT_STORAGE_BALANCE_EXPORT); }
		}
		#endregion

        #region 库存分布
        /// <summary>库存分布-导出</summary> 
        public static bool LIMIT_STORAGE_DISTRIBUTION_EXPORT
        {
            // Export right for stock distribution. The result is whatever GetValue returns for
            // this key, with no local default or override.
            get { return GetValue(OperatorLimit.LIMIT_STORAGE_DISTRIBUTION_EXPORT); }
        }
        #endregion

        #region 库位表(按库龄)
        /// <summary>库位表(按库龄)-导出</summary> 
        public static bool LIMIT_STORAGE_SPACEDISTRIBUTION_EXPORT
        {
            // Export right for the storage-location table grouped by stock age.
            get { return GetValue(OperatorLimit.LIMIT_STORAGE_SPACEDISTRIBUTION_EXPORT); }
        }
        #endregion

        #region 库存差异明细(按单记录)
        /// <summary>库存差异明细-导出</summary> 
        public static bool LIMIT_STORAGE_ENTITYDIFFERENCE_EXPORT
        {
            // Export right for the stock-difference detail recorded per bill.
            get { return GetValue(OperatorLimit.LIMIT_STORAGE_ENTITYDIFFERENCE_EXPORT); }
        }
        #endregion

        #region 序列号处理
        /// <summary>序列号处理-导出</summary> 
        public static bool LIMIT_STORAGE_SERIESNUMBERDISPOSE_EXPORT
        {
            // Serial-number handling and serial-number tracing have distinct keys, so one export
            // can be allowed while the other is not.
            get { return GetValue(OperatorLimit.LIMIT_STORAGE_SERIESNUMBERDISPOSE_EXPORT); }
        }
        #endregion

        #region 序列号跟踪
        /// <summary>序列号跟踪-导出</summary> 
        public static bool LIMIT_STORAGE_SERIESNUMBERTRACE_EXPORT
        {
            // Export right for serial-number tracing, the last of the stock export group.
            get { return GetValue(OperatorLimit.LIMIT_STORAGE_SERIESNUMBERTRACE_EXPORT); }
        }
        #endregion


        #region 盘点单

        /// <summary>盘点单-引入</summary>
        public static bool LIMIT_STOCKCHECK_IMPORT
        {
            // The stock-check bill has only an import right in this class. The getter is spread
            // over several lines but behaves exactly like the one-line getters.
            get
            {
                return GetValue(OperatorLimit.LIMIT_STOCKCHECK_IMPORT);
            }
        }

        #endregion


        #region 单据-销售发票
        #region 单据
        /// <summary>单据-销售发票-单据</summary>
        public static bool LIMIT_SALE_INVOICE_BILL
        {
            // Bill-level rights begin here, one per bill type. The same bill types then reappear
            // in separate groups for submit, load, print, export, modify, view and delete, each
            // group with its own key suffix. A new bill type needs a property in every group its
            // screens check.
            get { return GetValue(OperatorLimit.LIMIT_SALE_INVOICE_BILL); }
        }
        #endregion
        #endregion

        #region 单据-采购发票
        #region 单据
        /// <summary>单据-采购发票-单据</summary>
        public static bool LIMIT_BUY_INVOICE_BILL
        {
            // Purchase-invoice bill right, the purchase counterpart of the sales-invoice key
            // above.
            get { return GetValue(OperatorLimit.LIMIT_BUY_INVOICE_BILL); }
        }
        #endregion
        #endregion

        #region 单据-收款单
        #region 单据
        /// <summary>单据-收款单-单据</summary>
        public static bool LIMIT_GATHERING_ADD_BILL
        {
            // The receipt bill uses the GATHERING_ADD prefix and the payment bill uses
            // GATHERING_REDUCE. The word GATHERING in a key does not on its own mean an incoming
            // document, so use the summary labels to decide which key belongs to which bill.
            get { return GetValue(OperatorLimit.LIMIT_GATHERING_ADD_BILL); }
        }
        #endregion
        #endregion

        #region 单据-付款单
        #region 单据
        /// <summary>单据-付款单-单据</summary>
        public static bool LIMIT_GATHERING_REDUCE_BILL
        {
            // Payment bill right. Despite the GATHERING prefix, its summary labels it as the
            // payment bill.
            get { return GetValue(OperatorLimit.LIMIT_GATHERING_REDUCE_BILL); }
        }
        #endregion
        #endregion

        #region 单据-委托收款单
        #region 单据
        /// <summary>单据-委托收款单-单据</summary>
        public static bool LIMIT_PAY_ADD_BILL
        {
            // PAY_ADD is labelled as the entrusted collection bill and PAY_REDUCE as the entrusted
            // payment bill. When wiring a screen to a key, follow these labels rather than the
            // prefix.
            get { return GetValue(OperatorLimit.LIMIT_PAY_ADD_BILL); }
        }
        #endregion
        #endregion

        #region 单据-委托付款单
        #region 单据
        /// <summary>单据-委托付款单-单据</summary>
        public static bool LIMIT_PAY_REDUCE_BILL
        {
            // Entrusted payment bill right, paired with PAY_ADD above.
            get { return GetValue(OperatorLimit.LIMIT_PAY_REDUCE_BILL); }
        }
        #endregion
        #endregion

        #region 单据-应收单
        #region 单据
        /// <summary>单据-应收单-单据</summary>
        public static bool LIMIT_GATHERING_BILL
        {
            // The receivable bill is the plain GATHERING key with no ADD or REDUCE part. Besides
            // this bill right it has two audit-state rights just below, which most other bill
            // types in this group lack.
            get { return GetValue(OperatorLimit.LIMIT_GATHERING_BILL); }
        }
        #endregion
        #region 待审核
        /// <summary>单据-应收单-待审核</summary> 
        public static bool LIMIT_GATHERING_STAYAUDIT
        {
            // Right for the pending-audit list of receivable bills. Because it is a separate key
            // from the bill right, a role can open the bill without seeing this list, or the
            // reverse.
            get { return GetValue(OperatorLimit.LIMIT_GATHERING_STAYAUDIT); }
        }

        #endregion
        #region 已审核
        /// <summary>单据-应收单-已审核</summary> 
        public static bool LIMIT_GATHERING_HASAUDIT
        {
            // Right for the audited list of receivable bills, paired with the pending-audit key
            // above. Each flag is read on its own, so the two can differ.
            get { return GetValue(OperatorLimit.LIMIT_GATHERING_HASAUDIT); }
        }
        #endregion
        #endregion

        #region 单据-预收单
        #region 单据
        /// <summary>单据-预收单-单据</summary>
        public static bool LIMIT_PREGATHER_BILL
        {
            // Advance-receipt bill right, separate from the receivable bill keys.
            get { return GetValue(OperatorLimit.LIMIT_PREGATHER_BILL); }
        }
        #endregion
        #endregion

        #region 单据-应付单
        #region 单据
        /// <summary>单据-应付单-单据</summary>
        public static bool LIMIT_PAY_BILL
        {
            // The payable bill is the plain PAY key and mirrors the receivable split: one bill
            // right plus pending-audit and audited rights.
            get { return GetValue(OperatorLimit.LIMIT_PAY_BILL); }
        }
        #endregion
        #region 待审核
        /// <summary>单据-应付单-待审核</summary> 
        public static bool LIMIT_PAY_STAYAUDIT
        {
            // Right for the pending-audit list of payable bills.
            get { return GetValue(OperatorLimit.LIMIT_PAY_STAYAUDIT); }
        }

        #endregion
        #region 已审核
        /// <summary>单据-应付单-已审核</summary> 
        public static bool LIMIT_PAY_HASAUDIT
        {
            // Right for the audited list of payable bills, independent of the pending-audit key
            // above.
            get { return GetValue(OperatorLimit.LIMIT_PAY_HASAUDIT); }
        }
        #endregion
        #endregion

        #region 单据-预付单
        #region 单据
        /// <summary>单据-预付单-单据</summary>
        public static bool LIMIT_PREPAY_BILL
        {
            // Advance-payment bill right, the payable-side counterpart of the advance-receipt key.
            get { return GetValue(OperatorLimit.LIMIT_PREPAY_BILL); }
        }
        #endregion
        #endregion

        #region 单据-折让立账单
        #region 单据
        /// <summary>单据-折让立账单-单据</summary>
        public static bool LIMIT_ADVANTAGE_BILL
        {
            // The discount account-posting bill uses ADVANTAGE. The free variant below adds _GET,
            // and the same _GET convention marks the free variant of price protection.
            get { return GetValue(OperatorLimit.LIMIT_ADVANTAGE_BILL); }
        }
        #endregion
        #endregion

        #region 单据-折让免单
        #region 单据
        /// <summary>单据-折让免单-单据</summary>
        public static bool LIMIT_ADVANTAGE_GET_BILL
        {
            // Right for the free discount bill, distinguished from the account-posting one only by
            // the _GET part of its key.
            get { return GetValue(OperatorLimit.LIMIT_ADVANTAGE_GET_BILL); }
        }
        #endregion
        #endregion

        #region 单据-价保立账单
        #region 单据
        /// <summary>单据-价保立账单-单据</summary>
        public static bool LIMIT_PRICEPROTECT_BILL
        {
            // Price-protection account-posting bill right.
            get { return GetValue(OperatorLimit.LIMIT_PRICEPROTECT_BILL); }
        }
        #endregion
        #endregion

        #region 单据-价保免单
        #region 单据
        /// <summary>单据-价保免单-单据</summary>
        public static bool LIMIT_PRICEPROTECT_GET_BILL
        {
            // Price-protection free bill right. It follows the _GET convention used for discounts.
            get { return GetValue(OperatorLimit.LIMIT_PRICEPROTECT_GET_BILL); }
        }
        #endregion
        #endregion

        #region 单据-红票申请单
        #region 单据
        /// <summary>单据-红票申请单-单据</summary>
        public static bool LIMIT_BUY_APPRASIAL_INVOICE_BILL
        {
            // The red-invoice request bill is keyed as BUY_APPRASIAL_INVOICE. Keep this exact
            // spelling in every group, because each property must match the OperatorLimit member
            // character for character.
            get { return GetValue(OperatorLimit.LIMIT_BUY_APPRASIAL_INVOICE_BILL); }
        }
        #endregion
        #endregion

        #region 单据-销补发票
        #region 单据
        /// <summary>单据-销补发票-单据</summary>
        public static bool LIMIT_SALE_SEND_INVOICE_BILL
        {
            // Supplementary sales-invoice bill right, keyed as SALE_SEND_INVOICE.
            get { return GetValue(OperatorLimit.LIMIT_SALE_SEND_INVOICE_BILL); }
        }
        #endregion
        #endregion

        #region 单据-核销单
        #region 单据
        /// <summary>单据-核销单-单据</summary>
        public static bool LIMIT_CHARGEOFF_BILL
        {
            // The write-off bill closes the bill-level group. The next group repeats the pattern
            // with the _PASS suffix.
            get { return GetValue(OperatorLimit.LIMIT_CHARGEOFF_BILL); }
        }
        #endregion
        #endregion



        #region 单据-收款单
        #region 提交
        /// <summary>单据-收款单-提交</summary>
        public static bool LIMIT_GATHERING_ADD_PASS
        {
            // Submit rights start here with the receipt bill, not with the invoices. This group
            // runs in a different order from the print, export, modify, view and delete groups, so
            // find entries by key rather than by position.
            get { return GetValue(OperatorLimit.LIMIT_GATHERING_ADD_PASS); }
        }
        #endregion
        #endregion

        #region 单据-付款单
        #region 提交
        /// <summary>单据-付款单-提交</summary>
        public static bool LIMIT_GATHERING_REDUCE_PASS
        {
            // Submit right for the payment bill, labelled as such despite its GATHERING prefix.
            get { return GetValue(OperatorLimit.LIMIT_GATHERING_REDUCE_PASS); }
        }
        #endregion
        #endregion

        #region 单据-委托收款单
        #region 提交
        /// <summary>单据-委托收款单-提交</summary>
        public static bool LIMIT_PAY_ADD_PASS
        {
            // Submit right for the entrusted collection bill.
            get { return GetValue(OperatorLimit.LIMIT_PAY_ADD_PASS); }
        }
        #endregion
        #endregion

        #region 单据-委托付款单
        #region 提交
        /// <summary>单据-委托付款单-提交</summary>
        public static bool LIMIT_PAY_REDUCE_PASS
        {
            // Submit right for the entrusted payment bill.
            get { return GetValue(OperatorLimit.LIMIT_PAY_REDUCE_PASS); }
        }
        #endregion
        #endregion

        #region 单据-应收单
        #region 提交
        /// <summary>单据-应收单-提交</summary>
        public static bool LIMIT_GATHERING_PASS
        {
            // Submit right for receivable bills. This group has no audit-state keys; those belong
            // to the bill-level group only.
            get { return GetValue(OperatorLimit.LIMIT_GATHERING_PASS); }
        }
        #endregion
        #endregion

        #region 单据-预收单
        #region 提交
        /// <summary>单据-预收单-提交</summary>
        public static bool LIMIT_PREGATHER_PASS
        {
            // Submit right for the advance-receipt bill.
            get { return GetValue(OperatorLimit.LIMIT_PREGATHER_PASS); }
        }
        #endregion
        #endregion

        #region 单据-应付单
        #region 提交
        /// <summary>单据-应付单-提交</summary>
        public static bool LIMIT_PAY_PASS
        {
            // Submit right for payable bills.
            get { return GetValue(OperatorLimit.LIMIT_PAY_PASS); }
        }
        #endregion
        #endregion

        #region 单据-预付单
        #region 提交
        /// <summary>单据-预付单-提交</summary>
        public static bool LIMIT_PREPAY_PASS
        {
            // Submit right for the advance-payment bill.
            get { return GetValue(OperatorLimit.LIMIT_PREPAY_PASS); }
        }
        #endregion
        #endregion

        #region 单据-折让立账单
        #region 提交
        /// <summary>单据-折让立账单-提交</summary>
        public static bool LIMIT_ADVANTAGE_PASS
        {
            // Submit right for the discount account-posting bill.
            get { return GetValue(OperatorLimit.LIMIT_ADVANTAGE_PASS); }
        }
        #endregion
        #endregion

        #region 单据-折让免单
        #region 提交
        /// <summary>单据-折让免单-提交</summary>
        public static bool LIMIT_ADVANTAGE_GET_PASS
        {
            // Submit right for the free discount bill.
            get { return GetValue(OperatorLimit.LIMIT_ADVANTAGE_GET_PASS); }
        }
        #endregion
        #endregion

        #region 单据-价保立账单
        #region 提交
        /// <summary>单据-价保立账单-提交</summary>
        public static bool LIMIT_PRICEPROTECT_PASS
        {
            // Submit right for the price-protection account-posting bill.
            get { return GetValue(OperatorLimit.LIMIT_PRICEPROTECT_PASS); }
        }
        #endregion
        #endregion

        #region 单据-价保免单
        #region 提交
        /// <summary>单据-价保免单-提交</summary>
        public static bool LIMIT_PRICEPROTECT_GET_PASS
        {
            // Submit right for the price-protection free bill.
            get { return GetValue(OperatorLimit.LIMIT_PRICEPROTECT_GET_PASS); }
        }
        #endregion
        #endregion

        #region 单据-红票申请单
        #region 提交
        /// <summary>单据-红票申请单-提交</summary>
        public static bool LIMIT_BUY_APPRASIAL_INVOICE_PASS
        {
            // Submit right for the red-invoice request bill.
            get { return GetValue(OperatorLimit.LIMIT_BUY_APPRASIAL_INVOICE_PASS); }
        }
        #endregion
        #endregion

        #region 单据-销补发票
        #region 提交
        /// <summary>单据-销补发票-提交</summary>
        public static bool LIMIT_SALE_SEND_INVOICE_PASS
        {
            // Submit right for the supplementary sales invoice.
            get { return GetValue(OperatorLimit.LIMIT_SALE_SEND_INVOICE_PASS); }
        }
        #endregion
        #endregion

        #region 单据-核销单
        #region 提交
        /// <summary>单据-核销单-提交</summary>
        public static bool LIMIT_CHARGEOFF_PASS
        {
            // Submit right for the write-off bill, the last entry with the _PASS suffix.
            get { return GetValue(OperatorLimit.LIMIT_CHARGEOFF_PASS); }
        }
        #endregion
        #endregion



        #region 单据-收款单
        #region 载入
        /// <summary>单据-收款单-载入</summary>
        public static bool LIMIT_GATHERING_ADD_LOAD
        {
            // Load rights use the _LOAD suffix and follow the same order as the submit group,
            // starting from the receipt bill.
            get { return GetValue(OperatorLimit.LIMIT_GATHERING_ADD_LOAD); }
        }
        #endregion
        #endregion

        #region 单据-付款单
        #region 载入
        /// <summary>单据-付款单-载入</summary>
        public static bool LIMIT_GATHERING_REDUCE_LOAD
        {
            // Load right for the payment bill.
            get { return GetValue(OperatorLimit.LIMIT_GATHERING_REDUCE_LOAD); }
        }
        #endregion
        #endregion

        #region 单据-委托收款单
        #region 载入
        /// <summary>单据-委托收款单-载入</summary>
        public static bool LIMIT_PAY_ADD_LOAD
        {
            // Load right for the entrusted collection bill.
            get { return GetValue(OperatorLimit.LIMIT_PAY_ADD_LOAD); }
        }
        #endregion
        #endregion

        #region 单据-委托付款单
        #region 载入
        /// <summary>单据-委托付款单-载入</summary>
        public static bool LIMIT_PAY_REDUCE_LOAD
        {
            // Load right for the entrusted payment bill.
            get { return GetValue(OperatorLimit.LIMIT_PAY_REDUCE_LOAD); }
        }
        #endregion
        #endregion

        #region 单据-应收单
        #region 载入
        /// <summary>单据-应收单-载入</summary>
        public static bool LIMIT_GATHERING_LOAD
        {
            // Load right for receivable bills.
            get { return GetValue(OperatorLimit.LIMIT_GATHERING_LOAD); }
        }
        #endregion
        #endregion

        #region 单据-预收单
        #region 载入
        /// <summary>单据-预收单-载入</summary>
        public static bool LIMIT_PREGATHER_LOAD
        {
            // Load right for the advance-receipt bill.
            get { return GetValue(OperatorLimit.LIMIT_PREGATHER_LOAD); }
        }
        #endregion
        #endregion

        #region 单据-应付单
        #region 载入
        /// <summary>单据-应付单-载入</summary>
        public static bool LIMIT_PAY_LOAD
        {
            // Load right for payable bills.
            get { return GetValue(OperatorLimit.LIMIT_PAY_LOAD); }
        }
        #endregion
        #endregion

        #region 单据-预付单
        #region 载入
        /// <summary>单据-预付单-载入</summary>
        public static bool LIMIT_PREPAY_LOAD
        {
            // Load right for the advance-payment bill.
            get { return GetValue(OperatorLimit.LIMIT_PREPAY_LOAD); }
        }
        #endregion
        #endregion

        #region 单据-折让立账单
        #region 载入
        /// <summary>单据-折让立账单-载入</summary>
        public static bool LIMIT_ADVANTAGE_LOAD
        {
            // Load right for the discount account-posting bill.
            get { return GetValue(OperatorLimit.LIMIT_ADVANTAGE_LOAD); }
        }
        #endregion
        #endregion

        #region 单据-折让免单
        #region 载入
        /// <summary>单据-折让免单-载入</summary>
        public static bool LIMIT_ADVANTAGE_GET_LOAD
        {
            // Load right for the free discount bill.
            get { return GetValue(OperatorLimit.LIMIT_ADVANTAGE_GET_LOAD); }
        }
        #endregion
        #endregion

        #region 单据-价保立账单
        #region 载入
        /// <summary>单据-价保立账单-载入</summary>
        public static bool LIMIT_PRICEPROTECT_LOAD
        {
            // Load right for the price-protection account-posting bill.
            get { return GetValue(OperatorLimit.LIMIT_PRICEPROTECT_LOAD); }
        }
        #endregion
        #endregion

        #region 单据-价保免单
        #region 载入
        /// <summary>单据-价保免单-载入</summary>
        public static bool LIMIT_PRICEPROTECT_GET_LOAD
        {
            // Load right for the price-protection free bill.
            get { return GetValue(OperatorLimit.LIMIT_PRICEPROTECT_GET_LOAD); }
        }
        #endregion
        #endregion

        #region 单据-红票申请单
        #region 载入
        /// <summary>单据-红票申请单-载入</summary>
        public static bool LIMIT_BUY_APPRASIAL_INVOICE_LOAD
        {
            // Load right for the red-invoice request bill.
            get { return GetValue(OperatorLimit.LIMIT_BUY_APPRASIAL_INVOICE_LOAD); }
        }
        #endregion
        #endregion

        #region 单据-销补发票
        #region 载入
        /// <summary>单据-销补发票-载入</summary>
        public static bool LIMIT_SALE_SEND_INVOICE_LOAD
        {
            // Load right for the supplementary sales invoice.
            get { return GetValue(OperatorLimit.LIMIT_SALE_SEND_INVOICE_LOAD); }
        }
        #endregion
        #endregion

        #region 单据-核销单
        #region 载入
        /// <summary>单据-核销单-载入</summary>
        public static bool LIMIT_CHARGEOFF_LOAD
        {
            // Load right for the write-off bill, ending the load group.
            get { return GetValue(OperatorLimit.LIMIT_CHARGEOFF_LOAD); }
        }
        #endregion
        #endregion

        #region 单据-销售发票
        #region 打印
        /// <summary>单据-销售发票-打印</summary>
        public static bool LIMIT_SALE_INVOICE_PRINT
        {
            // Print rights start with the sales and purchase invoices and then follow the submit
            // order. The same order repeats in the export, modify, view and delete groups below.
            get { return GetValue(OperatorLimit.LIMIT_SALE_INVOICE_PRINT); }
        }
        #endregion
        #endregion

        #region 单据-采购发票
        #region 打印
        /// <summary>单据-采购发票-打印</summary>
        public static bool LIMIT_BUY_INVOICE_PRINT
        {
            // Print right for the purchase invoice.
            get { return GetValue(OperatorLimit.LIMIT_BUY_INVOICE_PRINT); }
        }
        #endregion
        #endregion

        #region 单据-收款单
        #region 打印
        /// <summary>单据-收款单-打印</summary>
        public static bool LIMIT_GATHERING_ADD_PRINT
        {
            // Print right for the receipt bill.
            get { return GetValue(OperatorLimit.LIMIT_GATHERING_ADD_PRINT); }
        }
        #endregion
        #endregion

        #region 单据-付款单
        #region 打印
        /// <summary>单据-付款单-打印</summary>
        public static bool LIMIT_GATHERING_REDUCE_PRINT
        {
            // Print right for the payment bill.
            get { return GetValue(OperatorLimit.LIMIT_GATHERING_REDUCE_PRINT); }
        }
        #endregion
        #endregion

        #region 单据-委托收款单
        #region 打印
        /// <summary>单据-委托收款单-打印</summary>
        public static bool LIMIT_PAY_ADD_PRINT
        {
            // Print right for the entrusted collection bill.
            get { return GetValue(OperatorLimit.LIMIT_PAY_ADD_PRINT); }
        }
        #endregion
        #endregion

        #region 单据-委托付款单
        #region 打印
        /// <summary>单据-委托付款单-打印</summary>
        public static bool LIMIT_PAY_REDUCE_PRINT
        {
            // Print right for the entrusted payment bill.
            get { return GetValue(OperatorLimit.LIMIT_PAY_REDUCE_PRINT); }
        }
        #endregion
        #endregion

        #region 单据-应收单
        #region 打印
        /// <summary>单据-应收单-打印</summary>
        public static bool LIMIT_GATHERING_PRINT
        {
            // Print right for receivable bills.
            get { return GetValue(OperatorLimit.LIMIT_GATHERING_PRINT); }
        }
        #endregion
        #endregion

        #region 单据-预收单
        #region 打印
        /// <summary>单据-预收单-打印</summary>
        public static bool LIMIT_PREGATHER_PRINT
        {
            // Print right for the advance-receipt bill.
            get { return GetValue(OperatorLimit.LIMIT_PREGATHER_PRINT); }
        }
        #endregion
        #endregion

        #region 单据-应付单
        #region 打印
        /// <summary>单据-应付单-打印</summary>
        public static bool LIMIT_PAY_PRINT
        {
            // Print right for payable bills.
            get { return GetValue(OperatorLimit.LIMIT_PAY_PRINT); }
        }
        #endregion
        #endregion

        #region 单据-预付单
        #region 打印
        /// <summary>单据-预付单-打印</summary>
        public static bool LIMIT_PREPAY_PRINT
        {
            // Print right for the advance-payment bill.
            get { return GetValue(OperatorLimit.LIMIT_PREPAY_PRINT); }
        }
        #endregion
        #endregion

        #region 单据-折让立账单
        #region 打印
        /// <summary>单据-折让立账单-打印</summary>
        public static bool LIMIT_ADVANTAGE_PRINT
        {
            // Print right for the discount account-posting bill.
            get { return GetValue(OperatorLimit.LIMIT_ADVANTAGE_PRINT); }
        }
        #endregion
        #endregion

        #region 单据-折让免单
        #region 打印
        /// <summary>单据-折让免单-打印</summary>
        public static bool LIMIT_ADVANTAGE_GET_PRINT
        {
            // Print right for the free discount bill.
            get { return GetValue(OperatorLimit.LIMIT_ADVANTAGE_GET_PRINT); }
        }
        #endregion
        #endregion

        #region 单据-价保立账单
        #region 打印
        /// <summary>单据-价保立账单-打印</summary>
        public static bool LIMIT_PRICEPROTECT_PRINT
        {
            // Print right for the price-protection account-posting bill.
            get { return GetValue(OperatorLimit.LIMIT_PRICEPROTECT_PRINT); }
        }
        #endregion
        #endregion

        #region 单据-价保免单
        #region 打印
        /// <summary>单据-价保免单-打印</summary>
        public static bool LIMIT_PRICEPROTECT_GET_PRINT
        {
            // Print right for the price-protection free bill.
            get { return GetValue(OperatorLimit.LIMIT_PRICEPROTECT_GET_PRINT); }
        }
        #endregion
        #endregion

        #region 单据-红票申请单
        #region 打印
        /// <summary>单据-红票申请单-打印</summary>
        public static bool LIMIT_BUY_APPRASIAL_INVOICE_PRINT
        {
            // Print right for the red-invoice request bill.
            get { return GetValue(OperatorLimit.LIMIT_BUY_APPRASIAL_INVOICE_PRINT); }
        }
        #endregion
        #endregion

        #region 单据-销补发票
        #region 打印
        /// <summary>单据-销补发票-打印</summary>
        public static bool LIMIT_SALE_SEND_INVOICE_PRINT
        {
            // Print right for the supplementary sales invoice.
            get { return GetValue(OperatorLimit.LIMIT_SALE_SEND_INVOICE_PRINT); }
        }
        #endregion
        #endregion

        #region 单据-核销单
        #region 打印
        /// <summary>单据-核销单-打印</summary>
        public static bool LIMIT_CHARGEOFF_PRINT
        {
            // Print right for the write-off bill, ending the print group.
            get { return GetValue(OperatorLimit.LIMIT_CHARGEOFF_PRINT); }
        }
        #endregion
        #endregion

        #region 单据-销售发票
        #region 导出
        /// <summary>单据-销售发票-导出</summary>
        public static bool LIMIT_SALE_INVOICE_EXPORT
        {
            // Bill-type export rights use the _EXPORT suffix, just like the stock-report exports
            // at the top of the class. They are still separate keys, so a bill-type export and a
            // stock-report export are granted independently.
            get { return GetValue(OperatorLimit.LIMIT_SALE_INVOICE_EXPORT); }
        }
        #endregion
        #endregion

        #region 单据-采购发票
        #region 导出
        /// <summary>单据-采购发票-导出</summary>
        public static bool LIMIT_BUY_INVOICE_EXPORT
        {
            // Export right for the purchase invoice.
            get { return GetValue(OperatorLimit.LIMIT_BUY_INVOICE_EXPORT); }
        }
        #endregion
        #endregion

        #region 单据-收款单
        #region 导出
        /// <summary>单据-收款单-导出</summary>
        public static bool LIMIT_GATHERING_ADD_EXPORT
        {
            // Export right for the receipt bill.
            get { return GetValue(OperatorLimit.LIMIT_GATHERING_ADD_EXPORT); }
        }
        #endregion
        #endregion

        #region 单据-付款单
        #region 导出
        /// <summary>单据-付款单-导出</summary>
        public static bool LIMIT_GATHERING_REDUCE_EXPORT
        {
            // Export right for the payment bill.
            get { return GetValue(OperatorLimit.LIMIT_GATHERING_REDUCE_EXPORT); }
        }
        #endregion
        #endregion

        #region 单据-委托收款单
        #region 导出
        /// <summary>单据-委托收款单-导出</summary>
        public static bool LIMIT_PAY_ADD_EXPORT
        {
            // Export right for the entrusted collection bill.
            get { return GetValue(OperatorLimit.LIMIT_PAY_ADD_EXPORT); }
        }
        #endregion
        #endregion

        #region 单据-委托付款单
        #region 导出
        /// <summary>单据-委托付款单-导出</summary>
        public static bool LIMIT_PAY_REDUCE_EXPORT
        {
            // Export right for the entrusted payment bill.
            get { return GetValue(OperatorLimit.LIMIT_PAY_REDUCE_EXPORT); }
        }
        #endregion
        #endregion

        #region 单据-应收单
        #region 导出
        /// <summary>单据-应收单-导出</summary>
        public static bool LIMIT_GATHERING_EXPORT
        {
            // Export right for receivable bills.
            get { return GetValue(OperatorLimit.LIMIT_GATHERING_EXPORT); }
        }
        #endregion
        #endregion

        #region 单据-预收单
        #region 导出
        /// <summary>单据-预收单-导出</summary>
        public static bool LIMIT_PREGATHER_EXPORT
        {
            // Export right for the advance-receipt bill.
            get { return GetValue(OperatorLimit.LIMIT_PREGATHER_EXPORT); }
        }
        #endregion
        #endregion

        #region 单据-应付单
        #region 导出
        /// <summary>单据-应付单-导出</summary>
        public static bool LIMIT_PAY_EXPORT
        {
            // Export right for payable bills.
            get { return GetValue(OperatorLimit.LIMIT_PAY_EXPORT); }
        }
        #endregion
        #endregion

        #region 单据-预付单
        #region 导出
        /// <summary>单据-预付单-导出</summary>
        public static bool LIMIT_PREPAY_EXPORT
        {
            // Export right for the advance-payment bill.
            get { return GetValue(OperatorLimit.LIMIT_PREPAY_EXPORT); }
        }
        #endregion
        #endregion

        #region 单据-折让立账单
        #region 导出
        /// <summary>单据-折让立账单-导出</summary>
        public static bool LIMIT_ADVANTAGE_EXPORT
        {
            // Export right for the discount account-posting bill.
            get { return GetValue(OperatorLimit.LIMIT_ADVANTAGE_EXPORT); }
        }
        #endregion
        #endregion

        #region 单据-折让免单
        #region 导出
        /// <summary>单据-折让免单-导出</summary>
        public static bool LIMIT_ADVANTAGE_GET_EXPORT
        {
            // Export right for the free discount bill.
            get { return GetValue(OperatorLimit.LIMIT_ADVANTAGE_GET_EXPORT); }
        }
        #endregion
        #endregion

        #region 单据-价保立账单
        #region 导出
        /// <summary>单据-价保立账单-导出</summary>
        public static bool LIMIT_PRICEPROTECT_EXPORT
        {
            // Export right for the price-protection account-posting bill.
            get { return GetValue(OperatorLimit.LIMIT_PRICEPROTECT_EXPORT); }
        }
        #endregion
        #endregion

        #region 单据-价保免单
        #region 导出
        /// <summary>单据-价保免单-导出</summary>
        public static bool LIMIT_PRICEPROTECT_GET_EXPORT
        {
            // Export right for the price-protection free bill.
            get { return GetValue(OperatorLimit.LIMIT_PRICEPROTECT_GET_EXPORT); }
        }
        #endregion
        #endregion

        #region 单据-红票申请单
        #region 导出
        /// <summary>单据-红票申请单-导出</summary>
        public static bool LIMIT_BUY_APPRASIAL_INVOICE_EXPORT
        {
            // Export right for the red-invoice request bill.
            get { return GetValue(OperatorLimit.LIMIT_BUY_APPRASIAL_INVOICE_EXPORT); }
        }
        #endregion
        #endregion

        #region 单据-销补发票
        #region 导出
        /// <summary>单据-销补发票-导出</summary>
        public static bool LIMIT_SALE_SEND_INVOICE_EXPORT
        {
            // Export right for the supplementary sales invoice.
            get { return GetValue(OperatorLimit.LIMIT_SALE_SEND_INVOICE_EXPORT); }
        }
        #endregion
        #endregion

        #region 单据-核销单
        #region 导出
        /// <summary>单据-核销单-导出</summary>
        public static bool LIMIT_CHARGEOFF_EXPORT
        {
            // Export right for the write-off bill, ending the export group.
            get { return GetValue(OperatorLimit.LIMIT_CHARGEOFF_EXPORT); }
        }
        #endregion
        #endregion

        #region 单据-销售发票
        #region 修改
        /// <summary>单据-销售发票-修改</summary>
        public static bool LIMIT_SALE_INVOICE_MODIFY
        {
            // Modify rights use the _MODIFY suffix and the invoice-first order. They are
            // independent of the view rights further down, so a true here does not by itself imply
            // a true for viewing.
            get { return GetValue(OperatorLimit.LIMIT_SALE_INVOICE_MODIFY); }
        }
        #endregion
        #endregion

        #region 单据-采购发票
        #region 修改
        /// <summary>单据-采购发票-修改</summary>
        public static bool LIMIT_BUY_INVOICE_MODIFY
        {
            // Modify right for the purchase invoice.
            get { return GetValue(OperatorLimit.LIMIT_BUY_INVOICE_MODIFY); }
        }
        #endregion
        #endregion

        #region 单据-收款单
        #region 修改
        /// <summary>单据-收款单-修改</summary>
        public static bool LIMIT_GATHERING_ADD_MODIFY
        {
            // Modify right for the receipt bill.
            get { return GetValue(OperatorLimit.LIMIT_GATHERING_ADD_MODIFY); }
        }
        #endregion
        #endregion

        #region 单据-付款单
        #region 修改
        /// <summary>单据-付款单-修改</summary>
        public static bool LIMIT_GATHERING_REDUCE_MODIFY
        {
            // Modify right for the payment bill.
            get { return GetValue(OperatorLimit.LIMIT_GATHERING_REDUCE_MODIFY); }
        }
        #endregion
        #endregion

        #region 单据-委托收款单
        #region 修改
        /// <summary>单据-委托收款单-修改</summary>
        public static bool LIMIT_PAY_ADD_MODIFY
        {
            // Modify right for the entrusted collection bill.
            get { return GetValue(OperatorLimit.LIMIT_PAY_ADD_MODIFY); }
        }
        #endregion
        #endregion

        #region 单据-委托付款单
        #region 修改
        /// <summary>单据-委托付款单-修改</summary>
        public static bool LIMIT_PAY_REDUCE_MODIFY
        {
            // Modify right for the entrusted payment bill.
            get { return GetValue(OperatorLimit.LIMIT_PAY_REDUCE_MODIFY); }
        }
        #endregion
        #endregion

        #region 单据-应收单
        #region 修改
        /// <summary>单据-应收单-修改</summary>
        public static bool LIMIT_GATHERING_MODIFY
        {
            // Modify right for receivable bills.
            get { return GetValue(OperatorLimit.LIMIT_GATHERING_MODIFY); }
        }
        #endregion
        #endregion

        #region 单据-预收单
        #region 修改
        /// <summary>单据-预收单-修改</summary>
        public static bool LIMIT_PREGATHER_MODIFY
        {
            // Modify right for the advance-receipt bill.
            get { return GetValue(OperatorLimit.LIMIT_PREGATHER_MODIFY); }
        }
        #endregion
        #endregion

        #region 单据-应付单
        #region 修改
        /// <summary>单据-应付单-修改</summary>
        public static bool LIMIT_PAY_MODIFY
        {
            // Modify right for payable bills.
            get { return GetValue(OperatorLimit.LIMIT_PAY_MODIFY); }
        }
        #endregion
        #endregion

        #region 单据-预付单
        #region 修改
        /// <summary>单据-预付单-修改</summary>
        public static bool LIMIT_PREPAY_MODIFY
        {
            // Modify right for the advance-payment bill.
            get { return GetValue(OperatorLimit.LIMIT_PREPAY_MODIFY); }
        }
        #endregion
        #endregion

        #region 单据-折让立账单
        #region 修改
        /// <summary>单据-折让立账单-修改</summary>
        public static bool LIMIT_ADVANTAGE_MODIFY
        {
            // Modify right for the discount account-posting bill.
            get { return GetValue(OperatorLimit.LIMIT_ADVANTAGE_MODIFY); }
        }
        #endregion
        #endregion

        #region 单据-折让免单
        #region 修改
        /// <summary>单据-折让免单-修改</summary>
        public static bool LIMIT_ADVANTAGE_GET_MODIFY
        {
            // Modify right for the free discount bill.
            get { return GetValue(OperatorLimit.LIMIT_ADVANTAGE_GET_MODIFY); }
        }
        #endregion
        #endregion

        #region 单据-价保立账单
        #region 修改
        /// <summary>单据-价保立账单-修改</summary>
        public static bool LIMIT_PRICEPROTECT_MODIFY
        {
            // Modify right for the price-protection account-posting bill.
            get { return GetValue(OperatorLimit.LIMIT_PRICEPROTECT_MODIFY); }
        }
        #endregion
        #endregion

        #region 单据-价保免单
        #region 修改
        /// <summary>单据-价保免单-修改</summary>
        public static bool LIMIT_PRICEPROTECT_GET_MODIFY
        {
            // Modify right for the price-protection free bill.
            get { return GetValue(OperatorLimit.LIMIT_PRICEPROTECT_GET_MODIFY); }
        }
        #endregion
        #endregion

        #region 单据-红票申请单
        #region 修改
        /// <summary>单据-红票申请单-修改</summary>
        public static bool LIMIT_BUY_APPRASIAL_INVOICE_MODIFY
        {
            // Modify right for the red-invoice request bill.
            get { return GetValue(OperatorLimit.LIMIT_BUY_APPRASIAL_INVOICE_MODIFY); }
        }
        #endregion
        #endregion

        #region 单据-销补发票
        #region 修改
        /// <summary>单据-销补发票-修改</summary>
        public static bool LIMIT_SALE_SEND_INVOICE_MODIFY
        {
            // Modify right for the supplementary sales invoice.
            get { return GetValue(OperatorLimit.LIMIT_SALE_SEND_INVOICE_MODIFY); }
        }
        #endregion
        #endregion

        #region 单据-核销单
        #region 修改
        /// <summary>单据-核销单-修改</summary>
        public static bool LIMIT_CHARGEOFF_MODIFY
        {
            // Modify right for the write-off bill, ending the modify group.
            get { return GetValue(OperatorLimit.LIMIT_CHARGEOFF_MODIFY); }
        }
        #endregion
        #endregion

        #region 单据-销售发票
        #region 查看
        /// <summary>单据-销售发票-查看</summary>
        public static bool LIMIT_SALE_INVOICE_VIEW
        {
            // View rights use the _VIEW suffix, one per bill type, in the invoice-first order.
            get { return GetValue(OperatorLimit.LIMIT_SALE_INVOICE_VIEW); }
        }
        #endregion
        #endregion

        #region 单据-采购发票
        #region 查看
        /// <summary>单据-采购发票-查看</summary>
        public static bool LIMIT_BUY_INVOICE_VIEW
        {
            // View right for the purchase invoice.
            get { return GetValue(OperatorLimit.LIMIT_BUY_INVOICE_VIEW); }
        }
        #endregion
        #endregion

        #region 单据-收款单
        #region 查看
        /// <summary>单据-收款单-查看</summary>
        public static bool LIMIT_GATHERING_ADD_VIEW
        {
            // View right for the receipt bill.
            get { return GetValue(OperatorLimit.LIMIT_GATHERING_ADD_VIEW); }
        }
        #endregion
        #endregion

        #region 单据-付款单
        #region 查看
        /// <summary>单据-付款单-查看</summary>
        public static bool LIMIT_GATHERING_REDUCE_VIEW
        {
            // View right for the payment bill.
            get { return GetValue(OperatorLimit.LIMIT_GATHERING_REDUCE_VIEW); }
        }
        #endregion
        #endregion

        #region 单据-委托收款单
        #region 查看
        /// <summary>单据-委托收款单-查看</summary>
        public static bool LIMIT_PAY_ADD_VIEW
        {
            // View right for the entrusted collection bill.
            get { return GetValue(OperatorLimit.LIMIT_PAY_ADD_VIEW); }
        }
        #endregion
        #endregion

        #region 单据-委托付款单
        #region 查看
        /// <summary>单据-委托付款单-查看</summary>
        public static bool LIMIT_PAY_REDUCE_VIEW
        {
            // View right for the entrusted payment bill.
            get { return GetValue(OperatorLimit.LIMIT_PAY_REDUCE_VIEW); }
        }
        #endregion
        #endregion

        #region 单据-应收单
        #region 查看
        /// <summary>单据-应收单-查看</summary>
        public static bool LIMIT_GATHERING_VIEW
        {
            // View right for receivable bills.
            get { return GetValue(OperatorLimit.LIMIT_GATHERING_VIEW); }
        }
        #endregion
        #endregion

        #region 单据-预收单
        #region 查看
        /// <summary>单据-预收单-查看</summary>
        public static bool LIMIT_PREGATHER_VIEW
        {
            // View right for the advance-receipt bill.
            get { return GetValue(OperatorLimit.LIMIT_PREGATHER_VIEW); }
        }
        #endregion
        #endregion

        #region 单据-应付单
        #region 查看
        /// <summary>单据-应付单-查看</summary>
        public static bool LIMIT_PAY_VIEW
        {
            // View right for payable bills.
            get { return GetValue(OperatorLimit.LIMIT_PAY_VIEW); }
        }
        #endregion
        #endregion

        #region 单据-预付单
        #region 查看
        /// <summary>单据-预付单-查看</summary>
        public static bool LIMIT_PREPAY_VIEW
        {
            // View right for the advance-payment bill.
            get { return GetValue(OperatorLimit.LIMIT_PREPAY_VIEW); }
        }
        #endregion
        #endregion

        #region 单据-折让立账单
        #region 查看
        /// <summary>单据-折让立账单-查看</summary>
        public static bool LIMIT_ADVANTAGE_VIEW
        {
            // View right for the discount account-posting bill.
            get { return GetValue(OperatorLimit.LIMIT_ADVANTAGE_VIEW); }
        }
        #endregion
        #endregion

        #region 单据-折让免单
        #region 查看
        /// <summary>单据-折让免单-查看</summary>
        public static bool LIMIT_ADVANTAGE_GET_VIEW
        {
            // View right for the free discount bill.
            get { return GetValue(OperatorLimit.LIMIT_ADVANTAGE_GET_VIEW); }
        }
        #endregion
        #endregion

        #region 单据-价保立账单
        #region 查看
        /// <summary>单据-价保立账单-查看</summary>
        public static bool LIMIT_PRICEPROTECT_VIEW
        {
            // View right for the price-protection account-posting bill.
            get { return GetValue(OperatorLimit.LIMIT_PRICEPROTECT_VIEW); }
        }
        #endregion
        #endregion

        #region 单据-价保免单
        #region 查看
        /// <summary>单据-价保免单-查看</summary>
        public static bool LIMIT_PRICEPROTECT_GET_VIEW
        {
            // View right for the price-protection free bill.
            get { return GetValue(OperatorLimit.LIMIT_PRICEPROTECT_GET_VIEW); }
        }
        #endregion
        #endregion

        #region 单据-红票申请单
        #region 查看
        /// <summary>单据-红票申请单-查看</summary>
        public static bool LIMIT_BUY_APPRASIAL_INVOICE_VIEW
        {
            // View right for the red-invoice request bill.
            get { return GetValue(OperatorLimit.LIMIT_BUY_APPRASIAL_INVOICE_VIEW); }
        }
        #endregion
        #endregion

        #region 单据-销补发票
        #region 查看
        /// <summary>单据-销补发票-查看</summary>
        public static bool LIMIT_SALE_SEND_INVOICE_VIEW
        {
            // View right for the supplementary sales invoice.
            get { return GetValue(OperatorLimit.LIMIT_SALE_SEND_INVOICE_VIEW); }
        }
        #endregion
        #endregion

        #region 单据-核销单
        #region 查看
        /// <summary>单据-核销单-查看</summary>
        public static bool LIMIT_CHARGEOFF_VIEW
        {
            // View right for the write-off bill, ending the view group.
            get { return GetValue(OperatorLimit.LIMIT_CHARGEOFF_VIEW); }
        }
        #endregion
        #endregion

        #region 单据-销售发票
        #region 删除
        /// <summary>单据-销售发票-删除</summary>
        public static bool LIMIT_SALE_INVOICE_DELETE
        {
            // Delete rights use the _DELETE suffix. This is the last per-bill-type group, and it
            // keeps the same invoice-first order.
            get { return GetValue(OperatorLimit.LIMIT_SALE_INVOICE_DELETE); }
        }
        #endregion
        #endregion

        #region 单据-采购发票
        #region 删除
        /// <summary>单据-采购发票-删除</summary>
        public static bool LIMIT_BUY_INVOICE_DELETE
        {
            // Delete right for the purchase invoice.
            get { return GetValue(OperatorLimit.LIMIT_BUY_INVOICE_DELETE); }
        }
        #endregion
        #endregion

        #region 单据-收款单
        #region 删除
        /// <summary>单据-收款单-删除</summary>
        public static bool LIMIT_GATHERING_ADD_DELETE
        {
            // Delete right for the receipt bill.
            get { return GetValue(OperatorLimit.LIMIT_GATHERING_ADD_DELETE); }
        }
        #endregion
        #endregion

        #region 单据-付款单
        #region 删除
        /// <summary>单据-付款单-删除</summary>
        public static bool LIMIT_GATHERING_REDUCE_DELETE
        {
            // Delete right for the payment bill.
            get { return GetValue(OperatorLimit.LIMIT_GATHERING_REDUCE_DELETE); }
        }
        #endregion
        #endregion

        #region 单据-委托收款单
        #region 删除
        /// <summary>单据-委托收款单-删除</summary>
        public static bool LIMIT_PAY_ADD_DELETE
        {
            // Delete right for the entrusted collection bill.
            get { return GetValue(OperatorLimit.LIMIT_PAY_ADD_DELETE); }
        }
        #endregion
        #endregion

        #region 单据-委托付款单
        #region 删除
        /// <summary>单据-委托付款单-删除</summary>
        public static bool LIMIT_PAY_REDUCE_DELETE
        {
            // Delete right for the entrusted payment bill.
            get { return GetValue(OperatorLimit.LIMIT_PAY_REDUCE_DELETE); }
        }
        #endregion
        #endregion

        #region 单据-应收单
        #region 删除
        /// <summary>单据-应收单-删除</summary>
        public static bool LIMIT_GATHERING_DELETE
        {
            // Delete right for receivable bills.
            get { return GetValue(OperatorLimit.LIMIT_GATHERING_DELETE); }
        }
        #endregion
        #endregion

        #region 单据-预收单
        #region 删除
        /// <summary>单据-预收单-删除</summary>
        public static bool LIMIT_PREGATHER_DELETE
        {
            // Delete right for the advance-receipt bill.
            get { return GetValue(OperatorLimit.LIMIT_PREGATHER_DELETE); }
        }
        #endregion
        #endregion

        #region 单据-应付单
        #region 删除
        /// <summary>单据-应付单-删除</summary>
        public static bool LIMIT_PAY_DELETE
        {
            // Delete right for payable bills.
            get { return GetValue(OperatorLimit.LIMIT_PAY_DELETE); }
        }
        #endregion
        #endregion

        #region 单据-预付单
        #region 删除
        /// <summary>单据-预付单-删除</summary>
        public static bool LIMIT_PREPAY_DELETE
        {
            // Delete right for the advance-payment bill.
            get { return GetValue(OperatorLimit.LIMIT_PREPAY_DELETE); }
        }
        #endregion
        #endregion

        #region 单据-折让立账单
        #region 删除
        /// <summary>单据-折让立账单-删除</summary>
        public static bool LIMIT_ADVANTAGE_DELETE
        {
            // Delete right for the discount account-posting bill.
            get { return GetValue(OperatorLimit.LIMIT_ADVANTAGE_DELETE); }
        }
        #endregion
        #endregion

        #region 单据-折让免单
        #region 删除
        /// <summary>单据-折让免单-删除</summary>
        public static bool LIMIT_ADVANTAGE_GET_DELETE
        {
            // Delete right for the free discount bill.
            get { return GetValue(OperatorLimit.LIMIT_ADVANTAGE_GET_DELETE); }
        }
        #endregion
        #endregion

        #region 单据-价保立账单
        #region 删除
        /// <summary>单据-价保立账单-删除</summary>
        public static bool LIMIT_PRICEPROTECT_DELETE
        {
            // Delete right for the price-protection account-posting bill.
            get { return GetValue(OperatorLimit.LIMIT_PRICEPROTECT_DELETE); }
        }
        #endregion
        #endregion

        #region 单据-价保免单
        #region 删除
        /// <summary>单据-价保免单-删除</summary>
        public static bool LIMIT_PRICEPROTECT_GET_DELETE
        {
            // Delete right for the price-protection free bill.
            get { return GetValue(OperatorLimit.LIMIT_PRICEPROTECT_GET_DELETE); }
        }
        #endregion
        #endregion

        #region 单据-红票申请单
        #region 删除
        /// <summary>单据-红票申请单-删除</summary>
        public static bool LIMIT_BUY_APPRASIAL_INVOICE_DELETE
        {
            // Delete right for the red-invoice request bill.
            get { return GetValue(OperatorLimit.LIMIT_BUY_APPRASIAL_INVOICE_DELETE); }
        }
        #endregion
        #endregion

        #region 单据-销补发票
        #region 删除
        /// <summary>单据-销补发票-删除</summary>
        public static bool LIMIT_SALE_SEND_INVOICE_DELETE
        {
            // Delete right for the supplementary sales invoice.
            get { return GetValue(OperatorLimit.LIMIT_SALE_SEND_INVOICE_DELETE); }
        }
        #endregion
        #endregion

        #region 单据-核销单
        #region 删除
        /// <summary>单据-核销单-删除</summary>
        public static bool LIMIT_CHARGEOFF_DELETE
        {
            // Delete right for the write-off bill, ending the per-bill-type groups.
            get { return GetValue(OperatorLimit.LIMIT_CHARGEOFF_DELETE); }
        }
        #endregion
        #endregion



        #region 信用管理
        #region 查询
        /// <summary>信用管理-查询</summary>
        public static bool LIMIT_CREDIT_MANAGE_SEARCH
        {
            // Search rights start here. Each is tied to a report or query screen rather than to a
            // bill type and an action, and all of them use the _SEARCH suffix.
            get { return GetValue(OperatorLimit.LIMIT_CREDIT_MANAGE_SEARCH); }
        }
        #endregion
        #endregion

        #region 收款查询
        #region 查询
        /// <summary>收款查询-查询</summary>
        public static bool LIMIT_GATHERING_SEARCH
        {
            // Search right for the receipt query, keyed as plain GATHERING_SEARCH.
            get { return GetValue(OperatorLimit.LIMIT_GATHERING_SEARCH); }
        }
        #endregion
        #endregion

        #region 付款查询
        #region 查询
        /// <summary>付款查询-查询</summary>
        public static bool LIMIT_PAY_SEARCH
        {
            // Search right for the payment query, keyed as plain PAY_SEARCH.
            get { return GetValue(OperatorLimit.LIMIT_PAY_SEARCH); }
        }
        #endregion
        #endregion

        #region 收款查询(业务)
        #region 查询
        /// <summary>收款查询-查询</summary>
        public static bool LIMIT_BTYPE_GATHERING_SEARCH
        {
            // The summary text here matches the plain receipt query above; only the region name
            // marks this as the business-side version. Use the key name when telling the two
            // apart.
            get { return GetValue(OperatorLimit.LIMIT_BTYPE_GATHERING_SEARCH); }
        }
        #endregion
        #endregion

        #region 付款查询(业务)
        #region 查询
        /// <summary>付款查询-查询</summary>
        public static bool LIMIT_BTYPE_PAY_SEARCH
        {
            // Business-side payment query. It shares its summary text with the plain payment
            // query, and the BTYPE part of the key is what distinguishes them.
            get { return GetValue(OperatorLimit.LIMIT_BTYPE_PAY_SEARCH); }
        }
        #endregion
        #endregion

        #region 收付款查询(往来单位)
        #region 查询
        /// <summary>收付款查询-查询</summary>
        public static bool LIMIT_STYPE_INNERAR_SEARCH
        {
            // The region labels this as the receipt-and-payment query by trading partner. Its
            // summary omits that qualifier, so rely on the key.
            get { return GetValue(OperatorLimit.LIMIT_STYPE_INNERAR_SEARCH); }
        }
        #endregion
        #endregion

        #region 资金流水
        #region 查询
        /// <summary>资金流水-查询</summary>
        public static bool LIMIT_BANKMONEY_SEARCH
        {
            // Search right for the fund-flow query.
            get { return GetValue(OperatorLimit.LIMIT_BANKMONEY_SEARCH); }
        }
        #endregion
        #endregion

        #region 往来结算
        #region 查询
        /// <summary>往来结算-查询</summary>
        public static bool LIMIT_BTYPEBANKMONEY_SEARCH
        {
            // Search right for trading-partner settlement. Its key differs from the fund-flow key
            // only by the BTYPE prefix, so check the prefix when copying.
            get { return GetValue(OperatorLimit.LIMIT_BTYPEBANKMONEY_SEARCH); }
        }
        #endregion
        #endregion

        #region 账龄分析表
        #region 查询
        /// <summary>账龄分析表-查询</summary>
        public static bool LIMIT_ACCOUNT_TIME_SEARCH
        {
            // Search right for the account-age analysis report.
            get { return GetValue(OperatorLimit.LIMIT_ACCOUNT_TIME_SEARCH); }
        }
        #endregion
        #endregion

        #region 应收逾期查询
        #region 查询
        /// <summary>应收逾期查询-查询</summary>
        public static bool LIMIT_OUTDATE_GATHERING_SEARCH
        {
            // Search right for overdue receivables.
            get { return GetValue(OperatorLimit.LIMIT_OUTDATE_GATHERING_SEARCH); }
        }
        #endregion
        #endregion

        #region 应付逾期查询
        #region 查询
        /// <summary>应付逾期查询-查询</summary>
        public static bool LIMIT_OUTDATE_PAY_SEARCH
        {
            // Search right for overdue payables, paired with the overdue-receivable key above.
            get { return GetValue(OperatorLimit.LIMIT_OUTDATE_PAY_SEARCH); }
        }
        #endregion
        #endregion

        #region 单据完成情况统计
        #region 查询
        /// <summary>单据完成情况统计-查询</summary>
        public static bool LIMIT_COMPLETE_BILL_ANALYZE_SEARCH
        {
            // Search right for the bill-completion statistics report.
            get { return GetValue(OperatorLimit.LIMIT_COMPLETE_BILL_ANALYZE_SEARCH); }
        }
        #endregion
        #endregion

        #region 业务员往来账
        #region 查询
        /// <summary>业务员往来账-查询</summary>
        public static bool LIMIT_EMPLOYEEWLDZ_SEARCH
        {
            // Search right for the salesperson account report.
            get { return GetValue(OperatorLimit.LIMIT_EMPLOYEEWLDZ_SEARCH); }
        }
        #endregion
        #endregion

        #region 往来单位对账
        #region 查询
        /// <summary>往来单位对账-查询</summary>
        public static bool LIMIT_BILLCHECKE_ARAP_SEARCH
        {
            // Search right for trading-partner reconciliation.
            get { return GetValue(OperatorLimit.LIMIT_BILLCHECKE_ARAP_SEARCH); }
        }
        #endregion
        #endregion

        #region 销售结算分析
        #region 查询
        /// <summary>销售结算分析-查询</summary>
        public static bool LIMIT_PTYP_SKJSFX_SEARCH
        {
            // Search right for the sales settlement analysis, used under the key name exactly as
            // written.
            get { return GetValue(OperatorLimit.LIMIT_PTYP_SKJSFX_SEARCH); }
        }
        #endregion
        #endregion

        #region 采购结算分析
        #region 查询
        /// <summary>采购结算分析-查询</summary>
        public static bool LIMIT_PTYP_FKJSFX_SEARCH
        {
            // Search right for the purchase settlement analysis, the purchase-side counterpart of
            // the key above.
            get { return GetValue(OperatorLimit.LIMIT_PTYP_FKJSFX_SEARCH); }
        }
        #endregion
        #endregion

        #region 销售往来账
        #region 查询
        /// <summary>销售往来账-查询</summary>
        public static bool LIMIT_SALE_QUERYACCOUNT_SEARCH
        {
            // Search right for the sales account report.
            get { return GetValue(OperatorLimit.LIMIT_SALE_QUERYACCOUNT_SEARCH); }
        }
        #endregion
        #endregion

        #region 采购往来账
        #region 查询
        /// <summary>采购往来账-查询</summary>
        public static bool LIMIT_BUY_QUERYACCOUNT_SEARCH
        {
            // Search right for the purchase account report.
            get { return GetValue(OperatorLimit.LIMIT_BUY_QUERYACCOUNT_SEARCH); }
        }
        #endregion
        #endregion

        #region 折让单(立账)
        #region 查询
        /// <summary>折让单(立账)-查询</summary>
        public static bool LIMIT_ADVANTAGE_SEARCH
        {
            // Search right for the discount account-posting list. This is separate from the
            // discount bill rights above, so listing and editing are granted independently.
            get { return GetValue(OperatorLimit.LIMIT_ADVANTAGE_SEARCH); }
        }
        #endregion
        #endregion

        #region 折让单(立账)明细表
        #region 查询
        /// <summary>折让单(立账)明细表-查询</summary>
        public static bool LIMIT_ADVANTAGE_DETAILT_SEARCH
        {
            // Search right for the detail table of discount account-posting bills. The key is
            // spelled DETAILT, and the property has to use the same spelling to compile.
            get { return GetValue(OperatorLimit.LIMIT_ADVANTAGE_DETAILT_SEARCH); }
        }
        #endregion
        #endregion

        #region 折让单(免单)
        #region 查询
        /// <summary>折让单(免单)-查询</summary>
        public static bool LIMIT_ADVANTAGE_GET_SEARCH
        {
            // Search right for the free discount list.
            get { return GetValue(OperatorLimit.LIMIT_ADVANTAGE_GET_SEARCH); }
        }
        #endregion
        #endregion

        #region 折让单(免单)明细表
        #region 查询
        /// <summary>折让单(免单)明细表-查询</summary>
        public static bool LIMIT_ADVANTAGE_GET_DETAIL_SEARCH
        {
            // Search right for the free discount detail table. This key is spelled DETAIL, unlike
            // the account-posting detail key above.
            get { return GetValue(OperatorLimit.LIMIT_ADVANTAGE_GET_DETAIL_SEARCH); }
        }
        #endregion
        #endregion

        #region 价保单(立账)
        #region 查询
        /// <summary>价保单(立账)-查询</summary>
        public static bool LIMIT_PRICEPROTECT_SEARCH
        {
            // Search right for the price-protection account-posting list.
            get { return GetValue(OperatorLimit.LIMIT_PRICEPROTECT_SEARCH); }
        }
        #endregion
        #endregion

        #region 价保单(免单)
        #region 查询
        /// <summary>价保单(免单)-查询</summary>
        public static bool LIMIT_PRICEPROTECT_NOTICE_SEARCH
        {
            // Search right for the price-protection free list. Unlike the bill keys, which use
            // _GET, this search key uses NOTICE.
            get { return GetValue(OperatorLimit.LIMIT_PRICEPROTECT_NOTICE_SEARCH); }
        }
        #endregion
        #endregion

        #region 销售发票-查询
        #region 查询
        /// <summary>销售发票-查询</summary>
        public static bool LIMIT_SALE_INVOICE_SEARCH
        {
            // Search right for the sales-invoice query. It is a separate key from the
            // sales-invoice bill search just below.
            get { return GetValue(OperatorLimit.LIMIT_SALE_INVOICE_SEARCH); }
        }
        #endregion
        #endregion

        #region 销售发票-单据-查询
        #region 查询
        /// <summary>销售发票-单据-查询</summary>
        public static bool LIMIT_SALE_INVOICE_BILL_SEARCH
        {
            // Search right for sales-invoice bills, distinct from both the plain sales-invoice
            // search and the bill-level sales-invoice rights.
            get { return GetValue(OperatorLimit.LIMIT_SALE_INVOICE_BILL_SEARCH); }
        }
        #endregion
        #endregion

        #region 往来发票统计明细表
        #region 查询
        /// <summary>往来发票统计明细表-查询</summary>
        public static bool LIMIT_INVOICE_SALEMONEY_SEARCH
        {
            // Search right for the trading-partner invoice statistics detail table.
            get { return GetValue(OperatorLimit.LIMIT_INVOICE_SALEMONEY_SEARCH); }
        }
        #endregion
        #endregion

        #region 采购发票-查询
        #region 查询
        /// <summary>采购发票-查询</summary>
        public static bool LIMIT_BUY_INVOICE_SEARCH
        {
            // Search right for the purchase-invoice query, mirroring the sales-invoice search
            // above.
            get { return GetValue(OperatorLimit.LIMIT_BUY_INVOICE_SEARCH); }
        }
        #endregion
        #endregion

        #region 采购发票-单据-查询
        #region 查询
        /// <summary>采购发票-单据-查询</summary>
        public static bool LIMIT_BUY_INVOICE_BILL_SEARCH
        {
            // Search right for purchase-invoice bills, the last property in this class. It mirrors
            // the sales-invoice bill search.
            get { return GetValue(OperatorLimit.LIMIT_BUY_INVOICE_BILL_SEARCH); }
        }
        #endregion
        #endregion


    }
}
