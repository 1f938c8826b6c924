using System;

namespace Galbenia.Web.Gspx.Middleware
{
    /// <summary>
    /// 资源修改时间获取接口
    /// </summary>
    interface IResourceModifiedTimeGetter
    {
        /// <summary>
        /// 获取资源修改时间
        /// </summary>
        /// <param name="assemblyName"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        DateTime GetResourceModifiedTime(string assemblyName,string path);
    }
}
