/*
 * Builds the result that operations on 往来单位 records return. Success wraps a new id. Result turns a
 * thrown exception into a code and a message. A BtypeResultException passes its own code, message
 * and payload through unchanged; any other exception becomes the code ERROR with that exception's
 * own message.
 */
using System;

namespace TelriDor.Web.BasicConfigModules.Domain.Model.Btype
{
    /// <summary>
    /// 往来单位操作结果
    /// </summary>
    public class BtypeResult : IBtypeResult
    {
        public string Code { get; set; }
        public string Message { get; set; }
        public object Data { get; set; }
        public int Id { get; set; }

        /// <summary>
        /// Id is stored as given. Data stays null and Message is empty rather than null, so callers
        /// can show it without a null check.
        /// </summary>
        public static BtypeResult Success(int id)
        {
            return new BtypeResult { Code = "SUCCESS", Message = string.Empty, Id = id };
        }

        /// <summary>
        /// Id is never set here, so every failure result reports 0. A null argument makes the as
        /// cast yield null, which sends it down the ERROR path, where reading exception.Message
        /// throws NullReferenceException.
        /// </summary>
        public static BtypeResult Result(Exception exception)
        {
            BtypeResult result = new BtypeResult();
            BtypeResultException resultException = exception as BtypeResultException;
            if (resultException != null)
            {
                result.Code = resultException.Code;
                result.Message = resultException.Msg;
                // Reads ResultData, which holds the payload the exception was built with.
                result.Data = resultException.ResultData;
                return result;
            }
            result.Code = "ERROR";
            result.Message = exception.Message;
            return result;
        }
    }

    /// <summary>
    /// 往来单位操作异常
    /// </summary>
    public class BtypeResultException : ResultDataException<string, object>
    {
        /// <summary>
        /// Every instance reports true, whatever code or data it was built with.
        /// </summary>
        public override bool IfWriteLog
        {
            get { return true; }
        }

        public BtypeResultException(string code, string msg, object data) : base(code, msg, data)
        {
        }

        /// <summary>
        /// Same as the three-argument form with null data, so Result gives Data as null for
        /// exceptions built this way.
        /// </summary>
        public BtypeResultException(string code, string msg) : base(code, msg, null)
        {
        }
    }
}
