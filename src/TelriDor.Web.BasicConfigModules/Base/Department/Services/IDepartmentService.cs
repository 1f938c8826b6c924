/*
 * Department lookups: code values by code type ID as a DataTable, custom values by ID as an
 * IHashObject.
 */
using Galbenia.Web.Script;
using System.Data;

namespace TelriDor.Web.BasicConfigModules.Base.Department.Services
{
    public interface IDepartmentService
    {
        DataTable GetCodeValue(int codeTypeID);

        IHashObject GetCustomValueDto(int id);
    }
}
