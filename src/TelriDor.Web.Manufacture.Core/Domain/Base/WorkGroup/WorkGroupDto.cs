/*
 * Defines the shape of a work group record. WorkGroupDto holds tree position fields, codes and
 * names, creator ids, a list of WorkGroupEmployee entries and a WorkGroupDefine block of custom
 * fields. All three classes are Serializable and carry EntityClass with LowerCaseKey set to true.
 * WorkGroupDefine groups its fifty custom fields by type: UD1 to UD10 are nullable int, UD11 to
 * UD30 are string, and UD31 to UD50 are nullable decimal.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.WorkGroup
{
	/// <summary>
	/// 工作组实体类
	/// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
	public class WorkGroupDto
	{
		/// <summary>
		/// An integer Type kept separately from the string TypeID; WorkGroupPageParam also carries
		/// an int Type.
		/// </summary>
		public int Type { get; set; }
		/// <summary>
		/// 唯一标识符
		/// </summary>
		public int WorkGroupID { get; set; }
		/// <summary>
		/// 类别编码
		/// </summary>
		public string TypeID { get; set; }
		public int Level { get; set; }
		/// <summary>
		/// 父类编码
		/// </summary>
		public string ParID { get; set; }
		public int SonCount { get; set; }
		/// <summary>
		/// The start/stop update in WorkGroupPage changes only rows whose sonnum column is 0.
		/// </summary>
		public int SonNum { get; set; }
		/// <summary>
		/// 编码
		/// </summary>
		public string UserCode { get; set; }
		/// <summary>
		/// 简称
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// 名称
		/// </summary>
		public string FullName { get; set; }
		/// <summary>
		/// 暗码
		/// </summary>
		public string PyCode { get; set; }
		/// <summary>
		/// 建立帐套号
		/// </summary>
		public int SID { get; set; }
		/// <summary>
		/// 建立部门号
		/// </summary>
		public int DID { get; set; }
		/// <summary>
		/// 建立人
		/// </summary>
		public int EID { get; set; }
		/// <summary>
		/// 备注
		/// </summary>
		public string Remarks { get; set; }
		/// <summary>
		/// 外部导入标识
		/// </summary>
		public int ImportType { get; set; }
		/// <summary>
		/// Nullable, so a record without a creation time holds null rather than DateTime.MinValue.
		/// </summary>
		public DateTime? CreateTime { get; set; }
		/// <summary>
		/// Not initialised here, so it stays null unless a caller or deserializer assigns a list.
		/// </summary>
		public List<WorkGroupEmployee> EmpList { get; set; }
		/// <summary>
		/// 自定义字段
		/// </summary>
		public WorkGroupDefine CustomData { get; set; }
	}

    /// <summary>
    /// One entry of WorkGroupDto.EmpList: an employee id paired with free comment text.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    [Serializable]
    public class WorkGroupEmployee
    {
        public int Eid { get; set; }
        public string Comment { get; set; }
    }

    /// <summary>
    /// 自定义属性
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class WorkGroupDefine
    {
        /// <summary>
        /// Nullable ints, so an unset custom field is null rather than 0.
        /// </summary>
        public int? UD1 { get; set; }
        public int? UD2 { get; set; }
        public int? UD3 { get; set; }
        public int? UD4 { get; set; }
        public int? UD5 { get; set; }
        public int? UD6 { get; set; }
        public int? UD7 { get; set; }
        public int? UD8 { get; set; }
        public int? UD9 { get; set; }
        public int? UD10 { get; set; }
        /// <summary>
        /// UD11 to UD30 are plain strings, so an unset value is null.
        /// </summary>
        public string UD11 { get; set; }
        public string UD12 { get; set; }
        public string UD13 { get; set; }
        public string UD14 { get; set; }
        public string UD15 { get; set; }
        public string UD16 { get; set; }
        public string UD17 { get; set; }
        public string UD18 { get; set; }
        public string UD19 { get; set; }
        public string UD20 { get; set; }
        public string UD21 { get; set; }
        public string UD22 { get; set; }
        public string UD23 { get; set; }
        public string UD24 { get; set; }
        public string UD25 { get; set; }
        public string UD26 { get; set; }
        public string UD27 { get; set; }
        public string UD28 { get; set; }
        public string UD29 { get; set; }
        public string UD30 { get; set; }
        /// <summary>
        /// UD31 to UD50 are nullable decimals, so an unset value is null rather than 0.
        /// </summary>
        public decimal? UD31 { get; set; }
        public decimal? UD32 { get; set; }
        public decimal? UD33 { get; set; }
        public decimal? UD34 { get; set; }
        public decimal? UD35 { get; set; }
        public decimal? UD36 { get; set; }
        public decimal? UD37 { get; set; }
        public decimal? UD38 { get; set; }
        public decimal? UD39 { get; set; }
        public decimal? UD40 { get; set; }
        public decimal? UD41 { get; set; }
        public decimal? UD42 { get; set; }
        public decimal? UD43 { get; set; }
        public decimal? UD44 { get; set; }
        public decimal? UD45 { get; set; }
        public decimal? UD46 { get; set; }
        public decimal? UD47 { get; set; }
        public decimal? UD48 { get; set; }
        public decimal? UD49 { get; set; }
        public decimal? UD50 { get; set; }                                                      
    }
}
