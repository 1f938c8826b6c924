/*
 * Exposes the buying-management permission flags of LimitSetting as read-only static bool
 * properties that callers test before allowing an action. Each getter passes the OperatorLimit
 * member of the same name to GetValue, a LimitSetting member, and returns its result unchanged, so
 * what a flag means is decided by GetValue and the OperatorLimit value, not here. The properties
 * are grouped into blocks. First come per-bill action blocks: load list, print, export, import,
 * modify, view and delete. Then come search, print and export blocks for queries and reports.
 * Nothing here stores a result, so each read calls GetValue again, and no call order is needed
 * among the properties.
 */
using System.Web;

using TelriDor.Web.Caches;


namespace TelriDor.Web.Config
{
    public static partial class LimitSetting
    {
        #region 进货管理
                
        #region 联营结算装载清单
        
        /// <summary>
		/// LIMIT_COMMISSION_BUY_GATHERING_LOAD
		/// 联营结算装载清单
		/// </summary>
		public static bool LIMIT_COMMISSION_BUY_GATHERING_LOAD
        {
            // First of the three load-list flags; the commission settlement bill's print, export,
            // import, modify, view and delete flags are separate properties further down.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_BUY_GATHERING_LOAD); }
        }

        #endregion

        #region 估价装载清单
        
        /// <summary>
		/// LIMIT_APPRAISAL_LOAD
		/// 估价装载清单
		/// </summary>
		public static bool LIMIT_APPRAISAL_LOAD
        {
            // Load-list flag for appraisal bills; LIMIT_APPRAISAL_BACK_LOAD checks the reversal
            // counterpart through its own OperatorLimit member.
            get { return GetValue(OperatorLimit.LIMIT_APPRAISAL_LOAD); }
        }

        #endregion

        #region 估价冲单装载清单
        
        /// <summary>
		/// LIMIT_APPRAISAL_BACK_LOAD
		/// 估价冲单装载清单
		/// </summary>
		public static bool LIMIT_APPRAISAL_BACK_LOAD
        {
            // Last of the load-list flags; with no setter, its value can change only through
            // whatever GetValue returns for this member.
            get { return GetValue(OperatorLimit.LIMIT_APPRAISAL_BACK_LOAD); }
        }

        #endregion

        #region 采购单打印
        
        /// <summary>
		/// LIMIT_BUY_REQUEST_PRINT
		/// 采购单打印
		/// </summary>
		public static bool LIMIT_BUY_REQUEST_PRINT
        {
            // Opens the print block; it gates printing the purchase request bill, while
            // LIMIT_BUY_REQUEST_SEARCH_PRINT passes a different member for the query result.
            get { return GetValue(OperatorLimit.LIMIT_BUY_REQUEST_PRINT); }
        }

        #endregion

        #region 发盘书打印
        
        /// <summary>
		/// LIMIT_ASK_PRICE_PRINT
		/// 发盘书打印
		/// </summary>
		public static bool LIMIT_ASK_PRICE_PRINT
        {
            // Offer letter print; a false result from GetValue makes this property false, with no
            // other check added here.
            get { return GetValue(OperatorLimit.LIMIT_ASK_PRICE_PRINT); }
        }

        #endregion

        #region 进货单打印
        
        /// <summary>
		/// LIMIT_BUY_ORDER_PRINT
		/// 进货单打印
		/// </summary>
		public static bool LIMIT_BUY_ORDER_PRINT
        {
            // Purchase order print; kept apart from LIMIT_BUY_PRINT, which passes
            // OperatorLimit.LIMIT_BUY_PRINT instead.
            get { return GetValue(OperatorLimit.LIMIT_BUY_ORDER_PRINT); }
        }

        #endregion

        #region 进货打印
        
        /// <summary>
		/// LIMIT_BUY_PRINT
		/// 进货打印
		/// </summary>
		public static bool LIMIT_BUY_PRINT
        {
            // Print flag for purchase bills; anything GetValue throws for this member reaches the
            // caller, since the getter has no try block.
            get { return GetValue(OperatorLimit.LIMIT_BUY_PRINT); }
        }

        #endregion

        #region 退货冲单打印
        
        /// <summary>
		/// LIMIT_BUY_BACK_PRINT
		/// 退货冲单打印
		/// </summary>
		public static bool LIMIT_BUY_BACK_PRINT
        {
            // Return-reversal print flag; the same BUY_BACK stem is reused for the export, import,
            // modify, view and delete flags.
            get { return GetValue(OperatorLimit.LIMIT_BUY_BACK_PRINT); }
        }

        #endregion

        #region 串货打印
        
        /// <summary>
		/// LIMIT_BUY_GOODS_EXCHANGE_PRINT
		/// 串货打印
		/// </summary>
		public static bool LIMIT_BUY_GOODS_EXCHANGE_PRINT
        {
            // Goods exchange print; the BUY_GOODS_EXCHANGE stem appears here in the print, export,
            // modify, view and delete blocks.
            get { return GetValue(OperatorLimit.LIMIT_BUY_GOODS_EXCHANGE_PRINT); }
        }

        #endregion

        #region GiveMe系统打印
        
        /// <summary>
		/// LIMIT_GIVEME_PRINT
		/// GiveMe系统打印
		/// </summary>
		public static bool LIMIT_GIVEME_PRINT
        {
            // Print flag for the LIMIT_GIVEME bills; the GIVEME stem appears in the same five
            // action blocks as the goods exchange flags.
            get { return GetValue(OperatorLimit.LIMIT_GIVEME_PRINT); }
        }

        #endregion

        #region 联营送货打印
        
        /// <summary>
		/// LIMIT_COMMISSION_BUY_SEND_PRINT
		/// 联营送货打印
		/// </summary>
		public static bool LIMIT_COMMISSION_BUY_SEND_PRINT
        {
            // Commission delivery print; the commission return, price-change and settlement print
            // flags after it differ only in the stem passed to OperatorLimit.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_BUY_SEND_PRINT); }
        }

        #endregion

        #region 联营退货打印
        
        /// <summary>
		/// LIMIT_COMMISSION_BUY_BACK_PRINT
		/// 联营退货打印
		/// </summary>
		public static bool LIMIT_COMMISSION_BUY_BACK_PRINT
        {
            // Commission return print; renaming this property does not rename the OperatorLimit
            // member, so both names must change together to stay matched.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_BUY_BACK_PRINT); }
        }

        #endregion

        #region 联营改价打印
        
        /// <summary>
		/// LIMIT_COMMISSION_BUY_CHANGE_PRICE_PRINT
		/// 联营改价打印
		/// </summary>
		public static bool LIMIT_COMMISSION_BUY_CHANGE_PRICE_PRINT
        {
            // Commission price-change print; GetValue receives
            // OperatorLimit.LIMIT_COMMISSION_BUY_CHANGE_PRICE_PRINT and its bool comes back
            // unaltered.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_BUY_CHANGE_PRICE_PRINT); }
        }

        #endregion

        #region 联营结算打印
        
        /// <summary>
		/// LIMIT_COMMISSION_BUY_GATHERING_PRINT
		/// 联营结算打印
		/// </summary>
		public static bool LIMIT_COMMISSION_BUY_GATHERING_PRINT
        {
            // Commission settlement print; the same bill's load list is gated by
            // LIMIT_COMMISSION_BUY_GATHERING_LOAD at the top of the region.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_BUY_GATHERING_PRINT); }
        }

        #endregion

        #region 估价打印
        
        /// <summary>
		/// LIMIT_APPRAISAL_PRINT
		/// 估价打印
		/// </summary>
		public static bool LIMIT_APPRAISAL_PRINT
        {
            // Appraisal print; the appraisal report print is the separate
            // LIMIT_APPRASIAL_STATISTICS_PRINT, written as its OperatorLimit member is.
            get { return GetValue(OperatorLimit.LIMIT_APPRAISAL_PRINT); }
        }

        #endregion

        #region 估价退货打印
        
        /// <summary>
		/// LIMIT_APPRAISAL_BACK_PRINT
		/// 估价退货打印
		/// </summary>
		public static bool LIMIT_APPRAISAL_BACK_PRINT
        {
            // Closes the print block; the export block that follows lists the same thirteen bill
            // types in the same order.
            get { return GetValue(OperatorLimit.LIMIT_APPRAISAL_BACK_PRINT); }
        }

        #endregion

        #region 采购单导出
        
        /// <summary>
		/// LIMIT_BUY_REQUEST_EXPORT
		/// 采购单导出
		/// </summary>
		public static bool LIMIT_BUY_REQUEST_EXPORT
        {
            // Purchase request export; the query-result export is LIMIT_BUY_REQUEST_SEARCH_EXPORT,
            // which passes a separate member.
            get { return GetValue(OperatorLimit.LIMIT_BUY_REQUEST_EXPORT); }
        }

        #endregion

        #region 发盘书导出
        
        /// <summary>
		/// LIMIT_ASK_PRICE_EXPORT
		/// 发盘书导出
		/// </summary>
		public static bool LIMIT_ASK_PRICE_EXPORT
        {
            // Offer letter export; it passes its own OperatorLimit member, so print and export for
            // this bill are looked up independently.
            get { return GetValue(OperatorLimit.LIMIT_ASK_PRICE_EXPORT); }
        }

        #endregion

        #region 进货单导出
        
        /// <summary>
		/// LIMIT_BUY_ORDER_EXPORT
		/// 进货单导出
		/// </summary>
		public static bool LIMIT_BUY_ORDER_EXPORT
        {
            // Purchase order export flag; importing the same bill type is checked by
            // LIMIT_BUY_ORDER_IMPORT.
            get { return GetValue(OperatorLimit.LIMIT_BUY_ORDER_EXPORT); }
        }

        #endregion

