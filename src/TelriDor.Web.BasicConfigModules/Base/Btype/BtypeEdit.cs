/*
 * Backs the page that edits a trading unit (customer or supplier) and the AJAX calls that page
 * makes. Initialize fills Context with the unit's data, its customer or supplier permission flags,
 * whether the form is read-only, whether OK is enabled, and the first, previous, next and last
 * BIDs taken from the list, line pager or bill rows the user came from. GetBTypeEntry repeats the
 * data and navigation part and returns it as one object, so the page can move to another unit
 * without reloading. The other web methods read and change picture, attachment and custom-field
 * rows, check whether a unit is already referenced, and pass saves to the app service.
 */
using Galbenia;
using Galbenia.Common;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Application.Dto.Btype;
using TelriDor.Web.BasicConfigModules.Application.Services.Btype;
using TelriDor.Web.BasicConfigModules.Base.Btype.DataSources;
using TelriDor.Web.BasicConfigModules.Base.Btype.PageRefrences;
using TelriDor.Web.CommonModules.BaseInfoFiles;
using TelriDor.Web.CommonModules.BaseExcelInfoConfig;
using TelriDor.Web.Config;
using TelriDor.Web.Config.BaseInfoCache;
using TelriDor.Web.Core.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.PictureManager;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BasicConfigModules.Base.CustomDesign;
using TelriDor.Web.BillPublicService.Common.Dto.PrePrice;

