/*
 * A plain holder for the values a user submits at login: name, password, verification code,
 * database, lock and hardware identifiers, login mode and type, and a QR-code flag. The NotEmpty
 * attributes mark which fields the validators require, and two properties start with defaults.
 */
using System;
using Galbenia.Web.Validation.Validators;
using JalviTec.ORM;

namespace TelriDor.Web.Logins
{
    /// <summary>
    /// 用户输入值
    /// </summary>
    public class UserInput
    {
        /// <summary>
        /// 登录方式
        /// </summary>
        public Models.LoginMode LoginMode
        {
            get;
            set;
        }

        public string AID
        {
            get;
            set;
        }

        public string AText
        {
            get;
            set;
        }

        /// <summary>
        /// 登录名
        /// </summary>
        [NotEmpty]
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// 密码
        /// </summary>
        public string Password
        {
            get;
            set;
        }

        /// <summary>
        /// 验证码
        /// </summary>
        [NotEmpty]
        public string VerificationCode
        {
            get;
            set;
        }

        /// <summary>
        /// 主数据库
        /// </summary>
        [NotEmpty]
        public string DataBase
        {
            get;
            set;
        }

        /// <summary>
        /// 加密锁号
        /// </summary>
        [NotEmpty]
        public string LockNum
        {
            get;
            set;
        }

        /// <summary>
        /// 用户级别
        /// </summary>
        [NotEmpty]
        public string UserRank
        {
            get;
            set;
        }

        /// <summary>
        /// 硬盘序号/主板序号
        /// </summary>
        [NotEmpty]
        public string HardDiskNo
        {
            get;
            set;
        }

        /// <summary>
        /// mac地址
        /// </summary>
        [NotEmpty]
        public string MacAddress
        {
            get;
            set;
        }

        /// <summary>
        /// 登录类型：账套登录或超级管理员登录
        /// </summary>
        public string LoginType
        {
            get;
            set;
        }

        /// <summary>
        /// 公司名
        /// </summary>
        public string CompanyName
        {
            get;
            set;
        } = "";


        /// <summary>
        /// 是否扫码登录
        /// </summary>
        public bool IsQrCodeLogin
        {
            get;
            set;
        }

        /// <summary>
        /// 登录时间
        /// </summary>
        public DateTime LoginDateTime
        {
            get;
            // Set once when the object is created, in UTC, while TimeValidation compares login
            // hours against local time.
            set;
        } = DateTime.UtcNow;

    }
}
