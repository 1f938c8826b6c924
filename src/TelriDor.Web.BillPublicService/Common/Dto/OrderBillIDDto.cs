/*
 * Names one bill by its long BillNumberID and enum-typed BillType, with a list of int IDs that
 * starts null.
 */
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    [EntityClass(LowerCaseKey = true)]
    public class OrderBillIDDto
    {
        public long BillNumberID { get; set; }

        public BillType BillType { get; set; }

        public List<int> IDs { get; set; }
    }
}
