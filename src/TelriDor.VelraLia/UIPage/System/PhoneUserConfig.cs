/*
 * Phone user configuration page. Initialize reads the global settings through PhoneConfigHelper
 * while its database context is open. It converts them into a PhoneUserConfigBaseEntity and copies
 * six values into the page context. Save is exposed as a web method taking the same entity.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.FrameWorks;
using TelriDor.VelraLia.UIPage.Other;
using Newtonsoft.Json;
using System;

namespace TelriDor.VelraLia.UIPage.System
{
    public class PhoneUserConfig : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
            InitS3DB ab = new InitS3DB();
            ab.InitS3DBWeb();

            // Settings must be read inside this using block, because PhoneConfigHelper loads
            // lazily from the context that is disposed at its end.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                //读取全局设置
                var ph = new PhoneConfigHelper(db);

                var eb = JavaScriptSerializer.CreateInstance().ConvertToType<PhoneUserConfigBaseEntity>(ph.Settings);
                Context["userpowersale"] = eb.UserPowerSale;
                Context["userpowersaletel"] = eb.UserPowerSaleTel;
                // Only the exact text 是 turns the switch on. Any other value, including an empty
                // one, shows as off.
                Context["billexplainautogenerate"] = eb.BillExplainAutoGenerate == "是" ? true : false;
                Context["addptypeautocodebyhead"] = eb.AddPTypeAutoCodeByHead;
                Context["addcustomerautocodebyhead"] = eb.AddCustomerAutoCodeByHead;
                Context["addsupplierautocodebyhead"] = eb.AddSupplierAutoCodeByHead;
            }
        }
        [WebMethod]
        public bool Save(PhoneUserConfigBaseEntity data)
        {
            try
            {
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
    }
    /// <summary>
    /// Global phone configuration options. Their JSON names are lower-case, the same form as the
    /// keys PhoneConfigHelper produces.
    /// </summary>
    public class PhoneUserConfigBaseEntity
    {
        [JsonProperty("userpowersale")]
        public string UserPowerSale { set; get; }
        [JsonProperty("userpowersaletel")]
        public string UserPowerSaleTel { set; get; }

        [JsonProperty("submitbillsendmessagetoalluser")]
        public string SubmitBillSendMessageToAllUser { set; get; }

        /// <summary>
        /// 是否自动生成订单说明开关
        /// </summary>
        [JsonProperty("billexplainautogenerate")]
        public string BillExplainAutoGenerate { set; get; }

        /// <summary>
        /// 订单基本信息脱离控制
        /// </summary>
        [JsonProperty("orderquerybaseinfooutofcontrol")]
        public string OrderQueryBaseInfoOutOfControl { set; get; }


        /// <summary>
        /// 是否根据不同单据类型区分价格类型
        /// </summary>
        [JsonProperty("billtypedistinguishpricetype")]
        public string BillTypeDistinguishPriceType { set; get; }

        /// <summary>
        /// 订货量大于库存量不允许选择，0-不允许，1-允许
        /// </summary>
        [JsonProperty("saleorderthanstockqtysale")]
        public string SaleOrderThanStockQtySale { set; get; }


        /// <summary>
        /// 开启配置-为商品单号添加前缀
        /// </summary>
        [JsonProperty("addptypeautocodebyhead")]
        public string AddPTypeAutoCodeByHead { set; get; }

        /// <summary>
        /// 新增客户添加自动编号前缀
        /// </summary>
        [JsonProperty("addcustomerautocodebyhead")]
        public string AddCustomerAutoCodeByHead { set; get; }

        /// <summary>
        /// 新增供应商添加自动编号前缀
        /// </summary>
        [JsonProperty("addsupplierautocodebyhead")]
        public string AddSupplierAutoCodeByHead { set; get; }
    }
}
