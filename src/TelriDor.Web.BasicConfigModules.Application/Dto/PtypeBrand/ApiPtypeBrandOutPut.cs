/*
 * Defines the brand record returned by the brand API. It adds brand id, code, parent and type ids,
 * names, pinyin code, comment and data version to the fields of BillEntityDto.
 */
namespace TelriDor.Web.BasicConfigModules.Application.Dto.PtypeBrand
{
    using Galbenia;
    using Galbenia.AutoMappers;
    using Galbenia.Web.Ajax;
    using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
    using TelriDor.Web.BasicConfigModules.Domain.Model.PtypeBrand;
    using TelriDor.Web.FrameWorks.Dtos;
    using Galbenia.AutoMappers;
    using TelriDor.Web.BasicConfigModules.Application.Dto.PtypeBrand.Validation;
    using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
    using TelriDor.Web.BasicConfigModules.Domain.Model.PtypeBrand;
    using TelriDor.Web.FrameWorks.Dtos;
    using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;

    /// <summary>
    /// The same attribute and setting are used on DeletePtypeBrandOutput.
    /// </summary>
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class ApiPtypeBrandOutPut : BillEntityDto
    {
        /// <summary>
        /// 主键
        /// </summary>
        public int BrandId { get; set; }
        /// <summary>
        /// 编码
        /// </summary>
        public string UserCode { get; set; } = string.Empty;
        /// <summary>
        /// 父节点
        /// </summary>
        public string ParId { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public string TypeID { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string FullName { get; set; } = string.Empty;
        /// <summary>
        /// 简称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// PyCode, UserCode and FullName start as empty strings, while the other string properties
        /// start as null.
        /// </summary>
        public string PyCode { get; set; } = string.Empty;
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 版本号
        /// </summary>
        public long DataVersion { get; set; }
    }
}
