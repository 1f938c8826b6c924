using TelriDor.Web.Config;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Base.Area.Dtos
{
    /// <summary>
    /// 删除的服务端传入参数
    /// </summary>
    public class AreaDeleteDto
    {
        /// <summary>
        /// 要删除的Id列表
        /// </summary>
        public System.Collections.Generic.List<string> DeletedIds { get; set; }
        /// <summary>
        /// 要删除类别的typeid
        /// </summary>
        public string TypeID { get; set; }
        /// <summary>
        /// 1-删除时删除子孙资料
        /// </summary>
        public int IfDeleteSon { get; set; }
        /// <summary>
        /// 删除时间
        /// </summary>
        public System.DateTime DeleteTime { get; set; } = System.DateTime.Now;
        /// <summary>
        /// 操作类别
        /// </summary>
        public string UserId { get; set; } = UserInfoSetting.UserTypeID;
    }
}
