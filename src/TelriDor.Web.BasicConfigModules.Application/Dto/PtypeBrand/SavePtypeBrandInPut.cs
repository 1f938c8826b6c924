namespace TelriDor.Web.BasicConfigModules.Application.Dto.PtypeBrand
{
    using System.Collections.Generic;
    using Galbenia.AutoMappers;
    using TelriDor.Web.BasicConfigModules.Application.Dto.PtypeBrand.Validation;
    using TelriDor.Web.BasicConfigModules.Application.Dto.PtypeCategory;
    using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
    using TelriDor.Web.BasicConfigModules.Domain.Model.Ptype;
    using TelriDor.Web.BasicConfigModules.Domain.Model.PtypeBrand;
    using TelriDor.Web.FrameWorks.Dtos;
    using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;

    /// <summary>
    /// 保存商品品牌
    /// </summary>
    [CreateMapTo(typeof(TB_Bas_Brand_Entity))]
    [Validator(typeof(PtypeBrandValidator))]
    public class SavePtypeBrandInPut : BillEntityDto
    {
        /// <summary>
        /// 主键
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 商品品牌主键
        /// </summary>
        public int BrandID { get; set; }
        /// <summary>
        /// 商品品牌类型
        /// </summary>
        public string TypeId { get; set; }
        /// <summary>
        /// 父节点
        /// </summary>
        public string Parid { get; set; }
        /// <summary>
        /// 级别
        /// </summary>
        public int Level { get; set; }
        /// <summary>
        /// 下级数量
        /// </summary>
        public int Sonnum { get; set; }
        /// <summary>
        /// 后代数量
        /// </summary>
        public int Soncount { get; set; }
        
        /// <summary>
        /// 全称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 简称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 编号
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        ///  是否停用
        /// </summary>
        public bool Deleted { get; set; }
        /// <summary>
        ///  商品分类Id集合
        /// </summary>
        public List<Brand_PTypeEntity> Brand_PType { get; set; }
        /// <summary>
        /// 自定义数据
        /// </summary>
        public CustomValueEntity CustomData { get; set; }

        #region 增加品牌搜索

        /// <summary>
        /// 拼音简码
        /// </summary>
        public string PyCode { get; set; }

        #endregion

        /// <summary>
        ///  销售折扣
        /// </summary>
        public decimal? SaleDiscount { get; set; }

        /// <summary>
        /// 导入类型 【0=新增品牌，1=更新SaleDiscount字段值，2=更新品牌名称】
        /// </summary>
        public int ImportType { get; set; }

        /// <summary>
        /// 10位随机数
        /// </summary>
        public int Imgrandom { get; set; }

        /// <summary>
        /// 数据版本类型
        /// </summary>
        public long DataVersionType { get; set; }
    }
}
