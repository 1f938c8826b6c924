/*
 * Supplies the folder browser. GetPath moves a single current location kept in the static AllPath,
 * and GetDataTable lists one folder's subfolders and files as text rows, each with a shell icon
 * that IconToBase64 encodes as PNG. Because AllPath is static, every caller in the process reads
 * and overwrites the same location.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using static Win32;

namespace TelriDor.Web.OpManage.SystemRelated.BackUpData
{
    public class DirectoryOperatorHelper
    {
        /// <summary>
        /// 返回当前路径
        /// </summary>
        public static string AllPath = "";

        /// <summary>
        /// 获取文件路径
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <param name="ppath">等于1是点击返回上一级，等于0是点击了下一级 等于2，返回按钮变成灰色，不可点击</param>
        public string GetPath(string path, int ppath)
        {
            // With ppath 0 and a path different from AllPath, AllPath jumps straight to that path,
            // which is returned as given. With ppath 0 and the same path, control falls through to
            // the append branch below.
            if (ppath == 0 && AllPath != path)
            {
                AllPath = path;
                return AllPath;
            }

            if (ppath == 2)
            {
                // A length of 3 is a bare drive root such as C:\, which has no parent. Otherwise
                // two trailing segments are cut: C:\a\b\ becomes C:\a\b, then C:\a, and a
                // backslash is added back to give C:\a\. AllPath itself is not changed here.
                if (AllPath.Length != 3)
                {
                    return AllPath.Remove(AllPath.LastIndexOf("\\")).Remove(AllPath.Remove(AllPath.LastIndexOf("\\")).LastIndexOf("\\")) + "\\";
                }
                return AllPath;
            }
            else
            {
                // Here path is taken as a child name. With AllPath C:\ and path a, C:\a exists, so
                // AllPath becomes C:\a\ and C:\a is returned without the trailing separator. A
                // name that is not an existing folder leaves AllPath as it was.
                if (Directory.Exists(AllPath + path))
                {
                    AllPath = AllPath + path + "\\";
                    return AllPath.Substring(0, AllPath.Length - 1);
                }
                return AllPath;
            }
        }

        /// <summary>
        /// 用table封装数据给前台表格填充
        /// </summary>
        /// <param name="path"></param>
        public DataTable GetDataTable(string path)
        {
            DataTable dt = new DataTable();    //创建Table 

            DataColumn dcName = new DataColumn("Name", typeof(string));//文件名
            dt.Columns.Add(dcName);

            DataColumn dcLength = new DataColumn("Length", typeof(string));//文件大小
            dt.Columns.Add(dcLength);

            DataColumn dcExtension = new DataColumn("Extension", typeof(string));//文件类型
            dt.Columns.Add(dcExtension);

            DataColumn dcLastWriteTime = new DataColumn("LastWriteTime", typeof(string));//修改日期
            dt.Columns.Add(dcLastWriteTime);

            DataColumn dcImage = new DataColumn("Image", typeof(string));//图片地址
            dt.Columns.Add(dcImage);

            // One SHFILEINFO is reused for every entry. Each icon handle it receives is cloned and
            // encoded, then destroyed before the next entry.
            SHFILEINFO fileInfo = new SHFILEINFO();
            // Any exception, such as an unreadable folder, ends the listing. The table is then
            // returned with whatever rows were added before the failure.
            try
            {
                string[] dir = Directory.GetDirectories(path);//获取当前文件里的所有文件夹
                string[] files = Directory.GetFiles(path);//获取当前文件支行所有的文件

                for (int i = 0; i < dir.Length; i++)
                {
                    DirectoryInfo d = new DirectoryInfo(dir[i]);
                    // Recycle-bin and system volume folders are left out of the listing.
                    if (d.Name == "RECYCLER" || d.Name == "RECYCLED" || d.Name == "Recycled" || d.Name == "System Volume Information") { continue; }

                    SHGetFileInfo(dir[i], 128u, ref fileInfo, (uint)Marshal.SizeOf(fileInfo), 1280);

                    DataRow drData = dt.NewRow();
                    string strDataImg = IconToBase64(Icon.FromHandle(fileInfo.hIcon).Clone() as Icon);
                    drData["Image"] = "data:image/png; base64," + strDataImg;

                    drData["Name"] = d.Name;
                    drData["Length"] = "";
                    drData["Extension"] = "文件夹";
                    drData["LastWriteTime"] = d.LastWriteTime.ToString();

                    dt.Rows.Add(drData);

                    DestroyIcon(fileInfo.hIcon);//销毁图标

                }
                for (int i = 0; i < files.Length; i++)
                {
                    System.IO.FileInfo fi = new System.IO.FileInfo(files[i]);
                    // The type is the text after the last dot, lowercased. A name with no dot
                    // gives LastIndexOf -1 and so yields the whole name: a.LOG gives log and is
                    // skipped, while README gives readme and is kept.
                    string strtype = fi.Name.Substring(fi.Name.LastIndexOf(".") + 1, fi.Name.Length - fi.Name.LastIndexOf(".") - 1).ToLower();
                    if (strtype == "sys" || strtype == "ini" || strtype == "bin" || strtype == "log" || strtype == "com" || strtype == "bat" || strtype == "db")
                    {
                        continue;
                    }
                    SHGetFileInfo(files[i], 128u, ref fileInfo, (uint)Marshal.SizeOf(fileInfo), 1280);

                    DataRow drData1 = dt.NewRow();
                    string strDataImg1 = IconToBase64(Icon.FromHandle(fileInfo.hIcon).Clone() as Icon);
                    drData1["Image"] = "data:image/png; base64," + strDataImg1;

                    drData1["Name"] = fi.Name;
                    drData1["Length"] = fi.Length.ToString() + @"KB";
                    drData1["Extension"] = fi.Extension.ToString();
                    drData1["LastWriteTime"] = fi.LastWriteTime.ToString();
                    dt.Rows.Add(drData1);
                    DestroyIcon(fileInfo.hIcon);//销毁图标
                }
            }
            catch
            {

            }
            return dt;
        }


        /// <summary>
        /// 转换图片为base64Url
        /// </summary>
        /// <param name="icon"></param>
        public string IconToBase64(Icon icon)
        {
            // Renders the icon to PNG in memory and returns only the base64 text; GetDataTable
            // adds the data-URL prefix.
            Bitmap bti = icon.ToBitmap();//转换Icon格式为ToBitmap格式
            MemoryStream stream = new MemoryStream();//创建内存临时文件
            bti.Save(stream, ImageFormat.Png);//讲ToBitmap的数据存入临时文件            
            byte[] data = new byte[stream.Length];//创建byte数组，拷贝临时文件数据到byte数组
            stream.Position = 0;
            stream.Read(data, 0, (int)stream.Length);
            stream.Close();//关闭流，销毁临时文件
            return Convert.ToBase64String(data);//返回图片base64字符串
        }

    }
}
