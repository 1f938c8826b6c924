/*
 * Internal contract: Delete takes a long id and EditOrAdd a TextCustomDto, both returning an int.
 */
using TelriDor.Web.BasicConfigModules.Base.TextCustom.Dtos;

namespace TelriDor.Web.BasicConfigModules.Base.TextCustom.Services
{
    internal interface ITextCustomService
    {
        int Delete(long id);

        int EditOrAdd(TextCustomDto dto);
    }
}
