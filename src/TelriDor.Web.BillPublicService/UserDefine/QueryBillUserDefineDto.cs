/*
 * Base query naming a bill by its long BillNumberId and BillType enum; the selector and details
 * queries both extend it.
 */
using TelriDor;
using TelriDor.Web.Models;
using System;
#region 自定义 引用的命名空间

#endregion

namespace TelriDor.Web.BillPublicService.UserDefine
{
    [Serializable]
    public class QueryBillUserDefineDto : IDto, IModel
    {
        public QueryBillUserDefineDto()
        {
        }

        public long BillNumberId { get; set; }

        public BillType BillType { get; set; }
    }
}
