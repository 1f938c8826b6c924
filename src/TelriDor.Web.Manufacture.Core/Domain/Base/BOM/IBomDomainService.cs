/*
 * Declares the domain service behind bills of materials. It reads BOM types, trees and product
 * info, and it loads, saves, deletes and audits BOMs. It also manages BOM types and runs batch
 * operations on BOM details and printing. The batch detail and print methods take an IDbContext
 * from the caller, so they run on the context the caller passes and not on one of their own.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.UI.Tools.BacthPrint.BOM;
using static TelriDor.Web.CoreModules.UI.Tools.BacthPrint.BOM.BomTemplate;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.InDto;
using TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.OutDto;
using TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.Validation;
using TelriDor.Web.Manufacture.Core.Domain.Base.BOM.Entity;
using System;
using System.Collections.Generic;
using System.Data;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.BOM
{
    public interface IBomDomainService:ITransientDependency
    {
        /// <summary>
        /// Both flags default to true, so a call with no arguments passes true for each.
        /// </summary>
        DataTable GetBomType(bool showAll = true, bool showUnclassified = true);

        /// <summary>
        /// 加载Bom树
        /// </summary>
        /// <param name="pid">根据物料产品查询</param>
        /// <returns></returns>
        DataTable GetBomTreeByPid(int pid);

        /// <summary>
        /// Returns the product info as a BomDetailsInfo for the given product id.
        /// </summary>
        BomDetailsInfo GetProductInfo(int pid);

        /// <summary>
        /// Returns typed BomTreeResult rows for a product, while GetBomTreeByPid returns the tree
        /// as a DataTable.
        /// </summary>
        List<BomTreeResult> GetBomListByPid(int pid);

        /// <summary>
        /// 获取基础资料物料清单
        /// </summary>
        /// <param name="bomId"></param>
        /// <returns></returns>
        BomIndexOutPutDto Load(int bomId);

        /// <summary>
        /// Loads by a log id rather than a BOM id, and returns the same output DTO as Load.
        /// </summary>
        BomIndexOutPutDto LoadLogBom(int logId);

        /// <summary>
        /// Looks the BOM up by product id and returns the same DTO that Load returns.
        /// </summary>
        BomIndexOutPutDto GetBomByPid(int pid);

        /// <summary>
        /// 保存基础资料物料清单
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        BillHandleResult Save(BomIndexEntity entity);

        /// <summary>
        /// The ids to delete arrive as one string.
        /// </summary>
        BillHandleResult Delete(string bomIds);

        /// <summary>
        /// Audit and reverse audit share this method: the ids arrive as one string and the integer
        /// status is passed with them.
        /// </summary>
        BillHandleResult AuditOrReverseAudit(string bomIds, int status);

        /// <summary>
        /// Returns nothing; the acting user id is passed in explicitly.
        /// </summary>
        void BomBatchEditMaterials(BatchEditMaterialsInput input, int userId);

        /// <summary>
        /// Returns product details as a PtypeInfoDto for the given product id.
        /// </summary>
        PtypeInfoDto QueryPtypeInfo(int pid);

        /// <summary>
        /// BOM types are handled through this loader and the save, update and delete methods below;
        /// the three writers return BillHandleResult.
        /// </summary>
        BomTypeOutPUtDto LoadBomType(int bomTypeId);

        BillHandleResult SaveBomType(BomTypeEntity entity);

        BillHandleResult UpdateBomType(BomTypeEntity entity);

        BillHandleResult DeleteBomType(int bomTypeId);

        /// <summary>
        /// Returns the maximum user code as a string.
        /// </summary>
        string GetMaxUsercode();

        /// <summary>
        /// pageparams is typed as a plain object, and the result comes back as a DataTable.
        /// </summary>
        DataTable GetLastOrNextBillInfo(int bomId,int flag,Object pageparams);

        /// <summary>
        ///  批量获取BOM清单信息
        /// </summary>
        /// <param name="bomIds"></param>
        /// <param name="dbContext"></param>
        /// <returns></returns>
        List<Tuple<int,int,int,string,string>> GetBomProductByIds(List<int> bomIds, IDbContext dbContext);

        /// <summary>
        ///  批量插入物料清单明细
        /// </summary>
        /// <param name="bomDetails"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        int BatchInsertBomDetail(List<BomDetailEntity> bomDetails, int userId, IDbContext dbContext);

        /// <summary>
        ///  查询物料清单是否已经存在
        /// </summary>
        /// <param name="bomId"></param>
        /// <param name="materialPid"></param>
        /// <param name="productPid"></param>
        /// <returns></returns>
        bool CheckRepeat(int bomId, int materialPid, int productPid, IDbContext dbContext);

        /// <summary>
        ///  批量删除数据
        /// </summary>
        /// <param name="id"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        int BatchDeleteBomDetail(int id, int bomId, int userId, IDbContext dbContext);

        /// <summary>
        /// 参照物料清单批量打印
        /// </summary>
        /// <param name="PIds"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        List<BomIndexInfoDto> BacthBomPrint(PidDto PIds, IDbContext db);
    }
}
