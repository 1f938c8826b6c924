using Ac.Model.Enum;
using SqlSugar;
using System;

namespace Tallenex.Model.Asset
{
    /// <summary>
    /// 存储地点
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Bas_Asset_Address")]
    public class Ac_Bas_Asset_Address_Db : BasicsDb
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
    /// 存储地点传输对象
    /// </summary>
    [Serializable]
    public class Ac_Bas_Asset_Address_Dto
    {
        /// <summary>
        /// Unlike the Db class, this DTO does not inherit BasicsDb, so Id, CreateDate and
        /// ModifyDate are declared here by hand and must be kept in line with the base class.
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

        /// <summary>
        /// 操作类型
        /// </summary>
        public OperationType OperationType { get; set; }
    }
}