namespace TelriDor.Web.BasicConfigModules.Base.Btype
{
    /// <summary>
    /// 编辑往来单位（供应商和客户）页面。
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(BtypeLimitValidator), BtypePagePowerItemC.SeePage)]
    public class BtypeEdit : ParamsPagerController<BtypeEditPageParams>
    {        
        /// <summary>
        /// App service resolved once in the constructor; Save, ExistsUsercodeOrFullname and
        /// GetCustomValueDto delegate to it.
        /// </summary>
        IBtypeAppService btypeAppService { get; }

        protected IDependencyProvider Dependecies = BasicConfigModuleDependencyProvider.Default;
        /// <summary>
        /// Factory resolved in the constructor and passed to each BtypeEdit_InitDataBind, which
        /// reads the unit's form data.
        /// </summary>
        IDbContextFactory dbFactory = null;

        public BtypeEdit()
        {
            btypeAppService = Resolve<IBtypeAppService>();
            dbFactory = Resolve<IDbContextFactory>();

        }
        public override void Initialize()
        {
            // Base initialization runs first so pageParams is ready before any of the steps below
            // read it.
            base.Initialize();

            BtypeEdit_InitDataBind data_b = new BtypeEdit_InitDataBind(pageParams,dbFactory);

            //往来单位是客户还是供应商
            int iClient = GetBillType(pageParams.BId);
            // isClient is read from Bas_BType by BID; later code treats 1 as customer and 2 as
            // supplier.
            Context["isClient"] = iClient;

            // When the page is opened to view a bill's unit, the title is taken from isClient.
            // Otherwise the binder supplies the unit category title.
            if (pageParams.isBillLook == 1)
            {
                Context["title"] = (iClient == 1) ? "客户" : "供货商";
            }
            else
            {
                Context["title"] = data_b.GetTitle();//界面中标题(往来单位类别)
            }

            // The title text picks which permission set applies: the customer print, import and
            // export limits when it equals the customer title, and the supplier limits for
            // anything else.
            if (Context["title"].ToString() == "客户")
            {
                Context["isPrint"] = LimitSetting.LIMIT_CLIENT_BASE_PRINT;
                Context["isImport"] = LimitSetting.LIMIT_CLIENT_BASE_IMPORT;
                Context["isExport"] = LimitSetting.LIMIT_CLIENT_BASE_EXPORT;
                Context["ProdcutClassify"] = false;
            }
            else
            {
                Context["isPrint"] = LimitSetting.LIMIT_SUPPLY_BASE_PRINT;
                Context["isImport"] = LimitSetting.LIMIT_SUPPLY_BASE_IMPORT;
                Context["isExport"] = LimitSetting.LIMIT_SUPPLY_BASE_EXPORT;
                // Product classification is shown only on the supplier side, and only when the
                // system setting is "1" or "999".
                Context["ProdcutClassify"] = SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999";
            }

            //添加附件权限
            Context["fileuplimit"] = AppConfig.Current.MaxResponseFileMB;
            // Upload, download and delete permissions for attachments, sent to the page together
            // with the upload size limit.
            Context["LIMIT_ANNEX_UPLOAD"] = LimitSetting.LIMIT_ANNEX_UPLOAD;//添加权限
            Context["LIMIT_ANNEX_DOWNLOAD"] = LimitSetting.LIMIT_ANNEX_DOWNLOAD;//下载权限
            Context["LIMIT_ANNEX_DELETE"] = LimitSetting.LIMIT_ANNEX_DELETE;//删除权限


            //修改或增加，页面后部的标题显示
            Context["endtitle"] = "";

            //没有父级编码时，通过BID获取
            if (pageParams.BId > 0 && string.IsNullOrEmpty(pageParams.ParentTypeId))
            {
                // Only the first parid row is used. When BID matches no row the list is empty and
                // ParentTypeId stays empty.
                List<string> parentTypeIds = GetParentTypeid(pageParams.BId);
                if (parentTypeIds.Count > 0)
                {
                    pageParams.ParentTypeId = parentTypeIds[0].ToString();
                }
            }

            // GetData runs only after ParentTypeId may have been filled in from the database
            // above.
            var result = new BtypeEdit_InitDataBind(pageParams,dbFactory).GetData();

            //设置应收余额控制状态
            if (pageParams.Type == OperationType.Add || pageParams.Type == OperationType.Class)
            {
                // For Add and Class, the default receivable limit from the user configuration
                // replaces the loaded arlimit when that control is on.
                if (UserConfigSetting.ArlimitControl)
                {
                    result["arlimit"] = UserConfigSetting.ArLimit;
                }
            }

            if (pageParams.CopyType == 1)
            {
                // With CopyType 1 the parent comes from the page parameters rather than from the
                // loaded unit.
                result["parid"] = pageParams.ParentTypeId;
            }

            //附件
            result["details"] = GetBaseAttachFiles(result.GetValue<string>("bid"), (int)BaseExcelInfoType.往来单位, "").GetValue<HashObjectList>("details");
            // The attachment list is looked up by the loaded bid with an empty guid, and baseid
            // copies bid as an int for the page.
            result["baseid"] = result.GetValue<int>("bid");

            Context["BtypeData"] = result;

            Context["usedthirdpartypay"] = UserConfigSetting.UsedThirdPartyPay;
            Context["isexpresssettings"] = UserConfigSetting.UseBillelectronicsPrint;

            // A BID of zero or less means a new unit. Only a parent type id beginning with 00002
            // leaves the form editable.
            if (pageParams.BId <= 0)//增加新往来单位
            {
                //增加往来单位，当选择客户节点后增加按钮还可选中，会进入此分支
                if (pageParams.ParentTypeId.Substring(0, 5) == "00002")//增加单位的父级节点如果是供应商，则不可编辑
                {
                    Context["IsRead"] = false;//可编辑
                }
                else
                {
                    Context["IsRead"] = true;//不可编辑
                }
            }
            else//修改往来单位
            {

                // Copy-to-add keeps the plain title even though BID is set, because it creates a
                // new unit.
                if (pageParams.Type != OperationType.CopyToAdd)
                {
                    Context["endtitle"] = "--修改";
                }

                if (pageParams.Type == OperationType.Class)
                {
                    //分类时不让编辑。直接使用查看的界面
                    Context["IsRead"] = true;
                }
                else
                {
                    //修改往来单位的信息
                    if (pageParams.ParentTypeId.Substring(0, 5) == "00002" && !data_b.IfExistSon(pageParams.BId))//供应商，并且没有子节点（子节点就不能编辑往来对象）
                    {
                        // An existing unit is editable only if its parent id begins with 00002 and
                        // IfExistSon finds no child units. In any other case the form is
                        // read-only.
                        Context["IsRead"] = false;//可编辑
                    }
                    else
                    {
                        Context["IsRead"] = true;//不可编辑
                    }
                }
            }

            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;//是否是外币
            // The carrier field is shown only for the 00002 parent prefix and only when transport
            // is enabled in the user configuration.
            Context["IsVisCarrier"] = (pageParams.ParentTypeId.Substring(0, 5) == "00002" && UserConfigSetting.UseTransport);//是否可见承运商
            Context["showCredit"] = !UserConfigSetting.IfSType;//不固定信用额度
            // The order credit limit can be edited only while sonnum is 0. A unit with child units
            // gets a disabled field.
            Context["edarlimitEnable"] = result.GetValue<int>("sonnum", 0) == 0;//当供应商或客户存在下级时，则订单额度无效 

            // Sale and purchase price type lists, and the currencies from AC_CURRENCY, fill the
            // page's dropdowns.
            Context["SalePrePrices"] = Resolve<PriceNameSetUtils>().GetSalePriceTypeList();
            Context["BuyPrePrices"] = Resolve<PriceNameSetUtils>().GetBuyPriceTypeList();
            Context["Currencies"] = GetAC_CURRENCY();//中文币种名称

            //自定义字段控件初始化
            Context["customControls"] = CustomDesignHelper.GetCustomControls("2");

            //是否往来单位：增加，修改，分类和复制按钮有效性
            if (pageParams.Type == OperationType.Add || (pageParams.Type == OperationType.CopyToAdd && pageParams.CopyType == 0))//往来单位：增加
            {
                // Add, and copy-to-add with CopyType 0, check the add permission for the BtypeType
                // in the parameters (1 customer, 2 supplier). For operation types not covered by
                // any of these three branches, isokenabled is not set.
                Context["isokenabled"] = ((int)pageParams.BtypeType == 1 && LimitSetting.LIMIT_CLIENT_BASE_ADD || (int)pageParams.BtypeType == 2 && LimitSetting.LIMIT_SUPPLY_BASE_ADD);
            }
            else if (pageParams.Type == OperationType.Modify || pageParams.Type == OperationType.快速批量设置)//往来单位：修改
            {
                // Modify and quick batch setting check the modify permission against isClient read
                // from the database, not against BtypeType.
                Context["isokenabled"] = (iClient == 1 && LimitSetting.LIMIT_CLIENT_BASE_MODIFY || iClient == 2 && LimitSetting.LIMIT_SUPPLY_BASE_MODIFY);
            }
            else if (pageParams.Type == OperationType.Class || (pageParams.Type == OperationType.CopyToAdd && pageParams.CopyType == 1))//往来单位：分类
            {
                // Class, and copy-to-add with CopyType 1, check the classify permission by
                // BtypeType.
                Context["isokenabled"] = ((int)pageParams.BtypeType == 1 && LimitSetting.LIMIT_CLIENT_BASE_CLASSIFY || (int)pageParams.BtypeType == 2 && LimitSetting.LIMIT_SUPPLY_BASE_CLASSIFY);
            }

            // -1 means there is no target. The CanGo flags below treat any value of 0 or less as
            // unavailable.
            int prebid = -1;
            int nextbid = -1;
            int firstbid = -1;
            int lastbid = -1;
            int totalnum = -1;
            //来自列表页面，取翻页数据
            if (pageParams.FromPage == "list")
            {
                // The pager saved under PageId is queried again, and its default view is copied so
                // the row order matches what the user saw in the list.
                BtypeListPagerDataSource pager = GetPagerDataSource(pageParams.PageId) as BtypeListPagerDataSource;
                var dt = pager.GetQuery(false).DefaultView.ToTable();//获取往来单位类型
                // BID is matched as a string literal in the DataTable filter. When no row matches,
                // all four BIDs stay -1 and every navigation button is disabled.
                DataRow[] dr = dt.Select("BID='" + pageParams.BId + "'");
                if (dr.Length > 0)
                {
                    // The position of the current row is what lets the pager pick its neighbours
                    // in the same table.
                    int rowIndex = dt.Rows.IndexOf(dr[0]);
                    //非明细界面，显示上下翻页按钮，界面中的数据
                    prebid = pager.GetPreID(dt.Rows, rowIndex);
                    nextbid = pager.GetNextID(dt.Rows, rowIndex);
                    firstbid = pager.GetFirstID(dt.Rows);
                    lastbid = pager.GetLastID(dt.Rows);
                }
            }
            else if (pageParams.FromPage == "line")
            {
                // The line pager follows the same steps as the list pager, with its own data
                // source type.
                BtypeLinePagerDataSource pager = GetPagerDataSource(pageParams.PageId) as BtypeLinePagerDataSource;
                var dt = pager.GetQuery(false).DefaultView.ToTable();//获取往来单位类型
                DataRow[] dr = dt.Select("BID='" + pageParams.BId + "'");
                if (dr.Length > 0)
                {
                    int rowIndex = dt.Rows.IndexOf(dr[0]);
                    //非明细界面，显示上下翻页按钮，界面中的数据
                    prebid = pager.GetPreID(dt.Rows, rowIndex);
                    nextbid = pager.GetNextID(dt.Rows, rowIndex);
                    firstbid = pager.GetFirstID(dt.Rows);
                    lastbid = pager.GetLastID(dt.Rows);
                }
            }
            else if (pageParams.FromPage == "bill" && pageParams.rows != null && pageParams.rows.Count > 0)
            {
                // Rows sent back by a bill are matched on __rowIndex, not on BID, so the same unit
                // can appear on more than one bill line and still be told apart.
                var row = pageParams.rows.Find(t => t.__rowIndex == pageParams.__rowIndex);
                if (row != null)
                {
                    int index = pageParams.rows.IndexOf(row);
                    // At index 0 there is no previous row, so prebid stays -1. The last row
                    // likewise leaves nextbid at -1.
                    if (index > 0)
                    {
                        prebid = pageParams.rows[index - 1].Bid;
                    }
                    if (index < pageParams.rows.Count - 1)
                    {
                        nextbid = pageParams.rows[index + 1].Bid;
                    }
                    firstbid = pageParams.rows[0].Bid;
                    lastbid = pageParams.rows[pageParams.rows.Count - 1].Bid;
                }
            }


            Context["prebid"] = prebid;
            Context["nextbid"] = nextbid;
            Context["firstbid"] = firstbid;
            Context["lastbid"] = lastbid;
            Context["totalnum"] = totalnum;
            // Example: bill rows with BIDs 11, 12, 13 and the current row at index 1 (BID 12) give
            // prebid 11, firstbid 11, nextbid 13 and lastbid 13. BID 12 differs from 11 and 13, so
            // all four buttons are enabled. The bill __rowIndex clause keeps a button enabled when
            // the current BID equals the first or last BID but the row is not actually the first
            // or last one.
            Context["CanGoPre"] = prebid > 0 && (pageParams.BId != firstbid || (pageParams.FromPage == "bill" && pageParams.__rowIndex != 0)) ? "" : "gobtn-disabled";
            Context["CanGoNext"] = nextbid > 0 && (pageParams.BId != lastbid || (pageParams.FromPage == "bill" && pageParams.__rowIndex != pageParams.rows.Count - 1)) ? "" : "gobtn-disabled";
            Context["CanGoFirst"] = firstbid > 0 && (pageParams.BId != firstbid || (pageParams.FromPage == "bill" && pageParams.__rowIndex != 0)) ? "" : "gobtn-disabled";
            Context["CanGoLast"] = lastbid > 0 && (pageParams.BId != lastbid || (pageParams.FromPage == "bill" && pageParams.__rowIndex != pageParams.rows.Count - 1)) ? "" : "gobtn-disabled";

        }

        /// <summary>
        /// 获得往来单位类别 是客户还是供应商
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        private int GetBillType(int bid)
        {
            // Each helper opens its own context from the container and disposes it when the query
            // ends.
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@BID", bid);

                // Returns the isClient column of the unit with this BID. Initialize compares the
                // result with 1 and 2.
                return dbContext.ExecuteScalar<int>("SELECT isClient FROM Bas_BType WHERE BID = @BID", parameters);
            }
        }

        /// <summary>
        /// 获取币种信息
        /// </summary>
        /// <returns></returns>
        private IHashObjectList GetAC_CURRENCY()
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Returns every currency with its id, full name (as cfullname) and rate.
                return dbContext.Select("SELECT cid,fullname as cfullname,rate FROM AC_CURRENCY");
            }
        }

        /// <summary>
        /// 通过父级编码BID判断是否是承运商
        /// </summary>
        /// <param name="parid"></param>
        /// <returns></returns>
        private bool IfParidCarrier(string parid)
        {
            IHashObject row = new HashObject();
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@parid", parid);
                // The parent is looked up by typeid, not by BID.
                row = dbContext.SelectFirstRow("SELECT iscarrier FROM dbo.bas_btype where typeid=@parid"
                        , parameters);
            }

            // False when no unit has that typeid or when iscarrier is missing.
            return row != null && row.GetValue<bool>("iscarrier", false);
        }

        /// <summary>
        /// 通过BID获得父级typeid
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        private List<String> GetParentTypeid(int bid)
        {
            string sql = "select parid from dbo.Bas_BType WHERE BID = @bid";
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@bid", bid);
                // Buffered, so the rows are read before the context is disposed.
                return dbContext.Query<string>(sql, parameters, buffered: true).ToList();
            }
        }


        /// <summary>
        /// 删除之前判断该往来单位是否在往来对账单中引用
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        public bool IsBill_AddebtBillUser(int bid)
        {
            string sql = @"select COUNT(*) as count from Bill_AddebtBill where BID=@bid";
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@bid", bid);
                var result = dbContext.SelectFirstRow(sql, parameters);

                // Returns true when no Bill_AddebtBill row references the BID, and false when at
                // least one does.
                return result.GetValue<int>("count") > 0 ? false : true;
            }
        }

        /// <summary>
        /// 获取随机数BID
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string GetBtypePicMin()
        {
            // Draws random integers between 0 and 2147483647 until one is not used as a BID in
            // Bas_BType_Picture, then returns it as a string.
            string sql = @"declare @index int
select  @index=round( rand()*2147483647,0)
while exists (select * from Bas_BType_Picture where BID=@index)
begin
	set @index=round( rand()*2147483647,0)
end
select @index";
            var entryid = SessionManager.EID.ToString();
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return dbContext.ExecuteScalar<string>(sql);
            }
        }

        /// <summary>
        /// 获取拼音码
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetPinyinCode(string v)
        {
            // Thin wrapper so the page can build the pinyin code of typed text on the server.
            return StringUtils.GetPinyinCode(v, true);
        }

        #region  往来单位图片

        /// <summary>
        /// 装载图片
        /// </summary>
        /// <returns></returns>
        [WebMethod, NeedSyncProxy]
        public DataTable GetImgList(int bid)
        {
            DataTable dtbImgList = new DataTable();

            // Pictures are looked up by BID under the "btype" category of the picture manager.
            dtbImgList = IocInstance.Resolve<IPictureManager>().GetImgList(bid, "btype");

            return dtbImgList;
        }

        /// <summary>
        /// 查看图片信息
        /// </summary>
        /// <param name="id">_ID</param>
        /// <param name="bid">BID</param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject getPicInfo(int id, int bid)
        {

            IHashObject result = null;
            try
            {
                using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // Joins the unit's link row with the picture row to return PicID and
                    // StorageType. Both BID and _ID must match.
                    string sql = @"SELECT A.PicID,B.StorageType FROM Bas_BType_Picture A
                                   INNER JOIN Bas_Picture B ON A.PicID = B.PicID WHERE  A.BID=@BID AND  A._ID=@ID";
                    var parameters = new SqlDbParameters();
                    parameters.Add("@BID", bid);
                    parameters.Add("@ID", id);
                    result = dbContext.SelectFirstRow(sql, parameters);
                }
                return result;
            }
            catch (Exception err)
            {

                throw err;
            }

        }



        /// <summary>
        /// 物理删除往来单位图片
        /// </summary>
        /// <param name="picid">图片ID</param>
        /// <param name="folderid">图片文件夹ID</param>
        /// <returns></returns>
        [WebMethod]
        public ResultOutput DeletePicture(string picid, string folderid,int StoreType,int baseID)
        {
            // The units that use this picture as their default are read before deleting, because
            // the link rows may be gone afterwards.
            DataTable defaultPic = new DataTable();
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string strSql = "SELECT BID FROM Bas_BType_Picture WHERE IsDefault=1 AND PicID=@PicID";
                SqlDbParameters parames = new SqlDbParameters();
                parames.Add("@PicID", picid);
                defaultPic = dbContext.QueryDataTable(strSql, parames);
            }

            var result = new ResultOutput();
            result = IocInstance.Resolve<IPictureManager>().DeletePicture(picid, folderid,StoreType,baseID,UserConfigSetting.DeletePictureRelation);
            // The base info cache is refreshed only when the picture manager reports SUCCESS, and
            // then once for each unit that had it as default.
            if (result.Code == "SUCCESS")
            {
                if (defaultPic != null)
                {
                    for (int i = 0; i < defaultPic.Rows.Count; i++)
                    {
                        BaseInfoCacheSetting.SetCacheBaseInfo("bas_btype", defaultPic.Rows[i]["BID"].ToString());
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 检查图片是否被其他往来对象使用
        /// </summary>
        /// <param name="picID"></param>
        /// <returns></returns>
        [WebMethod]
        public int CheckPicRelative(int picID)
        {
            // Counts every link row for the picture, across all units, so the caller can tell
            // whether other units still use it.
            string sql = @"SELECT COUNT(*) FROM Bas_BType_Picture WHERE PicID=@PicID";
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@PicID", picID);
                return dbContext.ExecuteScalar<int>(sql, parameters);
            }
        }

        /// <summary>
        /// Removes one picture link from a unit. The result has re 0 and a success message, or re
        /// -1 and "no picture" when nothing was deleted.
        /// </summary>
        [WebMethod]
        public HashObject DelImg(int id, int bid)
        {
            var result = new HashObject();
            result["re"] = 0;
            result["msg"] = "图片删除成功！";

            int num = 0;
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@id", id);
                parameters.Add("@bid", bid);

                if (SessionManager.EID == 0)//测试企业ID
                {
                    // With EID 0 only the link row is deleted. The default picture and WithPic are
                    // left as they are.
                    num = dbContext.Execute("delete from Bas_BType_Picture where bid=@bid and  _id =@id", parameters);
                }
                else
                {
                    num = dbContext.Execute("delete from Bas_BType_Picture where bid=@bid and  _id =@id", parameters);

                    // If the deleted link was the default, the remaining link with the smallest
                    // _ID becomes the new default. The same parameter set serves every statement
                    // here.
                    if (Convert.ToInt32(dbContext.ExecuteFirstRowSQL("SELECT  COUNT(*) FROM Bas_BType_Picture WHERE BID =@bid AND IsDefault = 1", parameters)[0].ToString()) == 0)
                    {
                        dbContext.Execute($"UPDATE Bas_BType_Picture SET IsDefault=1 WHERE _ID IN( SELECT  TOP 1 _ID FROM Bas_BType_Picture WHERE BID =@bid ORDER BY _ID)", parameters);
                    }

                    string returnHid = dbContext.ExecuteFirstRowSQL("SELECT COUNT(*) FROM dbo.Bas_BType_Picture WHERE BID=@bid", parameters)[0].ToString();
                    // When the unit has no pictures left, WithPic is cleared on the unit itself.
                    if (System.Convert.ToInt32(returnHid) == 0)
                    {
                        dbContext.Execute("UPDATE dbo.Bas_BType SET WithPic=0 WHERE BID=@bid", parameters);
                    }
                }

                if (num == 0)
                {
                    result["re"] = -1;
                    result["msg"] = "无图片信息！";
                }
            }

            return result;
        }

        /// <summary>
        /// Sets or clears a unit's default picture and returns "SUCCESS" or "ERROR".
        /// </summary>
        [WebMethod]
        public string UpImageDefualt(int bid, int _id, int checkValue)
        {
            try
            {
                using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // A nonzero checkValue makes this picture the only default for the BID by
                    // clearing the flag on all other links.
                    string sql = @"UPDATE Bas_BType_Picture SET IsDefault=1 WHERE BID=@BID AND _ID=@_ID
                        UPDATE Bas_BType_Picture SET IsDefault = 0 WHERE BID = @BID AND _ID<> @_ID";
                    if (checkValue == 0)
                    {
                        // checkValue 0 only clears this link's flag, so the unit may end up with
                        // no default picture.
                        sql = $@"UPDATE Bas_BType_Picture SET IsDefault = 0 WHERE BID = @BID AND _ID = @_ID";
                    }
                    var parameters = new SqlDbParameters();
                    parameters.Add("@BID", bid);
                    parameters.Add("@_ID", _id);

                    // The cache is refreshed only when some row changed. If no link matched, the
                    // method returns "ERROR".
                    if (dbContext.Execute(sql, parameters) > 0)
                    {
                        //往来图片有变更时更新基础缓存表
                        BaseInfoCacheSetting.SetCacheBaseInfo("bas_btype", bid.ToString());
                        return "SUCCESS";
                    }
                    return "ERROR";
                }
            }
            catch (Exception err)
            {
                throw err;
            }
        }
        #endregion

        /// <summary>
        /// 获取自定义字段数据
        /// </summary>
        /// <param name="codeTypeID">下拉框分类ID</param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetCodeValue(int codeTypeID)
        {
            using (DbHelper db = DbHelper.GetContextDbHelper())
            {
                db.AddParameter("@codeTypeID", codeTypeID);

                // Only values not marked deleted are returned, sorted by ShowOrder so the dropdown
                // keeps its set order.
                return db.ExecuteSQL(@"select CodeValueID,CodeTypeID,CodeValue from Bas_CodeValue where CodeTypeID=@codeTypeID and Deleted=0 order by ShowOrder");
            }
        }

        /// <summary>
        /// 编辑往来单位基本信息-自定义字段
        /// </summary>
        /// <param name="id">往来单位BID</param>
        /// <returns></returns>
        [WebMethod]
        public CustomValueDto GetCustomValueDto(int id ) {
            return btypeAppService.GetCustomValueDto(id);
        }

        /// <summary>
        /// 判断是否已被使用
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>

        [WebMethod]
        public Boolean ifUsedByTrasportBill(int bid) {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // bid is an int, so the formatted SQL holds only digits. The check matches bills
                // of type '414' whose dealbtypeid or btypeid equals this unit's typeid.
                string sql = string.Format(@"if exists(select top 1 1 from billindex where (dealbtypeid=(select typeid from bas_btype where bid={0}) or btypeid=(select typeid from bas_btype where bid={0})) and billtype='414') select 1 else select 0  ", bid);
                // The script always selects 1 or 0, so the first column of the first row is
                // compared with "1".
                return dbContext.ExecuteFirstRowSQL(sql)[0].ToString() == "1" ? true : false;
            }
        }

        /// <summary>
        /// 判断委外单位是否被使用
        /// </summary>
        /// <param name="BID"></param>
        /// <returns></returns>
        [WebMethod]
        public bool CheckSubcontractBIDIsUsed(int BID) {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@BID", BID);

                // Any reference in these subcontract stock, bill, serial and MRP tables counts as
                // use. Bill_AddebtBill counts only for bill types 130 and 131.
                string sqlstr = @"IF EXISTS(
	                                        SELECT DealBID FROM Main_GoodsStocks_Subcontract WHERE DealBID=@BID
	                                        UNION ALL
	                                        SELECT DealBID FROM Bill_SubcontractOrderIndex WHERE DealBID=@BID
	                                        UNION ALL
	                                        SELECT DealBID FROM Ini_Main_GoodsStocks_Qty_Subcontract WHERE DealBID=@BID
	                                        UNION ALL
	                                        SELECT DealBID FROM Ini_Main_GoodsStocks_Subcontract WHERE DealBID=@BID
	                                        UNION ALL
	                                        SELECT DealBID FROM Main_InOutStockTable_Subcontract WHERE DealBID=@BID
	                                        UNION ALL
	                                        SELECT DealBID FROM Bill_SubcontractFeeBill WHERE DealBID=@BID
	                                        UNION ALL
	                                        SELECT DealBID FROM Bill_SubcontractIndex WHERE DealBID=@BID
	                                        UNION ALL
	                                        SELECT DealBID FROM Bill_SubcontractTaskBill_Product WHERE DealBID=@BID
	                                        UNION ALL
	                                        SELECT DealBID FROM Bill_SubcontractPlanBill WHERE DealBID=@BID
	                                        UNION ALL
	                                        SELECT DealBID FROM Bill_SubcontractShareFeeIndex WHERE DealBID=@BID
	                                        UNION ALL
	                                        SELECT DealBID FROM Main_GoodsStocks_Qty_Subcontract WHERE DealBID=@BID
	                                        UNION ALL 
	                                        SELECT SubcontractBID FROM dbo.Main_CruPtypeSerial WHERE SubcontractBID=@BID
                                            UNION ALL 
                                            SELECT BID FROM dbo.Bill_MRPSubcontract WHERE BID=@BID 
                                            UNION ALL
                                            SELECT BID FROM dbo.Bill_AddebtBill where BID=@BID AND Billtype in (130,131)
                                        )
                                        SELECT 1
                                        ELSE
                                        SELECT 0";

                if (dbContext.ExecuteScalar<int>(sqlstr, parameters) == 1)
                {
                    //被使用
                    return true;
                }
                else
                {
                    //未被使用
                    return false;
                }
            }
        }

        #region 往来单位保存

        /// <summary>
        /// 保存往来单位信息
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public SaveBtypeOutput Save(SaveBtypeInput dto)
        {
            // ImportType is overwritten with -999 before delegating, so a value sent by the client
            // is never passed on for saves made from this page.
            dto.ImportType = -999;
            return btypeAppService.Save(dto);
        }

        /// <summary>
        /// 检测编号类型是否存在
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public SaveBtypeOutput ExistsUsercodeOrFullname(SaveBtypeInput dto)
        {
            return btypeAppService.ExistsUsercodeOrFullname(dto);
        }

        //得到往来单位的信息（包括往来单位信息和供应商的新备注信息）
        [WebMethod]
        public IHashObject GetBTypeEntry(BtypeEditPageParams pageParams)
        {
            // Reloads one unit for in-page navigation. The pager and bill-row logic below is the
            // same as in Initialize, but the results go into the returned object instead of
            // Context.
            var result = new BtypeEdit_InitDataBind(pageParams,dbFactory).GetData();

            int prebid = -1;
            int nextbid = -1;
            int firstbid = -1;
            int lastbid = -1;
            int totalnum = -1;
            Random rnd = new Random();
            int i = rnd.Next(1, 10000);
            // Next(1, 10000) gives 1 to 9999, so imgrandom is a negative value from -9999 to -1
            // that changes on each call.
            result["imgrandom"] = -i;
            //来自列表页面，取翻页数据
            if (pageParams.FromPage == "list")
            {
                BtypeListPagerDataSource pager = GetPagerDataSource(pageParams.PageId) as BtypeListPagerDataSource;
                var dt = pager.GetQuery(false).DefaultView.ToTable();//获取往来单位类型
                DataRow[] dr = dt.Select("BID='" + pageParams.BId + "'");
                if (dr.Length > 0)
                {
                    int rowIndex = dt.Rows.IndexOf(dr[0]);
                    //非明细界面，显示上下翻页按钮，界面中的数据
                    prebid = pager.GetPreID(dt.Rows, rowIndex);
                    nextbid = pager.GetNextID(dt.Rows, rowIndex);
                    firstbid = pager.GetFirstID(dt.Rows);
                    lastbid = pager.GetLastID(dt.Rows);
                }
            }
            else if (pageParams.FromPage == "line")
            {
                BtypeLinePagerDataSource pager = GetPagerDataSource(pageParams.PageId) as BtypeLinePagerDataSource;
                var dt = pager.GetQuery(false).DefaultView.ToTable();//获取往来单位类型
                DataRow[] dr = dt.Select("BID='" + pageParams.BId + "'");
                if (dr.Length > 0)
                {
                    int rowIndex = dt.Rows.IndexOf(dr[0]);
                    //非明细界面，显示上下翻页按钮，界面中的数据
                    prebid = pager.GetPreID(dt.Rows, rowIndex);
                    nextbid = pager.GetNextID(dt.Rows, rowIndex);
                    firstbid = pager.GetFirstID(dt.Rows);
                    lastbid = pager.GetLastID(dt.Rows);
                }
            }
            else if (pageParams.FromPage == "bill" && pageParams.rows != null && pageParams.rows.Count > 0)
            {
                var row = pageParams.rows.Find(t => t.__rowIndex == pageParams.__rowIndex);
                if (row != null)
                {
                    int index = pageParams.rows.IndexOf(row);
                    if (index > 0)
                    {
                        prebid = pageParams.rows[index - 1].Bid;
                    }
                    if (index < pageParams.rows.Count - 1)
                    {
                        nextbid = pageParams.rows[index + 1].Bid;
                    }
                    firstbid = pageParams.rows[0].Bid;
                    lastbid = pageParams.rows[pageParams.rows.Count - 1].Bid;
                }
            }

            //附件
            result["details"] = GetBaseAttachFiles(result.GetValue<string>("bid"), (int)BaseExcelInfoType.往来单位, "").GetValue<HashObjectList>("details");
            // The attachment list and navigation flags sit on the returned record itself, so the
            // page can redraw its buttons from one response.
            result["baseid"] = result.GetValue<int>("bid");
            result["prebid"] = prebid;
            result["nextbid"] = nextbid;
            result["firstbid"] = firstbid;
            result["lastbid"] = lastbid;
            result["totalnum"] = totalnum;
            // Same rules as the Context flags in Initialize. "gobtn-disabled" is the value that
            // marks a button as unavailable.
            result["CanGoPre"] = prebid > 0 && (pageParams.BId != firstbid || (pageParams.FromPage == "bill" && pageParams.__rowIndex != 0)) ? "" : "gobtn-disabled";
            result["CanGoNext"] = nextbid > 0 && (pageParams.BId != lastbid || (pageParams.FromPage == "bill" && pageParams.__rowIndex != pageParams.rows.Count - 1)) ? "" : "gobtn-disabled";
            result["CanGoFirst"] = firstbid > 0 && (pageParams.BId != firstbid || (pageParams.FromPage == "bill" && pageParams.__rowIndex != 0)) ? "" : "gobtn-disabled";
            result["CanGoLast"] = lastbid > 0 && (pageParams.BId != lastbid || (pageParams.FromPage == "bill" && pageParams.__rowIndex != pageParams.rows.Count - 1)) ? "" : "gobtn-disabled";

            return result;
        }

        #endregion

        #region 文件上传方法
        /// <summary>
        /// 往来单位-新建
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <returns></returns>
        [WebMethod]
        public HashObject UpLoadSaveData(CommonModules.BaseInfoFiles.FileInfo fileInfo)
        {
            var upFile = new BaseUpFile();
            // BaseType is forced to the trading-unit type, so a value sent by the client is not
            // used.
            fileInfo.BaseType = (int)BaseExcelInfoType.往来单位;//往来单位
            return upFile.UpLoadSaveData(fileInfo);
        }
        /// <summary>
        /// Used by Initialize and GetBTypeEntry, which take only the "details" list from its
        /// result.
        /// </summary>
        public IHashObject GetBaseAttachFiles(string baseid, int basetype, string baseguid)
        {
            var upFile = new BaseUpFile();
            return upFile.GetBaseAttachFiles(baseid,  basetype,  baseguid);
        }
        /// <summary>
        /// Deletes an attachment row through BaseUpFile and returns its int result unchanged.
        /// </summary>
        [WebMethod]
        public int DeleteRowData(IHashObject row)
        {
            var upFile = new BaseUpFile();
            return upFile.DeleteRowData(row);
        }
        #endregion

    }
}
