/*
 * Looks up one backup job by name in the grasp_job table of the FxMaster database and returns its
 * id, path, database list and schedule columns as a list. bj.RCrtTb is called on the given
 * BackUpJob before the query runs.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using Galbenia.Web.Script;
using Microsoft.CSharp.RuntimeBinder;
using System.Linq;
using System.Text;

namespace TelriDor.Web.OpManage.SystemRelated.AutoBackUp.Service
{
    public class AutoBackUpMessageService : Galbenia.Dependency.ITransientDependency
    {
        public AutoBackUpMessageService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

        protected IDbContextFactory DbContextFacotry { get; }
        protected TelriDor.DbConnection.IDbContext IDbContext { get; set; }

        public AutoBackUpService autobackupdata;

        public Galbenia.Web.Script.IHashObjectList getDatasource(string name,BackUpJob bj)
        {
            bj.RCrtTb();
            Galbenia.Web.Script.IHashObjectList data = new Galbenia.Web.Script.HashObjectList();
            using (var _context = DbContextFacotry.Create())
            {
                StringBuilder sqlstr = new StringBuilder();
                sqlstr.Append("SELECT jobid,name,path,dbs,ext,n,h,m,s,isdel,crtsubdir FROM ");
                // The database name is joined with '..' so grasp_job is addressed in the FxMaster
                // database from a connection made by Create(); rows with del = 1 are excluded.
                sqlstr.AppendLine(ConnectionUtils.GetFxMasterDBName.ToString() + "..grasp_job WHERE del<>1 AND name=@name");
                var parameters = new SqlDbParameters();
                parameters.Add("@name",name);
                data = _context.Select(sqlstr.ToString(),parameters);                   
            }
           
            // Never returns null: an absent result becomes an empty list.
            return data ?? new Galbenia.Web.Script.HashObjectList();
        }
    }
}
