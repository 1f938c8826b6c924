/*
 * Transient service that returns an account count and hash objects of system data, user counts,
 * local dog info, and config values for the given keys.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;

namespace TelriDor.Web.Core.Dogs
{
    public interface IDogInfoService:ITransientDependency
    {
        int GetAccountCount();
        IHashObject GetFxMaseterConfig(params string[] getKey);
        IHashObject GetSysData();
        IHashObject GetAllSysData();
        IHashObject GetUserCount();
        IHashObject GetLocalhostDogInfo();
    }

  
}
