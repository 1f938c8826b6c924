/*
 * Manages picture rows for a btype. Replace moves pictures saved under a temporary number onto the
 * real BID, makes sure one of them is the default, and sets WithPic on the btype. Insert and
 * Update go through the shared context's transaction.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Domain.Model.Btype;

using TelriDor.Web.FrameWorks;
using System.Web;

namespace TelriDor.Web.BasicConfigModules.Domain.Repositories.Btype
{
    public class Bas_Btype_Picture_Repository : BaseRepository<TB_Bas_BType_Picture_Entity>
    {
        public Bas_Btype_Picture_Repository(IDbContext db) : base(db)
        {
        }

        /// <summary>
        ///   将图片的临时BID(@imgrandom)替换成@BID
        /// </summary>
        /// <returns></returns>
        public void Replace(int BID,int imgrandom)
        {
            string strSql1 = "UPDATE Bas_BType_Picture SET BID=@BID WHERE BID = @imgrandom";
            string strSql2 = "UPDATE Bas_BType SET WithPic = 1 WHERE BID = @BID";
            string strSql3 = "SELECT COUNT(*) FROM Bas_BType_Picture WHERE BID=@BID AND  IsDefault=1 ";
            string strSql4 = "UPDATE Bas_BType_Picture SET IsDefault=1 WHERE _ID IN( SELECT  TOP 1 _ID FROM Bas_BType_Picture WHERE BID = @BID ORDER BY _ID)";
            // Replace uses a fresh context from the factory instead of dbContext, so its four
            // statements do not join the caller's transaction.
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters parm = new SqlDbParameters();
                parm.Add("@BID", BID);
                parm.Add("@imgrandom", imgrandom);
                // The move must come first, because the default check and the default pick both
                // look up rows by the real BID.
                var num = context.Execute(strSql1, parm);
                // Only when none of the BID's pictures is already default does the earliest _ID
                // get IsDefault set. Example: moving _IDs 10, 11 and 12 with no default marks 10.
                if (context.ExecuteScalar<int>(strSql3, parm) == 0)
                {
                    context.Execute(strSql4, parm);
                }
                // WithPic is set only when the move touched at least one row, so a temporary
                // number with no pictures leaves the btype unchanged.
                if (num > 0)
                {
                    context.Execute(strSql2, parm);
                }
            }
        }

        public override int Insert(TB_Bas_BType_Picture_Entity entity)
        {
            return dbContext.Insert<TB_Bas_BType_Picture_Entity>(entity, this.dbContext.Transaction);
        }

        public override bool Update(TB_Bas_BType_Picture_Entity entity)
        {
            return dbContext.Update<TB_Bas_BType_Picture_Entity>(entity, this.dbContext.Transaction);
        }
    }
}
