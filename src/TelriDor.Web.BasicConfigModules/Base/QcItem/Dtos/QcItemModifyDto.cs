using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using System;
using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.Base.QcItem.Dtos
{
    /// <summary>
    /// 品检项目修改或新增
    /// </summary>
    public class QcItemModifyDto
    {
        /// <summary>
        /// 品检项目id
        /// </summary>        
        public int Id { get; set; }

        /// <summary>
        /// arid
        /// </summary>
        public string ARID { get; set; }

        /// <summary>
        /// 基础资料类型
        /// </summary>
        public string TypeId { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 编号
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 基础资料类型
        /// </summary>
        public string Add { get; set; }

        /// <summary>
        /// 拼音简写
        /// </summary>
        public string PyCode { get; set; }

        /// <summary>
        /// 联系人
        /// </summary>
        public string LinkMan { get; internal set; }

        /// <summary>
        /// 电话
        /// </summary>
        public string Tel { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime ModifyTime { get; set; } = DateTime.Now;

        /// <summary>
        /// 操作员
        /// </summary>
        public string UserId { get; set; } = UserInfoSetting.UserTypeID;

        /// <summary>
        /// Custom field values are carried alongside the fixed fields in the same save.
        /// </summary>
        public CustomValueDto CustomData { get; set; }
    }
}
