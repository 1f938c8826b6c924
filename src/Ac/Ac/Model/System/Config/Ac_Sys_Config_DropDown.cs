using SqlSugar;
using System;

namespace Ac.Model.System.Config
{
    /// <summary>
    /// 下拉数据库存储实体类
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Sys_Config_DropDown")]
    public class Ac_Sys_Config_DropDown_Db
    {
        /// <summary>
        /// 用户Id
        /// </summary>
        public int Eid { get; set; }

        /// <summary>
        /// 菜单功能Code码
        /// </summary>
        public string DropDownType { get; set; }

        /// <summary>
        /// 查询状态 1：全部 2：正常 3：已删除 4：未预览
        /// </summary>

        public int QueryType { get; set; }
    }

    /// <summary>
    /// 下拉实体类
    /// </summary>
    [Serializable]
    public class Ac_Sys_Config_DropDown_Dto
    {
        /// <summary>
        /// Id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 用户Id
        /// </summary>
        public int Eid { get; set; }

        /// <summary>
        /// 菜单功能Code码
        /// </summary>
        public string DropDownType { get; set; }

        /// <summary>
        /// 查询状态 1：全部 2：正常 3：已删除 4：未预览
        /// </summary>
        
        public int QueryType { get; set; }
    }
}
