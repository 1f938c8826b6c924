/*
 * Exposes one read-only static bool per operator permission. The permissions cover quality
 * inspection of purchased, self-made and subcontracted goods, the inspection-scheme and
 * inspection-option base data, the receivable and payable ledgers, and app features. Every getter
 * passes the OperatorLimit member with exactly its own name to GetValue and returns that result
 * unchanged. This part of LimitSetting has no fields, so nothing is cached and each read asks
 * GetValue again. No property reads another, so the flags are independent of each other and
 * callers need no particular order of reads.
 */
using TelriDor.Web.Core;
using TelriDor.Web.FrameWorks;
using System.Web;

namespace TelriDor.Web.Config
{
    /// <summary>
    /// 权限设置类
    /// </summary>
    public static partial class LimitSetting
    {
        #region 采购通用

        #region 采购送检单

        /// <summary>
        /// 查询
        /// </summary>
        public static bool LIMIT_BUY_PQSEND_DETAIL_SEARCH
        {
            // Search is checked through its own key only. A page that offers print or export next
            // to search must read those flags as well, because this getter never consults them.
            get { return GetValue(OperatorLimit.LIMIT_BUY_PQSEND_DETAIL_SEARCH); }
        }
        /// <summary>
        /// 打印
        /// </summary>
        public static bool LIMIT_BUY_PQSEND_DETAIL_PRINT
        {
            // Print reads only the PRINT key, so this code lets an operator hold print without
            // search, or search without print.
            get { return GetValue(OperatorLimit.LIMIT_BUY_PQSEND_DETAIL_PRINT); }
        }
        /// <summary>
        /// 导出
        /// </summary>
        public static bool LIMIT_BUY_PQSEND_DETAIL_EXPORT
        {
            // Export follows the same shape. To add another action to this report, add an
            // OperatorLimit member and a getter with the same name that passes it to GetValue.
            get { return GetValue(OperatorLimit.LIMIT_BUY_PQSEND_DETAIL_EXPORT); }
        }

        #endregion

        #region 采购质检单统计

        /// <summary>
        /// 查询
        /// </summary>
        public static bool LIMIT_BUY_QC_SUM_SEARCH
        {
            // The key names run product, then form, then view, then action. Here SUM marks the
            // statistics view, as distinct from DETAIL and BILL below.
            get { return GetValue(OperatorLimit.LIMIT_BUY_QC_SUM_SEARCH); }
        }
        /// <summary>
        /// 打印
        /// </summary>
        public static bool LIMIT_BUY_QC_SUM_PRINT
        {
            // The PRINT flag for the statistics view is separate from the PRINT flags of the
            // detail and summary views of the same form.
            get { return GetValue(OperatorLimit.LIMIT_BUY_QC_SUM_PRINT); }
        }
        /// <summary>
        /// 导出
        /// </summary>
        public static bool LIMIT_BUY_QC_SUM_EXPORT
        {
            // Export of the statistics view is granted apart from its search. A caller should not
            // treat one as implying the other.
            get { return GetValue(OperatorLimit.LIMIT_BUY_QC_SUM_EXPORT); }
        }

        #endregion

        #region 采购质检单明细

        /// <summary>
        /// 查询
        /// </summary>
        public static bool LIMIT_BUY_QC_DETAIL_SEARCH
        {
            // In this file the QC detail view has the same search/print/export trio as the
            // inspection-submission detail view, each under its own key.
            get { return GetValue(OperatorLimit.LIMIT_BUY_QC_DETAIL_SEARCH); }
        }
        /// <summary>
        /// 打印
        /// </summary>
        public static bool LIMIT_BUY_QC_DETAIL_PRINT
        {
            // The getter has no setter, so permission values can't be overridden through
            // LimitSetting. Only what GetValue returns for this key counts.
            get { return GetValue(OperatorLimit.LIMIT_BUY_QC_DETAIL_PRINT); }
        }
        /// <summary>
        /// 导出
        /// </summary>
        public static bool LIMIT_BUY_QC_DETAIL_EXPORT
        {
            // Export of QC details is read afresh on every access, because no field stores it.
            get { return GetValue(OperatorLimit.LIMIT_BUY_QC_DETAIL_EXPORT); }
        }

        #endregion

        #region 采购送检单汇总表

        /// <summary>
        /// 查询
        /// </summary>
        public static bool LIMIT_BUY_PQSEND_BILL_SEARCH
        {
            // BILL here is the summary-table view of the submission form. It is a different key
            // from the detail view's SEARCH, even though both concern submission forms.
            get { return GetValue(OperatorLimit.LIMIT_BUY_PQSEND_BILL_SEARCH); }
        }
        /// <summary>
        /// 打印
        /// </summary>
        public static bool LIMIT_BUY_PQSEND_BILL_PRINT
        {
            // Print of the submission summary table is a separate grant. Holding the detail-view
            // print flag does not turn this one on.
            get { return GetValue(OperatorLimit.LIMIT_BUY_PQSEND_BILL_PRINT); }
        }
        /// <summary>
        /// 导出
        /// </summary>
        public static bool LIMIT_BUY_PQSEND_BILL_EXPORT
        {
            // Export of the submission summary goes through its own key, like every getter in this
            // file.
            get { return GetValue(OperatorLimit.LIMIT_BUY_PQSEND_BILL_EXPORT); }
        }

        #endregion

        #region 采购质检单汇总表

