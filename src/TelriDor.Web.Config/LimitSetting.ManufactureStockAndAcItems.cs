/*
 * Exposes a long run of read-only static bool properties, each of which passes one fixed
 * OperatorLimit member to GetValue and returns that call's result unchanged. The class keeps no
 * fields, so nothing is cached here: every read calls GetValue again and reflects whatever it
 * yields at that moment. The properties do not call one another and need no setup or call order,
 * and because the class is static no instance is built first. Each property name matches its
 * OperatorLimit member name with one exception, so adding a flag means adding the member and a
 * property of the same getter shape.
 */
using System.Web;

namespace TelriDor.Web.Config
{
    /// <summary>
    /// 操作权限设置
    /// </summary>
    public static partial class LimitSetting
    {
        /// <summary>
        /// 是否启用-自制超领单-要料-权限
        /// </summary>
        public static bool LIMIT_SELFMADEOVERFLOW_BILL_LOAD
        {
            // Only a getter is declared, here and on every property below, so callers cannot
            // assign these flags; a value can change only through what GetValue returns for the
            // key.
            get
            {
                // First of the six self-made overflow bill flags; each one forwards its own key,
                // so a true result for load says nothing about print, export, modify, view or
                // delete, which are read separately below.
                return GetValue(OperatorLimit.LIMIT_SELFMADEOVERFLOW_BILL_LOAD);
            }
        }

        /// <summary>
        /// 是否启用-自制超领单-打印-权限
        /// </summary>
        public static bool LIMIT_SELFMADEOVERFLOW_BILL_PRINT
        {
            get
            {
                // Reads a key separate from the load flag above; a caller that needs both must
                // test both properties, since neither getter consults the other.
                return GetValue(OperatorLimit.LIMIT_SELFMADEOVERFLOW_BILL_PRINT);
            }
        }

        /// <summary>
        /// 是否启用-自制超领单-导出-权限
        /// </summary>
        public static bool LIMIT_SELFMADEOVERFLOW_BILL_EXPORT
        {
            get
            {
                // Export has its own key and is not tied to print, so the two may come back
                // different and callers must not infer one from the other.
                return GetValue(OperatorLimit.LIMIT_SELFMADEOVERFLOW_BILL_EXPORT);
            }
        }

        /// <summary>
        /// 是否启用-自制超领单-修改-权限
        /// </summary>
        public static bool LIMIT_SELFMADEOVERFLOW_BILL_MODIFY
        {
            get
            {
                // Modify is read directly and does not check the view flag first, so any rule that
                // editing needs viewing rights has to be kept by the caller or by GetValue.
                return GetValue(OperatorLimit.LIMIT_SELFMADEOVERFLOW_BILL_MODIFY);
            }
        }

        /// <summary>
        /// 是否启用-自制超领单-查看-权限
        /// </summary>
        public static bool LIMIT_SELFMADEOVERFLOW_BILL_VIEW
        {
            get
            {
                // Recomputed on every read rather than stored, so a page that reads this flag
                // twice calls GetValue twice.
                return GetValue(OperatorLimit.LIMIT_SELFMADEOVERFLOW_BILL_VIEW);
            }
        }

        /// <summary>
        /// 是否启用-自制超领单-删除-权限
        /// </summary>
        public static bool LIMIT_SELFMADEOVERFLOW_BILL_DELETE
        {
            get
            {
                // Closes the self-made overflow group; the property name and the key name match
                // exactly, so a rename must change both the property and the OperatorLimit member
                // to keep them aligned.
                return GetValue(OperatorLimit.LIMIT_SELFMADEOVERFLOW_BILL_DELETE);
            }
        }

        /// <summary>
        /// 是否启用-委外盘点检查单-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTSTOCKCHECK_BILL
        {
            get
            {
                // Opens the subcontract stock-check bill group with a key that has no action
                // suffix, unlike the six action keys after it; it is read on its own and is not
                // combined with them here.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTSTOCKCHECK_BILL);
            }
        }

        /// <summary>
        /// 是否启用-委外盘点检查单-打印-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTSTOCKCHECK_BILL_PRINT
        {
            get
            {
                // The print result does not depend on the bare LIMIT_SUBCONTRACTSTOCKCHECK_BILL
                // flag above, because this getter reads only its own key.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTSTOCKCHECK_BILL_PRINT);
            }
        }

        /// <summary>
        /// 是否启用-委外盘点检查单-导出-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTSTOCKCHECK_BILL_EXPORT
        {
            get
            {
                // A false result from the bare bill flag does not force this export flag to false,
                // since no getter in this class combines flags.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTSTOCKCHECK_BILL_EXPORT);
            }
        }

        /// <summary>
        /// 是否启用-委外盘点检查单-导入-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTSTOCKCHECK_BILL_IMPORT
        {
            get
            {
                // Import appears in this group but not in the self-made overflow group, so bill
                // types do not all share the same set of action flags and callers cannot assume a
                // matching property exists for every action.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTSTOCKCHECK_BILL_IMPORT);
            }
        }

        /// <summary>
        /// 是否启用-委外盘点检查单-修改-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTSTOCKCHECK_BILL_MODIFY
        {
            get
            {
                // Modify for the subcontract stock-check bill, read with no check of the view flag
                // or of the bare bill flag.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTSTOCKCHECK_BILL_MODIFY);
            }
        }

        /// <summary>
        /// 是否启用-委外盘点检查单-查看-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTSTOCKCHECK_BILL_VIEW
        {
            get
            {
                // The return type is a plain bool, so callers get true or false and never null; no
                // null test is needed at the call site.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTSTOCKCHECK_BILL_VIEW);
            }
        }

        /// <summary>
        /// 是否启用-委外盘点检查单-删除-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTSTOCKCHECK_BILL_DELETE
        {
            get
            {
                // Last of the seven subcontract stock-check flags; like the rest it holds no state
                // and needs nothing set up in this class before it is read.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTSTOCKCHECK_BILL_DELETE);
            }
        }

        /// <summary>
        /// 是否启用-车间成品未入库待盘点物料查询-权限
        /// </summary>
        public static bool LIMIT_WORKSHOPNOTCHECKMATERIAL_SEARCH
        {
            get
            {
                // The five workshop keys starting here mix NOTCHECKMATERIAL, CHECK and NOTCHECK in
                // their names, so a text search for one stem finds only part of the group.
                return GetValue(OperatorLimit.LIMIT_WORKSHOPNOTCHECKMATERIAL_SEARCH);
            }
        }

        /// <summary>
        /// 是否启用-车间盘点情况管理-权限
        /// </summary>
        public static bool LIMIT_WORKSHOPCHECK_MANAGE
        {
            get
            {
                // Manage has its own key, separate from the collect key below, so a true result
                // here does not by itself mean collect will also be true.
                return GetValue(OperatorLimit.LIMIT_WORKSHOPCHECK_MANAGE);
            }
        }

