/*
 * Reads and rewrites the rows of Ac_User_Limit, which pair a user id (EID) with a permission id
 * (LimitID), and reads permission path lists from the web session. Copy and Set build one T-SQL
 * script in a StringBuilder and run it with a single ExecuteCommand call. DeleteLimitSql supplies
 * the DELETE statement that both of them put at the start of a replace.
 */
using System;
using System.Linq;
using System.Text;
using Ac.IBusiness.User;
using Ac.Model.Enum.Permission;
using Ac.Model.User;

namespace Tallenex.Business.TypeS.User
{
    public class UserLimitService : IUserLimitService
    {
        /// <summary>
        /// 复制权限  1覆盖 2 清空拷贝
        /// </summary>
        /// <param name="sourceEid">来源于</param>
        /// <param name="targetEid">目标对象</param>
        public ObjResult<bool> Copy(int sourceEid, int[] targetEid,bool CopyType)
        {
            StringBuilder sql = new StringBuilder();
            if (CopyType)
            {
                // In merge mode, a source with no rows returns success without touching any
                // target.
                if (!DbManger.Queryable<Ac_User_Limit_Db>().Any(p => p.EId == sourceEid))
                {
                    return new ObjResult<bool>(true);
                }
                // #AllData collects every (target, limit) pair to grant, and #OldData collects the
                // pairs that already exist. Only pairs missing from #OldData are inserted, so
                // existing target rows are kept and are not duplicated.
                sql.AppendLine(@"CREATE TABLE #AllData( [EID] INT,	 [LimitID]		INT	 ) 
                                CREATE TABLE #OldData( [EID] INT,	 [LimitID]		INT	 )  ");

                foreach (var item in targetEid)
                {
                    // For example, source 5 with limits 1 and 3 and targets [7, 8] yields (7,1),
                    // (7,3), (8,1) and (8,3).
                    sql.AppendLine($" INSERT INTO #AllData( EID, LimitID ) SELECT {item}, LimitID FROM Ac_User_Limit WHERE EID = {sourceEid} ;");
                }

                //for update
                sql.AppendLine(@"INSERT INTO #OldData( EID, LimitID )
                                SELECT new.EID ,  new.LimitID  FROM #AllData new
                                JOIN Ac_User_Limit old ON new.LimitID = old.LimitID AND  new.Eid = old.EID

                                INSERT dbo.Ac_User_Limit  ( EID, LimitID )
                                SELECT t.EID ,  t.LimitID 
                                FROM  #AllData t 
                                WHERE NOT EXISTS (SELECT TOP 1 1 FROM #OldData a WHERE a.EID = t.Eid AND a.LimitID = t.LimitID  )

                                DROP TABLE #AllData
                                DROP TABLE #OldData ");
            }
            else
            {
                // The source limits are saved before the delete, so a source that is also listed
                // as a target still has its rows to copy.
                sql.AppendLine(" SELECT LimitID INTO #SrcLimit FROM Ac_User_Limit WHERE EID = @SourceEid ;");
                sql.AppendLine(this.DeleteLimitSql(targetEid));
                // When sourceEid is 2, the source rows are ignored and every value of the Limit
                // enum is granted instead.
                if (sourceEid == 2)
                {
                    // An empty targetEid throws here.
                    var firstEid = targetEid[0];
                    var limits = Enum.GetValues(typeof(Limit)).Cast<Int32>().ToArray();
                    sql.AppendLine("INSERT INTO dbo.Ac_User_Limit( EID, LimitID )VALUES ");
                    for (var i = 0; i < limits.Length; i++)
                    {
                        // A comma is prepended to every tuple except the first. For example,
                        // limits [1,2,3] with firstEid 9 give "( 9 , 1),( 9 , 2),( 9 , 3)".
                        sql.Append($@"{(i == 0 ? string.Empty : ",")}( {firstEid} , {limits[i]})");
                    }
                    sql.AppendLine(" GO:");
                    // The other targets copy the rows just inserted for the first target. The
                    // filter keeps the first target from receiving them twice.
                    foreach (var item in targetEid.Where(p => p != firstEid))
                    {
                        sql.AppendLine($@" INSERT INTO Ac_User_Limit (EID, LimitID) SELECT {item}, LimitID FROM Ac_User_Limit WHERE EID = {firstEid} ;");
                    }
                }
                else
                {
                    foreach (var item in targetEid)
                    {
                        sql.AppendLine($@" INSERT INTO Ac_User_Limit (EID, LimitID) SELECT {item}, LimitID FROM #SrcLimit ;");
                    }
                }
                // #SrcLimit is created in both replace branches, so it is dropped here for both.
                sql.AppendLine(" DROP TABLE #SrcLimit ;");
            }
            // The SourceEid parameter is only referenced by the replace script, while the merge
            // script inlines sourceEid.
            DbManger.Ado.ExecuteCommand(sql.ToString(), new { SourceEid = sourceEid });
            // The result is always true, and any exception from ExecuteCommand propagates.
            return new ObjResult<bool>(true);
        }

        public int[] GetLimit(int eid)
        {
            return DbManger.Queryable<Ac_User_Limit_Db>()
                          .Where(p => p.EId == eid)
                          .Select(p => p.LimitId)
                          .ToArray();
        }

        public string[] GetMethodLimit()
        {
            return GetLimitPath("AcUserMethodPermission");
        }
        public string[] GetPageLimit()
        {
            return GetLimitPath("AcUserPagePermission");
        }
        private string[] GetLimitPath(string key)
        {
            var result = System.Web.HttpContext.Current.Session[key] as string[];
            // Both a missing entry and an empty array return null, so callers must check for null.
            if (result == null||result.Length==0)
            {
                return null;
            }
            // A copy is returned so that callers who change it do not alter the array stored in
            // the session.
            var cloneArray = new string[result.Length];
            Array.Copy(result, 0, cloneArray, 0, result.Length);
            return cloneArray;
        }
        public ObjResult<bool> Set(int eid, int[] limitId)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(this.DeleteLimitSql(eid));
            // An empty limitId only deletes, which leaves the user with no permissions.
            if (limitId.Length > 0)
            {
                sql.AppendLine("INSERT INTO dbo.Ac_User_Limit( EID, LimitID )VALUES ");
                for (int i = 0; i < limitId.Length; i++)
                {
                    // For example, eid 4 with limitId [2,5] gives "( 4 , 2),( 4 , 5)".
                    sql.Append($@"{(i == 0 ? string.Empty : ",")}( {eid} , {limitId[i]})");
                }
            }
         
            DbManger.Ado.ExecuteCommand(sql.ToString());
            return new ObjResult<bool>(true);
        }
        /// <summary>
        /// 删除用户权限sql
        /// </summary>
        private string DeleteLimitSql(params int[] eid)
        {
            // params lets Set pass one id and Copy pass an array. For example, [3,6] gives "
            // DELETE dbo.Ac_User_Limit WHERE EID  IN (3,6) ; ".
            return $" DELETE dbo.Ac_User_Limit WHERE EID  IN ({string.Join(",", eid)}) ; ";
        }
    }
}
