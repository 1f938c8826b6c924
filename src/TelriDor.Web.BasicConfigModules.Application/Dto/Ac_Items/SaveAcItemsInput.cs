/*
 * Save request for one item record, mapped to SaveAcItemsEntity through CreateMapTo. It also
 * carries grid paging values (page number and size). SaveAcItemsOutput is the reply, holding the
 * item id with a code and a message.
 */
using Galbenia.AutoMappers;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ac_Items;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using System;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Ac_Items
{
    [CreateMapTo(typeof(SaveAcItemsEntity))]
    public class SaveAcItemsInput
    {
        public int AId { get; set; }
        public string Parid { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string PyCode { get; set; }
        public string Name { get; set; }
        public string Comment { get; set; }
        public string CreateBank { get; set; }
        public int IsBank { get; set; }
        public string TypeName { get; set; }
        public int Type { get; set; }
        public int Itemtype { get; set; }
        public int ObjectId { get; set; }
        /// <summary>
        /// 收费比例
        /// </summary>
        public decimal FeeRate { get; set; }
        public string BankType { get; set; } = "";
        /// <summary>
        /// Taken from the session at construction; a value bound from the request replaces it.
        /// </summary>
        public int OperatorId { get; set; } = SessionManager.EID;
        /// <summary>
        /// 表格分页当前页数
        /// </summary>
        public int intPageNo { get; set; }
        /// <summary>
        /// 表格每页行数
        /// </summary>
        public int intPageSize { get; set; }
        public string  ShowPath { get; set; }  
    }
    public class SaveAcItemsOutput
    {
        public int AId { get; set; }
        public string Code { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// Code defaults to an empty string, so Result(5, "ok") yields AId 5, Code "" and Message
        /// "ok".
        /// </summary>
        public static SaveAcItemsOutput Result(int aid, string message, string code = "")
        {
            return new SaveAcItemsOutput
            {
                AId = aid,
                Code = code,
                Message = message
            };
        }
    }
}
