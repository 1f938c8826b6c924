using System;

namespace Ac.Model.Report
{
    /// <summary>
    /// Account row for the subsidiary ledger; each Check flag says which auxiliary dimension
    /// applies, and only the matching id and name pair carries data.
    /// </summary>
    [Serializable]
	public class SubsidiaryLedgerListAtype
	{
		/// <summary>
        /// 当前科目的id
		/// </summary>
		public int Aid { get; set; }

		/// <summary>
		/// 科目编号
		/// </summary>
		public string UserCode { get; set; }

		/// <summary>
		/// 科目名称
		/// </summary>
		public string FullName { get; set; }

        /// <summary>
        /// 当前辅助核算的值
        /// </summary>
        public string Value { get; set; }

		/// <summary>
		/// 是否往来单位类型
		/// </summary>
		public bool CheckBtype { get; set; }

		/// <summary>
		/// 是否部门类型
		/// </summary>
		public bool CheckDepartment { get; set;}
		
		/// <summary>
		/// 是否职员类型
		/// </summary>
		public bool CheckEmployee { get; set; }
		
		/// <summary>
		/// 是否商品类型
		/// </summary>
		public bool CheckPtype { get; set; }
		
		/// <summary>
		/// 往来单位id
		/// </summary>
		public int Bid { get; set; }
		
		/// <summary>
		/// 部门id
		/// </summary>
		public int Did { get; set; }
		
		/// <summary>
		/// 职员id
		/// </summary>
		public int Eid { get; set; }
		
		/// <summary>
		/// 商品id
		/// </summary>
		public int Pid { get; set; }
		
		/// <summary>
		/// 往来单位名称
		/// </summary>
		public string Bfullname { get; set; }
		
		/// <summary>
		/// 部门名称
		/// </summary>
		public string Dfullname { get; set; }
		
		/// <summary>
		/// 职员名称
		/// </summary>
		public string Efullname { get; set; }
		
		/// <summary>
		/// 商品名称
		/// </summary>
		public string Pfullname { get; set; }
	}
	
	
	
}
