using System;

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// 标记 Ajax 服务类（非页面类），其 [WebMethod] 方法经 路径名/目录/类名.ajax/方法名 调用
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class WebServiceAttribute : Attribute
    {
        /// <summary>
        /// 方法中使用会话
        /// </summary>
        public bool EnableSession { get; set; }
    }
}
