/*
 * Carries the data needed to unbind a third-party account from a business-system login. The class
 * only holds values, and nothing in the class checks them.
 */
using TelriDor;

namespace TelriDor.Web.OpManage.Core.Dtos
{
    /// <summary>
    /// The class has no behaviour of its own. IsMiniprogram is false unless the caller sets it.
    /// </summary>
    public class ThirdUnBindingDto : IDto
    {
        public int EID { get; set; }
        public string AGUID { get; set; }
        public string UGUID { get; set; }
        /// <summary>
        /// 业务系统登陆唯一标志
        /// </summary>
        public string unionid { get; set; }
        /// <summary>
        /// 第三方系统关联openID
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 第三方系统关联OpenName
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 是否小程序解绑，默认手机端解绑
        /// </summary>
        public bool IsMiniprogram { get; set; }
    }
}
