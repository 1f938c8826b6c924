/*
 * Drives the order BOM setup page. Initialize replays a logged BOM snapshot when LogId is
 * positive. Otherwise it loads the order BOM for the bill and line, fills in maker, code and name
 * defaults for a BOM that has none yet, and builds the left tree. It then publishes the user
 * configuration flags and the list of grids to print. The tree comes from the order BOM rows when
 * any exist for the material, otherwise from GetBomTreeByPid with the order quantity, and LoadTree
 * makes the same choice for the client. The web methods forward to IOrderBomAppService, and Save
 * turns validation failures into an error result.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.CustomDesign;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Logger.BomOperateLog;
using TelriDor.Web.Manufacture.Core.Application.Base.OrderBom;
using TelriDor.Web.Manufacture.Core.Application.Base.OrderBom.Dto.InDto;
using TelriDor.Web.Manufacture.Core.Application.Base.OrderBom.Dto.OutDto;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Linq;

namespace TelriDor.Web.Manufacture.Base.OrderBom
{
    [NeedLogin, AuthorityProvider(typeof(OrderBomPageLimitValidator), OrderBomPagePowerItem.SeePage)]
    public class SetOrderBom : ParamsPagerController<SetOrderBomPageParams>
    {
        private readonly IOrderBomAppService _orderBomAppService;

        public SetOrderBom()
        {
            _orderBomAppService = Resolve<IOrderBomAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();
            Context["isExport"] = LimitSetting.LIMIT_ORDERBOM_BASE_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_ORDERBOM_BASE_PRINT;
            // A positive LogId switches the page to the logged snapshot, and the live BOM and tree
            // are not loaded at all.
            if (pageParams.LogId > 0)
            {
                LoadLogOrderBom(pageParams.LogId);
            }
            else
            {
                var orderBom = Load(pageParams.BillNumberId, pageParams.Id);
                // A non-zero order quantity from the page params replaces the loaded one. For
                // example, loaded 5 with param 0 stays 5, while param 3 gives 3.
                orderBom.OrderQty = pageParams.OrderQty == 0? orderBom.OrderQty: pageParams.OrderQty;
                if (orderBom != null)
                {
                    orderBom.Maker = orderBom.Maker >= 0 ? SessionManager.EID : orderBom.Maker;
                    orderBom.MakerName = string.IsNullOrEmpty(orderBom.MakerName) ? SessionManager.UserName : orderBom.MakerName;
                    // The BOM is treated as new only when BomId is 0 and both code and name are
                    // blank. It then gets the next code from GetMaxBomCode and a name made of the
                    // order product name, "-", BName and a fixed suffix.
                    if (orderBom.BomId == 0 && string.IsNullOrWhiteSpace(orderBom.BomCode) && string.IsNullOrWhiteSpace(orderBom.BomName))
                    {
                        orderBom.BomCode = _orderBomAppService.GetMaxBomCode();
                        orderBom.BomName = orderBom.OrderPName + "-" + orderBom.BName + "定制";

                    }
                }
                // The tree is built from pageParams.PId, so the pre-fill above and the tree both
                // come from the same bill, line and material.
                Context["BomTreeData"] = BomTreeData(pageParams.BillNumberId, pageParams.Id, pageParams.PId);
                Context["SetOrderBom"] = orderBom;
            }
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            Context["isallowprocessfunction"] = UserConfigSetting.allowprocessfunction;
            Context["isallowsideproductfunction"] = UserConfigSetting.allowsideproductfunction;

            // The print list always starts with "grid". For example, with both features enabled it
            // becomes "grid,gridproceduretype,gridsideproduct".
            var gridPrint = "grid";

            if (UserConfigSetting.allowprocessfunction)
                gridPrint += ",gridproceduretype";

            if (UserConfigSetting.allowsideproductfunction)
                gridPrint += ",gridsideproduct";

            Context["GridPrint"] = gridPrint;
        }
        public void LoadLogOrderBom(int logId)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Joins the operate log to its history row by log id, limited to bomtype 1.
                // detailjson holds the BOM DTO and detailjson2 holds the tree rows.
                var jsonData = db.QueryFirstOrDefault("select b.detailjson,b.detailjson2 from Bas_BomOperate_Log a inner join Bas_BomHistory_Log b on a.id=b.BomOperateLogID where a.id=@logId and a.bomtype=1", new { logId = logId });
                // When no log row matches, neither SetOrderBom nor BomTreeData is set in Context.
                if (jsonData != null)
                {
                    var jsontemp = ((string)jsonData.detailjson).ToObject<OrderBomOutPutDto>();
                    if (jsontemp.Procedures != null)
                    {
                        foreach (var procedure in jsontemp.Procedures)
                        {
                            // Each procedure's ProcedureFileStr is blanked before the snapshot is
                            // handed to the page.
                            procedure.ProcedureFileStr = "";
                        }
                    }
                    Context["SetOrderBom"] = jsontemp;
                    DataTable leftTreeDt = JsonToDataTable((string)jsonData.detailjson2);
                    // The snapshot tree uses the same column names and root value 0 as the live
                    // trees, so the view can treat both kinds of tree alike.
                    Context["BomTreeData"] = new DbTreeDataSource(leftTreeDt, "fullname", "detailid", "pardetailid", 0);
                }
            }
        }

        private DataTable JsonToDataTable(string strJson)
        {
            // The JSON must be an array of row objects; JArray.Parse throws on anything else.
            JArray jArray = JArray.Parse(strJson);
            DataTable dataTable = jArray.ToObject<DataTable>();
            return dataTable;
        }

        private DbTreeDataSource BomTreeData(long billNumberId, int id, int pid)
        {
            // The order BOM tree is queried here only to test whether it has rows, and
            // GetOrderBomData then queries it again.
            var dt = _orderBomAppService.GetOrderBomTreeByPid(pid, billNumberId, id);
            if (dt.Rows.Count <= 0)
            {
                // With no order BOM rows, the tree falls back to GetBomTreeByPid using the
                // quantity from the page params.
                return GetBomData(pid, pageParams.OrderQty);
            }
            else
            {
                return GetOrderBomData(pid, billNumberId, id);
            }
        }

        private DbTreeDataSource GetBomData(int pid, decimal orderQty)
        {
            var dt = _orderBomAppService.GetBomTreeByPid(pid, orderQty);
            DbTreeDataSource dataSource = new DbTreeDataSource(dt, "fullname", "detailid", "pardetailid", 0);
            return dataSource;
        }

        private DbTreeDataSource GetOrderBomData(int pid, long billNumberId, int id)
        {
            var dt = _orderBomAppService.GetOrderBomTreeByPid(pid, billNumberId, id);
            DbTreeDataSource dataSource = new DbTreeDataSource(dt, "fullname", "detailid", "pardetailid", 0);
            return dataSource;
        }

        [WebMethod]
        public OrderBomOutPutDto LoadNew(long billNumberId, int id)
        {
            OrderBomOutPutDto inputDto = Load(billNumberId, id);
            if (inputDto != null)
            {
                // Applies the same maker, code and name defaults as Initialize, this time after
                // the null check.
                inputDto.Maker = inputDto.Maker >= 0 ? SessionManager.EID : inputDto.Maker;
                inputDto.MakerName = string.IsNullOrEmpty(inputDto.MakerName) ? SessionManager.UserName : inputDto.MakerName;
                if (inputDto.BomId == 0 && string.IsNullOrWhiteSpace(inputDto.BomCode) && string.IsNullOrWhiteSpace(inputDto.BomName))
                {
                    inputDto.BomCode = _orderBomAppService.GetMaxBomCode();
                    inputDto.BomName = inputDto.OrderPName + "-" + inputDto.BName + "定制";

                }
            }
            return inputDto;
        }

        [WebMethod]
        public OrderBomOutPutDto Load(long billNumberId, int id)
        {
            var app = _orderBomAppService;
            return app.Load(billNumberId, id);
        }

        [WebMethod]
        public BillResultOutput Delete(string bomId)
        {
            return _orderBomAppService.Delete(bomId);
        }

        [WebMethod]
        public object LoadTree(long billNumberId, int id, int pid, decimal orderQty)
        {
            var dt = _orderBomAppService.GetOrderBomTreeByPid(pid, billNumberId, id);
            if (dt.Rows.Count <= 0)
            {
                // Unlike Initialize, the fallback tree here uses the order quantity sent by the
                // client, not the one in the page params.
                return TreeView.GetNodeScriptData(GetBomData(pid, orderQty));
            }
            else
            {
                return TreeView.GetNodeScriptData(GetOrderBomData(pid, billNumberId, id));
            }
        }

        /// <summary>
        /// 保存Bom
        /// </summary>
        [WebMethod, BomOperationLog(BomOperationType.Add)]
        public BillResultOutput Save(OrderBomInPutDto inPut)
        {
            var app = _orderBomAppService;
            try
            {
                return app.Save(inPut);
            }
            catch (ValidationException ex)
            {
                // Errors from all failed objects are flattened into one list and returned through
                // AsResult instead of letting the exception reach the client.
                return ex.Objects
                    .SelectMany(i => i.Errors)
                    .ToList()
                    .AsResult();
            }
        }

        [WebMethod]
        public PtypeInfoDto QueryPtypeInfo(int pid)
        {
            var app = _orderBomAppService;
            return app.QueryPtypeInfo(pid);
        }
        [WebMethod]
        public bool CheckBomTreePtype(int originalPid, int bomId, int changePid, bool IsModify)
        {
            return _orderBomAppService.CheckBomTreePtype(originalPid, bomId, changePid, IsModify);
        }

        [WebMethod]
        public bool CheckOrderBomCode(string code, int bomId)
        {
            return _orderBomAppService.CheckOrderBomCode(code, bomId);
        }

        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param, OrderBomListPageParams pageparams)
        {
            // Missing keys fall back to bomid -1, falg 1 and id 0. A null pageparams is replaced
            // by a default OrderBomListPageParams before the service call.
            int bomid = param.GetValue("bomid", -1);
            int falg = param.GetValue("falg", 1);
            int id = param.GetValue<int>("id", 0);
            return _orderBomAppService.GetLastOrNextBillInfo(bomid, id, falg, pageparams ?? new OrderBomListPageParams());
        }
    }
}