        #region 进货导出
        
        /// <summary>
		/// LIMIT_BUY_EXPORT
		/// 进货导出
		/// </summary>
		public static bool LIMIT_BUY_EXPORT
        {
            // Export for purchase bills; the getter runs on each access because the result is not
            // kept in a field.
            get { return GetValue(OperatorLimit.LIMIT_BUY_EXPORT); }
        }

        #endregion

        #region 退货冲单导出
        
        /// <summary>
		/// LIMIT_BUY_BACK_EXPORT
		/// 退货冲单导出
		/// </summary>
		public static bool LIMIT_BUY_BACK_EXPORT
        {
            // Return-reversal export; the property has only a getter, so assigning to it does not
            // compile.
            get { return GetValue(OperatorLimit.LIMIT_BUY_BACK_EXPORT); }
        }

        #endregion

        #region 串货导出
        
        /// <summary>
		/// LIMIT_BUY_GOODS_EXCHANGE_EXPORT
		/// 串货导出
		/// </summary>
		public static bool LIMIT_BUY_GOODS_EXCHANGE_EXPORT
        {
            // Goods exchange export; the BUY_GOODS_EXCHANGE stem is shared with its print, modify,
            // view and delete flags.
            get { return GetValue(OperatorLimit.LIMIT_BUY_GOODS_EXCHANGE_EXPORT); }
        }

        #endregion

        #region GiveMe系统导出
        
        /// <summary>
		/// LIMIT_GIVEME_EXPORT
		/// GiveMe系统导出
		/// </summary>
		public static bool LIMIT_GIVEME_EXPORT
        {
            // LIMIT_GIVEME export flag; it is read like the others, by passing the same-named
            // OperatorLimit member to GetValue.
            get { return GetValue(OperatorLimit.LIMIT_GIVEME_EXPORT); }
        }

        #endregion

        #region 联营送货导出
        
        /// <summary>
		/// LIMIT_COMMISSION_BUY_SEND_EXPORT
		/// 联营送货导出
		/// </summary>
		public static bool LIMIT_COMMISSION_BUY_SEND_EXPORT
        {
            // Commission delivery export; the delivery statistics export is the separate
            // LIMIT_COMMISSION_SB_STAT_EXPORT.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_BUY_SEND_EXPORT); }
        }

        #endregion

        #region 联营退货导出
        
        /// <summary>
		/// LIMIT_COMMISSION_BUY_BACK_EXPORT
		/// 联营退货导出
		/// </summary>
		public static bool LIMIT_COMMISSION_BUY_BACK_EXPORT
        {
            // Commission return export; the return statistics export is
            // LIMIT_COMMISSION_SK_STAT_EXPORT, read through another member.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_BUY_BACK_EXPORT); }
        }

        #endregion

        #region 联营改价导出
        
        /// <summary>
		/// LIMIT_COMMISSION_BUY_CHANGE_PRICE_EXPORT
		/// 联营改价导出
		/// </summary>
		public static bool LIMIT_COMMISSION_BUY_CHANGE_PRICE_EXPORT
        {
            // Commission price-change export; GetValue alone decides the result, with no fallback
            // to the matching print flag.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_BUY_CHANGE_PRICE_EXPORT); }
        }

        #endregion

        #region 联营结算导出
        
        /// <summary>
		/// LIMIT_COMMISSION_BUY_GATHERING_EXPORT
		/// 联营结算导出
		/// </summary>
		public static bool LIMIT_COMMISSION_BUY_GATHERING_EXPORT
        {
            // Commission settlement export; the settlement statistics export is
            // LIMIT_COMMISSION_SJ_STAT_EXPORT.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_BUY_GATHERING_EXPORT); }
        }

        #endregion

        #region 估价导出
        
        /// <summary>
		/// LIMIT_APPRAISAL_EXPORT
		/// 估价导出
		/// </summary>
		public static bool LIMIT_APPRAISAL_EXPORT
        {
            // Appraisal export; the appraisal bill has load, print, export, import, modify, view
            // and delete flags in this region.
            get { return GetValue(OperatorLimit.LIMIT_APPRAISAL_EXPORT); }
        }

        #endregion

        #region 估价退货导出
        
        /// <summary>
		/// LIMIT_APPRAISAL_BACK_EXPORT
		/// 估价退货导出
		/// </summary>
		public static bool LIMIT_APPRAISAL_BACK_EXPORT
        {
            // Ends the export block; its thirteen flags line up one to one with the thirteen print
            // flags by bill type.
            get { return GetValue(OperatorLimit.LIMIT_APPRAISAL_BACK_EXPORT); }
        }

        #endregion

        #region 进货单导入
        
        /// <summary>
		/// LIMIT_BUY_ORDER_IMPORT
		/// 进货单导入
		/// </summary>
		public static bool LIMIT_BUY_ORDER_IMPORT
        {
            // Opens the import block, which covers purchase order, purchase, return reversal, the
            // four commission bills and both appraisal bills.
            get { return GetValue(OperatorLimit.LIMIT_BUY_ORDER_IMPORT); }
        }

        #endregion

        #region 进货导入
        
        /// <summary>
		/// LIMIT_BUY_IMPORT
		/// 进货导入
		/// </summary>
		public static bool LIMIT_BUY_IMPORT
        {
            // Import flag for purchase bills; checked independently of LIMIT_BUY_ORDER_IMPORT just
            // above it.
            get { return GetValue(OperatorLimit.LIMIT_BUY_IMPORT); }
        }

        #endregion

        #region 退货冲单导入
        
        /// <summary>
		/// LIMIT_BUY_BACK_IMPORT
		/// 退货冲单导入
		/// </summary>
		public static bool LIMIT_BUY_BACK_IMPORT
        {
            // Return-reversal import; GetValue is given OperatorLimit.LIMIT_BUY_BACK_IMPORT and
            // the getter returns that bool.
            get { return GetValue(OperatorLimit.LIMIT_BUY_BACK_IMPORT); }
        }

        #endregion

        #region 联营送货导入
        
        /// <summary>
		/// LIMIT_COMMISSION_BUY_SEND_IMPORT
		/// 联营送货导入
		/// </summary>
		public static bool LIMIT_COMMISSION_BUY_SEND_IMPORT
        {
            // Commission delivery import; the commission bills take the same send, return,
            // price-change, settlement order here as in the print block.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_BUY_SEND_IMPORT); }
        }

        #endregion

        #region 联营退货导入
        
        /// <summary>
		/// LIMIT_COMMISSION_BUY_BACK_IMPORT
		/// 联营退货导入
		/// </summary>
		public static bool LIMIT_COMMISSION_BUY_BACK_IMPORT
        {
            // Commission return import; the getter keeps no copy, so the next read returns
            // whatever GetValue returns at that time.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_BUY_BACK_IMPORT); }
        }

        #endregion

        #region 联营改价导入
        
        /// <summary>
		/// LIMIT_COMMISSION_BUY_CHANGE_PRICE_IMPORT
		/// 联营改价导入
		/// </summary>
		public static bool LIMIT_COMMISSION_BUY_CHANGE_PRICE_IMPORT
        {
            // Commission price-change import; property and OperatorLimit member share one name,
            // the convention followed by every getter in this region.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_BUY_CHANGE_PRICE_IMPORT); }
        }

        #endregion

        #region 联营结算导入
        
        /// <summary>
		/// LIMIT_COMMISSION_BUY_GATHERING_IMPORT
		/// 联营结算导入
		/// </summary>
		public static bool LIMIT_COMMISSION_BUY_GATHERING_IMPORT
        {
            // Commission settlement import; the settlement load list is checked through
            // LIMIT_COMMISSION_BUY_GATHERING_LOAD instead.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_BUY_GATHERING_IMPORT); }
        }

        #endregion

        #region 估价导入
        
        /// <summary>
		/// LIMIT_APPRAISAL_IMPORT
		/// 估价导入
		/// </summary>
		public static bool LIMIT_APPRAISAL_IMPORT
        {
            // Appraisal import; the reversal import follows as LIMIT_APPRAISAL_BACK_IMPORT with
            // its own member.
            get { return GetValue(OperatorLimit.LIMIT_APPRAISAL_IMPORT); }
        }

        #endregion

        #region 估价冲单导入
        
        /// <summary>
		/// LIMIT_APPRAISAL_BACK_IMPORT
		/// 估价冲单导入
		/// </summary>
		public static bool LIMIT_APPRAISAL_BACK_IMPORT
        {
            // Last import flag; the modify block that follows returns to the thirteen bill types
            // of the print and export blocks.
            get { return GetValue(OperatorLimit.LIMIT_APPRAISAL_BACK_IMPORT); }
        }

        #endregion

        #region 采购单修改
        
        /// <summary>
		/// LIMIT_BUY_REQUEST_MODIFY
		/// 采购单修改
		/// </summary>
		public static bool LIMIT_BUY_REQUEST_MODIFY
        {
            // Purchase request modify; it passes a member separate from the view and delete flags
            // for the same bill.
            get { return GetValue(OperatorLimit.LIMIT_BUY_REQUEST_MODIFY); }
        }

        #endregion

        #region 发盘书修改
        
        /// <summary>
		/// LIMIT_ASK_PRICE_MODIFY
		/// 发盘书修改
		/// </summary>
		public static bool LIMIT_ASK_PRICE_MODIFY
        {
            // Offer letter modify; in a test such as if (LimitSetting.LIMIT_ASK_PRICE_MODIFY) the
            // branch runs only when GetValue returns true for
            // OperatorLimit.LIMIT_ASK_PRICE_MODIFY.
            get { return GetValue(OperatorLimit.LIMIT_ASK_PRICE_MODIFY); }
        }

        #endregion

        #region 进货单修改
        