        /// <summary>
        /// 是否启用-车间盘点情况生成-权限
        /// </summary>
        public static bool LIMIT_WORKSHOPCHECK_COLLECT
        {
            get
            {
                // Collect is read from its own key on each access; nothing ties it to manage or to
                // the material search above.
                return GetValue(OperatorLimit.LIMIT_WORKSHOPCHECK_COLLECT);
            }
        }

        /// <summary>
        /// 是否启用-车间盘点情况详情-修改-权限
        /// </summary>
        public static bool LIMIT_WORKSHOPNOTCHECK_BILL_MODIFY
        {
            get
            {
                // This modify key is spelled WORKSHOPNOTCHECK while the delete key below is
                // WORKSHOPCHECK, although both summaries name the same details page; both names
                // must be written exactly as they stand.
                return GetValue(OperatorLimit.LIMIT_WORKSHOPNOTCHECK_BILL_MODIFY);
            }
        }

        /// <summary>
        /// 是否启用-车间盘点情况详情-删除-权限
        /// </summary>
        public static bool LIMIT_WORKSHOPCHECK_BILL_DELETE
        {
            get
            {
                // Delete for the workshop check details, independent of the modify flag above, so
                // one can be true while the other is false.
                return GetValue(OperatorLimit.LIMIT_WORKSHOPCHECK_BILL_DELETE);
            }
        }

        /// <summary>
        /// 是否启用-委外成品未入库待盘点物料查询-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTNOTCHECKMATERIAL_SEARCH
        {
            get
            {
                // Subcontract counterpart of the workshop material search; the five keys mirror
                // the workshop group with SUBCONTRACT in place of WORKSHOP, but they are different
                // members and never share a value through this class.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTNOTCHECKMATERIAL_SEARCH);
            }
        }

        /// <summary>
        /// 是否启用-委外盘点情况管理-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTCHECK_MANAGE
        {
            get
            {
                // Separate from the workshop manage key, so the workshop and subcontract check
                // screens can be granted independently.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTCHECK_MANAGE);
            }
        }

        /// <summary>
        /// 是否启用-委外盘点情况生成-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTCHECK_COLLECT
        {
            get
            {
                // Collect for subcontract check, read from its own key each time the property is
                // accessed.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTCHECK_COLLECT);
            }
        }

        /// <summary>
        /// 是否启用-委外盘点情况详情-修改-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTNOTCHECK_BILL_MODIFY
        {
            get
            {
                // Same spelling split as the workshop group: this modify key carries NOTCHECK and
                // the delete key below carries CHECK, and both must be used exactly as written.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTNOTCHECK_BILL_MODIFY);
            }
        }

        /// <summary>
        /// 是否启用-委外盘点情况详情-删除-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTCHECK_BILL_DELETE
        {
            get
            {
                // Delete for subcontract check details; no getter here links it to the modify
                // flag.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTCHECK_BILL_DELETE);
            }
        }

        /// <summary>
        /// 是否启用-委外发料退料损耗退补单-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTLOSS_BILL
        {
            get
            {
                // The subcontract loss bill group begins with a bare bill key, followed by seven
                // action keys that include pass and load, two actions the stock-check group does
                // not have.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTLOSS_BILL);
            }
        }

        /// <summary>
        /// 是否启用-委外发料退料损耗退补单-审核-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTLOSS_BILL_PASS
        {
            get
            {
                // Pass is the review action; this getter reads only its own key and does not
                // require the bare bill flag to be true.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTLOSS_BILL_PASS);
            }
        }

        /// <summary>
        /// 是否启用-委外发料退料损耗退补单-要料-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTLOSS_BILL_LOAD
        {
            get
            {
                // The load action also appears in the self-made overflow, subcontract overflow and
                // transfer groups, each with its own key, so a true result on one bill type grants
                // nothing on another.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTLOSS_BILL_LOAD);
            }
        }

        /// <summary>
        /// 是否启用-委外发料退料损耗退补单-打印-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTLOSS_BILL_PRINT
        {
            get
            {
                // Print for the loss bill, read independently of view and export.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTLOSS_BILL_PRINT);
            }
        }

        /// <summary>
        /// 是否启用-委外发料退料损耗退补单-导出-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTLOSS_BILL_EXPORT
        {
            get
            {
                // Export for the loss bill; it can differ from print because each comes from its
                // own key.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTLOSS_BILL_EXPORT);
            }
        }

        /// <summary>
        /// 是否启用-委外发料退料损耗退补单-修改-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTLOSS_BILL_MODIFY
        {
            get
            {
                // Modify is not gated here by pass, so whether a reviewed bill may still be edited
                // is not decided in this getter.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTLOSS_BILL_MODIFY);
            }
        }

        /// <summary>
        /// 是否启用-委外发料退料损耗退补单-查看-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTLOSS_BILL_VIEW
        {
            get
            {
                // View for the loss bill, recomputed on every read.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTLOSS_BILL_VIEW);
            }
        }

        /// <summary>
        /// 是否启用-委外发料退料损耗退补单-删除-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTLOSS_BILL_DELETE
        {
            get
            {
                // Delete closes the eight loss bill flags; callers wanting a combined check must
                // test the individual properties themselves.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTLOSS_BILL_DELETE);
            }
        }

        /// <summary>
        /// 是否启用-委外发料超领单-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTOVERFLOW_BILL
        {
            get
            {
                // The subcontract overflow bill uses the same eight-flag shape as the loss bill: a
                // bare key, then pass, load, print, export, modify, view and delete, each read
                // separately.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTOVERFLOW_BILL);
            }
        }

        /// <summary>
        /// 是否启用-委外发料超领单-审核-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTOVERFLOW_BILL_PASS
        {
            get
            {
                // Review flag for the overflow bill, independent of the matching key in the loss
                // bill group.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTOVERFLOW_BILL_PASS);
            }
        }

        /// <summary>
        /// 是否启用-委外发料超领单-要料-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTOVERFLOW_BILL_LOAD
        {
            get
            {
                // Load for the overflow bill; distinct from the self-made overflow load key at the
                // top of the class.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTOVERFLOW_BILL_LOAD);
            }
        }

        /// <summary>
        /// 是否启用-委外发料超领单-打印-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTOVERFLOW_BILL_PRINT
        {
            get
            {
                // Print for the overflow bill.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTOVERFLOW_BILL_PRINT);
            }
        }

        /// <summary>
        /// 是否启用-委外发料超领单-导出-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTOVERFLOW_BILL_EXPORT
        {
            get
            {
                // Export for the overflow bill; it is not derived from print or view.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTOVERFLOW_BILL_EXPORT);
            }
        }

        /// <summary>
        /// 是否启用-委外发料超领单-修改-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTOVERFLOW_BILL_MODIFY
        {
            get
            {
                // Modify for the overflow bill, with no check of pass or view in this getter.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTOVERFLOW_BILL_MODIFY);
            }
        }

        /// <summary>
        /// 是否启用-委外发料超领单-查看-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTOVERFLOW_BILL_VIEW
        {
            get
            {
                // View for the overflow bill, recomputed on each access.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTOVERFLOW_BILL_VIEW);
            }
        }

