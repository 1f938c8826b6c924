/*
 * Links a bill's attachment records to its bill number and then flags the bill's index row as
 * having files or not. SaveAnnex collects the bill-level attachment GUID plus the GUID of every
 * detail row, drops blanks and duplicates, and for each GUID writes the bill number into both the
 * attachment table and its log, all inside the caller's transaction. UpdateTableFile then sets
 * WithFile on the table mapped from the bill type, depending on whether any attachment row now
 * carries this bill type and number.
 */
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace TelriDor.Web.BillPublicService.AttachFiles
{
    public class BillAttachFilesManager : IBillAttachFilesManager
    {
        /// <summary>
        /// Supplies UserId, which is used as the EID filter, so only the current user's attachment
        /// rows get linked.
        /// </summary>
        private ITelriDorSession session;

        public BillAttachFilesManager(ITelriDorSession session)
        {
            this.session = session;
        }

        public void SaveAnnex(DomainEntityContext<SaveAnnexEntity> context)
        {
            // A missing entity or db context makes the call a no-op, and the WithFile flag is left
            // untouched too.
            if (context.Entity == null || context.dbContext == null) return;
            var dbContext = context.dbContext;
            var entity = context.Entity;

            // The bill's own files (Annexids) and each row's (FileList, the header's among them)
            var guids = new List<string> { entity.Annexids };
            if (entity.FileList != null) guids.AddRange(entity.FileList.Select(a => a.BillGuid));
            // Example: Annexids "a" and FileList GUIDs "a", "" and "b" reduce to ["a", "b"],
            // giving two update rounds.
            guids = guids.Where(a => !StringExtensions.IsNullOrWhiteSpace(a)).Distinct().ToList();
            // Returning here also skips UpdateTableFile, so WithFile keeps its previous value when
            // no GUID is given.
            if (guids.Count == 0) return;

            // Two statements run in one batch: the attachment table is filtered by GUID, user and
            // bill type, while the log is filtered by file GUID alone.
            string sql = @"UPDATE Bill_AttachFiles SET BillNumberId=@BillNumberId WHERE BillGuid =@BillGuid AND EID =@EID  AND BillType =@BillType 
                         UPDATE Bill_AttachFiles_Log SET BillNumberId = @BillNumberId WHERE FileGUID =@BillGuid";
            foreach (var guid in guids)
            {
                SqlDbParameters dbParameters = new SqlDbParameters();
                dbParameters.Add("@BillType", entity.BillType);
                dbParameters.Add("@BillNumberId", entity.BillNumberID);
                dbParameters.Add("@BillGuid", guid);
                dbParameters.Add("@EID", session.UserId);
                // Runs on the caller's transaction, so a rollback by the caller also undoes these
                // links.
                dbContext.Execute(sql, dbParameters, dbContext.Transaction);
            }

            this.UpdateTableFile(entity.BillType, entity.BillNumberID, dbContext);
        }

        private void UpdateTableFile(int billtype, long billnumberid, IDbContext dbContext)
        {
            // The table name cannot be a SQL parameter, so it is placed into the text with
            // string.Format.
            var table = Web.Models.BillTypeOfTable.GetIndexTable((BillType)billtype);

            // WithFile becomes 1 when at least one attachment row exists for this bill type and
            // number, from any user, and 0 otherwise.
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

        /// <summary>
        /// 行附件: the files of each grid row (and of the header, ShowOrder -1), linked with the bill's
        /// </summary>
        public List<BillDetailFileInfoEntity> FileList { get; set; }

    }
}