        /// <summary>
		/// LIMIT_BUY_ORDER_MODIFY
		/// 进货单修改
		/// </summary>
		public static bool LIMIT_BUY_ORDER_MODIFY
        {
            // Purchase order modify; LIMIT_BUY_ORDER_VIEW and LIMIT_BUY_ORDER_DELETE are looked up
            // with their own members.
            get { return GetValue(OperatorLimit.LIMIT_BUY_ORDER_MODIFY); }
        }

        #endregion

        #region 进货修改
        
        /// <summary>
		/// LIMIT_BUY_MODIFY
		/// 进货修改
		/// </summary>
		public static bool LIMIT_BUY_MODIFY
        {
            // Modify flag for purchase bills; nothing here ties it to LIMIT_BUY_VIEW, so any such
            // dependency rests with GetValue or the caller.
            get { return GetValue(OperatorLimit.LIMIT_BUY_MODIFY); }
        }

        #endregion

        #region 退货冲单修改
        
        /// <summary>
		/// LIMIT_BUY_BACK_MODIFY
		/// 退货冲单修改
		/// </summary>
		public static bool LIMIT_BUY_BACK_MODIFY
        {
            // Return-reversal modify; being static, it is read without a LimitSetting instance,
            // and the static class cannot have one.
            get { return GetValue(OperatorLimit.LIMIT_BUY_BACK_MODIFY); }
        }

        #endregion

        #region 串货修改
        
        /// <summary>
		/// LIMIT_BUY_GOODS_EXCHANGE_MODIFY
		/// 串货修改
		/// </summary>
		public static bool LIMIT_BUY_GOODS_EXCHANGE_MODIFY
        {
            // Goods exchange modify; the getter forwards
            // OperatorLimit.LIMIT_BUY_GOODS_EXCHANGE_MODIFY to GetValue unchanged.
            get { return GetValue(OperatorLimit.LIMIT_BUY_GOODS_EXCHANGE_MODIFY); }
        }

        #endregion

        #region GiveMe系统修改
        
        /// <summary>
		/// LIMIT_GIVEME_MODIFY
		/// GiveMe系统修改
		/// </summary>
		public static bool LIMIT_GIVEME_MODIFY
        {
            // LIMIT_GIVEME modify; a new action for these bills in this pattern needs both an
            // OperatorLimit member and a matching property here.
            get { return GetValue(OperatorLimit.LIMIT_GIVEME_MODIFY); }
        }

        #endregion

        #region 联营送货修改
        
        /// <summary>
		/// LIMIT_COMMISSION_BUY_SEND_MODIFY
		/// 联营送货修改
		/// </summary>
		public static bool LIMIT_COMMISSION_BUY_SEND_MODIFY
        {
            // Commission delivery modify; like its siblings it wraps a single GetValue call and
            // adds no logic of its own.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_BUY_SEND_MODIFY); }
        }

        #endregion

        #region 联营退货修改
        
        /// <summary>
		/// LIMIT_COMMISSION_BUY_BACK_MODIFY
		/// 联营退货修改
		/// </summary>
		public static bool LIMIT_COMMISSION_BUY_BACK_MODIFY
        {
            // Commission return modify; the result comes from GetValue with the same-named
            // OperatorLimit member.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_BUY_BACK_MODIFY); }
        }

        #endregion

        #region 联营改价修改
        
        /// <summary>
		/// LIMIT_COMMISSION_BUY_CHANGE_PRICE_MODIFY
		/// 联营改价修改
		/// </summary>
		public static bool LIMIT_COMMISSION_BUY_CHANGE_PRICE_MODIFY
        {
            // Commission price-change modify; print, export, import, view and delete for this bill
            // are separate properties in other blocks.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_BUY_CHANGE_PRICE_MODIFY); }
        }

        #endregion

        #region 联营结算修改
        
        /// <summary>
		/// LIMIT_COMMISSION_BUY_GATHERING_MODIFY
		/// 联营结算修改
		/// </summary>
		public static bool LIMIT_COMMISSION_BUY_GATHERING_MODIFY
        {
            // Commission settlement modify; among the commission bills, only this one also carries
            // a load-list flag.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_BUY_GATHERING_MODIFY); }
        }

        #endregion

        #region 估价修改
        
        /// <summary>
		/// LIMIT_APPRAISAL_MODIFY
		/// 估价修改
		/// </summary>
		public static bool LIMIT_APPRAISAL_MODIFY
        {
            // Appraisal modify; reading it twice calls GetValue twice, since nothing is stored
            // between reads.
            get { return GetValue(OperatorLimit.LIMIT_APPRAISAL_MODIFY); }
        }

        #endregion

        #region 估价退货修改
        
        /// <summary>
		/// LIMIT_APPRAISAL_BACK_MODIFY
		/// 估价退货修改
		/// </summary>
		public static bool LIMIT_APPRAISAL_BACK_MODIFY
        {
            // Ends the modify block; the view block repeats the same thirteen bill types in the
            // same order.
            get { return GetValue(OperatorLimit.LIMIT_APPRAISAL_BACK_MODIFY); }
        }

        #endregion

        #region 采购单查看
        
        /// <summary>
		/// LIMIT_BUY_REQUEST_VIEW
		/// 采购单查看
		/// </summary>
		public static bool LIMIT_BUY_REQUEST_VIEW
        {
            // Purchase request view; distinct from LIMIT_BUY_REQUEST_SEARCH, which passes the
            // query member instead.
            get { return GetValue(OperatorLimit.LIMIT_BUY_REQUEST_VIEW); }
        }

        #endregion

        #region 发盘书查看
        
        /// <summary>
		/// LIMIT_ASK_PRICE_VIEW
		/// 发盘书查看
		/// </summary>
		public static bool LIMIT_ASK_PRICE_VIEW
        {
            // Offer letter view; its query counterpart is LIMIT_ASK_PRICE_SEARCH further down.
            get { return GetValue(OperatorLimit.LIMIT_ASK_PRICE_VIEW); }
        }

        #endregion

        #region 进货单查看
        
        /// <summary>
		/// LIMIT_BUY_ORDER_VIEW
		/// 进货单查看
		/// </summary>
		public static bool LIMIT_BUY_ORDER_VIEW
        {
            // Purchase order view; its query counterpart is LIMIT_BUY_ORDER_SEARCH.
            get { return GetValue(OperatorLimit.LIMIT_BUY_ORDER_VIEW); }
        }

        #endregion

        #region 进货查看
        
        /// <summary>
		/// LIMIT_BUY_VIEW
		/// 进货查看
		/// </summary>
		public static bool LIMIT_BUY_VIEW
        {
            // View flag for purchase bills; returns GetValue's bool for
            // OperatorLimit.LIMIT_BUY_VIEW.
            get { return GetValue(OperatorLimit.LIMIT_BUY_VIEW); }
        }

        #endregion

        #region 退货冲单查看
        
        /// <summary>
		/// LIMIT_BUY_BACK_VIEW
		/// 退货冲单查看
		/// </summary>
		public static bool LIMIT_BUY_BACK_VIEW
        {
            // Return-reversal view; the BUY_BACK stem appears in each of the six per-bill action
            // blocks from print to delete.
            get { return GetValue(OperatorLimit.LIMIT_BUY_BACK_VIEW); }
        }

        #endregion

        #region 串货查看
        
        /// <summary>
		/// LIMIT_BUY_GOODS_EXCHANGE_VIEW
		/// 串货查看
		/// </summary>
		public static bool LIMIT_BUY_GOODS_EXCHANGE_VIEW
        {
            // Goods exchange view; the getter adds no condition of its own around GetValue.
            get { return GetValue(OperatorLimit.LIMIT_BUY_GOODS_EXCHANGE_VIEW); }
        }

        #endregion

        #region GiveMe系统查看
        
        /// <summary>
		/// LIMIT_GIVEME_VIEW
		/// GiveMe系统查看
		/// </summary>
		public static bool LIMIT_GIVEME_VIEW
        {
            // LIMIT_GIVEME view; the planned and actual delivery reports for these bills use
            // LIMIT_GIVEME_P_SEARCH and LIMIT_GIVEME_B_SEARCH.
            get { return GetValue(OperatorLimit.LIMIT_GIVEME_VIEW); }
        }

        #endregion

        #region 联营送货查看
        
        /// <summary>
		/// LIMIT_COMMISSION_BUY_SEND_VIEW
		/// 联营送货查看
		/// </summary>
		public static bool LIMIT_COMMISSION_BUY_SEND_VIEW
        {
            // Commission delivery view; the delivery report is gated by
            // LIMIT_COMMISSION_SB_STAT_SEARCH instead.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_BUY_SEND_VIEW); }
        }

        #endregion

        #region 联营退货查看
        
        /// <summary>
		/// LIMIT_COMMISSION_BUY_BACK_VIEW
		/// 联营退货查看
		/// </summary>
		public static bool LIMIT_COMMISSION_BUY_BACK_VIEW
        {
            // Commission return view; passes OperatorLimit.LIMIT_COMMISSION_BUY_BACK_VIEW to
            // GetValue.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_BUY_BACK_VIEW); }
        }

        #endregion

        #region 联营改价查看
        
        /// <summary>
		/// LIMIT_COMMISSION_BUY_CHANGE_PRICE_VIEW
		/// 联营改价查看
		/// </summary>
		public static bool LIMIT_COMMISSION_BUY_CHANGE_PRICE_VIEW
        {
            // Commission price-change view; the getter body is a plain call, so it can only return
            // GetValue's result.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_BUY_CHANGE_PRICE_VIEW); }
        }

        #endregion

        #region 联营结算查看
        
