/*
 * Sets up the voucher query page and its batch print action. Initialize builds a client filter
 * object with the month's range, the store, billType "-1", word match "10", softType and output
 * "1". It then sets pageParams to first-load values and builds a LicenceQueryDataProvider from
 * them. The client defaults and the first-query values differ, for example softType
 * "GJP_BiaoJunBan" against SoftType "", and billType "-1" against BillType "". The list of
 * searchable bill types depends on ProdcutClassify. BacthPrintBill joins the selected bill ids and
 * passes them, with a bill type, to BacthPrintLicenceHelper.ConvertToXml.
 */
using System;
using System.Linq;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using Galbenia.Web.Script;
using TelriDor.Web.Core;
using TelriDor.Web.CoreModules.Application.Application.Common.Dtos;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CoreModules.UI.Tools.BacthPrint;

namespace TelriDor.Web.ReportModules.Expense.Finance.LicenceQuery
{
    public class LicenceQuery : ReportBaseController<LicenceQueryPageParam>
    {
        public static IHashObjectList billTypeList;

        
        public override void Initialize()
        {        
            base.Initialize();


            HashObject obj = new HashObject();
            DateTime now = DateTime.Now;

            DateTime BeginDate = new DateTime(now.Year, now.Month, 1);
            DateTime endDate = DateTime.Now;

            obj["startDate"] = BeginDate.ToString("yyyy-MM-dd");
            obj["endDate"] = endDate.ToString("yyyy-MM-dd");

            obj["stypeid"] = TelriDor.Web.Config.UserInfoSetting.StypeID;
            obj["sfullname"] = TelriDor.Web.Config.UserInfoSetting.SFullName;
            //增加单据类型初始值
            obj["billType"] = "-1";//全部查询
            obj["billwordType"] = "10";//全字查询

            //区分GJP：GJP_BiaoJunBan   S9：S9_BiaoJunBan    S9精益版：SC_JingYiBan
            obj["softType"] = "GJP_BiaoJunBan";

            //增加输出类型    1凭证：xml转成Word 2.Word格式
            obj["outputConfig"] = "1";

            this.Context["obj"] = obj;
            //设置第一次加载数据
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // First-load values: the text filters are empty strings, JudgeFlag 10 matches
                // obj's billwordType "10", and the dates are recomputed like obj's. OperatorId is
                // already set by the LicenceQueryPageParam constructor.
                pageParams.SoftType = "";
                pageParams.StartDate = new DateTime(now.Year, now.Month, 1).ToString("yyyy-MM-dd");
                pageParams.EndDate = DateTime.Now.ToString("yyyy-MM-dd");
                pageParams.employee = "";
                pageParams.bFullName = "";
                pageParams.kFullName = "";
                pageParams.BillType = "";
                pageParams.Comment = "";
                pageParams.Explain = "";
                pageParams.BillNumberID = "";
                pageParams.JudgeFlag = 10;  //全字
                pageParams.IfOutPutData = 0;
                pageParams.flag = 0;
                pageParams.PZ = 1;
                pageParams.stypeid = TelriDor.Web.Config.UserInfoSetting.StypeID;
                // The provider keeps this params object, and later searches overwrite its fields
                // through SetQueryParams.
                Context["dataSource"] = new LicenceQueryDataProvider(pageParams);
            }

            this.Context["btypename"] = UserConfigSetting.UsedThirdPartyPay ? "结算单位" : "往来单位";

            this.Context["LIMIT_PRINT"] = LimitSetting.LIMIT_ACCOUNT_INTERFACE_PRINT;
            this.Context["LIMIT_EXPORT"] = LimitSetting.LIMIT_ACCOUNT_INTERFACE_EXPORT;

            this.Context["LIMIT_Bacth_PRINT"] = LimitSetting.LIMIT_LICENCE_BILL_PRINT;
            this.Context["LIMIT_Bacth_EXPORT"] = LimitSetting.LIMIT_LICENCE_BILL_EXPORT;
            // A ProdcutClassify of "1" or "999" gets 51 codes: the other branch's 37 plus 703 to
            // 706, 802 to 807, 711, 712, 809 and 810, placed before 16,77. Any other value,
            // including null, takes the shorter list.
            if (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999")
            {
                //GJP标准版查询单据类型 ，S9查询单据类型
                this.Context["searchbilltype"] = "205,305,215,11,45,160,34,6,161,21,201,202,9,14,116,115,128,129,130,131,189,190,4,66,450,36,158,93,57,159,181,312,183,17,23,703,704,705,706,802,803,804,805,806,807,711,712,809,810,16,77";
                
            }
            else
            {
                this.Context["searchbilltype"] = "205,305,215,11,45,160,34,6,161,21,201,202,9,14,116,115,128,129,130,131,189,190,4,66,450,36,158,93,57,159,181,312,183,17,23,16,77";


            }


        }

        public override ReportPageInfo GetPageInfo()
        {
            var info = new ReportPageInfo
            {
                PageID = "LIMIT_ACCOUNT_INTERFACE_QUERY",
                PageTitle = "项目凭证查询"
            };
            return info;
        }


        /// <summary>
        /// 批量打印
        /// </summary>
        /// <param name="dtos"></param>
        /// <returns></returns>
        [WebMethod]
        public BacthPrintLicenceHelper.ResultInfoMsg BacthPrintBill(BillNumberIdDto dtos, int BillType)
        {
            // The ids are joined with commas, so ids 12 and 15 give "12,15", and an empty
            // collection gives "".
            var code = String.Join(",", dtos.BillNumerId);
            // Because of ||, the helper runs when either test holds: with no ids but BillType 3,
            // ConvertToXml receives "" and 3. Only an empty id list together with BillType 0 or
            // less returns the failure result.
            if (!string.IsNullOrEmpty(code) || BillType > 0)
            {
                BacthPrintLicenceHelper helper = new BacthPrintLicenceHelper();
                return helper.ConvertToXml(code, BillType);
            }
            else
            {
                // The message "数据不存在！" means the data does not exist.
                return new BacthPrintLicenceHelper.ResultInfoMsg { Success = false, Result = "数据不存在！" };
            }

        }
    }

}
