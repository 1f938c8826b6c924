/*
 * Backs the product price-parameter pages. A generic page helper exposes Ajax web methods that
 * load unit names and product unit data through IStypePmPriceService, which is fetched per call
 * from the module's dependency provider and released afterwards. The helper forwards save, import,
 * copy, batch-update and delete requests to an IStypePmPriceAppService resolved once in the
 * constructor. Stype_PmPriceInfo is the concrete login-protected page: its Initialize runs the
 * base initialization, then fills the page Context with the data source, unit names, the
 * double-unit setting, page parameters, column-title, read-only and button values, and price
 * display names. Display names come from Bas_PriceNameSet rows read in ID order, and built-in
 * names are used when that table has fewer than 19 rows or a name is blank.
 */
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.Dto.StypePriceInfo;
using TelriDor.Web.BasicConfigModules.Application.Services.StypePriceInfo;
using TelriDor.Web.BasicConfigModules.Base.Stype.Dtos;
using TelriDor.Web.BasicConfigModules.Base.Stype.PageActions;
using TelriDor.Web.BasicConfigModules.Base.Stype.Services;
using TelriDor.Web.BasicConfigModules.Base.StypePriceInfo.DataSource;
using TelriDor.Web.BasicConfigModules.Base.StypePriceInfo.PageRefrences;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator.BasicConfig;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections;
using System.Data;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.BasicConfigModules.Base.StypePriceInfo
{
    /// <summary>
    /// Generic base shared by the price-info pages; T is the page-permission type (an IPageLimit)
    /// and P the page-parameter type, both passed on to IocResolveBasicConfigPage.
    /// </summary>
    public class Stype_PmPIFPageHelper<T, P> : IocResolveBasicConfigPage<T, P>
        where T : TelriDor.Web.Core.Operator.Power.IPageLimit
        where P : TelriDor.Web.Core.Pages.PageBaseParams
    {
        /// <summary>
        /// Each read returns the module's default provider; the service-based methods below call
        /// GetService on it and dispose the returned wrapper before returning.
        /// </summary>
        private static IDependencyProvider Dependencies
        {
            get
            {
                return BasicConfigModuleDependencyProvider.Default;
            }
        }

        /// <summary>
        /// 商品价格参数 App 服务
        /// </summary>
        public IStypePmPriceAppService StypePmPriceAppService { get; private set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        public Stype_PmPIFPageHelper()
        {
            // Resolved once per page instance, so every app-service method below uses this same
            // object; the private setter means it is assigned only here.
            StypePmPriceAppService = this.Resolve<IStypePmPriceAppService>();
        }

        /// <summary>
        /// 获取单位名称
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string GetAllUnitsName()
        {
            // The using block releases the service wrapper as soon as the names are returned, so
            // each call obtains the service anew.
            using (var service = Dependencies.GetService<IStypePmPriceService>())
            {
                return service.Object.GetAllUnitsName();
            }
        }

        /// <summary>
        /// 获取单位名称
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetUnitsName(int pid)
        {
            using (var service = Dependencies.GetService<IStypePmPriceService>())
            {
                // Parameters are passed by name: OperatorId is the logged-in operator's EID taken
                // from the session, and pid is passed through exactly as the caller sent it.
                var param = new HashObject()
                {
                    {"OperatorId", SessionManager.EID},
                    {"pid", pid}
                };
                return service.Object.GetUnitsName(param);
            }
        }
        /// <summary>
        /// list转datatable
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static DataTable ToDataTable(IEnumerable list)
        {
            // Builds one column per public property of the element type and one row per item. The
            // element type comes from AsQueryable, so list must implement a generic
            // IEnumerable<X>. For example, a list of objects with Id (int) and Name (string) gives
            // columns Id and Name of those types, and two items give two rows; an empty list gives
            // the columns with no rows.
            var pList = new List<PropertyInfo>();
            var type = list.AsQueryable().ElementType;          
            //得到属性列表
            var dt = new DataTable();
            // pList keeps the properties in column order so each row can be filled by property
            // name in the loop below.
            Array.ForEach(type.GetProperties(), p => { pList.Add(p); dt.Columns.Add(p.Name, p.PropertyType); });
            foreach (var item in list)
            {
                //创建一个DataRow实例
                var row = dt.NewRow();
                //给row 赋值
                pList.ForEach(p => row[p.Name] = p.GetValue(item, null));
                //加入到DataTable
                dt.Rows.Add(row);
            }
            return dt;
        }
        /// <summary>
        /// 保存商品价格设置
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public int SavePriceInfo(StypePmPriceInput dto)
        {
            // The save runs first, so if it throws, ClearAll is never reached; ClearAll is called
            // without any key, so it is not limited to product entries.
            int result = StypePmPriceAppService.SavePriceInfo(dto);
            //保存成功后需清除商品档案的缓存
            Settings.CacheProvider.ClearAll();
            return result;
        }

        /// <summary>
        /// 获取商品单位信息
        /// </summary>
        /// <param name="dto">参数</param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetPtypeInfoUnits(StypePmPriceChangUnitDto dto)
        {
            using (var _stypePmPriceService = Dependencies.GetService<IStypePmPriceService>())
            {
                try
                {
                    // Any failure is rethrown as a plain Exception carrying only the original
                    // message, so callers see neither the original exception type nor its stack
                    // trace.
                    return _stypePmPriceService.Object.GetPtypeInfoUnits(dto);
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message.ToString());
                }
            }
        }

        /// <summary>
        /// 导入商品参数
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public int ImportPriceInfo(CopyStypePriceDto dto)
        {
            // Pure pass-through to the app service; unlike SavePriceInfo, this method does not
            // clear the cache.
            return StypePmPriceAppService.ImportPriceInfo(dto);
        }

        /// <summary>
        /// 复制商品参数
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public int CopyPriceInfoToOther(CopyPriceToOtherDto dto)
        {
            // Pure pass-through as well; no cache is cleared after copying.
            return StypePmPriceAppService.CopyPriceInfoToOther(dto);
        }

        /// <summary>
        /// 批量更新
        /// </summary>
        /// <param name="dto">数据包</param>
        /// <returns></returns>
        public bool SaveBatchUpdata(StypePmPriceBatchDto dto)
        {
            // Unlike its neighbours this method has no WebMethod attribute; in this document it is
            // called from Stype_PmPriceInfoBatchUpdate.Save after the dto's SQL text has been
            // built and checked.
            return StypePmPriceAppService.SaveBatchUpdata(dto);
        }

        /// <summary>
        /// 删除商品价格设置信息
        /// </summary>
        /// <param name="sid">序时sid</param>
        /// <returns></returns>
        [WebMethod]
        public int DeletePriceInfo(int sid)
        {
            return StypePmPriceAppService.DeletePriceInfo(sid);
        }
    }


    /// <summary>
    /// 商品价格调整
    /// </summary>
    [NeedLogin]
    public class Stype_PmPriceInfo : Stype_PmPIFPageHelper<StypePmPriceInfoPageAction, StypePmPriceInfoPageParams>
    {
        /// <summary>
        /// The base initialization runs before anything reads this.pageParams. The helpers after it
        /// each write their own distinct Context keys, so their order among themselves changes no
        /// value.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // The data source receives the same page parameters that are also exposed to the page
            // as "data".
            this.Context["StypePmPriceInfoDataSource"] = new StypePmPriceInfoDataSource(this.pageParams);
            // Unit names are loaded during initialization through the same web method the client
            // can call.
            this.Context["rmptypeid"] = GetAllUnitsName();
            this.Context["isdoubleunit"] = UserConfigSetting.DoubleUnit;
            this.Context["data"] = this.pageParams;

            SetColReplaceText();
            SetTextIsReadOnly();
            //设置按钮是否可见
            SetButtonIsVisible();
            SetPriceNameShow();
        }
        /// <summary>
        /// 设置默认价格表TITLE替换文本
        /// </summary>
        private void SetColReplaceText()
        {
            // Every price-column title replacement starts as an empty string; nothing in this
            // method sets a non-empty value.
            this.Context["prebuyprice1Text"] = "";
            this.Context["prebuyprice2Text"] = "";
            this.Context["prebuyprice3Text"] = "";
            this.Context["prebuyprice4Text"] = "";
            this.Context["prebuyprice5Text"] = "";
            this.Context["presaleprice1Text"] = "";
            this.Context["presaleprice2Text"] = "";
            this.Context["presaleprice3Text"] = "";
            this.Context["presaleprice4Text"] = "";
            this.Context["presaleprice5Text"] = "";
            this.Context["presaleprice6Text"] = "";
            this.Context["presaleprice7Text"] = "";
            this.Context["presaleprice8Text"] = "";
            this.Context["presaleprice9Text"] = "";
            this.Context["presaleprice10Text"] = "";
            this.Context["retailpriceText"] = "";
            this.Context["topsalepriceText"] = "";
            this.Context["lowsalepriceText"] = "";
            this.Context["topbuypriceText"] = "";
            this.Context["costpriceText"] = "";
            this.Context["gprofitText"] = "";
            this.Context["recpriceText"] = "";
            this.Context["referpriceText"] = "";

        }

        /// <summary>
        /// 设置文本框不可用
        /// </summary>
        private void SetTextIsReadOnly()
        {
            // All 21 flags in this group are set to false unconditionally; no setting or
            // permission is consulted.
            this.Context["br1"] = false;
            this.Context["br2"] = false;
            this.Context["br3"] = false;
            this.Context["br4"] = false;
            this.Context["br5"] = false;
            this.Context["bs1"] = false;
            this.Context["bs2"] = false;
            this.Context["bs3"] = false;
            this.Context["bs4"] = false;
            this.Context["bs5"] = false;
            this.Context["bs6"] = false;
            this.Context["bs7"] = false;
            this.Context["bs8"] = false;
            this.Context["bs9"] = false;
            this.Context["bs10"] = false;
            this.Context["bl1"] = false;
            this.Context["bl2"] = false;
            this.Context["bl3"] = false;
            this.Context["bl4"] = false;
            this.Context["brec"] = false;
            this.Context["referpriceReadOnly"] = false;
        }

        /// <summary>
        /// 设置按钮是否可见
        /// </summary>
        private void SetButtonIsVisible()
        {

            // Both flags are fixed to true; nothing here reads a setting or permission.
            bool showmod = true;
            bool sbgen = true;

            this.Context["showmod"] = showmod;
            this.Context["sbgen"] = sbgen;
        }


        private void SetPriceNameShow()
        {
            // Requires at least 19 rows; column index 2 is SetName, the third column selected by
            // the query.
            var dt = serachPriceNames();
            if (dt.Rows.Count >= 19)
            {
                // Rows 0–4 map to preset buy prices 1–5, row 5 to the top buy price (assigned last
                // below), rows 6–15 to preset sale prices 1–10, 16 to retail, 17 to top sale and
                // 18 to low sale; rows beyond 18 are ignored. A blank SetName, including DBNull
                // (which prints as an empty string), falls back to the built-in name; for example,
                // an empty SetName in row 6 gives preSalePrice1ShowName = 预设售价1.
                this.Context["preBuyPrice1ShowName"] = string.IsNullOrEmpty(dt.Rows[0][2].ToString()) ? "预设进价1" : dt.Rows[0][2].ToString();
                this.Context["preBuyPrice2ShowName"] = string.IsNullOrEmpty(dt.Rows[1][2].ToString()) ? "预设进价2" : dt.Rows[1][2].ToString();
                this.Context["preBuyPrice3ShowName"] = string.IsNullOrEmpty(dt.Rows[2][2].ToString()) ? "预设进价3" : dt.Rows[2][2].ToString();
                this.Context["preBuyPrice4ShowName"] = string.IsNullOrEmpty(dt.Rows[3][2].ToString()) ? "预设进价4" : dt.Rows[3][2].ToString();
                this.Context["preBuyPrice5ShowName"] = string.IsNullOrEmpty(dt.Rows[4][2].ToString()) ? "预设进价5" : dt.Rows[4][2].ToString();

                this.Context["preSalePrice1ShowName"] = string.IsNullOrEmpty(dt.Rows[6][2].ToString()) ? "预设售价1" : dt.Rows[6][2].ToString();
                this.Context["preSalePrice2ShowName"] = string.IsNullOrEmpty(dt.Rows[7][2].ToString()) ? "预设售价2" : dt.Rows[7][2].ToString();
                this.Context["preSalePrice3ShowName"] = string.IsNullOrEmpty(dt.Rows[8][2].ToString()) ? "预设售价3" : dt.Rows[8][2].ToString();
                this.Context["preSalePrice4ShowName"] = string.IsNullOrEmpty(dt.Rows[9][2].ToString()) ? "预设售价4" : dt.Rows[9][2].ToString();
                this.Context["preSalePrice5ShowName"] = string.IsNullOrEmpty(dt.Rows[10][2].ToString()) ? "预设售价5" : dt.Rows[10][2].ToString();
                this.Context["preSalePrice6ShowName"] = string.IsNullOrEmpty(dt.Rows[11][2].ToString()) ? "预设售价6" : dt.Rows[11][2].ToString();
                this.Context["preSalePrice7ShowName"] = string.IsNullOrEmpty(dt.Rows[12][2].ToString()) ? "预设售价7" : dt.Rows[12][2].ToString();
                this.Context["preSalePrice8ShowName"] = string.IsNullOrEmpty(dt.Rows[13][2].ToString()) ? "预设售价8" : dt.Rows[13][2].ToString();
                this.Context["preSalePrice9ShowName"] = string.IsNullOrEmpty(dt.Rows[14][2].ToString()) ? "预设售价9" : dt.Rows[14][2].ToString();
                this.Context["preSalePrice10ShowName"] = string.IsNullOrEmpty(dt.Rows[15][2].ToString()) ? "预设售价10" : dt.Rows[15][2].ToString();
                this.Context["retailPriceShowName"] = string.IsNullOrEmpty(dt.Rows[16][2].ToString()) ? "零售价" : dt.Rows[16][2].ToString();
                this.Context["topSalePriceShowName"] = string.IsNullOrEmpty(dt.Rows[17][2].ToString()) ? "最高售价" : dt.Rows[17][2].ToString();
                this.Context["lowSalePriceShowName"] = string.IsNullOrEmpty(dt.Rows[18][2].ToString()) ? "最低售价" : dt.Rows[18][2].ToString();
                this.Context["topBuyPriceShowName"] = string.IsNullOrEmpty(dt.Rows[5][2].ToString()) ? "最高进价" : dt.Rows[5][2].ToString();
            }
            else
            {
                // With fewer than 19 rows, including an empty table, none of the rows are used and
                // every name falls back to its built-in value.
                this.Context["preBuyPrice1ShowName"] = "预设进价1";
                this.Context["preBuyPrice2ShowName"] = "预设进价2";
                this.Context["preBuyPrice3ShowName"] = "预设进价3";
                this.Context["preBuyPrice4ShowName"] = "预设进价4";
                this.Context["preBuyPrice5ShowName"] = "预设进价5";

                this.Context["preSalePrice1ShowName"] = "预设售价1";
                this.Context["preSalePrice2ShowName"] = "预设售价2";
                this.Context["preSalePrice3ShowName"] = "预设售价3";
                this.Context["preSalePrice4ShowName"] = "预设售价4";
                this.Context["preSalePrice5ShowName"] = "预设售价5";
                this.Context["preSalePrice6ShowName"] = "预设售价6";
                this.Context["preSalePrice7ShowName"] = "预设售价7";
                this.Context["preSalePrice8ShowName"] = "预设售价8";
                this.Context["preSalePrice9ShowName"] = "预设售价9";
                this.Context["preSalePrice10ShowName"] = "预设售价10";
                this.Context["retailPriceShowName"] = "零售价";
                this.Context["topSalePriceShowName"] = "最高售价";
                this.Context["lowSalePriceShowName"] = "最低售价";
                this.Context["topBuyPriceShowName"] = "最高进价";
            }
        }
        private DataTable serachPriceNames()
        {

            // ORDER BY ID fixes the row positions that SetPriceNameShow relies on to map rows to
            // price fields.
            string sql = @" SELECT ps.FiledName,ps.DefaultName,ps.SetName FROM  Bas_PriceNameSet ps ORDER BY ps.ID ";

            // A new context is created per call and disposed once the table is filled; the query
            // takes no parameters.
            using (var context = IocInstance.Resolve<DbConnection.IDbContextFactory>().Create())
            {
                return context.QueryDataTable(sql);
            }

        }

    }
}
