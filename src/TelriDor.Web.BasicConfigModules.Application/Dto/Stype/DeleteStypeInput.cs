/*
 * Carries a delete request for branch records by type id, along with the result object returned
 * for a deletion. The output's Result helper fills every field in one call, leaving Failed at 0
 * and Code empty unless they are given.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using Galbenia.AutoMappers;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.BasicConfigModules.Application.Dto.Stype.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Stype
{
    /// <summary>
    /// The mapping and validator attributes tie this input to the delete entity and to the check
    /// that every listed branch exists and is already stopped.
    /// </summary>
    [CreateMapTo(typeof(DeleteEntity))]
    [Validator(typeof(StypeDeleteValidator))]
    public class DeleteStypeInput:BillEntityDto, IDeletion
    {
        /// <summary>
        /// 待删除的分支机构
        /// </summary>
        public List<string> DeletedTypeIds { get; set; }

        /// <summary>
        /// 删除时间
        /// </summary>
        public DateTime DeleteTime { get; set; }
        
        /// <summary>
        /// 是否删除类别
        /// </summary>
        public bool IsDeleteCategory { get; set; }

        /// <summary>
        /// 登录用户
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// Implemented explicitly, so this integer list is visible only through an IDeletion
        /// reference; the request's branch ids travel as strings in DeletedTypeIds.
        /// </summary>
        List<int> IDeletion.DeletedIds { get; set; }
    }

    /// <summary>
    /// 分支机构输出结果
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class DeleteStypeOutput
    {		
        /// <summary>
        /// 代码
        /// </summary>
        public string Code { get; set; } 
 
        /// <summary>
        /// 消息内容
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 公司ID
        /// </summary>
        public int Id { get; set; }  
        
        /// <summary>
        /// 失败笔数
        /// </summary>
        public int Failed { get; set; }

        /// <summary>
        /// 结果类
        /// </summary>
        /// <param name="id"></param>
        /// <param name="message"></param>
        /// <param name="code">返回代码</param>
        /// <returns></returns>
        public static DeleteStypeOutput Result(int id, string message,int failed =0, string code = "")
        {
            // Example: Result(5, "ok") yields Id 5, Message "ok", Failed 0 and Code "".
            DeleteStypeOutput r = new DeleteStypeOutput
            {
                Code = code,
                Id = id,
                Failed =failed,
                Message = message
            };
            return r;
        }
    }
}
