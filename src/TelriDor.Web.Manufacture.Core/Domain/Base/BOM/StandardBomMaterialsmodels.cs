/*
 * Request and response shapes for replacing one material with another across a set of BOMs. The
 * request names the old and new material ids and the target BOM ids, with quantity, loss rate and
 * expected consumption values. The response carries only a code and a message.
 */
using System;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.BOM
{
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class StandardBomMaterialsEditRequest
    {
        /// <summary>
        /// 被替换物料
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 新物料
        /// </summary>
        public int NewPID { get; set; }

        /// <summary>
        /// BomId
        /// </summary>
        public int[] BomIds { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 损耗率
        /// </summary>
        public decimal LossRate { get; set; }

        /// <summary>
        /// 预计耗用量
        /// </summary>
        public decimal RequireQty { get; set; }
    }


    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class StandardBomMaterialsEditResponse : ResultInfo
    {
        public StandardBomMaterialsEditResponse()
        { }

        /// <summary>
        /// Builds a reply with the code and message set in one call.
        /// </summary>
        public StandardBomMaterialsEditResponse(string code, string msg)
        {
            Code = code; Msg = msg;
        }
    }
}
