/*
 * Declares Btype stop, start, insert and update, each taking a DTO and returning an int, plus a
 * code-value lookup by code type ID and a custom-value lookup by ID.
 */
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Base.Btype.Dtos;
using System.Data;

namespace TelriDor.Web.BasicConfigModules.Base.Btype.Services
{
    public interface IBtypeService
    {
        int Stop(BtypeStopDto dto);

        int Start(BtypeStartDto dto);

        int Insert(BtypeCreationDto dto);

        int Update(BtypeModifycationDto dto);

        DataTable GetCodeValue(int codeTypeID);

        IHashObject GetCustomValueDto(int id);
    }
}
