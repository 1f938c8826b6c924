/*
 * Serves the login-only add/edit form for a bank record. Initialize exposes the page parameters to
 * the view as "Bank". The Save web method uses AutoMapper to turn the posted BankDto into a
 * creation or a modification DTO, passes it to the bank service from the module's dependency
 * provider, and returns that service's result.
 */
using System;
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
    /// 基础设置-〉银行档案-〉新增、编辑
    /// </summary>
    [NeedLogin]
    public class BankEdit : Galbenia.Web.Script.Page
    {
        #region IDependency and pageParams

        public IDependencyProvider Dependencies
        {
            get { return BasicConfigModuleDependencyProvider.Default; }
        }

        public override void Initialize()
        {
            base.Initialize();

            Context["Bank"] = pageParams;

        }

        #endregion

        #region  保存和修改

        /// <summary>
        /// 保存
        /// </summary>
        [WebMethod]
        public int Save(BankDto dto)
        {
            // The resolved service is disposed when Save returns or throws.
            using (var bankService = Dependencies.GetService<IBankService>())
            {
                var config = new MapperConfiguration(cfg =>
                {
                    cfg.CreateMap<BankDto, BankCreationDto>();
                    cfg.CreateMap<BankDto, BankModifycationDto>();
                });
                var mapper = config.CreateMapper();

                // Type 1 means a new record and goes to Insert; every other value, including 0
                // from a missing field, is treated as an edit and goes to Update.
                if (dto.Type == 1)
                {
                    return bankService.Object.Insert(mapper.Map<BankCreationDto>(dto));
                }
                else
                {
                    return bankService.Object.Update(mapper.Map<BankModifycationDto>(dto));
                }

            }
        }

        #endregion

    }
}
