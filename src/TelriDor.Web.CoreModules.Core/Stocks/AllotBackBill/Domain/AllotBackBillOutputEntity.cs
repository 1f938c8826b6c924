/*
 * Read model that LoadBill returns: the header row from the draft index query, built on the shared
 * allot index base, with Details filled from a separate detail query.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Models.Bill.AllotModules;

namespace TelriDor.Web.CoreModules.Core.Stocks.AllotBackBill.Domain
{
    public class AllotBackBillOutputEntity : AllotBill_IndexBaseModel
    {
        public decimal TotalMoney { get; set; }

        public decimal TotalQty { get; set; }

        public int Period { get; set; }

        public string RedReason { get; set; }

        public int RedWord { get; set; }

        public int ATID { get; set; }

        public int WriteOff { get; set; }

        public DateTime WriteOffDate { get; set; }

        public string FullName { get; set; }

        public int ImportType { get; set; } = -999;

        public List<AllotBackBillDetailOutputEntity> Details { get; set; }
    }
}
