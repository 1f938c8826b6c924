/*
 * Maps one row of the Bas_AppUser table to a serializable object through the ORM attributes.
 * AppUserID is the identity primary key, and the members marked IgnoreColumn are left out of the
 * column mapping, so they live only on the object.
 */
using TelriDor;
using System;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.MiniProgram.MiniProgramUser
{
    /// <summary>
    /// 小程序用户表
    /// </summary>
    [Serializable]
    [TableMapper("Bas_AppUser", "")]
    public class MiniProgramUserEntity
    {
        /// <summary>
        /// 主键
        /// </summary>
        [ColumnMapper(IsIdentity = true, IsPrimaryKey = true)]
        public int AppUserID { get; set; }

        /// <summary>
        /// 登陆名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 登陆密码
        /// </summary>
        [IgnoreColumn]
        public string PassWord { get; set; }
        /// <summary>
        /// 联系方式
        /// </summary>
        public string Phone { get; set; } = "";

        /// <summary>
        /// 说明
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 公司员工编号
        /// </summary>
        public int EID { get; set; }

        
        /// <summary>
        /// No default is set, so an unassigned value stays DateTime.MinValue.
        /// </summary>
        public DateTime CreateTime { get; set; }
       
        /// <summary>
        /// Unlike Phone, this has no initializer, so it starts as null, as UGuid does.
        /// </summary>
        public string AGuid { get; set; }
        /// <summary>
        /// 用户标识
        /// </summary>
        public string UGuid { get; set; }
        [IgnoreColumn]
        public string EFullName { get; set; }
        [IgnoreColumn]
        public string Account { get; set; }
    }
}
