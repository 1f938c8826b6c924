	using System;
	using System.ComponentModel.DataAnnotations;
	using TelriDor.DbConnection;
	using TelriDor.Web.Core.Pages;
	using TelriDor.Web.BasicConfigModules.Base.PtypePriceInfo.DataSources;
	using Galbenia.Web.Ajax;
	using Galbenia.Web.UI;
	using Galbenia.Web.Script;
	using System.Web;
	using TelriDor.Web.BasicConfigModules.Base.PtypePriceInfo.PageRefrences;
	using TelriDor.Web.Models;
	using AutoMapper;
	using TelriDor.Web.Core.Operator.Power;
	using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.Base.PtypePriceInfo.PageRefrences
{
	/// <summary>
	/// 分支机构物价修改PageParams。封装Pages/PmPriceInfo/ModifyAllPriceInfo.aspx?参数。
	/// </summary>
	[Serializable]
	public class PmPriceInfoModifyPageParams : PageBaseParams
	{
		/// <summary>
		/// Product key of the row being edited.
		/// </summary>
		public int pid { get; set; }

		/// <summary>
		/// 分支机构主键
		/// </summary>
		public int Uid { get; set; }

		/// <summary>
		/// 编号
		/// </summary>
		public string Usercode { get; set; } = "";


		/// <summary>
		/// 名称
		/// </summary>
		public string Fullname { get; set; } = "";


		/// <summary>
		/// 父类别
		/// </summary>
		public string Typeid { get; set; } = "";

		/// <summary>
		/// 子类别
		/// </summary>
		public string Stypeid { get; set; } = "";

		/// <summary>
		///子类别名称
		/// </summary>
		public string Sfullname { get; set; } = "";

		/// <summary>
		///单位名称
		/// </summary>
		public string UnitName { get; set; } = "";

		/// <summary>
		/// 是否是基本单位  
		/// </summary>
		public bool IsBaseUnitID { get; set; } = true;

		/// <summary>
		/// 最近进价
		/// </summary>
		public decimal Recprice { get; set; }

		/// <summary>
		/// 最近售价
		/// </summary>
		public decimal RecSaleprice { get; set; }

		/// <summary>
		/// 预设售价1
		/// </summary>
		public decimal PreSaleprice1 { get; set; }

		/// <summary>
		/// 预设售价2
		/// </summary>
		public decimal PreSaleprice2 { get; set; }

		/// <summary>
		/// 预设售价3
		/// </summary>
		public decimal PreSaleprice3 { get; set; }

		/// <summary>
		/// 预设售价4
		/// </summary>
		public decimal PreSaleprice4 { get; set; }

		/// <summary>
		/// 预设售价5
		/// </summary>
		public decimal PreSaleprice5 { get; set; }

		/// <summary>
		/// 预设售价6
		/// </summary>
		public decimal PreSaleprice6 { get; set; }

		/// <summary>
		/// 预设售价7
		/// </summary>
		public decimal PreSaleprice7 { get; set; }

		/// <summary>
		/// 预设售价8
		/// </summary>
		public decimal PreSaleprice8 { get; set; }

		/// <summary>
		/// 预设售价9
		/// </summary>
		public decimal PreSaleprice9 { get; set; }

		/// <summary>
		/// 预设售价10
		/// </summary>
		public decimal PreSaleprice10 { get; set; }

		/// <summary>
		/// 零售价
		/// </summary>
		public decimal Retailprice { get; set; }

		/// <summary>
		/// 最高售价
		/// </summary>
		public decimal Topsaleprice { get; set; }

		/// <summary>
		/// 最低售价
		/// </summary>
		public decimal Lowsaleprice { get; set; }

		/// <summary>
		/// 预设进价1
		/// </summary>
		public decimal Prebuyprice1 { get; set; }

		/// <summary>
		/// 预设进价2
		/// </summary>
		public decimal Prebuyprice2 { get; set; }

		/// <summary>
		/// 预设进价3
		/// </summary>
		public decimal Prebuyprice3 { get; set; }

		/// <summary>
		/// 预设进价4
		/// </summary>
		public decimal Prebuyprice4 { get; set; }

		/// <summary>
		/// 预设进价5
		/// </summary>
		public decimal Prebuyprice5 { get; set; }

		/// <summary>
		/// 最高进价
		/// </summary>
		public decimal Topbuyprice { get; set; }

		/// <summary>
		/// 参考成本价
		/// </summary>
		public decimal ReferCostPrice { get; set; }

        /// <summary>
        /// 0、修改全部，1、修改售价，2、修改进价
        /// </summary>
        public int Editprice { get; set; }
	}
}
