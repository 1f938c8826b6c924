using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.Save
{
    /// <summary> 
    /// 委外及生产任务收货单物料 Dto 
    /// </summary> 
    public class SubcontractReceiveBill_Material_SaveDto : IDto, IBillDetailsIDAgreeOn, IBillDetailsIDAgreeOn<int>, IModel, IBillDetailsFloatQtyPropertyAgreeOn
    {
        /// <summary>
        /// Empty constructor, so every member starts at its type default: 0, false or null.
        /// Nullable amounts such as CostPrice start as null, not 0, so null means no reference cost
        /// was given.
        /// </summary>
        public SubcontractReceiveBill_Material_SaveDto() { }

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
        /// 任务单据号码
        /// </summary>
        public string TaskBillCode { get; set; }

        /// <summary>
        /// 物料内码
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 物料名称
        /// </summary>
        public string ItemName { get; set; }


        /// <summary>
        /// 物料数量
        /// </summary>
        public decimal Qty { get; set; }


        /// <summary>
        ///  成本单价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        ///  成本金额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        ///  参考成本单价
        /// </summary>
        public decimal? CostPrice { get; set; }

        /// <summary>
        ///  参考成本金额
        /// </summary>
        public decimal? CostTotal { get; set; }

        /// <summary>
        /// 单位内码
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        public string UNIT { get; set; }

        /// <summary>
        /// 基辅单位单价
        /// </summary>        
        public decimal MPrice { get; set; }

        /// <summary>
        /// 基辅单位
        /// </summary>        
        public int MUID { get; set; }

        /// <summary>
        /// 基辅单位
        /// </summary>        
        public string MUNIT { get; set; }

        /// <summary>
        /// 是否使用基本单位内码
        /// </summary>        
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        /// 基辅单位换算
        /// </summary>        
        public decimal MUnitRate { get; set; }

        /// <summary>
        /// 基辅单位换算公式
        /// </summary>        
        public string MUnitMsg { get; set; }

        /// <summary>
        /// 基辅单位数量
        /// </summary>        
        public decimal MQty { get; set; }

        /// <summary>
        /// 实际辅计量数量
        /// </summary>        
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 实际辅计量单位换算率
        /// </summary>         
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 实际辅计量单位内码
        /// </summary>        
        public int FloatUID { get; set; }

        /// <summary>
        /// 实际辅计量单位名称
        /// </summary>        
        public string FloatUnit { get; set; }

        /// <summary>
        /// 实际辅计量单位换算公式
        /// </summary>          
        public string FloatUnitMsg { get; set; }

        /// <summary>
        /// 货号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 生产日期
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
        ///  物料核算方式
        /// </summary>
        public int CostingMethod { get; set; }


        #region 其他参考数据

        /// <summary>
        /// 物料序列号
        /// </summary>
        [IgnoreColumn]
        public string Serial { get; set; }

        /// <summary>
        /// 是否开启物料序列号  1:是
        /// </summary>
        [IgnoreColumn]
        public int IfSerial { get; set; }

        /// <summary>
        /// 物料序列号个数
        /// </summary>
        [IgnoreColumn]
        public int SerialLength { get; set; }

        /// <summary>
        /// 备注1
        /// </summary>
        [IgnoreColumn]
        public string Remarks1 { get; set; }

        /// <summary>
        /// 备注2
        /// </summary>
        [IgnoreColumn]
        public string Remarks2 { get; set; }

        #endregion

        #region 参考

        /// <summary>
        /// 物料内码
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 父ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 物料代码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 物料名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 要求完成数量
        /// </summary>
        public decimal ProductQty { get; set; }
        /// <summary>
        /// 任务数量
        /// </summary>
        public decimal TaskQty { get; set; }
        #endregion


        /// <summary>
        /// BOM参考数量
        /// </summary>
        public decimal BomRefQty { get; set; }
    }
}
