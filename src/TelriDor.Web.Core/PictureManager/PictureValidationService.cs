/*
 * Narrows a batch of pictures to those whose names are still free in their folders and lists the
 * refused ones in outputmsg. Each picture is checked against Bas_Picture through the given
 * connection's transaction, and against pictures passed earlier in this batch, so the first of two
 * same-named pictures wins.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TelriDor.DbConnection;

namespace TelriDor.Web.Core.PictureManager
{
    /// <summary>
    /// 图片名称校验：a folder holds one picture of a name; a picture whose name its folder already
    /// holds, or that an earlier picture of the batch takes, is refused.
    /// </summary>
    internal class PictureValidationService : IPictureValidationService
    {
        private readonly IDbContext dbConn;

        public PictureValidationService(IDbContext conn)
        {
            this.dbConn = conn;
        }

        public List<PictureEntity> ValidateName(List<PictureEntity> entity, out string outputmsg)
        {
            var passed = new List<PictureEntity>();
            var refused = new StringBuilder();
            foreach (var item in entity)
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@FolderID", item.FolderID);
                // A null Name is queried as empty text, while the in-batch comparison below uses
                // the raw Name.
                parameters.Add("@Name", item.Name ?? "");
                int count = dbConn.ExecuteScalar<int>("SELECT COUNT(1) FROM Bas_Picture WHERE FolderID=@FolderID AND [Name]=@Name", parameters, transaction: dbConn.Transaction);
                if (count > 0 || passed.Any(p => p.FolderID == item.FolderID && p.Name == item.Name))
                {
                    // Name "sun" with ImgType "png" adds "sun.png" and a line break.
                    refused.Append(item.Name + "." + item.ImgType);
                    refused.Append("\r\n");
                }
                else
                {
                    passed.Add(item);
                }
            }
            outputmsg = refused.ToString();
            return passed;
        }
    }
}
