using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.VIP.VipAddMoneyQuery
{
    /// <summary>
    /// 参数定义类
    /// </summary>
    [Serializable]
    public class VipAddMoneyQueryPageParams : PageBaseParams
    {
        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 会员ID
        /// </summary>
        public string VipCardID { get; set; }

        /// <summary>
        /// 会员类型ID
        /// </summary>
        public int VipCardTypeID { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string SID { get; set; }
       

        /// <summary>
        /// 当前登录人
        /// </summary>
        public int OperatorID { get; set; } = SessionManager.EID;

        public string EID { get; set; }
    }

}
