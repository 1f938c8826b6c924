using TelriDor.DbConnection;

namespace TelriDor.Web.BillPublicService.AttachFiles
{
    /// <summary>
    /// 单据关联附件的相关管理操作
    /// </summary>
    public interface IBillAttachFilesManager
    {
        #region 单据关联附件的相关管理操作

        /// <summary>
        /// 单据保存：附件关联单据附件（保存附件与单据关系）
        /// </summary>
        /// <param name="context"></param>
        void SaveAnnex(DomainEntityContext<SaveAnnexEntity> context);

        #endregion
    }
}
