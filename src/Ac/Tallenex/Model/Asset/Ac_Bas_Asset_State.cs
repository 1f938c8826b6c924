using Ac.Model.Enum;
using SqlSugar;
using System;

namespace Tallenex.Model.Asset
{
    /// <summary>
    /// 资产状态
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Bas_Asset_State")]
    public class Ac_Bas_Asset_State_Db : BasicsDb
    {
        /// <summary>
        /// 用户编码
        /// </summary>
        public String UserCode { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public String FullName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public String Comment { get; set; }
    }

    /// <summary>
    /// 资产状态传输对象
    /// </summary>
    [Serializable]
    public class Ac_Bas_Asset_State_Dto
    {
        /// <summary>
        /// Declared by hand because this DTO does not inherit BasicsDb.
        /// </summary>
        public Int64 Id { get; set; }

        /// <summary>
        /// 用户编码
        /// </summary>
        public String UserCode { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public String FullName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public String Comment { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime? ModifyDate { get; set; }

        //------------操作类型------------------
        /// <summary>
        /// 操作类型
        /// </summary>
        public OperationType OperationType { get; set; }
    }
}
