// Stand-in for the JalviTec standard library (no package registry serves it), only the members its callers use:
// an error with a code and a message for the user.
using System;

namespace JalviTec.Standard.Exceptions
{
    public class MessageException : Exception
    {
        public MessageException(string code, string msg) : base(msg)
        {
            Code = code;
            Msg = msg;
        }

        public string Code { get; }
        public string Msg { get; }
    }
}
