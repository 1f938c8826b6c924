/*
 * Carries one request to generate inspection bills from several send-for-inspection bills, with
 * two flags, one GenQCBillParams entry per source bill, and the calling user and page.
 */
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyPQSendBill.Dtos;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCBill.Dtos
{
    public class GenerateBuyQCBillInput
    {
        public bool GenBillIsPass { get; set; }

        /// <summary>
        /// Defaults to false when the caller leaves it out.
        /// </summary>
        public bool IsAllDetail { get; set; } = false;
        /// <summary>
        /// 生成检验单用到的参数 - 多笔送检单
        /// </summary>
        public List<GenQCBillParams> GenQCBillParams { get; set; }

        public int UserId { get; set; }

        public string UserName { get; set; }

        public bool Record { get; set; }

        public string PageId { get; set; }
    }

}
