/*
 * Internal carriage unit contract: EditOrAdd and Delete each take a CarriageUnitDto and return an
 * int.
 */
using TelriDor.Web.BasicConfigModules.Base.Carriage.Dtos;

namespace TelriDor.Web.BasicConfigModules.Base.Carriage.Service
{
    internal interface ICarriageUnitService
    {
        int EditOrAdd(CarriageUnitDto dto);

        int Delete(CarriageUnitDto dto);
    }
}
