/*
 * Cargo list page. Initialize fills Context with permission constants, permission flags set to
 * true and a CargoListPagerDataSource. Start and Stop work item by item and collect failures
 * instead of stopping. Deletion goes through CargoAppService, and the other web methods query
 * Bas_CargoType or stored procedures, each through a fresh IDbContext.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.PushMessageSDK;
using TelriDor.Web.Config;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.BasicConfigModules.Application.Dto.Cargo;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Base.Cargo.DataSources;
using TelriDor.Web.BasicConfigModules.Base.Cargo.PageRefrences;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.BasicConfigModules.Base.Cargo
{
   
    [NeedLogin]
    public class CargoList : CargoPage<CargoListPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The is* keys carry LimitSetting constants for the page, while every Permited* key
            // below is set to true.
            Context["isAdd"] = LimitSetting.LIMIT_DEPOSITORY_BASE_ADD;
            Context["isModify"] = LimitSetting.LIMIT_DEPOSITORY_BASE_MODIFY;
            Context["isStop"] = LimitSetting.LIMIT_DEPOSITORY_BASE_STOP;
            Context["isDelete"] = LimitSetting.LIMIT_DEPOSITORY_BASE_DELETE;
            Context["isPrint"] = LimitSetting.LIMIT_DEPOSITORY_BASE_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_DEPOSITORY_BASE_EXPORT;
            Context["isImport"] = LimitSetting.LIMIT_DEPOSITORY_BASE_IMPORT;

            Context["PermitedToAdd"] = true;
            Context["PermitedToReplcate"] = true;
            Context["PermitedToDelete"] = true;
            Context["PermitedToModify"] = true;
            Context["PermitedToStop"] = true;
            Context["PermitedToImport"] = true;
            Context["Cargos"] = new CargoListPagerDataSource(pageParams);
        }
      

        /// <summary>
        /// 获取仓库编码最大的值
        /// </summary>
        [WebMethod]
        public string GetMaxUsercode(int kid)
        {
            // Finds the highest UserCode within the given KID by sorting descending and taking the
            // top row. A null result comes back as an empty string, so callers never get null.
            var sql = "select top 1 UserCode from Bas_CargoType where KID=@KId order by UserCode desc";
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@KId", kid);
            string maxUsercode = "";
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                maxUsercode = dbContext.ExecuteScalar<string>(sql, parameters);
            }
            if (maxUsercode != null)
            {
                return maxUsercode;
            }
            else
            {
                return "";
            }

        }

        [WebMethod]
        public IHashObjectList Start(HashObjectList datalist)
        {
            IHashObjectList errorList = new HashObjectList();
            // Each item runs in its own try, so one failure does not stop the rest. The returned
            // list holds only the failed items, each with its error message and fullname.
            foreach (IHashObject obj in datalist)
            {
                int cargoId = obj.GetValue<int>("cargoid", 0);
                try
                {
                    CargoAppService.Start(obj.GetValue<int>("cargoid", 0));

                    // A message goes out only when isallchannel is set and the id is positive. An
                    // exception while sending also puts the item in the error list, even though
                    // the start call has already run.
                    if (UserConfigSetting.isallchannel)
                    {
                        SendPostMessage gspMessageSDK = new SendPostMessage();

                        if (cargoId > 0)
                        {
                            gspMessageSDK.QQDSendMessage(cargoId, "whspt", "update");
                        }
                    }

                }
                catch (Exception e)
                {
                    HashObject error = new HashObject();
                    error.Add("error", e.Message);
                    error.Add("fullname", obj.GetValue<string>("fullname", ""));
                    errorList.Add(error);
                }
            }
            return errorList;
        }

        [WebMethod]
        public IHashObjectList Stop(HashObjectList datalist)
        {
            IHashObjectList errorList = new HashObjectList();
            foreach (IHashObject obj in datalist)
            {
                int cargoId = obj.GetValue<int>("cargoid", 0);
                try
                {
                    // Same per-item handling as Start. An item without cargoid yields 0, and that
                    // 0 is still passed to Stop.
                    CargoAppService.Stop(cargoId);


                    if (UserConfigSetting.isallchannel)
                    {
                        SendPostMessage gspMessageSDK = new SendPostMessage();

                        if (cargoId > 0)
                        {
                            gspMessageSDK.QQDSendMessage(cargoId, "whspt", "update");
                        }
                    }
                }
                catch (Exception e)
                {
                    HashObject error = new HashObject();
                    error.Add("error", e.Message);
                    error.Add("fullname", obj.GetValue<string>("fullname", ""));
                    errorList.Add(error);
                }
            }
            return errorList;
        }

        [WebMethod]
        public DataTable QueryStopInfo()
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                // Lists deleted cargo for the session operator through Web_GetAllDeletedCargo.
                parameters.Add("@OperatorID", SessionManager.EID);
                return dbContext.QueryDataTable(@"Web_GetAllDeletedCargo", parameters);
            }
        }

        /// <summary>
        /// 根据ID删除数据
        /// </summary>

        [WebMethod]
        public int Delete(int id)
        {
            var success = CargoAppService.Delete(id);
            // Clears every entry in Settings.CacheProvider, not just cargo data, once the delete
            // returns.
            Settings.CacheProvider.ClearAll();
            return success;
        }

        /// <summary>
        /// 批量删除
        /// </summary>

        [WebMethod]
        public List<BatchHandleOutput> DeleteAll(HashObjectList data)
        {
            List<BatchHandleOutput> outputList = new List<BatchHandleOutput>();
            var listId = new List<int>(data.Count);
            // Each request item produces its own output row. Total is the size of the whole
            // request, not of one item.
            foreach (var item in data)
            {
                listId = GetCargoId(item.GetValue<int>("cargoid", 0)).Select(item1=> item1.GetValue<int>("cargoid")).ToList();
                DeleteCargoOutput result = DeleteAllCargo(listId);
                outputList.Add(new BatchHandleOutput()
                {
                    Total = data.Count,
                    Failed = result.Failed,
                    Message = result.Message,
                    Id = result.Id,
                    FullName = item.GetValue<string>("fullname", "")
                });
            }
            return outputList;

        }


       

        /// <summary>
        /// 批量删除
        /// </summary>

        [WebMethod]
        public List<HashObject> DeleteAllData(HashObjectList data)
        {
            // Hands the whole list to CargoAppService.DeleteAllCargo in a single call and returns
            // its result.
            return CargoAppService.DeleteAllCargo(data);

        }

        /// <summary>
        /// Returns the Bas_CargoType rows whose CargoID equals id. An unknown id gives no rows, so
        /// DeleteAll then passes an empty list for that item.
        /// </summary>
        public static IHashObjectList GetCargoId(int id)
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@CargoID", id);
                return dbContext.Select("SELECT CargoID  FROM Bas_CargoType WHERE CargoID = @CargoID", parameters);
            }
        }

        /// <summary>
        /// 根据序列判断当列是否使用
        /// </summary>

        [WebMethod]
        public int checkCargoIsUsed(int id)
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@Cargoid", id);
                // @CarGoUsed is an Int32 output parameter. Web_CheckCargoIsUsed sets it, and it is
                // read back after the call, which runs in the context's current transaction.
                parameters.Add("@CarGoUsed", 0, DbType.Int32, ParameterDirection.Output);

                dbContext.Execute("Web_CheckCargoIsUsed", parameters, dbContext.Transaction, null, CommandType.StoredProcedure);
                return parameters.Get<int>("@CarGoUsed");
            }

        }

        /// <summary>
        /// 获取仓库编码最大的值
        /// </summary>
        [WebMethod]
        public string GetMaxUsercode()
        {
            // Same as the KID overload, but over all of Bas_CargoType.
            var sql = "select top 1 UserCode from Bas_CargoType order by UserCode desc";
            string maxUsercode = "";
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                maxUsercode = dbContext.ExecuteScalar<string>(sql, null);
            }
            if (maxUsercode != null)
            {
                return maxUsercode;
            }
            else
            {
                return "";
            }

        }
    }
}
