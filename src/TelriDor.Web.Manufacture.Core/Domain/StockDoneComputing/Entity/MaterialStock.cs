/*
 * Running stock record for one material during a computation. TotalQty drops as selected products
 * consume it, while IniTotalQty, InProgressTotalQty and LastRowQty carry stock forward from one
 * displayed row to the next.
 */
using System;

namespace TelriDor.Web.Manufacture.Core.Domain.StockDoneComputing.Entity;

[Serializable]
[Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
public class MaterialStock : IObjectClone, IEntity
{
    public int PID { get; set; }
    public int ItemID { get; set; }
    public long ProductBomID { get; set; }
    public decimal TotalQty { get; set; }
    public decimal IniTotalQty { get; set; }
    public decimal InProgressTotalQty { get; set; }
    public decimal LastRowQty { get; set; }
    public decimal LastRowProductQty { get; set; }
    public decimal LastSetsQty { get; set; }
    public bool FirstCalculate { get; set; }
}
