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
    /// 替代关系相关产品输出实体类 
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SubstituteMaterialsDetailOutPutDto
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
        /// 所属制品名称
        /// </summary>
        public string ItemFullName { get; set;}

        /// <summary>
		/// 替代料刀片编号
		/// </summary>
		public int SubstitutePid { get; set;}
		/// <summary>
		/// 替代料刀片编号
		/// </summary>
		public int Pid => SubstitutePid;
		/// <summary>
		/// 替代料全称
		/// </summary>
		public string SubstituteFullName { get; set;}

        /// <summary>
		/// 替代料编号
		/// </summary>
		public string SubstituteUserCode { get; set;}

        /// <summary>
		/// 替代物料用量
		/// </summary>
		public decimal SubstituteQty { get; set;}

        /// <summary>
		/// 原物料用量
		/// </summary>
		public decimal OriginalQty { get; set;}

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
		public string Remarks { get; set;}
        /// <summary>
        /// 分类全称
        /// </summary>
        public string UFullName { get; set; }
        /// <summary>
        /// 物料类型
        /// </summary>
        public int ItemTypeid { get; set; }
        /// <summary>
        /// 是否组合料
        /// </summary>
        public int IsCombinationProduct { get; set; }
    }
}
