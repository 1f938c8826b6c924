/*
 * Declares the account lookups, each returning a list of AccountList_Model records, chosen by user
 * input, company id, name, or for display, while implementations decide the queries.
 */
using System.Collections;
using System.Collections.Generic;

using TelriDor.Web.Models.MasterDB;
using TelriDor.Web.Logins;

namespace TelriDor.Web.Accounts
{

    public interface IAccountInfo
    {

        /// <summary>
        /// Takes the same UserInput type that GetAll takes.
        /// </summary>
        IList<AccountList_Model> GetUserForAccount(UserInput userInput);



        /// <summary>
        /// 查找线上账套的信息
        /// </summary>
        /// <returns></returns>
        IList<AccountList_Model> GetDisplayAll();


        IList<AccountList_Model> GetDisplayForCompany(long companyid);


        IList<AccountList_Model> GetAll(UserInput userInput);

        IList<AccountList_Model> GetItem(string aName);
      
    }
}
