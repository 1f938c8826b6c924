using System;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 银行账号参数
    /// </summary>
    [Serializable]
    public class BankATypeSelecotrPageParam : PageBaseParams
    {
        /// <summary>
        /// 默认银行账号参数
        /// </summary>
        public BankATypeSelecotrPageParam()
        {
            // The operator here is the string UserTypeID from configuration, unlike selectors that
            // take the int session EID.
            OperatorId = UserInfoSetting.UserTypeID;

        }

        /// <summary>
        /// 操作员
        /// </summary>
        public string OperatorId { get; set; }
        
        /// <summary>
        /// Stays 0 unless the caller sets it.
        /// </summary>
        public int AccountId { get; set; }

        /// <summary>
        /// 过滤文本
        /// </summary>
        public string Filter { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 商家
        /// </summary>
        public int Sid { get; set; }
    }
}
