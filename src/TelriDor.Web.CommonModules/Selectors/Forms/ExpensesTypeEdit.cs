/*
 * Backs the add and edit dialog for one Sys_ExpensesType record. Initialize picks the type options
 * by bill type. When the page gets a positive ID, it loads the stored row through
 * GetBusinessTypeInfo to fill Context; otherwise it fills Context with blank defaults for a new
 * record. Save takes an ExpensesTypeEditDto from the page, hands its values to the
 * GP_ExpensesTypeSaveOrUpdate procedure and returns that procedure's return value. Reading and
 * saving each open their own db context from the IoC factory.
 */
using System;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.FrameWorks;
using TelriDor;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class ExpensesTypeEdit : ParamsPagerController<ExpensesTypeEditPageParams>
    {
        public ILogger Logger { get; set; } = IocInstance.Resolve<ILogger>("");

        public override void Initialize()
        {
            base.Initialize();
            Context["billtype"] = pageParams.BillType;
            Context["finance"] = UserConfigSetting.Finance;
            Context["accountlimit"] = LimitSetting.LIMIT_ALLOWACCOUNT_VIEW;
            // The options string holds comma-separated value=label pairs. Values run 1 to 4 in
            // this branch and 5 to 8 in the other, and GetBusinessTypeInfo turns a stored type
            // back into a zero-based index by subtracting 1 or 5.
            if (pageParams.BillType == (int)BillType.SELFMADE_SHAREFEEBILL_VCHTYPE) 
            {
                Context["listitems"] = "1=直接人工,2=辅助生产,3=制造费用,4=其他费用";
            }
            else
            {
                Context["listitems"] = "5=加工费,6=增值税,7=消费税,8=其他加工费";//“追加费用项目类型”选择项 增加 加工费
            }
            

            // Any ID above zero is treated as an existing record. Zero or a negative ID opens the
            // form in add mode with empty account fields and the first option selected.
            if (pageParams.ID > 0)
            {
                Context["id"] = pageParams.ID;
                Context["edittype"] = "修改";
                GetBusinessTypeInfo(pageParams.ID, pageParams.BillType);
            }
            else
            {
                Context["id"] = 0;
                Context["issys"] = true;
                Context["selectIndex"] = 0;
                Context["aid"] = "";
                Context["afullname"] = "";
                Context["edittype"] = "新增";
                Context["acid"] = 0;
                Context["acfullname"] = "";
            }
            
        }

        /// <summary>
        /// 获取追加费用项目类型
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="BillType"></param>
        private void GetBusinessTypeInfo(int ID, int BillType)
        {
            using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // Both joins are LEFT JOINs, so a record without a matching item or account still
                // returns a row, just with empty names.
                string sql = @"SELECT A.ID,A.BillType,A.type,A.AID,B.UserCode,B.FullName AS AFullName,A.IsSys,ac.id as acid,ac.fullname as acfullname
                    FROM Sys_ExpensesType A
                    LEFT JOIN dbo.Ac_Items B ON B.AId=A.AID
                    left join dbo.Ac_Bas_Account ac on A.acid=ac.id
                     WHERE  A.ID = @ID AND A.BillType = @BillType";
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@ID", ID);
                parameters.Add("@BillType", BillType);
                var ret = dbcontext.ExecuteFirstRowSQL(sql, parameters);
                Context["aid"] = ret["aid"];
                Context["acid"] = ret["acid"];
                // Maps the stored type to a zero-based position in the options list. With bill
                // type 706, a stored type 3 gives index 2; with any other bill type, a stored type
                // 6 gives index 1.
                if (BillType == 706)
                {
                    Context["selectIndex"] = (int) ret["type"] - 1;
                }
                else 
                {
                    Context["selectIndex"] = (int)ret["type"] - 5; 
                }
                
                Context["acfullname"] = ret["acfullname"];
                Context["afullname"] = ret["afullname"];
                // issys ends up true only when the stored IsSys value, as lowercase text, is
                // anything other than "true".
                Context["issys"] = (ret["issys"].ToString().ToLower() == "true" ? 0 : 1) > 0;
            }
        }

        /// <summary>
        /// Called from the page. The return value of GP_ExpensesTypeSaveOrUpdate is passed back
        /// unchanged, and any failure is logged by its message and then rethrown to the caller.
        /// </summary>
        [WebMethod]
        public int Save(ExpensesTypeEditDto dto)
        {
            int retValue = 0;

            try
            {
                using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@ID", dto.ID);
                    parameters.Add("@Type", dto.Type);
                    parameters.Add("@AID", dto.AID);
                    parameters.Add("@acid",dto.ACID);//跟账科目ID
                    parameters.Add("@BillType", dto.BillType);

                    retValue = dbcontext.ExecuteReturnValueProcedure("GP_ExpensesTypeSaveOrUpdate", parameters);
                }

                return retValue;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// 追加费用类型Dto
        /// </summary>
        public class ExpensesTypeEditDto
        {
            public int ID { get; set; }

            /// <summary>
            /// 类型值
            /// </summary>
            public int Type { get; set; }= 1;// 1：直接人工，2：辅助生产，3：制造费用，4：其他费用

            public int AID { get; set; }
            public int ACID { get; set; }
            public int BillType { get; set; }
        }
    }
}
