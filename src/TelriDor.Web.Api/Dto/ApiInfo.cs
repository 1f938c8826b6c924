/*
 * Holds one API client's app credentials, key material, issued token with its expiry, and database
 * name.
 */
using System;

namespace TelriDor.Web.Api.Dto
{
    public class ApiInfo
    {
        public string AppId { get; set; }

        public string AppSecret { get; set; }

        public string ServerPublicKey { get; set; }

        public string ServerPrivateKey { get; set; }

        public string ClientPublicKey { get; set; }

        public string AESKey { get; set; }

        public string Token { get; set; }

        /// <summary>
        /// Left unset, this keeps the DateTime default, DateTime.MinValue.
        /// </summary>
        public DateTime TokenExpireDate { get; set; }
        public string DBName { get; set; }
    }
}
