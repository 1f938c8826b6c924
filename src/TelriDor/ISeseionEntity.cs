namespace TelriDor
{
    /// <summary>
    /// 系统登录会话实体
    /// </summary>
    public interface ISeseionEntity : IEntity
    {
        /// <summary>
        /// 初始化
        /// </summary>
        ISeseionEntity Init();

        /// <summary>
        /// UserContext reads four members of this entity: UserID becomes UserId, AccountID becomes
        /// TenantId, DataBase becomes DBName, and CompanyID is copied as is. The entity is looked
        /// up in the web session under TelriDorSessionSettings.SessionUserInfo, which defaults to
        /// "userinfo".
        /// </summary>
        int SID { get; set; }

        /// <summary>
        /// 职员ID
        /// </summary>
        int UserID { get; set; }

        /// <summary>
        /// 职员类别
        /// </summary>
        string EtypeID { get; set; }

        /// <summary>
        /// 职员代码
        /// </summary>
        string UserCode { get; set; }

        /// <summary>
        /// 职员名称
        /// </summary>



        string FullName { get; set; }

        /// <summary>
        /// 帐套数据库
        /// </summary>
        string DataBase { get; set; }

        /// <summary>
        /// 数据库链接字符串
        /// </summary>
        string ConnectionString { get; set; }

        /// <summary>
        /// 是否被操作者激活指编码已登陆过商城用户0未 1已激活
        /// </summary>
        int IsActived { get; set; }
        /// <summary>
        /// 是否gsp模块登陆
        /// </summary>
        bool IsLoginOpManage { get; set; }

        /// <summary>
        /// 站点名称
        /// </summary>
        string AccountName { get; set; }


        /// <summary>
        /// 站点编码
        /// </summary>
        string AccountCode { get; set; }

        /// <summary>
        /// 站点ID
        /// </summary>
        int AccountID { get; set; }

        /// <summary>
        /// 是否是ERP系统客户IsERP=1
        /// </summary>
        int IsERP { get; set; }

        /// <summary>
        /// 是否是POS系统客户IsPos=1
        /// </summary>
        int IsPos { get; set; }

        /// <summary>
        /// 是否是程序客户IsApp=1
        /// </summary>
        int IsApp { get; set; }

        /// <summary>
        /// 是否是系统客户IsSys=1
        /// </summary>
        int IsSys { get; set; }

        /// <summary>
        /// 公司ID
        /// </summary>
        long CompanyID { get; set; }
    }
}
