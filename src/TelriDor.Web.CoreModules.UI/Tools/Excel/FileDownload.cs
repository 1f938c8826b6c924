/*
 * Sends a file named by the filepath query-string value to the client as an attachment. Initialize
 * opens it through the executing assembly's GetFile and clears the response. It then sets a binary
 * content type and an encoded filename header, copies the stream out in chunks, closes the stream
 * and the response, and ends the request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using Galbenia.Web.Script;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel
{
    public class FileDownload : FileContent
    {
        private static IDictionary<string, string> ContentType;

        public override void Initialize()
        {
            base.Initialize();
            // When filepath is absent the indexer returns null, so ToString throws before any file
            // is touched.
            string filePath = base.Request.QueryString["filepath"].ToString();
            FileStream fileStream = null;
            try
            {
                fileStream = Assembly.GetExecutingAssembly().GetFile(filePath);
            }
            catch (FileLoadException)
            {
                // Load and not-found failures become plain Exceptions with user-facing messages,
                // and the original exception type is not kept.
                throw new Exception("文件加载错误，请重试！");
            }
            catch (FileNotFoundException)
            {
                throw new Exception("文件未找到！");
            }
            // FileInfo supplies only the last path segment, which becomes the download name.
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(filePath);
            byte[] buffer = new byte[102400L];
            // Clearing first drops anything already buffered, so only the file bytes follow the
            // headers.
            base.Response.Clear();
            long remaining = fileStream.Length;
            base.Response.ContentType = "application/octet-stream";
            // UTF-8 URL encoding keeps non-ASCII names intact in the header; HttpUtility turns
            // spaces into '+'.
            base.Response.AddHeader("Content-Disposition", "attachment; filename=" + EncodeFilename(fileInfo.Name));
            //分块写出文件内容
            while (remaining > 0L && base.Response.IsClientConnected)
            {
                // Each pass reads up to 102400 bytes and subtracts what was actually read, so a
                // 250000-byte file goes out as 102400, 102400 and 45200 bytes, each flushed at
                // once. A disconnected client ends the loop early.
                int readCount = fileStream.Read(buffer, 0, Convert.ToInt32(102400L));
                base.Response.OutputStream.Write(buffer, 0, readCount);
                base.Response.Flush();
                remaining -= readCount;
            }
            fileStream.Close();
            base.Response.Close();
            base.End();
        }

        private static string EncodeFilename(string filename)
        {
            return HttpUtility.UrlEncode(filename, Encoding.UTF8);
        }

        private static string GetContentType(string filename)
        {
            string extension = Path.GetExtension(filename);
            if (ContentType == null)
            {
                ContentType = new Dictionary<string, string>();
                ContentType[".xml"] = "text/xml";
                ContentType[".gif"] = "image/gif";
                ContentType[".jpg"] = "image/jpeg";
                ContentType[".jpeg"] = "image/jpeg";
                ContentType[".png"] = "image/x-png";
                ContentType[".bmp"] = "image/bmp";
                ContentType[".js"] = "x-javascript";
                ContentType[".css"] = "text/css";
                ContentType[".zip"] = "application/x-zip-compressed";
                ContentType[".gz"] = "application/x-gzip";
                ContentType[".pdf"] = "application/pdf";
                ContentType[".xls"] = "application/x-msexcel";
                ContentType[".xlsx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                ContentType[".swf"] = "application/x-shockwave-flash";
                ContentType[".mid"] = "audio/mid";
            }
            string contentType = string.Empty;
            ContentType.TryGetValue(extension, out contentType);
            if (!string.IsNullOrEmpty(contentType))
            {
                return contentType;
            }
            return "application/octet-stream";
        }
    }
}
