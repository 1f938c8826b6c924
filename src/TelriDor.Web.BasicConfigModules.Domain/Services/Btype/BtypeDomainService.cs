/*
 * Maintains customer and supplier records in the bas_btype table, along with their contacts,
 * assist, credit and user-defined rows, and offers the validation, enable, disable and delete
 * calls around them. Insert and Update follow the same path: look up the related row in a
 * short-lived context, run duplicate checks that each open their own context, then write every
 * dependent table inside one transaction on a second context, and refresh caches once it commits.
 * Insert also reserves a slot in GenerateNewTypeIDQueue for the parent while it builds a new
 * TypeId, and always releases it in finally. Start, Stop and Delete all call the GP_DeleteBaseInfo
 * procedure and differ only in @deltype. Errors raised as BtypeResultException are turned into
 * BtypeResult values by Insert and Update, while the other methods let them propagate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.BasicConfigModules.Domain.Services.PublicSerivce.GenerateNewTypeID;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.Btype;
using TelriDor.Web.BasicConfigModules.Domain.Model.Btype;
using TelriDor.DbConnection;
using Galbenia.Web.Script;
using System.Data;
using TelriDor.Web.Config.BaseInfoCache;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ptype;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Repositories;
using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.Ptype;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config.BaseInfoCache.Btype;
using TelriDor;
using Galbenia.Dependency;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.Btype
{
    /// <summary>
    /// Resolved per use as a transient dependency. Each public method opens and disposes its own
    /// IDbContext from the injected factory, so separate calls share no connection or transaction.
    /// </summary>
    public class BtypeDomainService : IBtypeDomainService, ITransientDependency
    {
        /// <summary>
        /// Named registration key handed to the IoC resolver to pick the IGenerateNewTypeID
        /// implementation that builds TypeIds for this table.
        /// </summary>
        const string GenerateNewTypeIDKey = "BtypeGenerateNewTypeID";

        private IDbContextFactory dbContextFacotry { get; set; }
        private IIocResolver iocResolver { get; set; }
        /// <summary>
        /// Set by property injection rather than the constructor. Insert and Update call it on
        /// assist, credit and contact entities, so it must be assigned before they run.
        /// </summary>
        public IObjectMemberNullValueHandler ValueHandler { get; set; }
        /// <summary>
        /// Defaults to the shared IocInstance log. Delete writes its failures here before
        /// rethrowing.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;
        /// <summary>
        /// Only the resolver and the context factory arrive through the constructor. ValueHandler
        /// and Logger are filled in as properties.
        /// </summary>
        public BtypeDomainService(IIocResolver iocresolver,IDbContextFactory factory)
        {
            dbContextFacotry = factory;
            iocResolver = iocresolver;
        }

        /// <summary>
        /// Returns BtypeResult.Success with the new BID, or BtypeResult.Result wrapping any
        /// exception thrown along the way; it never throws to the caller. Type 5 adds a check that
        /// the parent may take child classes.
        /// </summary>
        public BtypeResult Insert(BtypeEntity entity,int Type)
        {
            // The key is this instance's hash code, so one service instance holds at most one
            // queue entry per type. The finally block removes it on both success and failure.
            var queueKey = this.GetHashCode().ToString();
            try
            {
                TB_Bas_BType_Entity btype = entity.Btype;
                TB_Bas_BType_Picture_Entity btypePictureEntity = entity.Bas_Btype_Picture;
                // Registers the parent Parid before the new TypeId is generated below, so the
                // reservation is in place while Gen runs.
                GenerateNewTypeIDQueue.Write(GenerateNewTypeID_Type.Btype, queueKey, btype.Parid);
                var linkManList = entity.Contacts;
                var btype_assist = entity.Btype_Assist;
                var btype_credit = entity.Btype_Credit;
                var Bas_BType_UserDefine_Entity = entity.Bas_BType_UserDefine;

                TB_Bas_BType_Entity parentClass = new TB_Bas_BType_Entity();
                using (IDbContext dbContext = dbContextFacotry.Create())
                {
                    Bas_BTypeRepository btyperepository = new Bas_BTypeRepository(dbContext);
                    // The parent row is read and its context disposed before the write transaction
                    // opens. A missing parent yields an entity whose BID is not positive, which
                    // the next check rejects.
                    parentClass = btyperepository.QueryRowData(btype.Parid);
                }

                if (parentClass.BID <= 0)
                {
                    string errMsg =  StringExtensions.FormatString("不存在Parid={0}的值", btype.Parid);
                    // Thrown inside the outer try, so the caller receives it as a failed
                    // BtypeResult, not as an exception.
                    throw new BtypeResultException("QueryParid", errMsg);
                }

                if (Type == 5)
                {
                    BasePublicRepository.CheckAllowAddChildClass(this.dbContextFacotry, btype.Parid);
                }

                // The new TypeId is derived from the parent's Parid by the generator registered
                // under GenerateNewTypeIDKey.
                string newTypeID = iocResolver.Resolve<IGenerateNewTypeID>(GenerateNewTypeIDKey).Gen(btype.Parid);
                // Runs before the transaction and rejects the insert when either the generated
                // TypeId or the UserCode already exists in any row, deleted rows included.
                CheckUserCodeIsRepeat(newTypeID, btype.UserCode);

                // The depth is one more than the parent's. For example, a parent at Level 2 gives
                // the new row Level 3.
                btype.Level = parentClass.Level + 1;
                btype.TypeId = newTypeID;

                int bID = 0;

                using (IDbContext dbContext = dbContextFacotry.Create())
                {
                    try
                    {
                        dbContext.BeginTransaction();
                        //往来单位图片
                        Bas_Btype_Picture_Repository bas_btype_picture_reporitory = new Bas_Btype_Picture_Repository(dbContext);

                        Bas_BTypeRepository btyperepository = new Bas_BTypeRepository(dbContext);
                        Bas_BType_Assist_Repository btype_assistrepository = new Bas_BType_Assist_Repository(dbContext);
                        Bas_Btype_Credit_Repository btypecreditrepository = new Bas_Btype_Credit_Repository(dbContext);
                        bas_btype_linkMan_Repository btype_LinkManrepository = new bas_btype_linkMan_Repository(dbContext);
                        Bas_Btype_UserDefine_Repository Bas_Btype_UserDefine_Repository = new Bas_Btype_UserDefine_Repository(dbContext);

                        ValueHandler.HandleObject(btype_assist, btype_credit);

                        // IsClient is set from the first five characters of the generated TypeId:
                        // "0000100007" gives 1, and any other prefix such as "0000200003" gives 2.
                        // A TypeId shorter than five characters makes Substring throw, and that
                        // ends in a failed result.
                        if (btype.TypeId.Substring(0, 5) == "00001")
                            btype.IsClient = 1;
                        else
                            btype.IsClient = 2;


                        // The main row goes in first because every dependent row below needs the
                        // BID it returns.
                        bID = btyperepository.Insert(btype);

                        if (bID <= 0)
                        {
                            // The transaction is rolled back here before throwing, and the outer
                            // catch calls Rollback again.
                            dbContext.Rollback();
                            throw new BtypeResultException("INSERT_ERRORID", "往来单位插入失败！");
                        }

                        // Each contact is stamped with the new BID and passed through ValueHandler
                        // before the whole list is written in one batch. An empty list still
                        // reaches BatchInsert.
                        linkManList.ForEach((obj) =>
                        {
                          
                            obj.BID = bID;
                            ValueHandler.HandleObject(obj);

                        }
                        );
                        btype_LinkManrepository.BatchInsert(linkManList);

                        Bas_BType_UserDefine_Entity.BID = bID;
                        Bas_Btype_UserDefine_Repository.Insert(Bas_BType_UserDefine_Entity);
                        btype_assist.BID = bID;
                        // The creating operator and time come from the current session and the
                        // server clock, not from the incoming entity.
                        btype_assist.Maker = SessionManager.EID;
                        btype_assist.newCreatetime = System.DateTime.Now;
                        btype_assist.ID = btype_assistrepository.Insert(btype_assist);
                        btype_credit.BID = bID;
                        // The credit repository's Delete receives the parent's BID, not the new
                        // one.
                        btypecreditrepository.Delete(parentClass.BID);
                        // When UserConfigSetting.IfSType is false, the credit row is bound to the
                        // current user's SID and written through DefaultStype_Credit. Otherwise no
                        // credit row is written here.
                        if (!UserConfigSetting.IfSType)
                        {
                            btype_credit.SID = UserInfoSetting.SID;
                            btypecreditrepository.DefaultStype_Credit(btype_credit);
                        }

                        // The parent's child counters are recalculated inside the same
                        // transaction, so they roll back together with the new row.
                        btyperepository.UpdateSonnumAndSonCount(parentClass.BID);
                        btyperepository.UpdateGenBillRecord();


                        // The picture replacement, file copy, cache update and DenominateDID
                        // update that follow run after Commit, outside the transaction.
                        dbContext.Commit();
                        //往来单位图片
                        bas_btype_picture_reporitory.Replace(bID, Convert.ToInt32(entity.ImgRandom));
                        //附件复制
                        btyperepository.SaveFiles(entity.BaseGuid, bID);
                        // The cache entry for this BID is set only after the row is committed, so
                        // the cache never sees an uncommitted record.
                        BaseInfoCacheSetting.SetCacheBaseInfo("bas_btype", bID.ToString());

                        // When no DenominateDID was supplied, the repository fills it in from the
                        // new BID after the commit.
                        if (btype.DenominateDID == 0)
                        {
                            //更新本币台账DID
                            btyperepository.DenominateDIDMethod(bID);
                        }
                    }
                    catch (Exception ex)
                    {
                        dbContext.Rollback();
                        throw ex;
                    }
                }

                // Reached only when every step above succeeded. Any exception from the transaction
                // block is rethrown and ends in the catch below.
                return BtypeResult.Success(bID);

            }
            catch (Exception ex)
            {
                return BtypeResult.Result(ex);
            }
            finally
            {
                // Releases the queue slot taken at the start, whether the insert succeeded or
                // failed.
                GenerateNewTypeIDQueue.Remove(GenerateNewTypeID_Type.Btype, queueKey);
            }
        }



        void TaskArApTotal00(BtypeEntity entity)
        {



        }


        /// <summary>
        /// Mirrors Insert for an existing BID and returns the same kind of BtypeResult. It does not
        /// touch GenerateNewTypeIDQueue and keeps the existing TypeId.
        /// </summary>
        public BtypeResult Update(BtypeEntity entity, int Type)
        {
            try
            {
                TB_Bas_BType_Picture_Entity btypePictureEntity = entity.Bas_Btype_Picture;
                TB_Bas_BType_Entity btype = entity.Btype;

                var linkManList = entity.Contacts;
                var btype_assist = entity.Btype_Assist;
                var btype_credit = entity.Btype_Credit;
                var Bas_BType_UserDefine_Entity = entity.Bas_BType_UserDefine;


                TB_Bas_BType_Entity parentClass = new TB_Bas_BType_Entity();
                using (IDbContext dbContext = dbContextFacotry.Create())
                {
                    Bas_BTypeRepository btyperepository = new Bas_BTypeRepository(dbContext);
                    // This lookup reads the record's own row by BID.
                    parentClass = btyperepository.QueryRowData(btype.BID);
                }

                if (Type == 5)
                {
                    BasePublicRepository.CheckAllowAddChildClass(this.dbContextFacotry, btype.Parid);
                }

                // Rejects a UserCode already used by any other BID. The record's own row is
                // excluded so it can keep its code.
                CheckUserCodeIsRepeatAsModify(btype.BID, btype.UserCode);

                using (IDbContext dbContext = dbContextFacotry.Create())
                {
                    try
                    {
                        dbContext.BeginTransaction();
                        //往来单位图片
                        Bas_Btype_Picture_Repository bas_btype_picture_reporitory = new Bas_Btype_Picture_Repository(dbContext);

                        Bas_BTypeRepository btyperepository = new Bas_BTypeRepository(dbContext);
                        Bas_BType_Assist_Repository btype_assistrepository = new Bas_BType_Assist_Repository(dbContext);
                        Bas_Btype_Credit_Repository btypecreditrepository = new Bas_Btype_Credit_Repository(dbContext);
                        bas_btype_linkMan_Repository btype_LinkManrepository = new bas_btype_linkMan_Repository(dbContext);
                        Bas_Btype_UserDefine_Repository Bas_Btype_UserDefine_Repository = new Bas_Btype_UserDefine_Repository(dbContext);

                        ValueHandler.HandleObject(btype_assist, btype_credit);
                        // A zero DenominateDID defaults to the record's own BID. For example, BID
                        // 42 with DenominateDID 0 is saved with 42.
                        if (btype.DenominateDID == 0)
                            btype.DenominateDID = btype.BID;

                        // Applies the same IsClient rule as Insert to the existing TypeId, so
                        // IsClient follows the TypeId prefix on every save.
                        if (btype.TypeId.Substring(0, 5) == "00001")
                            btype.IsClient = 1;
                        else
                            btype.IsClient = 2;

                        if (!btyperepository.Update(btype))
                        {
                            dbContext.Rollback();
                            throw new BtypeResultException("UPDATE_ERRORID", "往来单位更新失败！");
                        }

                        // The old contacts are removed inside this transaction, so a later
                        // rollback keeps them.
                        SqlDbParameters linkmanParam = new SqlDbParameters();
                        linkmanParam.Add("@BID", btype.BID);
                        // Contacts are replaced wholesale: every contact of this BID is deleted,
                        // then the incoming list is inserted one row at a time. An empty list
                        // leaves the record with no contacts.
                        dbContext.Execute("DELETE dbo.Bas_BType_LinkMan WHERE BID = @BID", linkmanParam, dbContext.Transaction);

                        for (int i = 0; i < linkManList.Count; i++)
                        {
                            var item = linkManList[i];
                            item.BID = btype.BID;

                            ValueHandler.HandleObject(item);

                            btype_LinkManrepository.Insert(item);
                        }

                        // The existence check opens its own context outside this transaction. It
                        // chooses between updating and inserting the user-defined row, so one row
                        // per BID is kept either way.
                        if (CheckExistUserDefine(btype.BID) == 1)
                        {
                            Bas_BType_UserDefine_Entity.BID = btype.BID;
                            Bas_Btype_UserDefine_Repository.Update(Bas_BType_UserDefine_Entity);
                        }
                        else
                        {
                            Bas_BType_UserDefine_Entity.BID = btype.BID;
                            Bas_Btype_UserDefine_Repository.Insert(Bas_BType_UserDefine_Entity);
                        }

                        btype_assist.BID = btype.BID;
                        // The reviser and update time come from the session and the server clock,
                        // which overrides any values on the incoming entity.
                        btype_assist.Reviser = SessionManager.EID;
                        btype_assist.LastUpdateTime = DateTime.Now;                     
                        btype_assistrepository.Update(btype_assist);

                        btype_credit.BID = btype.BID;
                        
                        if (!UserConfigSetting.IfSType)
                        {
                            btype_credit.SID = UserInfoSetting.SID;

                            btypecreditrepository.DefaultStype_Credit(btype_credit);
                        } 


                        // Runs only for records not marked IsOutsourcing, and passes the BID to
                        // the credit repository's UpdatePtypeWorkBID.
                        if (!btype.IsOutsourcing)
                        {
                            btypecreditrepository.UpdatePtypeWorkBID(btype.BID);
                        }
                        SqlDbParameters parameters = new SqlDbParameters();
                        parameters.Add("@workbid", btype.BID);
                        // Queues a cache row with BaseType 1 for each Bas_PType whose WorkBID or
                        // BID equals this BID, so those products are marked for cache refresh in
                        // the same transaction.
                        dbContext.Execute(@"insert into BaseInfoCacheTemp(BaseType,ID)
                        select 1, pid from Bas_PType where WorkBID = @workbid or BID=@workbid", parameters, dbContext.Transaction);

                        dbContext.Commit();
                        BaseInfoCacheSetting.SetCacheBaseInfo("bas_btype", btype.BID.ToString());


                        // After the commit, the single-record cache entry is set and then the
                        // partial Btype cache is refreshed.
                        BtypeBaseInfoSetting.RefreshPartCacheBaseInfoWrap();
                    }
                    catch (Exception ex)
                    {
                        dbContext.Rollback();
                        throw ex;
                    }
                }
                return BtypeResult.Success(btype.BID);
            }
            catch (Exception ex)
            {
                return BtypeResult.Result(ex);
            }
        }

        /// <summary>
        /// Returns true when at least one row has deleted = 1 and a typeid equal to the argument.
        /// The argument is matched against typeid, not against a parent column.
        /// </summary>
        public bool CheckIdIsStop(string parid)
        {
            string sql = "SELECT  count(typeid)  as rcount FROM bas_Btype where deleted=1 and typeid=@typeid ";
            SqlDbParameters sqlparam = new SqlDbParameters();
            sqlparam.Add("@typeid", parid);

            using (IDbContext dbContext = dbContextFacotry.Create())
            {
                int num = dbContext.ExecuteScalar<int>(sql, sqlparam);

                return num > 0;
            }

        }

        /// <summary>
        /// Deletes every contact of the given BID on its own context with no explicit transaction,
        /// so it commits on its own, apart from any Update in progress.
        /// </summary>
        public void DeleteLinkman(int BID)
        {

            string sql = "DELETE dbo.Bas_BType_LinkMan WHERE BID = @BID";
            SqlDbParameters sqlparam = new SqlDbParameters();
            sqlparam.Add("@BID", BID);
            using (IDbContext dbContext = dbContextFacotry.Create())
            {
                dbContext.Execute(sql, sqlparam);
            }
        }

        /// <summary>
        /// Returns true when any Sys_Column_UserDefine row has ConfigModuleID '1' and IsUsed = 1.
        /// The result depends only on that table.
        /// </summary>
        public bool CheckUserDefine(string parid)
        {

            string sql = "SELECT COUNT(1) FROM dbo.Sys_Column_UserDefine WHERE ConfigModuleID = '1' AND IsUsed = 1";

            using (IDbContext dbContext = dbContextFacotry.Create())
            {
                return dbContext.ExecuteScalar<int>(sql) > 0 ? true : false;
            }
        }

        /// <summary>
        /// Returns 1 if a Bas_Btype_UserDefine row exists for the BID and 0 otherwise. Update uses
        /// this to choose between update and insert.
        /// </summary>
        public int CheckExistUserDefine(int BID)
        {
            string sql = "select 1 from Bas_Btype_UserDefine where bid=@BID";
            SqlDbParameters sqlparam = new SqlDbParameters();
            sqlparam.Add("@BID", BID);

            using (IDbContext dbContext = dbContextFacotry.Create())
            {
                var ret = dbContext.Query(sql, sqlparam).FirstOrDefault();
                if (ret == null)
                    return 0;
                else
                    return 1;
            }

        }

        /// <summary>
        /// Used by Insert. It throws when any row, deleted or not, matches either the new TypeId or
        /// the UserCode. The message always quotes the UserCode, even when the match came from the
        /// TypeId.
        /// </summary>
        internal void CheckUserCodeIsRepeat(string newTypeID, string userCode)
        {
            using (IDbContext dbContext = dbContextFacotry.Create())
            {
                string sqlstr = @"SELECT TOP 1 typeid,isclient,deleted
                                        FROM [bas_btype]
                                        WHERE   typeId=@newtypeid
                                                        OR  usercode=@usercode ";

                var sqlparam = new SqlDbParameters();
                sqlparam.Add("@newtypeid", newTypeID);
                sqlparam.Add("@usercode", userCode);

                var rows = dbContext.Query(sqlstr, sqlparam).FirstOrDefault();
                if (rows == null)
                    return;

                string errMsg = string.Format("往来单位编号【{0}】已经存在，往来单位的编号不能相同", userCode);

                throw new BtypeResultException("CheckUserCodeIsRepeat", errMsg);
            }
        }

        /// <summary>
        /// Throws FullNameRepeatConfirm only if the single row returned carries the same fullname
        /// under string.Equals. A row found only through the TypeId with another name returns
        /// without error.
        /// </summary>
        internal void CheckFullNameIsRepeat(string newTypeID, string fullname)
        {
            using (IDbContext dbContext = dbContextFacotry.Create())
            {
                string sqlstr = @"SELECT TOP 1 typeid,isclient,deleted,fullname,usercode
                                        FROM [bas_btype]
                                        WHERE   typeId=@newtypeid
                                                        OR   fullname=@fullname ";

                var sqlparam = new SqlDbParameters();
                sqlparam.Add("@newtypeid", newTypeID);
                sqlparam.Add("@fullname", fullname);

                var rows = dbContext.Query(sqlstr, sqlparam).FirstOrDefault();
                if (rows == null)
                    return;

                string rowFullName = rows.fullname;
                if (fullname.Equals(rowFullName))
                {
                    string errMsg = $"往来单位名称【{fullname}】重复！";
                    throw new BtypeResultException("FullNameRepeatConfirm", errMsg);
                }
            }
        }

        /// <summary>
        /// Throws when the BID appears as a subcontract party in any related table. The check is
        /// meant to run before the subcontract flag is removed.
        /// </summary>
        public void CheckSubcontractUser(int dealbid)
        {
            // Each of these eleven tables adds one select on DealBID. Only the BID is passed as a
            // parameter, and the table names are fixed strings.
            string[] tables = { "Bill_SubcontractOrderIndex", "Bill_SubcontractTaskBill_Product", "Bill_SubcontractShareFeeIndex",
                "Bill_SubcontractIndex", "Ini_Main_GoodsStocks_Subcontract", "Main_GoodsStocks_Subcontract","Ini_Main_GoodsStocks_Qty_Subcontract",
                "Main_InOutStockTable_Subcontract", "Bill_SubcontractFeeBill" ,"Bill_SubcontractPlanBill" ,"Main_GoodsStocks_Qty_Subcontract"};
            var sqlList = "";
            foreach (var table in tables)
            {
                // The first table opens the query and each later one is appended with " union
                // all". For example, two tables give "select DealBID from A where DealBID=@dealbid
                // union all select DealBID from B where DealBID=@dealbid".
                if (string.IsNullOrEmpty(sqlList))
                {
                    sqlList = "select DealBID from " + table + " where DealBID=@dealbid";
                }
                else
                {
                    sqlList = sqlList + " union all select DealBID from " + table + " where DealBID=@dealbid";
                }
            }
            //委外计划  委外批次表
            sqlList = sqlList + " union all SELECT SubcontractBID FROM dbo.Main_CruPtypeSerial WHERE SubcontractBID=@dealbid";

            //委外制造费用
            sqlList = sqlList + " union all SELECT BID FROM dbo.Bill_MRPSubcontract WHERE BID=@dealbid ";
            //委外加工费  委外运费
            sqlList = sqlList + " union all SELECT BID FROM dbo.Bill_AddebtBill WHERE BID=@dealbid and billtype in (130,131)";
            // The final query combines fourteen selects: eleven from the loop and three added
            // afterwards. Any returned row, from any of them, blocks the change.
            using (IDbContext dbContext = dbContextFacotry.Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@dealbid", dealbid);
                var dbObject = dbContext.Query(sqlList, parameters);

                //如果有单据存在，则不允许取消委外加工单位
                if (dbObject.ToList().Count > 0)
                {
                    var msgTip = "该单位已被作为委外加工单位所使用，不能取消委外加工单位";
                    throw new BtypeResultException("SubcontractUser", msgTip);
                }

            }

        }


        /// <summary>
        /// Duplicate check used by Update. Rows whose BID equals the record itself are excluded, so
        /// saving an unchanged UserCode passes.
        /// </summary>
        internal void CheckUserCodeIsRepeatAsModify(int id, string usercode)
        {
            using (IDbContext dbContext = dbContextFacotry.Create())
            {
                string sqlstr = @"SELECT TOP 1 typeid,isclient,deleted
                                        FROM [bas_btype]
                                        WHERE   bid<>@id  AND
                                                        usercode=@usercode";

                var sqlparam = new SqlDbParameters();
                sqlparam.Add("@id", id);
                sqlparam.Add("@usercode", usercode);

                var rows = dbContext.Query(sqlstr, sqlparam).FirstOrDefault();
                if (rows == null)
                    return;

                // The message names the record kind found: isclient 1 selects the customer-record
                // label and any other value the supplier label. A deleted row adds the
                // disabled-record phrase, so isclient 2 with deleted true reports a disabled
                // supplier record.
                string usertype = Convert.ToInt32(rows.isclient) == 1 ? "客户档案" : "供货商档案";
                string flagdelete = rows.deleted ? "在【已停用】的" : "";
                string errMsg = $"往来单位编号,名称不能重复！{flagdelete}【{usertype}】信息中被使用";

                throw new BtypeResultException("CheckUserCodeIsRepeat", errMsg);
            }
        }

        /// <summary>
        /// Same rule as CheckFullNameIsRepeat, except the record's own BID is excluded. The SQL
        /// already filters on fullname, so the Equals check only matters when the database
        /// comparison matched text that differs from the argument under ordinal comparison, such as
        /// by case.
        /// </summary>
        internal void CheckFullNameIsRepeatAsModify(int id, string fullname)
        {
            using (IDbContext dbContext = dbContextFacotry.Create())
            {
                string sqlstr = @"SELECT TOP 1 typeid,isclient,deleted,fullname,usercode
                                        FROM [bas_btype]
                                        WHERE    bid<>@id  AND
                                                        fullname=@fullname";

                var sqlparam = new SqlDbParameters();
                sqlparam.Add("@id", id);
                sqlparam.Add("@fullname", fullname);

                var rows = dbContext.Query(sqlstr, sqlparam).FirstOrDefault();
                if (rows == null)
                    return;

                string rowFullName = rows.fullname;
                if (fullname.Equals(rowFullName))
                {
                    string errMsg = $"往来单位名称【{fullname}】重复！";
                    throw new BtypeResultException("FullNameRepeatConfirm", errMsg);
                }
            }
        }

        /// <summary>
        /// Reads the user-defined custom values of one record through the product repository's
        /// generic GetCustomValueDto, pointed at Bas_Btype_UserDefine and keyed on bid.
        /// </summary>
        public CustomValueEntity GetCustomValueDto(int id)
        {
            using (IDbContext dbContext = dbContextFacotry.Create())
            {
                IRepository<TB_Bas_Ptype> ptyperepository = new PtypeRepository(dbContext);
                var input = new CustomInputEntity
                {
                    Id = id,
                    Primarykey = "bid",
                    Table = "Bas_Btype_UserDefine"
                };
                return ptyperepository.GetCustomValueDto(input);
            }
        }

        /// <summary>
        /// Hands the whole batch to the repository in a single call and then refreshes the partial
        /// Btype cache. No transaction is opened here.
        /// </summary>
        public void BatchModify(BatchModifyEntity id)
        {

            using (IDbContext dbContext = dbContextFacotry.Create())
            {
                Bas_BTypeRepository btyperepository = new Bas_BTypeRepository(dbContext);

                btyperepository.BatchModify(id);


                BtypeBaseInfoSetting.RefreshPartCacheBaseInfoWrap();
            }

        }
        public bool Start(string typeID)
        {
            using (IDbContext dbContext = dbContextFacotry.Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@typeid", typeID);

                var rows = dbContext.SelectFirstRow("SELECT deleted,sonnum,usercode,typeid FROM Bas_Btype WHERE typeid=@typeid", parameters);
                if (rows == null)
                    throw new BtypeResultException("BTYPE_NOTEXISTS", "往来单位基本信息有误,请检查后重试！");


                var paramExec = new SqlDbParameters();
                paramExec.Add("@typeid", typeID);
                paramExec.Add("@dbname", "Bas_Btype");
                paramExec.Add("@deltype", 1);
                paramExec.Add("@ifdeleteson", 0);
                paramExec.Add("@OperatorID", SessionManager.EID);

                dbContext.ExecuteNonQueryProcedure("GP_DeleteBaseInfo", paramExec);
            }
            return true;
        }
        public bool Stop(string typeID)
        {
            using (IDbContext dbContext = dbContextFacotry.Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@typeid", typeID);

                var rows = dbContext.SelectFirstRow("SELECT deleted,sonnum,usercode,typeid FROM Bas_Btype WHERE typeid=@typeid", parameters);
                if (rows == null)
                    throw new BtypeResultException("BTYPE_NOTEXISTS", "往来单位基本信息有误,请检查后重试！");


                var paramExec = new SqlDbParameters();
                paramExec.Add("@TypeId", typeID);
                paramExec.Add("@dbname", "Bas_Btype");
                paramExec.Add("@deltype", 0);
                paramExec.Add("@ifdeleteson", 0);
                paramExec.Add("@OperatorID", SessionManager.EID);

                dbContext.ExecuteNonQueryProcedure("GP_DeleteBaseInfo", paramExec);
            }
            return true;
        }

        /// <summary>
        /// Deletes records one by one through Delete, each on its own context, so every successful
        /// deletion stays in place even if a later one fails. The IsDeleteson flag of the first
        /// entity decides the whole run: false rethrows the first failure, and true counts failures
        /// and continues. An empty list returns 0.
        /// </summary>
        public int BatchDelete(List<DeleteEntity> entites)
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
            {
                int Error = 0;
                foreach (DeleteEntity entity in entites)
                {
                    try
                    {
                        Delete(entity.Typeid);
                    }
                    catch (Exception e)
                    {
                        if (!entites.FirstOrDefault().IsDeleteson)
                        {
                            throw e;
                        }
                        else
                        {
                            Error++;
                            continue;
                        }
                    }
                }

                return Error;
            }
        }


        public bool Delete(string typeID)
        {
            using (IDbContext dbContext = dbContextFacotry.Create())
                try
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@typeid", typeID);

                    var rows = dbContext.SelectFirstRow("SELECT deleted,sonnum,usercode,typeid FROM Bas_Btype WHERE typeid=@typeid", parameters);
                    if (rows == null)
                        throw new BtypeResultException("BTYPE_NOTEXISTS", "往来单位基本信息有误,请检查后重试！");


                    var paramExec = new SqlDbParameters();
                    paramExec.Add("@typeid", typeID);
                    paramExec.Add("@dbname", "Bas_Btype");
                    paramExec.Add("@deltype", -1);
                    paramExec.Add("@ifdeleteson", 0);
                    paramExec.Add("@OperatorID", SessionManager.EID);

                    dbContext.ExecuteNonQueryProcedure("GP_DeleteBaseInfo", paramExec);
                }
                catch (Exception e)
                {
                    Logger.Log(LogLevel.Error, e.Message, e);
                    throw;
                }

            return true;
        }

        /// <summary>
        /// Loads one record through Web_QueryBtypeInfo with the BID and the current operator. An
        /// empty result throws a plain Exception rather than a BtypeResultException.
        /// </summary>
        public IHashObject GetBtypeInfo(int BID)
        {

            IHashObject hashobj = null;
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
            {
                var parmn = new SqlDbParameters();
                parmn.Add("@BID", BID);
                parmn.Add("@OperatorID", SessionManager.EID);
                hashobj = dbContext.SelectFirstRow("Web_QueryBtypeInfo", parmn, commandType: System.Data.CommandType.StoredProcedure);
            }

            if (hashobj == null)
            {
                throw new Exception("客户/供货商已被删除或不在管辖范围内!");
            }

            return hashobj;
        }

        /// <summary>
        /// 获取停用或启用的往来单位BID集合
        /// </summary>
        /// <param name="TypeId"></param>
        /// <param name="IsStart">1是启用，0是失效</param>
        /// <returns></returns>
        public System.Data.DataTable GetStopOrStartBaseIds(string TypeId, int IsStart)
        {
            // Passes IsStart through as @deltype together with the TypeId and the current
            // operator, and returns the procedure's result set as a DataTable.
            using (IDbContext dbContext = dbContextFacotry.Create())
            {
                var tbName = "Bas_Btype";//默认往来单位
                var parameterSpec = new SqlDbParameters();
                parameterSpec.Add("@typeid", TypeId);
                parameterSpec.Add("@dbname", tbName);
                parameterSpec.Add("@deltype", IsStart);
                parameterSpec.Add("@OperatorID", SessionManager.EID);
                return dbContext.QueryDataTable("GP_GetSatrtOrStopBaseInfoIds", parameterSpec, dbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
            }
        }
    }
}
