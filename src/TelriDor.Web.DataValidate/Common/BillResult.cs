/*
 * Wraps the outcome of a bill save or check as an IDataValidateResult, holding either model-state
 * errors or a BillHandleResult, since each constructor sets only one. BillHandleResult carries a
 * BillHandleState code, the message text, a Type string and CheckIndex. It also holds a MsgType
 * that picks a plain message, a confirm box or a client input box, and a PassData hash handed back
 * to the front end.
 */
using Galbenia.Web.Script;
using TelriDor.Web.DataValidate.Interfaces;
using System;

namespace TelriDor.Web.DataValidate.Common
{
    public class BillResult : IDataValidateResult
    {
        /// <summary>
        /// ModelState验证不通过的验证信息
        /// </summary>
        public ModelErrorCollection ValidateErrors { get; set; }

        public BillHandleResult Result { get; set; }

        /// <summary>
        /// Leaves Result null, so callers can tell the two cases apart by which property is set.
        /// </summary>
        public BillResult(ModelErrorCollection errors)
        {
            this.ValidateErrors = errors;
        }

        public BillResult(BillHandleResult result)
        {
            this.Result = result;
        }
    }

    public class BillHandleResult
    {
        /// <summary>
        /// 操作较checkindex 值，说明：-99999:数据操作出错；0：成功；-1:为库存不足；-2：成本价不能小于0；-3：生成其它单据出错...
        /// </summary>
        public BillHandleState State { get; set; }

        /// <summary>
        /// 操作返回的文字提示信息
        /// </summary>
        public string Message { get; set; }

        public string Type { get; set; }

        /// <summary>
        /// 如会计单位产品是否带入颜色规格，查询单据用到，当规则验证通过时放回该参数 该对象为web开发运行时使用 -- 包括修改库存体系参数 % -> “Stock_DoubleStock”【多库存“Y”】 -> “是”
        /// </summary>
        public int CheckIndex { get; set; }

        /// <summary>
        /// 返回消息类型带提示（默认）1确认框 2客户端输入框
        /// </summary>
        public MsgType MsgFlag { get; set; }

        /// <summary>
        /// 用于前端回填不必要返回后端二次查询的一些数据
        /// </summary>
        public IHashObject PassData { get; set; }
    }
}
