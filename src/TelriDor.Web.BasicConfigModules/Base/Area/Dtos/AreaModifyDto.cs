using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.Config;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.Area.Dtos
{
    /// <summary>
    /// ModifyTime and UserId take their defaults when the object is built, not when it is saved.
    /// </summary>
    public class AreaModifyDto
    {
        /// <summary>
        /// 记录Id
        /// </summary>
        public System.Int32 Id { get; set; }
        /// <summary>
        /// 地区编码
        /// </summary>
        public System.String ARID { get; set; }

        /// <summary>
        /// 类别TypeId
        /// </summary>
        public System.String TypeId { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public System.String FullName { get; set; }

        /// <summary>
        /// 类别编码
        /// </summary>
        public System.String UserCode { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public System.String Name { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public System.String Comment { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        public System.String Add { get; set; }

        /// <summary>
        /// 拼音码
        /// </summary>
        public System.String PyCode { get; set; }

        /// <summary>
        /// 联系人
        /// </summary>
        public System.String LinkMan { get; internal set; }

        /// <summary>
        /// 联系电话
        /// </summary>
        public System.String Tel { get; set; }

        /// <summary>
        /// 自定义数据
        /// </summary>
        public CustomValueDto CustomData { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime ModifyTime { get; set; } = System.DateTime.Now;

        /// <summary>
        /// 操作类别
        /// </summary>
        public string UserId { get; set; } = UserInfoSetting.UserTypeID;
    }
}
