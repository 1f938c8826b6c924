/*
 * Shows and edits the account-reconciliation note stored on a Bas_Btype row, which is chosen by
 * BID. Initialize fills the page context with a caption built from FullName, with the ids, and
 * with the current note that GetExplain reads. The UpdateDz web method writes a new note back to
 * the database.
 */
using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.ReportModules.Arap.ArApAccountPayable.Detail;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Arap.ArApAccountReceivable.Detail
{
    public class AccountDzsm : ParamsPagerController<AccountDzsmPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["vpcaption"] = "【" + pageParams.FullName + "】往来对账说明";
            Context["billnumberid"] = pageParams.BillNumberId;
            Context["bid"] = pageParams.BId;
            Context["Explain"] = GetExplain();
        }
        [WebMethod]
        public void UpdateDz(AccountDzsmPageParam param)
        {
            // Only the note column changes. The row is picked by the BId in the parameter the
            // client sends, not by the page's own pageParams.
            string sql = "UPDATE Bas_Btype SET ARAPExplain = @explain WHERE BID = @BId";
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    var p = new SqlDbParameters();
                    p.Add("@explain", param.Explain);
                    p.Add("@BId", param.BId);
                    dbContext.Execute(sql, p);
                }
                catch (Exception)
                {
                    // Any database error is replaced by this generic message, so the caller gets
                    // no detail from the first exception.
                    throw new Exception("执行修改算法出错！");

                }
            }
        }
        public string GetExplain()
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var p = new SqlDbParameters();
                p.Add("@bid", pageParams.BId);
                var result = dbContext.ExecuteScalar<string>
                   ("SELECT ARAPExplain FROM Bas_BType WHERE BID = @bid", p);
                return result;
            }
        }




    }
}
