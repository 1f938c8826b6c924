/*
 * Internal contract whose EditOrAdd and Delete both take an ExpAndCommentDto and return an int.
 */
using TelriDor.Web.BasicConfigModules.Base.ExpComment.Dtos;

namespace TelriDor.Web.BasicConfigModules.Base.ExpComment.Services
{
    internal interface IExpAndCommentService
    {
        int EditOrAdd(ExpAndCommentDto dto);

        int Delete(ExpAndCommentDto dto);
    }
}
