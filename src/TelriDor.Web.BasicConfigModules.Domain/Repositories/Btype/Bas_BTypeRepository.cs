/*
 * Reads and writes the bas_btype table and a few tables tied to it, all through the IDbContext
 * held by the base class. Reads return at most one row, by typeid or by bid. Insert, Update, the
 * child-count bump, the billing-record reset and SaveFiles pass dbContext.Transaction, so they
 * join any transaction the caller opened on that context. BatchModify hands a whole set of fields
 * to one stored procedure. DenominateDIDMethod opens its own context from the factory, so its
 * update runs outside that transaction.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Domain.Model.Btype;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ptype;
using System;
using System.Linq;
using System.Web;

namespace TelriDor.Web.BasicConfigModules.Domain.Repositories.Btype
{
    public class Bas_BTypeRepository : BaseRepository<TB_Bas_BType_Entity>
    {

        public Bas_BTypeRepository(TelriDor.DbConnection.IDbContext db) : base(db)
        {

        }

        /// <summary>
        /// 查询单位信息
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        public TB_Bas_BType_Entity QueryRowData(string typeid)
        {
            // TOP 1 keeps the result to a single row even if several rows share a typeid.
            // dataversion is converted to BIGINT and aliased under its own name, so it still maps
            // by name onto the entity.
            string strSql = @"SELECT TOP 1  [bid]
                                                              ,[typeid]
                                                              ,[parid]
                                                              ,[level]
                                                              ,[soncount]
                                                              ,[sonnum]
                                                              ,[usercode]
                                                              ,[fullname]
                                                              ,[name]
                                                              ,[deleted]
                                                              ,[isclient]
                                                              ,[salediscount]
                                                              ,[buydiscount]
                                                              ,[pycode]
                                                              ,[cid]
                                                              ,[pricetrackenable]
                                                              ,[eid]
                                                              ,[salepricetype]
                                                              ,[buypricetype]
                                                              ,[cannotmodifyprice]
                                                              ,[denominatedid]
                                                              ,[iscarrier]
                                                              ,[withpic]
                                                            ,Convert (BIGINT,[dataversion])  as  dataversion
                                FROM bas_btype WHERE typeId=@typeid  ";
            SqlDbParameters para = new SqlDbParameters();
            para.Add("@typeid", typeid);

            // FirstOrDefault gives the type's default, null for a class, when no row matches, so
            // callers must check the result.
            return dbContext.Query<TB_Bas_BType_Entity>(strSql, para).FirstOrDefault();
        }

        /// <summary>
        /// 批量修改单位信息
        /// </summary>
        /// <returns></returns>
        public void BatchModify(BatchModifyEntity batchModifyEntity)
        {
            // 组合变量字符串
            SqlDbParameters sqlParameter = new SqlDbParameters
            {
                { "@FieldName", batchModifyEntity.FieldName },
                { "@FieldValue", batchModifyEntity.FieldValue },
                { "@FieldText", batchModifyEntity.FieldText },
                { "@FieldValue1", batchModifyEntity.FieldValue1 },
                { "@FieldText1", batchModifyEntity.FieldText1 },
                { "@FieldValue2", batchModifyEntity.FieldValue2 },
                { "@FieldText2", batchModifyEntity.FieldText2 },
                { "@IsPrefix",batchModifyEntity.IsPrefix },
                { "@Mode", batchModifyEntity.Mode },
                { "@MagEType", SessionManager.EID },
                { "@UserCode", batchModifyEntity.UserCode.AsEmptyIfNull() },
                { "@FullName", batchModifyEntity.FullName.AsEmptyIfNull() },
                { "@Parentname", batchModifyEntity.ParentName.AsEmptyIfNull() },
                { "@Tel1", batchModifyEntity.Tel1.AsEmptyIfNull() },
                { "@Tel2", batchModifyEntity.Tel2.AsEmptyIfNull() },
                { "@Tel3", batchModifyEntity.Tel3.AsEmptyIfNull() },
                { "@ParID", batchModifyEntity.ParId.AsEmptyIfNull() },
                { "@StartDate", batchModifyEntity.StartDate.AsEmptyIfNull() },
                { "@EndDate", batchModifyEntity.EndDate.AsEmptyIfNull() },
                { "@strModi", batchModifyEntity.strModi.AsEmptyIfNull() },
                { "@companyids", batchModifyEntity.CompanyIds },
                { "@addr", batchModifyEntity.Addr },
                { "@linkname", batchModifyEntity.LinkName },
                { "@linkcall", batchModifyEntity.LinkCall },
                { "@linkaddr", batchModifyEntity.LinkAddr },
                { "@linktel", batchModifyEntity.LinkTel },
                { "@linkmobil", batchModifyEntity.LinkMobil },
                { "@etypeids", batchModifyEntity.Etypeids },
                { "@arids", batchModifyEntity.Arids }
            };
            try
            {
                // All the modify rules live in the stored procedure GP_BtypeBatchRevise. @MagEType
                // is taken from SessionManager.EID rather than from the entity, so it depends on
                // the current session. The call joins the context's current transaction and passes
                // null for the command timeout.
                this.dbContext.Execute("GP_BtypeBatchRevise", sqlParameter, this.dbContext.Transaction,null,System.Data.CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 查询单行记录
        /// </summary>
        /// <param name="bid">bid</param>
        /// <returns>查询结果</returns>
        public TB_Bas_BType_Entity QueryRowData(int bid)
        {
            // Same column list as the typeid overload, but keyed by bid. Both must stay in step
            // with the entity's properties.
            string strSql = @"SELECT TOP 1  [bid]
                                                              ,[typeid]
                                                              ,[parid]
                                                              ,[level]
                                                              ,[soncount]
                                                              ,[sonnum]
                                                              ,[usercode]
                                                              ,[fullname]
                                                              ,[name]
                                                              ,[deleted]
                                                              ,[isclient]
                                                              ,[salediscount]
                                                              ,[buydiscount]
                                                              ,[pycode]
                                                              ,[cid]
                                                              ,[pricetrackenable]
                                                              ,[eid]
                                                              ,[salepricetype]
                                                              ,[buypricetype]
                                                              ,[cannotmodifyprice]
                                                              ,[denominatedid]
                                                              ,[iscarrier]
                                                              ,[withpic]
                                                            ,Convert (BIGINT,[dataversion])  as  dataversion
                                FROM bas_btype WHERE bid=@bid ";
            SqlDbParameters para = new SqlDbParameters();
            para.Add("@bid", bid);
            // Returns the type's default when no row has this bid.
            return dbContext.Query<TB_Bas_BType_Entity>(strSql, para).FirstOrDefault();
        }

        public int Update(TB_Bas_BType_Entity entity, IDbContext db)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Passing the context's transaction makes the insert commit or roll back together with the
        /// other work done on the same context.
        /// </summary>
        public override int Insert(TB_Bas_BType_Entity entity)
        {
            return dbContext.Insert<TB_Bas_BType_Entity>(entity, this.dbContext.Transaction);
        }

        public override bool Update(TB_Bas_BType_Entity entity)
        {
            // The result is the bool that dbContext.Update reports for this entity.
            return dbContext.Update<TB_Bas_BType_Entity>(entity, this.dbContext.Transaction);
        }

        public bool UpdateSonnumAndSonCount(int id)
        {
            // Increments both counters on the row whose bid is id, usually after a child row is
            // added. For example, sonnum 2 and soncount 2 become 3 and 3. The method returns true
            // only if a row with that bid existed.
            string strSql = @"	 update [Bas_BType]
                                         SET sonnum = sonnum+ 1, soncount =soncount + 1
                                         WHERE bid = @id";
            SqlDbParameters parm = new SqlDbParameters();
            parm.Add("@id", id);
            return dbContext.Execute(strSql, parm, this.dbContext.Transaction) > 0;
        }

        /// <summary>
        /// 更新生单  科目编码 为 0 ; 
        /// </summary>
        public void UpdateGenBillRecord()
        {
            // Sets BID to 0 in every Bill_GenBillRecord row that points at a Bas_BType row with
            // sonnum greater than 0. The subquery is evaluated against the current table state, so
            // it should run after any sonnum changes in the same transaction.
            string sql1 = @"	 update Bill_GenBillRecord set BID = 0 where BID  in (select BID from Bas_BType WHERE sonnum >0 ) ";

            dbContext.Execute( sql1, null,this.dbContext.Transaction);
        }


        /// <summary>
        /// 保存文件
        /// </summary>
        /// <param name="guid">关联附件表的FileGuid</param>
        /// <param name="bid">供应商bid</param>
        public void SaveFiles(string guid, int bid)
        {//关联附件的bid
            // The order matters. The first two statements link attachment rows (by baseguid) and
            // their log rows (by fileguid) to bid. The third then recomputes withfile from
            // Bas_AttachFiles.baseid, so it only sees the newly linked files because it runs after
            // the first update.
            dbContext.Execute("UPDATE Bas_AttachFiles SET baseid=@bid WHERE baseguid=@guid", new { bid, guid },this.dbContext.Transaction);
            //附件参照操作记录
            dbContext.Execute("UPDATE Bas_AttachFiles_LOG SET baseid=@bid WHERE fileguid=@guid", new { bid, guid },this.dbContext.Transaction);
            //更新BType是否关联附件
            dbContext.Execute("update Bas_BType Set withfile=isnull((select top 1 1 from Bas_AttachFiles where baseid=Bas_BType.bid and basetype=7),0) where bid=@bid", new { bid },this.dbContext.Transaction);
        }

        public void DenominateDIDMethod(int BID)
        {
            // The same @id fills both places, so DenominateDID becomes the row's own bid. For
            // example, bid 42 gets DenominateDID 42.
            string strSql = "update Bas_BType SET DenominateDID = @id WHERE bid = @id";
            // A new context is created from the factory resolved through IocInstance and disposed
            // by the using block. This update does not join dbContext.Transaction and is not
            // rolled back with it.
            using (IDbContext context = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters parm = new SqlDbParameters();
                parm.Add("@id", BID);
                context.Execute(strSql, parm);
            }
        }
    }
}
