#nullable disable
using System;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeDoneComputing.Entity;

/// <summary>
/// One row of stock for a material, keyed by BOM row through BomID and ItemID rather than by PID
/// alone, so the same part on two BOM rows holds two rows here. The LastRow and LastSets fields and
/// FirstCalculate carry state from one calculation pass to the next, and all quantities are decimal
/// so fractional usage is kept exact.
/// </summary>
[Serializable]
[EntityClass(LowerCaseKey = true)]
public class MaterialStock : IObjectClone
{
    /// <summary>
    /// 存货行号
    /// </summary>
    public int Index { get; set; }
    /// <summary>
    /// 存货编码
    /// </summary>
    public int PID { get; set; }
    /// <summary>
    /// 存货名称
    /// </summary>
    public string ProductFullName { get; set; }
    /// <summary>
    /// 存货代码
    /// </summary>
    public string ProductUserCode { get; set; }
    /// <summary>
    /// BOM编码
    /// </summary>
    public int BomID { get; set; }
    /// <summary>
    /// BOM行号
    /// </summary>
    public int ItemID { get; set; }
    /// <summary>
    /// 账面数
    /// </summary>
    public decimal AccountQty { get; set; }
    /// <summary>
    /// 期初库存数量
    /// </summary>
    public decimal IniAccountQty { get; set; }
    /// <summary>
    /// 处于流转状态的数量
    /// </summary>
    public decimal InProgressAccountQty { get; set; }
    /// <summary>
    /// 本行结果数量
    /// </summary>
    public decimal LastRowQty { get; set; }
    /// <summary>
    /// 本行父存货结果数量
    /// </summary>
    public decimal LastRowProductQty { get; set; }
    /// <summary>
    /// 上一批次的套数
    /// </summary>
    public decimal LastSetsQty { get; set; }
    /// <summary>
    /// 是否第一次计算
    /// </summary>
    public bool FirstCalculate { get; set; }
    /// <summary>
    ///已完工数量
    /// </summary>
    public decimal DoneQty { get; set; }
}
