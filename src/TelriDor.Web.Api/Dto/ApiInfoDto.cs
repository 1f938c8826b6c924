using System;

namespace TelriDor.Web.Api.Dto
{
    [Serializable]
    public class ApiInfoDto
    {
        /// <summary>
        /// AppID
        /// </summary>
        public string AppID { get; set; }

        /// <summary>
        /// AppSecret
        /// </summary>
        public string AppSecret { get; set; }

        /// <summary>
        /// 服务端公钥
        /// </summary>
        public string ServerPublicKey { get; set; }

        /// <summary>
        /// 服务端私钥
        /// </summary>
        public string ServerPrivateKey { get; set; }

        /// <summary>
        /// 客户端公钥
        /// </summary>
        public string ClientPublicKey { get; set; }

        /// <summary>
        /// AES秘钥
        /// </summary>
        public string AESKey { get; set; }
        /// <summary>
        /// AESIV
        /// </summary>
        public string AESIV { get; set; }

        /// <summary>
        /// token
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// token过期时间
        /// </summary>
        public DateTime? TokenExpireDate { get; set; }


        /// <summary>
        /// 数据库名称
        /// </summary>
        public string DBName { get; set; }
        /// <summary>
        /// These two default to non-null values. All other fields start null.
        /// </summary>
        public string YunCID { get; set; } = "0";
        public string AGuid { get; set; } = "";
         
    }
}
