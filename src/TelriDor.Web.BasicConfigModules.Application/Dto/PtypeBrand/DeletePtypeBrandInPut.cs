/*
 * Holds the input and output of a brand delete. The input is mapped to DeleteEntity and checked by
 * PtypeBrandDeleteValidator. It carries string type ids, while the IDeletion id list is kept apart
 * behind an explicit interface member. The output is a small result record built through its
 * Result factory.
 */
namespace TelriDor.Web.BasicConfigModules.Application.Dto.PtypeBrand
{
    using System;
    using System.Collections.Generic;
    using Galbenia.AutoMappers;
    using TelriDor.Web.BasicConfigModules.Application.Dto.PtypeBrand.Validation;
    using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
    using TelriDor.Web.BasicConfigModules.Domain.Model.PtypeBrand;
    using TelriDor.Web.FrameWorks.Dtos;
    using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
    using Galbenia.AutoMappers;
    using Galbenia.Web.Ajax;
    using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
    using TelriDor.Web.BasicConfigModules.Domain.Model.PtypeBrand;
    using TelriDor.Web.FrameWorks.Dtos;

    /// <summary>
    ///     删除商品品牌输入
    /// </summary>
    [CreateMapTo(typeof(DeleteEntity))]
    [Validator(typeof(PtypeBrandDeleteValidator))]
    public class DeletePtypeBrandInPut : BillEntityDto, IDeletion
    {
        /// <summary>
        ///     删除商品品牌Id
        /// </summary>
        public List<string> DeletedTypeIds { get; set; }

        /// <summary>
        ///     删除商品品牌日期
        /// </summary>
        public DateTime DeleteTime { get; set; }

        /// <summary>
        ///     是否删除商品分类
        /// </summary>
        public bool IsDeleteCategory { get; set; }

        /// <summary>
        ///     删除人
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        ///     删除商品品牌Id
        /// </summary>
        List<int> IDeletion.DeletedIds { get; set; }
    }

    /// <summary>
    ///     删除商品品牌输出
    /// </summary>
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class DeletePtypeBrandOutput
    {
        /// <summary>
        ///     返回CODE
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        ///     返回结果
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        ///     修改Id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        ///     失败
        /// </summary>
        public int Failed { get; set; }

        /// <summary>
        /// By default Failed is 0 and Code is an empty string, so a call with only id and message
        /// gives a result with no failure count.
        /// </summary>
        public static DeletePtypeBrandOutput Result(int id, string message, int failed = 0, string code = "")
        {
            return new DeletePtypeBrandOutput {Code = code, Id = id, Failed = failed, Message = message};
        }
    }
}
