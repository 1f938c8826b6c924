/*
 * Exposes an uploaded IFormFile's name, size, content type and content to old-style code.
 */
using System.IO;
using Microsoft.AspNetCore.Http;

namespace System.Web
{
    /// <summary>
    /// 旧版 ASP.NET 的上传文件，包装 ASP.NET Core 的 IFormFile
    /// </summary>
    public class HttpPostedFile
    {
        private readonly IFormFile file;

        public HttpPostedFile(IFormFile file)
        {
            this.file = file;
        }

        public string FileName => file.FileName;

        /// <summary>
        /// The same size as Length, narrowed to int.
        /// </summary>
        public int ContentLength => (int)file.Length;

        public long Length => file.Length;

        public string ContentType => file.ContentType;

        /// <summary>
        /// Each read opens a separate stream over the upload, and each one needs disposing by
        /// whoever takes it.
        /// </summary>
        public Stream InputStream => file.OpenReadStream();

        public Stream OpenReadStream()
        {
            return file.OpenReadStream();
        }

        /// <summary>
        /// 保存到 filename（完整路径），已有的文件被覆盖
        /// </summary>
        public void SaveAs(string filename)
        {
            // File.Create truncates an existing file, and the using closes it even if the copy
            // fails.
            using (var stream = File.Create(filename))
            {
                file.CopyTo(stream);
            }
        }
    }
}
