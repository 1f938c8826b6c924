/*
 * Exposes many read-only static boolean flags, one per operator permission key, and each flag
 * forwards to GetValue with the matching OperatorLimit member and returns its answer unchanged.
 * The properties hold no fields and keep no cache, so every read is a fresh GetValue call, and two
 * reads can differ if GetValue's answer changes between them. No property reads another, and none
 * has to be read before another. Each property is spelled exactly like the OperatorLimit member it
 * reads, so a member renamed or removed on that side stops this file compiling until the matching
 * getter here is changed too.
 */
using TelriDor.Web.FrameWorks;
using System.Web;

namespace TelriDor.Web.Config
{
    public static partial class LimitSetting
    {
        /// <summary>
        /// [采购] 加工单允许修改
        /// </summary>
        public static bool LIMIT_BUYBILL_COMBINE_GIVEMEBILL
        {
            // Only a getter is declared, so callers can read this flag but cannot assign it; any
            // change in the value has to come from what GetValue reports for the key.
            get
            {
                // The key is the OperatorLimit member with the same name as the property, and
                // every property below follows this one-line pattern. Adding a flag means adding
                // the member to OperatorLimit and copying this getter with the new member.
                return GetValue(OperatorLimit.LIMIT_BUYBILL_COMBINE_GIVEMEBILL);
            }
        }

        /// <summary>
        /// [采购] 订单设置紧单提醒
        /// </summary>
        public static bool LIMIT_BUY_ORDER_ALERM_SET
        {
            get
            {
                // Nothing is stored between calls, so a permission change that GetValue sees is
                // picked up on the next read of this property without any reset here.
                return GetValue(OperatorLimit.LIMIT_BUY_ORDER_ALERM_SET);
            }
        }

