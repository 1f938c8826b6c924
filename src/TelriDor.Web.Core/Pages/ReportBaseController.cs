/*
 * Base for report pages. The constructor resolves a scheme provider and a report configuration.
 * When the base calls RehandlingXml, a hidden field carrying the page id is added to the first
 * element that has an ActionType attribute. Initialize sends the session user, a title from the
 * database and the report name to the client context, applies the default report settings, and
 * then initializes the scheme provider with the user and page id. GetPageInfo, which each derived
 * report supplies, is the source of both the page id and the title.
 */
using System.Xml.Linq;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using System.Linq;
using System.Data;
using TelriDor.DbConnection;
using JalviTec.Standard;
using System.Collections;
using System.Collections.Generic;
using System;

namespace TelriDor.Web.Core.Pages
{
    [NeedLogin]
    public abstract class ReportBaseController<P> : ParamsPagerController<P>, IPageIdentity, IGridConfigColumns
        where P : IPageParams, new()
    {
        #region 构造
        /// <summary>
        /// Cache for PageID. It stays empty until first read, and is recomputed on every read for
        /// as long as IdentityID returns a blank value.
        /// </summary>
        String _pageID = string.Empty;
        public ReportBaseController()
        {
            // Both are resolved here; Initialize and SchemeInitialize check each for null before
            // using it.
            schemeProvider = Resolve<IPageSchemeProvider>();
            reportPageConfig = Resolve<IReportPageConfiguration>();
        }
        /// <summary>
        /// Rows read by GridColumnsConfig: column 0 holds a column name and column 1 a display
        /// width. If this is left null, no columns are configured.
        /// </summary>
        public DataTable DtColumns { get; set; }
        #endregion

        #region 虚方法
        public abstract ReportPageInfo GetPageInfo();

        #region 方案-虚方法

        protected IReportPageConfiguration reportPageConfig { get; set; }
        #endregion

        #endregion

        #region 页面初始化
        protected override XDocument RehandlingXml(string xml)
        {
            XDocument doc = XDocument.Parse(xml.ToString());
            // Only the first element in document order with an ActionType attribute gets the
            // hidden field. If there is none, page is null and the document is returned unchanged.
            var page = doc.Descendants().Where(node => node.Attribute("ActionType") != null).FirstOrDefault();
            CreatePageIdentity_HiddenField(page);
            return doc;
        }
        #endregion


        #region 方案-属性

        protected IPageSchemeProvider schemeProvider
        {
            get;
            set;
        }

        protected string PageID
        {
            get
            {
                // Computed lazily, because IdentityID calls the abstract GetPageInfo, which
                // derived classes implement.
                if (_pageID.IsNullOrWhiteSpace())
                {
                    _pageID = IdentityID();
                }
                return _pageID;
            }
        }
        #endregion

        #region 方案-方法
        /// <summary>
        /// 页面报表初始化数据
        /// </summary>
        void SchemeInitialize()
        {
            // Skipped when no scheme provider was resolved. QueryParams must be set before
            // Initialize is called, since it carries the user id and the report name.
            if (schemeProvider != null)
            {
                var schemeDto = new SchemeDto();
                schemeDto.EID = SessionManager.EID;
                schemeDto.ReportName = PageID;
                schemeProvider.QueryParams = schemeDto;
                schemeProvider.Initialize(this.Context);
            }
        }
        private void CreatePageIdentity_HiddenField(XElement page)
        {
            if (this == null) return;
            if (page == null)
            {
                return;
            }
            else
            {
                if (PageID.IsNullOrWhiteSpace())
                {
                    return;
                }
                else
                {
                    // Inserted as the first child, so the page element gets a HiddenField with ID
                    // scheme_menuid whose value is the page id.
                    XElement childElement = new XElement("HiddenField");
                    var id = new XAttribute("ID", "scheme_menuid");
                    var value = new XAttribute("Value", PageID);
                    childElement.Add(id, value);
                    page.AddFirst(childElement);
                }
            }

        }
        #endregion

        public override string IdentityID()
        {
            return GetPageInfo().PageID;
        }

        public override void Initialize()
        {
            base.Initialize();
            AddClientContext("SessionUserID", SessionManager.EID, true);

            // GetPageInfo may be called again later through PageID, so derived implementations can
            // run more than once per request.
            var pageInfo=GetPageInfo();

            var pageTitle= PageTitle(pageInfo);

            // A blank title from the database leaves PageTitle out of the client context.
            if (!string.IsNullOrWhiteSpace(pageTitle))
            {
                AddClientContext("PageTitle", pageTitle, true);
            }
            
            AddClientContext("ReportName", pageInfo.ReportName,true);
            
            if (reportPageConfig != null)
            {
                reportPageConfig.ContextBindDefaultSettings(Context);
            }
            // Runs last, after all the client context entries above have been added.
            SchemeInitialize();
        }

        protected virtual string PageTitle(ReportPageInfo pageInfo)
        {
            var originTitle = pageInfo.PageTitle;
            SqlDbParameters parm = new SqlDbParameters();

            parm.Add("@OriginPageTitle",  originTitle );

            // @PageTitle is an output parameter of size 500, seeded with the original title.
            // Web_GetPageTitle receives both values, and whatever comes back is returned, so it
            // may differ from the title in the page info.
            parm.Add("@PageTitle", originTitle, dbType: System.Data.DbType.String, direction: ParameterDirection.Output, size: 500);

            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                dbContext.Execute("Web_GetPageTitle", parm, commandType: CommandType.StoredProcedure);
            }

            // Read after the context has been disposed; the output value is already stored in parm
            // by then.
            var pageTitle = parm.Get<string>("@PageTitle");

           
            return pageTitle;

        }
        /// <summary>
        /// 相应点击事件
        /// </summary>
        [WebMethod]
        public void iniservice()
        {
            
        }

