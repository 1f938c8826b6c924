/*
 * Handles creating, copying and editing bank accounts. Initialize puts either default values or
 * the account row returned by Web_QueryTe_BankAccountList into the context. Save uses AutoMapper
 * to turn the posted BankAccountDto into a modification DTO or a creation DTO and calls Update or
 * Insert to match. pageParams.Type drives both steps: 2 turns a loaded account into a copy, and 3
 * makes Save update.
 */
using AutoMapper;
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.BankAccount.Dtos;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Linq;

namespace TelriDor.Web.BasicConfigModules.Base.BankAccount
{
    [NeedLogin]
    public class BankAccountEdit : ParamsPagerController<BankAccountDto>
    {
        protected IDependencyProvider Dependencies
        {
            get { return BasicConfigModuleDependencyProvider.Default; }
        }

        public override void Initialize()
        {
            base.Initialize();
            InitializeBankAccount();
            Context["NeedSType"] = VersionInfo.IsS9Version();

        }

        [WebMethod]
        public int Save(BankAccountDto dto)
        {
            using (var accountSrv = Dependencies.GetService<IBankAccountService>())
            {
                // A new mapper configuration is built on every call. Members are matched by name.
                IMapper mapper = new MapperConfiguration(configExpression => {
                    configExpression.CreateMap<BankAccountDto, BankAccountModifyCationDto>();
                    configExpression.CreateMap<BankAccountDto, BankAccountCreationDto>();
                }).CreateMapper();
                // Only Type 3 updates. Every other Type inserts, including a copy whose id was set
                // to -1.
                return dto.Type == 3 ? accountSrv.Object.Update(mapper.Map<BankAccountModifyCationDto>(dto))
                    : accountSrv.Object.Insert(mapper.Map<BankAccountCreationDto>(dto));
            }
        }

        private void InitializeBankAccount()
        {
            // An Id of 0 or below means a new account. Only the type and the current user's
            // StypeID and SFullName are supplied.
            if (pageParams.Id <= 0)
            {
                Context["Account"] = new
                {
                    type = pageParams.Type,
                    sid = UserInfoSetting.StypeID,
                    SFullName = UserInfoSetting.SFullName
                };
                return;
            }
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                // Runs the list procedure for one id, with IsDestroy 1, empty code and name
                // filters, and the session operator id.
                parameters.Add("@IsDestroy", 1);
                parameters.Add("@Id", pageParams.Id);
                parameters.Add("@UserCode", string.Empty);
                parameters.Add("@FullName", string.Empty);
                parameters.Add("@OperatorId", SessionManager.EID);
                var data = db.Select("Web_QueryTe_BankAccountList", parameters);
                // An account that is not found falls back to the same defaults as a new one.
                if (data == null || data.Count == 0)
                {
                    Context["Account"] = new
                    {
                        type = pageParams.Type,
                        sid = UserInfoSetting.StypeID,
                        SFullName = UserInfoSetting.SFullName
                    };
                    return;
                }
                var account = data.First();
                // For a copy, id becomes -1 and isuse becomes 0 before the row reaches the form.
                if (pageParams.Type == 2)
                {
                    account["id"] = -1;
                    account["isuse"] = 0;
                }
                account["type"] = pageParams.Type;
                Context["Account"] = account;
            }
        }
    }
}