        /// <summary>
        /// 是否启用-委外发料超领单-删除-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTOVERFLOW_BILL_DELETE
        {
            get
            {
                // Delete closes the overflow group.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTOVERFLOW_BILL_DELETE);
            }
        }

        /// <summary>
        /// 是否启用-整机单-打印-权限
        /// </summary>
        public static bool LIMIT_LICENCE_BILL_PRINT
        {
            get
            {
                // This bill type gets just two flags, print here and export below, so code that
                // looks for view or modify on it has no property to read.
                return GetValue(OperatorLimit.LIMIT_LICENCE_BILL_PRINT);
            }
        }

        /// <summary>
        /// 是否启用-整机单-导出-权限
        /// </summary>
        public static bool LIMIT_LICENCE_BILL_EXPORT
        {
            get
            {
                // Export for the same bill, read from its own key.
                return GetValue(OperatorLimit.LIMIT_LICENCE_BILL_EXPORT);
            }
        }

        /// <summary>
        /// 是否启用-销售出退货统计成本-查询-权限
        /// </summary>
        public static bool LIMIT_SALEBACK_COST_SEARCH
        {
            get
            {
                // The three cost statistic groups that follow, for sales, self-made and
                // subcontract material, each offer search, print and export, using search for
                // querying where the bill groups use view.
                return GetValue(OperatorLimit.LIMIT_SALEBACK_COST_SEARCH);
            }
        }

        /// <summary>
        /// 是否启用-销售出退货统计成本-打印-权限
        /// </summary>
        public static bool LIMIT_SALEBACK_COST_PRINT
        {
            get
            {
                // Print for the sales cost statistic, independent of its search flag.
                return GetValue(OperatorLimit.LIMIT_SALEBACK_COST_PRINT);
            }
        }

        /// <summary>
        /// 是否启用-销售出退货统计成本-导出-权限
        /// </summary>
        public static bool LIMIT_SALEBACK_COST_EXPORT
        {
            get
            {
                // Export for the sales cost statistic.
                return GetValue(OperatorLimit.LIMIT_SALEBACK_COST_EXPORT);
            }
        }

        /// <summary>
        /// 是否启用-自制领退料统计成本-查询-权限
        /// </summary>
        public static bool LIMIT_SELFMADEMATERIALBACK_COST_SEARCH
        {
            get
            {
                // Self-made material return cost group, with the same search, print and export
                // shape as the sales group above.
                return GetValue(OperatorLimit.LIMIT_SELFMADEMATERIALBACK_COST_SEARCH);
            }
        }

        /// <summary>
        /// 是否启用-自制领退料统计成本-打印-权限
        /// </summary>
        public static bool LIMIT_SELFMADEMATERIALBACK_COST_PRINT
        {
            get
            {
                // Print for the self-made material return cost statistic.
                return GetValue(OperatorLimit.LIMIT_SELFMADEMATERIALBACK_COST_PRINT);
            }
        }

        /// <summary>
        /// 是否启用-自制领退料统计成本-导出-权限
        /// </summary>
        public static bool LIMIT_SELFMADEMATERIALBACK_COST_EXPORT
        {
            get
            {
                // Export for the self-made material return cost statistic.
                return GetValue(OperatorLimit.LIMIT_SELFMADEMATERIALBACK_COST_EXPORT);
            }
        }

        /// <summary>
        /// 是否启用-委外领退料统计成本-查询-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTMATERIALBACK_COST_SEARCH
        {
            get
            {
                // Subcontract material return cost group, again search, print and export only.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTMATERIALBACK_COST_SEARCH);
            }
        }

        /// <summary>
        /// 是否启用-委外领退料统计成本-打印-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTMATERIALBACK_COST_PRINT
        {
            get
            {
                // Print for the subcontract material return cost statistic.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTMATERIALBACK_COST_PRINT);
            }
        }

        /// <summary>
        /// 是否启用-委外领退料统计成本-导出-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTMATERIALBACK_COST_EXPORT
        {
            get
            {
                // Export for the subcontract material return cost statistic.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTMATERIALBACK_COST_EXPORT);
            }
        }

        /// <summary>
        /// 是否启用-成品列表-查询-权限
        /// </summary>
        public static bool LIMIT_WORKSHOPCHECK_SEARCH
        {
            get
            {
                // The key shares the WORKSHOPCHECK stem with the workshop check manage, collect
                // and delete keys above, but its summary ties it to the finished goods list, so a
                // stem search returns both sets.
                return GetValue(OperatorLimit.LIMIT_WORKSHOPCHECK_SEARCH);
            }
        }

        /// <summary>
        /// 是否启用-成品列表-打印-权限
        /// </summary>
        public static bool LIMIT_WORKSHOPCHECK_PRINT
        {
            get
            {
                // Print for the finished goods list, read from its own key.
                return GetValue(OperatorLimit.LIMIT_WORKSHOPCHECK_PRINT);
            }
        }

        /// <summary>
        /// 是否启用-成品列表-导出-权限
        /// </summary>
        public static bool LIMIT_WORKSHOPCHECK_EXPORT
        {
            get
            {
                // Export for the finished goods list.
                return GetValue(OperatorLimit.LIMIT_WORKSHOPCHECK_EXPORT);
            }
        }

        /// <summary>
        /// 是否启用-委外成品列表-查询-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTCHECK_SEARCH
        {
            get
            {
                // Shares the SUBCONTRACTCHECK stem with the subcontract check keys above while its
                // summary names the subcontract finished goods list.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTCHECK_SEARCH);
            }
        }

        /// <summary>
        /// 是否启用-委外成品列表-打印-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTCHECK_PRINT
        {
            get
            {
                // Print for the subcontract finished goods list.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTCHECK_PRINT);
            }
        }

        /// <summary>
        /// 是否启用-委外成品列表-导出-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTCHECK_EXPORT
        {
            get
            {
                // Export for the subcontract finished goods list.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTCHECK_EXPORT);
            }
        }

        /// <summary>
        /// 是否启用-物料类型库存账-新增-权限
        /// </summary>
        public static bool LIMIT_PTYPESTOCKTYPE_ADD
        {
            get
            {
                // The material type stock ledger group adds stop alongside add, view, modify,
                // delete, print, export and import, eight flags in all, each read on its own.
                return GetValue(OperatorLimit.LIMIT_PTYPESTOCKTYPE_ADD);
            }
        }

        /// <summary>
        /// 是否启用-物料类型库存账-查看-权限
        /// </summary>
        public static bool LIMIT_PTYPESTOCKTYPE_VIEW
        {
            get
            {
                // View for the material type ledger; add above does not imply it.
                return GetValue(OperatorLimit.LIMIT_PTYPESTOCKTYPE_VIEW);
            }
        }

        /// <summary>
        /// 是否启用-物料类型库存账-修改-权限
        /// </summary>
        public static bool LIMIT_PTYPESTOCKTYPE_MODIFY
        {
            get
            {
                // Modify for the material type ledger.
                return GetValue(OperatorLimit.LIMIT_PTYPESTOCKTYPE_MODIFY);
            }
        }

