/*
 * Hooks into the report printer. AddMasterFields adds company header values to each report's
 * master fields, reading the bas_BType row whose TypeID is '00000' together with its joined assist
 * data. Init(ReportConfig) points the printer download at a configured path. The session-based
 * Init and SetReportParams leave their arguments unchanged.
 */
using Galbenia.Configuration;
using System.Text;

using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Printer;
using System.Web;
using System.Web.SessionState;
using TelriDor.DbConnection;
using JalviTec.ORM;

namespace TelriDor.Web.GalbeniaProvider
{
    public class ReportProvider : IReportInit ,IReportConfigInit
    {
        public void AddMasterFields(IHashObject fields)
        {

            // Any failure is swallowed. If the query throws, no fields are set; if an assignment
            // throws, the fields set before it remain.
            try
            {
                IHashObject companyInfo = new HashObject();

                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    string sqlCompany = @"
                                    SELECT TOP 1
                                    b.fullname
                                    ,b.usercode
                                    ,bs.telandaddress
                                    ,bs.tel1
                                    ,bs.postcode
                                    ,bs.taxnumber
                                    ,bs.bank
                                    ,bs.bankandacount
                                    ,bs.comment
                                    ,b.name as bname
                                    FROM bas_BType  b
                                    LEFT JOIN  bas_Btype_Assist bs  ON b.BID=bs.BID  WHERE b.TypeID = '00000'";

                    // When no company row exists, an empty HashObject is used, so every field
                    // below gets its "" default.
                    companyInfo = db.SelectFirstRow(sqlCompany) ?? new HashObject();
                }

                // The dictionary keys are the field names that report templates refer to, and each
                // one maps to one column of the company query.
                fields["公司全名"] = companyInfo.GetValue<string>("fullname", "");
                fields["公司编号"] = companyInfo.GetValue<string>("usercode", "");
                fields["联系人"] = companyInfo.GetValue<string>("bname", "");
                fields["地址"] = companyInfo.GetValue<string>("telandaddress", "");
                fields["电话"] = companyInfo.GetValue<string>("tel1", "");
                fields["邮编"] = companyInfo.GetValue<string>("postcode", "");

                fields["税号"] = companyInfo.GetValue<string>("taxnumber", "");
                fields["开户银行"] = companyInfo.GetValue<string>("bank", "");
                fields["公司账号"] = companyInfo.GetValue<string>("bankandacount", "");
                fields["公司备注"] = companyInfo.GetValue<string>("comment", "");
            }
            catch
            {
            }
        }

        public void Init(ReportConfig config)
        {
            // Falls back to setup/JalviTecPrint.exe when the Grasp.Print.DirPath setting is absent.
            config.DownloadUrl = AppSettings.GetString("Grasp.Print.DirPath", "setup/JalviTecPrint.exe");
        }

        /// <summary>
        /// Leaves the configuration unchanged for this overload; only the session-free Init sets
        /// the download URL.
        /// </summary>
        public void Init(HttpSessionState session, ReportConfig config)
        {
        }

        public void SetReportParams(ReportParams reportParams)
        {
        }
    }
}
