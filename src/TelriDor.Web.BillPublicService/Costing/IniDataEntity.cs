/*
 * A serializable opening-balance record per PID and KID, with quantity, cost and flags held as
 * plain public fields.
 */
using System;
using TelriDor;

namespace TelriDor.Web.BillPublicService.Costing
{
    [Serializable()]
    public class IniDataEntity : IObjectClone
    {
        public int PID;
        public int KID;
        public decimal IniQty;
        public decimal CostPrice;
        public decimal CostTotal;
        public int AllotStock;
        public int IsWorkShop;
        public int IsSubcontract;
        public int WID;
        public int DealBID;
    }
}
