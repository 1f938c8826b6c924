/*
 * Compares output detail rows by source bill only: two rows are equal when their source bill
 * number ID and source bill type both match.
 */
using System.Collections.Generic;
using TelriDor.DbConnection;
using JalviTec.Standard;
using TelriDor.Web.Logger;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;

using TelriDor.Web.Caches;
using Galbenia.Dependency;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyRequestBill.Domain
{
    /// <summary>
    /// 采购请购单 / 入库请求单 领域服务类
    /// </summary>
    public partial class BuyRequestBillDomainService : BillBaseDominService, IBuyRequestBillDomainService, ITransientDependency
    {
        private class CompareFromBill : IEqualityComparer<BuyRequestBillOutputDetailEntity>
        {
            public bool Equals(BuyRequestBillOutputDetailEntity a, BuyRequestBillOutputDetailEntity b)
            {
                return a.FromBillNumberID == b.FromBillNumberID && a.FromBillType == b.FromBillType;
            }
            public int GetHashCode(BuyRequestBillOutputDetailEntity obj)
            {
                // The constant hash places every row in one bucket, so hash-based sets and LINQ
                // set operators settle equality through Equals alone.
                return 1;
            }
        }
    }

}