        /// <summary>
        /// 查询
        /// </summary>
        public static bool LIMIT_BUY_QC_BILL_SEARCH
        {
            // The QC summary table has its own search key, separate from the QC statistics and QC
            // detail search keys above.
            get { return GetValue(OperatorLimit.LIMIT_BUY_QC_BILL_SEARCH); }
        }
        /// <summary>
        /// 打印
        /// </summary>
        public static bool LIMIT_BUY_QC_BILL_PRINT
        {
            // Print of the QC summary reads only this key.
            get { return GetValue(OperatorLimit.LIMIT_BUY_QC_BILL_PRINT); }
        }
        /// <summary>
        /// 导出
        /// </summary>
        public static bool LIMIT_BUY_QC_BILL_EXPORT
        {
            // Export of the QC summary reads only this key. There is no combined "any export" flag
            // in this file.
            get { return GetValue(OperatorLimit.LIMIT_BUY_QC_BILL_EXPORT); }
        }

        #endregion

        #region 采购质检报告

        /// <summary>
        /// 查询
        /// </summary>
        public static bool LIMIT_BUY_QC_REPORT_SEARCH
        {
            // Searching the report list is a different key from the workstation's
            // LIMIT_BUYQC_REPORT_VIEW below, so granting one leaves the other as GetValue reports
            // it.
            get { return GetValue(OperatorLimit.LIMIT_BUY_QC_REPORT_SEARCH); }
        }
        /// <summary>
        /// 打印
        /// </summary>
        public static bool LIMIT_BUY_QC_REPORT_PRINT
        {
            // Print of purchase QC reports is separate from viewing a single report at the
            // workstation.
            get { return GetValue(OperatorLimit.LIMIT_BUY_QC_REPORT_PRINT); }
        }
        /// <summary>
        /// 导出
        /// </summary>
        public static bool LIMIT_BUY_QC_REPORT_EXPORT
        {
            // Export of purchase QC reports stands alone. The report add and delete flags don't
            // affect it.
            get { return GetValue(OperatorLimit.LIMIT_BUY_QC_REPORT_EXPORT); }
        }

        #endregion

        /// <summary>
        /// 审核/弃审采购送检单、采购质检单
        /// </summary>
        public static bool LIMIT_AUDIT_REAUDIT_BUYPQSEND
        {
            // One boolean backs both audit and reverse-audit, and per its summary it backs two
            // form types. These four actions cannot be granted apart through this property.
            get { return GetValue(OperatorLimit.LIMIT_AUDIT_REAUDIT_BUYPQSEND); }
        }
        /// <summary>
        /// 审核/弃审采购质检单汇总表
        /// </summary>
        public static bool LIMIT_AUDIT_REAUDIT_BUYQC
        {
            // Audit of the QC summary table has its own key, separate from the submission-form
            // audit key above, so each audit gate must read the right one.
            get { return GetValue(OperatorLimit.LIMIT_AUDIT_REAUDIT_BUYQC); }
        }
        /// <summary>
        /// 采购拒绝处理通知单
        /// </summary>
        public static bool LIMIT_BUY_REJECTIONNOTICE
        {
            // For purchases this is a single flag with no search/print/export split. Self-made and
            // subcontracted goods have both a single flag and split report flags.
            get { return GetValue(OperatorLimit.LIMIT_BUY_REJECTIONNOTICE); }
        }

        #region 采购质检台

        /// <summary>
        /// 更改单据状态
        /// </summary>
        public static bool LIMIT_BUYQC_UPDATE_STATE
        {
            // The state-change flag for the workstation is independent of the audit flags. A
            // caller that changes state does not get audit rights from it.
            get { return GetValue(OperatorLimit.LIMIT_BUYQC_UPDATE_STATE); }
        }
        /// <summary>
        /// 生成质检报告
        /// </summary>
        public static bool LIMIT_BUYQC_REPORT_ADD
        {
            // Adding a report is granted separately from deleting or viewing one. This getter
            // returns true only as GetValue answers for the ADD key.
            get { return GetValue(OperatorLimit.LIMIT_BUYQC_REPORT_ADD); }
        }
        /// <summary>
        /// 删除质检报告
        /// </summary>
        public static bool LIMIT_BUYQC_REPORT_DELETE
        {
            // Deleting a report reads its own key. Add rights don't imply delete rights here.
            get { return GetValue(OperatorLimit.LIMIT_BUYQC_REPORT_DELETE); }
        }
        /// <summary>
        /// 查看质检报告
        /// </summary>
        public static bool LIMIT_BUYQC_REPORT_VIEW
        {
            // Viewing a report at the workstation uses the BUYQC_ prefix with no underscore after
            // BUY. A search for LIMIT_BUY_QC_ will miss this key.
            get { return GetValue(OperatorLimit.LIMIT_BUYQC_REPORT_VIEW); }
        }

        #endregion

        #endregion

        #region 自制品检验

        #region 自制品送检单

