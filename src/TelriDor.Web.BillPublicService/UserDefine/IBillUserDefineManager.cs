using System;
using System.Collections.Generic;

namespace TelriDor.Web.BillPublicService.UserDefine
{
    using DbConnection;
    using global::TelriDor.Web.BillPublicService.UserDefine.Entity;

    /// <summary>
    /// Saves the user-defined header and detail columns of a document on the caller's IDbContext,
    /// so the save commits or rolls back together with the document.
    /// </summary>
    public interface IBillUserDefineManager
    {
        /// <summary>
        /// 保存单据自定义栏位内容
        /// </summary>
        /// <param name="billnumberid">单据编号</param>
        /// <param name="billtype">单据类型</param>
        /// <param name="index">头部自定义栏位</param>
        /// <param name="details">明细自定义栏位</param>
        /// <param name="IDbContext">数据库连接</param>
        void CustomColumnsSave(Int64 billnumberid, int billtype, UserDefineBillIndexEntity index, List<UserDefineBillDetailEntity> details,  IDbContext IDbContext);

        /// <summary>
        /// 保存单据自定义栏位内容
        /// </summary>
        /// <param name="billnumberid">单据编号</param>
        /// <param name="billtype">单据类型</param>
        /// <param name="index">头部自定义栏位</param>
        /// <param name="details">明细自定义栏位</param>
        ///<param name="feeaccounts">费用帐自定义栏位</param>
        /// <param name="IDbContext">数据库连接</param>
        void CustomColumnsSave(Int64 billnumberid, int billtype, UserDefineBillIndexEntity index,
          List<UserDefineBillDetailEntity> details, List<UserDefineFeeAccountEntity> feeaccounts, IDbContext IDbContext);
    }
}
