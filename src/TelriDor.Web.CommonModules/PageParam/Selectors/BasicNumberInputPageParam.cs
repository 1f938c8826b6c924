/*
 * Carries the product ID for a basic-data input popup, along with an operator value taken at
 * construction.
 */
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 商品基本资料输入工具弹窗参数
    /// </summary>
    [System.Serializable]
    public class BasicNumberInputPageParam : PageBaseParams
    {
        /// <summary>
        /// 初始化参数
        /// </summary>
        public BasicNumberInputPageParam()
        {
            // Seeds OperatorId from UserInfoSetting.UserTypeID when the object is built, so
            // callers only need to set PtypeID.
            OperatorId = UserInfoSetting.UserTypeID;
        }
        
        /// <summary>
        /// 操作员
        /// </summary>
        public string OperatorId { get; set; }
        
        /// <summary>
        /// 商品ID
        /// </summary>
        public string PtypeID { get; set; }
    }
}
