#nullable disable
using System;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeDoneComputing.Entity;

/// <summary>
/// Result row for one product or part line after the finished-goods calculation. ProductQty is this
/// order's quantity plus the parent's unfinished quantity, as the existing field comment states;
/// ReachQty runs from 0 for nothing finished up to Qty for all finished. RowIndex and ShowOrder set
/// display order and are not keys.
/// </summary>
[Serializable]
[EntityClass(LowerCaseKey = true)]
public class SelfMadeDoneProduct : IObjectClone
{
    /// <summary>
    /// BOM行数 显示执行完工计算后的结果
    /// </summary>
    public int RowIndex { get; set; }
    /// <summary>
    /// BOM显示顺序
    /// </summary>
    public int ShowOrder { get; set; }
    /// <summary>
    /// 选中
    /// </summary>
    public bool Selected { get; set; }  
    /// <summary>
    /// BillNumberID
    /// </summary>
    public long BillNumberID { get; set; }
    /// <summary>
    /// 明细ID
    /// </summary>
    public long ID { get; set; }
    /// <summary>
    /// 生成关系
    /// </summary>
    public long RelativeProductRowID { get; set; }
    /// <summary>
    /// 父存货ID
    /// </summary>
    public int ProductPID { get; set; }
    /// <summary>
    /// 部件编码
    /// </summary>
    public int PID { get; set; }
    /// <summary>
    /// 部件名称
    /// </summary>
    public string FullName { get; set; }
    /// <summary>
    /// 部件代码
    /// </summary>
    public string UserCode { get; set; }
    /// <summary>
    /// BOM编码
    /// </summary>
    public int BomID { get; set; }
    /// <summary>
    /// BOM行号
    /// </summary>
    public int ItemID { get; set; }
    /// <summary>
    /// 账面结余数量 对应账面库存数量
    /// </summary>
    public decimal AccountQty { get; set; }
    /// <summary>
    /// 本次工单数量
    /// </summary>
    public decimal Qty { get; set; }
    /// <summary>
    /// 本次工单未完工数量
    /// </summary>
    public decimal UnReachQty { get; set; }
    /// <summary>
    /// 父存货结果数 = 本次工单数+父存货未完工数
    /// </summary>
    public decimal ProductQty { get; set; }
    /// <summary>
    /// 已完工数量
    /// </summary>
    public decimal DoneQty { get; set; }
    /// <summary>
    /// 父存货已完工数量
    /// </summary>
    public decimal ProductDoneQty { get; set; }
    /// <summary>
    /// 实占库存
    /// </summary>
    public decimal AccountUsedQty { get; set; }
    /// <summary>
    /// 剩余库存
    /// </summary>
    public decimal AccountRemainedQty { get; set; }
    /// <summary>
    /// 存货名称
    /// </summary>
    public string ProductFullName { get; set; }
    /// <summary>
    /// 存货代码
    /// </summary>
    public string ProductUserCode { get; set; }
    /// <summary>
    /// 总装配数量
    /// </summary>
    public decimal TotalQty { get; set; }
    /// <summary>
    /// 车间装配数量
    /// </summary>
    public decimal WorkShopQty { get; set; }
    /// <summary>
    /// 分包装配数量
    /// </summary>
    public decimal SubcontractQty { get; set; }
    /// <summary>
    /// 单据类型
    /// </summary>
    public int BillType { get; set; }
    /// <summary>
    /// 仓库ID
    /// </summary>
    public int WID { get; set; }
    /// <summary>
    /// 建档人ID
    /// </summary>
    public int UID { get; set; }
    /// <summary>
    /// 客户ID
    /// </summary>
    public int ClientBID { get; set; }
    /// <summary>
    /// 计划开始时间
    /// </summary>
    public DateTime StartDate { get; set; }
    /// <summary>
    /// 计划完工时间
    /// </summary>
    public DateTime EndDate { get; set; }
    /// <summary>
    /// 标准用时
    /// </summary>
    public decimal TaskTime { get; set; }
    /// <summary>
    /// 备注
    /// </summary>
    public string Remarks { get; set; }
    /// <summary>
    /// 已完工数量 0=全部未完工 x<a_Qty 部分完工 =a_Qty -- 全部完工 a_Qty + a_AccountUsedQty 
    /// </summary>
    public decimal ReachQty { get; set; }
    /// <summary>
    /// BOM版本
    /// </summary>
    public string BomVersion { get; set; }
}
