/*
 * Runs the Wlt_Web_GetCommonBillList procedure for one bill number and bill type with TakeType
 * fixed at 3, optionally cuts the returned table down to one page, and returns the rows as a list
 * inside an ExecuteResult. The request is read by parsing Param as JSON, and the bill type text is
 * resolved through GetTypeID before any connection is opened. A new database context is created
 * per call from Model.ZTDBName and disposed before the result is returned. Failures in the query
 * step are logged and become an error result with no data, while an empty table yields a success
 * result with an empty list. The rest of the body is models whose properties are all strings
 * except one list: every model that takes query input derives, directly or through
 * WeChatSelectorPublicModel, from WeChatPubReqDataModel, and the result rows are flat column
 * holders for users, selectors, stock, sales, ApAr reports and linkmen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using Newtonsoft.Json;
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Dto.Input;
using TelriDor.VelraLia.Invoker.Basic;
using TelriDor.Web.BasicConfigModules;
using TelriDor.Web.BasicConfigModules.Domain;
using TelriDor.Web.CommonModules;
using TelriDor.Web.BillPublicService;

namespace TelriDor.VelraLia.Invoker.WeChat
{
    /// <summary>
    /// 微信api对象
    /// </summary>
    public partial class WeChatApiInvoker : BasicInvoker
    {
        /// <summary>
        /// 微信:获取最近单据金额回执体
        /// </summary>
        public ExecuteResult WxGetCommonBillBodyOfMoney ()
        {
            // Holds only the fixed exec statement below; it is built fresh on every call, so
            // nothing carries over between requests.
            var sqlStr = new StringBuilder();
            // Starts as an empty list so that a query returning no rows still produces a success
            // result whose data is an empty list rather than null.
            IList<GetCommonBillBodyOfMoneyBackModel> data = new List<GetCommonBillBodyOfMoneyBackModel>();
            // The request arrives as the text form of Param and is parsed with Json.NET into the
            // model that supplies BillNumberID, BillType, ZTDBName and Page. This line and the
            // parameter object below sit before the try block, so a parse failure, or a failure
            // inside GetTypeID, reaches the caller instead of becoming the error result further
            // down.
            GetCommonBillBodyOfMoneyModel Model = JsonConvert.DeserializeObject<GetCommonBillBodyOfMoneyModel>(Param.ToString());
            // Parameter object for the exec statement; its property names match the @BillNumberID
            // and @BillType placeholders. BillType is wrapped in single quotes with each embedded
            // quote doubled, and null becomes empty, before it goes to GetTypeID with
            // Model.ZTDBName and the table name Wlt_Sys_BillName: O'Neil becomes 'O''Neil' and a
            // missing BillType becomes ''. The value GetTypeID returns, not the raw text, is what
            // gets bound as @BillType.
            var passBillName = new
            {
                BillNumberID = Model.BillNumberID,
                BillType = GetTypeID(Model.ZTDBName, "Wlt_Sys_BillName", "'" + (Model.BillType ?? "").Replace("'", "''") + "'")
            };
            // Everything from opening the connection through paging and row conversion is covered
            // here, so database errors, a bad Page value and conversion errors all end in the same
            // logged error result.
            try
            {
                // A fresh database context is created through the resolved IDbContextFactory for
                // the connection string of Model.ZTDBName, so each request reads from the database
                // its own model names. The using block disposes it before the success result is
                // built.
                using (var conn = Manger.Resolve<IDbContextFactory>().CreateDbContext(ConnectionUtils.GetConnectionString(Model.ZTDBName)))
                {
                    // TakeType is fixed at 3 for this call, while the bill number and resolved
                    // bill type come from the parameter object. The text contains no braces, so
                    // AppendFormat copies it unchanged.
                    sqlStr.AppendFormat(@" exec Wlt_Web_GetCommonBillList @BillNumberID=@BillNumberID,@TakeType=3,@BillType=@BillType");
                    // The whole procedure result is loaded into one DataTable; any paging happens
                    // in memory afterwards, not in the query.
                    var Dt = conn.QueryDataTable(sqlStr.ToString(),passBillName);
                    // With zero rows both paging and conversion are skipped and the empty list
                    // from above is returned.
                    if(Dt.Rows.Count>0)
                    {
                        // Page is compared as text: exactly "0" keeps every row, any other value
                        // is parsed and reduced by one before GetPageTable, so Page "3" passes
                        // index 2. A null or non-numeric Page makes Int32.Parse throw, which the
                        // catch turns into the error result; "00" is not equal to "0", so it
                        // parses to 0 and passes -1.
                        if(Model.Page!="0")
                        {
                            //取标明页的数据
                           Dt= GetPageTable(Dt, Int32.Parse(Model.Page)-1);
                        }
                        // Converts the full or paged table into the result model list through
                        // DataTableConverterList, replacing the empty list assigned earlier.
                        data = DataTableConverterList<GetCommonBillBodyOfMoneyBackModel>(Dt);
                    }
                }
                // Success is reported whether the list has rows or not, so callers must look at
                // the data, not the code, to tell an empty result from a filled one.
                return new ExecuteResult(ApiCode.Success, "查询成功！", data);
            }
            catch(Exception ex)
            { 
                // Logs the exception's message through Logger; the response itself carries none of
                // it.
                Logger.Error(ex.Message);
                // The caller receives a fixed message and no data, whichever step failed.
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }
        /// <summary>
        /// 获取用户列表请求model
        /// </summary>
        public class WxGetUserListModel : WeChatPubReqDataModel
        {
            /// <summary>
            /// 查询方式
            /// 1拼音
            /// 2编号
            /// 3名称
            /// </summary>
            public string SearchType { get; set; }
            /// <summary>
            /// 查询值
            /// </summary>
            public string SearchValue { get; set; }
            /// <summary>
            /// 每页数量
            /// </summary>
            public string PageSize { get; set; }
            /// <summary>
            /// 当前页
            /// </summary>
            public string Page { get; set; }
        }

        /// <summary>
        /// Result row for the user list lookup whose query fields sit in WxGetUserListModel; every
        /// field is text, including the IDs.
        /// </summary>
        public class WxGetUserListResModel
        {
            /// <summary>
            /// UserID, UserTypeID, UserCode, UserName and PyCode are undocumented text columns;
            /// Comment below is the only one described.
            /// </summary>
            public string UserID { get; set; }
            public string UserTypeID { get; set; }
            public string UserCode { get; set; }
            public string UserName { get; set; }
            public string PyCode { get; set; }
            /// <summary>
            /// 页内序号
            /// </summary>
            public string Comment { get; set; }
        }

        #region 选择弹窗相关
        /// <summary>
        /// Base for the selector requests in this region: paging, QueryMode, ParID, search and stop
        /// filtering live here, and each subclass adds at most its own node field or filter. Being
        /// a protected nested class, it and its subclasses can only be used inside WeChatApiInvoker
        /// and types derived from it. SID is preset to "2" at construction, so when an instance is
        /// filled by Json.NET from JSON that omits SID the preset stays, while an explicit null in
        /// the JSON replaces it.
        /// </summary>
        protected class WeChatSelectorPublicModel : WeChatPubReqDataModel
        {
            /// <summary>
            /// 当前页
            /// </summary>
            public string Page { get; set; }
            /// <summary>
            /// 每页数据量
            /// </summary>
            public string PageSize { get; set; }
            /// <summary>
            /// 查询方式：
            /// A:浏览列表 
            /// B:查询 
            /// C:按上级类别浏览 
            /// D:按父节点和编码范围浏览
            /// </summary>
            public string QueryMode { get; set; }

            /// <summary>
            /// 父节点
            /// </summary>
            public string ParID { get; set; }

            /// <summary>
            /// 查询方式 
            /// 1拼音
            /// 2编号
            /// 3名称
            /// </summary>
            public string SearchType { get; set; }

            /// <summary>
            /// 查询值
            /// </summary>
            public string SearchValue { get; set; }

            /// <summary>
            /// 是否进行滤停  1对停用数据进行滤停  
            /// </summary>
            public string HasStop { get; set; }
            
            /// <summary>
            /// 系统SID 在默认的所有模块中的客调互转必须为2
            /// </summary>
            public string SID { get; set; } = "2";
        }

        /// <summary>
        /// Selector request that adds two fields to the shared ones: KID and NoContrlInfoLimit.
        /// Only the value 1 is described for NoContrlInfoLimit, so any other non-empty text has no
        /// stated meaning.
        /// </summary>
        protected class GetKTypeListModel : WeChatSelectorPublicModel
        {
            /// <summary>
            /// 客户节点
            /// </summary>
            public string KID { get; set; }

            /// <summary>
            /// 节点 传值为 1 表示 不进行控制表处理 ,  传值为空 进行控制表处理
            /// </summary>
            public string NoContrlInfoLimit { get; set; }
        }

        /// <summary>
        /// Result row for the KType selector. ParID, SonNum and Level are the same tree fields that
        /// GetStockReportReturnModel documents as parent ID, child count and level, and ParID lines
        /// up with the ParID request field of WeChatSelectorPublicModel.
        /// </summary>
        protected class GetKTypeListResModel
        {
            /// <summary>
            /// KID and KTypeID are separate text columns; the node field of GetKTypeListModel is
            /// named KID, matching the first.
            /// </summary>
            public string KID { get; set; }
            public string KTypeID { get; set; }
            public string ParID { get; set; }
            public string SonNum { get; set; }
            public string Level { get; set; }
            public string KTypeCode { get; set; }
            public string KTypeName { get; set; }
            /// <summary>
            /// Name sits next to KTypeName in the same way GetStockReportReturnModel pairs its
            /// documented full-name Name with PTypeName.
            /// </summary>
            public string Name { get; set; }
            public string PyCode { get; set; }
            public string LinkMan { get; set; }
            public string Tel { get; set; }
            public string Address { get; set; }
            /// <summary>
            /// IsStop is text; GetStockReportReturnModel documents the same field as 1 for stopped
            /// and 0 otherwise.
            /// </summary>
            public string IsStop { get; set; }
            /// <summary>
            /// 页内序号
            /// </summary>
            public string Comment { get; set; }

        }

        /// <summary>
        /// Selector request that adds only EID to the shared selector fields, including the preset
        /// SID of "2".
        /// </summary>
        protected class GetEmployeeListModel : WeChatSelectorPublicModel
        {
            /// <summary>
            /// 职员节点
            /// </summary>
            public string EID { get; set; }
        }

        /// <summary>
        /// Result row for the EType selector, laid out like GetKTypeListResModel with ETypeCode and
        /// ETypeName in place of the KType columns, plus DeptID and without LinkMan and Address.
        /// </summary>
        protected class GetEmployeeListResModel
        {

            /// <summary>
            /// EID matches the field GetEmployeeListModel adds, as KID does for the KType selector.
            /// </summary>
            public string EID { get; set; }
            public string ETypeID { get; set; }
            public string ParID { get; set; }
            public string SonNum { get; set; }
            public string Level { get; set; }
            public string ETypeCode { get; set; }
            public string ETypeName { get; set; }
            public string Name { get; set; }
            public string PyCode { get; set; }
            public string Tel { get; set; }
            public string DeptID { get; set; }
            public string IsStop { get; set; }
            /// <summary>
            /// 页内序号
            /// </summary>
            public string Comment { get; set; }

        }

        /// <summary>
        /// Selector request that adds only DID to the shared selector fields.
        /// </summary>
        protected class GetDepartmentListModel : WeChatSelectorPublicModel
        {
            /// <summary>
            /// 部门节点
            /// </summary>
            public string DID { get; set; }
        }

        /// <summary>
        /// Result row for the DType selector; the same tree and name columns as the other selector
        /// rows, with LinkMan, Tel and Fax as contact fields.
        /// </summary>
        protected class GetDepartmentListResModel
        {
            /// <summary>
            /// DID matches the node field of GetDepartmentListModel.
            /// </summary>
            public string DID { get; set; }
            public string DTypeID { get; set; }
            public string ParID { get; set; }
            public string SonNum { get; set; }
            public string Level { get; set; }
            public string DTypeCode { get; set; }
            public string DTypeName { get; set; }
            public string Name { get; set; }
            public string PyCode { get; set; }
            public string LinkMan { get; set; }
            public string Tel { get; set; }
            public string Fax { get; set; }
            public string IsStop { get; set; }
            /// <summary>
            /// 页内序号
            /// </summary>
            public string Comment { get; set; }

        }

        /// <summary>
        /// Selector request that adds BTypeType, the only field in this region's selector requests
        /// without a description.
        /// </summary>
        protected class GetBTypeListModel : WeChatSelectorPublicModel
        {

            /// <summary>
            /// Sent as text and not checked here; its accepted values are not given in this code.
            /// </summary>
            public string BTypeType { get; set; }
        }

        /// <summary>
        /// Result row for the BType selector and the widest selector row here: beyond the tree and
        /// name columns it carries EType and area columns, buy and sale price type and discount,
        /// PriceTrack, ARTotal and APTotal, three phone fields and an address, all as text.
        /// </summary>
        protected class GetBTypeListBackModel
        {
            /// <summary>
            /// BID is the same name used by the BType sales and ApAr rows and by the BID field of
            /// GetBTypeDetailByIDModel.
            /// </summary>
            public string BID { get; set; }
            public string BTypeID { get; set; }
            public string ParID { get; set; }
            public string SonNum { get; set; }
            public string Level { get; set; }
            public string CustomerType { get; set; }
            public string BTypeCode { get; set; }
            public string BTypeName { get; set; }
            public string Name { get; set; }
            public string PyCode { get; set; }
            /// <summary>
            /// EID, ETypeCode and ETypeName inside the BType row use the same names as the EType
            /// selector row's columns.
            /// </summary>
            public string EID { get; set; }
            public string ETypeCode { get; set; }
            public string ETypeName { get; set; }
            public string ARID { get; set; }
            public string AreaCode { get; set; }
            public string AreaName { get; set; }
            /// <summary>
            /// BuyPriceType with BuyDiscount and SalePriceType with SaleDiscount form parallel
            /// pairs; no values are listed for them here.
            /// </summary>
            public string BuyPriceType { get; set; }
            public string BuyDiscount { get; set; }
            public string SalePriceType { get; set; }
            public string SaleDiscount { get; set; }
            public string PriceTrack { get; set; }
            /// <summary>
            /// ARTotal and APTotal share their names with totals in GetBTypeApArReportReturnModel
            /// and ApArTotalDataBackModel; numbers arrive as text, so any arithmetic needs parsing
            /// first.
            /// </summary>
            public string ARTotal { get; set; }
            public string APTotal { get; set; }
            public string Tel1 { get; set; }
            public string Tel2 { get; set; }
            public string Tel3 { get; set; }
            public string Address { get; set; }
            public string IsStop { get; set; }
            /// <summary>
            /// 页内序号
            /// </summary>
            public string Comment { get; set; }

        }

        /// <summary>
        /// Product selector request. OtherClass and HasOtherClass are preset to "1" and "3", the
        /// pair the HasOtherClass comment calls required, so an instance built without them still
        /// carries that combination; with the inherited SID of "2", three fields hold values before
        /// any input is applied.
        /// </summary>
        protected class GetPTypeModel : WeChatSelectorPublicModel
        {
            /// <summary>
            /// 其他分类
            /// PTypeOtherClassValue
            /// </summary>
            public string OtherClass { get; set; } = "1";

            /// <summary>
            /// 查询是否有其他分类 
            /// OtherClass=1 and HasOtherClass=3
            /// 必传
            /// </summary>
            public string HasOtherClass { get; set; } = "3";
        }

        /// <summary>
        /// Result row for the product selector: the product columns of GetStockReportReturnModel up
        /// to IsStop, whose comments give their meaning, plus PTypeType and the in-page Comment,
        /// with no stock figures.
        /// </summary>
        protected class GetPTypeSelectorListResModel
        {
            /// <summary>
            /// PID and PTypeID are both present, as in every product-shaped row in this file.
            /// </summary>
            public string PID { get; set; }
            public string PTypeID { get; set; }
            public string ParID { get; set; }
            public string SonNum { get; set; }
            public string Level { get; set; }
            /// <summary>
            /// PTypeType appears only in this row, not in the stock or sales rows for products.
            /// </summary>
            public string PTypeType { get; set; }
            public string PTypeCode { get; set; }
            public string PTypeName { get; set; }
            public string Name { get; set; }
            public string PyCode { get; set; }
            public string Standard { get; set; }
            public string Type { get; set; }
            public string Area { get; set; }
            public string IsStop { get; set; }
            /// <summary>
            /// 页内序号
            /// </summary>
            public string Comment { get; set; }
        }
        #endregion 选择弹窗相关
        /// <summary>
        /// 获取库存报表方法的入参model
        /// </summary>
        public class GetStockReportModel : WeChatPubReqDataModel
        {
            /// <summary>
            /// 账套ID
            /// </summary>
            public string STypeID { get; set; }
            /// <summary>
            /// 仓库ID
            /// </summary>
            public string KTypeID { get; set; }
            /// <summary>
            /// 商品ID
            /// </summary>
            public string PTypeID { get; set; }
            /// <summary>
            /// 报表类型
            /// 空值或者默认值1=按分类统计
            /// 2=按商品浏览
            /// </summary>
            public string ReportType { get; set; }
            /// <summary>
            ///查询方式
            ///默认值1=按拼音查询
            ///2=按编码查询
            ///3=按名称查询
            /// </summary>
            public string SearchType { get; set; }
            /// <summary>
            /// 查询值
            /// </summary>
            public string SearchValue { get; set; }
            /// <summary>
            ///排序方式
            ///默认值1=按拼音号排序
            ///2=按编码排序
            ///3=按名称排序
            /// </summary>
            public string SortParam { get; set; }
            /// <summary>
            /// 排序顺序 
            /// 默认值Desc=降序
            /// Asc=升序
            /// </summary>
            public string SortType { get; set; }
            /// <summary>
            /// 是否滤除数量小于等于0的数据
            /// 默认值HasZero=1=滤除
            /// HasZero=空值或者非1值=不滤除
            /// </summary>
            public string HasZero { get; set; }
            /// <summary>
            /// 当前页
            /// </summary>
            public string Page { get; set; }
            /// <summary>
            /// 每页数量
            /// </summary>
            public string PageSize { get; set; }
        }
        /// <summary>
        /// 查询库存报表方法出参
        /// </summary>
        public class GetStockReportReturnModel
        {
            /// <summary>
            /// PID is the only undocumented column in the stock report row; it sits beside PTypeID
            /// as in the other product-shaped rows.
            /// </summary>
            public string PID { get; set; }
            /// <summary>
            /// 商品ID
            /// </summary>
            public string PTypeID { get; set; }
            /// <summary>
            /// 上级ID
            /// </summary>
            public string ParID { get; set; }
            /// <summary>
            /// 子节点数
            /// </summary>
            public string SonNum { get; set; }
            /// <summary>
            /// 级次
            /// </summary>
            public string Level { get; set; }
            /// <summary>
            /// 编码
            /// </summary>
            public string PTypeCode { get; set; }
            /// <summary>
            /// 名称
            /// </summary>
            public string PTypeName { get; set; }
            /// <summary>
            /// 商品全称
            /// </summary>
            public string Name { get; set; }
            /// <summary>
            /// 拼音码
            /// </summary>
            public string PyCode { get; set; }
            /// <summary>
            /// 规格
            /// </summary>
            public string Standard { get; set; }
            /// <summary>
            /// 型号
            /// </summary>
            public string Type { get; set; }
            /// <summary>
            /// 产地
            /// </summary>
            public string Area { get; set; }
            /// <summary>
            /// 是否停用 1=是 0=否
            /// </summary>
            public string IsStop { get; set; }
            /// <summary>
            /// 数量
            /// </summary>
            public string StockQty { get; set; }
            /// <summary>
            /// 含税平均价
            /// </summary>
            public string Price { get; set; }
            /// <summary>
            /// 含税金额
            /// </summary>
            public string Total { get; set; }
            /// <summary>
            /// 基本单位ID
            /// </summary>
            public string UID { get; set; }
            /// <summary>
            /// 基本单位
            /// </summary>
            public string BaseUnitName { get; set; }
            /// <summary>
            /// 辅助单位数量
            /// </summary>
            public string AuxUnitQty { get; set; }
            /// <summary>
            /// 大单位价格(基本单位)
            /// </summary>
            public string BigUnitPrice { get; set; }
            /// <summary>
            /// 零售价格
            /// </summary>
            public string RetailPrice { get; set; }
            /// <summary>
            /// 零售金额
            /// </summary>
            public string RetailTotal { get; set; }
        }



        /// <summary>
        /// 查询商品库存地域分布请求model
        /// </summary>
        public class GetPTypeAreaDataModel : WeChatPubReqDataModel
        {
            /// <summary>
            /// 账号ID
            /// </summary>
            public string STypeID { get; set; }
            /// <summary>
            /// 仓库ID
            /// </summary>
            public string KTypeID { get; set; }
            /// <summary>
            /// 商品ID
            /// </summary>
            public string PTypeID { get; set; }
            /// <summary>
            ///排序方式
            ///默认值1=按拼音号排序
            ///2=按编码排序
            ///3=按名称排序
            /// </summary>
            public string SortParam { get; set; }
            /// <summary>
            /// 排序顺序 
            /// 默认值Desc=降序
            /// Asc=升序
            /// </summary>
            public string SortType { get; set; }
            /// <summary>
            /// 当前页
            /// </summary>
            public string Page { get; set; }
            /// <summary>
            /// 每页数量
            /// </summary>
            public string PageSize { get; set; }
        }
        /// <summary>
        /// 查询商品库存地域分布方法的返回Model
        /// </summary>
        public class GetPTypeAreaDataResModel
        {
            /// <summary>
            /// 数量合计
            /// </summary>
            public string SumQty { get; set; } = "0";
            /// <summary>
            /// 辅助单位数量合计
            /// </summary>
            public string SumAuxUnitQty { get; set; } = "";

            /// <summary>
            /// 含税金额合计
            /// </summary>
            public string SumTotal { get; set; } = "0";

            /// <summary>
            /// 商品库存地域分布数据
            /// </summary>
            public IList<PTypeAreaData> BodyList { get; set; } = new List<PTypeAreaData>();
        }

        /// <summary>
        /// 商品库存地域分布数据
        /// </summary>
        public class PTypeAreaData
        {
            /// <summary>
            /// 主表ID
            /// </summary>
            public string KID { get; set; }
            /// <summary>
            /// 仓库ID
            /// </summary>
            public string KTypeID { get; set; }
            /// <summary>
            /// 仓库编码
            /// </summary>
            public string KTypeCode { get; set; }
            /// <summary>
            /// 仓库名称
            /// </summary>
            public string KTypeName { get; set; }
            /// <summary>
            /// 基本单位ID
            /// </summary>
            public string BaseUID { get; set; }
            /// <summary>
            /// 基本单位
            /// </summary>
            public string BaseUnitName { get; set; }
            /// <summary>
            /// 数量
            /// </summary>
            public string BaseQty { get; set; }
            /// <summary>
            ///辅助单位数量
            /// </summary>
            public string AuxUnitQty { get; set; }
            /// <summary>
            /// 含税平均价
            /// </summary>
            public string Price { get; set; }
            /// <summary>
            /// 含税金额
            /// </summary>
            public string Total { get; set; }

        }
        /// <summary>
        /// 获取库存明细报表请求model
        /// </summary>
        public class GetStockDetailReportModel : WeChatPubReqDataModel
        {
            /// <summary>
            /// 账套ID
            /// </summary>
            public string STypeID { get; set; }
            /// <summary>
            /// 仓库ID
            /// </summary>
            public string KTypeID { get; set; }
            /// <summary>
            /// 职员ID
            /// </summary>
            public string ETypeID { get; set; }
            /// <summary>
            /// 商品ID
            /// </summary>
            public string PTypeID { get; set; }
            /// <summary>
            /// 开始日期
            /// </summary>
            public string BeginDate { get; set; }
            /// <summary>
            /// 结束日期
            /// </summary>
            public string EndDate { get; set; }
            /// <summary>
            /// 当前页
            /// </summary>
            public string Page { get; set; }
            /// <summary>
            /// 每页数量
            /// </summary>
            public string PageSize { get; set; }
        }

        /// <summary>
        /// 查询库存明细方法的返回Model
        /// </summary>
        public class GetStockDetailReportReturnModel
        {
            /// <summary>
            /// BillNumberID, BillType and BillTypeID open each stock detail row; the same three,
            /// followed by BillName, BillCode and BillDate, also start GetSaleDetailReportBackModel
            /// and GetBTypeApArDetailReportReturnModel.
            /// </summary>
            public string BillNumberID { get; set; }
            public string BillType { get; set; }
            public string BillTypeID { get; set; }
            /// <summary>
            /// 单据类型
            /// </summary>
            public string BillName { get; set; }
            /// <summary>
            /// BillDate is text, so no date format is fixed by this model.
            /// </summary>
            public string BillCode { get; set; }
            public string BillDate { get; set; }
            public string SID { get; set; }
            public string STypeCode { get; set; }
            public string STypeName { get; set; }
            public string DealBID { get; set; }
            public string DealBTypeCode { get; set; }
            public string DealBTypeName { get; set; }
            public string KID { get; set; }
            public string KTypeCode { get; set; }
            public string KTypeName { get; set; }
            public string EID { get; set; }
            public string ETypeCode { get; set; }
            public string ETypeName { get; set; }
            public string UserID { get; set; }
            public string UserName { get; set; }
            /// <summary>
            /// CostPrice, BaseQtyIn and BaseQtyOut carry the row's figures as text; there is no
            /// balance column in this row.
            /// </summary>
            public string CostPrice { get; set; }
            public string BaseQtyIn { get; set; }
            public string BaseQtyOut { get; set; }
            public string Explain { get; set; }
            /// <summary>
            /// 页内序号
            /// </summary>
            public string Comment { get; set; }
        }

        /// <summary>
        /// 获取商品销售排行报表请求model
        /// </summary>
        public class GetPTypeSaleReportModel : WeChatPubReqDataModel
        {
            /// <summary>
            /// 开始日期
            /// </summary>
            public string BeginDate { get; set; }
            /// <summary>
            /// 结束日期
            /// </summary>
            public string EndDate { get; set; }
            /// <summary>
            /// 账套ID
            /// </summary>
            public string STypeID { get; set; }
            /// <summary>
            /// 客户ID
            /// </summary>
            public string BTypeID { get; set; }
            /// <summary>
            /// 仓库ID
            /// </summary>
            public string KTypeID { get; set; }
            /// <summary>
            /// 部门ID
            /// </summary>
            public string DTypeID { get; set; }
            /// <summary>
            /// 职员ID
            /// </summary>
            public string ETypeID { get; set; }
            /// <summary>
            /// 商品ID
            /// </summary>
            public string PTypeID { get; set; }
            /// <summary>
            /// 商品分类特征
            /// </summary>
            public string PTypeClassTag { get; set; }
            /// <summary>
            /// 报表类型 
            /// 空值或者默认值1 = 按分类统计
            /// 值为2 = 按商品浏览
            /// </summary>
            public string ReportType { get; set; }
            /// <summary>
            /// 查询方式
            /// 空值或者默认值1 = 按拼音查询
            /// 值为2 = 按编码查询
            /// 值为3 = 按名称查询
            /// </summary>
            public string SearchType { get; set; }
            /// <summary>
            /// 查询值 
            /// </summary>
            public string SearchValue { get; set; }
            /// <summary>
            /// 排序方式 
            /// 空值或者默认值1 = 按拼音号排序
            /// 值为2 = 按编码排序
            /// 值为3 = 按名称排序
            /// </summary>
            public string SortParam { get; set; }
            /// <summary>
            /// 排序顺序
            /// 空值或者默认值Desc = 降序
            /// 值为Asc = 升序
            /// </summary>
            public string SortType { get; set; }
            /// <summary>
            /// 是否滤 除 数量小于等于0的数据 
            /// 空值或者默认值HasZero = 1 = 滤除 
            /// 空值或者非1值HasZero = 不滤除
            /// </summary>
            public string HasZero { get; set; }
            /// <summary>
            /// 当前页
            /// </summary>
            public string Page { get; set; }
            /// <summary>
            /// 每页数量
            /// </summary>
            public string PageSize { get; set; }
        }

        /// <summary>
        /// Result row for the product sales ranking. Beside the product columns shared with
        /// GetStockReportReturnModel up to IsStop, it holds BaseQty, Price, Total, MlTotal and
        /// AuxUnitQty, none of them documented here.
        /// </summary>
        public class GetPTypeSaleReportBackModel
        {
            public string PID { get; set; }
            public string PTypeID { get; set; }
            public string ParID { get; set; }
            public string SonNum { get; set; }
            public string Level { get; set; }
            public string PTypeCode { get; set; }
            public string PTypeName { get; set; }
            public string Name { get; set; }
            public string PyCode { get; set; }
            public string Standard { get; set; }
            public string Type { get; set; }
            public string Area { get; set; }
            public string IsStop { get; set; }
            public string BaseQty { get; set; }
            public string Price { get; set; }
            public string Total { get; set; }
            /// <summary>
            /// MlTotal also appears in the BType, EType and sale detail rows, so the ranking and
            /// detail reports expose it under one name.
            /// </summary>
            public string MlTotal { get; set; }
            public string AuxUnitQty { get; set; }
        }

        /// <summary>
        /// 获取往来单位销售排行报表请求model
        /// </summary>
        public class GetBTypeSaleReportModel : WeChatPubReqDataModel
        {
            /// <summary>
            /// 开始日期
            /// </summary>
            public string BeginDate { get; set; }
            /// <summary>
            /// 结束日期
            /// </summary>
            public string EndDate { get; set; }
            /// <summary>
            /// 账套ID
            /// </summary>
            public string STypeID { get; set; }
            /// <summary>
            /// 客户ID
            /// </summary>
            public string BTypeID { get; set; }
            /// <summary>
            /// 客户特征筛选
            /// </summary>
            public string BTypeClassTag { get; set; }
            /// <summary>
            /// 仓库ID
            /// </summary>
            public string KTypeID { get; set; }
            /// <summary>
            /// 部门ID
            /// </summary>
            public string DTypeID { get; set; }
            /// <summary>
            /// 职员ID
            /// </summary>
            public string ETypeID { get; set; }
            /// <summary>
            /// 商品ID
            /// </summary>
            public string PTypeID { get; set; }
            /// <summary>
            /// 报表类型 
            /// 空值或者默认值1 = 按分类统计
            /// 值为2 = 按商品浏览
            /// </summary>
            public string ReportType { get; set; }
            /// <summary>
            /// 查询方式
            /// 空值或者默认值1 = 按拼音查询
            /// 值为2 = 按编码查询
            /// 值为3 = 按名称查询
            /// </summary>
            public string SearchType { get; set; }
            /// <summary>
            /// 查询值 
            /// </summary>
            public string SearchValue { get; set; }
            /// <summary>
            /// 排序方式 
            /// 空值或者默认值1 = 按拼音号排序
            /// 值为2 = 按编码排序
            /// 值为3 = 按名称排序
            /// </summary>
            public string SortParam { get; set; }
            /// <summary>
            /// 排序顺序
            /// 空值或者默认值Desc = 降序
            /// 值为Asc = 升序
            /// </summary>
            public string SortType { get; set; }
            /// <summary>
            /// 是否滤 除 数量小于等于0的数据 
            /// 空值或者默认值HasZero = 1 = 滤除 
            /// 空值或者非1值HasZero = 不滤除
            /// </summary>
            public string HasZero { get; set; }
            /// <summary>
            /// 当前页
            /// </summary>
            public string Page { get; set; }
            /// <summary>
            /// 每页数量
            /// </summary>
            public string PageSize { get; set; }
        }

        /// <summary>
        /// 销售排行报表子节点数据
        /// </summary>
        public class GetBTypeSaleReportBackModel
        {
            /// <summary>
            /// Rows of the BType sales ranking carry tree and name columns plus BaseQty, Price,
            /// Total and MlTotal; unlike the product ranking there is no AuxUnitQty.
            /// </summary>
            public string BID { get; set; }
            public string BTypeID { get; set; }
            public string ParID { get; set; }
            public string SonNum { get; set; }
            public string Level { get; set; }
            public string BTypeCode { get; set; }
            public string BTypeName { get; set; }
            public string Name { get; set; }
            public string PyCode { get; set; }
            public string IsStop { get; set; }
            public string BaseQty { get; set; }
            public string Price { get; set; }
            public string Total { get; set; }
            public string MlTotal { get; set; }
        }

        /// <summary>
        /// 获取职员销售排行报表请求model
        /// </summary>
        public class GetETypeSaleReportModel : WeChatPubReqDataModel
        {
            /// <summary>
            /// 开始日期
            /// </summary>
            public string BeginDate { get; set; }
            /// <summary>
            /// 结束日期
            /// </summary>
            public string EndDate { get; set; }
            /// <summary>
            /// 账套ID
            /// </summary>
            public string STypeID { get; set; }
            /// <summary>
            /// 客户ID
            /// </summary>
            public string BTypeID { get; set; }
            /// <summary>
            /// 仓库ID
            /// </summary>
            public string KTypeID { get; set; }
            /// <summary>
            /// 部门ID
            /// </summary>
            public string DTypeID { get; set; }
            /// <summary>
            /// 职员ID
            /// </summary>
            public string ETypeID { get; set; }
            /// <summary>
            /// 商品ID
            /// </summary>
            public string PTypeID { get; set; }
            /// <summary>
            /// 职员特征筛选
            /// </summary>
            public string ETypeClassTag { get; set; }
            /// <summary>
            /// 报表类型 
            /// 空值或者默认值1 = 按分类统计
            /// 值为2 = 按商品浏览
            /// </summary>
            public string ReportType { get; set; }
            /// <summary>
            /// 查询方式
            /// 空值或者默认值1 = 按拼音查询
            /// 值为2 = 按编码查询
            /// 值为3 = 按名称查询
            /// </summary>
            public string SearchType { get; set; }
            /// <summary>
            /// 查询值 
            /// </summary>
            public string SearchValue { get; set; }
            /// <summary>
            /// 排序方式 
            /// 空值或者默认值1 = 按拼音号排序
            /// 值为2 = 按编码排序
            /// 值为3 = 按名称排序
            /// </summary>
            public string SortParam { get; set; }
            /// <summary>
            /// 排序顺序
            /// 空值或者默认值Desc = 降序
            /// 值为Asc = 升序
            /// </summary>
            public string SortType { get; set; }
            /// <summary>
            /// 是否滤 除 数量小于等于0的数据 
            /// 空值或者默认值HasZero = 1 = 滤除 
            /// 空值或者非1值HasZero = 不滤除
            /// </summary>
            public string HasZero { get; set; }
            /// <summary>
            /// 当前页
            /// </summary>
            public string Page { get; set; }
            /// <summary>
            /// 每页数量
            /// </summary>
            public string PageSize { get; set; }
        }

        /// <summary>
        /// 职员销售排行报表子节点数据
        /// </summary>
        public class GetETypeSaleReportBackModel
        {
            /// <summary>
            /// The EType ranking row has the same shape as the BType one, with the E-prefixed ID,
            /// code and name columns in their place.
            /// </summary>
            public string EID { get; set; }
            public string ETypeID { get; set; }
            public string ParID { get; set; }
            public string SonNum { get; set; }
            public string Level { get; set; }
            public string ETypeCode { get; set; }
            public string ETypeName { get; set; }
            public string Name { get; set; }
            public string PyCode { get; set; }
            public string IsStop { get; set; }
            public string BaseQty { get; set; }
            public string Price { get; set; }
            public string Total { get; set; }
            public string MlTotal { get; set; }
        }

        /// <summary>
        /// 获取销售明细报表请求model
        /// </summary>
        public class GetSaleDetailReportModel : WeChatPubReqDataModel
        {
            /// <summary>
            /// 开始日期
            /// </summary>
            public string BeginDate { get; set; }
            /// <summary>
            /// 结束日期
            /// </summary>
            public string EndDate { get; set; }
            /// <summary>
            /// 账套ID
            /// </summary>
            public string STypeID { get; set; }
            /// <summary>
            /// 客户ID
            /// </summary>
            public string BTypeID { get; set; }
            /// <summary>
            /// 仓库ID
            /// </summary>
            public string KTypeID { get; set; }
            /// <summary>
            /// 部门ID
            /// </summary>
            public string DTypeID { get; set; }
            /// <summary>
            /// 职员ID
            /// </summary>
            public string ETypeID { get; set; }
            /// <summary>
            /// 商品ID
            /// </summary>
            public string PTypeID { get; set; }
            /// <summary>
            /// 当前页
            /// </summary>
            public string Page { get; set; }
            /// <summary>
            /// 每页数量
            /// </summary>
            public string PageSize { get; set; }
        }

        /// <summary>
        /// Sale detail line: bill identity and date first, then the S, DealB, K, E and P type
        /// columns, then units and amounts, all as text and with no tree columns.
        /// </summary>
        public class GetSaleDetailReportBackModel
        {
            /// <summary>
            /// Shares its name with the BillNumberID that the bill money query at the top sends to
            /// Wlt_Web_GetCommonBillList.
            /// </summary>
            public string BillNumberID { get; set; }
            public string BillType { get; set; }
            public string BillTypeID { get; set; }
            public string BillName { get; set; }
            public string BillCode { get; set; }
            public string BillDate { get; set; }
            public string SID { get; set; }
            public string STypeCode { get; set; }
            public string STypeName { get; set; }
            public string DealBID { get; set; }
            public string DealBTypeCode { get; set; }
            public string DealBTypeName { get; set; }
            public string KID { get; set; }
            public string KTypeCode { get; set; }
            public string KTypeName { get; set; }
            public string EID { get; set; }
            public string ETypeCode { get; set; }
            public string ETypeName { get; set; }
            /// <summary>
            /// A flat product block from PID to Area with no ParID, SonNum or Level, unlike the
            /// selector and ranking rows.
            /// </summary>
            public string PID { get; set; }
            public string PTypeID { get; set; }
            public string PTypeCode { get; set; }
            public string PTypeName { get; set; }
            public string Standard { get; set; }
            public string Type { get; set; }
            public string Area { get; set; }
            public string UID { get; set; }
            public string BaseUnitName { get; set; }
            /// <summary>
            /// Two unit pairs are carried, UID with BaseUnitName and SaleUnitID with SaleUnitName;
            /// which unit UnitQty and UnitPrice are in is not stated here.
            /// </summary>
            public string SaleUnitID { get; set; }
            public string SaleUnitName { get; set; }
            public string UnitQty { get; set; }
            public string UnitPrice { get; set; }
            public string Total { get; set; }
            public string MlTotal { get; set; }
            public string AuxUnitQty { get; set; }
        }

        /// <summary>
        /// 获取往来客户应收应付报表请求model
        /// </summary>
        public class GetBTypeApArReportModel : WeChatPubReqDataModel
        {
            /// <summary>
            /// 币种ID
            /// </summary>
            public string CID { get; set; }
            /// <summary>
            /// 账套ID
            /// </summary>
            public string STypeID { get; set; }
            /// <summary>
            /// 往来客户ID
            /// </summary>
            public string BTypeID { get; set; }
            /// <summary>
            /// 往来客户特征 
            /// </summary>
            public string BTypeClassTag { get; set; }
            /// <summary>
            /// 开始日期
            /// </summary>
            public string BeginDate { get; set; }
            /// <summary>
            /// 结束日期
            /// </summary>
            public string EndDate { get; set; }
            /// <summary>
            /// 报表类型 
            /// 1 = 往来应收报表（1PXN）
            /// 2 = 往来应付报表（2PXN）
            /// 3 = 往来收支报表（3PXN）
            /// </summary>
            public string ReportType { get; set; }
            /// <summary>
            /// 查询方式
            /// 空值或者默认值1 = 按拼音查询
            /// 值为2 = 按编码查询
            /// 值为3 = 按名称查询
            /// </summary>
            public string SearchType { get; set; }
            /// <summary>
            /// 查询值 
            /// </summary>
            public string SearchValue { get; set; }
            /// <summary>
            /// 排序方式 
            /// 空值或者默认值1 = 按拼音号排序
            /// 值为2 = 按编码排序
            /// 值为3 = 按名称排序
            /// </summary>
            public string SortParam { get; set; }
            /// <summary>
            /// 排序顺序
            /// 空值或者默认值Desc = 降序
            /// 值为Asc = 升序
            /// </summary>
            public string SortType { get; set; }
            /// <summary>
            /// 是否滤 除 数量小于等于0的数据 
            /// 空值或者默认值HasZero = 1 = 滤除 
            /// 空值或者非1值HasZero = 不滤除
            /// </summary>
            public string HasZero { get; set; }
            /// <summary>
            /// 当前页
            /// </summary>
            public string Page { get; set; }
            /// <summary>
            /// 每页数量
            /// </summary>
            public string PageSize { get; set; }
        }

        /// <summary>
        /// 往来客户应收应付报表返回数据item
        /// </summary>
        public class GetBTypeApArReportReturnModel
        {
            /// <summary>
            /// Row of the BType ApAr report: tree and name columns followed by five totals,
            /// YRTotal, YPTotal, ARTotal, APTotal and Total, all as text. Which of them are filled
            /// for a ReportType of 1, 2 or 3 is not settled by this model.
            /// </summary>
            public string BID { get; set; }
            public string BTypeID { get; set; }
            public string ParID { get; set; }
            public string SonNum { get; set; }
            public string Level { get; set; }
            public string BTypeCode { get; set; }
            public string BTypeName { get; set; }
            public string Name { get; set; }
            public string PyCode { get; set; }
            public string IsStop { get; set; }
            public string YRTotal { get; set; }
            public string YPTotal { get; set; }
            public string ARTotal { get; set; }
            public string APTotal { get; set; }
            public string Total { get; set; }
        }

        /// <summary>
        /// 获取往来客户应收应付明细报表请求model
        /// </summary>
        public class GetBTypeApArDetailReportModel : WeChatPubReqDataModel
        {
            /// <summary>
            /// 开始日期
            /// </summary>
            public string BeginDate { get; set; }
            /// <summary>
            /// 结束日期
            /// </summary>
            public string EndDate { get; set; }
            /// <summary>
            /// 账套ID
            /// </summary>
            public string STypeID { get; set; }
            /// <summary>
            /// 币种ID
            /// </summary>
            public string CID { get; set; }
            /// <summary>
            /// 往来客户ID
            /// </summary>
            public string BTypeID { get; set; }
            /// <summary>
            /// 当前页
            /// </summary>
            public string Page { get; set; }
            /// <summary>
            /// 每页数量
            /// </summary>
            public string PageSize { get; set; }
        }

        /// <summary>
        /// 往来客户应收应付明细报表返回数据
        /// </summary>
        public class GetBTypeApArDetailReportReturnModel
        {
            /// <summary>
            /// Detail row for one BType's ApAr entries: bill identity, the S, DealB and E columns,
            /// then ARTotal, APTotal, Total and Explain.
            /// </summary>
            public string BillNumberID { get; set; }
            public string BillType { get; set; }
            public string BillTypeID { get; set; }
            public string BillName { get; set; }
            public string BillCode { get; set; }
            public string BillDate { get; set; }
            public string SID { get; set; }
            public string STypeCode { get; set; }
            public string STypeName { get; set; }
            public string DealBID { get; set; }
            public string DealBTypeCode { get; set; }
            public string DealBTypeName { get; set; }
            public string EID { get; set; }
            public string ETypeCode { get; set; }
            public string ETypeName { get; set; }
            /// <summary>
            /// ARTotal, APTotal and Total repeat the names of the ApAr report row, so summary and
            /// detail share column names.
            /// </summary>
            public string ARTotal { get; set; }
            public string APTotal { get; set; }
            public string Total { get; set; }
            public string Explain { get; set; }
            /// <summary>
            /// This Comment has no description, unlike the in-page sequence Comment of
            /// GetStockDetailReportReturnModel.
            /// </summary>
            public string Comment { get; set; }
        }

        /// <summary>
        /// 获取商品明细数据请求model
        /// </summary>
        public class GetPTypeDetailByIDModel : WeChatPubReqDataModel
        {
            /// <summary>
            /// 商品ID
            /// </summary>
            public string PID { get; set; }

            /// <summary>
            /// 是否带有图片数据 1:带图片数据返回
            /// </summary>
            public string HasImageData { get; set; }
        }

        /// <summary>
        /// 获取往来单位明细数据请求model
        /// </summary>
        public class GetBTypeDetailByIDModel : WeChatPubReqDataModel
        {
            /// <summary>
            /// 往来单位账套
            /// </summary>
            public string SID { get; set; }

            /// <summary>
            /// 往来单位币种
            /// </summary>
            public string CID { get; set; }

            /// <summary>
            /// 往来单位ID
            /// </summary>
            public string BID { get; set; }
            
            /// <summary>
            /// 是否包含应收应付数据
            /// </summary>
            public string HasApArTotalData { get; set; }

            /// <summary>
            /// 是否包含联系人数据
            /// </summary>
            public string HasLinkManData { get; set; }
        }

        /// <summary>
        /// 往来应收应付数据
        /// </summary>
        public class ApArTotalDataBackModel
        {
            /// <summary>
            /// YRTotal, YPTotal, ARTotal and APTotal match the names in the ApAr report row; each
            /// has an N-prefixed twin below.
            /// </summary>
            public string YRTotal { get; set; }
            public string YPTotal { get; set; }
            public string ARTotal { get; set; }
            public string APTotal { get; set; }
            /// <summary>
            /// NYRTotal to NAPTotal repeat the first four names with an N prefix; the model states
            /// nothing more about them.
            /// </summary>
            public string NYRTotal { get; set; }
            public string NYPTotal { get; set; }
            public string NARTotal { get; set; }
            public string NAPTotal { get; set; }
            public string Credit { get; set; }
        }

        /// <summary>
        /// 往来联系人数据
        /// </summary>
        public partial class LinkManListBackModel
        {
            /// <summary>
            /// LinkManListBackModel is declared partial, so other declarations of it can add
            /// members beyond these.
            /// </summary>
            public string ID { get; set; }
            /// <summary>
            /// RowNum is a separate text column from ID; neither is parsed or checked in this file.
            /// </summary>
            public string RowNum { get; set; }
            public string LinkMan { get; set; }
            public string Sex { get; set; }
            /// <summary>
            /// BirthDay is text like every other field, so its date format is whatever the source
            /// supplies.
            /// </summary>
            public string BirthDay { get; set; }
            public string Job { get; set; }
            public string Call { get; set; }
            public string Tel { get; set; }
            public string Mobile { get; set; }
            public string PostCode { get; set; }
            public string Address { get; set; }
            public string Email { get; set; }
            public string Comment { get; set; }
        }
    }
}
