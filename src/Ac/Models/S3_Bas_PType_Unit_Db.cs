using System;
using SqlSugar;

namespace Models
{
    /// <summary>
    /// UOM
    /// </summary>
    [Serializable]
    [SugarTable("Bas_PType_Unit")]
    public class S3_Bas_PType_Unit_Db 
    {
        #region 属性集

		/// <summary>
		/// UOM编号
		/// </summary>
        [SugarColumn(IsPrimaryKey = true,IsIdentity = true)]
        public long UId
        { get; set; }

		/// <summary>
		/// 代码
		/// </summary>
		public string UserCode
        { get; set; }

		/// <summary>
		/// 全称
		/// </summary>
		public string FullName
        { get; set; } 

        #endregion
    }
}
