using System.Collections.Generic;
using JalviTec.ORM;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeDoneComputing.Entity;
using System;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeDoneCompute

{
	/// <summary>
	/// 生产任务齐套计算（物料）的查询条件属性模型类
	/// </summary>
	[Serializable]
	public class SelfMadeDoneMaterialComputeParam : DiyConditionPageBasePamras
	{
		/// <summary>
		/// 开始日期
		/// </summary>
		public string StartDate { get; set; }

		/// <summary>
		/// 截至日期
		/// </summary>
		public string EndDate { get; set; }

		/// <summary>
		/// 操作员ID
		/// </summary>  
		public int OperatorID { get; set; }

		/// <summary>
		/// 配送部门
		/// </summary>  
		public string SIDS { get; set; }

		/// <summary>
		/// 工作中心
		/// </summary>  
		public string WIDS { get; set; }

		/// <summary>
		/// 员工
		/// </summary>  
		public string EIDS { get; set; }

		/// <summary>
		/// 加工对象
		/// </summary>  
		public string DIDS { get; set; }

		/// <summary>
		/// 生产产品
		/// </summary>  
		public string PIDS { get; set; }

		/// <summary>
		/// 经办人
		/// </summary>  	
		public string Makers { get; set; }

		/// <summary>
		/// 单据编号
		/// </summary>  
		public string BillCode { get; set; }

		/// <summary>
		/// 备注.
		/// </summary>  
		public string Explain { get; set; }

		/// <summary>
		/// 业务说明.
		/// </summary>  
		public string Comment { get; set; }

		/// <summary>
		/// 备注.
		/// </summary>  
		public string Remarks { get; set; }
		
		/// <summary>
		/// Product and material selections from the page, turned into the table parameters by the
		/// material data provider; either may be null, which sends an empty table.
		/// </summary>
		public List<SelfMadeDoneProduct> SelfDoneProduct { get; set; }
		public List<SelfMadeDoneMaterial> SelfDoneMaterial { get; set; }
		
		public int ShowData { get; set; }
		/// <summary>
		/// Nullable, so it can hold not set as well as true or false; it is not read by the
		/// providers here.
		/// </summary>
		public bool? IsFirst { get; set; }
	
	}
}
