/*
 * Lists the common carriage units. The page requires login and the view right. It copies the add,
 * modify, delete, print and export settings into the view context and binds a
 * CarriageUnitListDataSource built from the page params. Its AJAX delete checks the delete right
 * again before calling the carriage unit service.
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
    using TelriDor.Web.Core.Operator.Power;
    using TelriDor.Web.Core.Pages;
    using TelriDor.Web.BasicConfigModules.Base.Carriage.Dtos;

    [NeedLogin]
    [AuthorityProvider(typeof(CarriageLimitValidator), CarriagePagePowerItem.SeePage)]
    public class CarriageUnitList : ParamsPagerController<CarriageUnitListPageParams>
    {
        /// <summary>获取依赖提供者</summary>
        public IDependencyProvider Dependencies => BasicConfigModuleDependencyProvider.Default;

        public override void Initialize()
        {
            base.Initialize();
            InitializeContext();
        }

        private void InitializeContext()
        {
            // Permission flags are read once, at initialization, into the view context;
            // AddVisible, ModVisible and DelVisible are always true here.
            this.Context["isAdd"] = LimitSetting.LIMIT_COMMON_EXPANDCOM_CARRIAGE_ADD;
            this.Context["isModify"] = LimitSetting.LIMIT_COMMON_EXPANDCOM_CARRIAGE_MODIFY;
            this.Context["isDelete"] = LimitSetting.LIMIT_COMMON_EXPANDCOM_CARRIAGE_DELETE;
            this.Context["isPrint"] = LimitSetting.LIMIT_COMMON_EXPANDCOM_CARRIAGE_PRINT;
            this.Context["isExport"] = LimitSetting.LIMIT_COMMON_EXPANDCOM_CARRIAGE_EXPORT;
            this.Context["AddVisible"] = true;
            this.Context["ModVisible"] = true;
            this.Context["DelVisible"] = true;
            this.Context["dataSource"] = new CarriageUnitListDataSource(this.pageParams);
        }


        [WebMethod]
        public int Delete(CarriageUnitDto dto)
        {
            // The page attribute demands only SeePage, so the delete right is checked here as
            // well; a caller without it gets UnauthorizedAccessException.
            if (!LimitSetting.LIMIT_COMMON_EXPANDCOM_CARRIAGE_DELETE)
            {
                throw new UnauthorizedAccessException();
            }

            // The service comes in a disposable wrapper that is released after the call; the
            // result is the affected row count returned by the service.
            using (var wrapper = this.Dependencies.GetService<ICarriageUnitService>())
            {
                return wrapper.Object.Delete(dto);
            }
        }
    }
}