        /// <summary>
		/// LIMIT_COMMISSION_BUY_GATHERING_VIEW
		/// 联营结算查看
		/// </summary>
		public static bool LIMIT_COMMISSION_BUY_GATHERING_VIEW
        {
            // Commission settlement view; the settlement statistics query is
            // LIMIT_COMMISSION_SJ_STAT_SEARCH.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_BUY_GATHERING_VIEW); }
        }

        #endregion

        #region 估价查看
        
        /// <summary>
		/// LIMIT_APPRAISAL_VIEW
		/// 估价查看
		/// </summary>
		public static bool LIMIT_APPRAISAL_VIEW
        {
            // Appraisal view; the appraisal statistics query is LIMIT_APPRASIAL_STATISTICS_SEARCH.
            get { return GetValue(OperatorLimit.LIMIT_APPRAISAL_VIEW); }
        }

        #endregion

        #region 估价退货查看
        
        /// <summary>
		/// LIMIT_APPRAISAL_BACK_VIEW
		/// 估价退货查看
		/// </summary>
		public static bool LIMIT_APPRAISAL_BACK_VIEW
        {
            // Ends the view block; the delete block follows with the same thirteen bill types.
            get { return GetValue(OperatorLimit.LIMIT_APPRAISAL_BACK_VIEW); }
        }

        #endregion

        #region 采购单删除
        
        /// <summary>
		/// LIMIT_BUY_REQUEST_DELETE
		/// 采购单删除
		/// </summary>
		public static bool LIMIT_BUY_REQUEST_DELETE
        {
            // Purchase request delete; it passes a member separate from modify, so the two are
            // looked up independently.
            get { return GetValue(OperatorLimit.LIMIT_BUY_REQUEST_DELETE); }
        }

        #endregion

        #region 发盘书删除
        
        /// <summary>
		/// LIMIT_ASK_PRICE_DELETE
		/// 发盘书删除
		/// </summary>
		public static bool LIMIT_ASK_PRICE_DELETE
        {
            // Offer letter delete; the result passes straight from GetValue to the caller.
            get { return GetValue(OperatorLimit.LIMIT_ASK_PRICE_DELETE); }
        }

        #endregion

        #region 进货单删除
        
        /// <summary>
		/// LIMIT_BUY_ORDER_DELETE
		/// 进货单删除
		/// </summary>
		public static bool LIMIT_BUY_ORDER_DELETE
        {
            // Purchase order delete; governed by OperatorLimit.LIMIT_BUY_ORDER_DELETE alone.
            get { return GetValue(OperatorLimit.LIMIT_BUY_ORDER_DELETE); }
        }

        #endregion

        #region 进货删除
        
        /// <summary>
		/// LIMIT_BUY_DELETE
		/// 进货删除
		/// </summary>
		public static bool LIMIT_BUY_DELETE
        {
            // Delete flag for purchase bills; it reads nothing but GetValue's answer for its
            // member.
            get { return GetValue(OperatorLimit.LIMIT_BUY_DELETE); }
        }

        #endregion

        #region 退货冲单删除
        
        /// <summary>
		/// LIMIT_BUY_BACK_DELETE
		/// 退货冲单删除
		/// </summary>
		public static bool LIMIT_BUY_BACK_DELETE
        {
            // Return-reversal delete; the six BUY_BACK flags each pass a different OperatorLimit
            // member.
            get { return GetValue(OperatorLimit.LIMIT_BUY_BACK_DELETE); }
        }

        #endregion

        #region 串货删除
        
        /// <summary>
		/// LIMIT_BUY_GOODS_EXCHANGE_DELETE
		/// 串货删除
		/// </summary>
		public static bool LIMIT_BUY_GOODS_EXCHANGE_DELETE
        {
            // Goods exchange delete; it follows the same getter-only pattern as the rest of the
            // region.
            get { return GetValue(OperatorLimit.LIMIT_BUY_GOODS_EXCHANGE_DELETE); }
        }

        #endregion

        #region GiveMe系统删除
        
        /// <summary>
		/// LIMIT_GIVEME_DELETE
		/// GiveMe系统删除
		/// </summary>
		public static bool LIMIT_GIVEME_DELETE
        {
            // LIMIT_GIVEME delete; five flags in the per-bill action blocks use the GIVEME stem.
            get { return GetValue(OperatorLimit.LIMIT_GIVEME_DELETE); }
        }

        #endregion

        #region 联营送货删除
        
        /// <summary>
		/// LIMIT_COMMISSION_BUY_SEND_DELETE
		/// 联营送货删除
		/// </summary>
		public static bool LIMIT_COMMISSION_BUY_SEND_DELETE
        {
            // Commission delivery delete; the commission bills take the send, return,
            // price-change, settlement order in each block from print to delete.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_BUY_SEND_DELETE); }
        }

        #endregion

        #region 联营退货删除
        
        /// <summary>
		/// LIMIT_COMMISSION_BUY_BACK_DELETE
		/// 联营退货删除
		/// </summary>
		public static bool LIMIT_COMMISSION_BUY_BACK_DELETE
        {
            // Commission return delete; GetValue is called with
            // OperatorLimit.LIMIT_COMMISSION_BUY_BACK_DELETE.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_BUY_BACK_DELETE); }
        }

        #endregion

        #region 联营改价删除
        
        /// <summary>
		/// LIMIT_COMMISSION_BUY_CHANGE_PRICE_DELETE
		/// 联营改价删除
		/// </summary>
		public static bool LIMIT_COMMISSION_BUY_CHANGE_PRICE_DELETE
        {
            // Commission price-change delete; the getter does nothing beyond the GetValue call.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_BUY_CHANGE_PRICE_DELETE); }
        }

        #endregion

        #region 联营结算删除
        
        /// <summary>
		/// LIMIT_COMMISSION_BUY_GATHERING_DELETE
		/// 联营结算删除
		/// </summary>
		public static bool LIMIT_COMMISSION_BUY_GATHERING_DELETE
        {
            // Commission settlement delete; this completes the seven actions the settlement bill
            // has in this region.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_BUY_GATHERING_DELETE); }
        }

        #endregion

        #region 估价删除
        
        /// <summary>
		/// LIMIT_APPRAISAL_DELETE
		/// 估价删除
		/// </summary>
		public static bool LIMIT_APPRAISAL_DELETE
        {
            // Appraisal delete; the appraisal bill likewise has all seven actions here.
            get { return GetValue(OperatorLimit.LIMIT_APPRAISAL_DELETE); }
        }

        #endregion

        #region 估价退货删除
        
        /// <summary>
		/// LIMIT_APPRAISAL_BACK_DELETE
		/// 估价退货删除
		/// </summary>
		public static bool LIMIT_APPRAISAL_BACK_DELETE
        {
            // Ends the per-bill actions; from here on the flags gate queries and reports in
            // search, print and export blocks.
            get { return GetValue(OperatorLimit.LIMIT_APPRAISAL_BACK_DELETE); }
        }

        #endregion

        #region 商品需求查询
        
        /// <summary>
		/// LIMIT_STOCKPTYPEBUY_SEARCH
		/// 商品需求查询
		/// </summary>
		public static bool LIMIT_STOCKPTYPEBUY_SEARCH
        {
            // Opens the query block with the goods demand query; its print and export flags are
            // LIMIT_STOCKPTYPEBUY_PRINT and LIMIT_STOCKPTYPEBUY_EXPORT.
            get { return GetValue(OperatorLimit.LIMIT_STOCKPTYPEBUY_SEARCH); }
        }

        #endregion

        #region 采购单查询
        
        /// <summary>
		/// LIMIT_BUY_REQUEST_SEARCH
		/// 采购单查询
		/// </summary>
		public static bool LIMIT_BUY_REQUEST_SEARCH
        {
            // Purchase request query; it passes a different member from LIMIT_BUY_REQUEST_VIEW, so
            // query and view are checked separately.
            get { return GetValue(OperatorLimit.LIMIT_BUY_REQUEST_SEARCH); }
        }

        #endregion

        #region 采购计划查询
        
        /// <summary>
		/// LIMIT_BUYREQUESTBILL_PLAN_SEARCH
		/// 采购计划查询
		/// </summary>
		public static bool LIMIT_BUYREQUESTBILL_PLAN_SEARCH
        {
            // Purchase plan query; the three BUYREQUESTBILL flags here cover plan, requirement
            // bill and requirement bill statistics.
            get { return GetValue(OperatorLimit.LIMIT_BUYREQUESTBILL_PLAN_SEARCH); }
        }

        #endregion

        #region 采购需求单查询
        
        /// <summary>
		/// LIMIT_BUYREQUESTBILL_REQUESTBILL_SEARCH
		/// 采购需求单查询
		/// </summary>
		public static bool LIMIT_BUYREQUESTBILL_REQUESTBILL_SEARCH
        {
            // Purchase requirement bill query; its print and export flags swap SEARCH for PRINT
            // and EXPORT on the same stem.
            get { return GetValue(OperatorLimit.LIMIT_BUYREQUESTBILL_REQUESTBILL_SEARCH); }
        }

        #endregion

        #region 采购需求单统计查询
        
        /// <summary>
		/// LIMIT_BUYREQUESTBILL_STATE_SEARCH
		/// 采购需求单统计查询
		/// </summary>
		public static bool LIMIT_BUYREQUESTBILL_STATE_SEARCH
        {
            // Requirement bill statistics query; the STATE stem is kept as is in the print and
            // export flags.
            get { return GetValue(OperatorLimit.LIMIT_BUYREQUESTBILL_STATE_SEARCH); }
        }

        #endregion

        #region 发盘书查询
        
        /// <summary>
		/// LIMIT_ASK_PRICE_SEARCH
		/// 发盘书查询
		/// </summary>
		public static bool LIMIT_ASK_PRICE_SEARCH
        {
            // Offer letter query; its print flag is LIMIT_ASK_PRICE_SEARCH_PRINT, not
            // LIMIT_ASK_PRICE_PRINT.
            get { return GetValue(OperatorLimit.LIMIT_ASK_PRICE_SEARCH); }
        }

