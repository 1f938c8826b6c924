/*
 * Contract for packet bills: save, post, load, binding packet models, batch fee generation, import
 * through a caller's IDbContext, and an AllModifySave and AllModifyPass pair. BindPacketModel
 * takes a nullable planned quantity, an int assembly type and a list of packet model IDs, and
 * returns the same output type as LoadBill. BatchAutoGenerateFee returns void.
 */
using TelriDor.Web.CoreModules.Core.Stocks.PacketBill.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.DbConnection;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Stocks.PacketBill.Domain
{
    public interface IPacketBillDomainService
    {
        //保存
        BillHandleResult Save(PacketBillEntity entity);

        //过账
        BillHandleResult Pass(PacketBillEntity entity);

        //加载审核单据
        PacketBillOutputEntity LoadBill(long billNumberID);

        //加载 包装型号 对应的创建模式、商品（配方）、包材、辅助物料
        PacketBillOutputEntity BindPacketModel(decimal? inputPlanQty, int assemblyType, List<int> packetModelIDs);

        //批量生成自动加载费用
        void BatchAutoGenerateFee(long billNumberID, IDbContext db);

        //加载导入单据
        TelriDor.ResultInfo ImportBill(IDbContext dbContext, PacketBillEntity entity);

        BillHandleResult AllModifySave(PacketBillEntity entity, IDbContext db);
        BillHandleResult AllModifyPass();
    }
}
