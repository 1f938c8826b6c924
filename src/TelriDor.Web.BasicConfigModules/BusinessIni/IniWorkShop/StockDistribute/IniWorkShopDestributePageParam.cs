/*
 * Carries the stock-distribution page's query inputs: the unit ID, the end date as text, and SID.
 */
using TelriDor.Web.Core.Pages;
using System;


namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniWorkShop.StockDistribute
{
    [Serializable]
    public class IniWorkShopDestributePageParam : PageBaseParams
    {
        public IniWorkShopDestributePageParam()
        {

        }

        /// <summary>
        /// 单位ID
        /// </summary>
        public int PID { get; set; }


        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDatePoint { get; set; }

        public string SID { get; set; }

    }
}
