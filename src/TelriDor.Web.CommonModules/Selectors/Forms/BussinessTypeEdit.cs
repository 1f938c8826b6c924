/*
 * Loads one business-type record for an edit form, or blank defaults for a new one, into the page
 * context, and saves the form back through a stored procedure. Initialize reads the page
 * parameters. A positive ID switches it to edit mode and calls GetBusinessTypeInfo, which fills
 * the same context keys that the new-record branch sets to defaults. Save is a web method that
 * sends a BusinessTypeEditDto to the procedure and returns its result, logging and rethrowing any
 * failure.
 */
using System;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;
using Galbenia.Web.UI;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using TelriDor;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.CommonModules.PageParam.Selectors;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// Page controller whose context keys (id, type, fullname, aid, afullname, acid, acfullname,
    /// issys) feed the edit form.
    /// </summary>
    public class BussinessTypeEdit : ParamsPagerController<BusinessTypeEditPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            base.Context["billtype"] = base.pageParams.BillType;
            base.Context["finance"]= UserConfigSetting.Finance;
            base.Context["accountlimit"] = LimitSetting.LIMIT_ALLOWACCOUNT_VIEW;
            // Only IDs above zero count as existing records. Zero or a negative ID falls to the
            // new-record defaults, with id forced to 0.
            if (base.pageParams.ID>0)
            {
                base.Context["id"] = base.pageParams.ID;
                base.Context["type"] = "修改";
                this.GetBusinessTypeInfo(base.pageParams.ID, base.pageParams.BillType);
            }
            else
            {
                base.Context["id"] = 0;
                base.Context["issys"] = true ;
                base.Context["fullname"] = "";
                base.Context["aid"] = "";
                base.Context["afullname"] = "";
                base.Context["acid"] = "";
                base.Context["acfullname"] = "";
                base.Context["type"] = "新增";
            }
        }

        /// <summary>
        /// Selects the record by both ID and BillType. The linked item and account are left-joined,
        /// so their names come back empty instead of dropping the row when AID or acid has no
        /// match.
        /// </summary>
        private void GetBusinessTypeInfo(int ID, int BillType)
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
            {
                string sql = @"SELECT A.ID,A.BillType,A.FullName,A.AID,B.UserCode,B.FullName AS AFullName,A.IsSys ,ab.id as acid,ab.fullname as acfullname
                    FROM Sys_BusinessType A
                    LEFT JOIN dbo.Ac_Items B ON B.AId=A.AID
                    left join Ac_Bas_Account ab on a.acid=ab.id
                     WHERE  A.ID = @ID AND A.BillType = @BillType";
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@ID", ID);
                param.Add("@BillType",BillType );
                var dr = db.ExecuteFirstRowSQL(sql,param);
                base.Context["fullname"] = dr["fullname"];
                base.Context["aid"] = dr["aid"];
                base.Context["afullname"] = dr["afullname"];
                base.Context["acid"] = dr["acid"];
                base.Context["acfullname"] = dr["acfullname"];
                // ToLower makes the match case-insensitive. A stored True sets issys to false, and
                // any other value sets it to true, the same as the default used for new records.
                base.Context["issys"] = "true"== dr["issys"].ToString().ToLower() ? false: true ;
            }
        }

        /// <summary>
        /// All five DTO fields are passed as parameters, and the procedure's integer return value
        /// goes straight back to the caller. Exceptions are logged by message and then rethrown.
        /// </summary>
        [WebMethod()]
        public int Save(BusinessTypeEditDto dto)
        {
            int result = 0;
            try {
                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create()) {
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@ID", dto.ID);
                    param.Add("@FullName", dto.FullName);
                    param.Add("@AID", dto.AID);
                    param.Add("@acid", dto.ACID);
                    param.Add("@BillType", dto.BillType);
                    result = db.ExecuteReturnValueProcedure("GP_BusinessTypeSaveOrUpdate", param);
                }
            return result;
            } catch (Exception ex) {
                this.Logger.Error(ex.Message);
                throw ex;
            }
        }

        public ILogger Logger { get; set; } = IocInstance.Resolve<ILogger>(string.Empty);

        public class BusinessTypeEditDto
        {
            public int ID { get; set; }
            public string FullName { get; set; }
            public int AID { get; set; }
            public int ACID { get; set; }
            public int BillType { get; set; }
        }
    }
}
