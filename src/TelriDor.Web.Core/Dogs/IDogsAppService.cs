/*
 * Singleton holding context-based checks for token, dog info, account, active account and TryOut.
 * Each check returns a ResultInfo. companyID defaults to 0. ValidateWitBill returns nothing.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;

namespace TelriDor.Web.Core.Dogs
{
    public interface IDogsAppService:ISingletonDependency
    {
        ResultInfo ValidateToken(IDbContext db);
        ResultInfo ValidateDogInfo(IDbContext db);
        ResultInfo ValidateAccount(IDbContext db, string masterDBName);
        ResultInfo ValidateActiveAccount(IDbContext db, int accountID, long companyID=0);
        ResultInfo TryOutValidate(IDbContext db);
        void ValidateWitBill(IDbContext dbContext);
    }

}
