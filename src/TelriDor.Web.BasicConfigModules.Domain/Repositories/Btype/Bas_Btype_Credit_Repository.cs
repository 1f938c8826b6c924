/*
 * Keeps per-sid credit values for a btype in Bas_btype_credit and clears links to a btype held in
 * Bas_PType. Every statement runs on the shared context inside its current transaction. Each bool
 * result is true when the executed statement reported at least one affected row.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.Model.Btype;
using System.Web;

namespace TelriDor.Web.BasicConfigModules.Domain.Repositories.Btype
{
    public class Bas_Btype_Credit_Repository : BaseRepository<TB_Bas_Btype_Credit_Entity>
    {
        public Bas_Btype_Credit_Repository(IDbContext db):base(db)
        {
        }

        public override int Insert(TB_Bas_Btype_Credit_Entity entity)
        {
            return dbContext.Insert<TB_Bas_Btype_Credit_Entity>(entity,this.dbContext.Transaction);
        }

        public override bool Update(TB_Bas_Btype_Credit_Entity entity)
        {
            return dbContext.Update<TB_Bas_Btype_Credit_Entity>(entity, this.dbContext.Transaction);
        }

        internal bool DefaultStype_Credit(TB_Bas_Btype_Credit_Entity entity)
        {
            // Works as an upsert keyed on the pair (sid, bid). If that pair exists, only Credit is
            // updated; otherwise a new row is inserted. For example, sid 3 and bid 10 with credit
            // 500 update the existing row, and a new pair adds one.
            string strSql = $@"
                                    IF EXISTS(SELECT 1 FROM Bas_btype_credit WHERE sid=@sid AND bid=@bid)
			                                    update Bas_btype_credit SET Credit=@credit WHERE  sid=@sid AND bid=@bid
		                                    else 
			                                    INSERT INTo Bas_btype_credit(bid,SID,Credit) values(@bid,@sid,@Credit)";

            SqlDbParameters parm = new SqlDbParameters();
            parm.Add("@bid", entity.BID);
            parm.Add("@credit", entity.Credit);
            parm.Add("@sid", entity.SID);
            return dbContext.Execute(strSql, parm,this.dbContext.Transaction) > 0;
        }

        /// <summary>
        /// Here id is treated as a BID. Every credit row for that BID is removed, across all sids,
        /// not a single row by its own key.
        /// </summary>
        public override bool Delete(int id)
        {
            // When no row has that BID, the guarded DELETE does not run, so the method returns
            // false.
            string strSql = $@"	
                        IF EXISTS(SELECT  BID  FROM Bas_btype_credit WHERE BID=@id) 	
                    BEGIN
                                Delete FROM Bas_btype_credit   WHERE  BID= @id
                     END";

            SqlDbParameters parm = new SqlDbParameters();
            parm.Add("@id", id);


            return dbContext.Execute(strSql, parm,this.dbContext.Transaction) > 0;
        }

        internal bool UpdatePtypeWorkBID(int BID)
        {
            // Resets WorkBID to 0 on every product that points at this BID, so no product keeps a
            // reference to it. Returns false when no product referenced it.
            string strSql = $@"IF EXISTS (SELECT TOP 1 1 FROM Bas_PType WHERE WorkBID=@BID)
                            BEGIN
	                            UPDATE Bas_PType SET WorkBID=0 WHERE WorkBID=@BID
                            END";

            SqlDbParameters parm = new SqlDbParameters();
            parm.Add("@BID", BID);

            return dbContext.Execute(strSql, parm,this.dbContext.Transaction) > 0;
        }


    }


}