        /// <summary>
        /// 模板维护
        /// </summary>
        public static bool LIMIT_SELFMADE_PQSEND_BILL
        {
            // The key ends in BILL, unlike the action-suffixed keys that follow. Whatever the
            // caller guards with it, only this one key is checked.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_PQSEND_BILL); }
        }
        /// <summary>
        /// 打印
        /// </summary>
        public static bool LIMIT_SELFMADE_PQSEND_PRINT
        {
            // Printing self-made submission forms. Unlike the purchase forms in this file, the
            // self-made forms also carry modify, view and delete flags.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_PQSEND_PRINT); }
        }
        /// <summary>
        /// 导出
        /// </summary>
        public static bool LIMIT_SELFMADE_PQSEND_EXPORT
        {
            // Export reads only its own key, independent of view.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_PQSEND_EXPORT); }
        }
        /// <summary>
        /// 修改
        /// </summary>
        public static bool LIMIT_SELFMADE_PQSEND_MODIFY
        {
            // Modify does not imply view in this code. A screen that edits a form should check
            // both flags if it also shows the form.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_PQSEND_MODIFY); }
        }
        /// <summary>
        /// 查看
        /// </summary>
        public static bool LIMIT_SELFMADE_PQSEND_VIEW
        {
            // View is one of six independent flags for this form. None of the others is derived
            // from it.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_PQSEND_VIEW); }
        }
        /// <summary>
        /// 删除
        /// </summary>
        public static bool LIMIT_SELFMADE_PQSEND_DELETE
        {
            // Delete is granted on its own. Holding modify does not make this true.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_PQSEND_DELETE); }
        }

        #endregion

        #region 自制品质检单

        /// <summary>
        /// 模板维护
        /// </summary>
        public static bool LIMIT_SELFMADE_QC_BILL
        {
            // The QC form's template-maintenance key mirrors the submission form's, with QC in
            // place of PQSEND.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_QC_BILL); }
        }
        /// <summary>
        /// 打印
        /// </summary>
        public static bool LIMIT_SELFMADE_QC_PRINT
        {
            // Print of self-made QC forms, read through its own key.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_QC_PRINT); }
        }
        /// <summary>
        /// 导出
        /// </summary>
        public static bool LIMIT_SELFMADE_QC_EXPORT
        {
            // Export of self-made QC forms.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_QC_EXPORT); }
        }
        /// <summary>
        /// 修改
        /// </summary>
        public static bool LIMIT_SELFMADE_QC_MODIFY
        {
            // Modify of self-made QC forms. Its key is separate from the submission form's modify
            // key, so each form gates editing apart.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_QC_MODIFY); }
        }
        /// <summary>
        /// 查看
        /// </summary>
        public static bool LIMIT_SELFMADE_QC_VIEW
        {
            // View of self-made QC forms.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_QC_VIEW); }
        }
        /// <summary>
        /// 删除
        /// </summary>
        public static bool LIMIT_SELFMADE_QC_DELETE
        {
            // Delete of self-made QC forms.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_QC_DELETE); }
        }

        #endregion

        #region 委外品送检单

        /// <summary>
        /// 模板维护
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_PQSEND_BILL
        {
            // Subcontracted submission forms repeat the self-made set of six flags under the
            // SUBCONTRACT_ prefix. The keys are distinct, so a grant for one product kind does not
            // carry over to the other.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_PQSEND_BILL); }
        }
        /// <summary>
        /// 打印
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_PQSEND_PRINT
        {
            // Print of subcontracted submission forms.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_PQSEND_PRINT); }
        }
        /// <summary>
        /// 导出
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_PQSEND_EXPORT
        {
            // Export of subcontracted submission forms.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_PQSEND_EXPORT); }
        }
        /// <summary>
        /// 修改
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_PQSEND_MODIFY
        {
            // Modify of subcontracted submission forms.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_PQSEND_MODIFY); }
        }
        /// <summary>
        /// 查看
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_PQSEND_VIEW
        {
            // View of subcontracted submission forms.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_PQSEND_VIEW); }
        }
        /// <summary>
        /// 删除
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_PQSEND_DELETE
        {
            // Delete of subcontracted submission forms.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_PQSEND_DELETE); }
        }

        #endregion

        #region 委外品质检单

        /// <summary>
        /// 模板维护
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_QC_BILL
        {
            // Template key for subcontracted QC forms, matching LIMIT_SELFMADE_QC_BILL in shape.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_QC_BILL); }
        }
        /// <summary>
        /// 打印
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_QC_PRINT
        {
            // Print of subcontracted QC forms.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_QC_PRINT); }
        }
        /// <summary>
        /// 导出
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_QC_EXPORT
        {
            // Export of subcontracted QC forms.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_QC_EXPORT); }
        }
        /// <summary>
        /// 修改
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_QC_MODIFY
        {
            // Modify of subcontracted QC forms.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_QC_MODIFY); }
        }
        /// <summary>
        /// 查看
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_QC_VIEW
        {
            // View of subcontracted QC forms.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_QC_VIEW); }
        }
        /// <summary>
        /// 删除
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_QC_DELETE
        {
            // Delete of subcontracted QC forms, the last of its six independent flags.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_QC_DELETE); }
        }

        #endregion

        #region 自制品报表

        #region 自制品转质检单

        /// <summary>
        /// 查询
        /// </summary>
        public static bool LIMIT_SELFMADE_QC_TRANSFER_SEARCH
        {
            // Self-made report flags start here. Each report has the same search/print/export
            // trio, and each flag reads its own key.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_QC_TRANSFER_SEARCH); }
        }
        /// <summary>
        /// 打印
        /// </summary>
        public static bool LIMIT_SELFMADE_QC_TRANSFER_PRINT
        {
            // Print of the transfer-to-QC report.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_QC_TRANSFER_PRINT); }
        }
        /// <summary>
        /// 导出
        /// </summary>
        public static bool LIMIT_SELFMADE_QC_TRANSFER_EXPORT
        {
            // Export of the transfer-to-QC report.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_QC_TRANSFER_EXPORT); }
        }

        #endregion

        #region 自制品拒收处理通知单