        /// <summary>
        /// 是否启用-物料类型库存账-停用-权限
        /// </summary>
        public static bool LIMIT_PTYPESTOCKTYPE_STOP
        {
            get
            {
                // Stop has a key separate from delete, so a caller can be allowed one and refused
                // the other.
                return GetValue(OperatorLimit.LIMIT_PTYPESTOCKTYPE_STOP);
            }
        }

        /// <summary>
        /// 是否启用-物料类型库存账-删除-权限
        /// </summary>
        public static bool LIMIT_PTYPESTOCKTYPE_DELETE
        {
            get
            {
                // Delete for the material type ledger.
                return GetValue(OperatorLimit.LIMIT_PTYPESTOCKTYPE_DELETE);
            }
        }

        /// <summary>
        /// 是否启用-物料类型库存账-打印-权限
        /// </summary>
        public static bool LIMIT_PTYPESTOCKTYPE_PRINT
        {
            get
            {
                // Print for the material type ledger.
                return GetValue(OperatorLimit.LIMIT_PTYPESTOCKTYPE_PRINT);
            }
        }

        /// <summary>
        /// 是否启用-物料类型库存账-导出-权限
        /// </summary>
        public static bool LIMIT_PTYPESTOCKTYPE_EXPORT
        {
            get
            {
                // The property is spelled EXPORT but the member it reads is spelled EXPROT; this
                // is the one place where the two names differ, so searching by the property name
                // will not find the member, and a rename of either must keep this mapping.
                return GetValue(OperatorLimit.LIMIT_PTYPESTOCKTYPE_EXPROT);
            }
        }

        /// <summary>
        /// 是否启用-物料类型库存账-导入-权限
        /// </summary>
        public static bool LIMIT_PTYPESTOCKTYPE_IMPORT
        {
            get
            {
                // Import for the material type ledger, the last of its eight flags.
                return GetValue(OperatorLimit.LIMIT_PTYPESTOCKTYPE_IMPORT);
            }
        }

        /// <summary>
        /// 是否启用-费用类型科目-新增-权限
        /// </summary>
        public static bool LIMIT_FEEACITEM_ADD
        {
            get
            {
                // Fee account item group with the same eight actions as the material type ledger;
                // its classify flag sits further down with the other classify flags.
                return GetValue(OperatorLimit.LIMIT_FEEACITEM_ADD);
            }
        }

        /// <summary>
        /// 是否启用-费用类型科目-查看-权限
        /// </summary>
        public static bool LIMIT_FEEACITEM_VIEW
        {
            get
            {
                // View for fee account items.
                return GetValue(OperatorLimit.LIMIT_FEEACITEM_VIEW);
            }
        }

        /// <summary>
        /// 是否启用-费用类型科目-修改-权限
        /// </summary>
        public static bool LIMIT_FEEACITEM_MODIFY
        {
            get
            {
                // Modify for fee account items.
                return GetValue(OperatorLimit.LIMIT_FEEACITEM_MODIFY);
            }
        }

        /// <summary>
        /// 是否启用-费用类型科目-停用-权限
        /// </summary>
        public static bool LIMIT_FEEACITEM_STOP
        {
            get
            {
                // Stop for fee account items, separate from delete.
                return GetValue(OperatorLimit.LIMIT_FEEACITEM_STOP);
            }
        }

        /// <summary>
        /// 是否启用-费用类型科目-删除-权限
        /// </summary>
        public static bool LIMIT_FEEACITEM_DELETE
        {
            get
            {
                // Delete for fee account items.
                return GetValue(OperatorLimit.LIMIT_FEEACITEM_DELETE);
            }
        }

        /// <summary>
        /// 是否启用-费用类型科目-打印-权限
        /// </summary>
        public static bool LIMIT_FEEACITEM_PRINT
        {
            get
            {
                // Print for fee account items.
                return GetValue(OperatorLimit.LIMIT_FEEACITEM_PRINT);
            }
        }

        /// <summary>
        /// 是否启用-费用类型科目-导出-权限
        /// </summary>
        public static bool LIMIT_FEEACITEM_EXPROT
        {
            get
            {
                // Here both the property and the member are spelled EXPROT, so callers must write
                // LIMIT_FEEACITEM_EXPROT; a LIMIT_FEEACITEM_EXPORT name does not exist in this
                // class.
                return GetValue(OperatorLimit.LIMIT_FEEACITEM_EXPROT);
            }
        }

        /// <summary>
        /// 是否启用-费用类型科目-导入-权限
        /// </summary>
        public static bool LIMIT_FEEACITEM_IMPORT
        {
            get
            {
                // Import for fee account items.
                return GetValue(OperatorLimit.LIMIT_FEEACITEM_IMPORT);
            }
        }

        /// <summary>
        /// 是否启用-收入类型科目-新增-权限
        /// </summary>
        public static bool LIMIT_GAINACITEM_ADD
        {
            get
            {
                // Gain account item group, same eight-action shape as the fee group.
                return GetValue(OperatorLimit.LIMIT_GAINACITEM_ADD);
            }
        }

        /// <summary>
        /// 是否启用-收入类型科目-查看-权限
        /// </summary>
        public static bool LIMIT_GAINACITEM_VIEW
        {
            get
            {
                // View for gain account items.
                return GetValue(OperatorLimit.LIMIT_GAINACITEM_VIEW);
            }
        }

        /// <summary>
        /// 是否启用-收入类型科目-修改-权限
        /// </summary>
        public static bool LIMIT_GAINACITEM_MODIFY
        {
            get
            {
                // Modify for gain account items.
                return GetValue(OperatorLimit.LIMIT_GAINACITEM_MODIFY);
            }
        }

        /// <summary>
        /// 是否启用-收入类型科目-停用-权限
        /// </summary>
        public static bool LIMIT_GAINACITEM_STOP
        {
            get
            {
                // Stop for gain account items.
                return GetValue(OperatorLimit.LIMIT_GAINACITEM_STOP);
            }
        }

        /// <summary>
        /// 是否启用-收入类型科目-删除-权限
        /// </summary>
        public static bool LIMIT_GAINACITEM_DELETE
        {
            get
            {
                // Delete for gain account items.
                return GetValue(OperatorLimit.LIMIT_GAINACITEM_DELETE);
            }
        }

        /// <summary>
        /// 是否启用-收入类型科目-打印-权限
        /// </summary>
        public static bool LIMIT_GAINACITEM_PRINT
        {
            get
            {
                // Print for gain account items.
                return GetValue(OperatorLimit.LIMIT_GAINACITEM_PRINT);
            }
        }

        /// <summary>
        /// 是否启用-收入类型科目-导出-权限
        /// </summary>
        public static bool LIMIT_GAINACITEM_EXPROT
        {
            get
            {
                // Property and member are both spelled EXPROT here, matching the fee group rather
                // than the material type ledger.
                return GetValue(OperatorLimit.LIMIT_GAINACITEM_EXPROT);
            }
        }

