/*
 * Carries the parameters for querying bills: a leading bill number ID, a list of further bill
 * number IDs, a bill type and several int IDs.
 */
using TelriDor;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.LoadBill
{
    public class SubTaskBillQueryInput : IDto
    {
        public long FirstBillnumberId { get; set; }
        /// <summary>
        /// Has no initializer, so it is null until the caller assigns a list.
        /// </summary>
        public List<long> BillnumberIds { get; set; }
        public int BillType { get; set; }

        public int KId { get; set; }

        public int BId { get; set; }

        public int DealBId { get; set; }

        public int CId { get; set; }

        public int EId { get; set; }

        public int DId { get; set; }
    }
}
