using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System;
using System.Web;

namespace TelriDor.Web.BillPublicService.AttachFiles
{
    public class BillAttachFilesManager : IBillAttachFilesManager
    {
        private ITelriDorSession session;

        public BillAttachFilesManager(ITelriDorSession session)
        {
            this.session = session;
        }

        /// <summary>
        /// Links uploaded attachments, identified by their GUID, to the saved bill number within
        /// the caller's transaction. It does nothing if the entity or context is null or no GUID is
        /// given.
        /// </summary>
        public void SaveAnnex(DomainEntityContext<SaveAnnexEntity> context)
        {
            if (context.Entity == null || context.dbContext == null) return;
            var dbContext = context.dbContext;
            var entity = context.Entity;

            if (StringExtensions.IsNullOrWhiteSpace(entity.Annexids)) return;

            // Attachments are matched on the current user's EID as well, so files uploaded by
            // other users are not relinked. The log table is matched only on the GUID.
            string sql = @"UPDATE Bill_AttachFiles SET BillNumberId=@BillNumberId WHERE BillGuid =@BillGuid AND EID =@EID  AND BillType =@BillType 
                         UPDATE Bill_AttachFiles_Log SET BillNumberId = @BillNumberId WHERE FileGUID =@BillGuid";
            SqlDbParameters dbParameters = new SqlDbParameters();
            dbParameters.Add("@BillType", entity.BillType);
            dbParameters.Add("@BillNumberId", entity.BillNumberID);
            dbParameters.Add("@BillGuid", entity.Annexids);
            dbParameters.Add("@EID", session.UserId);
            dbContext.Execute(sql, dbParameters, dbContext.Transaction);

            // This must run after the relink so the WithFile flag reflects the attachments just
            // assigned.
            this.UpdateTableFile(entity.BillType, entity.BillNumberID, dbContext);
        }

        /// <summary>
        /// Sets WithFile on the bill's index table to 1 if any attachment row exists for the bill,
        /// and to 0 otherwise.
        /// </summary>
        private void UpdateTableFile(int billtype, long billnumberid, IDbContext dbContext)
        {
            // The table name comes from the bill type and cannot be a SQL parameter, so it is
            // formatted into the statement text.
            var table = Web.Models.BillTypeOfTable.GetIndexTable((BillType)billtype);

            string sql = string.Format(@"IF EXISTS(SELECT 1 FROM Bill_AttachFiles WHERE BillType = @BillType and BillNumberId =@BillNumberId)
                        begin
                            UPDATE {0} set WithFile = 1 where BillType = @BillType and BillNumberId =@BillNumberId;
                        end
                        else
                        begin
                            UPDATE {1} set WithFile = 0 where BillType = @BillType and BillNumberId =@BillNumberId;
                        end", table, table);
            SqlDbParameters dbParameters = new SqlDbParameters();
            dbParameters.Add("@BillType", billtype);
            dbParameters.Add("@BillNumberId", billnumberid);

            dbContext.Execute(sql, dbParameters, dbContext.Transaction);
        }
    }

    [Serializable]
    public class SaveAnnexEntity : IEntity
    {
        public long BillNumberID { get; set; }

        public int BillType { get; set; }

        /// <summary>
        /// 附件ID
        /// </summary>
        public string Annexids { get; set; }

    }
}
