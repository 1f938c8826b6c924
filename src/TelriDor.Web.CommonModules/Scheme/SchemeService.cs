/*
 * Exposes the query-plan operations as web methods. The add, delete and detail methods first
 * require ReportName and replace the DTO's EID with the session EID, then call
 * SchemeForReportService. After an add or delete, the refreshed plan list is put into DataBind
 * whatever the outcome, so the client receives the list with every result. GetQuerySchemeBaseInfo
 * normalizes a field name and passes it with the value to a stored procedure.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.CommonModules.Scheme
{
    public class SchemeService : WebService
    {
        [WebMethod(ReadOnlySession = true)]
        public SchemeResult AddScheme(SchemeDto dto)
        {
            if (dto.ReportName.IsNullOrWhiteSpace())
            {
                throw new PromptException("查询方案的名称为必填");
            }
            dto.EID = SessionManager.EID;
            SchemeResult result = SchemeForReportService.AddScheme(dto);
            // GetQueryScheme runs after the add has committed or rolled back, so the list reflects
            // the stored state.
            result.DataBind = SchemeForReportService.GetQueryScheme(dto);
            return result;
        }
        [WebMethod(ReadOnlySession = true)]
        public SchemeResult DelScheme(SchemeDto dto)
        {
            if (dto.ReportName.IsNullOrWhiteSpace())
            {
                throw new PromptException("查询方案的名称为必填");
            }
            dto.EID = SessionManager.EID;
            SchemeResult result = SchemeForReportService.DelScheme(dto);
            result.DataBind = SchemeForReportService.GetQueryScheme(dto);
            return result;
        }
        [WebMethod(ReadOnlySession = true)]
        public SchemeResult GetQuerySchemeDetails(SchemeDto dto)
        {
            if (dto.ReportName.IsNullOrWhiteSpace())
            {
                throw new PromptException("查询方案的名称为必填");
            }
            SchemeResult result = new SchemeResult();
            dto.EID = SessionManager.EID;
            var details = SchemeForReportService.GetQuerySchemeDetail(dto);
            // An empty detail hash returns NO_COUNT with no DataBind, which lets the client tell
            // that no saved plan exists from a loaded one.
            if (details.Count <= 0)
            {
                result.Code = "NO_COUNT";
                return result;
            }
            result.DataBind = details;
            result.Code = "SUCCESS";
            return result;
        }
        [WebMethod(ReadOnlySession = true)]
        public List<string> GetQuerySchemeBaseInfo(SchemeDto dto)
        {
            List<string> queryList = new List<string>();
            // Only fields listed in the comma-separated BaseInfoType are looked up; any other
            // field returns null rather than an empty list.
            if (System.Array.IndexOf(dto.BaseInfoType.Split(','), dto.DataField) > -1)
            {
                string value = dto.Value;
                // A value starting with 0 maps the field to its type-id name, e.g. kinid becomes
                // ktypeid. Any other value, including an empty one, maps to the short id name,
                // e.g. ktypeid becomes kid.
                if (value.Length > 0 && value.Substring(0, 1) == "0")
                {
                    if (dto.DataField == "pid" || dto.DataField == "ptypeid")
                    {
                        dto.DataField = "ptypeid";
                    }
                    if (dto.DataField == "bid" || dto.DataField == "dealbid")
                    {
                        dto.DataField = "btypeid";
                    }
                    if (dto.DataField == "eid")
                    {
                        dto.DataField = "etypeid";
                    }
                    if (dto.DataField == "kid" || dto.DataField == "kinid" || dto.DataField == "koutid")
                    {
                        dto.DataField = "ktypeid";
                    }
                    if (dto.DataField == "aid")
                    {
                        dto.DataField = "atypeid";
                    }
                    if (dto.DataField == "did")
                    {
                        dto.DataField = "dtypeid";
                    }
                    if (dto.DataField == "brandid")
                    {
                        dto.DataField = "brandtypeid";
                    }

                    if (dto.DataField == "pqid" || dto.DataField == "qcitemid")
                    {
                        dto.DataField = "qcitemid";
                    }
                }
                else
                {
                    // These checks run in sequence on the updated name, so once a field is mapped
                    // the later conditions no longer match it.
                    if (dto.DataField == "pid" || dto.DataField == "ptypeid")
                    {
                        dto.DataField = "pid";
                    }
                    if (dto.DataField == "bid" || dto.DataField == "dealbid" || dto.DataField == "btypeid")
                    {
                        dto.DataField = "bid";
                    }
                    if (dto.DataField == "eid" || dto.DataField == "etypeid" || dto.DataField == "buyhander"|| dto.DataField == "audit")
                    {
                        dto.DataField = "eid";
                    }
                    if (dto.DataField == "kid" || dto.DataField == "kinid" || dto.DataField == "koutid" || dto.DataField == "ktypeid")
                    {
                        dto.DataField = "kid";
                    }
                    if (dto.DataField == "aid" || dto.DataField == "atypeid" || dto.DataField == "feeaid")
                    {
                        dto.DataField = "aid";
                    }
                    if (dto.DataField == "did" || dto.DataField == "dtypeid")
                    {
                        dto.DataField = "did";
                    }
                    if (dto.DataField == "brandid" || dto.DataField == "brandtypeid")
                    {
                        dto.DataField = "brandid";
                    }

                    if (dto.DataField == "pqid" || dto.DataField == "qcitemid")
                    {
                        dto.DataField = "qcitemid";
                    }
                }
                var db1 = new SqlDbParameters();
                // The field name is lowercased before it reaches the stored procedure, so an
                // unmapped name such as Etypeid arrives as etypeid.
                db1.Add("@DataField", dto.DataField.ToLower());
                db1.Add("@Value", dto.Value);
                using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    queryList = dbcontext.Query<string>("Web_GetQuerySchemeBaseInfo", db1, null, true, null, CommandType.StoredProcedure).ToList();
                }
            }
            else
            {
                return null;
            }
            return queryList;
        }
    }
}
