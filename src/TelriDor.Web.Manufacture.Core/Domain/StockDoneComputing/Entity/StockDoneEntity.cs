/*
 * Bundles a computation's config with its product rows, material rows and stock records. Compute
 * returns one of these with only the product and material lists filled.
 */
using System;
using System.Collections.Generic;


namespace TelriDor.Web.Manufacture.Core.Domain.StockDoneComputing.Entity;

[Serializable]
[Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
public class StockDoneEntity : IObjectClone, IEntity
{
    public List<MaterialStock> MaterialStock { get; set; }
    public StockDoneComputingConfig StockDoneComputingConfig { get; set; }
    public List<StockDoneProduct> StockDoneProduct { get; set; }
    public List<StockDoneMaterial> StockDoneMaterial { get; set; }
}
