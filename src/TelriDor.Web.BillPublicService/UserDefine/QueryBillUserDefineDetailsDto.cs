/*
 * Extends the bill query with a list of int Ids, which the empty constructor leaves null until a
 * caller sets it.
 */
using TelriDor;
using System;
using System.Collections.Generic;

#region 自定义 引用的命名空间
#endregion

namespace TelriDor.Web.BillPublicService.UserDefine
{
    [Serializable]
    public class QueryBillUserDefineDetailsDto : QueryBillUserDefineDto, IDto
    {
        public QueryBillUserDefineDetailsDto()
        {
        }

        public List<int> Ids { get; set; }
    }
}
