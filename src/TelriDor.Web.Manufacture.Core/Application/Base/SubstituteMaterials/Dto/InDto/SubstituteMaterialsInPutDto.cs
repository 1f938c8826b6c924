 using Galbenia.AutoMappers; 
using Galbenia.Web.Ajax; 
using System; 
using System.Collections.Generic; 
using System.ComponentModel.DataAnnotations; 
using TelriDor.Web.FrameWorks; 
using TelriDor.Web.Manufacture.Core.Domain.Base.SubstituteMaterials.Entity; 
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;

namespace TelriDor.Web.Manufacture.Core.Application.Base.SubstituteMaterials.Dto.InDto
{
    /// <summary>
    /// 替代料关系输入实体类 
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    [CreateMapTo(typeof(SubstituteMaterialsEntity))] 
	[Validator(typeof(Validation.SubstituteMaterialsValidator))] 
	[Validator(typeof(Validation.SubstituteMaterialsDetailValidator))] 
	[Validator(typeof(Validation.SubstituteMaterialsBomValidator))] 
    public class SubstituteMaterialsInPutDto
    {

        /// <summary>
		/// 关系主表Id
		/// </summary>
		public long RefId { get; set;}

        /// <summary>
		/// 站点标识
		/// </summary>
		public int Sid { get; set;}

        /// <summary>
		/// 替代关系编码
		/// </summary>
		public string RelationshipCode { get; set;}

        /// <summary>
        /// 原物料刀片编号
        /// </summary>
        public int OriginalPid { get; set;}

        /// <summary>
		/// 原物料名称
		/// </summary>
		public string OriginalFullName { get; set;}

        /// <summary>
        /// BOM范围（是否全制品适用）
        /// </summary>
        public bool ScopeOfApplication { get; set;}

        /// <summary>
        /// 所属制品Id
        /// </summary>
        public int ItemId { get; set;}

        /// <summary>
		/// 说明
		/// </summary>
		public string Explain { get; set;}

        /// <summary>
		/// 备注
		/// </summary>
		public string Comment { get; set;}

        /// <summary>
		/// 制定人
		/// </summary>
		public int Creator { get; set;}

        /// <summary>
		/// 变更人
		/// </summary>
		public int Reviser { get; set;}

        /// <summary>
		/// 变更日期
		/// </summary>
		public string ModifyTime { get; set;}
        /// <summary>
        /// 替代料明细
        /// </summary>
        public List<SubstituteMaterialsDetailInPutDto> Detail { get; set; }
        /// <summary>
        /// Bom明细
        /// </summary>
        public List<SubstituteMaterialsBomInPutDto> BomDetail { get; set; }
    }
}
