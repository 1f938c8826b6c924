using System.Data;
using Galbenia.Dependency;
using JalviTec.ORM;
using TelriDor.DbConnection;

namespace TelriDor.Web.Core.PictureManager
{
    /// <summary>
    /// 图片文件夹: the folder tree of the picture manager (FolderID, FolderName, ParID; root folders have
    /// ParID 0), kept beside the pictures (Bas_Picture.FolderID) in the basic components' database.
    /// The folder table's name is not shown by the project; it is named as Bas_Picture and Bas_PictureTable are.
    /// Spelled as its interface, so the conventional registration (default interfaces) finds it.
    /// </summary>
    public class PictureFolderMangaer : IPictureFolderMangaer, ITransientDependency
    {
        private readonly IUserIdentifier _userIdentifier;
        private readonly IDbContextFactory _dbfactory;

        public PictureFolderMangaer(IUserIdentifier userIdentifier, IDbContextFactory dbfactory)
        {
            _userIdentifier = userIdentifier;
            _dbfactory = dbfactory;
        }

        private IDbContext Open()
        {
            return _dbfactory.CreateModuleConn_BasicComponents(_userIdentifier.TenantId, ComponentInBasicComponents.Basic);
        }

        public DataTable GetFolder()
        {
            using (var conn = Open())
            {
                return conn.QueryDataTable("SELECT FolderID,FolderName,ParID FROM Bas_PictureFolder ORDER BY ParID,FolderID");
            }
        }

        public ResultOutput<PictureFolderEntity> Add(PictureFolderEntity entity)
        {
            using (var conn = Open())
            {
                entity.FolderID = conn.ExecuteScalar<int>("INSERT INTO Bas_PictureFolder(FolderName,ParID) VALUES(@FolderName,@ParID); SELECT CAST(SCOPE_IDENTITY() AS INT)",
                    new { entity.FolderName, entity.ParID });
                return new ResultOutput<PictureFolderEntity> { ResultData = entity };
            }
        }

        public ResultOutput<PictureFolderEntity> Edit(PictureFolderEntity entity)
        {
            using (var conn = Open())
            {
                conn.Execute("UPDATE Bas_PictureFolder SET FolderName=@FolderName,ParID=@ParID WHERE FolderID=@FolderID",
                    new { entity.FolderName, entity.ParID, entity.FolderID });
                return new ResultOutput<PictureFolderEntity> { ResultData = entity };
            }
        }

        /// <summary>
        /// The key is the folder's node key in the tree, its FolderID.
        /// </summary>
        public ResultInfo DelFolderByKey(DelFolderDto folderKey)
        {
            return DelFolderByID(new DelFolderDto { FolderID = int.Parse(folderKey.FolderKey) });
        }

        public ResultInfo DelFolderByID(DelFolderDto folderId)
        {
            using (var conn = Open())
            {
                conn.Execute("DELETE FROM Bas_PictureFolder WHERE FolderID=@FolderID", new { folderId.FolderID });
                return new ResultInfo();
            }
        }
    }
}
