/*
 * Contract for account lookups by user code, with flags for parent nodes, stopped accounts and
 * preprocessing, plus a parent-child classification update.
 */
using Models;
namespace Ac.IBusiness.BasicSet.BaseInfo
{
    public interface IAccountService
    {
        void ClassifyUpdate(int parentId, int sonId);
        Ac_Bas_Account_Dto Get(string userCode, bool isQueryParentNode, bool isQueryStop);
        string GetAccountUserCode(string userCode);
        /// <summary>
        /// The sid defaults to 0 when omitted.
        /// </summary>
        ObjResult<bool> HasAccount(int sid = 0);
        Ac_Bas_Account_Dto GetAccountFirstChild(string userCode,bool isPreprocessing);
    }
}
