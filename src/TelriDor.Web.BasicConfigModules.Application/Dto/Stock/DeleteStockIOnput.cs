/*
 * Defines the request and the per-item result for deleting warehouses. The input lists warehouse
 * type ids plus delete time, user and a child-node flag; it is checked by StockDeleteValidator and
 * mapped onto DeleteEntity. DeleteStockOutput.Result builds one outcome row.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BasicConfigModules.Application.Dto.Stock.Validation;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.Stock;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Stock
{
    [CreateMapTo(typeof(DeleteEntity))]
    [Validator(typeof(StockDeleteValidator))]
    public class DeleteStockInput : BillEntityDto, IDeletion
    {
        /// <summary> 仓库编码列表 </summary>
        public List<string> DeletedTypeIds { get; set; }
        /// <summary> 删除时间 </summary>
        public DateTime DeleteTime { get; set; }
        /// <summary> 是否删除子节点 </summary>
        public bool IsDeleteCategory { get; set; }
        /// <summary> 删除人员 </summary>
        public string UserId { get; set; }
        /// <summary>
        /// Explicit interface member: DeletedIds is visible only through an IDeletion reference,
        /// while StockDeleteValidator reads DeletedTypeIds.
        /// </summary>
        List<int> IDeletion.DeletedIds { get; set; }
    }

    [EntityClass(LowerCaseKey = true)]
    public class DeleteStockOutput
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
        /// Failed defaults to 0 and Code to an empty string, so Result(12, "done") gives Id 12 with
        /// those defaults.
        /// </summary>
        public static DeleteStockOutput Result(int id, string message, int failed = 0, string code = "")
        {
            return new DeleteStockOutput
            {
                Code = code,
                Id = id,
                Failed = failed,
                Message = message
            };
        }
    }
}
