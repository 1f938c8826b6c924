/*
 * Lists SMS bill types as a pageable table and saves their template settings. Initialize puts the
 * pager source into the page context under "Templates", and its query reads SmsBillType on the
 * session connection. SaveConfig writes every posted row by id inside one transaction and reports
 * success as a bool.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using System.Collections.Generic;
using System.Data;
using TelriDor.Web.Core;

namespace TelriDor.Web.BasicConfigModules.SysManage.Sms
{
    public class SmsAutoSendConfig : DbPage
    {
        [System.Serializable]
        protected class SmsAutoSendConfigTemplatePagerSource : DbPagerDataSource
        {
            protected override DataTable DoQuery()
            {
                using (DbHelper db = this.CreateDbHelper(ConnectionUtils.GetSessionConnectionString, true))
                {
                    string sql = "SELECT * FROM SmsBillType ";
                    // S1/S3 versions hide bill types that belong to the provisional-estimate bill
                    // group.
                    if (VersionInfo.IsS1OrS3Version())
                    {
                        // The filter uses a subquery on BillName, so it matches by the group's
                        // name, not a fixed list of codes.
                        sql += " WHERE SMSBillType NOT IN(SELECT Billtype FROM BillName WHERE BillNames='暂估类')";
                    }
                    return db.ExecuteSQL(sql);
                }
            }
        }


        public override void Initialize()
        {
            base.Initialize();
            Context["Templates"] = new SmsAutoSendConfigTemplatePagerSource();
        }

        [WebMethodAttribute()]
        public bool SaveConfig(List<TemplateSendConfig> configs)
        {
            var sql = @"update SMSBillType set smstemplatecode=@smstemplatecode,smstemplatename=@smstemplatename,smstemplatecontent=@smstemplatecontent,smsbeizhu=@smsbeizhu,flag=@flag,selected=@selected,templateid=@templateid where id=@id";
           
            try
            {
                // All rows share one transaction, so if any update throws, none of the rows stay
                // changed.
                DbHelper.BeginTransaction();
                foreach (var c in configs)
                {
                    // Parameters are added again for each row before each execute, so every update
                    // uses that row's values.
                    DbHelper.AddParameter("@id", c.Id);
                    DbHelper.AddParameter("@smstemplatecode", c.SmsTemplateCode);
                    DbHelper.AddParameter("@smstemplatename", c.SmsTemplateName);
                    DbHelper.AddParameter("@smstemplatecontent", c.SmsTemplateContent);
                    // A null remark is stored as an empty string.
                    DbHelper.AddParameter("@smsbeizhu", c.SmsBeizhu == null ? string.Empty : c.SmsBeizhu);
                    DbHelper.AddParameter("@flag", c.Flag);
                    DbHelper.AddParameter("@selected", c.Selected);
                    DbHelper.AddParameter("@templateid", c.TemplateId);

                    // The affected-row count is not checked, so an id with no matching row is
                    // skipped silently and still counts as success.
                    DbHelper.ExecuteNonQuerySQL(sql);
                }
                // An empty list reaches this point without running any update and returns true.
                DbHelper.CommitTransaction();
            }
            catch
            {
                // The check covers a throw from BeginTransaction itself, where there is nothing to
                // roll back.
                if (DbHelper.HasBegunTransaction) DbHelper.RollbackTransaction();
                // The exception is dropped, so the caller sees only false.
                return false;
            }

            return true;
        }
    }
}
