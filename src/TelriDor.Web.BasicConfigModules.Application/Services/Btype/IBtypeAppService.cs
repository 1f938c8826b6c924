/*
 * Declares the Btype service: a code or full-name check, save, two delete paths, stop, start,
 * batch modification, custom values and read queries. The check, save, info and list calls all
 * share SaveBtypeInput as the request shape.
 */
using TelriDor.Web.BasicConfigModules.Application.Dto.Btype;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ptype;
using TelriDor.Web.Core.Billings;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Application.Services.Btype
{
    public interface IBtypeAppService
    {
        /// <summary>
        /// Has the same input and output types as Save, so the DTO being saved can be passed here
        /// first.
        /// </summary>
        SaveBtypeOutput ExistsUsercodeOrFullname(SaveBtypeInput dto);

        DeleteBtypeOut DeleteBtype(DeleteBtypeInput dto);

        SaveBtypeOutput Save(SaveBtypeInput dto);
        /// <summary>
        /// Takes BtypeDeleteInput, while DeleteBtype above takes DeleteBtypeInput, yet both return
        /// DeleteBtypeOut.
        /// </summary>
        DeleteBtypeOut Delete(BtypeDeleteInput dto);

        /// <summary>
        /// 停用
        /// </summary>
        bool Stop(BtypeStopInput dto);

        /// <summary>
        /// 启用
        /// </summary>
        bool Start(BtypeStartInput dto);

        /// <summary>
        /// 批量修改
        /// </summary>
        /// <param name="dto"></param>
        void BatchModify(BatchModifyDto dto);


        CustomValueDto GetCustomValueDto(int id);
        object GetBtypeInfo(SaveBtypeInput dto);
        List<ApiBtypeModel> GetApiBtypeList(SaveBtypeInput dto);
        /// <summary>
        /// This overload of the list query also reports a row count through CountRows.
        /// </summary>
        List<ApiBtypeModel> GetApiBtypeList(SaveBtypeInput dto, out int CountRows);
    }
}
