using SqlSugar;
using System;

namespace Models
{
    /// <summary>
    /// 期末结转模板: the columns the template list reads and the edit page writes in Ac_Bas_End_Transfer_Index.
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Bas_End_Transfer_Index")]
    public class Ac_Bas_End_Transfer_Index_Db : BaseDb
    {
        public int Sid { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// 凭证字类型
        /// </summary>
        public int Type { get; set; }
        public bool IsStop { get; set; }
        /// <summary>
        /// 辅助结转
        /// </summary>
        public bool IsAxiliaryTransfer { get; set; }
        [SugarColumn(IsOnlyIgnoreUpdate = true)]
        public DateTime CreateDate { get; set; }
        [SugarColumn(IsOnlyIgnoreUpdate = true)]
        public int CreateId { get; set; }
        public DateTime? ModifyDate { get; set; }
        public int ModifyId { get; set; }
    }
}