        /// <summary>
        /// 是否启用-收入类型科目-导入-权限
        /// </summary>
        public static bool LIMIT_GAINACITEM_IMPORT
        {
            get
            {
                // Import for gain account items.
                return GetValue(OperatorLimit.LIMIT_GAINACITEM_IMPORT);
            }
        }

        /// <summary>
        /// 是否启用-往来科目-新增-权限
        /// </summary>
        public static bool LIMIT_ACCOUNTACITEM_ADD
        {
            get
            {
                // Account (往来) item group, same eight-action shape.
                return GetValue(OperatorLimit.LIMIT_ACCOUNTACITEM_ADD);
            }
        }

        /// <summary>
        /// 是否启用-往来科目-查看-权限
        /// </summary>
        public static bool LIMIT_ACCOUNTACITEM_VIEW
        {
            get
            {
                // View for account items.
                return GetValue(OperatorLimit.LIMIT_ACCOUNTACITEM_VIEW);
            }
        }

        /// <summary>
        /// 是否启用-往来科目-修改-权限
        /// </summary>
        public static bool LIMIT_ACCOUNTACITEM_MODIFY
        {
            get
            {
                // Modify for account items.
                return GetValue(OperatorLimit.LIMIT_ACCOUNTACITEM_MODIFY);
            }
        }

        /// <summary>
        /// 是否启用-往来科目-停用-权限
        /// </summary>
        public static bool LIMIT_ACCOUNTACITEM_STOP
        {
            get
            {
                // Stop for account items.
                return GetValue(OperatorLimit.LIMIT_ACCOUNTACITEM_STOP);
            }
        }

        /// <summary>
        /// 是否启用-往来科目-删除-权限
        /// </summary>
        public static bool LIMIT_ACCOUNTACITEM_DELETE
        {
            get
            {
                // Delete for account items.
                return GetValue(OperatorLimit.LIMIT_ACCOUNTACITEM_DELETE);
            }
        }

        /// <summary>
        /// 是否启用-往来科目-打印-权限
        /// </summary>
        public static bool LIMIT_ACCOUNTACITEM_PRINT
        {
            get
            {
                // Print for account items.
                return GetValue(OperatorLimit.LIMIT_ACCOUNTACITEM_PRINT);
            }
        }

        /// <summary>
        /// 是否启用-往来科目-导出-权限
        /// </summary>
        public static bool LIMIT_ACCOUNTACITEM_EXPROT
        {
            get
            {
                // Again EXPROT in both the property and the member; callers must use this
                // spelling.
                return GetValue(OperatorLimit.LIMIT_ACCOUNTACITEM_EXPROT);
            }
        }

        /// <summary>
        /// 是否启用-往来科目-导入-权限
        /// </summary>
        public static bool LIMIT_ACCOUNTACITEM_IMPORT
        {
            get
            {
                // Import for account items.
                return GetValue(OperatorLimit.LIMIT_ACCOUNTACITEM_IMPORT);
            }
        }

        /// <summary>
        /// 是否启用-产品类型科目-新增-权限
        /// </summary>
        public static bool LIMIT_PRODUCTACITEM_ADD
        {
            get
            {
                // Product account item group, last of the four account item groups with the same
                // eight actions.
                return GetValue(OperatorLimit.LIMIT_PRODUCTACITEM_ADD);
            }
        }

        /// <summary>
        /// 是否启用-产品类型科目-查看-权限
        /// </summary>
        public static bool LIMIT_PRODUCTACITEM_VIEW
        {
            get
            {
                // View for product account items.
                return GetValue(OperatorLimit.LIMIT_PRODUCTACITEM_VIEW);
            }
        }

        /// <summary>
        /// 是否启用-产品类型科目-修改-权限
        /// </summary>
        public static bool LIMIT_PRODUCTACITEM_MODIFY
        {
            get
            {
                // Modify for product account items.
                return GetValue(OperatorLimit.LIMIT_PRODUCTACITEM_MODIFY);
            }
        }

        /// <summary>
        /// 是否启用-产品类型科目-停用-权限
        /// </summary>
        public static bool LIMIT_PRODUCTACITEM_STOP
        {
            get
            {
                // Stop for product account items.
                return GetValue(OperatorLimit.LIMIT_PRODUCTACITEM_STOP);
            }
        }

        /// <summary>
        /// 是否启用-产品类型科目-删除-权限
        /// </summary>
        public static bool LIMIT_PRODUCTACITEM_DELETE
        {
            get
            {
                // Delete for product account items.
                return GetValue(OperatorLimit.LIMIT_PRODUCTACITEM_DELETE);
            }
        }

        /// <summary>
        /// 是否启用-产品类型科目-打印-权限
        /// </summary>
        public static bool LIMIT_PRODUCTACITEM_PRINT
        {
            get
            {
                // Print for product account items.
                return GetValue(OperatorLimit.LIMIT_PRODUCTACITEM_PRINT);
            }
        }

        /// <summary>
        /// 是否启用-产品类型科目-导出-权限
        /// </summary>
        public static bool LIMIT_PRODUCTACITEM_EXPROT
        {
            get
            {
                // EXPROT spelling again, matching its member.
                return GetValue(OperatorLimit.LIMIT_PRODUCTACITEM_EXPROT);
            }
        }

        /// <summary>
        /// 是否启用-产品类型科目-导入-权限
        /// </summary>
        public static bool LIMIT_PRODUCTACITEM_IMPORT
        {
            get
            {
                // Import for product account items.
                return GetValue(OperatorLimit.LIMIT_PRODUCTACITEM_IMPORT);
            }
        }

        /// <summary>
        /// 是否启用-费用类型科目-分类-权限
        /// </summary>
        public static bool LIMIT_FEEACITEM_CLASSIFY
        {
            get
            {
                // The four classify flags are grouped here, apart from their account item groups;
                // each still reads its own key and is not combined with the group's other flags.
                return GetValue(OperatorLimit.LIMIT_FEEACITEM_CLASSIFY);
            }
        }

        /// <summary>
        /// 是否启用-收入科目-分类-权限
        /// </summary>
        public static bool LIMIT_GAINACITEM_CLASSIFY
        {
            get
            {
                // Classify for gain account items.
                return GetValue(OperatorLimit.LIMIT_GAINACITEM_CLASSIFY);
            }
        }

        /// <summary>
        /// 是否启用-往来科目-分类-权限
        /// </summary>
        public static bool LIMIT_ACCOUNTACITEM_CLASSIFY
        {
            get
            {
                // Classify for account items.
                return GetValue(OperatorLimit.LIMIT_ACCOUNTACITEM_CLASSIFY);
            }
        }

        /// <summary>
        /// 是否启用-产品类型科目-分类-权限
        /// </summary>
        public static bool LIMIT_PRODUCTACITEM_CLASSIFY
        {
            get
            {
                // Classify for product account items, last of the four.
                return GetValue(OperatorLimit.LIMIT_PRODUCTACITEM_CLASSIFY);
            }
        }

