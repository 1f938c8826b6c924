/*
 * Defines the request and the per-item result for deleting quality-check items. The input lists
 * type ids plus delete time, user and a child-node flag; it is validated by QcItemDeleteValidator
 * and mapped onto DeleteEntity. The output's Result factory builds one outcome row.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BasicConfigModules.Application.Dto.QcItem.Validation;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.QcItem
{
    [CreateMapTo(typeof(DeleteEntity))]
    [Validator(typeof(QcItemDeleteValidator))]
    public class DeleteQcItemInput : BillEntityDto, IDeletion
    {
        /// <summary> 编码列表 </summary>
        public List<string> DeletedTypeIds { get; set; }
        /// <summary> 删除时间 </summary>
        public DateTime DeleteTime { get; set; }
        /// <summary> 是否删除子节点 </summary>
        public bool IsDeleteCategory { get; set; }
        /// <summary> 删除人员 </summary>
        public string UserId { get; set; }
        /// <summary>
        /// Explicit interface implementation: DeletedIds can be reached only through an IDeletion
        /// reference and is not among the class's public properties.
        /// </summary>
        List<int> IDeletion.DeletedIds { get; set; }
    }

    [EntityClass(LowerCaseKey = true)]
    public class DeleteQcItemOutput
    {
        /// <summary> 状态编码 </summary>
        public string Code { get; set; }
        /// <summary> 提示信息 </summary>
        public string Message { get; set; }
        /// <summary> 当前的删除的主键Id </summary>
        public int Id { get; set; }
        /// <summary>
        /// 成功或者错误信息
        /// </summary>
        public int Failed { get; set; }

        /// <summary>
        /// Failed defaults to 0 and Code to an empty string, so Result(5, "ok") gives Id 5, Message
        /// "ok", Failed 0 and Code "".
        /// </summary>
        public static DeleteQcItemOutput Result(int id, string message, int failed = 0, string code = "")
        {
            return new DeleteQcItemOutput
            {
                Code = code,
                Id = id,
                Failed = failed,
                Message = message
            };
        }
    }
}
