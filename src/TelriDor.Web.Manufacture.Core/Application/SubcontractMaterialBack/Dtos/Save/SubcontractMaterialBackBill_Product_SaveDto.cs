using TelriDor;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractMaterialBack.Dtos.Save
{
    /// <summary>
    /// Finished product line sent when saving; not serializable and without lower-cased keys,
    /// unlike the material line.
    /// </summary>
    public class SubcontractMaterialBackBill_Product_SaveDto : IBillDetailsIDAgreeOn, IBillDetailsIDAgreeOn<int>, IDto, IPtypeEntityAgreeOn_Int, IBillDetailsFloatQtyPropertyAgreeOn, IBillDetailsQtyPropertyAgreeOn
    {
        /// <summary>
        /// Row index of the line on the client grid.
        /// </summary>
        public int __RowIndex { get; set; }
        
        public long BillNumberID { get; set; }
        
        public int BillType { get; set; }
        
        /// <summary>
        /// Line ID; with BillNumberID and BillType it identifies the line.
        /// </summary>
        public int ID { get; set; }
        
        /// <summary>
        /// 原始订单内码
        /// </summary>
        public long TaskBillNumberID { get; set; }
        
        /// <summary>
        /// 原始单据类型
        /// </summary>
        public int TaskBillType { get; set; }
        
        /// <summary>
        /// 原始单据内码
        /// </summary>
        public long TaskBillID { get; set; }
        
        /// <summary>
        /// 原始单据号
        /// </summary>
        public string TaskBillCode { get; set; }
        
        /// <summary>
        /// New lines start as drafts unless the caller clears this.
        /// </summary>
        public bool Draft { get; set; } = true;
        
        /// <summary>
        /// 委外加工单位
        /// </summary>
        public int ClientBID { get; set; }
        
        /// <summary>
        /// 委外类型
        /// </summary>
        public int SubcontractType { get; set; }
        
        
        /// <summary>
        /// 分支机构
        /// </summary>
        public int SID { get; set; }
        
        /// <summary>
        /// 产品
        /// </summary>
        public int PID { get; set; }
        
        /// <summary>
        /// 存货代码
        /// </summary>
        public string UserCode { get; set; }
        
        /// <summary>
        /// 存货名称
        /// </summary>
        public string FullName { get; set; }
        
        /// <summary>
        /// 产品ID
        /// </summary>
        public int ? ItemID { get; set; }
        
        /// <summary>
        /// 产品规格
        /// </summary>
        public string ItemName { get; set; }
        
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }
        
        /// <summary>
        /// 计价单位内码
        /// </summary>
        public int UID { get; set; }
        
        /// <summary>
        /// 辅助数量
        /// </summary>
        public decimal FloatQty { get; set; }
        
        /// <summary>
        /// 浮动系数
        /// </summary>
        public decimal FloatUnitRate { get; set; }
        
        /// <summary>
        /// 辅助计价单位内码
        /// </summary>
        public int FloatUID { get; set; }
        
        /// <summary>
        /// 辅助计价单位描述
        /// </summary>
        public string FloatUnitMsg { get; set; }
        
        /// <summary>
        /// 出厂编号
        /// </summary>
        public string GoodsNumber { get; set; }
        
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }
        
        /// <summary>
        /// 失效日期
        /// </summary>
        public string ValidDate { get; set; }
        
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        
        
        /// <summary>
        /// 红字否
        /// </summary>
        public int RedWord { get; set; }
        
        /// <summary>
        /// 序号
        /// </summary>
        public int ShowOrder { get; set; }
        
        /// <summary>
        /// 关联成品行号
        /// </summary>
        public int RelativeProductRowID { get; set; }

        }
}
