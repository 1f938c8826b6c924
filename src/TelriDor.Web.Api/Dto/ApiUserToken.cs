/*
 * Adds an expiry value and a verification string to the logged-in user data that is carried as a
 * token.
 */
namespace TelriDor.Web.Api.Dto
{
    [System.Serializable]
    public class ApiUserToken : LoginUserInfo
    {
        /// <summary>
        /// 过期时间
        /// </summary>
        public long Expire { get; set; }


        /// <summary>
        /// 校验字符串
        /// </summary>
        public string VerifyToken { get; set; }


    }
}
