namespace TelriDor.Web.FrameWorks.Attributes
{
    /// <summary>
    /// The system a page belongs to, which decides the login it needs.
    /// </summary>
    public enum WebSysType
    {
        /// <summary>
        /// ERP pages: an ERP (non-operator) login
        /// </summary>
        Default = 0,
        /// <summary>
        /// 业务平台: an operator login only
        /// </summary>
        业务平台 = 1,
        /// <summary>
        /// 运营: the operator platform, the same as 业务平台
        /// </summary>
        Operation = 业务平台,
        /// <summary>
        /// the operations management's pages (part 021) name the operator platform by these
        /// </summary>
        OpManage = 业务平台,
        OPManage = 业务平台,
        AdminWeb = 业务平台,
        Business = 业务平台,
        Service = 业务平台,
        Web = 业务平台,
        WebGeneral = 业务平台,
        /// <summary>
        /// 所有: any login
        /// </summary>
        所有 = 2,
        /// <summary>
        /// the pages of both systems: any login
        /// </summary>
        Both = 所有,
    }
}
