using System.Web;

namespace TelriDor.Web.Config
{
    public static partial class LimitSetting
    {
		/// <summary>
		///评估统计导出
		/// </summary>
		public static bool LIMIT_APPRASIAL_STATISTICS_EXPORT { get { return GetValue(OperatorLimit.LIMIT_APPRASIAL_STATISTICS_EXPORT); } }
		/// <summary>
		///调拨单
		/// </summary>
		public static bool LIMIT_ALLOT_BILL { get { return GetValue(OperatorLimit.LIMIT_ALLOT_BILL); } }
		/// <summary>
		///价格调拨单
		/// </summary>
		public static bool LIMIT_PRICE_ALLOT_BILL { get { return GetValue(OperatorLimit.LIMIT_PRICE_ALLOT_BILL); } }
		/// <summary>
		///分仓调出单
		/// </summary>
		public static bool LIMIT_STYPE_ALLOTOUT_BILL { get { return GetValue(OperatorLimit.LIMIT_STYPE_ALLOTOUT_BILL); } }
		/// <summary>
		///分仓调入单
		/// </summary>
		public static bool LIMIT_STYPE_ALLOTIN_BILL { get { return GetValue(OperatorLimit.LIMIT_STYPE_ALLOTIN_BILL); } }
		/// <summary>
		///损溢处理单
		/// </summary>
		public static bool LIMIT_LOSE_BILL { get { return GetValue(OperatorLimit.LIMIT_LOSE_BILL); } }
		/// <summary>
		///报溢单
		/// </summary>
		public static bool LIMIT_OVERFLOW_BILL { get { return GetValue(OperatorLimit.LIMIT_OVERFLOW_BILL); } }
		/// <summary>
		///借入单
		/// </summary>
		public static bool LIMIT_LEND_BILL { get { return GetValue(OperatorLimit.LIMIT_LEND_BILL); } }
		/// <summary>
		///借用单
		/// </summary>
		public static bool LIMIT_BORROW_BILL { get { return GetValue(OperatorLimit.LIMIT_BORROW_BILL); } }
		/// <summary>
		///还入单
		/// </summary>
		public static bool LIMIT_LEND_BACK_BILL { get { return GetValue(OperatorLimit.LIMIT_LEND_BACK_BILL); } }
		/// <summary>
		///还出单
		/// </summary>
		public static bool LIMIT_BORROW_BACK_BILL { get { return GetValue(OperatorLimit.LIMIT_BORROW_BACK_BILL); } }
		/// <summary>
		///生产单
		/// </summary>
		public static bool LIMIT_PRODUCT_BILL { get { return GetValue(OperatorLimit.LIMIT_PRODUCT_BILL); } }
		/// <summary>
		///序列号拆分单
		/// </summary>
		public static bool LIMIT_SERIALEDIVILL_BILL { get { return GetValue(OperatorLimit.LIMIT_SERIALEDIVILL_BILL); } }
		/// <summary>
		///其他入库单
		/// </summary>
		public static bool LIMIT_OTHERIN_BILL { get { return GetValue(OperatorLimit.LIMIT_OTHERIN_BILL); } }
		/// <summary>
		///其他出库单
		/// </summary>
		public static bool LIMIT_OTHEROUT_BILL { get { return GetValue(OperatorLimit.LIMIT_OTHEROUT_BILL); } }
		/// <summary>
		///存储入库单
		/// </summary>
		public static bool LIMIT_STORAGE_STOCKIN_BILL { get { return GetValue(OperatorLimit.LIMIT_STORAGE_STOCKIN_BILL); } }
		/// <summary>
		///存储出库单
		/// </summary>
		public static bool LIMIT_STORAGE_STOCKOUT_BILL { get { return GetValue(OperatorLimit.LIMIT_STORAGE_STOCKOUT_BILL); } }
		/// <summary>
		///存储调拨单
		/// </summary>
		public static bool LIMIT_STORAGE_ALLOT_BILL { get { return GetValue(OperatorLimit.LIMIT_STORAGE_ALLOT_BILL); } }
		/// <summary>
		///调拨申请单
		/// </summary>
		public static bool LIMIT_ALLOT_APPLY_BILL { get { return GetValue(OperatorLimit.LIMIT_ALLOT_APPLY_BILL); } }
		/// <summary>
		///调拨单
		/// </summary>
		public static bool LIMIT_ALLOT_PASS { get { return GetValue(OperatorLimit.LIMIT_ALLOT_PASS); } }
		/// <summary>
		///价格调拨单
		/// </summary>
		public static bool LIMIT_PRICE_ALLOT_PASS { get { return GetValue(OperatorLimit.LIMIT_PRICE_ALLOT_PASS); } }
		/// <summary>
		///分仓调出单
		/// </summary>
		public static bool LIMIT_STYPE_ALLOTOUT_PASS { get { return GetValue(OperatorLimit.LIMIT_STYPE_ALLOTOUT_PASS); } }
		/// <summary>
		///分仓调入单
		/// </summary>
		public static bool LIMIT_STYPE_ALLOTIN_PASS { get { return GetValue(OperatorLimit.LIMIT_STYPE_ALLOTIN_PASS); } }
		/// <summary>
		///损溢处理单
		/// </summary>
		public static bool LIMIT_LOSE_PASS { get { return GetValue(OperatorLimit.LIMIT_LOSE_PASS); } }
		/// <summary>
		///报溢单
		/// </summary>
		public static bool LIMIT_OVERFLOW_PASS { get { return GetValue(OperatorLimit.LIMIT_OVERFLOW_PASS); } }
		/// <summary>
		///借入单
		/// </summary>
		public static bool LIMIT_LEND_PASS { get { return GetValue(OperatorLimit.LIMIT_LEND_PASS); } }
		/// <summary>
		///借用单
		/// </summary>
		public static bool LIMIT_BORROW_PASS { get { return GetValue(OperatorLimit.LIMIT_BORROW_PASS); } }
		/// <summary>
		///还入单
		/// </summary>
		public static bool LIMIT_LEND_BACK_PASS { get { return GetValue(OperatorLimit.LIMIT_LEND_BACK_PASS); } }
		/// <summary>
		///还出单
		/// </summary>
		public static bool LIMIT_BORROW_BACK_PASS { get { return GetValue(OperatorLimit.LIMIT_BORROW_BACK_PASS); } }
		/// <summary>
		///生产单
		/// </summary>
		public static bool LIMIT_PRODUCT_PASS { get { return GetValue(OperatorLimit.LIMIT_PRODUCT_PASS); } }
		/// <summary>
		///序列号拆分单
		/// </summary>
		public static bool LIMIT_SERIALEDIVILL_PASS { get { return GetValue(OperatorLimit.LIMIT_SERIALEDIVILL_PASS); } }
		/// <summary>
		///其他入库单
		/// </summary>
		public static bool LIMIT_OTHERIN_PASS { get { return GetValue(OperatorLimit.LIMIT_OTHERIN_PASS); } }
		/// <summary>
		///其他出库单
		/// </summary>
		public static bool LIMIT_OTHEROUT_PASS { get { return GetValue(OperatorLimit.LIMIT_OTHEROUT_PASS); } }
		/// <summary>
		///存储入库单
		/// </summary>
		public static bool LIMIT_STORAGE_STOCKIN_PASS { get { return GetValue(OperatorLimit.LIMIT_STORAGE_STOCKIN_PASS); } }
		/// <summary>
		///存储出库单
		/// </summary>
		public static bool LIMIT_STORAGE_STOCKOUT_PASS { get { return GetValue(OperatorLimit.LIMIT_STORAGE_STOCKOUT_PASS); } }
		/// <summary>
		///存储调拨单
		/// </summary>
		public static bool LIMIT_STORAGE_ALLOT_PASS { get { return GetValue(OperatorLimit.LIMIT_STORAGE_ALLOT_PASS); } }
		/// <summary>
		///调拨单
		/// </summary>
		public static bool LIMIT_ALLOT_LOAD { get { return GetValue(OperatorLimit.LIMIT_ALLOT_LOAD); } }
		/// <summary>
		///价格调拨单
		/// </summary>
		public static bool LIMIT_PRICE_ALLOT_LOAD { get { return GetValue(OperatorLimit.LIMIT_PRICE_ALLOT_LOAD); } }
		/// <summary>
		///分仓调出单
		/// </summary>
		public static bool LIMIT_STYPE_ALLOTOUT_LOAD { get { return GetValue(OperatorLimit.LIMIT_STYPE_ALLOTOUT_LOAD); } }
		/// <summary>
		///分仓调入单
		/// </summary>
		public static bool LIMIT_STYPE_ALLOTIN_LOAD { get { return GetValue(OperatorLimit.LIMIT_STYPE_ALLOTIN_LOAD); } }
		/// <summary>
		///损溢处理单
		/// </summary>
		public static bool LIMIT_LOSE_LOAD { get { return GetValue(OperatorLimit.LIMIT_LOSE_LOAD); } }
		/// <summary>
		///报溢单
		/// </summary>
		public static bool LIMIT_OVERFLOW_LOAD { get { return GetValue(OperatorLimit.LIMIT_OVERFLOW_LOAD); } }
		/// <summary>
		///借入单
		/// </summary>
		public static bool LIMIT_LEND_LOAD { get { return GetValue(OperatorLimit.LIMIT_LEND_LOAD); } }
		/// <summary>
		///借用单
		/// </summary>
		public static bool LIMIT_BORROW_LOAD { get { return GetValue(OperatorLimit.LIMIT_BORROW_LOAD); } }
		/// <summary>
		///还入单
		/// </summary>
		public static bool LIMIT_LEND_BACK_LOAD { get { return GetValue(OperatorLimit.LIMIT_LEND_BACK_LOAD); } }
		/// <summary>
		///还出单
		/// </summary>
		public static bool LIMIT_BORROW_BACK_LOAD { get { return GetValue(OperatorLimit.LIMIT_BORROW_BACK_LOAD); } }
		/// <summary>
		///生产单
		/// </summary>
		public static bool LIMIT_PRODUCT_LOAD { get { return GetValue(OperatorLimit.LIMIT_PRODUCT_LOAD); } }
		/// <summary>
		///序列号拆分单
		/// </summary>
		public static bool LIMIT_SERIALEDIVILL_LOAD { get { return GetValue(OperatorLimit.LIMIT_SERIALEDIVILL_LOAD); } }
		/// <summary>
		///其他入库单
		/// </summary>
		public static bool LIMIT_OTHERIN_LOAD { get { return GetValue(OperatorLimit.LIMIT_OTHERIN_LOAD); } }
		/// <summary>
		///其他出库单
		/// </summary>
		public static bool LIMIT_OTHEROUT_LOAD { get { return GetValue(OperatorLimit.LIMIT_OTHEROUT_LOAD); } }
		/// <summary>
		///存储入库单
		/// </summary>
		public static bool LIMIT_STORAGE_STOCKIN_LOAD { get { return GetValue(OperatorLimit.LIMIT_STORAGE_STOCKIN_LOAD); } }
		/// <summary>
		///存储出库单
		/// </summary>
		public static bool LIMIT_STORAGE_STOCKOUT_LOAD { get { return GetValue(OperatorLimit.LIMIT_STORAGE_STOCKOUT_LOAD); } }
		/// <summary>
		///存储调拨单
		/// </summary>
		public static bool LIMIT_STORAGE_ALLOT_LOAD { get { return GetValue(OperatorLimit.LIMIT_STORAGE_ALLOT_LOAD); } }
		/// <summary>
		///调拨申请单
		/// </summary>
		public static bool LIMIT_ALLOT_APPLY_LOAD { get { return GetValue(OperatorLimit.LIMIT_ALLOT_APPLY_LOAD); } }
		/// <summary>
		///调拨单
		/// </summary>
		public static bool LIMIT_ALLOT_PRINT { get { return GetValue(OperatorLimit.LIMIT_ALLOT_PRINT); } }
		/// <summary>
		///价格调拨单
		/// </summary>
		public static bool LIMIT_PRICE_ALLOT_PRINT { get { return GetValue(OperatorLimit.LIMIT_PRICE_ALLOT_PRINT); } }
		/// <summary>
		///分仓调出单
		/// </summary>
		public static bool LIMIT_STYPE_ALLOTOUT_PRINT { get { return GetValue(OperatorLimit.LIMIT_STYPE_ALLOTOUT_PRINT); } }
		/// <summary>
		///分仓调入单
		/// </summary>
		public static bool LIMIT_STYPE_ALLOTIN_PRINT { get { return GetValue(OperatorLimit.LIMIT_STYPE_ALLOTIN_PRINT); } }
		/// <summary>
		///损溢处理单
		/// </summary>
		public static bool LIMIT_LOSE_PRINT { get { return GetValue(OperatorLimit.LIMIT_LOSE_PRINT); } }
		/// <summary>
		///报溢单
		/// </summary>
		public static bool LIMIT_OVERFLOW_PRINT { get { return GetValue(OperatorLimit.LIMIT_OVERFLOW_PRINT); } }
		/// <summary>
		///借入单
		/// </summary>
		public static bool LIMIT_LEND_PRINT { get { return GetValue(OperatorLimit.LIMIT_LEND_PRINT); } }
		/// <summary>
		///借用单
		/// </summary>
		public static bool LIMIT_BORROW_PRINT { get { return GetValue(OperatorLimit.LIMIT_BORROW_PRINT); } }
		/// <summary>
		///还入单
		/// </summary>
		public static bool LIMIT_LEND_BACK_PRINT { get { return GetValue(OperatorLimit.LIMIT_LEND_BACK_PRINT); } }
		/// <summary>
		///还出单
		/// </summary>
		public static bool LIMIT_BORROW_BACK_PRINT { get { return GetValue(OperatorLimit.LIMIT_BORROW_BACK_PRINT); } }
		/// <summary>
		///生产单
		/// </summary>
		public static bool LIMIT_PRODUCT_PRINT { get { return GetValue(OperatorLimit.LIMIT_PRODUCT_PRINT); } }
		/// <summary>
		///序列号拆分单
		/// </summary>
		public static bool LIMIT_SERIALEDIVILL_PRINT { get { return GetValue(OperatorLimit.LIMIT_SERIALEDIVILL_PRINT); } }
		/// <summary>
		///其他入库单
		/// </summary>
		public static bool LIMIT_OTHERIN_PRINT { get { return GetValue(OperatorLimit.LIMIT_OTHERIN_PRINT); } }
		/// <summary>
		///其他出库单
		/// </summary>
		public static bool LIMIT_OTHEROUT_PRINT { get { return GetValue(OperatorLimit.LIMIT_OTHEROUT_PRINT); } }
		/// <summary>
		///存储入库单
		/// </summary>
		public static bool LIMIT_STORAGE_STOCKIN_PRINT { get { return GetValue(OperatorLimit.LIMIT_STORAGE_STOCKIN_PRINT); } }
		/// <summary>
		///存储出库单
		/// </summary>
		public static bool LIMIT_STORAGE_STOCKOUT_PRINT { get { return GetValue(OperatorLimit.LIMIT_STORAGE_STOCKOUT_PRINT); } }
		/// <summary>
		///存储调拨单
		/// </summary>
		public static bool LIMIT_STORAGE_ALLOT_PRINT { get { return GetValue(OperatorLimit.LIMIT_STORAGE_ALLOT_PRINT); } }
		/// <summary>
		///调拨申请单
		/// </summary>
		public static bool LIMIT_ALLOT_APPLY_PRINT { get { return GetValue(OperatorLimit.LIMIT_ALLOT_APPLY_PRINT); } }
		/// <summary>
		///调拨单
		/// </summary>
		public static bool LIMIT_ALLOT_EXPORT { get { return GetValue(OperatorLimit.LIMIT_ALLOT_EXPORT); } }
		/// <summary>
		///价格调拨单
		/// </summary>
		public static bool LIMIT_PRICE_ALLOT_EXPORT { get { return GetValue(OperatorLimit.LIMIT_PRICE_ALLOT_EXPORT); } }
		/// <summary>
		///分仓调出单
		/// </summary>
		public static bool LIMIT_STYPE_ALLOTOUT_EXPORT { get { return GetValue(OperatorLimit.LIMIT_STYPE_ALLOTOUT_EXPORT); } }
		/// <summary>
		///分仓调入单
		/// </summary>
		public static bool LIMIT_STYPE_ALLOTIN_EXPORT { get { return GetValue(OperatorLimit.LIMIT_STYPE_ALLOTIN_EXPORT); } }
		/// <summary>
		///损溢处理单
		/// </summary>
		public static bool LIMIT_LOSE_EXPORT { get { return GetValue(OperatorLimit.LIMIT_LOSE_EXPORT); } }
		/// <summary>
		///报溢单
		/// </summary>
		public static bool LIMIT_OVERFLOW_EXPORT { get { return GetValue(OperatorLimit.LIMIT_OVERFLOW_EXPORT); } }
		/// <summary>
		///借入单
		/// </summary>
		public static bool LIMIT_LEND_EXPORT { get { return GetValue(OperatorLimit.LIMIT_LEND_EXPORT); } }
		/// <summary>
		///借用单
		/// </summary>
		public static bool LIMIT_BORROW_EXPORT { get { return GetValue(OperatorLimit.LIMIT_BORROW_EXPORT); } }
		/// <summary>
		///还入单
		/// </summary>
		public static bool LIMIT_LEND_BACK_EXPORT { get { return GetValue(OperatorLimit.LIMIT_LEND_BACK_EXPORT); } }
		/// <summary>
		///还出单
		/// </summary>
		public static bool LIMIT_BORROW_BACK_EXPORT { get { return GetValue(OperatorLimit.LIMIT_BORROW_BACK_EXPORT); } }
		/// <summary>
		///生产单
		/// </summary>
		public static bool LIMIT_PRODUCT_EXPORT { get { return GetValue(OperatorLimit.LIMIT_PRODUCT_EXPORT); } }
		/// <summary>
		///序列号拆分单
		/// </summary>
		public static bool LIMIT_SERIALEDIVILL_EXPORT { get { return GetValue(OperatorLimit.LIMIT_SERIALEDIVILL_EXPORT); } }
		/// <summary>
		///其他入库单
		/// </summary>
		public static bool LIMIT_OTHERIN_EXPORT { get { return GetValue(OperatorLimit.LIMIT_OTHERIN_EXPORT); } }
		/// <summary>
		///其他出库单
		/// </summary>
		public static bool LIMIT_OTHEROUT_EXPORT { get { return GetValue(OperatorLimit.LIMIT_OTHEROUT_EXPORT); } }
		/// <summary>
		///存储入库单
		/// </summary>
		public static bool LIMIT_STORAGE_STOCKIN_EXPORT { get { return GetValue(OperatorLimit.LIMIT_STORAGE_STOCKIN_EXPORT); } }
		/// <summary>
		///存储出库单
		/// </summary>
		public static bool LIMIT_STORAGE_STOCKOUT_EXPORT { get { return GetValue(OperatorLimit.LIMIT_STORAGE_STOCKOUT_EXPORT); } }
		/// <summary>
		///存储调拨单
		/// </summary>
		public static bool LIMIT_STORAGE_ALLOT_EXPORT { get { return GetValue(OperatorLimit.LIMIT_STORAGE_ALLOT_EXPORT); } }
		/// <summary>
		///调拨申请单
		/// </summary>
		public static bool LIMIT_ALLOT_APPLY_EXPORT { get { return GetValue(OperatorLimit.LIMIT_ALLOT_APPLY_EXPORT); } }
		/// <summary>
		///调拨单
		/// </summary>
		public static bool LIMIT_ALLOT_IMPORT { get { return GetValue(OperatorLimit.LIMIT_ALLOT_IMPORT); } }
		/// <summary>
		///价格调拨单
		/// </summary>
		public static bool LIMIT_PRICE_ALLOT_IMPORT { get { return GetValue(OperatorLimit.LIMIT_PRICE_ALLOT_IMPORT); } }
		/// <summary>
		///调拨单
		/// </summary>
		public static bool LIMIT_ALLOT_MODIFY { get { return GetValue(OperatorLimit.LIMIT_ALLOT_MODIFY); } }
		/// <summary>
		///价格调拨单
		/// </summary>
		public static bool LIMIT_PRICE_ALLOT_MODIFY { get { return GetValue(OperatorLimit.LIMIT_PRICE_ALLOT_MODIFY); } }
		/// <summary>
		///分仓调出单
		/// </summary>
		public static bool LIMIT_STYPE_ALLOTOUT_MODIFY { get { return GetValue(OperatorLimit.LIMIT_STYPE_ALLOTOUT_MODIFY); } }
		/// <summary>
		///分仓调入单
		/// </summary>
		public static bool LIMIT_STYPE_ALLOTIN_MODIFY { get { return GetValue(OperatorLimit.LIMIT_STYPE_ALLOTIN_MODIFY); } }
		/// <summary>
		///损溢处理单
		/// </summary>
		public static bool LIMIT_LOSE_MODIFY { get { return GetValue(OperatorLimit.LIMIT_LOSE_MODIFY); } }
		/// <summary>
		///报溢单
		/// </summary>
		public static bool LIMIT_OVERFLOW_MODIFY { get { return GetValue(OperatorLimit.LIMIT_OVERFLOW_MODIFY); } }
		/// <summary>
		///借入单
		/// </summary>
		public static bool LIMIT_LEND_MODIFY { get { return GetValue(OperatorLimit.LIMIT_LEND_MODIFY); } }
		/// <summary>
		///借用单
		/// </summary>
		public static bool LIMIT_BORROW_MODIFY { get { return GetValue(OperatorLimit.LIMIT_BORROW_MODIFY); } }
		/// <summary>
		///还入单
		/// </summary>
		public static bool LIMIT_LEND_BACK_MODIFY { get { return GetValue(OperatorLimit.LIMIT_LEND_BACK_MODIFY); } }
		/// <summary>
		///还出单
		/// </summary>
		public static bool LIMIT_BORROW_BACK_MODIFY { get { return GetValue(OperatorLimit.LIMIT_BORROW_BACK_MODIFY); } }
		/// <summary>
		///生产单
		/// </summary>
		public static bool LIMIT_PRODUCT_MODIFY { get { return GetValue(OperatorLimit.LIMIT_PRODUCT_MODIFY); } }
		/// <summary>
		///序列号拆分单
		/// </summary>
		public static bool LIMIT_SERIALEDIVILL_MODIFY { get { return GetValue(OperatorLimit.LIMIT_SERIALEDIVILL_MODIFY); } }
		/// <summary>
		///其他入库单
		/// </summary>
		public static bool LIMIT_OTHERIN_MODIFY { get { return GetValue(OperatorLimit.LIMIT_OTHERIN_MODIFY); } }
		/// <summary>
		///其他出库单
		/// </summary>
		public static bool LIMIT_OTHEROUT_MODIFY { get { return GetValue(OperatorLimit.LIMIT_OTHEROUT_MODIFY); } }
		/// <summary>
		///存储入库单
		/// </summary>
		public static bool LIMIT_STORAGE_STOCKIN_MODIFY { get { return GetValue(OperatorLimit.LIMIT_STORAGE_STOCKIN_MODIFY); } }
		/// <summary>
		///存储出库单
		/// </summary>
		public static bool LIMIT_STORAGE_STOCKOUT_MODIFY { get { return GetValue(OperatorLimit.LIMIT_STORAGE_STOCKOUT_MODIFY); } }
		/// <summary>
		///存储调拨单
		/// </summary>
		public static bool LIMIT_STORAGE_ALLOT_MODIFY { get { return GetValue(OperatorLimit.LIMIT_STORAGE_ALLOT_MODIFY); } }
		/// <summary>
		///调拨申请单
		/// </summary>
		public static bool LIMIT_ALLOT_APPLY_MODIFY { get { return GetValue(OperatorLimit.LIMIT_ALLOT_APPLY_MODIFY); } }
		/// <summary>
		///调拨单
		/// </summary>
		public static bool LIMIT_ALLOT_VIEW { get { return GetValue(OperatorLimit.LIMIT_ALLOT_VIEW); } }
		/// <summary>
		///价格调拨单
		/// </summary>
		public static bool LIMIT_PRICE_ALLOT_VIEW { get { return GetValue(OperatorLimit.LIMIT_PRICE_ALLOT_VIEW); } }
		/// <summary>
		///分仓调出单
		/// </summary>
		public static bool LIMIT_STYPE_ALLOTOUT_VIEW { get { return GetValue(OperatorLimit.LIMIT_STYPE_ALLOTOUT_VIEW); } }
		/// <summary>
		///分仓调入单
		/// </summary>
		public static bool LIMIT_STYPE_ALLOTIN_VIEW { get { return GetValue(OperatorLimit.LIMIT_STYPE_ALLOTIN_VIEW); } }
		/// <summary>
		///损溢处理单
		/// </summary>
		public static bool LIMIT_LOSE_VIEW { get { return GetValue(OperatorLimit.LIMIT_LOSE_VIEW); } }
		/// <summary>
		///报溢单
		/// </summary>
		public static bool LIMIT_OVERFLOW_VIEW { get { return GetValue(OperatorLimit.LIMIT_OVERFLOW_VIEW); } }
		/// <summary>
		///借入单
		/// </summary>
		public static bool LIMIT_LEND_VIEW { get { return GetValue(OperatorLimit.LIMIT_LEND_VIEW); } }
		/// <summary>
		///借用单
		/// </summary>
		public static bool LIMIT_BORROW_VIEW { get { return GetValue(OperatorLimit.LIMIT_BORROW_VIEW); } }
		/// <summary>
		///还入单
		/// </summary>
		public static bool LIMIT_LEND_BACK_VIEW { get { return GetValue(OperatorLimit.LIMIT_LEND_BACK_VIEW); } }
		/// <summary>
		///还出单
		/// </summary>
		public static bool LIMIT_BORROW_BACK_VIEW { get { return GetValue(OperatorLimit.LIMIT_BORROW_BACK_VIEW); } }
		/// <summary>
		///生产单
		/// </summary>
		public static bool LIMIT_PRODUCT_VIEW { get { return GetValue(OperatorLimit.LIMIT_PRODUCT_VIEW); } }
		/// <summary>
		///序列号拆分单
		/// </summary>
		public static bool LIMIT_SERIALEDIVILL_VIEW { get { return GetValue(OperatorLimit.LIMIT_SERIALEDIVILL_VIEW); } }
		/// <summary>
		///其他入库单
		/// </summary>
		public static bool LIMIT_OTHERIN_VIEW { get { return GetValue(OperatorLimit.LIMIT_OTHERIN_VIEW); } }
		/// <summary>
		///其他出库单
		/// </summary>
		public static bool LIMIT_OTHEROUT_VIEW { get { return GetValue(OperatorLimit.LIMIT_OTHEROUT_VIEW); } }
		/// <summary>
		///存储入库单
		/// </summary>
		public static bool LIMIT_STORAGE_STOCKIN_VIEW { get { return GetValue(OperatorLimit.LIMIT_STORAGE_STOCKIN_VIEW); } }
		/// <summary>
		///存储出库单
		/// </summary>
		public static bool LIMIT_STORAGE_STOCKOUT_VIEW { get { return GetValue(OperatorLimit.LIMIT_STORAGE_STOCKOUT_VIEW); } }
		/// <summary>
		///存储调拨单
		/// </summary>
		public static bool LIMIT_STORAGE_ALLOT_VIEW { get { return GetValue(OperatorLimit.LIMIT_STORAGE_ALLOT_VIEW); } }
		/// <summary>
		///调拨申请单
		/// </summary>
		public static bool LIMIT_ALLOT_APPLY_VIEW { get { return GetValue(OperatorLimit.LIMIT_ALLOT_APPLY_VIEW); } }
		/// <summary>
		///调拨单
		/// </summary>
		public static bool LIMIT_ALLOT_DELETE { get { return GetValue(OperatorLimit.LIMIT_ALLOT_DELETE); } }
		/// <summary>
		///价格调拨单
		/// </summary>
		public static bool LIMIT_PRICE_ALLOT_DELETE { get { return GetValue(OperatorLimit.LIMIT_PRICE_ALLOT_DELETE); } }
		/// <summary>
		///分仓调出单
		/// </summary>
		public static bool LIMIT_STYPE_ALLOTOUT_DELETE { get { return GetValue(OperatorLimit.LIMIT_STYPE_ALLOTOUT_DELETE); } }
		/// <summary>
		///分仓调入单
		/// </summary>
		public static bool LIMIT_STYPE_ALLOTIN_DELETE { get { return GetValue(OperatorLimit.LIMIT_STYPE_ALLOTIN_DELETE); } }
		/// <summary>
		///损溢处理单
		/// </summary>
		public static bool LIMIT_LOSE_DELETE { get { return GetValue(OperatorLimit.LIMIT_LOSE_DELETE); } }
		/// <summary>
		///报溢单
		/// </summary>
		public static bool LIMIT_OVERFLOW_DELETE { get { return GetValue(OperatorLimit.LIMIT_OVERFLOW_DELETE); } }
		/// <summary>
		///借入单
		/// </summary>
		public static bool LIMIT_LEND_DELETE { get { return GetValue(OperatorLimit.LIMIT_LEND_DELETE); } }
		/// <summary>
		///借用单
		/// </summary>
		public static bool LIMIT_BORROW_DELETE { get { return GetValue(OperatorLimit.LIMIT_BORROW_DELETE); } }
		/// <summary>
		///还入单
		/// </summary>
		public static bool LIMIT_LEND_BACK_DELETE { get { return GetValue(OperatorLimit.LIMIT_LEND_BACK_DELETE); } }
		/// <summary>
		///还出单
		/// </summary>
		public static bool LIMIT_BORROW_BACK_DELETE { get { return GetValue(OperatorLimit.LIMIT_BORROW_BACK_DELETE); } }
		/// <summary>
		///生产单
		/// </summary>
		public static bool LIMIT_PRODUCT_DELETE { get { return GetValue(OperatorLimit.LIMIT_PRODUCT_DELETE); } }
		/// <summary>
		///其他入库单
		/// </summary>
		public static bool LIMIT_OTHERIN_DELETE { get { return GetValue(OperatorLimit.LIMIT_OTHERIN_DELETE); } }
		/// <summary>
		///其他出库单
		/// </summary>
		public static bool LIMIT_OTHEROUT_DELETE { get { return GetValue(OperatorLimit.LIMIT_OTHEROUT_DELETE); } }
		/// <summary>
		///存储入库单
		/// </summary>
		public static bool LIMIT_STORAGE_STOCKIN_DELETE { get { return GetValue(OperatorLimit.LIMIT_STORAGE_STOCKIN_DELETE); } }
		/// <summary>
		///存储出库单
		/// </summary>
		public static bool LIMIT_STORAGE_STOCKOUT_DELETE { get { return GetValue(OperatorLimit.LIMIT_STORAGE_STOCKOUT_DELETE); } }
		/// <summary>
		///存储调拨单
		/// </summary>
		public static bool LIMIT_STORAGE_ALLOT_DELETE { get { return GetValue(OperatorLimit.LIMIT_STORAGE_ALLOT_DELETE); } }
		/// <summary>
		///调拨申请单
		/// </summary>
		public static bool LIMIT_ALLOT_APPLY_DELETE { get { return GetValue(OperatorLimit.LIMIT_ALLOT_APPLY_DELETE); } }
		/// <summary>
		///理论账查询
		/// </summary>
		public static bool LIMIT_STORAGE_LISOFTBOOKS_SEARCH { get { return GetValue(OperatorLimit.LIMIT_STORAGE_LISOFTBOOKS_SEARCH); } }
		/// <summary>
		///对账明细
		/// </summary>
		public static bool LIMIT_STORAGE_RECONCILIATIONDETAILS_SEARCH { get { return GetValue(OperatorLimit.LIMIT_STORAGE_RECONCILIATIONDETAILS_SEARCH); } }
		/// <summary>
		///盘点输出表汇总表
		/// </summary>
		public static bool LIMIT_PHYSICALINVENTORYOUTPUTSUMMARYSHEET_SEARCH { get { return GetValue(OperatorLimit.LIMIT_PHYSICALINVENTORYOUTPUTSUMMARYSHEET_SEARCH); } }
		/// <summary>
		///盘点输出汇总表细
		/// </summary>
		public static bool LIMIT_PHYSICALINVENTORYOUTPUTSUMMARYDETAILS_SEARCH { get { return GetValue(OperatorLimit.LIMIT_PHYSICALINVENTORYOUTPUTSUMMARYDETAILS_SEARCH); } }
		/// <summary>
		///标签打印记录报表
		/// </summary>
		public static bool LIMIT_BARCODES_PRINT_SEARCH { get { return GetValue(OperatorLimit.LIMIT_BARCODES_PRINT_SEARCH); } }
		/// <summary>
		///标签打印记录报表
		/// </summary>
		public static bool LIMIT_BARCODEM_PRINT_SEARCH { get { return GetValue(OperatorLimit.LIMIT_BARCODEM_PRINT_SEARCH); } }
		/// <summary>
		///货位标签打印规则设置列表
		/// </summary>
		public static bool LIMIT_BARCODEM_RULE_SET_SEARCH { get { return GetValue(OperatorLimit.LIMIT_BARCODEM_RULE_SET_SEARCH); } }
		/// <summary>
		///条码规则维护
		/// </summary>
		public static bool LIMIT_BARCODEM_BILL_SEARCH { get { return GetValue(OperatorLimit.LIMIT_BARCODEM_BILL_SEARCH); } }
		/// <summary>
		///序列号查询
		/// </summary>
		public static bool LIMIT_SERIAL_SEARCH { get { return GetValue(OperatorLimit.LIMIT_SERIAL_SEARCH); } }
		/// <summary>
		///序列号事务查询
		/// </summary>
		public static bool LIMIT_SERIAL_DEAL_SEARCH { get { return GetValue(OperatorLimit.LIMIT_SERIAL_DEAL_SEARCH); } }
		/// <summary>
		///借用序列明细表
		/// </summary>
		public static bool LIMIT_BORROWLENDSERIAL_SEARCH { get { return GetValue(OperatorLimit.LIMIT_BORROWLENDSERIAL_SEARCH); } }
		/// <summary>
		///序列号库龄与状态表
		/// </summary>
		public static bool LIMIT_SERIALSTOCK_SEARCH { get { return GetValue(OperatorLimit.LIMIT_SERIALSTOCK_SEARCH); } }
		/// <summary>
		///调拨单
		/// </summary>
		public static bool LIMIT_PTYPE_ALLOT_SEARCH { get { return GetValue(OperatorLimit.LIMIT_PTYPE_ALLOT_SEARCH); } }
		/// <summary>
		///分仓调出单
		/// </summary>
		public static bool LIMIT_STYPE_ALLOTOUT_SEARCH { get { return GetValue(OperatorLimit.LIMIT_STYPE_ALLOTOUT_SEARCH); } }
		/// <summary>
		///分仓调入单
		/// </summary>
		public static bool LIMIT_STYPE_ALLOTIN_SEARCH { get { return GetValue(OperatorLimit.LIMIT_STYPE_ALLOTIN_SEARCH); } }
		/// <summary>
		///库存核对
		/// </summary>
		public static bool LIMIT_STOCKCHECK_SEARCH { get { return GetValue(OperatorLimit.LIMIT_STOCKCHECK_SEARCH); } }
		/// <summary>
		///借入表
		/// </summary>
		public static bool LIMIT_LEND_SEARCH { get { return GetValue(OperatorLimit.LIMIT_LEND_SEARCH); } }
		/// <summary>
		///借用表
		/// </summary>
		public static bool LIMIT_BORROW_SEARCH { get { return GetValue(OperatorLimit.LIMIT_BORROW_SEARCH); } }
		/// <summary>
		///借还单拟是进度表
		/// </summary>
		public static bool LIMIT_LENDBORROW_DRAFT_SEARCH { get { return GetValue(OperatorLimit.LIMIT_LENDBORROW_DRAFT_SEARCH); } }
		/// <summary>
		///借还单审核进度表
		/// </summary>
		public static bool LIMIT_LENDBORROW_PROGRESS_SEARCH { get { return GetValue(OperatorLimit.LIMIT_LENDBORROW_PROGRESS_SEARCH); } }
		/// <summary>
		///借还商品明细表
		/// </summary>
		public static bool LIMIT_LENDBORROW_DETAILS_SEARCH { get { return GetValue(OperatorLimit.LIMIT_LENDBORROW_DETAILS_SEARCH); } }
		/// <summary>
		///借还品类低周转表
		/// </summary>
		public static bool LIMIT_LENDBORROWLESSPTYPESUMMARYLIST_SEARCH { get { return GetValue(OperatorLimit.LIMIT_LENDBORROWLESSPTYPESUMMARYLIST_SEARCH); } }
		/// <summary>
		///商品库存查询（按仓库）
		/// </summary>
		public static bool LIMIT_GOODS_SEARCH { get { return GetValue(OperatorLimit.LIMIT_GOODS_SEARCH); } }
		/// <summary>
		///ERP商品库存查询
		/// </summary>
		public static bool LIMIT_GOODS_DETAIL_SEARCH { get { return GetValue(OperatorLimit.LIMIT_GOODS_DETAIL_SEARCH); } }
		/// <summary>
		///正向现存量状态汇总表（按平台）
		/// </summary>
		public static bool LIMIT_VIRTUALSTOCKSTATUS_SEARCH { get { return GetValue(OperatorLimit.LIMIT_VIRTUALSTOCKSTATUS_SEARCH); } }
		/// <summary>
		///虚拟库存明细
		/// </summary>
		public static bool LIMIT_VIRTUALSTOCKSTATUS_DETAIL_SEARCH { get { return GetValue(OperatorLimit.LIMIT_VIRTUALSTOCKSTATUS_DETAIL_SEARCH); } }
		/// <summary>
		///虚拟库存明细
		/// </summary>
		public static bool LIMIT_STOCK_VIRTUALINVENTORYSCHEDULE_SEARCH { get { return GetValue(OperatorLimit.LIMIT_STOCK_VIRTUALINVENTORYSCHEDULE_SEARCH); } }
		/// <summary>
		///商品分销视图
		/// </summary>
		public static bool LIMIT_GOODS_DISTRIBUTING_SEARCH { get { return GetValue(OperatorLimit.LIMIT_GOODS_DISTRIBUTING_SEARCH); } }
		/// <summary>
		///ERP仓库分销视图
		/// </summary>
		public static bool LIMIT_DEPOSITORY_DISTRIBUTING_SEARCH { get { return GetValue(OperatorLimit.LIMIT_DEPOSITORY_DISTRIBUTING_SEARCH); } }
		/// <summary>
		///正向ERP仓库分销视图
		/// </summary>
		public static bool LIMIT_MULTISTOCK_SEARCH { get { return GetValue(OperatorLimit.LIMIT_MULTISTOCK_SEARCH); } }
		/// <summary>
		///库存交易量查询
		/// </summary>
		public static bool LIMIT_GOODS_COLLECT_SEARCH { get { return GetValue(OperatorLimit.LIMIT_GOODS_COLLECT_SEARCH); } }
		/// <summary>
		///ERP仓库期初库存
		/// </summary>
		public static bool LIMIT_GOODS_INOUTSTOCK_SEARCH { get { return GetValue(OperatorLimit.LIMIT_GOODS_INOUTSTOCK_SEARCH); } }
	}
}