        /// <summary>
        /// 查询
        /// </summary>
        public static bool LIMIT_SELFMADE_REJECTIONNOTICE_SEARCH
        {
            // Search of the rejection-notice report. It is a different key from the single
            // LIMIT_SELFMADE_REJECTIONNOTICE flag further down, and the two are not tied together
            // here.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_REJECTIONNOTICE_SEARCH); }
        }
        /// <summary>
        /// 打印
        /// </summary>
        public static bool LIMIT_SELFMADE_REJECTIONNOTICE_PRINT
        {
            // Print of the self-made rejection-notice report.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_REJECTIONNOTICE_PRINT); }
        }
        /// <summary>
        /// 导出
        /// </summary>
        public static bool LIMIT_SELFMADE_REJECTIONNOTICE_EXPORT
        {
            // Export of the self-made rejection-notice report.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_REJECTIONNOTICE_EXPORT); }
        }

        #endregion

        #region 自制品送检单明细

        /// <summary>
        /// 查询
        /// </summary>
        public static bool LIMIT_SELFMADE_PQSEND_DETAIL_SEARCH
        {
            // The key name has DETAIL after PQSEND, so it is distinct from
            // LIMIT_SELFMADE_PQSEND_PRINT and the other form-level keys above.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_PQSEND_DETAIL_SEARCH); }
        }
        /// <summary>
        /// 打印
        /// </summary>
        public static bool LIMIT_SELFMADE_PQSEND_DETAIL_PRINT
        {
            // Print of self-made submission details.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_PQSEND_DETAIL_PRINT); }
        }
        /// <summary>
        /// 导出
        /// </summary>
        public static bool LIMIT_SELFMADE_PQSEND_DETAIL_EXPORT
        {
            // Export of self-made submission details.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_PQSEND_DETAIL_EXPORT); }
        }

        #endregion

        #region 自制品质检单统计

        /// <summary>
        /// 查询
        /// </summary>
        public static bool LIMIT_SELFMADE_QC_SUM_SEARCH
        {
            // Search of self-made QC statistics.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_QC_SUM_SEARCH); }
        }
        /// <summary>
        /// 打印
        /// </summary>
        public static bool LIMIT_SELFMADE_QC_SUM_PRINT
        {
            // Print of self-made QC statistics.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_QC_SUM_PRINT); }
        }
        /// <summary>
        /// 导出
        /// </summary>
        public static bool LIMIT_SELFMADE_QC_SUM_EXPORT
        {
            // Export of self-made QC statistics.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_QC_SUM_EXPORT); }
        }

        #endregion

        #region 自制品质检单明细

        /// <summary>
        /// 查询
        /// </summary>
        public static bool LIMIT_SELFMADE_QC_DETAIL_SEARCH
        {
            // Search of self-made QC details.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_QC_DETAIL_SEARCH); }
        }
        /// <summary>
        /// 打印
        /// </summary>
        public static bool LIMIT_SELFMADE_QC_DETAIL_PRINT
        {
            // Print of self-made QC details.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_QC_DETAIL_PRINT); }
        }
        /// <summary>
        /// 导出
        /// </summary>
        public static bool LIMIT_SELFMADE_QC_DETAIL_EXPORT
        {
            // Export of self-made QC details.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_QC_DETAIL_EXPORT); }
        }

        #endregion

        #region 自制品送检单汇总表

        /// <summary>
        /// 查询
        /// </summary>
        public static bool LIMIT_SELFMADE_PQSEND_BILL_SEARCH
        {
            // The key is LIMIT_SELFMADE_PQSEND_BILL plus _SEARCH, which differs from the bare
            // LIMIT_SELFMADE_PQSEND_BILL template key. Take care not to mix them when wiring a
            // page.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_PQSEND_BILL_SEARCH); }
        }
        /// <summary>
        /// 打印
        /// </summary>
        public static bool LIMIT_SELFMADE_PQSEND_BILL_PRINT
        {
            // Print of the self-made submission summary table.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_PQSEND_BILL_PRINT); }
        }
        /// <summary>
        /// 导出
        /// </summary>
        public static bool LIMIT_SELFMADE_PQSEND_BILL_EXPORT
        {
            // Export of the self-made submission summary table.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_PQSEND_BILL_EXPORT); }
        }

        #endregion

        #region 自制品质检单汇总表

        /// <summary>
        /// 查询
        /// </summary>
        public static bool LIMIT_SELFMADE_QC_BILL_SEARCH
        {
            // This key likewise extends LIMIT_SELFMADE_QC_BILL with _SEARCH and is a separate flag
            // from it.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_QC_BILL_SEARCH); }
        }
        /// <summary>
        /// 打印
        /// </summary>
        public static bool LIMIT_SELFMADE_QC_BILL_PRINT
        {
            // Print of the self-made QC summary table.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_QC_BILL_PRINT); }
        }
        /// <summary>
        /// 导出
        /// </summary>
        public static bool LIMIT_SELFMADE_QC_BILL_EXPORT
        {
            // Export of the self-made QC summary table.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_QC_BILL_EXPORT); }
        }

        #endregion

        #region 自制品质检报告

        /// <summary>
        /// 查询
        /// </summary>
        public static bool LIMIT_SELFMADE_QC_REPORT_SEARCH
        {
            // Searching self-made QC reports is independent of the LIMIT_SELFMADEQC_REPORT_VIEW
            // workstation flag.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_QC_REPORT_SEARCH); }
        }
        /// <summary>
        /// 打印
        /// </summary>
        public static bool LIMIT_SELFMADE_QC_REPORT_PRINT
        {
            // Print of self-made QC reports.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_QC_REPORT_PRINT); }
        }
        /// <summary>
        /// 导出
        /// </summary>
        public static bool LIMIT_SELFMADE_QC_REPORT_EXPORT
        {
            // Export of self-made QC reports.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_QC_REPORT_EXPORT); }
        }

