/*
 * Internal by default; Save takes a DataTransferSaveDto and returns an int.
 */
using TelriDor.Web.BasicConfigModules.Base.DataTransfer.Dtos;

namespace TelriDor.Web.BasicConfigModules.Base.DataTransfer.Service
{
    interface IDataTransferService
    {
        int Save(DataTransferSaveDto creation);
    }
}
