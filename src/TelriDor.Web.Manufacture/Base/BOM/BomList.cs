/*
 * Prepares the BOM list page and serves its AJAX calls. Initialize builds the category tree, the
 * grid's data provider and the permission flags the page reads from Context. Delete, Audit and
 * ReverseAudit share one pattern: they check the matching permission flag, throw
 * UnauthorizedAccessException when it is false, and pass the BOM ids to the app service as one
 * comma-joined string. The other web methods read categories, detail trees, product info or print
 * data through the resolved services, or straight from the database in GetMaxUsercode.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Application.Base.BOM;
using TelriDor.Web.Manufacture.Core.Domain.Base.BOM;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BomOperateLog;
using System;
using System.Collections.Generic;
using System.Linq;


namespace TelriDor.Web.Manufacture.Base.BOM
{
    /// <summary>
    /// BOM list page: category tree, list data, permission flags and batch actions.
    /// </summary>
    [NeedLogin]
    public class BomList : BOMPage<StandardBOMPageParams>
    {
        /// <summary>
        /// Handles the detail, delete, audit, category, product and print calls. Service, the
        /// standard BOM service, is used only to load the category tree in Initialize.
        /// </summary>
        private readonly IBomAppService _appService;
        public BomList()
        {
            Service = Resolve<IStandardBomAppService>();
            _appService = Resolve<IBomAppService>();
        }
        public IStandardBomAppService Service { get; }
        public override void Initialize()
        {
            base.Initialize();
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;

            var bomTree = Service.GetBomTree();
            // The category tree is keyed by typeid and linked by parid, starts from the parent
            // value "root", and shows fullname as the node text.
            Context["BomParTree"] = new DbTreeDataSource(bomTree, "fullname", "typeid", "parid", "root");
            // The grid source is built from the current page params, so any filters they carry
            // shape the first list load.
            Context["Source"] = new StandardBomDataProvider(this.pageParams, false);
            Context["isView"] = LimitSetting.LIMIT_BOM_BASE_VIEW;
            Context["isAudit"] = LimitSetting.LIMIT_AUDIT_STANDARDBOM;
            Context["isAdd"] = LimitSetting.LIMIT_BOM_BASE_ADD;
            Context["isUpdate"] = LimitSetting.LIMIT_BOM_BASE_MODIFY;
            Context["isDelete"] = LimitSetting.LIMIT_BOM_BASE_DELETE;
            Context["isPrint"] = LimitSetting.LIMIT_BOM_BASE_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_BOM_BASE_EXPORT;
            // All three material buttons use the modify permission. Editing procedure salary also
            // needs process functions to be switched on in the user config.
            Context["showEditBtnMaterials"] = LimitSetting.LIMIT_BOM_BASE_MODIFY;
            Context["showEditProcedureSalary"] = LimitSetting.LIMIT_BATCH_MODIFY_PROCEDURESALARY&& UserConfigSetting.allowprocessfunction;
            Context["showAddBtnMaterials"] = LimitSetting.LIMIT_BOM_BASE_MODIFY;
            Context["showDelBtnMaterials"] = LimitSetting.LIMIT_BOM_BASE_MODIFY;
            Context["showbtnSubstitute"] = LimitSetting.LIMIT_SUBSTITUTESREL_BASE_VIEW;
            Context["Import"] = LimitSetting.LIMIT_BOM_BASE_IMPORT;
            
            // The BOM list starts out empty in the context.
            Context["BomList"] = null;
            Context["isallowprocessfunction"] = UserConfigSetting.allowprocessfunction;
        }


        [WebMethod]
        public object GetStandardBomDetail(StandardBOMReverseQueryParams request)
        {
            // Each detail row's parent is in pardetailid, and top-level rows have parent 0.
            return TreeView.GetNodeScriptData(new DbTreeDataSource(_appService.GetBomTreeByPid(request.PID), "fullname", "detailid", "pardetailid", 0));
        }



        [WebMethod]
        public object Delete(List<int> bomIds)
        {
            // Checking the permission here means a direct call without delete rights throws before
            // any id reaches the service, whatever flags the page showed.
            if (!LimitSetting.LIMIT_BOM_BASE_DELETE) throw new System.UnauthorizedAccessException();
            // Ids are sent to the service as one comma-joined string. An empty list gives "".
            var ids = string.Join(",", bomIds);
            return _appService.Delete(ids);
        }

        [WebMethod]
        public string GetMaxUsercode()
        {
            // Picks the highest code by string order, so "CB9" sorts above "CB10". An empty table
            // returns "".
            string v = @"select top 1 BomCode from Bas_BomIndex order by BomCode desc";
            string code = "";
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // ExecuteScalar gives null when the table has no rows, which is why the null check
                // below is needed.
                code = ctx.ExecuteScalar<string>(v);
            }
            if (code != null)
            {
                return code;
            }
            else
            {
                return "";
            }

        }


        [WebMethod]
        public TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.InDto.BomDetailsInfo GetProductOrSupplies(int pid)
        {
            // Returns the service's product info for the given pid unchanged.
            return _appService.GetProductInfo(pid);
        }

        [WebMethod]
        [BomOperationLog(BomOperationType.Auditing)]
        public BillResultOutput Audit(List<int> bomIds)
        {
            // Audit and ReverseAudit both check the same audit permission,
            // LIMIT_AUDIT_STANDARDBOM.
            if (!LimitSetting.LIMIT_AUDIT_STANDARDBOM) throw new System.UnauthorizedAccessException();
            var ids = string.Join(",", bomIds);
            // The same service call does both directions: 1 audits and 0 reverses the audit.
            return _appService.AuditOrReverseAudit(ids, 1);
        }

        [WebMethod]
        [BomOperationLog(BomOperationType.ReverseAudit)]
        public BillResultOutput ReverseAudit(List<int> bomIds)
        {
            // Needs the same audit permission as Audit, even though it undoes the audit.
            if (!LimitSetting.LIMIT_AUDIT_STANDARDBOM) throw new System.UnauthorizedAccessException();
            var ids = string.Join(",", bomIds);
            return _appService.AuditOrReverseAudit(ids, 0);
        }

        [WebMethod]
        public BillResultOutput DeleteBomType(int bomTypeId)
        {
            return _appService.DeleteBomType(bomTypeId);
        }

        [WebMethod]
        public object GetBomType()
        {
            var dtBomType = _appService.GetBomType(true, true);
            // Returns null instead of an empty tree when there are no categories.
            if (dtBomType == null || dtBomType.Rows.Count < 1)
            {
                return null;
            }

            // Uses the same column names and "root" parent as the category tree in Initialize, so
            // both trees have the same shape.
            return TreeView.GetNodeScriptData(new DbTreeDataSource(dtBomType, "fullname", "typeid", "parid", "root"));
        }

        /// <summary>
        /// 批量打印获取BOM结构数据
        /// </summary>
        /// <param name="PIds"></param>
        /// <returns></returns>
        [WebMethod]
        public CoreModules.UI.Tools.BacthPrint.BOM.BomTemplate.ResultMsg GetBomTemplate(CoreModules.UI.Tools.BacthPrint.BOM.BomTemplate.PidDto PIds)
        {
            // One context is shared by the data load and the template build, so both read from the
            // same connection.
            using (var ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var service = Resolve<IBomAppService>();
                // When the service returns null, an empty list is used instead, so the template is
                // built from no rows.
                var hashx = service.BacthBomPrint(PIds, ctx) ?? new List<CoreModules.UI.Tools.BacthPrint.BOM.BomIndexInfoDto>();
                List<HashObject> data = hashx.ToHashObjectList(false);
                return new CoreModules.UI.Tools.BacthPrint.BOM.BomTemplate().GetBomData(data, ctx, 1);
            }
        }
    }
}