        #endregion

        #region 委外品转质检单

        /// <summary>
        /// 查询
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_QC_TRANSFER_SEARCH
        {
            // The subcontracted reports repeat the eight self-made reports, each with the
            // SUBCONTRACT_ prefix and the same action suffixes.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_QC_TRANSFER_SEARCH); }
        }
        /// <summary>
        /// 打印
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_QC_TRANSFER_PRINT
        {
            // Print of the subcontracted transfer report.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_QC_TRANSFER_PRINT); }
        }
        /// <summary>
        /// 导出
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_QC_TRANSFER_EXPORT
        {
            // Export of the subcontracted transfer report.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_QC_TRANSFER_EXPORT); }
        }

        #endregion

        #region 委外品拒收处理通知单

        /// <summary>
        /// 查询
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_REJECTIONNOTICE_SEARCH
        {
            // Search of the subcontracted rejection-notice report. It is distinct from the single
            // LIMIT_SUBCONTRACT_REJECTIONNOTICE flag.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_REJECTIONNOTICE_SEARCH); }
        }
        /// <summary>
        /// 打印
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_REJECTIONNOTICE_PRINT
        {
            // Print of the subcontracted rejection-notice report.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_REJECTIONNOTICE_PRINT); }
        }
        /// <summary>
        /// 导出
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_REJECTIONNOTICE_EXPORT
        {
            // Export of the subcontracted rejection-notice report.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_REJECTIONNOTICE_EXPORT); }
        }

        #endregion

        #region 委外品送检单明细

        /// <summary>
        /// 查询
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_PQSEND_DETAIL_SEARCH
        {
            // Search of subcontracted submission details.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_PQSEND_DETAIL_SEARCH); }
        }
        /// <summary>
        /// 打印
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_PQSEND_DETAIL_PRINT
        {
            // Print of subcontracted submission details.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_PQSEND_DETAIL_PRINT); }
        }
        /// <summary>
        /// 导出
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_PQSEND_DETAIL_EXPORT
        {
            // Export of subcontracted submission details.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_PQSEND_DETAIL_EXPORT); }
        }

        #endregion

        #region 委外品质检单统计

        /// <summary>
        /// 查询
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_QC_SUM_SEARCH
        {
            // Search of subcontracted QC statistics.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_QC_SUM_SEARCH); }
        }
        /// <summary>
        /// 打印
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_QC_SUM_PRINT
        {
            // Print of subcontracted QC statistics.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_QC_SUM_PRINT); }
        }
        /// <summary>
        /// 导出
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_QC_SUM_EXPORT
        {
            // Export of subcontracted QC statistics.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_QC_SUM_EXPORT); }
        }

        #endregion

        #region 委外品质检单明细

        /// <summary>
        /// 查询
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_QC_DETAIL_SEARCH
        {
            // Search of subcontracted QC details.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_QC_DETAIL_SEARCH); }
        }
        /// <summary>
        /// 打印
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_QC_DETAIL_PRINT
        {
            // Print of subcontracted QC details.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_QC_DETAIL_PRINT); }
        }
        /// <summary>
        /// 导出
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_QC_DETAIL_EXPORT
        {
            // Export of subcontracted QC details.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_QC_DETAIL_EXPORT); }
        }

        #endregion

        #region 委外品送检单汇总表

        /// <summary>
        /// 查询
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_PQSEND_BILL_SEARCH
        {
            // This key extends the bare LIMIT_SUBCONTRACT_PQSEND_BILL template key with _SEARCH
            // and is read separately from it.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_PQSEND_BILL_SEARCH); }
        }
        /// <summary>
        /// 打印
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_PQSEND_BILL_PRINT
        {
            // Print of the subcontracted submission summary.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_PQSEND_BILL_PRINT); }
        }
        /// <summary>
        /// 导出
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_PQSEND_BILL_EXPORT
        {
            // Export of the subcontracted submission summary.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_PQSEND_BILL_EXPORT); }
        }

        #endregion

        #region 委外品质检单汇总表

        /// <summary>
        /// 查询
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_QC_BILL_SEARCH
        {
            // Search of the subcontracted QC summary, separate from LIMIT_SUBCONTRACT_QC_BILL.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_QC_BILL_SEARCH); }
        }
        /// <summary>
        /// 打印
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_QC_BILL_PRINT
        {
            // Print of the subcontracted QC summary.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_QC_BILL_PRINT); }
        }
        /// <summary>
        /// 导出
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_QC_BILL_EXPORT
        {
            // Export of the subcontracted QC summary.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_QC_BILL_EXPORT); }
        }

        #endregion

        #region 委外品质检报告

        /// <summary>
        /// 查询
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_QC_REPORT_SEARCH
        {
            // Search of subcontracted QC reports, independent of the
            // LIMIT_SUBCONTRACTQC_REPORT_VIEW flag.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_QC_REPORT_SEARCH); }
        }
        /// <summary>
        /// 打印
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_QC_REPORT_PRINT
        {
            // Print of subcontracted QC reports.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_QC_REPORT_PRINT); }
        }
        /// <summary>
        /// 导出
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_QC_REPORT_EXPORT
        {
            // Export of subcontracted QC reports, the last of the report trios.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_QC_REPORT_EXPORT); }
        }

        #endregion

        #endregion

