using Ac.Model;
using Ac.Model.S3;
using S3.Sdk.ForAc.Models;
using System.Collections.Generic;

namespace Ac.IBusiness.User
{
    public interface ILoginService
    {
        /// <summary>
        /// Logs in by user name.
        /// </summary>
        ObjResult<bool> Login(string userName);

        void ThreeLogin();

        List<S3Sys_Menu_Dto> GetMenu();
    }
}
