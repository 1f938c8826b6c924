/*
 * Declares Stype insert, update, start, stop and delete, each taking its own DTO and returning an
 * int, plus the same code-value and custom-value lookups as the department and stock services.
 */
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Base.Stype.Dtos;
using System.Data;

namespace TelriDor.Web.BasicConfigModules.Base.Stype.Services
{
    public interface ISTypeService
    {
        int Insert(STypeCreationDto dto);

        int Update(StypeModifyDto dto);

        int Start(STypeStartDto dto);

        int Stop(STypeStopDto dto);

        int Delete(STypeDeletionDto dto);

        DataTable GetCodeValue(int codeTypeID);

        IHashObject GetCustomValueDto(int id);
    }
}