        /// <summary>
        /// 是否启用-允许外账-查看-权限
        /// </summary>
        public static bool LIMIT_ALLOWACCOUNT_VIEW
        {
            get
            {
                // A single view key with no companion actions in this class.
                return GetValue(OperatorLimit.LIMIT_ALLOWACCOUNT_VIEW);
            }
        }

        /// <summary>
        /// 是否启用-销售未开票明细表-查询-权限
        /// </summary>
        public static bool LIMIT_SALE_NOTINVOICE_BILL_SEARCH
        {
            get
            {
                // The sales uninvoiced detail report gets search, print and export, each from its
                // own key.
                return GetValue(OperatorLimit.LIMIT_SALE_NOTINVOICE_BILL_SEARCH);
            }
        }

        /// <summary>
        /// 是否启用-销售未开票明细表-打印-权限
        /// </summary>
        public static bool LIMIT_SALE_NOTINVOICE_BILL_PRINT
        {
            get
            {
                // Print for the sales uninvoiced report.
                return GetValue(OperatorLimit.LIMIT_SALE_NOTINVOICE_BILL_PRINT);
            }
        }

        /// <summary>
        /// 是否启用-销售未开票明细表-导出-权限
        /// </summary>
        public static bool LIMIT_SALE_NOTINVOICE_BILL_EXPORT
        {
            get
            {
                // Export for the sales uninvoiced report.
                return GetValue(OperatorLimit.LIMIT_SALE_NOTINVOICE_BILL_EXPORT);
            }
        }

        /// <summary>
        /// 是否启用-采购未开票明细表-查询-权限
        /// </summary>
        public static bool LIMIT_BUY_NOTINVOICE_BILL_SEARCH
        {
            get
            {
                // Purchase counterpart of the sales uninvoiced report, keyed separately so the two
                // reports can be granted apart.
                return GetValue(OperatorLimit.LIMIT_BUY_NOTINVOICE_BILL_SEARCH);
            }
        }

        /// <summary>
        /// 是否启用-采购未开票明细表-打印-权限
        /// </summary>
        public static bool LIMIT_BUY_NOTINVOICE_BILL_PRINT
        {
            get
            {
                // Print for the purchase uninvoiced report.
                return GetValue(OperatorLimit.LIMIT_BUY_NOTINVOICE_BILL_PRINT);
            }
        }

        /// <summary>
        /// 是否启用-采购未开票明细表-导出-权限
        /// </summary>
        public static bool LIMIT_BUY_NOTINVOICE_BILL_EXPORT
        {
            get
            {
                // Export for the purchase uninvoiced report.
                return GetValue(OperatorLimit.LIMIT_BUY_NOTINVOICE_BILL_EXPORT);
            }
        }

        /// <summary>
        /// 是否启用-审批一览表-查询-权限
        /// </summary>
        public static bool LIMIT_AUDITLIST_BILL_SEARCH
        {
            get
            {
                // Approval list search; the two personal list flags below use different keys, so
                // none of the three implies the others.
                return GetValue(OperatorLimit.LIMIT_AUDITLIST_BILL_SEARCH);
            }
        }

        /// <summary>
        /// 是否启用-审批一览表-打印-权限
        /// </summary>
        public static bool LIMIT_AUDITLIST_BILL_PRINT
        {
            get
            {
                // Print for the approval list.
                return GetValue(OperatorLimit.LIMIT_AUDITLIST_BILL_PRINT);
            }
        }

        /// <summary>
        /// 是否启用-审批一览表-导出-权限
        /// </summary>
        public static bool LIMIT_AUDITLIST_BILL_EXPORT
        {
            get
            {
                // Export for the approval list.
                return GetValue(OperatorLimit.LIMIT_AUDITLIST_BILL_EXPORT);
            }
        }

        /// <summary>
        /// 是否启用-我审核/审批的-权限
        /// </summary>
        public static bool LIMIT_ONESELF_AUDITLIST_BILL_SEARCH
        {
            get
            {
                // The list of items the user reviewed or approved has only a search key, separate
                // from the general approval list search.
                return GetValue(OperatorLimit.LIMIT_ONESELF_AUDITLIST_BILL_SEARCH);
            }
        }

        /// <summary>
        /// 是否启用-我参与的-权限
        /// </summary>
        public static bool LIMIT_OWNPARTICIPATION_AUDITLIST_BILL_SEARCH
        {
            get
            {
                // The participation list likewise has only a search key of its own.
                return GetValue(OperatorLimit.LIMIT_OWNPARTICIPATION_AUDITLIST_BILL_SEARCH);
            }
        }

        /// <summary>
        /// 是否启用-自制任务缺料统计-查询-权限
        /// </summary>
        public static bool LIMIT_SELFMADETASK_STARVING_SEARCH
        {
            get
            {
                // Self-made task shortage statistic: search, print and export.
                return GetValue(OperatorLimit.LIMIT_SELFMADETASK_STARVING_SEARCH);
            }
        }

        /// <summary>
        /// 是否启用-自制任务缺料统计-打印-权限
        /// </summary>
        public static bool LIMIT_SELFMADETASK_STARVING_PRINT
        {
            get
            {
                // Print for the self-made task shortage statistic.
                return GetValue(OperatorLimit.LIMIT_SELFMADETASK_STARVING_PRINT);
            }
        }

        /// <summary>
        /// 是否启用-自制任务缺料统计-导出-权限
        /// </summary>
        public static bool LIMIT_SELFMADETASK_STARVING_EXPORT
        {
            get
            {
                // Export for the self-made task shortage statistic.
                return GetValue(OperatorLimit.LIMIT_SELFMADETASK_STARVING_EXPORT);
            }
        }

        /// <summary>
        /// 是否启用-车间物料库存账-查询-权限
        /// </summary>
        public static bool LIMIT_WORKSHOPMATERIAL_INVENTORY_SEARCH
        {
            get
            {
                // Workshop material ledger with search, print and export, keyed apart from the
                // subcontract material ledger below.
                return GetValue(OperatorLimit.LIMIT_WORKSHOPMATERIAL_INVENTORY_SEARCH);
            }
        }

        /// <summary>
        /// 是否启用-车间物料库存账-打印-权限
        /// </summary>
        public static bool LIMIT_WORKSHOPMATERIAL_INVENTORY_PRINT
        {
            get
            {
                // Print for the workshop material ledger.
                return GetValue(OperatorLimit.LIMIT_WORKSHOPMATERIAL_INVENTORY_PRINT);
            }
        }

        /// <summary>
        /// 是否启用-车间物料库存账-导出-权限
        /// </summary>
        public static bool LIMIT_WORKSHOPMATERIAL_INVENTORY_EXPORT
        {
            get
            {
                // Export for the workshop material ledger.
                return GetValue(OperatorLimit.LIMIT_WORKSHOPMATERIAL_INVENTORY_EXPORT);
            }
        }

