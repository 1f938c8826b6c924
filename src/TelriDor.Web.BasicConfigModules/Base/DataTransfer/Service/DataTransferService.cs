/*
 * Moves the records listed in TypeIDs under ParID. It packs the DTO into a HashObject and passes
 * it to DataTransHelper.Save, which works on the context DbHelper, and returns the resulting int
 * unchanged.
 */
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Base.DataTransfer.Dtos;

namespace TelriDor.Web.BasicConfigModules.Base.DataTransfer.Service
{
    /// <summary>
    /// 资料转移: 把 TypeIDs 的每一条移到 ParID 之下(DataTransHelper.Save, 一个事务).
    /// </summary>
    public class DataTransferService : IDataTransferService
    {
        public int Save(DataTransferSaveDto creation)
        {
            using (var dbHelper = DbHelper.GetContextDbHelper())
            {
                IHashObject data = new HashObject();
                data["typeIDs"] = creation.TypeIDs;
                data["dbname"] = creation.DbName;
                data["parid"] = creation.ParID;
                // The helper is built over the dbHelper that this using block disposes, so it is
                // only good for this one call.
                return new DataTransHelper(dbHelper).Save(data);
            }
        }
    }
}
