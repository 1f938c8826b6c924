/*
 * A serializable row of one fee line: bill number, line id, fee id and fee amounts, plus a
 * __RowIndex integer. BillType is a plain int here.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.BillPublicService.FeeAccount
{
    [Serializable, EntityClass(LowerCaseKey = true)]
    public class FeeDetailEntity : IDto, IModel, IEntity
    {
        // Properties
        public long FeeDetailID { get; set; }

        public long BillNumberID { get; set; }

        public int BillType { get; set; }

        public long BillID { get; set; }

        public int FeeAID { get; set; }

        public decimal TotalFee { get; set; }

        public decimal NTotalFee { get; set; }

        public int __RowIndex { get; set; }
    }
}
