/*
 * Streams the stored logo image to the response as binary content. On Initialize it queries the
 * master database for the first logo row whose image data is not empty, then writes those bytes
 * directly to the output stream.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Script.Controllers;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System.Linq;
using System.Text;

namespace TelriDor.Web
{
    public class ImageLoad : BinaryContent
    {
        public override void Initialize()
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>("").CreateFxMaster())
            {
                System.Data.DataRow first = null; ;

                StringBuilder sb = new StringBuilder();
                sb.Append("select Logo_Image from ");
                // The master database name is inserted as a bracketed prefix. DATALENGTH>0 skips
                // rows whose image column is empty.
                sb.AppendLine(string.Format(" [{0}].dbo.FMD_LogoConfig where DATALENGTH(Logo_Image)>0", ConnectionUtils.GetFxMasterDBName));

                first = context.ExecuteFirstRowSQL(sb.ToString());

                if (first == null)
                {
                    return;
                }
                // Column 0 is Logo_Image, which is cast to byte[] so it can be written as-is.
                var bytes = (byte[])first[0];

                new System.Web.HttpResponse(Response).OutputStream.Write(bytes, 0, bytes.Length);

            }
            this.End();
            return;
        }
    }
}
