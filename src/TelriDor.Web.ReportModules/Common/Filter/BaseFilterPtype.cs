/*
 * Fills a filter dialog's title, code label and name label from the requested data category.
 * Initialize looks up a fixed table of label triples keyed by pageParams.dbName. The jsbtype entry
 * depends on where the dialog was opened from. When fromPage is priceTrack, a database flag read
 * for the business type in lx picks between two wordings.
 */
using System;
using Galbenia.Web.Script;
using System.Collections.Generic;
using System.Data.SqlClient;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
namespace TelriDor.Web.ReportModules.Common.Filter
{
    public class BaseFilterPtype : Page<BaseFilterPtypePageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            // GetDescription always returns three strings, including the empty fallback, so
            // indexes 0 to 2 are safe here.
            string[] arrDescription = GetDescription(pageParams.dbName);
            this.Context["filtertitle"] = ">>>" + arrDescription[0];
            this.Context["filtercode"] = arrDescription[1];
            this.Context["filtername"] = arrDescription[2];
        }
        private string GetBtypeValue(string lx)
        {
            // The context is created through the IoC-resolved factory and disposed by the using
            // block once the scalar is read.
            using (IDbContext conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string strSql = string.Empty;
                // lx values 0, 1, 4 and 6 read the sale-side flag, and 2, 3, 5 and 7 read the
                // buy-side flag. The SQL maps a stored −1 to 0.
                switch (lx)
                {
                    case "0":
                    case "1":
                    case "4":
                    case "6":
                        strSql = "SELECT CASE Value WHEN -1 THEN 0 ELSE Value END FROM PriceTrackConfig WHERE Name = 'SaleBtypeFlag'";
                        break;
                    case "2":
                    case "3":
                    case "5":
                    case "7":
                        strSql = "SELECT CASE Value WHEN -1 THEN 0 ELSE Value END FROM PriceTrackConfig WHERE Name = 'BuyBtypeFlag'";
                        break;
                }
                return conn.ExecuteScalar<string>(strSql).ToString();
            }
        }
        private string[] GetDescription(string dbName)
        {
            // Each key maps to a prompt, a code label and a name label in that order. Keys are
            // added once each, since Dictionary.Add throws on a duplicate.
            Dictionary<string, string[]> desList = new Dictionary<string, string[]>();
            desList.Add("ptype", new string[] { "请输入商品的筛选范围", "商品编号：", "商品名称：" });
            desList.Add("btype", new string[] { "请输入单位的筛选范围", "单位编号：", "单位名称：" });
            desList.Add("jtype", new string[] { "请输入客户的筛选范围", "客户编号：", "客户名称：" });
            desList.Add("gtype", new string[] { "请输入供货商的筛选范围", "供货商编号：", "供货商名称：" });
            desList.Add("stock", new string[] { "请输入仓库的筛选范围", "仓库编号：", "仓库名称：" });
            desList.Add("employee", new string[] { "请输入职员的筛选范围", "职员编号：", "职员名称：" });
            desList.Add("employee1", new string[] { "请输入业务员的筛选范围", "业务员编号：", "业务员名称：" });
            desList.Add("checke", new string[] { "请输入制单人的筛选范围", "制单人编号：", "制单人名称：" });
            desList.Add("department", new string[] { "请输入部门的筛选范围", "部门编号：", "部门名称：" });
            desList.Add("areatype", new string[] { "请输入地区的筛选范围", "地区编号：", "地区名称：" });
            desList.Add("parid", new string[] { "请输入查询条件", "筛选编号：", "筛选名称：" });
            desList.Add("posbankrate", new string[] { "请输入银行费率的筛选范围", "编号：", "名称：" });
            desList.Add("salesman", new string[] { "请输入查询条件", "业务员编号：", "业务员名称：" });


            // Only this branch touches the database, and it does so whatever dbName is requested.
            // For example, lx "2" with a buy flag of 0 gives the settlement-unit wording, and any
            // other flag value gives the trading-unit wording.
            if (pageParams.fromPage == "priceTrack")
            {
                //结算单位：  结算单位   往来单位，根据当前单位的不同给定显示名称（GetBtypeValue()）
                if (GetBtypeValue(pageParams.lx) == "0")//销售业务设置未启用供应商往来往来单位时
                {
                    desList.Add("jsbtype", new string[] { "请输入结算单位的筛选范围", "结算单位编号：", "结算单位名称：" });
                }
                else//销售业务设置启用供应商往来往来单位
                {
                    desList.Add("jsbtype", new string[] { "请输入往来单位的筛选范围", "往来单位编号：", "往来单位名称：" });
                }
            }
            else
            {
                desList.Add("jsbtype", new string[] { "请输入结算单位的筛选范围", "结算单位编号：", "结算单位名称：" });
            }

            // Keys are matched by ordinal, case-sensitive string equality, so "Ptype" finds no
            // entry.
            foreach (KeyValuePair<string, string[]> item in desList)
            {
                if (item.Key == dbName)
                {
                    return item.Value;
                }
            }
            // An unknown dbName yields three empty strings, so the title becomes just ">>>".
            return new[] { "", "", "" };
        }
    }
    [Serializable]
    public class BaseFilterPtypePageParams : TelriDor.Web.Core.Pages.PageBaseParams
    {
        public string fromPage { get; set; }
        public string dbName { get; set; }

        /// <summary>
        /// Defaults to "0", which selects the sale-side flag when no lx is passed.
        /// </summary>
        public string lx { get; set; } = "0";
    }
}
