/*
 * Concrete exception types built on CustomRootException, differing in code type and in what
 * IfWriteLog returns. CodeException and its subclasses carry an int code, and EnCodeException
 * carries a string code. FatalException, UnknownErrorException and SuccessException carry an
 * Exception_Status through StatusException. FatalException, UnknownErrorException and
 * StartupException return true from IfWriteLog, while EnCodeException, MessageException,
 * PromptException and SuccessException return false.
 */
using System;

namespace TelriDor
{
    public abstract class CodeException : CustomRootException<int>, Galbenia.Exceptions.ICodeException
    {
        public CodeException(int code, string msg) : base(code, msg)
        {
        }

        public CodeException(int code, Exception e) : base(code, e.Message, e)
        {
        }

        /// <summary>
        /// Without an explicit code, the int code is -1 and the message comes from e.
        /// </summary>
        public CodeException(Exception e) : base(-1, e)
        {
        }
    }

    public class EnCodeException : CustomRootException<string>, Galbenia.Exceptions.ICodeException
    {
        /// <summary>
        /// msg is treated as a composite format string, so it always goes through string.Format,
        /// even when no arguments are supplied.
        /// </summary>
        public EnCodeException(string code, string msg, params object[] msgFormats) : base(code, string.Format(msg, msgFormats))
        {
        }

        public override bool IfWriteLog => false;
    }

    #region 

    public class FatalException : StatusException
    { 
        public FatalException(string msg) : base(Exception_Status.FatalEx, msg)
        {
        }
        public FatalException(string msg, params object[] obj) : base(Exception_Status.FatalEx, string.Format(msg, obj))
        {
        }

        public override bool IfWriteLog => true;
    }

    public class UnknownErrorException : StatusException
    {

        public UnknownErrorException(Exception e) : base(Exception_Status.UnknownEx, e)
        {
        }

        public override bool IfWriteLog => true;

    }


    public class MessageException: CodeException
    {

        public override bool IfWriteLog => false;

        public MessageException(int code, string msg) : base(code, msg)
        { 
        }

        /// <summary>
        /// Messages without a code use -1, the same as the exception-only CodeException
        /// constructor.
        /// </summary>
        public MessageException(string msg) : base(-1, msg)
        { 
        }
        public MessageException(string msg, params object[] pars) : base(-1, string.Format(msg,pars))
        { 
        }

    }


    public class PromptException : CodeException
    {
        public override bool IfWriteLog => false;

        public PromptException(int code, string msg) : base(code, msg)
        {
        }

        public PromptException(string msg) : base(-1, msg)
        {
        }
    }

    public class StartupException : CodeException
    {
        /// <summary>
        /// Keeps the original enum value, while the inherited Code holds its int cast.
        /// </summary>
        public Exception_Status Status { get; set; }
        public override bool IfWriteLog => true;
        public StartupException(Exception_Status code, string msg) : base((int)code ,msg)
        {
            Status = code;
        }
    }

    public class SuccessException : StatusException
    {
 
        public SuccessException(string msg) : base(Exception_Status.SUCCESS, msg)
        {
        }  
        public override bool IfWriteLog => false;
    }




    #endregion


}
