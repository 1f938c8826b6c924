using TelriDor.Web.BasicConfigModules.Domain.Model.Ptype;
using Galbenia.Web.Ajax;
namespace TelriDor.Web.BasicConfigModules.Application.Dto.Common
{
    /// <summary>
    /// 批量添加更新或者删除输出响应
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class BatchHandleOutput
    {
        /// <summary>
        /// 总共数量
        /// </summary>
        public int Total { get; set; }

        /// <summary>
        /// 失败数量
        /// </summary>
        public int Failed { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 返回ID主键
        /// </summary>
        public int Id { get; set;  }

        /// <summary>
        /// 返回编码
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 返回名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 转换结果
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public static BatchHandleOutput Result(BatchHandleResultEntity result,int id = 0, string code = "", string fullname = "")
        {
            // Copies Total, Failed and Message from the batch result; Id, Code and FullName come
            // only from the optional arguments, so callers that omit them get 0 and empty strings.
            return new BatchHandleOutput()
            {
                Code  = code,
                Failed = result.Failed,
                Total = result.Total,
                Message = result.Message,
                Id = id,
                FullName = fullname
            };
        }
    }
}
