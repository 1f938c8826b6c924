/*
 * Backs the login-only bank list page. Initialize gives the view a pager data source and add,
 * modify and delete flags, and the Delete web method removes one bank through the bank service.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using AutoMapper;
using TelriDor.Web.BasicConfigModules.Base.Bank.Dtos;
using TelriDor.Web.BasicConfigModules.Base.Bank.Services;

namespace TelriDor.Web.BasicConfigModules.Base.Bank
{
    /// <summary>
    /// 基础设置-〉银行档案-〉列表 
    /// </summary>
    [NeedLogin]
    public class BankList : Galbenia.Web.Script.Page
    {
        #region IDependency

        /// <summary>
        /// 依赖框架，重写依赖框架
        /// </summary>
        protected IDependencyProvider Dependencies
        {
            get { return BasicConfigModuleDependencyProvider.Default; }
        }

        #endregion

        #region 列表+删除

        /// <summary>
        /// 页面加载
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            Context["Banks"] = new BankListPagerDataSource();
            // All three permission flags are fixed to true here, so the view offers every action
            // whoever the user is.
            Context["PermitedToAdd"] = true;

            Context["PermitedToModify"] = true;

            Context["PermitedToDelete"] = true;

        }


        /// <summary>
        /// 删除数据
        /// </summary>
        /// <returns>成功返回1</returns>
        [WebMethod]
        public int Delete(int id)
        {
            using (var bankService = Dependencies.GetService<IBankService>())
            {
                // A single id is wrapped in a one-element list because the deletion DTO carries a
                // batch; the service's return value is passed straight back to the caller.
                return bankService.Object.Delete(new BankDeletionDto { DeletedIds = new List<int> { id } });
            }
        }

        #endregion

    }
}
