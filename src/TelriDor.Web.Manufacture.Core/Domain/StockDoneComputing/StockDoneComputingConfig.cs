/*
 * ExpandLevel goes to the query as the BOM level, with 0 treated as 20. ComputeMode 1 shares item
 * stock across BOMs.
 */
using System;

namespace TelriDor.Web.Manufacture.Core.Domain.StockDoneComputing;

[Serializable]
[Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
public class StockDoneComputingConfig : IEntity
{
    public int ExpandLevel { get; set; }
    public int ComputeMode { get; set; }
}
