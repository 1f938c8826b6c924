/*
 * Serves the stored logo as binary content. It reads Logo_Image from the first FMD_LogoConfig row
 * in the master database and writes those bytes to the response. With no such row, it writes the
 * embedded notfound.png resource instead. It then ends the response. Also declares the DTO for
 * uploading a logo together with its position and size strings.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Script.Controllers;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;

namespace TelriDor.Web.OpManage.SystemRelated.UpLogoImgs.Dto
{
    public class GoodsImage : BinaryContent
    {
        public GoodsImage()
        {
        }

        public override void Initialize()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                DataRow data = null;
                var sb = new System.Text.StringBuilder();
                sb.Append("select Logo_Image from ");
                // The master database name is placed in brackets. The DATALENGTH filter skips rows
                // whose image is empty or null.
                sb.AppendLine(string.Format(" [{0}].dbo.FMD_LogoConfig where DATALENGTH(Logo_Image)>0", ConnectionUtils.GetFxMasterDBName.ToString()));
                data = db.ExecuteFirstRowSQL(sb.ToString());
                if (data != null)
                {
                    // Column 0 is Logo_Image, read as a byte array.
                    var buffer = (byte[])data[0];
                    new System.Web.HttpResponse(Response).OutputStream.Write(buffer, 0, buffer.Length);
                }
                else
                {
                    byte[] bytes;
                    using (var stream = Assembly.GetAssembly(typeof(GoodsImage)).GetManifestResourceStream("TelriDor.Web.OpManage.images." + "notfound.png"))
                    {
                        var nByte = (int)stream.Length;
                        bytes = new byte[nByte];
                        stream.Read(bytes, 0, nByte);
                    }

                    new System.Web.HttpResponse(Response).OutputStream.Write(bytes, 0, bytes.Length);
                }
            }

            // Reached after either branch, so the response always ends here.
            this.End();
        }
    }

    public class UpLogoImgDto
    {
        public HttpPostedFile image;
        public string positionleft;
        public string positiontop;
        public string withsize;
        public string hightsize;

        public UpLogoImgDto()
        {
        }
    }
}
