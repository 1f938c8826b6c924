/*
 * Serves the complex price rule entry page for logged-in users. Initialize fills the page Context
 * with either a fresh bill or one loaded by its number, plus the maker, a version flag and a VIP
 * card type option string. The web methods hand save, update, load, delete, validate and void
 * requests straight to the resolved IComplexRuleForPriceAppSevice. Both services are resolved in
 * the constructor, so they are ready before Initialize or any web method runs.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Models;

namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo
{
    /// <summary>
    /// 复杂规则录入
    /// </summary>
    [NeedLogin]
    public class ComplexRuleForPrice : Core.Operator.IocResolvePage<Action.ComplexRuleForPricePageAction>
    {
        protected readonly DbConnection.IDbContext _dbContext;
        public Web.BillPublicService.Common.IPublicAppService PublicAppService { get; }

        public Application.Services.PriceInfo.IComplexRuleForPriceAppSevice complexRuleForPriceAppSevice { get; }

        private BillType billType { get; }

        public ComplexRuleForPrice()
        {
            // Initialize uses BillType.COMPLEX_PRICERULE directly rather than this property.
            billType = BillType.COMPLEX_PRICERULE;
            PublicAppService = Resolve<Web.BillPublicService.Common.IPublicAppService>();
            complexRuleForPriceAppSevice = Resolve<Application.Services.PriceInfo.IComplexRuleForPriceAppSevice>();
        }

        /// <summary>
        /// Decides between a new bill and a stored one. With no page parameters, or when
        /// billnumberid is missing or not above zero, a new bill is created and billnumberid is -1;
        /// otherwise the bill is loaded. For example, billnumberid "15" loads bill 15 and stores 15
        /// as a long, while "0" gives a new bill and -1.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            if (pageParams == null)
            {
                Context["Bill"] = PublicAppService.NewBill(BillType.COMPLEX_PRICERULE);
                Context["billnumberid"] = -1;
            }
            else if (pageParams.ContainsKey("billnumberid") && int.Parse(pageParams["billnumberid"].ToString()) > 0)
            {
                long promoruleid = long.Parse(pageParams["billnumberid"].ToString());
                Context["Bill"] = LoadBill(promoruleid);
                Context["billnumberid"] = long.Parse(pageParams["billnumberid"].ToString());
            }
            else
            {
                Context["Bill"] = PublicAppService.NewBill(BillType.COMPLEX_PRICERULE);
                Context["billnumberid"] = -1;
            }
            Context["billtype"] = BillType.COMPLEX_PRICERULE;
            Context["Maker"] = UserInfoSetting.UserName;
            Context["IsT9Version"] = Core.VersionInfo.IsS9Version();
            // The option string comes from GetViptype, so it is rebuilt from the database on every
            // page load.
            Context["viptypes"] = GetViptype();
        }
        /// <summary>
        /// Builds an "id=name" list of non-deleted VIP card types ordered by type name; for
        /// example, rows (Gold, 3) and (Silver, 5) give "3=Gold,5=Silver". Column 1 is the id and
        /// column 0 the name, matching the SELECT order.
        /// </summary>
        public String GetViptype()
        {

            DataTable dt = new DataTable();
            string viptype = "";
            using (var client = FrameWorks.IocInstance.Resolve<DbConnection.IDbContextFactory>("").Create())
            {
                dt = client.QueryDataTable("SELECT TypeName as name,VipCardTypeID  as id  FROM dbo.Bas_VipCardType WHERE deleted<>'1' ORDER BY TypeName");
                foreach (DataRow dr in dt.Rows)
                {
                    viptype = viptype + dr[1] + "=" + dr[0] + ",";
                }

                // With no rows the string is still empty, and returning here avoids calling
                // Substring with a length of -1.
                if (string.IsNullOrEmpty(viptype))
                {
                    return viptype;
                }
                // Drops the trailing comma that the loop leaves after the last pair.
                viptype = viptype.Substring(0, viptype.Length - 1);

                return viptype;
            }
        }


        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="complexRuleForPriceBill"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput Save(Application.Dto.PriceInfo.ComplexRuleForPriceBillDto complexRuleForPriceBill)
        {
            // The web methods add no checks of their own; results and exceptions come unchanged
            // from the app service.
            return complexRuleForPriceAppSevice.Save(complexRuleForPriceBill);
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="complexRuleForPriceBill"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput Update(Application.Dto.PriceInfo.ComplexRuleForPriceBillDto complexRuleForPriceBill)
        {
            return complexRuleForPriceAppSevice.Update(complexRuleForPriceBill);
        }

        /// <summary>
        /// 单据读取
        /// </summary>
        [WebMethod]
        public Application.Dto.PriceInfo.ComplexRuleForPriceBillDto LoadBill(long dto)
        {
            return complexRuleForPriceAppSevice.LoadBill(dto);
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public int Delete(int dto)
        {
            return complexRuleForPriceAppSevice.Delete(dto);
        }

        /// <summary>
        /// 生效
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public int Vaild(int dto)
        {
            return complexRuleForPriceAppSevice.Vaild(dto);
        }

        /// <summary>
        /// 作废
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public int Vitiat(int dto)
        {
            return complexRuleForPriceAppSevice.Vitiat(dto);
        }
    }
}
