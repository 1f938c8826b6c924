/*
 * Base controller for cargo pages. It resolves the cargo application service once when constructed
 * and provides the bulk delete shared by every cargo page.
 */
namespace TelriDor.Web.BasicConfigModules.Base.Cargo
{
    using Galbenia.Dependency;
    using Galbenia.Web.Ajax;
    using TelriDor.Web.BasicConfigModules.Application.Dto.Cargo;
    using TelriDor.Web.BasicConfigModules.Application.Services.Cargo;
    using TelriDor.Web.Core.Pages;
    using TelriDor.Web.FrameWorks;
    using System.Collections.Generic;
    using System;

    public class CargoPage<P> : ParamsPagerController<P> where P : PageBaseParams
    {
        protected ICargoAppService CargoAppService { get; }
        protected IDependencyProvider Dependencies = BasicConfigModuleDependencyProvider.Default;

        public CargoPage()
        {
            // Resolved in the constructor so that subclass web methods such as Save can use
            // CargoAppService immediately.
            this.CargoAppService = this.Resolve<ICargoAppService>();
        }

        /// <summary>
        /// Deletes every given id in one service call, stamped with the session's EID and the
        /// server's local time. It then clears the whole script cache provider so no cached data
        /// still shows the removed locations.
        /// </summary>
        [WebMethod]
        public DeleteCargoOutput DeleteAllCargo(List<int> Id)
        {
            DeleteCargoOutput result = CargoAppService.DeleteCargo(new DeleteCargoInput()
            {
                Id = Id,
                UserId = SessionManager.EID.ToString(),
                DeleteTime = DateTime.Now
            });
            Galbenia.Web.Script.Settings.CacheProvider.ClearAll();
            return result;
        }
    }
}
