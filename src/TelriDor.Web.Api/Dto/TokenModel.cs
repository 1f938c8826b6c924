/*
 * Plain holder pairing app credentials with an issued token and its expiry time.
 */
using System;

namespace TelriDor.Web.Api.Dto
{
    public class TokenModel
    {
        public string AppId { get; set; }
        public string AppSecret { get; set; }
        public string token { get; set; }
        public DateTime ExpireTime { get; set; }
    }
}