        /// <summary>
        /// [采购] 选择基准价
        /// </summary>
        public static bool LIMIT_SELECT_PREBUY_PRICE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_SELECT_PREBUY_PRICE);
            }
        }

        /// <summary>
        /// [采购] 订单设置下单数量修改
        /// </summary>
        public static bool LIMIT_BUY_SENTQUTY_MODIFY
        {
            get
            {
                // This flag and LIMIT_BUY_SENTQUTY_FORMULA_SET below use two separate keys, so
                // granting one does not grant the other through this class.
                return GetValue(OperatorLimit.LIMIT_BUY_SENTQUTY_MODIFY);
            }
        }

        /// <summary>
        /// [采购] 订单设置下单数量计算
        /// </summary>
        public static bool LIMIT_BUY_SENTQUTY_FORMULA_SET
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_BUY_SENTQUTY_FORMULA_SET);
            }
        }

        /// <summary>
        /// [采购] 订单批量终止
        /// </summary>
        public static bool LIMIT_BUY_ORDER_BATCH_STOP
        {
            get
            {
                // The batch operation has its own key. Code that guards the batch path should test
                // this property rather than a single-order flag, because nothing here links the
                // two.
                return GetValue(OperatorLimit.LIMIT_BUY_ORDER_BATCH_STOP);
            }
        }

        /// <summary>
        /// [采购] 允许修改配货单
        /// </summary>
        public static bool LIMIT_BUYLOADORDER_CANMODIFY
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_BUYLOADORDER_CANMODIFY);
            }
        }

        /// <summary>
        /// [采购] 借货单据转采购订单
        /// </summary>
        public static bool LIMIT_BORROWBILL_TO_BUYBILL
        {
            get
            {
                // The result is passed through as GetValue returns it, with no negation or default
                // applied here.
                return GetValue(OperatorLimit.LIMIT_BORROWBILL_TO_BUYBILL);
            }
        }

        /// <summary>
        /// This property has no summary. Like the documented ones, it is a read-only flag whose
        /// value comes straight from GetValue for the OperatorLimit member with the identical name.
        /// </summary>
        public static bool LIMIT_BUY_ALLOWEDITSYSTEMBILL
        {
            get
            {
                // It behaves the same as its documented neighbours: one lookup per read, and no
                // combination with any other key.
                return GetValue(OperatorLimit.LIMIT_BUY_ALLOWEDITSYSTEMBILL);
            }
        }

        /// <summary>
        /// [采购] 工单生成采购入库单就允许改价格
        /// </summary>
        public static bool LIMIT_ST_BUYBILL_COSTPRICE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_ST_BUYBILL_COSTPRICE);
            }
        }

        /// <summary>
        /// [采购] 采购入库单修改价格无限制
        /// </summary>
        public static bool LIMIT_BUYPRICE_WITHOUT_COSTPRICELIMIT
        {
            get
            {
                // This key is looked up independently of LIMIT_ST_BUYBILL_COSTPRICE above, so a
                // caller that needs both conditions must read both properties.
                return GetValue(OperatorLimit.LIMIT_BUYPRICE_WITHOUT_COSTPRICELIMIT);
            }
        }

        /// <summary>
        /// [采购] 采购相关单据允许手工赠品
        /// </summary>
        public static bool LIMIT_BUY_ALLOW_INPUTGIT
        {
            get
            {
                // The purchase-side gift flag is a different key from the sale-side one,
                // LIMIT_SALE_ALLOW_INPUTGIT, so each side is granted separately.
                return GetValue(OperatorLimit.LIMIT_BUY_ALLOW_INPUTGIT);
            }
        }

        /// <summary>
        /// [采购] 采购相关单据非赠品价格为0提示
        /// </summary>
        public static bool LIMIT_BUY_NOTGIFT_PRICEZERO
        {
            get
            {
                // This purchase flag and LIMIT_SALE_NOTGIFT_PRICEZERO read two different keys, and
                // either can be true while the other is false.
                return GetValue(OperatorLimit.LIMIT_BUY_NOTGIFT_PRICEZERO);
            }
        }

        /// <summary>
        /// [采购] 零单价允许修改
        /// </summary>
        public static bool LIMIT_ALLOW_PTYPE_PRICEZERO
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_ALLOW_PTYPE_PRICEZERO);
            }
        }

        /// <summary>
        /// 销售相关单据允许手工赠品
        /// </summary>
        public static bool LIMIT_SALE_ALLOW_INPUTGIT
        {
            get
            {
                // This sale-side counterpart reads its own key, even though its summary mirrors
                // the purchase flag above.
                return GetValue(OperatorLimit.LIMIT_SALE_ALLOW_INPUTGIT);
            }
        }

        /// <summary>
        /// 销售相关单据非赠品价格为0提示
        /// </summary>
        public static bool LIMIT_SALE_NOTGIFT_PRICEZERO
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_SALE_NOTGIFT_PRICEZERO);
            }
        }

        /// <summary>
        /// [采购] 请购单终止
        /// </summary>
        public static bool LIMIT_BUY_REQUEST_STOP
        {
            get
            {
                // Stop and reuse for the same bill kind are two keys, read by this property and by
                // LIMIT_BUY_REQUEST_REUSE below.
                return GetValue(OperatorLimit.LIMIT_BUY_REQUEST_STOP);
            }
        }

        /// <summary>
        /// [采购] 请购单复用
        /// </summary>
        public static bool LIMIT_BUY_REQUEST_REUSE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_BUY_REQUEST_REUSE);
            }
        }

        /// <summary>
        /// [采购] 采购订单批量导入
        /// </summary>
        public static bool LIMT_BUYSORDERBATCHIMPORT
        {
            get
            {
                // The property name and the OperatorLimit member are spelled the same way, and
                // they must stay spelled alike for this line to compile.
                return GetValue(OperatorLimit.LIMT_BUYSORDERBATCHIMPORT);
            }
        }

        /// <summary>
        /// 允许加载无责任人
        /// </summary>
        public static bool LIMIT_ALLOT_LOAD_WITHOUT_EMPLOYEE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_ALLOT_LOAD_WITHOUT_EMPLOYEE);
            }
        }

        /// <summary>
        /// [库存] 配货建议查询库存上限限制
        /// </summary>
        public static bool LIMIT_STOCK_DISTRIBUTING_STOCKLIMIT
        {
            get
            {
                // This flag and LIMIT_ALLOT_SEARCH_STOCKLIMIT below are two keys, so each search
                // path is checked on its own.
                return GetValue(OperatorLimit.LIMIT_STOCK_DISTRIBUTING_STOCKLIMIT);
            }
        }

        /// <summary>
        /// [库存] 调拨查询库存上限限制
        /// </summary>
        public static bool LIMIT_ALLOT_SEARCH_STOCKLIMIT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_ALLOT_SEARCH_STOCKLIMIT);
            }
        }

        /// <summary>
        /// [库存] 停用货品单显库存
        /// </summary>
        public static bool LIMIT_STOCK_PTYPE_UNCHECK
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_STOCK_PTYPE_UNCHECK);
            }
        }

        /// <summary>
        /// [批次] 允许删库存为0序列号
        /// </summary>
        public static bool LIMIT_SERIAL_DELETE
        {
            get
            {
                // Only the boolean from GetValue is returned. Any stock-level condition named in
                // the summary is left to the code that reads this flag.
                return GetValue(OperatorLimit.LIMIT_SERIAL_DELETE);
            }
        }

        /// <summary>
        /// [销售] 销售成本搬迁
        /// </summary>
        public static bool LIMIT_SALECOST_MOVE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_SALECOST_MOVE);
            }
        }

        /// <summary>
        /// [盘点] 盘点库存信息查询
        /// </summary>
        public static bool LIMIT_STOCKCHECK_SHOWSTOCKINFO
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_STOCKCHECK_SHOWSTOCKINFO);
            }
        }
        /// <summary>
        /// [杂项] 业务类别增加
        /// </summary>
        public static bool LIMIT_OTHER_BUSINESS_CATEGORY_ADD
        {
            get
            {
                // Add, modify and delete for this category are three separate lookups here and
                // below, so each operation is granted on its own.
                return GetValue(OperatorLimit.LIMIT_OTHER_BUSINESS_CATEGORY_ADD);
            }
        }
        /// <summary>
        /// [杂项] 业务类别修改
        /// </summary>
        public static bool LIMIT_OTHER_BUSINESS_CATEGORY_MODIFY
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_OTHER_BUSINESS_CATEGORY_MODIFY);
            }
        }
        /// <summary>
        /// [杂项] 业务类别删除
        /// </summary>
        public static bool LIMIT_OTHER_BUSINESS_CATEGORY_DELETE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_OTHER_BUSINESS_CATEGORY_DELETE);
            }
        }

        /// <summary>
        /// [基础设置] 虚拟库存设置快递
        /// </summary>
        public static bool LIMIT_VIRTUALSTOCKSTATUS_EXPRESS_SET
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_VIRTUALSTOCKSTATUS_EXPRESS_SET);
            }
        }

        /// <summary>
        /// [库存] 库存经办人限制
        /// </summary>
        public static bool LIMIT_STOCK_HANDLERRESTRICT
        {
            get
            {
                // Each read makes one GetValue call, so a caller that tests this flag in a loop
                // repeats the lookup on every pass.
                return GetValue(OperatorLimit.LIMIT_STOCK_HANDLERRESTRICT);
            }
        }
        /// <summary>
        /// 调拨查询库存商品类型限制
        /// </summary>
        public static bool LIMIT_STOCK_DISTRIBUTING_STYPELIMIT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_STOCK_DISTRIBUTING_STYPELIMIT);
            }
        }
        /// <summary>
        /// 盘点增加盘点单
        /// </summary>
        public static bool LIMIT_STOCKCHECKBILL_ADD
        {
            get
            {
                // The stock-count bill keys that follow (add, batch, modify, delete) are all
                // independent, and none of them is derived from another in this class.
                return GetValue(OperatorLimit.LIMIT_STOCKCHECKBILL_ADD);
            }
        }
        /// <summary>
        /// 盘点批量盘点单
        /// </summary>
        public static bool LIMIT_STOCKCHECKBILL_BATCH
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_STOCKCHECKBILL_BATCH);
            }
        }
        /// <summary>
        /// 盘点修改盘点单
        /// </summary>
        public static bool LIMIT_STOCKCHECKBILL_MODIFY
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_STOCKCHECKBILL_MODIFY);
            }
        }
        /// <summary>
        /// 盘点删除盘点单
        /// </summary>
        public static bool LIMIT_STOCKCHECKBILL_DELETE
        {
            get
            {
                // Deleting a single count bill uses this key, while deleting all counts uses
                // LIMIT_STOCKCHECK_DELETEALL further down. Holding one does not give the other
                // here.
                return GetValue(OperatorLimit.LIMIT_STOCKCHECKBILL_DELETE);
            }
        }
        /// <summary>
        /// 处理
        /// </summary>
        public static bool LIMIT_STOCKCHECK_HANDLE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_STOCKCHECK_HANDLE);
            }
        }
        /// <summary>
        /// 汇总
        /// </summary>
        public static bool LIMIT_STOCKCHECK_SUMMARY
        {
            get
            {
                // This short summary has its full context only in its neighbours; the value is
                // still just the GetValue result for this key.
                return GetValue(OperatorLimit.LIMIT_STOCKCHECK_SUMMARY);
            }
        }
        /// <summary>
        /// 修改状态
        /// </summary>
        public static bool LIMIT_STOCKCHECK_MODIFYSTATE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_STOCKCHECK_MODIFYSTATE);
            }
        }
        /// <summary>
        /// 盘点接口查看
        /// </summary>
        public static bool LIMIT_STOCKCHECK_CHECKINTERFACE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_STOCKCHECK_CHECKINTERFACE);
            }
        }
        /// <summary>
        /// 删除全部盘点
        /// </summary>
        public static bool LIMIT_STOCKCHECK_DELETEALL
        {
            get
            {
                // This key is separate from LIMIT_STOCKCHECKBILL_DELETE above, so a guard on the
                // bulk path must read this property.
                return GetValue(OperatorLimit.LIMIT_STOCKCHECK_DELETEALL);
            }
        }
        /// <summary>
        /// 审核调拨通知单无部门审核
        /// </summary>
        public static bool LIMIT_AUDITING_ALLOT_NODEPARTMENT
        {
            get
            {
                // The department check and the handler check are two keys, read here and by
                // LIMIT_AUDITING_ALLOT_NOHANDLER below. A caller that needs both must test both.
                return GetValue(OperatorLimit.LIMIT_AUDITING_ALLOT_NODEPARTMENT);
            }
        }
        /// <summary>
        /// 审核调拨通知单无经办人审核
        /// </summary>
        public static bool LIMIT_AUDITING_ALLOT_NOHANDLER
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_AUDITING_ALLOT_NOHANDLER);
            }
        }
        /// <summary>
        /// 商品类型移库单是否允许修改
        /// </summary>
        public static bool LIMIT_STYPE_ALLOTIN_VCHTYPE_ALLOWEDIT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_STYPE_ALLOTIN_VCHTYPE_ALLOWEDIT);
            }
        }

        /// <summary>
        /// 盘点环节中盘点数量大于账面数量，原价选择
        /// </summary>
        public static bool LIMIT_STOCKPRICECHOISE
        {
            get
            {
                // The flag carries only true or false from GetValue; any price choice it gates is
                // made by the code that reads it.
                return GetValue(OperatorLimit.LIMIT_STOCKPRICECHOISE);
            }
        }

        /// <summary>
        /// 按单据审核编码验证
        /// </summary>
        public static bool LIMIT_AUDITING_BILL_BTYPE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_AUDITING_BILL_BTYPE);
            }
        }
        /// <summary>
        /// 售后领料单允许刷新价格
        /// </summary>
        public static bool LIMIT_LOSTGETBILL_ALLOWREFRESHPRICE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_LOSTGETBILL_ALLOWREFRESHPRICE);
            }
        }


        /// <summary>
        /// 缺货通知批量导入
        /// </summary>
        public static bool LIMIT_STOCKALERM_BATCHIMPORT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_STOCKALERM_BATCHIMPORT);
            }
        }

        /// <summary>
        /// [库存] 批准拒绝调拨申请
        /// </summary>
        public static bool LIMIT_ACCEPT_REFUSE_ALLOTAPPLY
        {
            get
            {
                // Approve-or-refuse and delete for allot applications are two keys, read here and
                // by LIMIT_ALLOTAPPLY_DELETE below.
                return GetValue(OperatorLimit.LIMIT_ACCEPT_REFUSE_ALLOTAPPLY);
            }
        }
        /// <summary>
        /// [库存] 调拨申请删除
        /// </summary>
        public static bool LIMIT_ALLOTAPPLY_DELETE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_ALLOTAPPLY_DELETE);
            }
        }
        /// <summary>
        /// 往来业务往来明细允许修改往来单位
        /// </summary>
        public static bool LIMIT_CANMODIFYWLDZ
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_CANMODIFYWLDZ);
            }
        }
        /// <summary>
        /// 往来业务往来核销-设置不提醒天数
        /// </summary>
        public static bool LIMIT_SET_NO_ALERT_DAY
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_SET_NO_ALERT_DAY);
            }
        }
        /// <summary>
        /// 往来业务单据中止/核销/账期/返利当单据时
        /// </summary>
        public static bool LIMIT_STOPMONEY_GATHING
        {
            get
            {
                // One key covers the several operations listed in the summary, so those operations
                // share a single answer from GetValue.
                return GetValue(OperatorLimit.LIMIT_STOPMONEY_GATHING);
            }
        }
        /// <summary>
        /// 往来业务出票日期少于当前日期超时款
        /// </summary>
        public static bool LIMIT_OUTDATE_PAYCANCEL
        {
            get
            {
                // This flag and LIMIT_OUTDATE_PAYSTOP below read two different OperatorLimit
                // members, so each returns its own GetValue answer.
                return GetValue(OperatorLimit.LIMIT_OUTDATE_PAYCANCEL);
            }
        }
        /// <summary>
        /// 往来业务出票日期少于当前日期超时款
        /// </summary>
        public static bool LIMIT_OUTDATE_PAYSTOP
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_OUTDATE_PAYSTOP);
            }
        }

        /// <summary>
        /// 往来业务往来明细历史查询
        /// </summary>
        public static bool LIMIT_OBJECT_HISTORY_SEARCH
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_OBJECT_HISTORY_SEARCH);
            }
        }

        /// <summary>
        /// This property has no summary. It is a read-only flag for the OperatorLimit member of the
        /// same name and is looked up on its own, apart from the over-credit sale flags further
        /// down.
        /// </summary>
        public static bool LIMIT_CREDIT_MANAGE_SET
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_CREDIT_MANAGE_SET);
            }
        }

        /// <summary>
        /// This property has no summary. Each read forwards to GetValue for its identically named
        /// key and returns the result unchanged.
        /// </summary>
        public static bool LIMIT_ADVANTAGE_SET
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_ADVANTAGE_SET);
            }
        }

        /// <summary>
        /// The add, modify and delete properties that follow have no summaries. Each operation has
        /// its own key, so a guard must read the property that matches its operation rather than a
        /// sibling.
        /// </summary>
        public static bool LIMIT_INTERCOURSE_EARLYWARNING_ADD
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_INTERCOURSE_EARLYWARNING_ADD);
            }
        }

        public static bool LIMIT_INTERCOURSE_EARLYWARNING_MODIFY
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_INTERCOURSE_EARLYWARNING_MODIFY);
            }
        }

        public static bool LIMIT_INTERCOURSE_EARLYWARNING_DELETE
        {
            get
            {
                // This is the last of the three sibling lookups; none of them falls back to
                // another when GetValue returns false.
                return GetValue(OperatorLimit.LIMIT_INTERCOURSE_EARLYWARNING_DELETE);
            }
        }

        /// <summary>
        /// 往来汇总余额调整
        /// </summary>
        public static bool LIMIT_GATHERING_PAY_BALANCE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_GATHERING_PAY_BALANCE);
            }
        }

        /// <summary>
        /// 往来处理往来账款折扣率
        /// </summary>
        public static bool LIMIT_BTYPE_HANDLEFINALRATE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_BTYPE_HANDLEFINALRATE);
            }
        }

        /// <summary>
        /// 往来业务信用管理-信用批量导出
        /// </summary>
        public static bool LIMIT_CONTANTSOT_CREDITBATCH_EXPORT
        {
            get
            {
                // Export has its own key, apart from the other credit flags, so permission to
                // export is not implied by any of them in this class.
                return GetValue(OperatorLimit.LIMIT_CONTANTSOT_CREDITBATCH_EXPORT);
            }
        }

        /// <summary>
        /// 往来业务（超信用额度）销售单保存
        /// </summary>
        public static bool LIMIT_BTYPEOT_OVERCREDITSALESAVE
        {
            get
            {
                // Save and audit of an over-credit sale bill are two keys, read here and in
                // LIMIT_BTYPEOT_OVERCREDITSALEPASS below. Passing one check does not pass the
                // other.
                return GetValue(OperatorLimit.LIMIT_BTYPEOT_OVERCREDITSALESAVE);
            }
        }

        /// <summary>
        /// 往来业务（超信用额度）销售单审核
        /// </summary>
        public static bool LIMIT_BTYPEOT_OVERCREDITSALEPASS
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_BTYPEOT_OVERCREDITSALEPASS);
            }
        }

        /// <summary>
        /// 往来业务收款单 批量审核
        /// </summary>
        public static bool LIMIT_BETYPOT_RECEIPTBILLBACTHPASS
        {
            get
            {
                // The batch audit, red reversal and voucher generation for receipt bills are three
                // independent lookups, read here and in the next two properties.
                return GetValue(OperatorLimit.LIMIT_BETYPOT_RECEIPTBILLBACTHPASS);
            }
        }

        /// <summary>
        /// 往来业务收款单 红冲
        /// </summary>
        public static bool LIMIT_BETYPOT_RECEIPTBILLRED
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_BETYPOT_RECEIPTBILLRED);
            }
        }

        /// <summary>
        /// 往来业务收款单 生成凭证
        /// </summary>
        public static bool LIMIT_BETYPOT_RECEIPTBILLCREATEVOURCH
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_BETYPOT_RECEIPTBILLCREATEVOURCH);
            }
        }

        /// <summary>
        /// This property has no summary. It is a read-only flag whose value is GetValue's answer
        /// for the OperatorLimit member of the same name.
        /// </summary>
        public static bool LIMIT_CHANGE_PRICE_SELECT_STOCK
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_CHANGE_PRICE_SELECT_STOCK);
            }
        }

        /// <summary>
        /// The incentive properties from here on have no summaries. Each reads only its own key, so
        /// add, modify and delete of rules are granted one by one.
        /// </summary>
        public static bool LIMIT_INCENTIVE_RULE_ADD
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_INCENTIVE_RULE_ADD);
            }
        }

        public static bool LIMIT_INCENTIVE_RULE_MODIFY
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_INCENTIVE_RULE_MODIFY);
            }
        }

        public static bool LIMIT_INCENTIVE_RULE_DELETE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_INCENTIVE_RULE_DELETE);
            }
        }

        /// <summary>
        /// The view flags here and below are separate keys, and permission for one view is not
        /// taken from another in this class.
        /// </summary>
        public static bool LIMIT_OTHER_INCENTIVE_RULE_VIEW
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_OTHER_INCENTIVE_RULE_VIEW);
            }
        }

        public static bool LIMIT_OTHER_INCENTIVE_SCHEMA_VIEW
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_OTHER_INCENTIVE_SCHEMA_VIEW);
            }
        }

        public static bool LIMIT_OTHER_REFER_PLAN_VIEW
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_OTHER_REFER_PLAN_VIEW);
            }
        }

        public static bool LIMIT_INCENTIVEBILL_ABLOUCE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_INCENTIVEBILL_ABLOUCE);
            }
        }

        /// <summary>
        /// The flags for this name and the next one, which ends in ACCOUNTBYPLAN, are two separate
        /// lookups. Code serving both paths must read each one.
        /// </summary>
        public static bool LIMIT_INCENTIVE_ACCOUNT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_INCENTIVE_ACCOUNT);
            }
        }

        public static bool LIMIT_INCENTIVE_ACCOUNTBYPLAN
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_INCENTIVE_ACCOUNTBYPLAN);
            }
        }

        /// <summary>
        /// Pass and unpass read two separate keys, so being able to pass a bill does not, through
        /// this class, allow undoing it.
        /// </summary>
        public static bool LIMIT_INCENTIVEBILL_PASS
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_INCENTIVEBILL_PASS);
            }
        }

        public static bool LIMIT_INCENTIVEBILL_UNPASS
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_INCENTIVEBILL_UNPASS);
            }
        }

        /// <summary>
        /// This property has no summary. It behaves like the rest: one GetValue call per read, with
        /// no caching.
        /// </summary>
        public static bool LIMIT_COSTCALCULATION
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_COSTCALCULATION);
            }
        }


        /// <summary>
        /// This property has no summary and follows the same pattern. Its key is separate from
        /// LIMIT_INCENTIVE_ACCOUNT, even though the name extends it.
        /// </summary>
        public static bool LIMIT_INCENTIVE_ACCOUNT_COPY
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_INCENTIVE_ACCOUNT_COPY);
            }
        }


        /// <summary>
        /// [财务] 凭证结转[允许验证并保存管理费用、营业费用任意范围]
        /// </summary>
        public static bool LIMIT_CARRY_COST
        {
            get
            {
                // The range rule in the summary is not checked here. This getter only reports
                // whether the key is granted, and the checking is done by whoever reads it.
                return GetValue(OperatorLimit.LIMIT_CARRY_COST);
            }
        }

        /// <summary>
        /// 凭证允许修改
        /// </summary>
        public static bool LIMIT_VOUCHER_MODIFY
        {
            get
            {
                // The voucher flags from here on each read their own key. Modify, delete, audit
                // and the undo actions are granted separately.
                return GetValue(OperatorLimit.LIMIT_VOUCHER_MODIFY);
            }
        }

        /// <summary>
        /// 凭证-允许删除
        /// </summary>
        public static bool LIMIT_VOUCHER_DELETE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_VOUCHER_DELETE);
            }
        }

        /// <summary>
        /// 凭证[审核]
        /// </summary>
        public static bool LIMIT_VOUCHER_AUDIT
        {
            get
            {
                // The single audit uses this key, while the batch audit uses
                // LIMIT_AUDIT_ALLUNAUDITVOUCHER further down. The two are not linked here.
                return GetValue(OperatorLimit.LIMIT_VOUCHER_AUDIT);
            }
        }

        /// <summary>
        /// 凭证[反审核]
        /// </summary>
        public static bool LIMIT_VOUCHER_REAUDIT
        {
            get
            {
                // Reversing an audit has its own key, so a caller cannot infer it from
                // LIMIT_VOUCHER_AUDIT being true.
                return GetValue(OperatorLimit.LIMIT_VOUCHER_REAUDIT);
            }
        }

        /// <summary>
        /// 凭证[复核]
        /// </summary>
        public static bool LIMIT_VOUCHER_REVIEW
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_VOUCHER_REVIEW);
            }
        }

        /// <summary>
        /// 凭证[取消复核]
        /// </summary>
        public static bool LIMIT_VOUCHER_UNVIEW
        {
            get
            {
                // This undo of a review reads its own key, apart from LIMIT_VOUCHER_REVIEW above
                // and from the batch form LIMIT_VOUCH_BATCH_ANTICHECK.
                return GetValue(OperatorLimit.LIMIT_VOUCHER_UNVIEW);
            }
        }

        /// <summary>
        /// 凭证[已出勾销报表]
        /// </summary>
        public static bool LIMIT_VOUCHER_WRITEOFF
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_VOUCHER_WRITEOFF);
            }
        }

        /// <summary>
        /// 凭证[生成账户]
        /// </summary>
        public static bool LIMIT_VOUCHER_CREATE_ACCOUNT
        {
            get
            {
                // Create and recreate read two separate keys, here and in
                // LIMIT_VOUCHER_RECREATE_ACCOUNT below.
                return GetValue(OperatorLimit.LIMIT_VOUCHER_CREATE_ACCOUNT);
            }
        }

        /// <summary>
        /// 凭证[重生账户]
        /// </summary>
        public static bool LIMIT_VOUCHER_RECREATE_ACCOUNT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_VOUCHER_RECREATE_ACCOUNT);
            }
        }

        /// <summary>
        /// 凭证[停用记账]
        /// </summary>
        public static bool LIMIT_VOUCHER_STOPUSED
        {
            get
            {
                // The pair of this flag and LIMIT_VOUCHER_RESTOPUSED below follows the same rule:
                // one key for each direction.
                return GetValue(OperatorLimit.LIMIT_VOUCHER_STOPUSED);
            }
        }

        /// <summary>
        /// 凭证[重新启用记账]
        /// </summary>
        public static bool LIMIT_VOUCHER_RESTOPUSED
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_VOUCHER_RESTOPUSED);
            }
        }

        /// <summary>
        /// 凭证[标记出错]
        /// </summary>
        public static bool LIMIT_VOUCHER_MARKERROR
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_VOUCHER_MARKERROR);
            }
        }

        /// <summary>
        /// 凭证[查看来源单据]
        /// </summary>
        public static bool LIMIT_VOUCHER_SOURCEBILL_SEARCH
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_VOUCHER_SOURCEBILL_SEARCH);
            }
        }

        /// <summary>
        /// 凭证[记账标本]
        /// </summary>
        public static bool LIMIT_VOUCHER_STANDARD
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_VOUCHER_STANDARD);
            }
        }

        /// <summary>
        /// 银行存款-已计提修改
        /// </summary>
        public static bool LIMIT_CASHMONEY_MODIFY
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_CASHMONEY_MODIFY);
            }
        }

        /// <summary>
        /// 凭证[批量审核未审核凭证]
        /// </summary>
        public static bool LIMIT_AUDIT_ALLUNAUDITVOUCHER
        {
            get
            {
                // This is the batch counterpart of LIMIT_VOUCHER_AUDIT and is looked up on its
                // own. A guard on the batch path must use this property.
                return GetValue(OperatorLimit.LIMIT_AUDIT_ALLUNAUDITVOUCHER);
            }
        }

        /// <summary>
        /// 凭证[批量复核未复核凭证]
        /// </summary>
        public static bool LIMIT_CHECK_ALLUNAUDITVOUCHERCHECK
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_CHECK_ALLUNAUDITVOUCHERCHECK);
            }
        }

        /// <summary>
        /// 凭证[批量作废已过账凭证]
        /// </summary>
        public static bool LIMIT_AC_CANCELVOUCHERCLEAR
        {
            get
            {
                // The three clear flags here and below escalate in scope, and each is still its
                // own key. Granting the widest one does not set the narrower ones in this class.
                return GetValue(OperatorLimit.LIMIT_AC_CANCELVOUCHERCLEAR);
            }
        }

        /// <summary>
        /// 凭证[批量删除已作废已过账凭证]
        /// </summary>
        public static bool LIMIT_AC_CANCELVOUCHERCLEAR_DELETE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_AC_CANCELVOUCHERCLEAR_DELETE);
            }
        }

        /// <summary>
        /// 凭证[批量删除已作废的备份和当前账套凭证]
        /// </summary>
        public static bool LIMIT_AC_CANCELVOUCHERCLEAR_ALL_DELETE
        {
            get
            {
                // This is the widest of the three clear flags, and it is still an independent
                // lookup rather than a combination of the two before it.
                return GetValue(OperatorLimit.LIMIT_AC_CANCELVOUCHERCLEAR_ALL_DELETE);
            }
        }

        /// <summary>
        /// 凭证[错误凭证调整]
        /// </summary>
        public static bool LIMIT_AC_VOUCHERFAULTNOADJUST
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_AC_VOUCHERFAULTNOADJUST);
            }
        }

        /// <summary>
        /// 凭证[重新编排凭证号]
        /// </summary>
        public static bool LIMIT_AC_RECOMPOSITIONVOUCHERNUM
        {
            get
            {
                // Only the boolean is returned here; the renumbering itself is done by the code
                // that checks this flag.
                return GetValue(OperatorLimit.LIMIT_AC_RECOMPOSITIONVOUCHERNUM);
            }
        }

        /// <summary>
        /// [凭证]批量过账所有未过账凭证
        /// </summary>
        public static bool LIMIT_PASS_ALLUNPASSVOUCHER
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_PASS_ALLUNPASSVOUCHER);
            }
        }

        /// <summary>
        /// 凭证[批量反审核凭证]
        /// </summary>
        public static bool LIMIT_VOUCH_BATCH_ANTIAUDIT
        {
            get
            {
                // The batch reverse-audit key is separate from the single-voucher
                // LIMIT_VOUCHER_REAUDIT, so each path needs its own check.
                return GetValue(OperatorLimit.LIMIT_VOUCH_BATCH_ANTIAUDIT);
            }
        }

        /// <summary>
        /// 凭证[批量取消复核凭证]
        /// </summary>
        public static bool LIMIT_VOUCH_BATCH_ANTICHECK
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_VOUCH_BATCH_ANTICHECK);
            }
        }

        /// <summary>
        /// 凭证[取消已出勾销报表]
        /// </summary>
        public static bool LIMIT_VOUCH_BATCH_ANTIRECHECK
        {
            get
            {
                // This undo reads its own key, apart from LIMIT_VOUCHER_WRITEOFF above.
                return GetValue(OperatorLimit.LIMIT_VOUCH_BATCH_ANTIRECHECK);
            }
        }

        /// <summary>
        /// 凭证[单据生成凭证单张生成]
        /// </summary>
        public static bool LIMIT_BILLTOVOUCH_BATCHBYONE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_BILLTOVOUCH_BATCHBYONE);
            }
        }

        /// <summary>
        /// 凭证[常用分录 > 生成]
        /// </summary>
        public static bool LIMIT_ACCOUNT_COMMONTEMPLATES_ADD
        {
            get
            {
                // The common-entry template flags here and below (add, modify, delete, view,
                // export, call) are six separate lookups.
                return GetValue(OperatorLimit.LIMIT_ACCOUNT_COMMONTEMPLATES_ADD);
            }
        }

        /// <summary>
        /// 凭证[常用分录 > 修改]
        /// </summary>
        public static bool LIMIT_ACCOUNT_COMMONTEMPLATES_MODIFY
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_ACCOUNT_COMMONTEMPLATES_MODIFY);
            }
        }

        /// <summary>
        /// 凭证[常用分录 > 删除]
        /// </summary>
        public static bool LIMIT_ACCOUNT_COMMONTEMPLATES_DELETE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_ACCOUNT_COMMONTEMPLATES_DELETE);
            }
        }

        /// <summary>
        /// 凭证[常用分录 > 查看]
        /// </summary>
        public static bool LIMIT_ACCOUNT_COMMONTEMPLATES_VIEW
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_ACCOUNT_COMMONTEMPLATES_VIEW);
            }
        }

        /// <summary>
        /// 凭证[常用分录 > 导出]
        /// </summary>
        public static bool LIMIT_ACCOUNT_COMMONTEMPLATES_ELICIT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_ACCOUNT_COMMONTEMPLATES_ELICIT);
            }
        }

        /// <summary>
        /// 凭证[常用分录 > 调用]
        /// </summary>
        public static bool LIMIT_ACCOUNT_COMMONTEMPLATES_CALL
        {
            get
            {
                // Calling a template is guarded apart from viewing it, so a caller needs this
                // property even when LIMIT_ACCOUNT_COMMONTEMPLATES_VIEW is true.
                return GetValue(OperatorLimit.LIMIT_ACCOUNT_COMMONTEMPLATES_CALL);
            }
        }

        /// <summary>
        /// 凭证[出纳签字]
        /// </summary>
        public static bool LIMIT_VOUCHER_CASHIERSIGNATURE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_VOUCHER_CASHIERSIGNATURE);
            }
        }

        /// <summary>
        /// 凭证[取消出纳签字] 
        /// </summary>
        public static bool LIMIT_VOUCHER_CASHIERSIGNATURE_CANCEL
        {
            get
            {
                // Cancelling a signature and searching signatures read their own keys, apart from
                // LIMIT_VOUCHER_CASHIERSIGNATURE.
                return GetValue(OperatorLimit.LIMIT_VOUCHER_CASHIERSIGNATURE_CANCEL);
            }
        }

        /// <summary>
        /// 出纳签字查询
        /// </summary>
        public static bool LIMIT_VOUCHER_CASHIERSIGNATURE_SEARCH
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_VOUCHER_CASHIERSIGNATURE_SEARCH);
            }
        }

        /// <summary>
        /// [凭证]账套库修复
        /// </summary>
        public static bool LIMIT_AC_SYSTEM_REPAIR
        {
            get
            {
                // The general repair flag and the three narrower repair flags below are
                // independent. Reading this one does not cover the specific repair kinds.
                return GetValue(OperatorLimit.LIMIT_AC_SYSTEM_REPAIR);
            }
        }

        /// <summary>
        /// [凭证]账套库修复:会计期按会计科目修复
        /// </summary>
        public static bool LIMIT_AC_SYSTEM_REPAIR_FPERIOD
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_AC_SYSTEM_REPAIR_FPERIOD);
            }
        }

        /// <summary>
        /// [凭证]账套库修复:仓库商品类型修复
        /// </summary>
        public static bool LIMIT_AC_SYSTEM_REPAIR_STYPE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_AC_SYSTEM_REPAIR_STYPE);
            }
        }

        /// <summary>
        /// [凭证]账套库修复:仓库商品类型与会计期修复
        /// </summary>
        public static bool LIMIT_AC_SYSTEM_REPAIR_STYPE_FPERIOD
        {
            get
            {
                // The combined repair case has its own key and is not built from the two
                // single-scope flags before it.
                return GetValue(OperatorLimit.LIMIT_AC_SYSTEM_REPAIR_STYPE_FPERIOD);
            }
        }

        /// <summary>
        /// [凭证] 查看往来分析表
        /// </summary>
        public static bool LIMIT_CHECK_ASSISTITEMS
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_CHECK_ASSISTITEMS);
            }
        }

        /// <summary>
        /// [凭证] 个人凭证单据查看功能。没有此权限将只能查看自身的凭票信息
        /// </summary>
        public static bool LIMIT_AC_VIEWOWNVOUCHERBILL
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_AC_VIEWOWNVOUCHERBILL);
            }
        }

        /// <summary>
        /// The properties from here through the bank reconciliation flags have no summaries. Each
        /// is a getter-only flag that returns GetValue's answer for the OperatorLimit member of
        /// identical name.
        /// </summary>
        public static bool LIMIT_TELLER_FPERIODSET
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_FPERIODSET);
            }
        }

        public static bool LIMIT_TELLER_SYSINI
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_SYSINI);
            }
        }

        /// <summary>
        /// This property and LIMIT_TELLER_SYSINI above read two different keys, so either action
        /// can be allowed without the other.
        /// </summary>
        public static bool LIMIT_TELLER_UNSYSINI
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_UNSYSINI);
            }
        }

        public static bool LIMIT_TELLER_CASHIER
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_CASHIER);
            }
        }

        public static bool LIMIT_TELLER_FINALRECONCILIATION
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_FINALRECONCILIATION);
            }
        }

        /// <summary>
        /// Checkout and its reverse, LIMIT_TELLER_UNFINALCHECKOUT below, are looked up separately,
        /// in the same way as the init pair above.
        /// </summary>
        public static bool LIMIT_TELLER_FINALCHECKOUT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_FINALCHECKOUT);
            }
        }

        public static bool LIMIT_TELLER_UNFINALCHECKOUT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_UNFINALCHECKOUT);
            }
        }

        public static bool LIMIT_TELLER_FUNDSMOVEBILLRECOGNISEDIN
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_FUNDSMOVEBILLRECOGNISEDIN);
            }
        }

        public static bool LIMIT_TELLER_BANK_ACCOUNT_DELETE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_BANK_ACCOUNT_DELETE);
            }
        }

        /// <summary>
        /// The funds-move bill flags here and around it are separate keys, so each bill action is
        /// granted on its own.
        /// </summary>
        public static bool LIMIT_TELLER_FUNDSMOVEBILL_VCHPASS
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_FUNDSMOVEBILL_VCHPASS);
            }
        }

        public static bool LIMIT_TELLER_FUNDSMOVEBILL_LOAD
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_FUNDSMOVEBILL_LOAD);
            }
        }

        /// <summary>
        /// Print and export of the reconciliation are two keys, and both are separate from
        /// LIMIT_TELLER_FINALRECONCILIATION itself.
        /// </summary>
        public static bool LIMIT_TELLER_FINALRECONCILIATION_PRINT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_FINALRECONCILIATION_PRINT);
            }
        }

        public static bool LIMIT_TELLER_FINALRECONCILIATION_EXPORT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_FINALRECONCILIATION_EXPORT);
            }
        }

        public static bool LIMIT_TELLER_BANKDEPOSITRECONCILIATION_TICK
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_BANKDEPOSITRECONCILIATION_TICK);
            }
        }

        /// <summary>
        /// The cancel action has its own key, apart from
        /// LIMIT_TELLER_BANKDEPOSITRECONCILIATION_TICK, so undoing a tick is checked separately.
        /// </summary>
        public static bool LIMIT_TELLER_BANKDEPOSITRECONCILIATION_CANCELTICK
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_BANKDEPOSITRECONCILIATION_CANCELTICK);
            }
        }

        /// <summary>
        /// 固定资产-初始化
        /// </summary>
        public static bool LIMIT_FIXED_INI
        {
            get
            {
                // Initialise and reverse-initialise for fixed assets read two keys, here and in
                // LIMIT_FIXED_UNINI below.
                return GetValue(OperatorLimit.LIMIT_FIXED_INI);
            }
        }

        /// <summary>
        /// 固定资产-反初始化
        /// </summary>
        public static bool LIMIT_FIXED_UNINI
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_UNINI);
            }
        }

        /// <summary>
        /// 固定资产-资产调部门
        /// </summary>
        public static bool LIMIT_FIXED_DEPARTMENTCHANGE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_DEPARTMENTCHANGE);
            }
        }

        /// <summary>
        /// 固定资产-固定资产减值
        /// </summary>
        public static bool LIMIT_FIXED_IMPAIRMENT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_IMPAIRMENT);
            }
        }

        /// <summary>
        /// 固定资产-折旧方式变更
        /// </summary>
        public static bool LIMIT_DEPRECIATION_TYPECHANGE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_DEPRECIATION_TYPECHANGE);
            }
        }

        /// <summary>
        /// 固定资产-生成修改类单据
        /// </summary>
        public static bool LIMIT_FIXED_CREATEADDBILL
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_CREATEADDBILL);
            }
        }

        /// <summary>
        /// 固定资产-修改类单据审核
        /// </summary>
        public static bool LIMIT_FIXED_CHANGECREATEBILLAUDITING
        {
            get
            {
                // Creating a change bill and auditing it are two separate keys, so one operator
                // can hold either permission without the other.
                return GetValue(OperatorLimit.LIMIT_FIXED_CHANGECREATEBILLAUDITING);
            }
        }

        /// <summary>
        /// 固定资产-物理卡片导入初始化
        /// </summary>
        public static bool LIMIT_FIXED_CARD_INI_IMPORT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_CARD_INI_IMPORT);
            }
        }

        /// <summary>
        /// 固定资产-终端结算
        /// </summary>
        public static bool LIMIT_FIXED_TERMINAL_SETTLE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_TERMINAL_SETTLE);
            }
        }

        /// <summary>
        /// 固定资产-生成录入码打印标签
        /// </summary>
        public static bool LIMIT_FIXED_ENTRYCODE_PRINT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_ENTRYCODE_PRINT);
            }
        }

        /// <summary>
        /// 固定资产-增加盘点单
        /// </summary>
        public static bool LIMIT_FIXED_INVENTORYBILL_ADD
        {
            get
            {
                // The fixed-asset count bill flags here and below (add, modify, delete, status,
                // processing) are five independent lookups, kept apart from the stock-count flags
                // earlier in the class.
                return GetValue(OperatorLimit.LIMIT_FIXED_INVENTORYBILL_ADD);
            }
        }

        /// <summary>
        /// 固定资产-修改盘点单
        /// </summary>
        public static bool LIMIT_FIXED_INVENTORYBILL_MODIFY
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_INVENTORYBILL_MODIFY);
            }
        }

        /// <summary>
        /// 固定资产-删除盘点单
        /// </summary>
        public static bool LIMIT_FIXED_INVENTORYBILL_DELETE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_INVENTORYBILL_DELETE);
            }
        }

        /// <summary>
        /// 固定资产-盘点单状态设置
        /// </summary>
        public static bool LIMIT_FIXED_INVENTORYBILL_STATURESET
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_INVENTORYBILL_STATURESET);
            }
        }

        /// <summary>
        /// 固定资产-盘点处理
        /// </summary>
        public static bool LIMIT_FIXED_INVENTORYBILL_PROCESSING
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_INVENTORYBILL_PROCESSING);
            }
        }

        /// <summary>
        /// [会员] 商品类型禁止修改
        /// </summary>
        public static bool LIMIT_VIP_GOODS_MODIFY
        {
            get
            {
                // The member flags from here on follow the same pattern. The effects the summaries
                // describe belong to the code that reads these values, not to these getters.
                return GetValue(OperatorLimit.LIMIT_VIP_GOODS_MODIFY);
            }
        }

        /// <summary>
        /// [会员] 积分规则设置 有此权限 才可以积分规则设置页面 
        /// </summary>
        public static bool LIMIT_VIP_JF_RULE_SET
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_VIP_JF_RULE_SET);
            }
        }

        /// <summary>
        /// [会员] 会员卡类别修改
        /// </summary>
        public static bool LIMIT_VIP_CARD_CATEGORY_MODIFY
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_VIP_CARD_CATEGORY_MODIFY);
            }
        }

        /// <summary>
        /// [会员] 会员查看客户信息 有此权限 默认可看客户手机号，身份证号等老客户信息
        /// </summary>
        public static bool LIMIT_VIP_CLIENT_INFO_VIEW
        {
            get
            {
                // The flag only reports the grant; whatever customer details depend on it are
                // shown or hidden by the caller.
                return GetValue(OperatorLimit.LIMIT_VIP_CLIENT_INFO_VIEW);
            }
        }


        /// <summary>
        /// [会员] 会员管理-会员卡窗体增加会员 权限存在 会员卡状态自动是启用， 没有权限会员卡状态不是启用状态
        /// </summary>
        public static bool LIMIT_VIP_CARD_ADD
        {
            get
            {
                // The card status outcome in the summary depends on a caller branching on this
                // value, because the getter itself only returns GetValue's answer.
                return GetValue(OperatorLimit.LIMIT_VIP_CARD_ADD);
            }
        }

    }
}
