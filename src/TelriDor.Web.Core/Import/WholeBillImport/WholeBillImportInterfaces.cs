/*
 * Contracts for importing whole bills from tables. A disposable manager is initialized from a
 * configuration carrying an operator id, connection string, install name, random id and context.
 * It exposes its import instance, saves entities and turns a DataTable into bill info. The import
 * instance is initialized with a context and a callback, and Verify produces result rows that
 * SaveExcelData then takes with the data. A converter turns a DataTable into an entity object.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;

namespace TelriDor.Web.Core.Import.WholeBillImport
{
    public interface IWholeBillImport
    {
        IWholeBillImportConfiguration Configuration { get; set; }

        void Initialize(IDbContext dbContext, Action<IWholeBillImport> action);
       

        List<ResultData> Verify(object data);

        void SaveExcelData(object data, List<ResultData> resultList);

        ResultOutput DataTableToBilInfo(DataTable dt);
    }

    public interface IWholeBillImportConverter
    {
        object ConverterEntity(DataTable dt);
    }


    public interface IWholeBillImportManager:IDisposable
    {
        IWholeBillImport ImportInstall { get; }

        void Initialize(IWholeBillImportManagerConfiguration configuraction);

        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        List<ResultData> Save(object entity,IWholeBillImportConfiguration config = null);

        ResultOutput DataTableToBilInfo(DataTable dt);
    }

    public interface IWholeBillImportManagerConfiguration
    {

        int OperatorID { get; set; }

        string ConnectionString { get; set; }

        string InstallName { get; set; }

        string RandomID { get; set; }

        IDbContext dbContext { get; set; }

        /// <summary>
        /// Takes a callback over an IHashObject and returns an IHashObject.
        /// </summary>
        IHashObject Configuration(Action<IHashObject> action);
    }
}