        #endregion

        #region 进货单查询
        
        /// <summary>
		/// LIMIT_BUY_ORDER_SEARCH
		/// 进货单查询
		/// </summary>
		public static bool LIMIT_BUY_ORDER_SEARCH
        {
            // Purchase order query; LIMIT_BUY_ORDER_SEARCH_PRINT and LIMIT_BUY_ORDER_SEARCH_EXPORT
            // cover output of its results.
            get { return GetValue(OperatorLimit.LIMIT_BUY_ORDER_SEARCH); }
        }

        #endregion

        #region 单据综合信息
        
        /// <summary>
		/// LIMIT_BUYORDER_SUMINFO_SEARCH
		/// 单据综合信息
		/// </summary>
		public static bool LIMIT_BUYORDER_SUMINFO_SEARCH
        {
            // Bill summary query; its print and export flags drop SEARCH from the BUYORDER_SUMINFO
            // stem.
            get { return GetValue(OperatorLimit.LIMIT_BUYORDER_SUMINFO_SEARCH); }
        }

        #endregion

        #region 单据明细信息
        
        /// <summary>
		/// LIMIT_BUYORDER_MXINFO_SEARCH
		/// 单据明细信息
		/// </summary>
		public static bool LIMIT_BUYORDER_MXINFO_SEARCH
        {
            // Bill detail query; paired with LIMIT_BUYORDER_SUMINFO_SEARCH above and passed to
            // GetValue the same way.
            get { return GetValue(OperatorLimit.LIMIT_BUYORDER_MXINFO_SEARCH); }
        }

        #endregion

        #region 联营送货统计
        
        /// <summary>
		/// LIMIT_COMMISSION_SB_STAT_SEARCH
		/// 联营送货统计
		/// </summary>
		public static bool LIMIT_COMMISSION_SB_STAT_SEARCH
        {
            // Commission delivery statistics query; the four COMMISSION STAT flags that start here
            // share one naming pattern.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SB_STAT_SEARCH); }
        }

        #endregion

        #region 联营退货统计
        
        /// <summary>
		/// LIMIT_COMMISSION_SK_STAT_SEARCH
		/// 联营退货统计
		/// </summary>
		public static bool LIMIT_COMMISSION_SK_STAT_SEARCH
        {
            // Commission return statistics query; GetValue gets
            // OperatorLimit.LIMIT_COMMISSION_SK_STAT_SEARCH.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SK_STAT_SEARCH); }
        }

        #endregion

        #region 联营结算统计
        
        /// <summary>
		/// LIMIT_COMMISSION_SJ_STAT_SEARCH
		/// 联营结算统计
		/// </summary>
		public static bool LIMIT_COMMISSION_SJ_STAT_SEARCH
        {
            // Commission settlement statistics query; returns the bool GetValue yields for its
            // member.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SJ_STAT_SEARCH); }
        }

        #endregion

        #region 联营毛利统计
        
        /// <summary>
		/// LIMIT_COMMISSION_SGP_STAT_SEARCH
		/// 联营毛利统计
		/// </summary>
		public static bool LIMIT_COMMISSION_SGP_STAT_SEARCH
        {
            // Commission gross profit statistics query; last of the four commission statistics
            // flags in this block.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SGP_STAT_SEARCH); }
        }

        #endregion

        #region 进货统计查询
        
        /// <summary>
		/// LIMIT_BUY_REPORT_SEARCH
		/// 进货统计查询
		/// </summary>
		public static bool LIMIT_BUY_REPORT_SEARCH
        {
            // Purchase statistics query; its print and export flags use the same BUY_REPORT stem.
            get { return GetValue(OperatorLimit.LIMIT_BUY_REPORT_SEARCH); }
        }

        #endregion

        #region 商品进货统计
        
        /// <summary>
		/// LIMIT_GOODS_BUY_STAT_SEARCH
		/// 商品进货统计
		/// </summary>
		public static bool LIMIT_GOODS_BUY_STAT_SEARCH
        {
            // Goods purchase statistics query; it is separate from the supplier and department
            // reports that follow.
            get { return GetValue(OperatorLimit.LIMIT_GOODS_BUY_STAT_SEARCH); }
        }

        #endregion

        #region 供应商进货统计
        
        /// <summary>
		/// LIMIT_SUPPLY_BUY_STAT_SEARCH
		/// 供应商进货统计
		/// </summary>
		public static bool LIMIT_SUPPLY_BUY_STAT_SEARCH
        {
            // Supplier purchase statistics query; this uses the SUPPLY stem while later supplier
            // flags use BTYPE, so search for both when tracing supplier permissions.
            get { return GetValue(OperatorLimit.LIMIT_SUPPLY_BUY_STAT_SEARCH); }
        }

        #endregion

        #region 部门进货统计
        
        /// <summary>
		/// LIMIT_DEPARTMENT_BUY_SEARCH
		/// 部门进货统计
		/// </summary>
		public static bool LIMIT_DEPARTMENT_BUY_SEARCH
        {
            // Department purchase statistics query; its print and export flags drop SEARCH from
            // the name.
            get { return GetValue(OperatorLimit.LIMIT_DEPARTMENT_BUY_SEARCH); }
        }

        #endregion

        #region 计划发货统计
        
        /// <summary>
		/// LIMIT_GIVEME_P_SEARCH
		/// 计划发货统计
		/// </summary>
		public static bool LIMIT_GIVEME_P_SEARCH
        {
            // Planned delivery statistics query; the P and B flags for GIVEME sit side by side in
            // each query block.
            get { return GetValue(OperatorLimit.LIMIT_GIVEME_P_SEARCH); }
        }

        #endregion

        #region 实际发货统计
        
        /// <summary>
		/// LIMIT_GIVEME_B_SEARCH
		/// 实际发货统计
		/// </summary>
		public static bool LIMIT_GIVEME_B_SEARCH
        {
            // Actual delivery statistics query; GetValue receives
            // OperatorLimit.LIMIT_GIVEME_B_SEARCH.
            get { return GetValue(OperatorLimit.LIMIT_GIVEME_B_SEARCH); }
        }

        #endregion

        #region 按商品进货月份分析
        
        /// <summary>
		/// LIMIT_BUY_PTYPEMONTH_ANALYZE_SEARCH
		/// 按商品进货月份分析
		/// </summary>
		public static bool LIMIT_BUY_PTYPEMONTH_ANALYZE_SEARCH
        {
            // Monthly purchase analysis by goods; paired with the by-supplier BTYPEMONTH flag
            // below.
            get { return GetValue(OperatorLimit.LIMIT_BUY_PTYPEMONTH_ANALYZE_SEARCH); }
        }

        #endregion

        #region 按供应商进货月份分析
        
        /// <summary>
		/// LIMIT_BUY_BTYPEMONTH_ANALYZE_SEARCH
		/// 按供应商进货月份分析
		/// </summary>
		public static bool LIMIT_BUY_BTYPEMONTH_ANALYZE_SEARCH
        {
            // Monthly purchase analysis by supplier; read the same way as the by-goods flag above.
            get { return GetValue(OperatorLimit.LIMIT_BUY_BTYPEMONTH_ANALYZE_SEARCH); }
        }

        #endregion

        #region 进货预警查询
        
        /// <summary>
		/// LIMIT_BUY_ORDER_ALERM_SEARCH
		/// 进货预警查询
		/// </summary>
		public static bool LIMIT_BUY_ORDER_ALERM_SEARCH
        {
            // Purchase alert query; the OperatorLimit member is referenced as
            // LIMIT_BUY_ORDER_ALERM_SEARCH, so a rename must change both names.
            get { return GetValue(OperatorLimit.LIMIT_BUY_ORDER_ALERM_SEARCH); }
        }

        #endregion

        #region 供应商进货排序统计
        
        /// <summary>
		/// LIMIT_BTYPE_BUY_SORT_SEARCH
		/// 供应商进货排序统计
		/// </summary>
		public static bool LIMIT_BTYPE_BUY_SORT_SEARCH
        {
            // Supplier purchase ranking query; the result passes unchanged from GetValue.
            get { return GetValue(OperatorLimit.LIMIT_BTYPE_BUY_SORT_SEARCH); }
        }

        #endregion

        #region 供应商销售分析
        
        /// <summary>
		/// LIMIT_BTYPESALEANSI_SEARCH
		/// 供应商销售分析
		/// </summary>
		public static bool LIMIT_BTYPESALEANSI_SEARCH
        {
            // Supplier sales analysis query; BTYPESALEANSI is used as written in all three of its
            // flags.
            get { return GetValue(OperatorLimit.LIMIT_BTYPESALEANSI_SEARCH); }
        }

        #endregion

        #region 进退分布统计(商品)
        
        /// <summary>
		/// LIMIT_PTYPE_BUYBACK_SEARCH
		/// 进退分布统计(商品)
		/// </summary>
		public static bool LIMIT_PTYPE_BUYBACK_SEARCH
        {
            // Purchase and return distribution by goods; the PTYPE and BTYPE BUYBACK flags split
            // this report by goods and by supplier.
            get { return GetValue(OperatorLimit.LIMIT_PTYPE_BUYBACK_SEARCH); }
        }

        #endregion

        #region 进退分布统计(供应商)
        
        /// <summary>
		/// LIMIT_BTYPE_BUYBACK_SEARCH
		/// 进退分布统计(供应商)
		/// </summary>
		public static bool LIMIT_BTYPE_BUYBACK_SEARCH
        {
            // Purchase and return distribution by supplier; GetValue receives
            // OperatorLimit.LIMIT_BTYPE_BUYBACK_SEARCH.
            get { return GetValue(OperatorLimit.LIMIT_BTYPE_BUYBACK_SEARCH); }
        }

