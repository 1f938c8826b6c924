using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.Save
{
    /// <summary> 
    /// 委外及未匹配生产任务收货单资料 Dto 
    /// </summary> 
    public class SubcontractReceiveBill_Product_SaveDto : IBillDetailsIDAgreeOn, IBillDetailsIDAgreeOn<int>, IBillDetailsFloatQtyPropertyAgreeOn
    {
        /// <summary>
        /// 分摊比
        /// </summary>
        private decimal shareRate;

        /// <summary>
        /// 行号
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 单据内码
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 单据编号内码
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 来源失败单单据内码
        /// </summary>
		public long FromFailBillID { get; set; }

        /// <summary>
        /// 来源生产计划单单号内码
        /// </summary>
        public long FromBillNumberID { get; set; }


        /// <summary>
        /// 来源生产计划单单据类型
        /// </summary>        
        public int FromBillType { get; set; }


        /// <summary>
        /// 来源生产计划单单据编号内码
        /// </summary>
		public long FromBillID { get; set; }


        /// <summary>
        /// 来源生产计划单据编码
        /// </summary>
		public string FromBillCode { get; set; }


        /// <summary>
        /// 任务单单号内码
        /// </summary>
		public long TaskBillNumberID { get; set; }

        /// <summary>
        /// 任务单单据类型
        /// </summary>
        public int TaskBillType { get; set; }

        /// <summary>
        /// 任务单单据编号内码
        /// </summary>
		public long TaskBillID { get; set; }

        /// <summary>
        /// 任务单据编码
        /// </summary>
		public string TaskBillCode { get; set; }

        /// <summary>
        /// 仓库内码
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        public string KFullName { get; set; }

        /// <summary>
        /// 货位内码
        /// </summary>
        public int CargoID { get; set; }

        /// <summary>
        /// 货位名称
        /// </summary>
        public string CargoFullName { get; set; }
        /// <summary>
        /// 完成物料内码
        /// </summary>
		public int ItemID { get; set; }

        /// <summary>
        /// 完成物料名称
        /// </summary>
		public string ItemName { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 计量单位内码
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        /// 计量单位
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        ///  实际辅计量数量
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        ///  实际辅计量占比
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        ///  实际辅计量内码
        /// </summary>
        public int FloatUID { get; set; }

        /// <summary>
        ///  实际辅计量名称
        /// </summary>
        public string FloatUnit { get; set; }

        /// <summary>
        ///  实际辅计量公式
        /// </summary>
        public string FloatUnitMsg { get; set; }

        /// <summary>
        /// 货号
        /// </summary>
		public string GoodsNumber { get; set; }

        /// <summary>
        ///  生产日期
        /// </summary>
		public string ProduceDate { get; set; }

        /// <summary>
        /// 有效日期
        /// </summary>
		public string ValidDate { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
		public string Remarks { get; set; }

        /// <summary>
        /// 收货类型
        /// </summary>
		public int SubcontractType { get; set; }
        /// <summary>
        /// 完工确认
        /// </summary>      
        public int FinishType { get; set; }
        /// <summary>
        /// 实际用时
        /// </summary>
        public decimal ActualTime { get; set; }
        /// <summary>
        /// 计价单价
        /// </summary>        
        public decimal? Price { get; set; }

        /// <summary>
        /// 计价总价 
        /// </summary>
        public decimal? Total { get; set; }

        /// <summary>
        /// 计价本位币单价
        /// </summary>
        public decimal? NPrice { get; set; }

        /// <summary>
        /// 计价本位币总价
        /// </summary>
        public decimal? NTotal { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
        public decimal? Tax { get; set; }

        /// <summary>
        /// 含税单价
        /// </summary>
        public decimal? TaxPrice { get; set; }

        /// <summary>
        /// 含税总金额
        /// </summary>
        public decimal? TaxTotal { get; set; }
        /// <summary>
        /// 税额
        /// </summary>
        public decimal? TaxMoney { get; set; }

        /// <summary>
        /// 本位币含税单价
        /// </summary>
        public decimal? NTaxPrice { get; set; }

        /// <summary>
        /// 本位币含税总金额
        /// </summary>
        public decimal? NTaxTotal { get; set; }

        /// <summary>
        /// 本位币税额
        /// </summary>
        public decimal? NTaxMoney { get; set; }

        /// <summary>
        /// 其他费用金额
        /// </summary>
        public decimal? OtherFee { get; set; }

        /// <summary>
        /// 本位币其他费用金额
        /// </summary>
        public decimal? NOtherFee { get; set; }

        /// <summary>
        ///  成本单价
        /// </summary>		
        public decimal? CostPrice { get; set; }

        /// <summary>
        ///  成本金额
        /// </summary>
        public decimal? CostTotal { get; set; }

        /// <summary>
        /// 总费用
        /// </summary>
        public decimal FeeTotal { get; set; }

        /// <summary>
        /// 本位币总费用
        /// </summary>
        public decimal NFeeTotal { get; set; }

        /// <summary>
        /// 单据分录所属门店
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 是否被置为草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 红蓝字
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 关联的产品单据行号
        /// </summary>
        public int RelativeProductRowID { get; set; }


        /// <summary>
        ///  物料序列号
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        ///  是否开启物料序列号
        /// </summary>
        public int IfSerial { get; set; }

        /// <summary>
        /// 物料序列号个数
        /// </summary>
        public int SerialLength { get; set; }

        /// <summary>
        ///  备注1
        /// </summary>
        public string Remarks1 { get; set; }

        /// <summary>
        ///  备注2
        /// </summary>
        public string Remarks2 { get; set; }

         
       
        #region 参考
        /// <summary>
        /// 物料代码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 物料名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 父ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 核算方式
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// 价格来源
        /// </summary>
        public string PriceSource { get; set; }

        /// <summary>
        /// 物料类型
        /// </summary>
        public int ProductType { get; set; }

        /// <summary>
        ///  分摊来源PID
        /// </summary>
        public long MainProductPID { get; set; }

        /// <summary>
        ///  是否已开票
        /// </summary>
        public int IfInvoice { get; set; }

        /// <summary>
        /// 分摊比
        /// </summary>
        [SkipHandler]
        public decimal ShareRate
        {
            // Returns the value as it was stored by the setter, which has already been through
            // ToPercentage. Reading it back does no further conversion.
            get => shareRate;
            // Every assignment goes through ToPercentage, including one made by a deserializer.
            // The stored value is therefore the converted form, not the raw input. Assigning an
            // already converted value converts it again, so do not feed the getter's result back
            // into this setter.
            set => shareRate = value.ToPercentage();
        }

        #endregion
    }



}
