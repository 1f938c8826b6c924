using System;

namespace TelriDor
{
    /// <summary>
    ///     Session中登录用户信息类
    /// </summary>
    [Serializable()]
    public class LoginUserInfo : ISeseionEntity
    {
        /// <summary>
        /// Builds the default session record rather than resetting this instance; every call
        /// returns a new object and leaves the current one unchanged.
        /// </summary>
        public ISeseionEntity Init()
        {
            // Defaults match the property comments: IsERP starts at 1 and IsActived at 0, so a
            // fresh record counts as not activated and cannot log in until IsActived is set to 2.
            // SID starts at 2, not 0.
            return new LoginUserInfo()
            {
                AccountCode = "",
                SID = 2,
                AccountID = 0,
                AccountName = "",
                AGuid = "",
                CompanyID = 0,
                ConnectionString = "",
                DataBase = "",
                EtypeID = "",
                FullName = "",
                IsActived = 0,
                IsApp = 0,
                IsERP = 1,
                IsLoginOpManage = false,
                IsMiniProgram = 0,
                IsPos = 0,
                IsSys = 0,
                UserCode = "",
                UserID = 0,
                YunCID = ""
            };
        }

        /// <summary>
        /// UI会话ID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        ///     登录用户账套ID
        /// </summary>
        public int UserID { get; set; }
        /// <summary>
        /// 表示在账套中所属的职员信息，如果是账套自动创建的管理员，或者是账套添加的数据提供商，为空。
        /// </summary>
        public string EtypeID { get; set; }
        /// <summary>
        /// 表示在账套中全局用户信息，可以通过全局用户信息查询到账套建立的管理员或数据提供商账户。
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        ///     登入用户姓名
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 当前数据库
        /// </summary>
        public string DataBase { get; set; }
        /// <summary>
        /// 当前数据库连接字符串
        /// </summary>
        public string ConnectionString { get; set; }
        /// <summary>
        ///     登入用户状态
        /// 指示此登录用户是否已激活，如果未已激活，则此账户不能登录此账套。可以登录账套的条件为：IsActived==2
        /// IsActived==1 表示账户锁定，不能登录账套。
        /// IsActived==0 表示账户未激活，不能登录账套。
        /// 其它值表示锁定未激活，不能登录账套。
        /// </summary>
        public int IsActived { get; set; }


        /// <summary>
        /// 客户端请求被账套操作员管理重新登录成功。
        /// </summary>
        public bool IsLoginOpManage { get; set; }
        /// <summary>
        /// 账号名称 
        /// </summary>
        public string AccountName { get; set; }
        /// <summary>
        /// 账号编码
        /// </summary>
        public string AccountCode { get; set; }
        /// <summary>
        /// 帐套ID
        /// </summary>
        public int AccountID { get; set; }
        /// <summary>
        /// 是否是erp登录,默认为1，因为这个属性只是预留的。
        /// </summary>
        public int IsERP { get; set; }
        /// <summary>
        ///     是否是pos请求登录,默认为0
        /// </summary>
        public int IsPos { get; set; }
        /// <summary>
        /// 是否是app登录
        /// </summary>
        public int IsApp { get; set; }
        /// <summary>
        /// 微信小程序登陆
        /// </summary>
        public int IsMiniProgram { get; set; }

        /// <summary>
        /// This is the only flag left without a comment here, and Init sets it to 0. CompanyName
        /// and SkipUserCountValidation are not set in Init, so they stay null and false.
        /// </summary>
        public int IsSys { get; set; }
        /// <summary>
        /// 公司ID:用于权限数据隔离的过滤标准，不同公司可能属于同一账套。如果根企业登录，可以查到该账套下所有企业及员工数据。
        /// </summary>
        public long CompanyID { get; set; }
        /// <summary>
        /// 企业名称
        /// </summary>
        public string CompanyName { get; set; }

        /// <summary>
        /// 客户端请求端标识，对于云平台账套管理可能没有标识 。此标识客户端可以生成，可以从服务器获取。
       /// 登录成功返回session ，客户端缓存 。客户端登录前把此权限附加到登录参数 。 服务端首登 ,UserID=0，首次登录获取此标识 。服务端获取客户端标识 ，这样登录返回的异常YunCID有值 。登录成功后IsLoginOpManage=false 。服务端判断授权数量。淘汰或拒绝
        /// </summary>
        public string AGuid { get; set; }

        /// <summary>
        /// 用于帐套操作人员管理，能查到所有操作人员登陆。区分是否是管理人员帐号打开的账套。
        /// </summary>
        public string YunCID { get; set; }

        /// <summary>
        /// 是否跳过使用账套SQL用户数验证
        /// </summary>
        public bool SkipUserCountValidation { get; set; }
    }
}
