 using Galbenia.AutoMappers; 
using Galbenia.Web.Ajax; 
using System; 
using System.ComponentModel.DataAnnotations; 
using TelriDor.Web.FrameWorks; 
using TelriDor.Web.Manufacture.Core.Domain.Base.SubstituteMaterials.Entity; 
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;

namespace TelriDor.Web.Manufacture.Core.Application.Base.SubstituteMaterials.Dto.InDto
{
    /// <summary>
    /// Bom表体输入实体类 
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    [CreateMapTo(typeof(SubstituteMaterialsBomEntity))] 
    public class SubstituteMaterialsBomInPutDto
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
		/// BOM类型
		/// </summary>
		public int BomType { get; set;}

    }
}
