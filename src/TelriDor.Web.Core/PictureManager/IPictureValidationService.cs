/*
 * Internal name check that returns a picture list and passes back a message through an out
 * parameter.
 */
using System.Collections.Generic;

namespace TelriDor.Web.Core.PictureManager
{
    interface IPictureValidationService
    {
        List<PictureEntity> ValidateName(List<PictureEntity> entity, out string outputmsg);
    }
}
