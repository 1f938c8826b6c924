/*
 * Holds one brand record as an AggregateRoot: BrandID, tree fields, names and codes, a nullable
 * sale discount, and the ints ImportType and Imgrandom, which start at 0. CustomData and the
 * Brand_PType list are auto-properties with no initializer. They stay null until assigned, so
 * callers must set or check them before use.
 */
using TelriDor.Web.BasicConfigModules.Domain.BaseModel;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Domain.Model.PtypeBrand
{
	public class TB_Bas_Brand_Entity : AggregateRoot
    {
		public TB_Bas_Brand_Entity()			
		{}
		#region Model
		private int _brandid;
		private string _typeid;
		private string _parid;
		private int _level;
		private int _sonnum;
		private int _soncount;
		private string _fullname;
		private string _name;
		private string _usercode;
		private string _comment;
		private bool _deleted;
		private string _pycode;
		private decimal? _saleDiscount;
		private int _importType=0;
		private int _imgrandom=0;


		
		/// <summary>
		/// BrandID carries no ColumnMapper attribute, unlike the identity keys of the table-mapped
		/// BType entities.
		/// </summary>
		public int BrandID
		{
			set{ _brandid=value;}
			get{return _brandid;}
		}
		public string TypeId
		{
			set{ _typeid=value;}
			get{return _typeid;}
		}
		public string Parid
		{
			set{ _parid=value;}
			get{return _parid;}
		}
		public int Level
		{
			set{ _level=value;}
			get{return _level;}
		}
		public int Sonnum
		{
			set{ _sonnum=value;}
			get{return _sonnum;}
		}
		public int Soncount
		{
			set{ _soncount=value;}
			get{return _soncount;}
		}
		public string FullName
		{
			set{ _fullname=value;}
			get{return _fullname;}
		}
		public string Name
		{
			set{ _name=value;}
			get{return _name;}
		}
		public string UserCode
		{
			set{ _usercode=value;}
			get{return _usercode;}
		}
		public string Comment
		{
			set{ _comment=value;}
			get{return _comment;}
		}
		public bool Deleted
		{
			set{ _deleted=value;}
			get{return _deleted;}
		}
		public string PyCode
		{
			set{ _pycode=value;}
			get{return _pycode;}
		}
		/// <summary>
		/// SaleDiscount is a nullable decimal here, whereas the BType entity stores SaleDiscount as
		/// a nullable double. Copying between them needs an explicit conversion.
		/// </summary>
		public decimal? SaleDiscount
		{
			set{ _saleDiscount=value;}
			get{return _saleDiscount;}
		}
		public int ImportType
		{
			set{ _importType=value;}
			get{return _importType;}
		}
		public int Imgrandom
		{
			set{ _imgrandom=value;}
			get{return _imgrandom;}
		}
		#endregion Model
		/// <summary>
		/// CustomData has the same type as the employee entity's CustomData and, like it, starts as
		/// null.
		/// </summary>
		public CustomValueEntity CustomData { get; set; }
		/// <summary>
		/// 品牌的款号列表
		/// </summary>		
		public List<Brand_PTypeEntity> Brand_PType { get; set; }

	}

	
}
