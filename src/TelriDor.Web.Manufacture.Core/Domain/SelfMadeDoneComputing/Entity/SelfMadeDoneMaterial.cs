#nullable disable
using System;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeDoneComputing.Entity;

/// <summary>
/// Result row for one material line under a parent product, tied to the parent's BOM row by
/// ProductBomID and ProductItemID and to its own row by BomID and ItemID. Per the field comments,
/// RequiredQty is Qty times the unfinished rate, so with Qty 100 and 30 percent unfinished it is
/// 30, and RemainQty is the book stock minus the stock actually taken, expected to stay at or above
/// zero. Note that UsedQty and UseQty are separate fields with different meanings, so keep them
/// apart when mapping. Level gives the depth in the BOM tree.
/// </summary>
[Serializable]
[EntityClass(LowerCaseKey = true)]
public class SelfMadeDoneMaterial : IObjectClone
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
    /// 存货名称
    /// </summary>
    public string ProductFullName { get; set; }
    /// <summary>
    /// 存货代码
    /// </summary>
    public string ProductUserCode { get; set; }
    /// <summary>
    /// 存货BOM版本
    /// </summary>
    public string ProductBomVersion { get; set; }
    /// <summary>
    /// 存货BOM编码
    /// </summary>
    public int ProductBomID { get; set; }
    /// <summary>
    /// 存货BOM行号
    /// </summary>
    public int ProductItemID { get; set; }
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
    /// 账面库存
    /// </summary>
    public decimal MQty { get; set; }
    /// <summary>
    /// 本次工单（计划）产生的需求数（含损耗，BOM实际用量 * 产品结果数量）
    /// </summary>
    public decimal Qty { get; set; }
    /// <summary>
    /// 需替代库存数=本次工单需求数×未完工率（含损耗，实际用量，BOM实际用量 * 产品结果数量 * 未完工率 = 本次工单需求数 * 未完工率）
    /// </summary>
    public decimal RequiredQty { get; set; }
    /// <summary>
    /// 父存货结果数 = 本次工单数+父存货未完工数
    /// </summary>
    public decimal ProductQty { get; set; }
    /// <summary>
    /// 已完工数量
    /// </summary>
    public decimal ProductDoneQty { get; set; }
    /// <summary>
    /// 已消耗数量（库存消耗数量，在某些环节已经处于时外了，需替代库存数-到达数 </summary>
    public decimal UsedQty { get; set; }
    /// <summary>
    /// 未完工需求数（即在工序流转中尚未进入配料库的需求数）=（1-实际合格数/需求数）*需求数=未完工率*需求数   
    /// </summary>
    public decimal UnReachQty { get; set; }
    /// <summary>
    /// 父项未完工需求数（即在工序流转中的需求数）=（1-实际合格数/需求数）*需求数   
    /// </summary>
    public decimal ProductUnReachQty { get; set; }
    /// <summary>
    /// 实占库存= 需替代库存数-本次工单需求数（需求数不是账面库存-已使用数量 并不一定全部用尽）
    /// </summary>
    public decimal UseQty { get; set; }
    /// <summary>
    /// 剩余库存 = 账面库存数 - 实占库存 >= 0 ( 账面库存数 - 需替代库存数 >=0 )
    /// </summary>
    public decimal RemainQty { get; set; }
    /// <summary>
    /// 账面库存=账面数量
    /// </summary>
    public decimal AccountQty { get; set; }
    /// <summary>
    /// 已完工数量
    /// </summary>
    public decimal DoneQty { get; set; }
    /// <summary>
    /// 期初存货数量-流转状态
    /// </summary>
    public decimal IniTotalQty { get; set; }
    /// <summary>
    /// 实际总量 = 账面库存数 - 流转状态数量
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
    /// 已完工数量 0=全部未完工 x<a_Qty 部分完工 =a_Qty -- 全部完工 a_Qty + a_AccountUsedQty 
    /// </summary>
    public decimal ReachQty { get; set; }
    /// <summary>
    /// 损耗率
    /// </summary>
    public decimal LossRate { get; set; }
    /// <summary>
    /// 层级
    /// </summary>
    public int Level { get; set; }
    /// <summary>
    /// 物料基于版本却分领料
    /// </summary>
    public int MUID { get; set; }
    /// <summary>
    /// 备注
    /// </summary>
    public string Remarks { get; set; }
    /// <summary>
    /// 当前BOM行存货名称
    /// </summary>
    public string MaterialFullName { get; set; }
    /// <summary>
    /// 当前BOM行存货代码
    /// </summary>
    public string MaterialUserCode { get; set; }
    /// <summary>
    /// 当前BOM行物料名称
    /// </summary>
    public string IFullName { get; set; }
    /// <summary>
    /// 物料类别ID
    /// </summary>
    public int ItemTypeID { get; set; }
    /// <summary>
    /// 生产创建数量 对应种类
    /// </summary>
    public decimal CreateQty { get; set; }
}