        /// <summary>
        /// 审核/弃审‘自制品’送检单
        /// </summary>
        public static bool LIMIT_AUDIT_REAUDIT_SELFMADEPQSEND
        {
            // As with purchases, one flag serves both audit and reverse-audit of self-made
            // submission forms. The two directions can't be split without a new key.
            get { return GetValue(OperatorLimit.LIMIT_AUDIT_REAUDIT_SELFMADEPQSEND); }
        }
        /// <summary>
        /// 审核/弃审‘自制品’质检单汇总表
        /// </summary>
        public static bool LIMIT_AUDIT_REAUDIT_SELFMADEQC
        {
            // Self-made QC summary audit has its own key, apart from the submission-form audit
            // above.
            get { return GetValue(OperatorLimit.LIMIT_AUDIT_REAUDIT_SELFMADEQC); }
        }
        /// <summary>
        /// 自制品拒绝处理通知单
        /// </summary>
        public static bool LIMIT_SELFMADE_REJECTIONNOTICE
        {
            // The single self-made rejection-notice flag is read through its own key, whatever the
            // report flags return.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADE_REJECTIONNOTICE); }
        }

        /// <summary>
        /// 更改单据状态
        /// </summary>
        public static bool LIMIT_SELFMADEQC_UPDATE_STATE
        {
            // The SELFMADEQC_ prefix has no underscore before QC, so a search for SELFMADE_QC_
            // skips these four workstation flags.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADEQC_UPDATE_STATE); }
        }
        /// <summary>
        /// 生成质检报告
        /// </summary>
        public static bool LIMIT_SELFMADEQC_REPORT_ADD
        {
            // Report creation for self-made goods, granted independently of delete and view.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADEQC_REPORT_ADD); }
        }
        /// <summary>
        /// 删除质检报告
        /// </summary>
        public static bool LIMIT_SELFMADEQC_REPORT_DELETE
        {
            // Report deletion for self-made goods.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADEQC_REPORT_DELETE); }
        }
        /// <summary>
        /// 查看质检报告
        /// </summary>
        public static bool LIMIT_SELFMADEQC_REPORT_VIEW
        {
            // Report viewing for self-made goods. This key differs from
            // LIMIT_SELFMADE_QC_REPORT_SEARCH.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADEQC_REPORT_VIEW); }
        }

        /// <summary>
        /// 审核/弃审委外品送检单
        /// </summary>
        public static bool LIMIT_AUDIT_REAUDIT_SUBCONTRACTPQSEND
        {
            // One flag covers both audit directions for subcontracted submission forms.
            get { return GetValue(OperatorLimit.LIMIT_AUDIT_REAUDIT_SUBCONTRACTPQSEND); }
        }
        /// <summary>
        /// 审核/弃审委外品质检单汇总表
        /// </summary>
        public static bool LIMIT_AUDIT_REAUDIT_SUBCONTRACTQC
        {
            // Audit of the subcontracted QC summary, separate from the submission-form audit key.
            get { return GetValue(OperatorLimit.LIMIT_AUDIT_REAUDIT_SUBCONTRACTQC); }
        }
        /// <summary>
        /// 委外品拒绝处理通知单
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_REJECTIONNOTICE
        {
            // The single subcontracted rejection-notice flag, not linked to the split report
            // flags.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_REJECTIONNOTICE); }
        }

