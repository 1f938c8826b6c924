/*
 * Adds a single EffectFlag string to the serializable bill entity.
 */
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.BillPublicService.PassVch
{
    [Serializable]
    public class DraftQTY_GoodsStockEntity : BillIndexEntity
    {
        public string EffectFlag { get; set; }
    }
}
