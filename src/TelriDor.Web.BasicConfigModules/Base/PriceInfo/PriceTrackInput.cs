/*
 * Login-protected page controller that fills the Context values read by the price-track input
 * page. These are the service-industry and double-unit flags, the unit label chosen from the
 * pricetracktype user config, the list of track kinds on offer, the business-partner lookup
 * settings and a currency list. Initialize runs the base setup first and then InitContext, which
 * computes each value in order on every call.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.GalbeniaImplementaction;
using System.Linq;
using System.Data;
using TelriDor.Web.BasicConfigModules.Base.PriceInfo.Service;
using TelriDor.Web.BasicConfigModules.Base.PriceInfo.Dtos;

namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo
{
    [NeedLogin]
    public class PriceTrackInput : PageController
    {
        public override void Initialize()
        {
            base.Initialize();
            InitContext();
        }

        private void InitContext()
        {
            Context["ifstype"] = UserConfigSetting.IfSType; //是否启用服务行业
            Context["ifdbunit"] = UserConfigSetting.DoubleUnit; //启用多计量单位标志（0:否 1:是）
            Context["btype_value"] = GetBtypeValue(); //往来/结算单位 1666
            // This relies on btype_value being set on the line above. A stored value of "1" shows
            // 结算单位, and any other value shows 往来单位.
            Context["btypevalue"] = Context["btype_value"].ToString() == "1"?"结算单位：": "往来单位:"; //往来/结算单位 1666
            // The list is a comma-joined code=name string. Codes 0 to 5 are always offered, and 6
            // and 7 are added only when IsS1OrS3Version is true; codes 8 and 9 are never listed
            // here.
            string sorcetype = "0=销售订单价格跟踪,1=销售价格跟踪,2=采购订单价格跟踪,3=采购价格跟踪,4=报价价格跟踪,5=询价价格跟踪";
            if (TelriDor.Web.Core.VersionInfo.IsS1OrS3Version()) //WEB版标准版1、WEB版全功能版3
                sorcetype += ",6=发出商品出库价格跟踪,7=暂估入库价格跟踪";
            Context["list"] = sorcetype;
            Context["btypeall"] = UserConfigSetting.BtypeAll ? 1 : 0; //获取往来单位 业务资料查询 全局参数
            // BtypeAll sets both the lookup kind, "3" when on and "1" when off, and the matching
            // type name on the next line.
            Context["BTypeLx"] = UserConfigSetting.BtypeAll ? "3" : "1"; //业务资料类别 供应商3  客户1
            Context["typename"] = UserConfigSetting.BtypeAll ? "rsbtype" : "rsjtype"; //业务资料类别 供应商3  客户1
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            Context["accurrency"] = GetAC_CURRENCY(); //外币列表
        }
        /// <summary>
        /// 获取默认的汇率
        /// </summary>
        /// <returns></returns>
        private IHashObjectList GetAC_CURRENCY()
        {
            using (var controller = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                IHashObjectList dtCurrency = controller.Select("SELECT cid,fullname as cfullname,rate FROM AC_CURRENCY");
                // Row 0 is an added 所有币种 entry with cid 0 and no rate, placed ahead of the real
                // currencies so it is the first choice.
                dtCurrency.Insert(0, new HashObject() {{"cid", 0}, {"cfullname", "所有币种"}});
                return dtCurrency;
            }
        }

        /// <summary>
        /// 往来/结算单位 1666
        /// </summary>
        /// <returns></returns>
        private string GetBtypeValue()
        {
            string sql = "SELECT value FROM dbo.sys_Userconfig WHERE ConfigName='pricetracktype'";
            // Reads the single pricetracktype config value as a string; the context is disposed
            // when the using ends.
            using (var controller = IocInstance.Resolve<IDbContextFactory>().Create()) return controller.ExecuteScalar<string>(sql).ToString();
        }
    }
}
