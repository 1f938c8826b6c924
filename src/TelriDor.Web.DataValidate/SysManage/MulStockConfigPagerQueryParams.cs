/*
 * Serializable wrapper for a single int flag given to a pager query.
 */
using System;
using System.Web;

namespace TelriDor.Web.DataValidate.SysManage
{
    [Serializable]
    public class MulStockConfigPagerQueryParams
    {
        public int flag { get; set; }
    }
}
