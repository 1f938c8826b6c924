/*
 * Serves a login-gated page for adding or modifying a carriage unit. Initialize exposes the page
 * parameters to the view and sets its enabled and read-only flags from the operation type.
 * AddOrEdit rechecks the matching permission before passing the submitted record to the carriage
 * unit service and returning its result.
 */
namespace TelriDor.Web.BasicConfigModules.Base.Carriage
{
    using System;
    using Galbenia.Dependency;
    using Galbenia.Web.Ajax;
    using Galbenia.Web.Script;
    using TelriDor.Web.BasicConfigModules.Base.Carriage.PageActions;
    using TelriDor.Web.BasicConfigModules.Base.Carriage.Service;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core.Operator;
    using TelriDor.Web.Core.Operator.Power;
    using TelriDor.Web.BasicConfigModules.Base.Carriage.Dtos;

    [NeedLogin]
    [AuthorityProvider(typeof(CarriageLimitValidator), CarriagePagePowerItem.SeePage)]
    public class CarriageUnitListEdit : OperatorPage<CarriageUnitListPageAction>
    {
        /// <summary>获取依赖提供者</summary>
        public IDependencyProvider Dependencies => BasicConfigModuleDependencyProvider.Default;

        public override void Initialize()
        {
            base.Initialize();
            this.Context["data"] = this.pageParams;
            // Only "m" means modify, where editing follows the modify permission; any other value
            // is treated as adding, which stays editable here and is checked against the add
            // permission only on save.
            if (this.pageParams["optype"].ToString() == "m")
            {
                this.Context["isenabled"] = LimitSetting.LIMIT_COMMON_EXPANDCOM_CARRIAGE_MODIFY;
                this.Context["isreadonly"] = !LimitSetting.LIMIT_COMMON_EXPANDCOM_CARRIAGE_MODIFY;
            }
            else
            {
                this.Context["isenabled"] = true;
                this.Context["isreadonly"] = false;
            }
        }

        /// <summary>
        /// 编辑和添加
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public int AddOrEdit(CarriageUnitDto dto)
        {
            // optype 为 m 是修改（同 Initialize），否则是新增
            if (!(dto.OpType == "m" ? LimitSetting.LIMIT_COMMON_EXPANDCOM_CARRIAGE_MODIFY : LimitSetting.LIMIT_COMMON_EXPANDCOM_CARRIAGE_ADD))
            {
                // Raised before the service is resolved, so nothing is saved.
                throw new UnauthorizedAccessException();
            }

            // The wrapper is disposed as soon as the service call returns.
            using (var wrapper = this.Dependencies.GetService<ICarriageUnitService>())
            {
                return wrapper.Object.EditOrAdd(dto);
            }
        }
    }
}
