/*
 * Contract for logging in by user name, a ThreeLogin step, and loading the menu.
 */
using Ac.Model;
using Ac.Model.S3;
using System.Collections.Generic;

namespace Ac.IBusiness.User
{
    public interface ILoginService
    {
        ObjResult<bool> Login(string userName);

        void ThreeLogin();

        List<S3Sys_Menu_Dto> GetMenu();
    }
}
