/*
 * Carries the uploaded files for the two logo slots: the login page logo and the main logo.
 */
using System.Web;

namespace TelriDor.Web.OpManage.SystemRelated.EditProductInfo.Dto
{
    public class LogoImgDto
    {
        /// <summary>
        /// 登录LOGO图片
        /// </summary>
        public HttpPostedFile loginlogoimage;
        /// <summary>
        /// 政务服LOGO图片
        /// </summary>
        public HttpPostedFile mainlogoimage;
    }
}
