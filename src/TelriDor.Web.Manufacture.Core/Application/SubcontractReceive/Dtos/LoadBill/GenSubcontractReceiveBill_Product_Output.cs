using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.LoadBill
{
    /// <summary> 
    /// 委外及生产任务收货单资料 Output 
    /// </summary> 
    public class GenSubcontractReceiveBill_Product_Output : BillBase_DetailsModel
    {


        #region 字段
        /// <summary>
        /// 任务单单号内码
        /// </summary>
        public long TaskBillNumberID { get; set; }

        /// <summary>
        ///  任务单单据编号内码
        /// </summary>
        public int TaskBillID { get; set; }

        /// <summary>
        ///  任务单单据类型
        /// </summary>
        public int TaskBillType { get; set; }

        /// <summary>
        ///  关联的产品单据行号
        /// </summary>
        public int RelativeProductRowID { get; set; }

        /// <summary>
        ///  交易往来单位内码
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        ///  交易往来单位名称
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        ///  货位内码
        /// </summary>
        public int CargoId { get; set; }

        /// <summary>
        ///  货位名称
        /// </summary>
        public string CargoFullName { get; set; }

        /// <summary>
        ///  仓库内码
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        ///  仓库名称
        /// </summary>
        public string KFullName { get; set; }

        /// <summary>
        ///  分支机构内码
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        ///  分支机构名称
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        ///  任务单号码
        /// </summary>
        public string TaskBillCode { get; set; }

        /// <summary>
        ///  来源单据编号内码
        /// </summary>
        public long FromBillID { get; set; }

        /// <summary>
        ///  来源单据类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        ///  来源单据单号内码
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        ///  来源失败单单据内码
        /// </summary>
        public long FromFailBillID { get; set; }

        /// <summary>
        ///  来源单据编号
        /// </summary>
        public string FromBillCode { get; set; } = "";

        /// <summary>
        ///  业务员内码
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        ///  业务员名称
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        ///  部门内码
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        ///  部门名称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        ///  收货类型
        /// </summary>
        public int SubcontractType { get; set; }

        /// <summary>
        ///  收货状态
        /// </summary>
        public string ReceiveState { get; set; }

        /// <summary>
        ///  完工确认
        /// </summary>
        public int FinishType { get; set; }

        /// <summary>
        ///  实际辅计量单位换算率
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        ///  实际辅计量单位名称
        /// </summary>
        public string FloatUnit { get; set; }

        /// <summary>
        ///  实际辅计量单位内码
        /// </summary>
        public int FloatUid { get; set; }

        /// <summary>
        ///  实际辅计量数量
        /// </summary>
        public decimal floatqty { get; set; }

        /// <summary>
        ///  备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 物料父ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        ///  物料代码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        ///  物料名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        ///  物料内码
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        ///  物料名称
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        ///  物料类型
        /// </summary>
        public int ItemTypeid { get; set; }

        /// <summary>
        ///  物料单位内码
        /// </summary>
        public int Uid { get; set; }

        /// <summary>
        ///  物料单位代码
        /// </summary>
        public string MunitCode { get; set; }

        /// <summary>
        ///  物料单位
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        ///  数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        ///  任务数量
        /// </summary>
        public decimal TaskQty { get; set; }

        /// <summary>
        ///  总的已收货量
        /// </summary>
        public decimal ReachQty { get; set; }

        /// <summary>
        ///  实际用时
        /// </summary>
        public decimal ActualTime { get; set; }

        /// <summary>
        ///  固定成本单价
        /// </summary>
        public decimal FixedCostPrice { get; set; }

        /// <summary>
        ///  物料总价
        /// </summary>
        public decimal ProductTotal { get; set; }

        /// <summary>
        ///  计价单价 
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        ///  计价总价
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        ///  计价本位币单价
        /// </summary>
        public decimal NPrice { get; set; }

        /// <summary>
        ///  计价本位币总价
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        ///  税率
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        ///  含税单价
        /// </summary>
        public decimal TaxPrice { get; set; }

        /// <summary>
        ///  本位币含税单价
        /// </summary>
        public decimal NTaxPrice { get; set; }

        /// <summary>
        ///  含税总金额
        /// </summary>
        public decimal TaxTotal { get; set; }

        /// <summary>
        ///  本位币含税总金额
        /// </summary>
        public decimal NTaxTotal { get; set; }

        /// <summary>
        ///  总费用
        /// </summary>
        public decimal FeeTotal { get; set; }

        /// <summary>
        ///  本位币总费用
        /// </summary>
        public decimal NFeeTotal { get; set; }

        /// <summary>
        ///  税额
        /// </summary>
        public decimal TaxMoney { get; set; }

        /// <summary>
        ///  本位币税额
        /// </summary>
        public decimal NTaxMoney { get; set; }

        /// <summary>
        ///  折扣额
        /// </summary>
        public decimal DiscountTotal { get; set; }

        /// <summary>
        ///  本位币折扣额
        /// </summary>
        public decimal NdiscountTotal { get; set; }

        /// <summary>
        ///  物料核算方式
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        ///  是否开启物料序列号
        /// </summary>
        public int IfSerial { get; set; }

        /// <summary>
        ///  物料序列号个数
        /// </summary>
        public int SerialCount { get; set; }

        /// <summary>
        ///  是否组合商品
        /// </summary>
        public int Iscombinationproduct { get; set; }

        /// <summary>
        /// 货号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        ///  生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        ///  有效日期
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        ///  物料序列号
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        ///  备注1
        /// </summary>
        public string Remarks1 { get; set; }

        /// <summary>
        ///  备注2
        /// </summary>
        public string Remarks2 { get; set; }

        /// <summary>
        ///  计划单编号
        /// </summary>
        public string PlanBillCode { get; set; } = "";

        /// <summary>
        /// 实际辅助数量
        /// </summary>
        public decimal MaterialQty { get; set; }


        /// <summary>
        /// 源头单据内码
        /// </summary>
        public long SaleOrderBillnumberId { get; set; }

        /// <summary>
        /// 源头单据类型
        /// </summary>
        public int SaleOrderBillType { get; set; }

        /// <summary>
        /// 源头单据编号
        /// </summary>
        public string SaleOrderBillcode { get; set; } = "";

        /// <summary>
        /// 计划单据类型
        /// </summary>
        public int PlanBillType { get; set; }

        /// <summary>
        /// 计划单单号内码
        /// </summary>
        public long PlanBillnumberId { get; set; }

        /// <summary>
        /// 序列号个数
        /// </summary>
        public int SerialLength { get; set; }

        /// <summary>
        /// 是否是服务类物料
        /// </summary>
        public bool IsService { get; set; }

        /// <summary>
        /// 是否可以使用商品备号
        /// </summary>
        public bool IfUseGoodsNum { get; set; }

        /// <summary>
        ///  其他费用金额
        /// </summary>
        public decimal OtherFee { get; set; }

        /// <summary>
        /// 分摊比
        /// </summary>
        public decimal ShareRate { get; set; }

        /// <summary>
        /// 物料类型
        /// </summary>
        public int Producttype { get; set; }

        /// <summary>
        /// 分摊来源PID
        /// </summary>
        public int MainProductPID { get; set; }

        /// <summary>
        /// 分摊来源代码
        /// </summary>
        public string MainProductUsercode { get; set; }

        /// <summary>
        /// 分摊来源名称
        /// </summary>
        public string MainProductName { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 前台生成明细行号
        /// </summary>
        public long RowNum { get; set; }

        /// <summary>
        /// 客户内码
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        ///  汇率
        /// </summary>
        public decimal Rate { get; set; }
        /// <summary>
        ///  业务往来单位名称
        /// </summary>
        public string BfullName { get; set; } = "";
        #endregion
    }
}
