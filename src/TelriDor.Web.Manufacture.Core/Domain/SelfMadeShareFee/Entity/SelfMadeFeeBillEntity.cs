/*
 * Describes one fee-detail row of a self-made share-fee bill, mapped to table
 * Bill_SelfMadeFeeBill. A new instance starts with BillNumberId -1, which marks it as not yet tied
 * to a saved bill. It also starts flagged as a draft, with Sid 2 and the share-fee bill type.
 */
using System;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeShareFee.Entity
{


  /// <summary>
  /// 费用单据从表实体
  /// </summary>
  [TableMapper("Bill_SelfMadeFeeBill")]
  [Serializable]
  public class SelfMadeFeeBillEntity
  {
    /// <summary>
    /// 单据号
    /// </summary>
    public long BillNumberId { get; set; } = -1;

    /// <summary>
    /// 单据类型
    /// </summary>
    public int BillType { get; set; } = (int)TelriDor.Web.Models.BillType.SELFMADE_SHAREFEEBILL_VCHTYPE;


    public int Id { get; set; }
    public int AId { get; set; }

    public decimal Total { get; set; }

    public decimal NTotal { get; set; }

    public int Bid { get; set; }

    public int FeeType { get; set; }

    public string Remarks { get; set; } = string.Empty;

    public int Sid { get; set; } = 2;

    public bool Draft { get; set; } = true;

    public int RedWord { get; set; }


    public int ShowOrder { get; set; }

    public int __RowIndex { get; set; }
  }
}
