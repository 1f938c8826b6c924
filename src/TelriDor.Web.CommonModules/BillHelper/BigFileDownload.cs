/*
 * Streams an uploaded import file back to the browser as an attachment. The guid query value names
 * a folder under UpFiles\Imports. If that excel folder holds one file, that file is sent. If it
 * holds more than one, the first file listed in the matching Zip folder is sent. The file goes out
 * in 100 KB chunks, each flushed, under a URL-encoded name. Nothing is written when the guid fails
 * its check or the excel folder is missing or empty.
 */
using System;
using Galbenia.Web.Script;
using System.Web;
using System.IO;
using System.Text;
using System.Linq;
using System.Linq.Expressions;
using Galbenia.Web.Common;

namespace TelriDor.Web.CommonModules.BillHelper
{
    /// <summary>
    /// 大文件下载
    /// </summary>
    public class BigFileDownload : FileContent
    {
        public override void Initialize()
        {
            base.Initialize();
            string guid = Request.QueryString["guid"].ToString();
            // The guid must be a bare name with no directory part and no "..", so the lookup stays
            // one folder below the imports directory.
            if (guid != Path.GetFileName(guid) || guid.Contains(".."))
                return;
            string strPath = System.Web.HttpContext.Current.Server.MapPath(WebUtils.AppRootPath);
            string strUpLoadDir = string.Format("UpFiles\\Imports\\excel\\{0}", guid);//文件上传路径
            string strImportPath = Path.Combine(strPath, strUpLoadDir);
            string excelPath;
            if (Directory.Exists(strImportPath))
            {
                DirectoryInfo dirInfo = new DirectoryInfo(strImportPath);
                System.IO.FileInfo[] files = dirInfo.GetFiles("*.*");
                if (files != null && files.Count() > 0)
                {
                    // Sorting newest first by creation time makes files[0] the latest upload.
                    files = files.OrderByDescending(t => t.CreationTime).ToArray();
                    strUpLoadDir += "\\" + files[0].Name;
                    if (files.Count() > 1)
                    {
                        strUpLoadDir = string.Format("UpFiles\\Imports\\Zip\\{0}", guid);//文件上传路径
                        strImportPath = Path.Combine(strPath, strUpLoadDir);
                        if (Directory.Exists(strImportPath))
                        {
                            DirectoryInfo dirInfo1 = new DirectoryInfo(strImportPath);
                            files = dirInfo1.GetFiles("*.*");
                            strUpLoadDir += "\\" + files[0].Name;
                        }
                    }
                    excelPath = Path.Combine(strPath, strUpLoadDir);
                    // This FileInfo is built from the relative path and is used only for its Name
                    // in the header.
                    System.IO.FileInfo file = new System.IO.FileInfo(strUpLoadDir);
                    //以字符流的形式下载文件 
                    using (FileStream fs = File.OpenRead(excelPath))
                    {
                        // The buffer is 102,400 bytes, so a 250,000-byte file goes out in reads of
                        // 102,400, 102,400 and 45,200 bytes.
                        byte[] buffer = new byte[Convert.ToInt32(1024 * 100)];
                        Response.Clear();
                        long dataLengthToRead = fs.Length;  // 待读的字节数。 
                        Response.ContentType ="application/octet-stream";
                        Response.AddHeader("Content-Disposition", "attachment; filename=" + EncodeFilename(file.Name));
                        // The loop stops once every byte is sent or the client drops, so a closed
                        // browser ends the read early.
                        while (dataLengthToRead > 0 && Response.IsClientConnected)
                        {
                            int lengthRead = fs.Read(buffer, 0, Convert.ToInt32(1024 * 100)); //读取的大小 
                            Response.OutputStream.Write(buffer, 0, lengthRead);
                            Response.Flush();
                            dataLengthToRead = dataLengthToRead - lengthRead;
                        }
                        Response.Close();
                        this.End();
                    }
                }
            }
        }

        /// <summary>
        /// Encodes the filename.
        /// </summary>
        /// <param name="filename">The filename.</param>
        private static string EncodeFilename(string filename)
        {
            // UTF-8 URL encoding lets non-ASCII file names travel inside the Content-Disposition
            // header.
            return System.Web.HttpUtility.UrlEncode(filename, Encoding.UTF8);
        }
    }
}
