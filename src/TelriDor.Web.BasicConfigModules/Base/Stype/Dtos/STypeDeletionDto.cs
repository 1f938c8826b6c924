using System;

namespace TelriDor.Web.BasicConfigModules.Base.Stype.Dtos
{
    using System.Collections.Generic;
    using TelriDor.Web.Config;

    /// <summary>
    /// 分支机构删除Dto
    /// </summary>
    public class STypeDeletionDto
    {
        /// <summary>
        /// Id集合
        /// </summary>
        public List<string> DeletedIds { get; set; }

        /// <summary>
        /// 分支机构编号
        /// </summary>
        public string TypeID { get; set; }
        /// <summary>
        /// 是否删除子节点
        /// </summary>
        public int IfDeleteSon { get; set; }

        /// <summary>
        /// 是否删除
        /// </summary>
        public bool IsDeleteCategory { get; set; }


        /// <summary>
        /// 删除时间
        /// </summary>
        public DateTime DeleteTime { get; set; } = DateTime.Now;

        /// <summary>
        /// 删除人
        /// </summary>
        public string UserId { get; set; } = UserInfoSetting.UserTypeID;

    }
}