        #endregion

        #region 商品进货分析
        
        /// <summary>
		/// LIMIT_SINGLE_PTYPE_BUY_ANALYZE_SEARCH
		/// 商品进货分析
		/// </summary>
		public static bool LIMIT_SINGLE_PTYPE_BUY_ANALYZE_SEARCH
        {
            // Single-goods purchase analysis query; its print and export flags keep the
            // SINGLE_PTYPE_BUY_ANALYZE stem.
            get { return GetValue(OperatorLimit.LIMIT_SINGLE_PTYPE_BUY_ANALYZE_SEARCH); }
        }

        #endregion

        #region 散件入库转化进货单
        
        /// <summary>
		/// LIMIT_FREEITEM_BUY_SEARCH
		/// 散件入库转化进货单
		/// </summary>
		public static bool LIMIT_FREEITEM_BUY_SEARCH
        {
            // Loose-item stock-in conversion query; its print and export flags sit near the end of
            // their blocks.
            get { return GetValue(OperatorLimit.LIMIT_FREEITEM_BUY_SEARCH); }
        }

        #endregion

        #region 估价统计
        
        /// <summary>
		/// LIMIT_APPRASIAL_STATISTICS_SEARCH
		/// 估价统计
		/// </summary>
		public static bool LIMIT_APPRASIAL_STATISTICS_SEARCH
        {
            // Appraisal statistics query; ends the query block, and its member is referenced as
            // LIMIT_APPRASIAL_STATISTICS_SEARCH.
            get { return GetValue(OperatorLimit.LIMIT_APPRASIAL_STATISTICS_SEARCH); }
        }

        #endregion

        #region 商品需求打印
        
        /// <summary>
		/// LIMIT_STOCKPTYPEBUY_PRINT
		/// 商品需求打印
		/// </summary>
		public static bool LIMIT_STOCKPTYPEBUY_PRINT
        {
            // Opens the query print block, which lists the same twenty-nine reports in the same
            // order as the query block.
            get { return GetValue(OperatorLimit.LIMIT_STOCKPTYPEBUY_PRINT); }
        }

        #endregion

        #region 采购单查询打印
        
        /// <summary>
		/// LIMIT_BUY_REQUEST_SEARCH_PRINT
		/// 采购单查询打印
		/// </summary>
		public static bool LIMIT_BUY_REQUEST_SEARCH_PRINT
        {
            // Purchase request query print; separate from LIMIT_BUY_REQUEST_PRINT for the bill
            // itself.
            get { return GetValue(OperatorLimit.LIMIT_BUY_REQUEST_SEARCH_PRINT); }
        }

        #endregion

        #region 采购计划打印
        
        /// <summary>
		/// LIMIT_BUYREQUESTBILL_PLAN_PRINT
		/// 采购计划打印
		/// </summary>
		public static bool LIMIT_BUYREQUESTBILL_PLAN_PRINT
        {
            // Purchase plan print; returns GetValue's result for
            // OperatorLimit.LIMIT_BUYREQUESTBILL_PLAN_PRINT.
            get { return GetValue(OperatorLimit.LIMIT_BUYREQUESTBILL_PLAN_PRINT); }
        }

        #endregion

        #region 采购需求单打印
        
        /// <summary>
		/// LIMIT_BUYREQUESTBILL_REQUESTBILL_PRINT
		/// 采购需求单打印
		/// </summary>
		public static bool LIMIT_BUYREQUESTBILL_REQUESTBILL_PRINT
        {
            // Requirement bill print; looked up independently of the requirement bill query flag.
            get { return GetValue(OperatorLimit.LIMIT_BUYREQUESTBILL_REQUESTBILL_PRINT); }
        }

        #endregion

        #region 采购需求单统计打印
        
        /// <summary>
		/// LIMIT_BUYREQUESTBILL_STATE_PRINT
		/// 采购需求单统计打印
		/// </summary>
		public static bool LIMIT_BUYREQUESTBILL_STATE_PRINT
        {
            // Requirement bill statistics print; getter-only, like every flag in this region.
            get { return GetValue(OperatorLimit.LIMIT_BUYREQUESTBILL_STATE_PRINT); }
        }

        #endregion

        #region 发盘书查询打印
        
        /// <summary>
		/// LIMIT_ASK_PRICE_SEARCH_PRINT
		/// 发盘书查询打印
		/// </summary>
		public static bool LIMIT_ASK_PRICE_SEARCH_PRINT
        {
            // Offer letter query print; it differs from LIMIT_ASK_PRICE_PRINT by the SEARCH in its
            // name and member.
            get { return GetValue(OperatorLimit.LIMIT_ASK_PRICE_SEARCH_PRINT); }
        }

        #endregion

        #region 进货单查询打印
        
        /// <summary>
		/// LIMIT_BUY_ORDER_SEARCH_PRINT
		/// 进货单查询打印
		/// </summary>
		public static bool LIMIT_BUY_ORDER_SEARCH_PRINT
        {
            // Purchase order query print; separate from LIMIT_BUY_ORDER_PRINT.
            get { return GetValue(OperatorLimit.LIMIT_BUY_ORDER_SEARCH_PRINT); }
        }

        #endregion

        #region 单据综合信息打印
        
        /// <summary>
		/// LIMIT_BUYORDER_SUMINFO_PRINT
		/// 单据综合信息打印
		/// </summary>
		public static bool LIMIT_BUYORDER_SUMINFO_PRINT
        {
            // Bill summary print; GetValue decides it from
            // OperatorLimit.LIMIT_BUYORDER_SUMINFO_PRINT.
            get { return GetValue(OperatorLimit.LIMIT_BUYORDER_SUMINFO_PRINT); }
        }

        #endregion

        #region 单据明细信息打印
        
        /// <summary>
		/// LIMIT_BUYORDER_MXINFO_PRINT
		/// 单据明细信息打印
		/// </summary>
		public static bool LIMIT_BUYORDER_MXINFO_PRINT
        {
            // Bill detail print; there is no logic beyond the GetValue call.
            get { return GetValue(OperatorLimit.LIMIT_BUYORDER_MXINFO_PRINT); }
        }

        #endregion

        #region 联营送货统计打印
        
        /// <summary>
		/// LIMIT_COMMISSION_SB_STAT_PRINT
		/// 联营送货统计打印
		/// </summary>
		public static bool LIMIT_COMMISSION_SB_STAT_PRINT
        {
            // Commission delivery statistics print; the query and export flags for this report are
            // LIMIT_COMMISSION_SB_STAT_SEARCH and LIMIT_COMMISSION_SB_STAT_EXPORT.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SB_STAT_PRINT); }
        }

        #endregion

        #region 联营退货统计打印
        
        /// <summary>
		/// LIMIT_COMMISSION_SK_STAT_PRINT
		/// 联营退货统计打印
		/// </summary>
		public static bool LIMIT_COMMISSION_SK_STAT_PRINT
        {
            // Commission return statistics print; it passes its own member, separate from the SK
            // query flag.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SK_STAT_PRINT); }
        }

        #endregion

        #region 联营结算统计打印
        
        /// <summary>
		/// LIMIT_COMMISSION_SJ_STAT_PRINT
		/// 联营结算统计打印
		/// </summary>
		public static bool LIMIT_COMMISSION_SJ_STAT_PRINT
        {
            // Commission settlement statistics print; its result is not derived here from
            // LIMIT_COMMISSION_SJ_STAT_SEARCH.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SJ_STAT_PRINT); }
        }

        #endregion

        #region 联营毛利统计打印
        
        /// <summary>
		/// LIMIT_COMMISSION_SGP_STAT_PRINT
		/// 联营毛利统计打印
		/// </summary>
		public static bool LIMIT_COMMISSION_SGP_STAT_PRINT
        {
            // Commission gross profit statistics print; the result comes straight from GetValue.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SGP_STAT_PRINT); }
        }

        #endregion

        #region 进货统计查询打印
        
        /// <summary>
		/// LIMIT_BUY_REPORT_PRINT
		/// 进货统计查询打印
		/// </summary>
		public static bool LIMIT_BUY_REPORT_PRINT
        {
            // Purchase statistics print; it uses the BUY_REPORT stem shared with its query and
            // export flags.
            get { return GetValue(OperatorLimit.LIMIT_BUY_REPORT_PRINT); }
        }

        #endregion

        #region 商品进货统计打印
        
        /// <summary>
		/// LIMIT_GOODS_BUY_STAT_PRINT
		/// 商品进货统计打印
		/// </summary>
		public static bool LIMIT_GOODS_BUY_STAT_PRINT
        {
            // Goods purchase statistics print; GetValue receives
            // OperatorLimit.LIMIT_GOODS_BUY_STAT_PRINT.
            get { return GetValue(OperatorLimit.LIMIT_GOODS_BUY_STAT_PRINT); }
        }

        #endregion

        #region 供应商进货统计打印
        
        /// <summary>
		/// LIMIT_SUPPLY_BUY_STAT_PRINT
		/// 供应商进货统计打印
		/// </summary>
		public static bool LIMIT_SUPPLY_BUY_STAT_PRINT
        {
            // Supplier purchase statistics print; it keeps the SUPPLY stem of its query flag.
            get { return GetValue(OperatorLimit.LIMIT_SUPPLY_BUY_STAT_PRINT); }
        }

        #endregion

        #region 部门进货统计打印
        
