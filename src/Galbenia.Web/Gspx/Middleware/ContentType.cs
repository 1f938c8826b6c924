/*
 * Holds MIME type strings for XML, HTML and plain text, and for GIF, JPEG and PNG images.
 */
namespace Galbenia.Web.Gspx.Middleware
{
    /// <summary>
    /// 内容类型
    /// </summary>
    public static class ContentType
    {
        public const string Xml = "text/xml";
        public const string Html = "text/html";
        public const string Text = "text/plain";

        public const string Gif = "image/gif";
        public const string Jpeg = "image/jpeg";
        /// <summary>
        /// PNG uses the image/x-png form.
        /// </summary>
        public const string Png = "image/x-png";
    }
}
