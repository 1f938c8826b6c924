 using Galbenia.AutoMappers; 
using Galbenia.Web.Ajax; 
using System; 
using System.ComponentModel.DataAnnotations; 
using TelriDor.Web.FrameWorks; 
using TelriDor.Web.Manufacture.Core.Domain.Base.SubstituteMaterials.Entity; 
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;

namespace TelriDor.Web.Manufacture.Core.Application.Base.SubstituteMaterials.Dto.OutDto
{
    /// <summary>
    /// Bom表体输出实体类 
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SubstituteMaterialsBomOutPutDto
    {

        /// <summary>
        /// <see cref="BaseDto.__RowIndex"/> 
        /// </summary>
        public int __RowIndex { get; set; } 

        /// <summary>
		/// Id
		/// </summary>
		public long Id { get; set;}

        /// <summary>
		/// 关系主表Id
		/// </summary>
		public long RefId { get; set;}

        /// <summary>
		/// 所属制品Id
		/// </summary>
		public int BomId { get; set;}
		/// <summary>
		/// 制品Id
		/// </summary>
		public int Pid { get; set;}

		/// <summary>
		/// BOM编号
		/// </summary>
		public string BomCode { get; set;}

        /// <summary>
		/// BOM名称
		/// </summary>
		public string BomName { get; set;}
        /// <summary>
        /// 显示BOM类型
        /// </summary>
        public string DisplayBomType { get; set; }
        /// <summary>
		/// BOM类型
		/// </summary>
		public int BomType { get; set;}
        /// <summary>
		/// Bom所属制品编号
		/// </summary>
		public string PUserCode { get; set;}

        /// <summary>
		/// Bom所属制品名称
		/// </summary>
		public string PFullName { get; set;}

        /// <summary>
		/// 备注
		/// </summary>
		public string Comment { get; set;}

        /// <summary>
		/// 说明
		/// </summary>
		public string Explain { get; set;}

    }
}