        /// <summary>
        /// 获取需要显示哪些配置栏位
        /// </summary>
        /// <param name="pageConfigID">配置文件ID</param>
        /// <returns>key值:FxGridColumnsConfigCollection.Add里面的key值,value:gridview栏位绑定的key值</returns>
        public override IDictionary<string, string> GetPageConfigID(IList<PageConfigIDEntity> pageConfigID)
        {
            return GetPageConfigID(pageConfigID.Select(selector => selector.ConfigID).ToList());
        }

        /// <summary>
        /// Unlike the base version, Add throws ArgumentException when an id appears twice, as with
        /// ["qty","qty"].
        /// </summary>
        public override IDictionary<string, string> GetPageConfigID(List<string> pageConfigID)
        {
            IDictionary<string, string> res = new Dictionary<string, string>();
            foreach (var item in pageConfigID)
            {
                res.Add(item, item);
            }
            return res;
        }

        #region 栏位配置以及条件配置

       

        /// <summary>
        /// Lists only the columns that DtColumns gives a width of 0 and that also appear in the
        /// fixed name list below.
        /// </summary>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            FxGridColumnsConfigCollection fxGridConfigCollection = new FxGridColumnsConfigCollection();
            var coulumns = new List<string>() {
                "advantagetotal",
               "auditedname",
               "barCodeInput",
               "barCodeOfGoods",
               "billcode",
               "billdate",
               "billtype",
               "btypeid",
               "carrierUnit",
               "checkename",
               "checktime",
               "ckqty",
               "comment",
               "contactAddress",
               "contactNumber",
               "contacts",
               "costOfSales",
               "costprice",
               "costtotal",
               "cwcheck",
               "discount",
               "discountge",
               "discountprice",
               "dwgx",
               "earnestMoney",
               "explain",
               "fzsl",
               "giftqty",
               "inStock",
               "inStockBarCode",
               "invoicecosttotal",
               "invoicemoney",
               "invoicemoneyex",
               "invoiceqty",
               "itemNumber",
               "jc",
               "jj",
               "kfhdqty",
               "kunitrate",
               "kxsdhqty",
               "lastupdatetime",
               "locknumber",
               "sum_maoli",
               "maoli_qz",
               "sum_maolilu",
               "modesOfPacking",
               "npreferencemoney",
               "nqty",
               "ntotalinmoney",
               "ntotalmoney",
               "outStock",
               "outStockBarCode",
               "paymentTerm",
               "pickNumber",
               "pjlirun",
               "postname",
               "PostTime",
               "preferencemoney",
               "price",
               "pricetotal",
               "printcount",
               "prompt",
               "purchaseDate",
               "qty",
               "qty_qz",
               "repairer",
               "repairsNumber",
               "rkqty",
               "saleprice",
               "saleqty",
               "saletotal",
               "seriesNumber",
               "seriesNumberRemark",
               "sharefee",
               "sjczkc",
               "sjyykc",
               "stwjs",
               "sum_costTotal",
               "sum_discounttotal",
               "sum_qty",
               "sum_taxTotal",
               "sum_total",
               "tax",
               "taxge",
               "taxmoney",
               "taxprice",
               "taxtotal",
               "tellerQuery",
               "total",
               "total_qz",
               "totalinmoney",
               "totalqty",
               "trackNumber",
               "troubleDescriptions",
               "uninvoiceqty",
               "unitrelationship",
               "updateefullname",
               "virtualqty",
               "voucherQuery",
               "wtwjs",
               "ycgdhqty",
               "yxsdhqty",
               "zeropriceqty"
            };

