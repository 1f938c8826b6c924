using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Base.Btype.Dtos
{
    /// <summary>
    /// 1.3.6	停用往来单位
    /// </summary>
    public class BtypeStopDto
    {
        /// <summary>
        /// 停用时间
        /// </summary>
        public DateTime StopTime { get; set; }
        /// <summary>
        /// 操作员ID
        /// </summary>
        public string UserId { get; set; }
        /// <summary>
        /// TypeId集合
        /// </summary>
        public List<string> StopedTypeIds { get; set; }
    }
}
