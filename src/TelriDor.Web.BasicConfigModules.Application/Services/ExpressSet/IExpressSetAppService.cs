/*
 * Contract for saving an express company; SaveExpress returns empty text on success, otherwise an
 * error message.
 */
using TelriDor.Web.BasicConfigModules.Application.Dto.ExpressSet;

namespace TelriDor.Web.BasicConfigModules.Application.Services.ExpressSet
{
    public interface IExpressSetAppService
    {
        string SaveExpress(SaveExpressCMPInPut dto);
    }
}
