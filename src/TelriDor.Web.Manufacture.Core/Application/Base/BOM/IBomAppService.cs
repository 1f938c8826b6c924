using Galbenia.Dependency;
using TelriDor.Web.CoreModules.UI.Tools.BacthPrint.BOM;
using static TelriDor.Web.CoreModules.UI.Tools.BacthPrint.BOM.BomTemplate;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.InDto;
using TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.OutDto;
using System.Collections.Generic;
using System.Data;
using TelriDor.DbConnection;

namespace TelriDor.Web.Manufacture.Core.Application.Base.BOM
{
    /// <summary>
    /// 物料清单
    /// </summary>
    public interface IBomAppService : ITransientDependency
    {
        /// <summary>
        /// 物料清单类型
        /// </summary>
        /// <param name="showAll"></param>
        /// <param name="showUnclassified"></param>
        /// <returns></returns>
        DataTable GetBomType(bool showAll = true, bool showUnclassified = true);

        /// <summary>
        /// 查询物料BOM
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        DataTable GetBomTreeByPid(int pid);

        /// <summary>
        /// 物料BOM获取物料，工艺，供应商
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        BomDetailsInfo GetProductInfo(int pid);

        /// <summary>
        /// 加载物料清单
        /// </summary>
        /// <param name="bomId"></param>
        /// <returns></returns>
        BomIndexOutPutDto Load(int bomId);

        /// <summary>
        /// 加载操作日志物料清单
        /// </summary>
        /// <param name="logId"></param>
        /// <returns></returns>
        BomIndexOutPutDto LoadLogBom(int logId);

        /// <summary>
        /// 保存物料清单
        /// </summary>
        /// <param name="inPut"></param>
        /// <returns></returns>
        BillResultOutput Save(BomIndexInPutDto inPut);

        /// <summary>
        /// 删除物料清单
        /// </summary>
        /// <param name="bomIds"></param>
        /// <returns></returns>
        BillResultOutput Delete(string bomIds);

        /// <summary>
        /// 批量审核物料清单
        /// </summary>
        /// <param name="bomIds"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        BillResultOutput AuditOrReverseAudit(string bomIds, int status);

        /// <summary>
        /// BOM一键修改物料
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        object BomBatchEditMaterials(BatchEditMaterialsInput input, int userId);

        /// <summary>
        /// 查询物料
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        PtypeInfoDto QueryPtypeInfo(int pid);

        /// <summary>
        /// 加载物料清单类型
        /// </summary>
        /// <param name="bomTypeId"></param>
        /// <returns></returns>
        BomTypeOutPUtDto LoadBomType(int bomTypeId);

        /// <summary>
        /// 保存物料清单类型
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BillResultOutput SaveBomType(BomTypeInputDto input);

        /// <summary>
        /// 删除物料清单类型
        /// </summary>
        /// <param name="bomTypeId"></param>
        /// <returns></returns>
        BillResultOutput DeleteBomType(int bomTypeId);

        /// <summary>
        /// 获取物料清单最大编码
        /// </summary>
        /// <returns></returns>
        string GetMaxUsercode();

        /// <summary>
        /// 获取物料清单上一单或者下一单
        /// </summary>
        /// <param name="bomId"></param>
        /// <param name="flag"></param>
        /// <param name="pageparams"></param>
        /// <returns></returns>
        DataTable GetLastOrNextBillInfo(int bomId, int flag, object pageparams);

        /// <summary>
        /// 批量插入物料清单明细
        /// </summary>
        /// <param name="input"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        object BatchInsertBomDetail(BatchBomMaterialsAddInput input, int userId);

        /// <summary>
        /// 批量删除物料清单明细
        /// </summary>
        /// <param name="input"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        object BatchDeleteBomDetail(BatchBomMaterialsDelInput input, int userId);

        /// <summary>
        /// 批量物料清单打印
        /// </summary>
        /// <param name="PIds"></param>
        /// <returns></returns>
        List<BomIndexInfoDto> BacthBomPrint(PidDto PIds, IDbContext db);
    }
}
