/*
 * Plain IDto input that names one bill by number and int type, along with a list of int ids, its
 * source bill type, and the EId, DId and DealBId values.
 */
using System.Collections.Generic;
using SqlSugar;
using TelriDor;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCBill.Dtos.Validation;
using TelriDor.Web.CommonModules.Validation.UserParam;

namespace TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCBill.Dtos
{
    public class PQSendBillInput : IDto
    {
        public long BillNumberId { get; set; }
        public List<int> Ids { get; set; }
        /// <summary>
        /// Both bill types here are plain ints, not the BillType enum that the inspection bill DTOs
        /// use.
        /// </summary>
        public int BillType { get; set; }
        public int FromBillType { get; set; }
        public int EId { get; set; }
        public int DId { get; set; }
        public int DealBId { get; set; }
    }
}
