/*
 * Internal upload step that turns a list of PictureDto into a PictureResultSet wrapped in a
 * ResultOutput.
 */
using System.Collections.Generic;

namespace TelriDor.Web.Core.PictureManager
{
    interface IPicUpLoad
    {
        ResultOutput<PictureResultSet> Execute(List<PictureDto> dtos);
    }
}