        /// <summary>
        /// 是否启用-委外物料库存账-查询-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTMATERIAL_INVENTORY_SEARCH
        {
            get
            {
                // Subcontract material ledger, same three actions.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTMATERIAL_INVENTORY_SEARCH);
            }
        }

        /// <summary>
        /// 是否启用-委外物料库存账-打印-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTMATERIAL_INVENTORY_PRINT
        {
            get
            {
                // Print for the subcontract material ledger.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTMATERIAL_INVENTORY_PRINT);
            }
        }

        /// <summary>
        /// 是否启用-委外物料库存账-导出-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTMATERIAL_INVENTORY_EXPORT
        {
            get
            {
                // Export for the subcontract material ledger.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTMATERIAL_INVENTORY_EXPORT);
            }
        }

        /// <summary>
        /// 是否启用-委外任务缺料统计-查询-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTTASK_STARVING_SEARCH
        {
            get
            {
                // Subcontract task shortage statistic, mirroring the self-made group above with
                // its own keys.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTTASK_STARVING_SEARCH);
            }
        }

        /// <summary>
        /// 是否启用-委外任务缺料统计-打印-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTTASK_STARVING_PRINT
        {
            get
            {
                // Print for the subcontract task shortage statistic.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTTASK_STARVING_PRINT);
            }
        }

        /// <summary>
        /// 是否启用-委外任务缺料统计-导出-权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTTASK_STARVING_EXPORT
        {
            get
            {
                // Export for the subcontract task shortage statistic.
                return GetValue(OperatorLimit.LIMIT_SUBCONTRACTTASK_STARVING_EXPORT);
            }
        }

        /// <summary>
        /// 是否启用-商品最近七天销售情况-查询-权限
        /// </summary>
        public static bool LIMIT_BUSINESSPROCESS_LASTSEVENDAY_SEARCH
        {
            get
            {
                // The recent seven-day sales view has search and export only, with no print flag.
                return GetValue(OperatorLimit.LIMIT_BUSINESSPROCESS_LASTSEVENDAY_SEARCH);
            }
        }

        /// <summary>
        /// 是否启用-商品最近七天销售情况-导出-权限
        /// </summary>
        public static bool LIMIT_BUSINESSPROCESS_LASTSEVENDAY_EXPORT
        {
            get
            {
                // Export for the seven-day view, independent of its search flag.
                return GetValue(OperatorLimit.LIMIT_BUSINESSPROCESS_LASTSEVENDAY_EXPORT);
            }
        }

        /// <summary>
        /// 是否启用-业务过程统计-查询-权限
        /// </summary>
        public static bool LIMIT_BUSINESSPROCESS_SUM_SEARCH
        {
            get
            {
                // Business process summary has a single search key.
                return GetValue(OperatorLimit.LIMIT_BUSINESSPROCESS_SUM_SEARCH);
            }
        }

        /// <summary>
        /// 是否启用-产品成本日志-查询-权限
        /// </summary>
        public static bool LIMIT_COSTINGLOG_BILL_SEARCH
        {
            get
            {
                // Product cost log has a single search key.
                return GetValue(OperatorLimit.LIMIT_COSTINGLOG_BILL_SEARCH);
            }
        }

        /// <summary>
        /// 是否启用-客户画像-权限
        /// </summary>
        public static bool LIMIT_CLIENTPORTRAIT_SEARCH
        {
            get
            {
                // Client portrait has a single key, read on each access.
                return GetValue(OperatorLimit.LIMIT_CLIENTPORTRAIT_SEARCH);
            }
        }

        /// <summary>
        /// 是否启用-采购货款收集明细表-查询-权限
        /// </summary>
        public static bool LIMIT_BUYCOLLECTDETAIL_BUY_SEARCH
        {
            get
            {
                // Purchase payment collection detail report; its print and export keys below reuse
                // this search key as their stem.
                return GetValue(OperatorLimit.LIMIT_BUYCOLLECTDETAIL_BUY_SEARCH);
            }
        }

        /// <summary>
        /// 是否启用-采购货款收集明细表-打印-权限
        /// </summary>
        public static bool LIMIT_BUYCOLLECTDETAIL_BUY_SEARCH_PRINT
        {
            get
            {
                // The print key is named with SEARCH_PRINT rather than plain PRINT, and the
                // property carries the same name, so callers must use it exactly.
                return GetValue(OperatorLimit.LIMIT_BUYCOLLECTDETAIL_BUY_SEARCH_PRINT);
            }
        }

        /// <summary>
        /// 是否启用-采购货款收集明细表-导出-权限
        /// </summary>
        public static bool LIMIT_BUYCOLLECTDETAIL_BUY_SEARCH_EXPORT
        {
            get
            {
                // Export likewise carries the SEARCH stem, SEARCH_EXPORT.
                return GetValue(OperatorLimit.LIMIT_BUYCOLLECTDETAIL_BUY_SEARCH_EXPORT);
            }
        }

        /// <summary>
        /// 是否启用-库存调拨单-权限
        /// </summary>
        public static bool LIMIT_TRANSFER_BILL
        {
            get
            {
                // The transfer group's bare key ends in BILL, but its seven action keys drop that
                // part, so the review key is LIMIT_TRANSFER_PASS and not LIMIT_TRANSFER_BILL_PASS.
                return GetValue(OperatorLimit.LIMIT_TRANSFER_BILL);
            }
        }

        /// <summary>
        /// 是否启用-库存调拨-审核-权限
        /// </summary>
        public static bool LIMIT_TRANSFER_PASS
        {
            get
            {
                // Pass for transfer, not gated here by the bare transfer flag.
                return GetValue(OperatorLimit.LIMIT_TRANSFER_PASS);
            }
        }

        /// <summary>
        /// 是否启用-库存调拨-要料-权限
        /// </summary>
        public static bool LIMIT_TRANSFER_LOAD
        {
            get
            {
                // Load for transfer, separate from the load keys of the overflow and loss bills.
                return GetValue(OperatorLimit.LIMIT_TRANSFER_LOAD);
            }
        }

        /// <summary>
        /// 是否启用-库存调拨-打印-权限
        /// </summary>
        public static bool LIMIT_TRANSFER_PRINT
        {
            get
            {
                // Print for transfer.
                return GetValue(OperatorLimit.LIMIT_TRANSFER_PRINT);
            }
        }

        /// <summary>
        /// 是否启用-库存调拨-导出-权限
        /// </summary>
        public static bool LIMIT_TRANSFER_EXPORT
        {
            get
            {
                // Export for transfer.
                return GetValue(OperatorLimit.LIMIT_TRANSFER_EXPORT);
            }
        }

        /// <summary>
        /// 是否启用-库存调拨-修改-权限
        /// </summary>
        public static bool LIMIT_TRANSFER_MODIFY
        {
            get
            {
                // Modify for transfer, not gated by pass or view in this getter.
                return GetValue(OperatorLimit.LIMIT_TRANSFER_MODIFY);
            }
        }

