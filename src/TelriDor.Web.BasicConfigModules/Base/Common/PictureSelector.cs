/*
 * Serves the picture-selection page and its Ajax calls, which link pictures to base records of
 * five kinds (ptype, btype, etype, brandtype and qcitem, each also accepted with a "batch"
 * prefix). Each link method passes its type string to GetPicTable, GetBaseTable and GetBaseTypeID
 * to get the link table, the base record table and the shared key column, and formats those names
 * into its SQL. Adding or removing a link keeps the base record's WithPic flag in step.
 * Afterwards, a base record that still has links but no default picture gets the link with the
 * lowest _ID as its default. After a successful change, ptype and btype records are refreshed in
 * the base info cache. The batch methods split a comma-separated id list and call the
 * single-record methods for each entry.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.Picture;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.PictureManager;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.BasicConfigModules.Base.Common
{
    /// <summary>
    /// The generic base types the page parameters as PictureManagementPageParams, and pageParams
    /// supplies the filter for the first picture list.
    /// </summary>
    public  class PictureSelector : ParamsPagerController<PictureManagementPageParams>
    {

        /// <summary>
        /// Defaults to the shared IocInstance.Log and can be replaced through the setter; every
        /// link method writes the exception message here before rethrowing.
        /// </summary>
        public  ILogger Logger { get; set; } = IocInstance.Log;

        #region 初始化图片列表
        public override void Initialize()
        {
            base.Initialize();
            // The first list is filtered by folder, picture state and name taken from the page
            // parameters, and the resulting data source is stored in Context under the key
            // "PicDatasource".
            PictureDto dto = new PictureDto
            {
                FolderID = pageParams.FolderID,
                PicState = pageParams.PicState,
                Name = pageParams.Name
            };
            IPictureManager pmExcution = IocInstance.Resolve<IPictureManager>();
            Context["PicDatasource"] = new PictureManager.PicDatasource(dto);
        } 
        #endregion

        #region 获取已选图片的列表
        [WebMethod, NeedSyncProxy]
        public DataTable GetImgList(int baseID, string type)
        {
            DataTable dt = new DataTable();
            IPictureManager pmExcution = IocInstance.Resolve<IPictureManager>();
            // Delegates entirely to the picture manager, which receives the base id and type
            // string exactly as given.
            return pmExcution.GetImgList(baseID, type);
        }
        #endregion

        #region 根据查询条件获取图片列表
        /// <summary>
        /// 得到图片列表
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable getPicDatasource(PictureDto dto)
        {
            DataTable dt = new DataTable();
            IPictureManager pmExcution = IocInstance.Resolve<IPictureManager>();
            // Delegates the filtered query to the picture manager; the dto has the same type that
            // Initialize builds from the page parameters.
            return pmExcution.GetPictures(dto);
        }

        #endregion

        #region 批量设置为默认图片
        /// <summary>
        /// 修改成默认图片
        /// </summary>
        /// <param name="baseID"></param>
        /// <param name="type"></param>
        /// <param name="_id"></param>
        /// <param name="checkValue"></param>
        /// <returns></returns>
        [WebMethod]
        public string UpImageDefualt(int baseID, string type, int _id, int checkValue)
        {

            // An unrecognized type leaves the table and column names as empty strings, and those
            // are still formatted into the SQL below.
            var picTable = GetPicTable(type);
            var picBaseTypeId = GetBaseTypeID(type);
            try
            {
                using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // With a nonzero checkValue, one batch makes the chosen link the default and
                    // clears IsDefault on every other link of the same base record. Example:
                    // baseID 7, _id 12 and checkValue 1 set row 12 to 1 and all other rows of base
                    // 7 to 0, while rows of other base records stay unchanged.
                    string sql = string.Format("UPDATE [{0}] SET IsDefault=1 WHERE [{1}]=@BaseID AND _ID=@_ID " +
                        " UPDATE [{2}] SET IsDefault = 0 WHERE [{3}] = @BaseID AND _ID<> @_ID", picTable, picBaseTypeId, picTable, picBaseTypeId);

                    // A checkValue of 0 only clears the flag on the chosen row and promotes no
                    // other link, so the base record can end up with no default.
                    if (checkValue == 0)
                    {
                        sql = string.Format("UPDATE [{0}] SET IsDefault = 0 WHERE [{1}] = @BaseID AND _ID = @_ID", picTable, picBaseTypeId);
                    }

                    var dbPara = new SqlDbParameters();
                    dbPara.Add("@BaseID", baseID);
                    dbPara.Add("@_ID", _id);
                    // The outcome depends on the affected-row count that Execute reports. If no
                    // row matches, for example an _id that belongs to a different base record, the
                    // result is "ERROR" and the cache is not touched.
                    if (dbContext.Execute(sql, dbPara) > 0)
                    {
                        // Only the ptype and btype kinds, with their batch forms, are refreshed in
                        // the base info cache, keyed by table name and the base id as text; the
                        // other kinds change only the database.
                        if (type == "ptype" || type == "batchptype")
                        {
                            TelriDor.Web.Config.BaseInfoCache.BaseInfoCacheSetting.SetCacheBaseInfo("bas_ptype", baseID.ToString());
                        }
                        if (type == "btype" || type == "batchbtype")
                        {
                            TelriDor.Web.Config.BaseInfoCache.BaseInfoCacheSetting.SetCacheBaseInfo("bas_btype", baseID.ToString());
                        }
                        return "SUCCESS";
                    }
                    else return "ERROR";
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                // The exception is logged by its message only and then rethrown to the caller.
                throw ex;
            }

        }
        #endregion

        #region 检查图片是否为原有图片和检查是否是默认图片
        /// <summary>
        /// 检查图片是否为原有图片
        /// </summary>
        /// <param name="PicID"></param>
        /// <param name="BaseID"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        [WebMethod]
        public string CheckPictureRelative(int PicID, int BaseID, string type)
        {
            
            var picTable = GetPicTable(type);
            var picBaseTypeId = GetBaseTypeID(type);
            try
            {
                using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // Counts the link rows for this base record and picture; any count above zero
                    // is reported as "Relative".
                    string sql = string.Format("SELECT COUNT(*) FROM [{0}] WHERE [{1}]=@BaseID AND PicID = @PicID",
                        picTable, picBaseTypeId);
                    var dbPara = new SqlDbParameters();
                    dbPara.Add("@BaseID", BaseID);
                    dbPara.Add("@PicID", PicID);
                    int relative = dbContext.ExecuteScalar<int>(sql, dbPara);
                    if (relative == 0)
                        return "NoRelative";
                    else
                        return "Relative";


                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                throw ex;
            }



        }
        /// <summary>
        /// 新增图片关系
        /// </summary>
        /// <param name="PicID"></param>
        /// <param name="BaseID"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        [WebMethod]
        public string SetPictureRelative(int PicID, int BaseID, string type)
        {
            
            var picTable = GetPicTable(type);
            var picBaseTable = GetBaseTable(type);
            var picBaseTypeId = GetBaseTypeID(type);
            try
            {
                using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // Nothing here checks whether the link already exists; BatchUpPictureRelative
                    // calls CheckPictureRelative before calling this method.
                    string sql = string.Format("INSERT INTO [{0}]([{1}],PicID) VALUES (@BaseID,@PicID)", picTable, picBaseTypeId);
                    var dbPara = new SqlDbParameters();
                    dbPara.Add("@BaseID", BaseID);
                    dbPara.Add("@PicID", PicID);
                    if (dbContext.Execute(sql, dbPara) > 0)
                    {//改变原材料基础资料的状态
                        // Marks the base record as having pictures, and this runs after every
                        // successful insert even when the flag is already set.
                        sql = string.Format("UPDATE [{0}] SET WithPic=1 WHERE [{1}]=@BaseID", picBaseTable, picBaseTypeId);
                        dbContext.Execute(sql, dbPara);
                        //检查关联图片中是否有默认图片设置  没有则设置 _ID最小的那个为默认图片
                        sql = string.Format("SELECT  COUNT(*) FROM [{0}] WHERE [{1}]=@BaseID AND IsDefault=1", picTable, picBaseTypeId);//检查是否有默认值
                        var count = dbContext.ExecuteScalar<int>(sql, dbPara);
                        if (count == 0)//没有默认图片
                        {
                            // The subquery picks the lowest _ID among this base record's links,
                            // and the outer update sets only that row. Example: links with _ID 4,
                            // 9 and 15 and no default make _ID 4 the default, even when the new
                            // link is 15.
                            sql = string.Format("UPDATE [{0}] SET IsDefault=1 WHERE _ID IN(" +
                                " SELECT  TOP 1 _ID FROM [{1}]  WHERE [{2}] = @BaseID ORDER BY _ID)", picTable, picTable, picBaseTypeId);
                            dbContext.Execute(sql, dbPara);
                        }
                        if (type == "ptype" || type == "batchptype")
                        {
                            TelriDor.Web.Config.BaseInfoCache.BaseInfoCacheSetting.SetCacheBaseInfo("bas_ptype", BaseID.ToString());
                        }
                        if (type == "btype" || type == "batchbtype")
                        {
                            TelriDor.Web.Config.BaseInfoCache.BaseInfoCacheSetting.SetCacheBaseInfo("bas_btype", BaseID.ToString());
                        }
                        return "SUCCESS";

                    }
                    else return "ERROR";
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                throw ex;
            }
        }


        /// <summary>
        /// 批量新增图片关系
        /// </summary>
        /// <param name="PicID"></param>
        /// <param name="BaseIDs"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        [WebMethod]
        public string BatchUpPictureRelative(int PicID, string BaseIDs, string type)
        {
            // BaseIDs is a comma-separated list such as "3,8,21", and each entry goes through
            // Convert.ToInt32. An empty entry, for example from a trailing comma, or a non-numeric
            // entry throws FormatException, which is logged and rethrown after the earlier entries
            // were already processed.
            string[] BIDs = BaseIDs.Split(',');
            string picTable = string.Empty;
            string picBaseTable = string.Empty;
            try
            {
                for (int i = 0; i < BIDs.Length; i++)
                {
                    // Base records already linked to the picture are skipped, and an "ERROR" from
                    // SetPictureRelative does not stop the loop, so the method returns "SUCCESS"
                    // whenever no exception occurs. Each call opens its own database context, so
                    // each base record is handled on its own.
                    if (CheckPictureRelative(PicID, Convert.ToInt32(BIDs[i]), type) != "Relative")
                        if (SetPictureRelative(PicID, Convert.ToInt32(BIDs[i]), type) == "ERROR")
                        {

                        }
                }
                return "SUCCESS";
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// 批量新增图片关系
        /// </summary>
        /// <param name="PicIDs"></param>
        /// <param name="BaseIDs"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        [WebMethod]
        public string BatchUpSetPictureRelative(List<long> PicIDs, string BaseIDs, string type)
        {
            // Unlike BatchUpPictureRelative, this method never calls CheckPictureRelative, so
            // every picture in PicIDs is inserted for every base id. Example: PicIDs [10, 11] with
            // BaseIDs "3,8" issue four inserts, two per base record. The entries are parsed the
            // same way as in BatchUpPictureRelative.
            string[] BIDs = BaseIDs.Split(',');
            string picTable = string.Empty;
            string picBaseTable = string.Empty;
            try
            {
                for (int i = 0; i < BIDs.Length; i++)
                {
                    // The per-record "ERROR" result is ignored, so the return value is "SUCCESS"
                    // unless an exception is thrown.
                    if (BatchSetPictureRelative(PicIDs, Convert.ToInt32(BIDs[i]), type) == "ERROR")
                    {

                    }
                }
                return "SUCCESS";
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                throw ex;
            }
        }


        /// <summary>
        /// 批量新增图片关系
        /// </summary>
        /// <param name="PicIDs"></param>
        /// <param name="BaseID"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        [WebMethod]
        public string BatchSetPictureRelative(List<long> PicIDs, int BaseID, string type)
        {

            var picTable = GetPicTable(type);
            var picBaseTable = GetBaseTable(type);
            var picBaseTypeId = GetBaseTypeID(type);
            // The loop overwrites exect on each pass, so afterwards it holds the row count of the
            // last insert only. An empty PicIDs leaves it at 0, and the method then returns
            // "ERROR" without touching defaults or the cache.
            int exect = 0;
            try
            {
                using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
                {

                    // One context and one parameter set serve every statement for this base
                    // record, and @BaseID is added once before the loop.
                    var dbPara = new SqlDbParameters();
                    dbPara.Add("@BaseID", BaseID);

                    for (int i = 0; i < PicIDs.Count; i++)
                    {

                        string sql = string.Format("INSERT INTO [{0}]([{1}],PicID) VALUES (@BaseID,@PicID)", picTable, picBaseTypeId);
                        // WithPic is set after each insert, whatever row count that insert
                        // returned.
                        string sql1 = string.Format("UPDATE [{0}] SET WithPic=1 WHERE [{1}]=@BaseID", picBaseTable, picBaseTypeId);
                        dbPara.Add("@PicID", PicIDs[i]);
                        exect = dbContext.Execute(sql, dbPara);
                        dbContext.Execute(sql1, dbPara);
                    }
                    if (exect > 0)
                    {//改变原材料基础资料的状态

                        //检查关联图片中是否有默认图片设置  没有则设置 _ID最小的那个为默认图片
                        string sql2 = string.Format("SELECT  COUNT(*) FROM [{0}] WHERE [{1}]=@BaseID AND IsDefault=1", picTable, picBaseTypeId);//检查是否有默认值
                        // The default check runs once after all inserts. If none of the base
                        // record's links is the default, the lowest _ID among them is chosen,
                        // whether or not it is one of the new links.
                        var count = dbContext.ExecuteScalar<int>(sql2, dbPara);
                        if (count == 0)//没有默认图片
                        {
                            string sql3 = string.Format("UPDATE [{0}] SET IsDefault=1 WHERE _ID IN(" +
                                " SELECT  TOP 1 _ID FROM [{1}]  WHERE [{2}] = @BaseID ORDER BY _ID)", picTable, picTable, picBaseTypeId);
                            dbContext.Execute(sql3, dbPara);
                        }
                        if (type == "ptype" || type == "batchptype")
                        {
                            TelriDor.Web.Config.BaseInfoCache.BaseInfoCacheSetting.SetCacheBaseInfo("bas_ptype", BaseID.ToString());
                        }
                        if (type == "btype" || type == "batchbtype")
                        {
                            TelriDor.Web.Config.BaseInfoCache.BaseInfoCacheSetting.SetCacheBaseInfo("bas_btype", BaseID.ToString());
                        }
                        return "SUCCESS";
                    }
                    else return "ERROR";
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                throw ex;
            }

        }

        /// <summary>
        /// 移除对应关系
        /// </summary>
        /// <param name="BaseID"></param>
        /// <param name="type"></param>
        /// <param name="ID"></param>
        /// <returns></returns>
        [WebMethod]
        public string RemovePictureRelative(int BaseID, string type, int ID)
        {
            
            var picTable = GetPicTable(type);
            var picBaseTable = GetBaseTable(type);
            var picBaseTypeId = GetBaseTypeID(type);
            try
            {
                using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // ID is the link row's _ID, not the picture id. Because BaseID must match as
                    // well, an _ID that belongs to another base record deletes nothing and gives
                    // "ERROR".
                    string sql = string.Format("DELETE FROM [{0}] WHERE [{1}]=@BaseID AND _ID=@ID",
                        picTable, picBaseTypeId);
                    var dbPara = new SqlDbParameters();
                    dbPara.Add("@BaseID", BaseID);
                    dbPara.Add("@ID", ID);
                    if (dbContext.Execute(sql, dbPara) > 0)
                    {//改变原材料基础资料的状态

                        sql = string.Format("SELECT  COUNT(*) FROM [{0}] WHERE [{1}]=@BaseID", picTable, picBaseTypeId);//检查是否有关联的图
                        // count1 is the number of links left after the delete; zero clears
                        // WithPic, and otherwise the default check below runs.
                        var count1 = dbContext.ExecuteScalar<int>(sql, dbPara);
                        if (count1 == 0)
                        {
                            sql = string.Format("UPDATE [{0}] SET WithPic=0 WHERE [{1}]=@BaseID", picBaseTable, picBaseTypeId);
                            dbContext.Execute(sql, dbPara);

                        }
                        else
                        {

                            //检查关联图片中是否有默认图片设置  没有则设置 _ID最小的那个为默认图片
                            sql = string.Format("SELECT  COUNT(*) FROM [{0}] WHERE [{1}]=@BaseID AND IsDefault=1", picTable, picBaseTypeId);//检查是否有默认值
                            var count = dbContext.ExecuteScalar<int>(sql, dbPara);
                            if (count == 0)//没有默认图片
                            {
                                // Example: base 5 has links _ID 3 (the default) and 8. Removing 3
                                // leaves 8 as the only link with no default, so 8 is promoted.
                                sql = string.Format("UPDATE [{0}] SET IsDefault=1 WHERE _ID IN(" +
                                    " SELECT  TOP 1 _ID FROM [{1}]  WHERE [{2}] = @BaseID ORDER BY _ID)", picTable, picTable, picBaseTypeId);
                                dbContext.Execute(sql, dbPara);
                            }
                        }
                        if (type == "ptype" || type == "batchptype")
                        {
                            TelriDor.Web.Config.BaseInfoCache.BaseInfoCacheSetting.SetCacheBaseInfo("bas_ptype", BaseID.ToString());
                        }
                        if (type == "btype" || type == "batchbtype")
                        {
                            TelriDor.Web.Config.BaseInfoCache.BaseInfoCacheSetting.SetCacheBaseInfo("bas_btype", BaseID.ToString());
                        }
                        return "SUCCESS";
                    }
                    else return "ERROR";
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                throw ex;
            }


        }
        #endregion

        /// <summary>
        /// 获取图片表
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public string GetPicTable(string type)
        {
            // Each kind matches its plain name or the "batch" prefixed form. The checks are
            // independent ifs over distinct values, so at most one matches, and an unknown or null
            // type returns an empty string.
            string picTable = string.Empty;
            if (type == "ptype" || type == "batchptype")
            {
                picTable = "Bas_PType_Picture";
            }
            if (type == "btype" || type == "batchbtype")
            {
                picTable = "Bas_BType_Picture";
            }
            if (type == "etype" || type == "batchetype")
            {
                picTable = "Bas_EType_Picture";
            }
            if (type == "brandtype" || type == "batchbrandtype")
            {
                picTable = "Bas_Brand_RelativePicture";
            }
            if (type == "qcitem" || type == "batchqcitem")
            {
                picTable = "Bas_PQ_Picture";
            }
            return picTable;
        }
        /// <summary>
        /// 获取相应资料表
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public string GetBaseTable(string type)
        {
            // Returns the base record table whose WithPic flag is kept in step with the links; it
            // accepts the same type values as GetPicTable and also falls back to an empty string.
            string picBaseTable = string.Empty;
            if (type == "ptype" || type == "batchptype")
            {
                picBaseTable = "Bas_PType";
            }
            if (type == "btype" || type == "batchbtype")
            {
                picBaseTable = "Bas_BType";
            }
            if (type == "etype" || type == "batchetype")
            {
                picBaseTable = "Bas_Employee";
            }
            if (type == "brandtype" || type == "batchbrandtype")
            {
                picBaseTable = "Bas_Brand";
            }
            if (type == "qcitem" || type == "batchqcitem")
            {
                picBaseTable = "Bas_PQItems";
            }
            return picBaseTable;
        }
        /// <summary>
        /// 获取相应的资料id
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public string GetBaseTypeID(string type)
        {
            // Returns the key column that the link table and the base record table share, so the
            // SQL above uses it for both. For example, "ptype" gives PID in both Bas_PType_Picture
            // and Bas_PType.
            string picBaseID = string.Empty;
            if (type == "ptype" || type == "batchptype")
            {
                picBaseID = "PID";
            }
            if (type == "btype" || type == "batchbtype")
            {
                picBaseID = "BID";
            }
            if (type == "etype" || type == "batchetype")
            {
                picBaseID = "EID";
            }
            if (type == "brandtype" || type == "batchbrandtype")
            {
                picBaseID = "BrandID";
            }
            if (type == "qcitem" || type == "batchqcitem")
            {
                picBaseID = "PqID";
            }
            return picBaseID;
        } 
    }
}
