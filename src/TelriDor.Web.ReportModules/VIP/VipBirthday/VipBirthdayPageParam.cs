using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.VIP.VipBirthday
{
    /// <summary>
    /// Both dates default to the current time when the page does not set them.
    /// </summary>
    [Serializable]
    public class VipBirthdayPageParam : PageBaseParams
    {
        /// <summary>
        /// 当前门店ID
        /// </summary>
        public int OperatorID { get; set; }

        /// <summary>
        /// 设置距离天数
        /// </summary>
        public int Rdis { get; set; }


        /// <summary>
        /// 会员姓名或编码
        /// </summary>
        public string Bname { get; set; }

        /// <summary>
        /// 会员生日
        /// </summary>
        public int BirthState { get; set; }

        /// <summary>
        /// 月份ID
        /// </summary>
        public string bid { get; set; }

        /// <summary>
        /// 会员手机号码
        /// </summary>
        public string Viptel { get; set; }

        /// <summary>
        /// 会员类型
        /// </summary>
        public int vipcardtypename { get; set; }

        /// <summary>
        /// 会员卡编码
        /// </summary>
        public string VipCardCode { get; set; }
      
        /// <summary>
        ///开始日期
        /// </summary>
        public DateTime StartDate { get; set; } = DateTime.Now;
        /// <summary>
        /// 结束日期
        /// </summary>
        public DateTime EndDate { get; set; } = DateTime.Now;
    }
}