        /// <summary>
        /// 是否启用-库存调拨-查看-权限
        /// </summary>
        public static bool LIMIT_TRANSFER_VIEW
        {
            get
            {
                // View for transfer.
                return GetValue(OperatorLimit.LIMIT_TRANSFER_VIEW);
            }
        }

        /// <summary>
        /// 是否启用-库存调拨-删除-权限
        /// </summary>
        public static bool LIMIT_TRANSFER_DELETE
        {
            get
            {
                // Delete closes the eight transfer flags.
                return GetValue(OperatorLimit.LIMIT_TRANSFER_DELETE);
            }
        }

        /// <summary>
        /// 是否启用-采购寄售结算-权限
        /// </summary>
        public static bool LIMIT_BUY_PQSEND_BILL
        {
            get
            {
                // Consignment settlement: a bare key plus print, export, modify, view and delete,
                // with no pass or load key, and the action keys again drop the BILL part.
                return GetValue(OperatorLimit.LIMIT_BUY_PQSEND_BILL);
            }
        }

        /// <summary>
        /// 是否启用-采购寄售结算-打印-权限
        /// </summary>
        public static bool LIMIT_BUY_PQSEND_PRINT
        {
            get
            {
                // Print for consignment settlement.
                return GetValue(OperatorLimit.LIMIT_BUY_PQSEND_PRINT);
            }
        }

        /// <summary>
        /// 是否启用-采购寄售结算-导出-权限
        /// </summary>
        public static bool LIMIT_BUY_PQSEND_EXPORT
        {
            get
            {
                // Export for consignment settlement.
                return GetValue(OperatorLimit.LIMIT_BUY_PQSEND_EXPORT);
            }
        }

        /// <summary>
        /// 是否启用-采购寄售结算-修改-权限
        /// </summary>
        public static bool LIMIT_BUY_PQSEND_MODIFY
        {
            get
            {
                // Modify for consignment settlement.
                return GetValue(OperatorLimit.LIMIT_BUY_PQSEND_MODIFY);
            }
        }

        /// <summary>
        /// 是否启用-采购寄售结算-查看-权限
        /// </summary>
        public static bool LIMIT_BUY_PQSEND_VIEW
        {
            get
            {
                // View for consignment settlement.
                return GetValue(OperatorLimit.LIMIT_BUY_PQSEND_VIEW);
            }
        }

        /// <summary>
        /// 是否启用-采购寄售结算-删除-权限
        /// </summary>
        public static bool LIMIT_BUY_PQSEND_DELETE
        {
            get
            {
                // Delete for consignment settlement.
                return GetValue(OperatorLimit.LIMIT_BUY_PQSEND_DELETE);
            }
        }

        /// <summary>
        /// 是否启用-采购质检处理单-权限
        /// </summary>
        public static bool LIMIT_BUY_QC_BILL
        {
            get
            {
                // Purchase quality-check handling bill with the same six-flag shape as consignment
                // settlement.
                return GetValue(OperatorLimit.LIMIT_BUY_QC_BILL);
            }
        }

        /// <summary>
        /// 是否启用-采购质检处理单-打印-权限
        /// </summary>
        public static bool LIMIT_BUY_QC_PRINT
        {
            get
            {
                // Print for the quality-check bill.
                return GetValue(OperatorLimit.LIMIT_BUY_QC_PRINT);
            }
        }

        /// <summary>
        /// 是否启用-采购质检处理单-导出-权限
        /// </summary>
        public static bool LIMIT_BUY_QC_EXPORT
        {
            get
            {
                // Export for the quality-check bill.
                return GetValue(OperatorLimit.LIMIT_BUY_QC_EXPORT);
            }
        }

        /// <summary>
        /// 是否启用-采购质检处理单-修改-权限
        /// </summary>
        public static bool LIMIT_BUY_QC_MODIFY
        {
            get
            {
                // Modify for the quality-check bill.
                return GetValue(OperatorLimit.LIMIT_BUY_QC_MODIFY);
            }
        }

        /// <summary>
        /// 是否启用-采购质检处理单-查看-权限
        /// </summary>
        public static bool LIMIT_BUY_QC_VIEW
        {
            get
            {
                // View for the quality-check bill.
                return GetValue(OperatorLimit.LIMIT_BUY_QC_VIEW);
            }
        }

        /// <summary>
        /// 是否启用-采购质检处理单-删除-权限
        /// </summary>
        public static bool LIMIT_BUY_QC_DELETE
        {
            get
            {
                // Delete for the quality-check bill.
                return GetValue(OperatorLimit.LIMIT_BUY_QC_DELETE);
            }
        }

        /// <summary>
        /// 是否启用-退货单缺陷明细跟踪表-查询-权限
        /// </summary>
        public static bool LIMIT_BUY_QC_TRANSFER_SEARCH
        {
            get
            {
                // The BUY_QC_TRANSFER keys share the BUY_QC stem with the quality-check bill keys
                // above while their summaries name the return defect tracking report, so a search
                // on LIMIT_BUY_QC catches both groups.
                return GetValue(OperatorLimit.LIMIT_BUY_QC_TRANSFER_SEARCH);
            }
        }

        /// <summary>
        /// 是否启用-退货单缺陷明细跟踪表-打印-权限
        /// </summary>
        public static bool LIMIT_BUY_QC_TRANSFER_PRINT
        {
            get
            {
                // Print for the return defect tracking report.
                return GetValue(OperatorLimit.LIMIT_BUY_QC_TRANSFER_PRINT);
            }
        }

        /// <summary>
        /// 是否启用-退货单缺陷明细跟踪表-导出-权限
        /// </summary>
        public static bool LIMIT_BUY_QC_TRANSFER_EXPORT
        {
            get
            {
                // Export for the return defect tracking report.
                return GetValue(OperatorLimit.LIMIT_BUY_QC_TRANSFER_EXPORT);
            }
        }

        /// <summary>
        /// 是否启用-不合格品检验通知单-查询-权限
        /// </summary>
        public static bool LIMIT_BUY_REJECTIONNOTICE_SEARCH
        {
            get
            {
                // The rejection inspection notice has search, print and export, each read from its
                // own key.
                return GetValue(OperatorLimit.LIMIT_BUY_REJECTIONNOTICE_SEARCH);
            }
        }

        /// <summary>
        /// 是否启用-不合格品检验通知单-打印-权限
        /// </summary>
        public static bool LIMIT_BUY_REJECTIONNOTICE_PRINT
        {
            get
            {
                // Print for the rejection notice.
                return GetValue(OperatorLimit.LIMIT_BUY_REJECTIONNOTICE_PRINT);
            }
        }

        /// <summary>
        /// 是否启用-不合格品检验通知单-导出-权限
        /// </summary>
        public static bool LIMIT_BUY_REJECTIONNOTICE_EXPORT
        {
            get
            {
                // Export for the rejection notice, the last flag in the class; like every property
                // here it returns GetValue's result for its key unchanged.
                return GetValue(OperatorLimit.LIMIT_BUY_REJECTIONNOTICE_EXPORT);
            }
        }
    }
}
