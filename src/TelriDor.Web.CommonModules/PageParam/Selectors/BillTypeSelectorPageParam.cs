/*
 * Holds the operator, bill type and filter text a bill-type selector is opened with.
 */
using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 单据类型参数
    /// </summary>
    [Serializable]
    public class BillTypeSelectorPageParam : PageBaseParams
    {
        /// <summary>
        ///  单据类型参数
        /// </summary>
        public BillTypeSelectorPageParam()
        {
            // OperatorId is filled from UserInfoSetting.UserTypeID at construction; BillType stays
            // 0 and Filter stays null until the caller sets them.
            OperatorId = UserInfoSetting.UserTypeID;
            
        }

        /// <summary>
        /// 操作员
        /// </summary>
        public string OperatorId { get; set; }
        
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 过滤文本
        /// </summary>
        public string Filter { get; set; }
    }
}
