/*
 * Holds the list filters for common comments or explanations. The data source copies UserCode,
 * Content and NType into the stored-procedure parameters and sends a null code or content as an
 * empty string.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.Base.ExpComment.Dtos
{
    [Serializable]
    public class ExpAndCommentListPageParams : PageBaseParams
    {
        /// <summary>
        /// 编码
        /// </summary>
        public string UserCode
        {
            get;
            set;
        }

        /// <summary>
        /// 内容
        /// </summary>
        public string Content
        {
            get;
            set;
        }

        /// <summary>
        /// 类型
        /// </summary>
        public string NType
        {
            get;
            set;
        }

    }
}
