using System;
using System.Collections.Generic;
using TelriDor.Web.FrameWorks;
using Galbenia;
using TelriDor.Web.Models;   

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterialBack
{
    #region 成品DTO

    /// <summary>
    /// 保存成品回冲单/// </summary>
    [Serializable]
    public class SelfMadeMaterialBackBill_Product_SaveDto :  IBillDetailsIDAgreeOn, IPtypeEntityAgreeOn_Int, IBillDetailsFloatQtyPropertyAgreeOn, IBillDetailsQtyPropertyAgreeOn
    {
        /// <summary>
     /// 前台行号/// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        ///单据编号
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        ///单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        ///ID（不要改，程序要用）
     /// </summary>
        public int ID { get; set; }
        /// <summary>
        ///来源单据编号
        /// </summary>
        public long TaskBillNumberID { get; set; }
        /// <summary>
        ///来源单据类型（暂时取值为Task）
        /// </summary>
        public int TaskBillType { get; set; }
        /// <summary>
        ///来源单据ID
        /// </summary>
        public int TaskBillID { get; set; }
        /// <summary>
        /// Code of the source task bill, kept as text beside its number, type and ID above. Nothing
        /// in this class keeps the four in agreement. The code defaults to null when the client
        /// omits it, unlike Draft, which defaults to true.
        /// </summary>
        public string TaskBillCode { get; set; }
        /// <summary>
        ///物料
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        ///生产配方
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        ///半成品类型
        /// </summary>
        public int SelfMadeType { get; set; }
        /// <summary>
        ///成品类型
        /// </summary>
        public int ItemID { get; set; }
        /// <summary>
        ///成品类型名称
        /// </summary>
        public string ItemName { get; set; }
        /// <summary>
        ///成品数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        ///单位
       /// </summary>
        public int UID { get; set; }
        /// <summary>
        ///折算单位
        /// </summary>
        public int FloatUID { get; set; }
        /// <summary>
        ///折算比率
        /// </summary>
        public decimal FloatUnitRate { get; set; }
        /// <summary>
        ///折算描述
        /// </summary>
        public string FloatUnitMsg { get; set; }
        /// <summary>
        ///折算数量
      /// </summary>
        public decimal FloatQty { get; set; }
        /// <summary>
        ///生成批次
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        ///生产日期
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        ///有限日期
        /// </summary>
        public string ValidDate { get; set; }
        /// <summary>
        ///备注
        /// </summary>
        public string Remarks { get; set; }
       /// <summary>
        ///相关行ID
        /// </summary>
        public int RelativeProductRowID { get; set; }
        /// <summary>
        ///显示顺序
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        ///是否将数据显示为红字
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        ///成本法
        /// </summary>
        public int CostingMethod { get; set; }
        /// <summary>
        ///是否存为草稿
        /// </summary>
        public bool Draft { get; set; } = true;//且因为BASEGRID在拆分页面时,用grid的value序列化,所以引发的值丢失,会被后台接受为default

        ////记录在表头的部分
        public string UserCode { get; set; }
        /// <summary>
        ///职员姓名
        /// </summary>
        public string FullName { get; set; }


        /// <summary>
        /// 大工序（记录在表头的部分）
        /// </summary>
        public int ProcedureType { get; set; }
        /// <summary>
        /// 保存生产计算明细，在保存的时候赋值
        /// </summary>
        public List<SelfMadeMaterial.SelfMadeMaterialBillProductMaterialQtyDto> ProcedureMaterial { get; set; }
        /// <summary>
        /// 任务单生成退料单时带任务单号
        /// </summary>
        public string Source { get; set; }
        public decimal MQty { get; set; }
        public decimal CurNum { get; set; }
    }

    /// <summary>
    /// 保存成品回冲单/// </summary>
    [Serializable]
    [Galbenia.Web.Ajax.EntityClassAttribute(LowerCaseKey = true)]
    public class SelfMadeMaterialBackBillProductMaterialQtyDto :IDto, IBillDetailsIDAgreeOn
    {
        /// <summary>
        ///行编号（前台排序标记）
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        ///单据编号
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        ///单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        ///单据ID
        /// </summary>
        public long BillID { get; set; }
        /// <summary>
        ///ID（不要改，程序要用）
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        ///排序ID
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        ///大工序
        /// </summary>
        public int ProcedureID { get; set; }
        /// <summary>
        ///数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        ///备注
        /// </summary>
        public string Remarks { get; set; }
    }

    #endregion
}
