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
    /// 替代关系相关产品输入实体类 
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    [CreateMapTo(typeof(SubstituteMaterialsDetailEntity))] 
    public class SubstituteMaterialsDetailInPutDto
    {

        /// <summary>
        /// <see cref="BaseDto.__RowIndex"/> 
        /// </summary>
        public int __RowIndex { get; set; } 

        /// <summary>
		/// 关系主表Id
		/// </summary>
		public long RefId { get; set;}

        /// <summary>
		/// 替代关系相关产品Id
		/// </summary>
		public int Id { get; set;}

        /// <summary>
		/// 所属制品Id
		/// </summary>
		public int ItemId { get; set;}

        /// <summary>
        /// 替代料刀片编号
        /// </summary>
        [Required(ErrorMessage = "替代料编号不能为空!")]
        public int SubstitutePid { get; set;}

        /// <summary>
		/// 替代物料用量
		/// </summary>
        [Required(ErrorMessage = "替代物料用量不能为空!")]
        public decimal SubstituteQty { get; set; }

        /// <summary>
		/// 原物料用量
		/// </summary>
        [Required(ErrorMessage = "原物料用量不能为空!")]
        public decimal OriginalQty { get; set; }

        /// <summary>
		/// 替代物料的比例
		/// </summary>
		public decimal SubstituteProportion { get; set;}

        /// <summary>
		/// 优先级（数值越大优先级越高）
		/// </summary>
		public int Priority { get; set;}

        /// <summary>
		/// 是否启用替代
		/// </summary>
		public bool IsEnable { get; set;}

        /// <summary>
		/// 备注
		/// </summary>
		[StringLength(maximumLength: 200, ErrorMessage = "备注超过长度限制！")]
		public string Remarks { get; set;}

    }
}
