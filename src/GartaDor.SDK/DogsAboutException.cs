/*
 * Exception for errors tied to a DogsCode. The code's integer value goes to AopException. When no
 * message is given, the text is built from the code's description, with the inner exception's
 * message appended.
 */
using System;
using System.Linq;
using System.Text;
using EnumDescription = TelriDor.EnumDescriptionAttribute;

namespace GartaDor.SDK
{
    /// <summary>
    /// Dogs相关产生的异常
    /// </summary>
    public class DogsAboutException : AopException
    {
        public DogsAboutException(DogsCode code, string msg) : base((int)code, msg)
        {
        }

        public DogsAboutException(DogsCode code) : base((int)code, "")
        {
            // Replaces the empty message passed to the base with the text of the code's
            // description.
            errorMsg = GetMessage(code);
        }

        /// <summary>
        /// The inner exception goes to the base, and its Message is also appended to errorMsg after
        /// " 错误原因：".
        /// </summary>
        public DogsAboutException(DogsCode code, Exception e) : base((int)code, e)
        {
            errorMsg = GetMessage(code, e);
        }

        private string GetMessage(DogsCode code, Exception e = null)
        {
            try
            {
                var err = "";
                if (e != null)
                {
                    err = e.Message ?? "";
                }
                var msg = new StringBuilder();
                msg.Append(EnumDescription.GetFieldText(code));

                // The reason is appended only when it has text, so a null or blank inner message
                // leaves just the description.
                if (!string.IsNullOrWhiteSpace(err))
                {
                    msg.AppendFormat(" 错误原因：{0}", err);
                }

                return msg.ToString();
            }
            catch (Exception err)
            {
                // If building the text throws, the message reports that exception instead, so
                // GetMessage never throws out of the constructor.
                return $"ServerError：{err.Message}";
            }
        }
    }
}
