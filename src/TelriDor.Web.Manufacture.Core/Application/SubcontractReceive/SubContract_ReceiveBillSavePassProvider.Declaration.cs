using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.GoodsStocks;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractReceive;


namespace TelriDor.Web.Manufacture.Core.Application.SubcontractReceive {
    public partial class SubContract_ReceiveBillSavePassProvider : SubcontractBaseBillPassVchProvider<SubcontractReceiveBillIndex_SaveDto, Bill_SubcontractIndex_Entity>, IPerThreadDependency { 

    }
}
