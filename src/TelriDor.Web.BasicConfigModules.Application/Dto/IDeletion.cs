using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Application.Dto
{
    /// <summary>
    /// 删除参数
    /// </summary>
    public interface IDeletion
    {
        /// <summary>
        /// 删除时间
        /// </summary>
        DateTime DeleteTime { get; set; }
        /// <summary>
        /// 删除者Id
        /// </summary>
        string UserId { get; set; }
        /// <summary>
        /// 删除id
        /// </summary>
        List<int> DeletedIds { get; set; }
    }
}
