/*
 * Base exception hierarchy holding a message, a string status code and a logging flag.
 * CustomRootException stores Msg and CodeStr and returns Msg from Message when it is not blank.
 * CustomRootException<TCode> adds a typed Code whose setter keeps CodeStr equal to the code's
 * ToString text. StatusException fixes the code type to Exception_Status, and ResultDataException
 * attaches a payload.
 */
using System;
using System.Reflection.Emit;
using System.Runtime.Serialization;

namespace TelriDor
{
    public abstract class CustomRootException : Exception, Galbenia.Exceptions.ICustomException
    {
        /// <summary>
        /// Getter-only with no initializer, so it is false unless a subclass overrides it.
        /// </summary>
        public virtual bool IfWriteLog { get; }

        /// <summary>
        /// 消息
        /// </summary> 
        public string Msg { get; protected set; }

       
        /// <summary>
        /// A blank or null Msg falls back to the message held by the Exception base, as happens
        /// after the serialization constructor.
        /// </summary>
        public override string Message
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(Msg))
                { 
                    return Msg;
                }

                return base.Message;
            }
        }
         
        /// <summary>
        /// 状态码
        /// </summary>
        public string CodeStr { get; protected set; } = "ERROR";

        public CustomRootException() : base()
        {
        }

        public CustomRootException(string msg) : base(msg)
        {
            Msg= msg;
        }

        public CustomRootException(SerializationInfo serializationInfo, StreamingContext context) : base(serializationInfo, context)
        {
        }

        /// <summary>
        /// This path sets CodeStr to an empty string instead of the ERROR default.
        /// </summary>
        public CustomRootException(string msg, Exception innerException) : this("", msg, innerException)
        {
        }

        public CustomRootException(string codeStr, string msg, Exception innerException) : base(msg, innerException)
        {
            CodeStr = codeStr;
            Msg = msg;
        }


    }

    public abstract class CustomRootException<TCode> : CustomRootException
    {
        private TCode code;

        /// <summary>
        /// 状态码
        /// </summary>
        public TCode Code
        {
            get
            { return code; }
            // Keeping CodeStr in sync here means a code of 404 yields CodeStr "404", whichever
            // constructor ran.
            set
            {
                code = value;
                CodeStr = value.ToString();
            }
        }

        public CustomRootException(TCode code, string msg, Exception e) : base(code.ToString() , msg, e)
        {
            Code = code;
            Msg = msg;
        }

        public CustomRootException(TCode code, string msg) : this(code, msg, null)
        {
        }

        /// <summary>
        /// Takes the message from e, so e must not be null.
        /// </summary>
        public CustomRootException(TCode code, Exception e) : this(code, e.Message, e)
        {
        }
    }
     
    public abstract class StatusException  : CustomRootException<Exception_Status>
    {  
        public StatusException(Exception_Status code, string msg) : base(code, msg)
        {
            CodeStr = code.ToString();

        }
        public StatusException(Exception_Status code, Exception e) : base(code, e)
        {
            CodeStr = code.ToString();

        }

    }

    public abstract class ResultDataException<Tcode, TData> : CustomRootException<Tcode>, IResultData<TData>
    {
        public TData ResultData { get; set; }

        /// <summary>
        /// msg defaults to empty, in which case Message falls back to the base exception text.
        /// </summary>
        public ResultDataException(Tcode code,string msg="",TData resultData=default(TData)):base(code, msg)
        {
            ResultData = resultData;
        }
    }
}
