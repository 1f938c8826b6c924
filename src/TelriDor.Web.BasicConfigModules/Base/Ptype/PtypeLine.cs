/*
 * Backs the product archive grid page and its AJAX calls. Initialize fills the page Context with
 * permission flags, configuration switches, price-column masks and display names, then attaches a
 * paged data source built from the incoming page parameters. The web methods return paged rows
 * with image URLs, BOM material lists with stock totals, units, side products, stock quantities,
 * parent categories and a category tree, and they update stop status, delete records, generate
 * barcodes and batch-modify. Each method opens its own database context from the IoC factory and
 * disposes it before returning. Product id lists arrive as comma-separated text that the SQL
 * splits with f_split.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using System.Data;
using TelriDor.Repository;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.BasicConfigModules.Base.Ptype.PageRefrences;
using TelriDor.Web.BasicConfigModules.Base.Ptype.DataSources;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.BasicConfigModules.Base.Ptype;
using Galbenia.Web.Script.UI;
using TelriDor.Web.BillPublicService.UIServices;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.Core.GalbeniaImplementaction;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ptype;

namespace TelriDor.Web.BasicConfigModules.Base.Ptype
{
    /// <summary>
    /// 商品档案表格
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(PtypeLimitValidator), PtypePagePowerItem.SeePage)]
    public class PtypeLine : PTypePage<PTypeLinePageParams>
    {

        public override void Initialize()
        {
            // Base initialization runs before any of the entries below are written.
            base.Initialize();

            //是否显示子树
            Boolean IsShowTree = BaseUtils.GetTreeIsShow("Bas_PType");

            // 初始化权限数据
            #region 权限

            // 新建
            Context["isAdd"] = LimitSetting.LIMIT_PTYPE_BASE_ADD;
            //是否显示子树
            Context["IsShowTree"] = IsShowTree;
            // Each permission flag is copied as a boolean, so the client can hide actions the
            // operator may not perform.
            Context["isModify"] = LimitSetting.LIMIT_PTYPE_BASE_MODIFY;
            Context["isStop"] = LimitSetting.LIMIT_PTYPE_BASE_STOP;
            Context["isDelete"] = LimitSetting.LIMIT_PTYPE_BASE_DELETE;
            Context["isPrint"] = LimitSetting.LIMIT_PTYPE_BASE_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_PTYPE_BASE_EXPORT;
            //启用免录入
            Context["isFreeItem"] = LimitSetting.LIMIT_PTYPE_BASE_FREEITEM;
            //权限拒进
            Context["isStopBuy"] = LimitSetting.LIMIT_PTYPE_STOP_BUY;
            // The price flag comes from the price-management search permission, not from a product
            // permission.
            Context["isPrice"] = LimitSetting.LIMIT_PRICE_MANAGE_INFO_SEARCH;
            //"将客户代码生成助记码"
            Context["isUserCodeToEntyCode"] = LimitSetting.LIMIT_BASE_SET_USERCODETOENTRYCODE;

            //批量修改
            Context["isBatchModify"] = LimitSetting.LIMIT_BATCH_MODIFY_PTYPE_INFO
                && LimitSetting.LIMIT_PTYPE_BASE_MODIFY;
            // Cargo space management is offered only when the setting is on and the S9 version
            // check is false.
            Context["UsedCargo"] = UserConfigSetting.mngcargospace && !VersionInfo.IsS9Version();

            #endregion



            #region 价格

            // Adds the price-column masks and the configured price names.
            InitializePrePriceContext();

            #endregion



            #region 查询

            String path = Galbenia.Web.Script.Page.GetSkinFile("images/workbench/BomAdd.png", Session);
            pageParams.Path = path;
            Context["path"] = path;
            Context["PTypes"] = new PTypeLinePagerDataSource(pageParams);
            // From equal to 1 picks the linear-list title; any other value picks the query title.
            Context["Title"] = pageParams.From == 1 ? "商品档案线性列表" : "商品查询";
            // StopUse 0 labels the toggle as showing stopped records; any other value labels it as
            // hiding them.
            Context["ShowStopTitle"] = pageParams.StopUse == 0 ? "显示停用资料" : "不显示停用资料";
            Context["IsT9Version"] = VersionInfo.IsS9Version();
            Context["PermitedToModify"] = LimitSetting.LIMIT_PTYPE_BASE_MODIFY;
            Context["PermitedToStop"] = LimitSetting.LIMIT_PTYPE_BASE_STOP;
            Context["PermitedToDelete"] = LimitSetting.LIMIT_PTYPE_BASE_DELETE;

            //启用免录入
            Context["isfreeitem"] = UserConfigSetting.IsFreeItem;
            //序列号商品
            Context["IsStartSerial"] = UserConfigSetting.mngSerial && UserConfigSetting.SerialNumberFunction;
            //启用商品数字
            Context["UseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber;
            // 双计量单位
            Context["ifUseDoubleUnit"] = UserConfigSetting.DoubleUnit;
            // 获取当前用户对商品管理的权限范围
            Context["MangerPTypeID"] = ReturnUserRange();
            // 显示导航路径栏
            Context["ShowPath"] = pageParams.ShowPath;
            // The operator id comes from the session.
            Context["user"] = SessionManager.EID;
            // 商品库存管理方式
            Context["costing"] = UserConfigSetting.Costing == 4 ? true : false;

            // The value is an empty string when the operator may check cost prices and the "****"
            // mask otherwise.
            Context["fixedcostprice"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";

            // 商品分类是否启用
            Context["ProdcutClassify"] = SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999";

            //质检方案集
            Context["AllowQC"] = UserConfigSetting.AllowBuyQC || UserConfigSetting.AllowSelfMadeQC || UserConfigSetting.AllowSubcontractQC;

            #endregion
        }

        protected void InitializePrePriceContext()
        {
            // Every price column follows the same rule: an empty string when permitted, "****"
            // when not. Keys 1 to 6 use the buy-price permissions, 7 to 16 the ten sale-price
            // permissions, 17 to 19 retail, top and low sale price, and 20 the recprice
            // permission.
            Context["ReportSettings_CostPrice1"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE1 ? "" : "****";
            Context["ReportSettings_CostPrice2"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE2 ? "" : "****";
            Context["ReportSettings_CostPrice3"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE3 ? "" : "****";
            Context["ReportSettings_CostPrice4"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE4 ? "" : "****";
            Context["ReportSettings_CostPrice5"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE5 ? "" : "****";
            Context["ReportSettings_CostPrice6"] = LimitSetting.LIMIT_DEFAULT_TOPBUYPRICE ? "" : "****";

            Context["ReportSettings_CostPrice7"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE1 ? "" : "****";
            Context["ReportSettings_CostPrice8"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE2 ? "" : "****";
            Context["ReportSettings_CostPrice9"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE3 ? "" : "****";
            Context["ReportSettings_CostPrice10"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE4 ? "" : "****";
            Context["ReportSettings_CostPrice11"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE5 ? "" : "****";
            Context["ReportSettings_CostPrice12"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE6 ? "" : "****";
            Context["ReportSettings_CostPrice13"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE7 ? "" : "****";
            Context["ReportSettings_CostPrice14"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE8 ? "" : "****";
            Context["ReportSettings_CostPrice15"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE9 ? "" : "****";
            Context["ReportSettings_CostPrice16"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE10 ? "" : "****";

            Context["ReportSettings_CostPrice17"] = LimitSetting.LIMIT_DEFAULT_RETAILPRICE ? "" : "****";
            Context["ReportSettings_CostPrice18"] = LimitSetting.LIMIT_DEFAULT_TOPSALEPRICE ? "" : "****";
            Context["ReportSettings_CostPrice19"] = LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE ? "" : "****";
            Context["ReportSettings_CostPrice20"] = LimitSetting.LIMIT_CHECKRECPRICE ? "" : "****";

            // Uses the same permission as column 20 and is stored under a second key.
            Context["recpriceprice"] = LimitSetting.LIMIT_CHECKRECPRICE ? "" : "****";

            // The context is disposed once every price name has been copied into the page Context.
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                foreach (var item in context.Select("SELECT *FROM Bas_PriceNameSet"))
                {
                    // Each row adds a key made from filedname plus "name". A non-empty setname
                    // wins; otherwise defaultname is used. For example, a row with filedname "P1",
                    // setname "" and defaultname "Price" sets Context["P1name"] to "Price".
                    Context[item.GetValue<string>("filedname") + "name"] =
                        string.IsNullOrEmpty(item.GetValue<string>("setname")) ?
                        item.GetValue<string>("defaultname") : item.GetValue<string>("setname");
                }
            }


        }

        /// <summary>
        /// 查询商品表格数据
        /// </summary>
        /// <param name="EID"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public Object SelectPtypeLine(int EID, String param)
        {
            // The client sends the query parameters as JSON text, which is deserialized into the
            // same parameter type the page uses.
            var dto = Newtonsoft.Json.JsonConvert.DeserializeObject<PTypeLinePageParams>(param);
            var data = new PTypeLinePagerDataSource(dto);
            // Each call gets a new PagerId, so its data source does not share an id with the one
            // built in Initialize.
            data.PagerId = Guid.NewGuid().ToString();
            // PageNo counts from 1, so the offset is (PageNo - 1) * PageSize. For example, page 3
            // with size 20 starts at row 40 and takes 20 rows.
            object result = data.GetItemList((dto.PageNo - 1) * dto.PageSize, dto.PageSize);


            // The item list is turned into a DataTable so that an imageurl column can be added to
            // every row.
            var item = new ExcelExportService().ItemListToTable(result);
            item.Columns.Add(new DataColumn() { ColumnName = "imageurl" });
            foreach (DataRow row in item.Rows)
            {
                // Only rows whose withpic text is "有" get an image URL; the others keep an empty
                // imageurl. The pid must parse as an integer, or int.Parse throws.
                string withpic = row["withpic"].ToString();
                int pid = int.Parse(row["pid"].ToString());
                if (withpic == "有")
                {
                    var util = new BillUISearchUtil();
                    row["imageurl"] = util.GetImageUrl(pid);
                }
            }
            return item;
        }

        [WebMethod]
        public IHashObjectList GetProductMaterialList(int EID, int pid, int kid, int wid, string filter)
        {
            // Lists the sub-BOM of @pid, keeping only products in the session operator's managed
            // range. It adds the stock unit name, qty summed over warehouse @kid (or all
            // warehouses when kid is 0), and wqty summed over workshop @wid (or all workshops when
            // wid is 0). isnull turns a missing stock total into 0.
            string sql = @"select f.*,p.PID,p.FullName,p.UserCode,p.WithPic,p.IfUseGoodsNum,p.BaseUnitId as uid,p.ItemTypeid,p.StockUnitId,u.FullName as stockunitname,
                            isnull((select SUM(Qty) from Main_GoodsStocks_Qty where PID=p.PID and (KID=@kid or @KID = 0)),0) as qty,
                            isnull((select SUM(Qty) from Main_GoodsStocks_Qty_WorkShop where PID=p.PID and (WID=@wid or @WID = 0)),0) as wqty 
                            from dbo.F_GetSubBomList(@pid,0,0,1) f 
                            inner join F_BaseGetManDetailPType(@eid) pm on f.PID=pm.PID 
                            inner join Bas_PType p on pm.PID=p.PID left join Bas_PType_Unit u on p.StockUnitId=u.UId ";
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@pid", pid);
            // The operator range uses the session EID, not the EID argument.
            p.Add("@eid", SessionManager.EID);
            p.Add("@kid", kid);
            p.Add("@wid", wid);
            p.Add("@filter", filter);
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var list= context.Select(sql, p);

                //加上图片地址
                foreach (var item in list)
                {
                    // Here withpic is read as a boolean, and the imageurl key is added only to
                    // rows that have a picture.
                    if (item.GetValue<bool>("withpic"))
                    {
                        var util = new BillUISearchUtil();
                        item["imageurl"] = util.GetImageUrl(item.GetValue<int>("pid"));
                    }
                }



                return list;
            }
            
        }

        [WebMethod]
        public IHashObjectList GetUnitListByPids(int EID, string pids)
        {
            // Returns each product's units from the assist table, limited to rows with RateType 0.
            // Aliases value and text are the names the client reads, and PID shows which requested
            // product each unit belongs to.
            string sql = @"select u.UId value,u.FullName text,u.UserCode,pua.PID,pua.UnitRate 
                           from Bas_PType_Unit u 
                           inner join Bas_PType_Unit_Assist pua on u.UId = pua.UId 
                           inner join f_split(@pids,',') p on pua.PID=p.a
                           where pua.RateType = 0 ";
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@pids", pids);
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return context.Select(sql, p);
            }
        }


        [WebMethod]
        public IHashObjectList GetPtypeSideProducts(string pids)
        {
            // For every requested product that has a BOM index entry, lists its BOM's side
            // products with quantity, share rate and base unit name. MainPID carries the requested
            // product id.
            string sql = @"select bom.PID as MainPID,bp.UserCode,bp.FullName,bd.PID,bd.Qty,bd.ShareRate,u.FullName as Unit from
                           bas_bomindex bom
                           inner join f_split(@pids,',') p on bom.PID = p.a
                           inner join Bas_BomDetail_SideProduct bd on bom.BomID = bd.BomID
                           inner join Bas_PType bp on bd.PID = bp.PID
                           inner join Bas_PType_Unit u on bp.BaseUnitId = u.UId ";
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@pids", pids);
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return context.Select(sql, p);
            }
        }
        [WebMethod]
        public IHashObjectList GetPtypeStockQty(int kid, string pids)
        {
            // Sums stock per product for warehouse @kid, or across all warehouses when kid is 0.
            // Products without stock rows are absent from the result. For example, pids "5,7"
            // where only 5 has stock give a single row.
            string sql = @"SELECT gs.PID,SUM(gs.Qty) as Qty FROM Main_GoodsStocks_Qty gs 
                           inner join f_split(@pids,',') p on gs.PID = p.a
                           WHERE (gs.KID = @kid or @kid = 0) Group By gs.PID ";
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@pids", pids).Add("@kid", kid);
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return context.Select(sql, p);
            }
            
        }
        [WebMethod]
        public IHashObjectList GetPtypeWorkShopQty(int wid, string pids)
        {
            // Same as the warehouse query, but it sums workshop stock and treats wid 0 as all
            // workshops.
            string sql = @"SELECT gs.PID,SUM(gs.Qty) as Qty FROM Main_GoodsStocks_Qty_WorkShop gs 
                           inner join f_split(@pids,',') p on gs.PID = p.a
                           WHERE (gs.WID = @wid or @wid = 0) Group By gs.PID ";
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@pids", pids).Add("@wid", wid);
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return context.Select(sql, p);
            }
        }


        [WebMethod]
        public Object SelectPtypeParents(int EID)
        {
            // Picks the category list by the session operator's product range. The EID argument is
            // not used in the query.
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@EID", SessionManager.EID);

                // 如果是管理员
                string sql = "SELECT TOP 1 1 FROM SYS_LoginUser WHERE EID = @EID AND MangerPTypeID = '00000'";
                // TOP 1 1 returns at most one row, so any row means the operator's managed range
                // is "00000" and the full list applies.
                if ((context.Select(sql, param)).Count > 0)
                {
                    // Operators with the full range get every undeleted level-1 category that has
                    // child records.
                    return context.Select("SELECT PID,FullName,TypeID From Bas_Ptype P Where level = 1 and sonnum<>0 and P.deleted=0");
                }

                // 不是管理员的用户查询商品范围
                sql = @"SELECT	p.pid,P.TypeId,P.FullName
		                    FROM	SYS_PType_L L
		                    INNER JOIN Bas_PType  P ON P.TypeId LIKE L.TypeId + '%'
		                    WHERE	L.EID = @EID
				                    AND L.flag = 1 
				                    AND P.sonnum <> 0  and P.deleted=0";
                // Other operators get each undeleted category with children whose TypeId starts
                // with a TypeId granted to them with flag 1. For example, a granted "00001"
                // matches "00001" and "0000100002". No level filter applies here.
                return context.Select(sql, param);
            }
        }

        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            // The base id is discarded, so the config id is always "PtypeLine_0".
            var id = base.InitConfigId(entity);
            id = "PtypeLine";
            return String.Format("{0}_0", id);
        }


        /// <summary>
        /// 未删除但是因流转单据停用被停的数据
        ///  </summary>
        [WebMethod]
        public DataTable QueryStopInfo()
        {
            // Calls the same procedure the pager data source uses, from the root parent "00000"
            // with Deleted 1 and IsAll 1.
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var p = new SqlDbParameters();
                p.Add("@ParId", "00000");
                p.Add("@EID", SessionManager.EID);
                p.Add("@Deleted", 1);
                p.Add("@IsAll", 1);
                p.Add("@rootURL", Galbenia.Web.Common.WebUtils.AppRootPath);
                p.Add("@AccountID", SessionManager.AccountId());

                return context.QueryDataTable("Web_Bas_QueryPtype", p, null, null, CommandType.StoredProcedure);
            }
        }

        [WebMethod]
        public string UpdateStatus(HashObject data)
        {
            // The permission check comes before any database work. The method returns a message on
            // refusal and an empty string on success.
            if (!LimitSetting.LIMIT_PTYPE_BASE_STOP)
            {
                return "没有商品停用权限";
            }
           

            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var p = new SqlDbParameters();
                // The type value is written into the deleted column of every product listed in
                // pids, and the reviser and update time are stamped along with it.
                p.Add("@status", data.GetValue<int>("type"));
                p.Add("@pids", data.GetValue<string>("pids"));
                p.Add("@OperatorEID",SessionManager.EID);
                context.Execute("update p set p.deleted=@status,reviser = @OperatorEID,lastupdatetime =getdate() from bas_ptype p inner join f_split(@pids,',')f on p.PID=f.a",p);
            }
            return "";
        }

        /// <summary>
        /// 批量启用停用商品
        /// </summary>
        [WebMethod]
        public List<BatchHandleOutput> DeleteAll(HashObjectList data)
        {
            var result = new List<BatchHandleOutput>();

            // Each submitted item is expanded through GetSubLeafs from its typeid to a list of
            // typeids, and those are passed together to Delete. A missing typeid falls back to an
            // empty string.
            foreach (var item in data)
            {
                List<string> entityIds = BaseUtils.GetSubLeafs(item.GetValue<string>("typeid",string.Empty),
                    "Bas_PType").Select(x=>x.GetValue<string>("typeid")).ToList();
                var output = Delete(entityIds, true);
                // Total is the number of expanded typeids; Failed, Message and Id come from the
                // Delete result, and FullName from the submitted item.
                result.Add(new BatchHandleOutput
                {
                    Total = entityIds.Count,
                    Failed = output.Failed,
                    Message = output.Message,
                    Id = output.Id,
                    FullName= item.GetValue<string>("fullname","")
                });
            }
            return result;
        }

        [WebMethod]
        public void GenAllEntryCode(string typeIds)
        {
            // The typeIds text is passed unchanged as the @ParId of the barcode procedure,
            // together with the operator id.
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var p = new SqlDbParameters();
                p.Add("@OperatorID", SessionManager.EID);
                p.Add("@ParId", typeIds);
                context.ExecuteNonQueryProcedure("GP_CreateBarcode", p);
            }
               
        }

        /// <summary>
        /// 树
        /// </summary>
        [WebMethod]
        public Object TreeView()
        {
            // Builds the tree with fullname as the node text, typeid as the key and parid as the
            // parent link.
            return Galbenia.Web.Script.UI.TreeView.GetNodeScriptData(new DbTreeDataSource(
                BaseUtils.GetTreeViewData("00001", "Bas_PType", 0), "fullname", "typeid", "parid", "root"));
        }
        [WebMethod]
        public ResultInfo BatchModify(BatchModifyDto dto) {
            // Batch modification is delegated entirely to the application service.
            return PtypeAppService.BatchModify(dto);
        }

        [WebMethod]
        public List<HashObject> DeleteAll(List<HashObject> list)
        {
            // This overload takes a plain list and leaves deletion to the application service,
            // unlike the typeid-expanding overload above.
            return PtypeAppService.DeleteAll(list);
        }

        [WebMethod]
        public string CheckLimitAddCopyCategory(string parid, string typeName,int type)
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Any exception raised by the check procedure is caught and its message returned.
                // An empty string means the check passed.
                try
                {
                    SqlDbParameters sqlDbParameters = new SqlDbParameters();
                    sqlDbParameters.Add("@parid", parid);
                    sqlDbParameters.Add("@baseType", typeName);
                    sqlDbParameters.Add("@Type", type);
                    sqlDbParameters.Add("@OperatorID", SessionManager.EID);
                    context.ExecuteNonQueryProcedure("Web_CheckLimitAddCopyCategory", sqlDbParameters);
                    return "";
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }
        }

        [WebMethod]
        public string GetMaxUsercode(string partypeId)
        {
                //获取当前选中父类下最大的商品编号
                string sql = @"select top 1 UserCode from Bas_PType where ParId=@partypeId order by UserCode desc";
                var param = new SqlDbParameters();
                param.Add("@partypeId", partypeId);
                string result = "";
                using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                     // Codes are ordered as text, so with codes "8" and "12" the result is "8". An
                     // empty category gives null, which becomes an empty string.
                     result = context.ExecuteScalar<string>(sql, param);
                }
                if (result!=null)
                {
                    return result;
                }
                return "";
        }

        /// <summary>
        /// Values run 0 to 19 in order, then StopBuy is set to 21 and the rest follow to 36, so no
        /// member has the value 20.
        /// </summary>
        protected enum ModifyField
        {
            FullName = 0,
            Name,
            EntryCode,
            Standard,
            Type,
            Pycode,
            ProducingArea,
            Comment,
            SerialCount,
            UseFullifeDay,
            IfUseEntryCode,
            IfUseGoodsNum,
            IsService,
            IfSerial,
            BaseUnitId,
            SaleUnitId,
            BuyUnitId,
            StockUnitId,
            KtypeId,
            InventoryType,
            StopBuy = 21,
            CargoId,
            TurnoverDays,
            PtypeBrand,
            BtypeID,
            PTypeCategory,
            ProductManage,
            WorkShop,
            Subcontract,
            MinBuyQty,
            SubcontractPrice,
            CostMethod,
            StockType,
            GainItem,
            CostItem,
            Units
        }
    }
}
