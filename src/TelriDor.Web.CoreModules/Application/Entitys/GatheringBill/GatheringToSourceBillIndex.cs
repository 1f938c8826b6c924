/*
 * Value type holding company, business and partner codes with a row ID; as a struct it is copied
 * on assignment, and its fields default to zero.
 */
using System.ComponentModel.DataAnnotations.Schema;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Entitys.GatheringBill
{
    public struct GatheringToSourceBillIndex
    {
        /// <summary>
        /// 公司编码
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 业务编码
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 业务伙伴
        /// </summary>
        public int DealBID { get; set; }


        public int ID { get; set; }
    }
}
