using TelriDor.VelraLia.Descriptor;

namespace TelriDor.VelraLia.Dto.Output.System
{
    /// <summary>
    /// UserLogin接口返回参数
    /// </summary>
    public class UserLoginBackModel
    {
        /// <summary>
        /// 公司Code
        /// </summary>
        public string CompanyID { get; set; }

        /// <summary>
        /// 登录人ID
        /// </summary>
        public string LoginID { get; set; }

        /// <summary>
        /// 登陆人用户代码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 登陆人姓名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 是否管理员（0=否，1=是）
        /// </summary>
        public string SuperUser { get; set; }

        /// <summary>
        /// 当前登录门店代码
        /// </summary>
        public string ZTCode { get; set; }

        /// <summary>
        /// 当前登录门店名称
        /// </summary>
        public string ZTName { get; set; }

        /// <summary>
        /// 查询时是否显示停用（0是否，1是）
        /// </summary>
        public string ZTActivate { get; set; }
    }
}
