using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Base.Btype.Dtos
{
    /// <summary>
    /// 1.3.7	启用往来单位
    /// </summary>
    public class BtypeStartDto
    {
        /// <summary>
        /// 启用时间
        /// </summary>
        public DateTime StartTime { get; set; }
        /// <summary>
        /// 操作员ID
        /// </summary>
        public string UserId { get; set; }
        /// <summary>
        /// TypeId集合
        /// </summary>
        public List<string> StartedTypeIds { get; set; }
    }
}
