/*
 * Maps one detail row of the Bill_SubcontractReceiveBill_Product table to a serializable object.
 * Every property is an auto-property tagged with a ColumnMapper that names its column and SQL
 * type. The class has no logic of its own: the constructor is empty and no setter checks or
 * derives anything. Amounts, tax figures, invoice counters and unit conversions are therefore
 * stored exactly as callers set them. Links to other records are plain int columns, which hold 0
 * when left unset. The TableMapper's second argument is empty, whereas the index entity in this
 * document passes a table description there.
 */
using System;
using JalviTec.ORM;


namespace TelriDor.Repository.Entitys
{
  /// <summary>
  /// Bill_SubcontractReceiveBill_Product。
  /// </summary>
  [Serializable]
  [TableMapper("Bill_SubcontractReceiveBill_Product", "")]
  public class Bill_SubcontractReceiveBill_Product
  {
    //*****************************************************
    //Bill_SubcontractReceiveBill_Product实体类
    //*****************************************************

    #region 构造函数

    public Bill_SubcontractReceiveBill_Product()
    {
    }
    #endregion

    #region  属性

    /// <summary>
    /// 单据编号
    /// </summary>
    [ColumnMapper(ColumnName = "BillNumberId", ColumnDataType = "INT")]
    public int BillNumberId
    {
      // BillNumberId and BillType are plain ints, so an unset row carries 0 in both and nothing
      // here rejects that.
      get;
      set;
    }
    /// <summary>
    /// 单据类型
    /// </summary>
    [ColumnMapper(ColumnName = "BillType", ColumnDataType = "INT")]
    public int BillType
    {
      get;
      set;
    }
    /// <summary>
    /// ID is the only column in this class flagged IsIdentity, and unlike BillNumberID in the index
    /// entity it has no IsPrimaryKey flag.
    /// </summary>
    [ColumnMapper(ColumnName = "ID", ColumnDataType = "INT", IsIdentity = true)]
    public int ID
    {
      get;
      set;
    }
    /// <summary>
    /// 任务单据编号
    /// </summary>
    [ColumnMapper(ColumnName = "TaskBillNumberID", ColumnDataType = "INT")]
    public int TaskBillNumberID
    {
      // The TaskBill and FromBill columns each form a number/type/ID triple, like BillNumberId,
      // BillType and ID; nothing here checks that all three are filled in together.
      get;
      set;
    }
    /// <summary>
    /// 任务单据类型
    /// </summary>
    [ColumnMapper(ColumnName = "TaskBillType", ColumnDataType = "INT")]
    public int TaskBillType
    {
      get;
      set;
    }
    /// <summary>
    /// 任务单据内码
    /// </summary>
    [ColumnMapper(ColumnName = "TaskBillID", ColumnDataType = "INT")]
    public int TaskBillID
    {
      get;
      set;
    }
    /// <summary>
    /// 外协往来单位ID
    /// </summary>
    [ColumnMapper(ColumnName = "PID", ColumnDataType = "INT")]
    public int PID
    {
      get;
      set;
    }
    /// <summary>
    /// 外协往来单位仓库ID
    /// </summary>
    [ColumnMapper(ColumnName = "KID", ColumnDataType = "INT")]
    public int KID
    {
      get;
      set;
    }
    /// <summary>
    /// 批号
    /// </summary>
    [ColumnMapper(ColumnName = "CargoID", ColumnDataType = "INT")]
    public int CargoID
    {
      get;
      set;
    }
    /// <summary>
    /// 货品ID
    /// </summary>
    [ColumnMapper(ColumnName = "ItemID", ColumnDataType = "INT")]
    public int ItemID
    {
      get;
      set;
    }
    /// <summary>
    /// 货品数量
    /// </summary>
    [ColumnMapper(ColumnName = "Qty", ColumnDataType = "NUMERIC(28,8)")]
    public decimal Qty
    {
      // NUMERIC(28,8) keeps at most 20 integer digits and 8 fractional digits. A C# decimal can
      // carry more, for example 1.123456789, so such a value is not stored at full precision.
      get;
      set;
    }
    /// <summary>
    /// 单位
    /// </summary>
    [ColumnMapper(ColumnName = "UID", ColumnDataType = "INT")]
    public int UID
    {
      get;
      set;
    }
    /// <summary>
    /// 辅助数量
    /// </summary>
    [ColumnMapper(ColumnName = "FloatQty", ColumnDataType = "NUMERIC(28,8)")]
    public decimal FloatQty
    {
      // Changing Qty leaves FloatQty, FloatUnitRate, FloatUID and FloatUnitMsg untouched, so
      // callers must keep the auxiliary-unit columns consistent themselves.
      get;
      set;
    }
    /// <summary>
    /// 辅助单位比率
    /// </summary>
    [ColumnMapper(ColumnName = "FloatUnitRate", ColumnDataType = "NUMERIC(28,8)")]
    public decimal FloatUnitRate
    {
      get;
      set;
    }
    /// <summary>
    /// 辅助单位
    /// </summary>
    [ColumnMapper(ColumnName = "FloatUID", ColumnDataType = "INT")]
    public int FloatUID
    {
      get;
      set;
    }
    /// <summary>
    /// 辅助单位信息
    /// </summary>
    [ColumnMapper(ColumnName = "FloatUnitMsg", ColumnDataType = "NVARCHAR(100)")]
    public string FloatUnitMsg
    {
      get;
      set;
    }
    /// <summary>
    /// 货号
    /// </summary>
    [ColumnMapper(ColumnName = "GoodsNumber", ColumnDataType = "NVARCHAR(200)")]
    public string GoodsNumber
    {
      get;
      set;
    }
    /// <summary>
    /// 生产日期
    /// </summary>
    [ColumnMapper(ColumnName = "ProduceDate", ColumnDataType = "NVARCHAR(200)")]
    public string ProduceDate
    {
      // Production and expiry dates are NVARCHAR(200) strings rather than DateTime, so no parsing
      // or format check happens here and null is allowed. Comparing them as strings orders them
      // correctly only if every writer uses the same sortable format.
      get;
      set;
    }
    /// <summary>
    /// 有效日期
    /// </summary>
    [ColumnMapper(ColumnName = "ValidDate", ColumnDataType = "NVARCHAR(200)")]
    public string ValidDate
    {
      get;
      set;
    }
    /// <summary>
    /// 备注
    /// </summary>
    [ColumnMapper(ColumnName = "Remarks", ColumnDataType = "NVARCHAR(600)")]
    public string Remarks
    {
      get;
      set;
    }
    /// <summary>
    /// 外协类型
    /// </summary>
    [ColumnMapper(ColumnName = "SubcontractType", ColumnDataType = "TINYINT")]
    public byte SubcontractType
    {
      // TINYINT maps to byte, whose range is 0 to 255, so a caller converting from an int must
      // cast.
      get;
      set;
    }
    /// <summary>
    /// 结束方式
    /// </summary>
    [ColumnMapper(ColumnName = "FinishType", ColumnDataType = "INT")]
    public int FinishType
    {
      get;
      set;
    }
    /// <summary>
    /// 实际工时
    /// </summary>
    [ColumnMapper(ColumnName = "ActualTime", ColumnDataType = "NUMERIC(28,8)")]
    public decimal ActualTime
    {
      get;
      set;
    }
    /// <summary>
    /// 单价
    /// </summary>
    [ColumnMapper(ColumnName = "Price", ColumnDataType = "NUMERIC(28,8)")]
    public decimal Price
    {
      // Price, Total and the tax columns below are independent stored values: setting Qty or Price
      // does not recompute Total, TaxTotal or TaxMoney.
      get;
      set;
    }
    /// <summary>
    /// 金额
    /// </summary>
    [ColumnMapper(ColumnName = "Total", ColumnDataType = "NUMERIC(28,8)")]
    public decimal Total
    {
      get;
      set;
    }
    /// <summary>
    /// Each N-prefixed money column pairs with the unprefixed column of the same name and type. The
    /// only existing description of one, on NIniInvoiceMoney, calls it a base-currency amount, and
    /// no conversion between a pair happens in this class.
    /// </summary>
    [ColumnMapper(ColumnName = "NPrice", ColumnDataType = "NUMERIC(28,8)")]
    public decimal NPrice
    {
      get;
      set;
    }
    [ColumnMapper(ColumnName = "NTotal", ColumnDataType = "NUMERIC(28,8)")]
    public decimal NTotal
    {
      get;
      set;
    }
    /// <summary>
    /// 税率
    /// </summary>
    [ColumnMapper(ColumnName = "Tax", ColumnDataType = "NUMERIC(28,8)")]
    public decimal Tax
    {
      get;
      set;
    }
    /// <summary>
    /// 含税单价
    /// </summary>
    [ColumnMapper(ColumnName = "TaxPrice", ColumnDataType = "NUMERIC(28,8)")]
    public decimal TaxPrice
    {
      get;
      set;
    }
    /// <summary>
    /// 含税金额
    /// </summary>
    [ColumnMapper(ColumnName = "TaxTotal", ColumnDataType = "NUMERIC(28,8)")]
    public decimal TaxTotal
    {
      get;
      set;
    }
    /// <summary>
    /// 税额
    /// </summary>
    [ColumnMapper(ColumnName = "TaxMoney", ColumnDataType = "NUMERIC(28,8)")]
    public decimal TaxMoney
    {
      get;
      set;
    }
    [ColumnMapper(ColumnName = "NTaxPrice", ColumnDataType = "NUMERIC(28,8)")]
    public decimal NTaxPrice
    {
      get;
      set;
    }
    [ColumnMapper(ColumnName = "NTaxTotal", ColumnDataType = "NUMERIC(28,8)")]
    public decimal NTaxTotal
    {
      get;
      set;
    }
    [ColumnMapper(ColumnName = "NTaxMoney", ColumnDataType = "NUMERIC(28,8)")]
    public decimal NTaxMoney
    {
      get;
      set;
    }
    /// <summary>
    /// 分摊加工费
    /// </summary>
    [ColumnMapper(ColumnName = "ShareProcessingCosts", ColumnDataType = "NUMERIC(28,8)")]
    public decimal ShareProcessingCosts
    {
      // The Share* columns hold portions that have already been allocated; the allocation itself
      // is not computed here.
      get;
      set;
    }
    /// <summary>
    /// 分摊运费
    /// </summary>
    [ColumnMapper(ColumnName = "ShareOtherFee", ColumnDataType = "NUMERIC(28,8)")]
    public decimal ShareOtherFee
    {
      get;
      set;
    }
    /// <summary>
    /// 分摊其它费用
    /// </summary>
    [ColumnMapper(ColumnName = "ShareFee", ColumnDataType = "NUMERIC(28,8)")]
    public decimal ShareFee
    {
      get;
      set;
    }
    /// <summary>
    /// 其它费用
    /// </summary>
    [ColumnMapper(ColumnName = "OtherFee", ColumnDataType = "NUMERIC(28,8)")]
    public decimal OtherFee
    {
      get;
      set;
    }
    [ColumnMapper(ColumnName = "NOtherFee", ColumnDataType = "NUMERIC(28,8)")]
    public decimal NOtherFee
    {
      get;
      set;
    }
    /// <summary>
    /// 合计费用
    /// </summary>
    [ColumnMapper(ColumnName = "TotalFee", ColumnDataType = "NUMERIC(28,8)")]
    public decimal TotalFee
    {
      // TotalFee is not derived from OtherFee or the Share* columns; whatever total the caller
      // assigns is the value that is mapped.
      get;
      set;
    }
    [ColumnMapper(ColumnName = "NTotalFee", ColumnDataType = "NUMERIC(28,8)")]
    public decimal NTotalFee
    {
      get;
      set;
    }
    /// <summary>
    /// 成本价
    /// </summary>
    [ColumnMapper(ColumnName = "CostPrice", ColumnDataType = "NUMERIC(28,8)")]
    public decimal CostPrice
    {
      get;
      set;
    }
    /// <summary>
    /// 成本金额
    /// </summary>
    [ColumnMapper(ColumnName = "CostTotal", ColumnDataType = "NUMERIC(28,8)")]
    public decimal CostTotal
    {
      get;
      set;
    }
    /// <summary>
    /// 分支机构id
    /// </summary>
    [ColumnMapper(ColumnName = "SID", ColumnDataType = "INT")]
    public int SID
    {
      get;
      set;
    }
    /// <summary>
    /// BIT maps to bool, so a new instance starts with Draft false until it is set.
    /// </summary>
    [ColumnMapper(ColumnName = "Draft", ColumnDataType = "BIT")]
    public bool Draft
    {
      get;
      set;
    }
    /// <summary>
    /// RedWord is a TINYINT byte rather than a BIT, so it can hold values other than 0 and 1, and
    /// this class does not restrict them.
    /// </summary>
    [ColumnMapper(ColumnName = "RedWord", ColumnDataType = "TINYINT")]
    public byte RedWord
    {
      get;
      set;
    }
    /// <summary>
    /// ShowOrder defaults to 0 and duplicates are not prevented here, so several rows left unset
    /// all share the same order value.
    /// </summary>
    [ColumnMapper(ColumnName = "ShowOrder", ColumnDataType = "INT")]
    public int ShowOrder
    {
      get;
      set;
    }
    /// <summary>
    /// 关联产品记录行ID
    /// </summary>
    [ColumnMapper(ColumnName = "RelativeProductRowID", ColumnDataType = "INT")]
    public int RelativeProductRowID
    {
      get;
      set;
    }
    /// <summary>
    /// BackQty and BackFloatQty have the same type as Qty and FloatQty but are separate columns;
    /// nothing here keeps them in step with, or below, Qty.
    /// </summary>
    [ColumnMapper(ColumnName = "BackQty", ColumnDataType = "NUMERIC(28,8)")]
    public decimal BackQty
    {
      get;
      set;
    }
    [ColumnMapper(ColumnName = "BackFloatQty", ColumnDataType = "NUMERIC(28,8)")]
    public decimal BackFloatQty
    {
      get;
      set;
    }
    /// <summary>
    /// 已开票金额
    /// </summary>
    [ColumnMapper(ColumnName = "InvoiceMoney", ColumnDataType = "NUMERIC(28,8)")]
    public decimal InvoiceMoney
    {
      get;
      set;
    }
    [ColumnMapper(ColumnName = "NInvoiceMoney", ColumnDataType = "NUMERIC(28,8)")]
    public decimal NInvoiceMoney
    {
      get;
      set;
    }
    /// <summary>
    /// 已开票基本单位数量
    /// </summary>
    [ColumnMapper(ColumnName = "InvoiceMQty", ColumnDataType = "NUMERIC(28,8)")]
    public decimal InvoiceMQty
    {
      get;
      set;
    }
    /// <summary>
    /// 开票单行是否结束
    /// </summary>
    [ColumnMapper(ColumnName = "IsInvoiceDone", ColumnDataType = "TINYINT")]
    public byte IsInvoiceDone
    {
      // IsInvoiceDone and IsInvoiceStop are byte flags, not bool, so any value from 0 to 255 is
      // accepted. The class sets neither one from InvoiceMoney or InvoiceMQty.
      get;
      set;
    }
    /// <summary>
    /// 开票单行是否终止
    /// </summary>
    [ColumnMapper(ColumnName = "IsInvoiceStop", ColumnDataType = "TINYINT")]
    public byte IsInvoiceStop
    {
      get;
      set;
    }
    /// <summary>
    /// 期初已开票金额(单明细行)
    /// </summary>
    [ColumnMapper(ColumnName = "IniInvoiceMoney", ColumnDataType = "NUMERIC(28,8)")]
    public decimal IniInvoiceMoney
    {
      // The Ini* opening figures are kept apart from InvoiceMoney and InvoiceMQty; no code here
      // adds them together.
      get;
      set;
    }
    /// <summary>
    /// 期初已开票本位币金额(单明细行)
    /// </summary>
    [ColumnMapper(ColumnName = "NIniInvoiceMoney", ColumnDataType = "NUMERIC(28,8)")]
    public decimal NIniInvoiceMoney
    {
      get;
      set;
    }
    /// <summary>
    /// 期初已开票基本单位数量(单明细行)
    /// </summary>
    [ColumnMapper(ColumnName = "IniInvoiceMQty", ColumnDataType = "NUMERIC(28,8)")]
    public decimal IniInvoiceMQty
    {
      get;
      set;
    }
    /// <summary>
    /// 单价来源
    /// </summary>
    [ColumnMapper(ColumnName = "PriceSource", ColumnDataType = "NVARCHAR(400)")]
    public string PriceSource
    {
      // Free-text NVARCHAR columns are null on a new instance. PriceSource allows 400 characters
      // and CostPriceSource 200.
      get;
      set;
    }
    /// <summary>
    /// 成本价来源
    /// </summary>
    [ColumnMapper(ColumnName = "CostPriceSource", ColumnDataType = "NVARCHAR(200)")]
    public string CostPriceSource
    {
      get;
      set;
    }
    /// <summary>
    /// 产品类型
    /// </summary>
    [ColumnMapper(ColumnName = "ProductType", ColumnDataType = "TINYINT")]
    public byte ProductType
    {
      get;
      set;
    }
    /// <summary>
    /// 主产品内码(当本行产品类型为领用物时此字段有值)
    /// </summary>
    [ColumnMapper(ColumnName = "MainProductPID", ColumnDataType = "INT")]
    public int MainProductPID
    {
      // The rule in the summary, that this is filled only for a consumed-material row, is not
      // enforced: MainProductPID stays 0 unless set, whatever ProductType holds.
      get;
      set;
    }
    /// <summary>
    /// 成本分摊维度(按数量or按金额)
    /// </summary>
    [ColumnMapper(ColumnName = "ShareRate", ColumnDataType = "NUMERIC(28,8)")]
    public decimal ShareRate
    {
      get;
      set;
    }
    /// <summary>
    /// 来源单据编号
    /// </summary>
    [ColumnMapper(ColumnName = "FromBillNumberID", ColumnDataType = "INT")]
    public int FromBillNumberID
    {
      get;
      set;
    }
    /// <summary>
    /// 来源单据类型
    /// </summary>
    [ColumnMapper(ColumnName = "FromBillType", ColumnDataType = "INT")]
    public int FromBillType
    {
      get;
      set;
    }
    /// <summary>
    /// 来源单据内码
    /// </summary>
    [ColumnMapper(ColumnName = "FromBillID", ColumnDataType = "INT")]
    public int FromBillID
    {
      get;
      set;
    }
    #endregion
  }
}