        /// <summary>
        /// 更改单据状态
        /// </summary>
        public static bool LIMIT_SUBCONTRACTQC_UPDATE_STATE
        {
            // SUBCONTRACTQC_ also drops the underscore before QC, which matters when searching or
            // adding related keys.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACTQC_UPDATE_STATE); }
        }
        /// <summary>
        /// 生成质检报告
        /// </summary>
        public static bool LIMIT_SUBCONTRACTQC_REPORT_ADD
        {
            // Report creation for subcontracted goods.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACTQC_REPORT_ADD); }
        }
        /// <summary>
        /// 删除质检报告
        /// </summary>
        public static bool LIMIT_SUBCONTRACTQC_REPORT_DELETE
        {
            // Report deletion for subcontracted goods.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACTQC_REPORT_DELETE); }
        }
        /// <summary>
        /// 查看质检报告
        /// </summary>
        public static bool LIMIT_SUBCONTRACTQC_REPORT_VIEW
        {
            // Report viewing for subcontracted goods.
            get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACTQC_REPORT_VIEW); }
        }

        #endregion

        #region 基础信息

        #region 品检方案
        /// <summary>
        /// 查看品检方案
        /// </summary>
        public static bool LIMIT_PTYPE_QC_PROJECT_VIEW
        {
            // Inspection-scheme flags share the LIMIT_PTYPE_QC_PROJECT_ prefix, except the
            // data-move flag at the end of this group.
            get { return GetValue(OperatorLimit.LIMIT_PTYPE_QC_PROJECT_VIEW); }
        }
        /// <summary>
        /// 新增品检方案
        /// </summary>
        public static bool LIMIT_PTYPE_QC_PROJECT_ADD
        {
            // Adding schemes is independent of viewing them in this code.
            get { return GetValue(OperatorLimit.LIMIT_PTYPE_QC_PROJECT_ADD); }
        }
        /// <summary>
        /// 修改品检方案
        /// </summary>
        public static bool LIMIT_PTYPE_QC_PROJECT_MODIFY
        {
            // Modifying schemes reads its own key.
            get { return GetValue(OperatorLimit.LIMIT_PTYPE_QC_PROJECT_MODIFY); }
        }
        /// <summary>
        /// 分类品检方案
        /// </summary>
        public static bool LIMIT_PTYPE_QC_PROJECT_CLASSIFY
        {
            // Classifying schemes has its own flag, separate from modify.
            get { return GetValue(OperatorLimit.LIMIT_PTYPE_QC_PROJECT_CLASSIFY); }
        }
        /// <summary>
        /// 停用/启用品检方案
        /// </summary>
        public static bool LIMIT_PTYPE_QC_PROJECT_STOP
        {
            // One key serves both stopping and re-enabling a scheme, so both directions are
            // granted together.
            get { return GetValue(OperatorLimit.LIMIT_PTYPE_QC_PROJECT_STOP); }
        }
        /// <summary>
        /// 删除品检方案
        /// </summary>
        public static bool LIMIT_PTYPE_QC_PROJECT_DELETE
        {
            // Deleting schemes reads its own key.
            get { return GetValue(OperatorLimit.LIMIT_PTYPE_QC_PROJECT_DELETE); }
        }
        /// <summary>
        /// 打印品检方案
        /// </summary>
        public static bool LIMIT_PTYPE_QC_PROJECT_PRINT
        {
            // Printing schemes reads its own key.
            get { return GetValue(OperatorLimit.LIMIT_PTYPE_QC_PROJECT_PRINT); }
        }
        /// <summary>
        /// 导出品检方案
        /// </summary>
        public static bool LIMIT_PTYPE_QC_PROJECT_EXPORT
        {
            // Exporting schemes reads its own key.
            get { return GetValue(OperatorLimit.LIMIT_PTYPE_QC_PROJECT_EXPORT); }
        }
        /// <summary>
        /// 导入品检方案
        /// </summary>
        public static bool LIMIT_PTYPE_QC_PROJECT_IMPORT
        {
            // Import is separate from export. Holding one does not make the other true here.
            get { return GetValue(OperatorLimit.LIMIT_PTYPE_QC_PROJECT_IMPORT); }
        }
        /// <summary>
        /// 迁移品检方案
        /// </summary>
        public static bool LIMIT_MOVEDATA_PTYPE_QC_PROJECT
        {
            // This key puts MOVEDATA before PTYPE and so breaks the group's prefix pattern. A
            // prefix search for LIMIT_PTYPE_QC_PROJECT_ will not find it.
            get { return GetValue(OperatorLimit.LIMIT_MOVEDATA_PTYPE_QC_PROJECT); }
        }

        #endregion

        #region 品检选项

        /// <summary>
        /// 查看检验选项
        /// </summary>
        public static bool LIMIT_PTYPE_QC_OPTION_VIEW
        {
            // Inspection-option flags use LIMIT_PTYPE_QC_OPTION_. This group has seven keys, with
            // no classify, stop or move key, unlike the scheme group.
            get { return GetValue(OperatorLimit.LIMIT_PTYPE_QC_OPTION_VIEW); }
        }
        /// <summary>
        /// 新增检验选项
        /// </summary>
        public static bool LIMIT_PTYPE_QC_OPTION_ADD
        {
            // Adding options reads its own key.
            get { return GetValue(OperatorLimit.LIMIT_PTYPE_QC_OPTION_ADD); }
        }
        /// <summary>
        /// 修改检验选项
        /// </summary>
        public static bool LIMIT_PTYPE_QC_OPTION_MODIFY
        {
            // Modifying options reads its own key.
            get { return GetValue(OperatorLimit.LIMIT_PTYPE_QC_OPTION_MODIFY); }
        }
        /// <summary>
        /// 删除检验选项
        /// </summary>
        public static bool LIMIT_PTYPE_QC_OPTION_DELETE
        {
            // Deleting options reads its own key.
            get { return GetValue(OperatorLimit.LIMIT_PTYPE_QC_OPTION_DELETE); }
        }
        /// <summary>
        /// 打印检验选项
        /// </summary>
        public static bool LIMIT_PTYPE_QC_OPTION_PRINT
        {
            // Printing options reads its own key.
            get { return GetValue(OperatorLimit.LIMIT_PTYPE_QC_OPTION_PRINT); }
        }
        /// <summary>
        /// 导出检验选项
        /// </summary>
        public static bool LIMIT_PTYPE_QC_OPTION_EXPORT
        {
            // Exporting options reads its own key.
            get { return GetValue(OperatorLimit.LIMIT_PTYPE_QC_OPTION_EXPORT); }
        }
        /// <summary>
        /// 导入检验选项
        /// </summary>
        public static bool LIMIT_PTYPE_QC_OPTION_IMPORT
        {
            // Importing options reads its own key.
            get { return GetValue(OperatorLimit.LIMIT_PTYPE_QC_OPTION_IMPORT); }
        }

        #endregion

        #region 其他

        /// <summary>
        /// 修改其他仓采购送检单、其他仓采购质检单
        /// </summary>
        public static bool LIMIT_OTHER_PQBILL_MODIFY
        {
            // PQBILL and QCBILL are two separate keys. Whichever one a caller checks alone decides
            // its answer.
            get { return GetValue(OperatorLimit.LIMIT_OTHER_PQBILL_MODIFY); }
        }
        /// <summary>
        /// 修改其他仓采购质检单
        /// </summary>
        public static bool LIMIT_OTHER_QCBILL_MODIFY
        {
            // This flag is read independently of LIMIT_OTHER_PQBILL_MODIFY, and neither getter
            // consults the other.
            get { return GetValue(OperatorLimit.LIMIT_OTHER_QCBILL_MODIFY); }
        }

        #endregion

        #endregion

        #region 应收应付

        /// <summary>
        /// 应收明细账查看
        /// </summary>
        public static bool LIMIT_AMOUNTRECEIVABLE_DETAIL_VIEW
        {
            // Receivable and payable ledgers use separate keys, so seeing one ledger says nothing
            // here about the other.
            get { return GetValue(OperatorLimit.LIMIT_AMOUNTRECEIVABLE_DETAIL_VIEW); }
        }
        /// <summary>
        /// 应付明细账查看
        /// </summary>
        public static bool LIMIT_AMOUNTPAYABLE_DETAIL_VIEW
        {
            // Viewing the payable ledger reads only its own key.
            get { return GetValue(OperatorLimit.LIMIT_AMOUNTPAYABLE_DETAIL_VIEW); }
        }

        #endregion

        #region APP

        #region 个人设置

        /// <summary>
        /// 连接配置
        /// </summary>
        public static bool LIMIT_APP_CONNECTIONCONFIG
        {
            // App flags all use the LIMIT_APP_ prefix and the same getter shape as the desktop
            // flags, with no app-specific logic in this file.
            get { return GetValue(OperatorLimit.LIMIT_APP_CONNECTIONCONFIG); }
        }
        /// <summary>
        /// 小程序绑定
        /// </summary>
        public static bool LIMIT_APP_MINIAPPUSER
        {
            // The app binding flag reads its own key.
            get { return GetValue(OperatorLimit.LIMIT_APP_MINIAPPUSER); }
        }

        #endregion

        #region 自制服

        /// <summary>
        /// 自制服-任务表
        /// </summary>
        public static bool LIMIT_APP_SELFMADETASK
        {
            // App production flags come one per step. Holding the task flag does not grant any
            // later step here.
            get { return GetValue(OperatorLimit.LIMIT_APP_SELFMADETASK); }
        }
        /// <summary>
        /// 自制服-生产领用
        /// </summary>
        public static bool LIMIT_APP_SELFMADEDISPATCH
        {
            // App production pick-up is granted separately.
            get { return GetValue(OperatorLimit.LIMIT_APP_SELFMADEDISPATCH); }
        }
        /// <summary>
        /// 自制服-生产补料
        /// </summary>
        public static bool LIMIT_APP_SELFMADEMATERIAL
        {
            // Material top-up in the app, separate from pick-up and return.
            get { return GetValue(OperatorLimit.LIMIT_APP_SELFMADEMATERIAL); }
        }
        /// <summary>
        /// 自制服-生产退料
        /// </summary>
        public static bool LIMIT_APP_SELFMADEMATERIALBACK
        {
            // Material return in the app reads its own key.
            get { return GetValue(OperatorLimit.LIMIT_APP_SELFMADEMATERIALBACK); }
        }
        /// <summary>
        /// 自制服-生产交接
        /// </summary>
        public static bool LIMIT_APP_SELFMADEHANDOVER
        {
            // Handover and receive are two keys, so an operator may be allowed to hand over
            // without being allowed to receive.
            get { return GetValue(OperatorLimit.LIMIT_APP_SELFMADEHANDOVER); }
        }
        /// <summary>
        /// 自制服-生产接收
        /// </summary>
        public static bool LIMIT_APP_SELFMADERECEIVE
        {
            // Receiving in the app reads its own key.
            get { return GetValue(OperatorLimit.LIMIT_APP_SELFMADERECEIVE); }
        }
        /// <summary>
        /// 自制服-生产入库
        /// </summary>
        public static bool LIMIT_APP_SELFMADETICKET
        {
            // Warehouse entry in the app reads its own key.
            get { return GetValue(OperatorLimit.LIMIT_APP_SELFMADETICKET); }
        }
        /// <summary>
        /// 自制服-送检
        /// </summary>
        public static bool LIMIT_APP_SELFMADEPQSEND
        {
            // App submission for inspection is a separate key from the desktop
            // LIMIT_SELFMADE_PQSEND_ flags.
            get { return GetValue(OperatorLimit.LIMIT_APP_SELFMADEPQSEND); }
        }
        /// <summary>
        /// 自制服-质检
        /// </summary>
        public static bool LIMIT_APP_SELFMADEQC
        {
            // App QC is a separate key from the desktop self-made QC flags.
            get { return GetValue(OperatorLimit.LIMIT_APP_SELFMADEQC); }
        }

        #endregion

        #region 消息、另类权限

        /// <summary>
        /// 消息
        /// </summary>
        public static bool LIMIT_APP_MESSAGE
        {
            // App messaging reads its own key.
            get { return GetValue(OperatorLimit.LIMIT_APP_MESSAGE); }
        }
        /// <summary>
        /// 数据查看
        /// </summary>
        public static bool LIMIT_APP_DATAVIEW
        {
            // App data viewing reads its own key. It is not derived from any desktop search flag.
            get { return GetValue(OperatorLimit.LIMIT_APP_DATAVIEW); }
        }
        /// <summary>
        /// 修改密码
        /// </summary>
        public static bool LIMIT_APP_MODIFYPASSWORD
        {
            // Password change in the app is gated like any other feature. A false answer from
            // GetValue means the getter returns false.
            get { return GetValue(OperatorLimit.LIMIT_APP_MODIFYPASSWORD); }
        }
        /// <summary>
        /// 交接给他人
        /// </summary>
        public static bool LIMIT_APP_HANDOVEROTHERS
        {
            // Handing over to another person has its own key, apart from
            // LIMIT_APP_SELFMADEHANDOVER.
            get { return GetValue(OperatorLimit.LIMIT_APP_HANDOVEROTHERS); }
        }

        #endregion

        #endregion
    }
}
