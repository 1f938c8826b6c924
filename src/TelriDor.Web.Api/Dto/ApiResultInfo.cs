/*
 * Extends ResultInfo with sign, sign type, content, timestamp and encryption fields for outgoing
 * results. Constructors that take a code and message fill them through Init, which sets Content to
 * an empty string when none is given.
 */
using System;
using TelriDor.Web.Api.Encryptions;

namespace TelriDor.Web.Api.Dto
{
    [Serializable]
    public class ApiResultInfo : ResultInfo
    {
        public string Sign { get; set; }

        public string SignType { get; set; } = "RSA2";

       
        public string Content { get; set; }
        public string TimeStamp { get; set; }

        public string EncryType { get; set; } = "AES";
        public bool IsEncry { get; set; } = true;

         
        /// <summary>
        /// Leaves TimeStamp null, because only the code-and-message constructors call Init.
        /// </summary>
        public ApiResultInfo() : base()
        {

          
        }
         

        public ApiResultInfo(string code, string msg)
            : this(code, msg, string.Empty)
        {
            
        }

         

        public ApiResultInfo(string code, string msg, string content) : base(code, msg)
        {
            
            Init(code, msg, content);
        }

        private void Init(string code, string msg, string content)
        {
            Code = code;
            Msg = msg;
            Content = content;
            // The stamp is taken from local time when the object is built, formatted by
            // FormatMillisecond.
            TimeStamp = DateTime.Now.FormatMillisecond();
        }
    }


}
