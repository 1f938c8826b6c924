using System;
using SqlSugar;

namespace Models
{
    /// <summary>
    /// 会计计量单位 传输对象
    /// </summary>
    [Serializable]
    public  class Ac_Bas_PType_Unit_Dto
    {
        /// <summary>
        /// Id
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public long UId { get; set; }
        /// <summary>
        /// 代码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string FullName { get; set; }
    }
}
