using System.Collections.Generic;
using Newtonsoft.Json;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeProfit;
namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeProfit
{
    /// <summary>
    /// 自制品毛利试算页面参数
    /// </summary>
    public class SelfMadeProfitPageParams : BillPageBaseParams
    {
       /// <summary>
       ///由销售订单生成为true
       /// </summary>
        public bool IsSaleOrderGenBill { get; set; }
        
        /// <summary>
        /// 来源KID
        /// </summary>
        public long FromBillnumberId { get; set; }
        /// <summary>
        /// 产品Id  
        /// </summary>
        public List<int> FromIds { get; set; }
        /// <summary>
        /// 如果为空，则是以来源主单生成的BOM，如果不为空，则为生成的KID
        /// </summary>
        public List<long> FromOrderBillnumberIds { get; set; }

        /// <summary>
        /// 各层级BOM配置
        /// </summary>
        public List<BomProfitParams> bomptypes { get; set; }

    }
}