        /// <summary>
		/// LIMIT_DEPARTMENT_BUY_PRINT
		/// 部门进货统计打印
		/// </summary>
		public static bool LIMIT_DEPARTMENT_BUY_PRINT
        {
            // Department purchase statistics print; it reads a member separate from the department
            // query.
            get { return GetValue(OperatorLimit.LIMIT_DEPARTMENT_BUY_PRINT); }
        }

        #endregion

        #region 计划发货统计打印
        
        /// <summary>
		/// LIMIT_GIVEME_P_PRINT
		/// 计划发货统计打印
		/// </summary>
		public static bool LIMIT_GIVEME_P_PRINT
        {
            // Planned delivery statistics print; paired with LIMIT_GIVEME_B_PRINT below.
            get { return GetValue(OperatorLimit.LIMIT_GIVEME_P_PRINT); }
        }

        #endregion

        #region 实际发货统计打印
        
        /// <summary>
		/// LIMIT_GIVEME_B_PRINT
		/// 实际发货统计打印
		/// </summary>
		public static bool LIMIT_GIVEME_B_PRINT
        {
            // Actual delivery statistics print; static, getter-only and evaluated on each read.
            get { return GetValue(OperatorLimit.LIMIT_GIVEME_B_PRINT); }
        }

        #endregion

        #region 按商品进货月份分析打印
        
        /// <summary>
		/// LIMIT_BUY_PTYPEMONTH_ANALYZE_PRINT
		/// 按商品进货月份分析打印
		/// </summary>
		public static bool LIMIT_BUY_PTYPEMONTH_ANALYZE_PRINT
        {
            // Monthly analysis by goods, print; GetValue is passed the PTYPEMONTH print member.
            get { return GetValue(OperatorLimit.LIMIT_BUY_PTYPEMONTH_ANALYZE_PRINT); }
        }

        #endregion

        #region 按供应商进货月份分析打印
        
        /// <summary>
		/// LIMIT_BUY_BTYPEMONTH_ANALYZE_PRINT
		/// 按供应商进货月份分析打印
		/// </summary>
		public static bool LIMIT_BUY_BTYPEMONTH_ANALYZE_PRINT
        {
            // Monthly analysis by supplier, print; looked up separately from the by-goods print.
            get { return GetValue(OperatorLimit.LIMIT_BUY_BTYPEMONTH_ANALYZE_PRINT); }
        }

        #endregion

        #region 进货预警查询打印
        
        /// <summary>
		/// LIMIT_BUY_ORDER_ALERM_PRINT
		/// 进货预警查询打印
		/// </summary>
		public static bool LIMIT_BUY_ORDER_ALERM_PRINT
        {
            // Purchase alert print; the name ends in PRINT right after ALERM, with no SEARCH
            // segment.
            get { return GetValue(OperatorLimit.LIMIT_BUY_ORDER_ALERM_PRINT); }
        }

        #endregion

        #region 供应商进货排序统计打印
        
        /// <summary>
		/// LIMIT_BTYPE_BUY_SORT_PRINT
		/// 供应商进货排序统计打印
		/// </summary>
		public static bool LIMIT_BTYPE_BUY_SORT_PRINT
        {
            // Supplier purchase ranking print; returns the bool for
            // OperatorLimit.LIMIT_BTYPE_BUY_SORT_PRINT.
            get { return GetValue(OperatorLimit.LIMIT_BTYPE_BUY_SORT_PRINT); }
        }

        #endregion

        #region 供应商销售分析打印
        
        /// <summary>
		/// LIMIT_BTYPESALEANSI_PRINT
		/// 供应商销售分析打印
		/// </summary>
		public static bool LIMIT_BTYPESALEANSI_PRINT
        {
            // Supplier sales analysis print; separate from its query and export flags.
            get { return GetValue(OperatorLimit.LIMIT_BTYPESALEANSI_PRINT); }
        }

        #endregion

        #region 进退分布统计(商品)打印
        
        /// <summary>
		/// LIMIT_PTYPE_BUYBACK_PRINT
		/// 进退分布统计(商品)打印
		/// </summary>
		public static bool LIMIT_PTYPE_BUYBACK_PRINT
        {
            // Distribution by goods, print; pairs with LIMIT_BTYPE_BUYBACK_PRINT for suppliers.
            get { return GetValue(OperatorLimit.LIMIT_PTYPE_BUYBACK_PRINT); }
        }

        #endregion

        #region 进退分布统计(供应商)打印
        
        /// <summary>
		/// LIMIT_BTYPE_BUYBACK_PRINT
		/// 进退分布统计(供应商)打印
		/// </summary>
		public static bool LIMIT_BTYPE_BUYBACK_PRINT
        {
            // Distribution by supplier, print; a plain delegation to GetValue.
            get { return GetValue(OperatorLimit.LIMIT_BTYPE_BUYBACK_PRINT); }
        }

        #endregion

        #region 商品进货分析打印
        
        /// <summary>
		/// LIMIT_SINGLE_PTYPE_BUY_ANALYZE_PRINT
		/// 商品进货分析打印
		/// </summary>
		public static bool LIMIT_SINGLE_PTYPE_BUY_ANALYZE_PRINT
        {
            // Single-goods purchase analysis print; the result is unaltered from GetValue.
            get { return GetValue(OperatorLimit.LIMIT_SINGLE_PTYPE_BUY_ANALYZE_PRINT); }
        }

        #endregion

        #region 散件入库转化进货单打印
        
        /// <summary>
		/// LIMIT_FREEITEM_BUY_PRINT
		/// 散件入库转化进货单打印
		/// </summary>
		public static bool LIMIT_FREEITEM_BUY_PRINT
        {
            // Loose-item conversion print; its export flag closes the whole region.
            get { return GetValue(OperatorLimit.LIMIT_FREEITEM_BUY_PRINT); }
        }

        #endregion

        #region 估价统计打印
        
        /// <summary>
		/// LIMIT_APPRASIAL_STATISTICS_PRINT
		/// 估价统计打印
		/// </summary>
		public static bool LIMIT_APPRASIAL_STATISTICS_PRINT
        {
            // Appraisal statistics print; last of the twenty-nine query print flags.
            get { return GetValue(OperatorLimit.LIMIT_APPRASIAL_STATISTICS_PRINT); }
        }

        #endregion

        #region 商品需求导出
        
        /// <summary>
		/// LIMIT_STOCKPTYPEBUY_EXPORT
		/// 商品需求导出
		/// </summary>
		public static bool LIMIT_STOCKPTYPEBUY_EXPORT
        {
            // Opens the query export block with the goods demand export, matching
            // LIMIT_STOCKPTYPEBUY_SEARCH and LIMIT_STOCKPTYPEBUY_PRINT.
            get { return GetValue(OperatorLimit.LIMIT_STOCKPTYPEBUY_EXPORT); }
        }

        #endregion

        #region 采购单查询导出
        
        /// <summary>
		/// LIMIT_BUY_REQUEST_SEARCH_EXPORT
		/// 采购单查询导出
		/// </summary>
		public static bool LIMIT_BUY_REQUEST_SEARCH_EXPORT
        {
            // Purchase request query export; separate from LIMIT_BUY_REQUEST_EXPORT for the bill
            // itself.
            get { return GetValue(OperatorLimit.LIMIT_BUY_REQUEST_SEARCH_EXPORT); }
        }

        #endregion

        #region 采购计划导出
        
        /// <summary>
		/// LIMIT_BUYREQUESTBILL_PLAN_EXPORT
		/// 采购计划导出
		/// </summary>
		public static bool LIMIT_BUYREQUESTBILL_PLAN_EXPORT
        {
            // Purchase plan export; GetValue gets OperatorLimit.LIMIT_BUYREQUESTBILL_PLAN_EXPORT.
            get { return GetValue(OperatorLimit.LIMIT_BUYREQUESTBILL_PLAN_EXPORT); }
        }

        #endregion

        #region 采购需求单导出
        
        /// <summary>
		/// LIMIT_BUYREQUESTBILL_REQUESTBILL_EXPORT
		/// 采购需求单导出
		/// </summary>
		public static bool LIMIT_BUYREQUESTBILL_REQUESTBILL_EXPORT
        {
            // Requirement bill export; independent of the requirement bill print flag.
            get { return GetValue(OperatorLimit.LIMIT_BUYREQUESTBILL_REQUESTBILL_EXPORT); }
        }

        #endregion

        #region 采购需求单统计导出
        
        /// <summary>
		/// LIMIT_BUYREQUESTBILL_STATE_EXPORT
		/// 采购需求单统计导出
		/// </summary>
		public static bool LIMIT_BUYREQUESTBILL_STATE_EXPORT
        {
            // Requirement bill statistics export; read-only, with no cached value.
            get { return GetValue(OperatorLimit.LIMIT_BUYREQUESTBILL_STATE_EXPORT); }
        }

        #endregion

        #region 发盘书查询导出
        
        /// <summary>
		/// LIMIT_ASK_PRICE_SEARCH_EXPORT
		/// 发盘书查询导出
		/// </summary>
		public static bool LIMIT_ASK_PRICE_SEARCH_EXPORT
        {
            // Offer letter query export; distinct from LIMIT_ASK_PRICE_EXPORT.
            get { return GetValue(OperatorLimit.LIMIT_ASK_PRICE_SEARCH_EXPORT); }
        }

        #endregion

        #region 进货单查询导出
        
        /// <summary>
		/// LIMIT_BUY_ORDER_SEARCH_EXPORT
		/// 进货单查询导出
		/// </summary>
		public static bool LIMIT_BUY_ORDER_SEARCH_EXPORT
        {
            // Purchase order query export; distinct from LIMIT_BUY_ORDER_EXPORT.
            get { return GetValue(OperatorLimit.LIMIT_BUY_ORDER_SEARCH_EXPORT); }
        }

        #endregion

        #region 单据综合信息导出
        
