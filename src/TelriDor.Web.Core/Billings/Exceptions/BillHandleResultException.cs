/*
 * Builds and throws BillHandleResultException, which carries a BillHandleResult with a message,
 * message type and optional state, metadata or skip order, not just text. The static Throw*
 * helpers give callers one-line guards: if the condition is true they throw, otherwise they
 * return. ThrowStateError, ToBillHandle_Exception and the message-only ThrowError all use Type
 * WithError. Only the first two also set State to Error, and the ThrowConfirm* helpers leave State
 * unset and take the caller's type. IfWriteLog is true for every instance.
 */
using TelriDor.Web.FrameWorks;
using System;
using System.Data;

namespace TelriDor.Web.Core.Billings.Exceptions
{
    public static class BillHandleResultException_Extenstions
    {
        /// <summary>
        /// Builds the exception without throwing it, so callers write throw
        /// "text".ToBillHandle_Exception() and the compiler sees the throw.
        /// </summary>
        public static BillHandleResultException ToBillHandle_Exception(this string message)
        {
            return new BillHandleResultException(new BillHandleResult()
            {
                Message = message,
                State = BillHandleState.Error,
                Type = MsgType.WithError,
            });
        }
    }

    public class BillHandleResultException : CustomRootException
    {
        /// <summary>
        /// 自定义的结果
        /// </summary>
        public BillHandleResult HandleResult { get; }

        public override bool IfWriteLog
        {
            get
            {
                return true;
            }
        }

        public BillHandleResultException(BillHandleResult handleResult)
        {
            HandleResult = handleResult;
        }

        /// <summary>
        /// Unlike ThrowStateError, this constructor leaves State unset and sets only Message and
        /// Type WithError.
        /// </summary>
        public BillHandleResultException(string error)
        {
            HandleResult = new BillHandleResult() { Message = error, Type = MsgType.WithError };
        }

        /// <summary>
        /// 抛出有状态的异常
        /// </summary>
        /// <param name="message"></param>
        public static void ThrowStateError(string message)
        {
            throw new BillHandleResultException(new BillHandleResult()
            {
                Message = message,
                State = BillHandleState.Error,
                Type = MsgType.WithError,
            });
        }

        public static void ThrowError(string message)
        {
            throw new BillHandleResultException(new BillHandleResult()
            {
                Message = message,
                Type = MsgType.WithError,
            });
        }

        /// <summary>
        /// 过帐中常用的几个
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="type"></param>
        /// <param name="e"></param>
        public static void ThrowError(bool condition,ErrorType type,Exception e)
        {
            if(condition)
            {
                // The exception is logged first, and the value returned by the log call is put
                // into the message as the log ID.
                var sb=IocInstance.Log.Error(e);

                var output = string.Empty;

                // Only PassError builds text. With any other ErrorType the thrown message stays
                // empty.
                if (type == ErrorType.PassError)
                    output = $"单据过账失败，请确认后重试！日志ID:{sb}";

                ThrowError(output);
            }
        }

        public static void ThrowError(bool isThrowError, string message)
        {
            if (isThrowError)
                ThrowError(message);
        }

        /// <summary>
        /// Attaches one DataTable as MetaData. The overload below attaches an array of tables
        /// instead.
        /// </summary>
        public static void ThrowConfirmWithDt(bool condition,string message,MsgType type,System.Data.DataTable dt)
        {
            if(condition)
            {
                throw new BillHandleResultException(new BillHandleResult()
                {
                    Message=message,
                    Type=type,
                    MetaData = dt
                });
            }
        }
        public static void ThrowConfirmWithDt(bool condition,string message,MsgType type,System.Data.DataTable[] dt)
        {
            if(condition)
            {
                throw new BillHandleResultException(new BillHandleResult()
                {
                    Message=message,
                    Type=type,
                    MetaData=dt
                });
            }
        }

        /// <summary>
        /// Passes SkipOrder to the result instead of metadata.
        /// </summary>
        public static void ThrowConfirmWithSkip(bool condition,string message,MsgType type,int skiporder)
        {
            if(condition)
            {
                throw new BillHandleResultException(new BillHandleResult()
                {
                    Message=message,
                    Type=type,
                    SkipOrder=skiporder
                });
            }
        }
        /// <summary>
        /// The caller chooses the type, for example WithBillConfirm, so the thrown result can ask
        /// for confirmation rather than report an error.
        /// </summary>
        public static void ThrowConfirm(bool condition,string message,MsgType type)
        {
            if(condition)
            {
                throw new BillHandleResultException(new BillHandleResult()
                {
                    Message=message,
                    Type=type
                });
            }
        }
        /// <summary>
        /// MetaData takes any object here, such as an entity.
        /// </summary>
        public static void ThrowConfirmWithEntity(bool condition,string message, MsgType type,object dt)
        {
            if(condition)
            {
                throw new BillHandleResultException(new BillHandleResult()
                {

                    Message=message,
                    Type=type,
                    MetaData = dt
                });
            }
        }
        /// <summary>
        /// Sets both a DataTable and a SkipOrder on the same result.
        /// </summary>
        public static void ThrowConfirmWithDtSkip(bool condition,string message,MsgType type,DataTable dt,int skiporder)
        {
            if(condition)
            {
                throw new BillHandleResultException(new BillHandleResult()
                {
                    Message=message,
                    Type=type,
                    MetaData=dt,
                    SkipOrder=skiporder
                });
                 
            }
        }

    }
}