            if (DtColumns != null)
            {
                for (int i = 0; i < DtColumns.Rows.Count; i++)
                {
                    var columnName = DtColumns.Rows[i][0].ToString();
                    var showWidth = DtColumns.Rows[i][1].ToString();
                    // Rows with an empty width are skipped, and a non-numeric width makes
                    // Convert.ToInt32 throw.
                    if (!string.IsNullOrEmpty(showWidth))
                    {
                        int showWidthValue = System.Convert.ToInt32(showWidth);  // 显示宽度：0隐藏，大于0显示
                        // List.Contains compares names exactly, with case. For example, rows (qty,
                        // 0), (QTY, 0) and (price, 80) add only qty: QTY does not match any entry,
                        // and price has a non-zero width.
                        if (coulumns.Contains(columnName) && showWidthValue == 0)
                        {
                            fxGridConfigCollection.Add(columnName, DatafieldStatus.Auto, DatafieldStatus.Visible); // 非必填必填状态
                        }
                    }
                }
            }
            return fxGridConfigCollection;
        }

        [WebMethod]
        public HashObject GetSearchCondition(string reportName)
        {
            HashObject ho = new HashObject();
            SqlDbParameters parm = new SqlDbParameters();
            parm.Add("@reportName", reportName);
            parm.Add("@eid", SessionManager.EID);
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Selects the condition fields chosen for the report, joined to their display
                // names. Per-user rows from sys_userdefine_reportConfig replace the default and
                // display names where they exist, matched on DetailPart = ConditionPart - 1.
                var conditionDetailInfos = $@"select a.DataField,a.ConditionPart,ISNULL(D.DefaultName, A.DefaultName) DefaultName,ISNULL(D.DisplayName, A.DisplayName) DisplayName,c.DataTypeID 
                                                    from Sys_Report_Condition_Config A 
                                                    inner join Sys_ReportName b on a.ReportType=b.ReportType 
                                                    inner join Sys_Column_UserDefineDisplayName c on a.DataField=c.ColumnName 
                                                    left join sys_userdefine_reportConfig d on a.ReportType=d.ReportType and d.ColumnID=c.ColumnID and d.DetailPart=A.ConditionPart-1
                                                    where b.reportname=@reportname and a.IsSelected=1 Order by a.ConditionPart,c.ShowOrder;";
                // Selects the current user's own condition rows for the report, filtered by eid.
                var userConditionInfos = $"select * from Sys_Report_Condition_UserConfig A inner join Sys_ReportName b on a.ReportType=b.ReportType where b.reportname=@reportname and eid=@eid Order by ShowOrder;";
                // Both queries share parm, and their results go back under the enablecontrol and
                // visiblecontrol keys.
                ho["enablecontrol"] = dbContext.Query(conditionDetailInfos, parm, commandType: CommandType.Text);
                ho["visiblecontrol"] = dbContext.Query(userConditionInfos, parm, commandType: CommandType.Text);
            }
            return ho;
        }

        #endregion

    }
}
