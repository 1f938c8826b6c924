/*
 * Holds an app's id and secret, with its issued token and that token's expiry time.
 */
using System;

namespace TelriDor.VelraLia.Dto
{
    public class TokenModel
    {
        public string AppId { get; set; }
        public string AppSecret { get; set; }
        public string token { get; set; }
        public DateTime ExpireTime { get; set; }
    }
}
