/*
 * Controller for the serial-number tracking report. Initialize builds the data provider from the
 * page parameters and fills the page context. That context holds a filtered bill-type list,
 * display flags from user configuration and the print and export permissions. When a serial is
 * supplied, Initialize calls GetIniPtypeInfo directly, and that method is also exposed as a web
 * method. GetIniPtypeInfo runs a stored procedure and returns its output parameter. GetLoadUrl
 * only forwards to the selector service.
 */
using System.Data;
using DbType = System.Data.DbType;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Stocks.SerialManagement.SerialGz
{
    public class SerialGz : ReportBaseController<SerialGzPageParam>
    {

        public override void Initialize()
        {
            base.Initialize();

            //参数设置
            Context["SerialGzDataSource"] = new SerialGzDataProvider(pageParams);
            Context["billtypes"] = GetBillTypeList();
            Context["showStype"] = UserConfigSetting.IfSType; // 是否显示配货信息活动信息
            Context["ProdcutClassify"] = SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999"; // 显示预处理商品
            // An empty or null serial skips the database call and stores an empty string.
            Context["iniPtypeInfo"] = string.IsNullOrEmpty(pageParams.Serial) ? "" : GetIniPtypeInfo(pageParams.Serial);

            // Each of these four flags also requires serialRelation, so when that setting is false
            // all four are false whatever their own option says.
            Context["UseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && UserConfigSetting.serialRelation; // 编码
            Context["IsFreeItem"] = UserConfigSetting.IsFreeItem && UserConfigSetting.serialRelation; // 规格
            Context["UseProduceDate"] = UserConfigSetting.IfUseProduceDate && UserConfigSetting.serialRelation; // 生产日期
            Context["UseValidDate"] = UserConfigSetting.IfUseValidDate && UserConfigSetting.serialRelation; // 有效日期

            Context["isPrint"] = LimitSetting.LIMIT_SERIAL_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_SERIAL_EXPORT;

        }

        /// <summary>
        /// 页面信息
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_SERIAL_SEARCH",
                PageTitle = "序列号跟踪"
            };
        }

        private IHashObjectList GetBillTypeList()
        {
            // With Assets equal to 1, every column is selected. Otherwise bill types 84, 85 and 78
            // get fixed display names and every other type keeps its stored name.
            var sqlWhere = UserConfigSetting.Assets == 1
            ? "select * from sys_billname " //【固定资产专用版】（51，54，55）：0
            : "select Billtype, case billtype when 84 then '固定资产购买单'  when 85 then '固定资产变卖单' when 78 then '固定资产折旧单' else billname end as BillName,"
            + "Billtype,BillName,SortId,detailTable from sys_BillName";


            // These branches add the WHERE clause, and every later clause starts with "and".
            // When neither edition check matches, a neutral WHERE is added for them.
            if (VersionInfo.IsS9Version() || VersionInfo.IsS6Version())
            {
                sqlWhere += " where billtype not in (177,178,179,180,182,186,191,197,198,200,196,192,195)";
            }

            if (VersionInfo.IsS1OrS3Version())
            {
                // These editions exclude the same types as the branch above, plus a further list.
                sqlWhere += " where billtype not in (177,178,179,180,182,186,191,197,198,200,196,192,195,165,166,167,168,169,170,171,172,173,174,175,148,150,149,151,139,126)";
            }

            if (!sqlWhere.Contains(" where "))
            {
                sqlWhere += " where 1=1";
            }

            //药品单据
            if (!UserConfigSetting.IfSType)
            {
                sqlWhere += " and billtype not in (187,188)";
            }

            //成本管理，屏蔽掉
            if (UserConfigSetting.Costing != 0)
            {
                sqlWhere += " and billtype not in (205)";
            }
            //生产送货单屏蔽
            if (!ApplicationSetting.CheckCanSerial())
            {
                sqlWhere += " and billtype not in (203)";
            }

            //发票能力
            if (!UserConfigSetting.IsInvoice)
            {
                sqlWhere += " and billtype not in (400,401,402,403,404,405)";
            }
            // Types 421 and 422 are excluded under every setting, so this clause is appended
            // unconditionally.
            sqlWhere += " and billtype not in(421,422) ";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The rows are returned from inside the using block, so the context is disposed
                // after the select completes.
                return db.Select(sqlWhere);
            }
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Resolves the bill's load URL from its type alone; no page state is involved.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }


        [WebMethod]
        public string GetIniPtypeInfo(string serial)
        {
            var param = new SqlDbParameters();
            param.Add("@serial", serial);
            // The output parameter starts empty, and the procedure writes the result text into it.
            param.Add("@returnstring", string.Empty, DbType.String,
                ParameterDirection.Output);
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var result= dbContext.Query<dynamic>(
                    "Web_QueryIniSerial", param, null, true,
                    null, CommandType.StoredProcedure);
                // A null result returns an empty string without reading the output. Otherwise the
                // value comes from @returnstring, not from the returned rows.
                if (result == null) return "";
                return param.Get<string>("@returnstring");
            }
        }


    }
}
