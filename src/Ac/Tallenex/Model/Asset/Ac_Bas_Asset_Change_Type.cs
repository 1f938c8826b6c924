using Ac.Model.Enum;
using SqlSugar;
using System;

namespace Tallenex.Model.Asset
{
    /// <summary>
    /// 资产变动类型
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Bas_Asset_Change_Type")]
    public class Ac_Bas_Asset_Change_Type_Db : BasicsDb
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
        /// 是否增加
        /// </summary>
        public Boolean ChangeType { get; set; }

        /// <summary>
        /// 原值科目ID
        /// </summary>
        public Int32 ChangeAid { get; set; }

        /// <summary>
        /// 清理预算科目ID
        /// </summary>
        public Int32 ClearAid { get; set; }

        /// <summary>
        /// 残值预算科目ID
        /// </summary>
        public Int32 ResidualAid { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public String Comment { get; set; }
    }

    /// <summary>
    /// 资产变动类型传输对象
    /// </summary>
    [Serializable]
    public class Ac_Bas_Asset_Change_Type_Dto
    {
        /// <summary>
        /// Declared by hand because this DTO does not inherit BasicsDb. ChangeTypeNew and the three
        /// account names have no column in the Db class, so they must be filled outside it.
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
        /// 是否增加
        /// </summary>
        public Boolean ChangeType { get; set; }
        /// <summary>
        /// 新增类型
        /// </summary>
        public Int32 ChangeTypeNew { get; set; }

        /// <summary>
        /// 原值科目ID
        /// </summary>
        public Int32 ChangeAid { get; set; }

        /// <summary>
        /// 清理预算科目ID
        /// </summary>
        public Int32 ClearAid { get; set; }

        /// <summary>
        /// 残值预算科目ID
        /// </summary>
        public Int32 ResidualAid { get; set; }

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

        //--------------外键名称---------------
        /// <summary>
        /// 原值科目
        /// </summary>
        public string ChangeAFullName { get; set; }

        /// <summary>
        /// 清理费用科目
        /// </summary>
        public string ClearAFullName { get; set; }

        /// <summary>
        /// 残值收入科目
        /// </summary>
        public string ResidualAFullName { get; set; }

        //------------操作类型------------------
        /// <summary>
        /// 操作类型
        /// </summary>
        public OperationType OperationType { get; set; }
    }
}