        /// <summary>
		/// LIMIT_BUYORDER_SUMINFO_EXPORT
		/// 单据综合信息导出
		/// </summary>
		public static bool LIMIT_BUYORDER_SUMINFO_EXPORT
        {
            // Bill summary export; the result is forwarded from GetValue.
            get { return GetValue(OperatorLimit.LIMIT_BUYORDER_SUMINFO_EXPORT); }
        }

        #endregion

        #region 单据明细信息导出
        
        /// <summary>
		/// LIMIT_BUYORDER_MXINFO_EXPORT
		/// 单据明细信息导出
		/// </summary>
		public static bool LIMIT_BUYORDER_MXINFO_EXPORT
        {
            // Bill detail export; it passes the MXINFO export member.
            get { return GetValue(OperatorLimit.LIMIT_BUYORDER_MXINFO_EXPORT); }
        }

        #endregion

        #region 联营送货统计导出
        
        /// <summary>
		/// LIMIT_COMMISSION_SB_STAT_EXPORT
		/// 联营送货统计导出
		/// </summary>
		public static bool LIMIT_COMMISSION_SB_STAT_EXPORT
        {
            // Commission delivery statistics export; third flag of the SB_STAT trio.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SB_STAT_EXPORT); }
        }

        #endregion

        #region 联营退货统计导出
        
        /// <summary>
		/// LIMIT_COMMISSION_SK_STAT_EXPORT
		/// 联营退货统计导出
		/// </summary>
		public static bool LIMIT_COMMISSION_SK_STAT_EXPORT
        {
            // Commission return statistics export; third flag of the SK_STAT trio.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SK_STAT_EXPORT); }
        }

        #endregion

        #region 联营结算统计导出
        
        /// <summary>
		/// LIMIT_COMMISSION_SJ_STAT_EXPORT
		/// 联营结算统计导出
		/// </summary>
		public static bool LIMIT_COMMISSION_SJ_STAT_EXPORT
        {
            // Commission settlement statistics export; third flag of the SJ_STAT trio.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SJ_STAT_EXPORT); }
        }

        #endregion

        #region 联营毛利统计导出
        
        /// <summary>
		/// LIMIT_COMMISSION_SGP_STAT_EXPORT
		/// 联营毛利统计导出
		/// </summary>
		public static bool LIMIT_COMMISSION_SGP_STAT_EXPORT
        {
            // Commission gross profit statistics export; third flag of the SGP_STAT trio.
            get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SGP_STAT_EXPORT); }
        }

        #endregion

        #region 进货统计查询导出
        
        /// <summary>
		/// LIMIT_BUY_REPORT_EXPORT
		/// 进货统计查询导出
		/// </summary>
		public static bool LIMIT_BUY_REPORT_EXPORT
        {
            // Purchase statistics export; completes the BUY_REPORT search, print and export set.
            get { return GetValue(OperatorLimit.LIMIT_BUY_REPORT_EXPORT); }
        }

        #endregion

        #region 商品进货统计导出
        
        /// <summary>
		/// LIMIT_GOODS_BUY_STAT_EXPORT
		/// 商品进货统计导出
		/// </summary>
		public static bool LIMIT_GOODS_BUY_STAT_EXPORT
        {
            // Goods purchase statistics export; GetValue receives
            // OperatorLimit.LIMIT_GOODS_BUY_STAT_EXPORT.
            get { return GetValue(OperatorLimit.LIMIT_GOODS_BUY_STAT_EXPORT); }
        }

        #endregion

        #region 供应商进货统计导出
        
        /// <summary>
		/// LIMIT_SUPPLY_BUY_STAT_EXPORT
		/// 供应商进货统计导出
		/// </summary>
		public static bool LIMIT_SUPPLY_BUY_STAT_EXPORT
        {
            // Supplier purchase statistics export; it keeps the SUPPLY stem.
            get { return GetValue(OperatorLimit.LIMIT_SUPPLY_BUY_STAT_EXPORT); }
        }

        #endregion

        #region 部门进货统计导出
        
        /// <summary>
		/// LIMIT_DEPARTMENT_BUY_EXPORT
		/// 部门进货统计导出
		/// </summary>
		public static bool LIMIT_DEPARTMENT_BUY_EXPORT
        {
            // Department purchase statistics export; independent of the department print flag.
            get { return GetValue(OperatorLimit.LIMIT_DEPARTMENT_BUY_EXPORT); }
        }

        #endregion

        #region 计划发货统计导出
        
        /// <summary>
		/// LIMIT_GIVEME_P_EXPORT
		/// 计划发货统计导出
		/// </summary>
		public static bool LIMIT_GIVEME_P_EXPORT
        {
            // Planned delivery statistics export; the P flag of the GIVEME export pair.
            get { return GetValue(OperatorLimit.LIMIT_GIVEME_P_EXPORT); }
        }

        #endregion

        #region 实际发货统计导出
        
        /// <summary>
		/// LIMIT_GIVEME_B_EXPORT
		/// 实际发货统计导出
		/// </summary>
		public static bool LIMIT_GIVEME_B_EXPORT
        {
            // Actual delivery statistics export; the B flag of that pair.
            get { return GetValue(OperatorLimit.LIMIT_GIVEME_B_EXPORT); }
        }

        #endregion

        #region 按商品进货月份分析导出
        
        /// <summary>
		/// LIMIT_BUY_PTYPEMONTH_ANALYZE_EXPORT
		/// 按商品进货月份分析导出
		/// </summary>
		public static bool LIMIT_BUY_PTYPEMONTH_ANALYZE_EXPORT
        {
            // Monthly analysis by goods, export; the result comes straight from GetValue.
            get { return GetValue(OperatorLimit.LIMIT_BUY_PTYPEMONTH_ANALYZE_EXPORT); }
        }

        #endregion

        #region 按供应商进货月份分析导出
        
        /// <summary>
		/// LIMIT_BUY_BTYPEMONTH_ANALYZE_EXPORT
		/// 按供应商进货月份分析导出
		/// </summary>
		public static bool LIMIT_BUY_BTYPEMONTH_ANALYZE_EXPORT
        {
            // Monthly analysis by supplier, export; it reads its own OperatorLimit member.
            get { return GetValue(OperatorLimit.LIMIT_BUY_BTYPEMONTH_ANALYZE_EXPORT); }
        }

        #endregion

        #region 进货预警查询导出
        
        /// <summary>
		/// LIMIT_BUY_ORDER_ALERM_EXPORT
		/// 进货预警查询导出
		/// </summary>
		public static bool LIMIT_BUY_ORDER_ALERM_EXPORT
        {
            // Purchase alert export; it uses the same ALERM spelling as its query and print flags.
            get { return GetValue(OperatorLimit.LIMIT_BUY_ORDER_ALERM_EXPORT); }
        }

        #endregion

        #region 供应商进货排序统计导出
        
        /// <summary>
		/// LIMIT_BTYPE_BUY_SORT_EXPORT
		/// 供应商进货排序统计导出
		/// </summary>
		public static bool LIMIT_BTYPE_BUY_SORT_EXPORT
        {
            // Supplier purchase ranking export; completes the BTYPE_BUY_SORT set.
            get { return GetValue(OperatorLimit.LIMIT_BTYPE_BUY_SORT_EXPORT); }
        }

        #endregion

        #region 供应商销售分析导出
        
        /// <summary>
		/// LIMIT_BTYPESALEANSI_EXPORT
		/// 供应商销售分析导出
		/// </summary>
		public static bool LIMIT_BTYPESALEANSI_EXPORT
        {
            // Supplier sales analysis export; completes the BTYPESALEANSI set.
            get { return GetValue(OperatorLimit.LIMIT_BTYPESALEANSI_EXPORT); }
        }

        #endregion

        #region 进退分布统计(商品)导出
        
        /// <summary>
		/// LIMIT_PTYPE_BUYBACK_EXPORT
		/// 进退分布统计(商品)导出
		/// </summary>
		public static bool LIMIT_PTYPE_BUYBACK_EXPORT
        {
            // Distribution by goods, export; pairs with the supplier flag below.
            get { return GetValue(OperatorLimit.LIMIT_PTYPE_BUYBACK_EXPORT); }
        }

        #endregion

        #region 进退分布统计(供应商)导出
        
        /// <summary>
		/// LIMIT_BTYPE_BUYBACK_EXPORT
		/// 进退分布统计(供应商)导出
		/// </summary>
		public static bool LIMIT_BTYPE_BUYBACK_EXPORT
        {
            // Distribution by supplier, export; GetValue receives
            // OperatorLimit.LIMIT_BTYPE_BUYBACK_EXPORT.
            get { return GetValue(OperatorLimit.LIMIT_BTYPE_BUYBACK_EXPORT); }
        }

        #endregion

        #region 商品进货分析导出
        
        /// <summary>
		/// LIMIT_SINGLE_PTYPE_BUY_ANALYZE_EXPORT
		/// 商品进货分析导出
		/// </summary>
		public static bool LIMIT_SINGLE_PTYPE_BUY_ANALYZE_EXPORT
        {
            // Single-goods purchase analysis export; completes its search, print and export set.
            get { return GetValue(OperatorLimit.LIMIT_SINGLE_PTYPE_BUY_ANALYZE_EXPORT); }
        }

        #endregion
                
        #region 散件入库转化进货单导出
        
        /// <summary>
		/// LIMIT_FREEITEM_BUY_EXPORT
		/// 散件入库转化进货单导出
		/// </summary>
		public static bool LIMIT_FREEITEM_BUY_EXPORT
        {
            // Loose-item conversion export; the last flag of the region, read like the rest
            // through GetValue.
            get { return GetValue(OperatorLimit.LIMIT_FREEITEM_BUY_EXPORT); }
        }

        #endregion

        #endregion
    }
}
