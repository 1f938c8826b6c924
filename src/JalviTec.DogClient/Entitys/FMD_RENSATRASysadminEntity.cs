/*
 * Maps one row of FMD_RENSATRASysadmin, which holds a product tag, a dog number, its encrypted
 * register code, the license body and the Token, Aes, Content and Sign values, plus flags and
 * versions. Explicit ColumnDataType values fix the SQL type and length of each column. CreateTime
 * defaults to the current UTC time when an instance is created.
 */
using System;
using System.ComponentModel.DataAnnotations;
using SqlSugar;

namespace JalviTec.DogClient.Entitys
{
    /// <summary>
    /// 软狗授权管理表
    /// </summary>
    [Serializable]
    [SugarTable("FMD_RENSATRASysadmin")]
    public class FMD_RENSATRASysadminEntity
    {
        [SugarColumn(ColumnName = "ID", IsIdentity = true)]
        /// <summary>
        /// 自增主键
        /// </summary>
        public int Id{ get; set; }

        /// <summary>
        /// NVARCHAR(100) caps the stored tag at 100 characters; DogNumber below is capped at 50.
        /// </summary>
        [SugarColumn(ColumnName = "ProductTag", ColumnDataType = "NVARCHAR(100)")]
        /// <summary>
        /// 软狗产品标识
        /// </summary>
        public string ProductTag { get; set; }
        [SugarColumn(ColumnName = "DogNumber", ColumnDataType = "NVARCHAR(50)")]
        /// <summary>
        /// 软狗狗号
        /// </summary>
        public string DogNumber { get; set; }

        [SugarColumn(ColumnName = "EncryRegisterCode", ColumnDataType = "NVARCHAR(500)")]
        /// <summary>
        /// RSA加密后验证码(使用RSA私钥加密存储)
        /// </summary>
        public string EncryRegisterCode { get; set; }

        /// <summary>
        /// Unbounded NVARCHAR(MAX) and nullable, so a row may hold no body at all.
        /// </summary>
        [SugarColumn(ColumnName = "body", ColumnDataType = "NVARCHAR(MAX)", IsNullable = true)]
        /// <summary>
        /// 授权内容明文（RSA解密后的原始JSON，历史遗留字段名：body）
        /// </summary>
        public string Body { get; set; }

        [SugarColumn(ColumnName = "Token", ColumnDataType = "NVARCHAR(MAX)", IsNullable = true)]
        /// <summary>
        /// 校验Token（验证安全性）
        /// </summary>
        public string Token { get; set; }

        [SugarColumn(ColumnName = "Aes", ColumnDataType = "NVARCHAR(2000)", IsNullable = true)]
        /// <summary>
        /// AES加密源数据（校验完整性）
        /// </summary>
        public string Aes { get; set; }

        [SugarColumn(ColumnName = "Content", ColumnDataType = "NVARCHAR(MAX)", IsNullable = true)]
        /// <summary>
        /// 加密后授权内容（传输介质）
        /// </summary>
        public string Content { get; set; }

        [SugarColumn(ColumnName = "Sign", ColumnDataType = "NVARCHAR(MAX)", IsNullable = true)]
        /// <summary>
        /// Token，Aes，加密授权内容摘要后的签名（RSA公钥加密，私钥解密）
        /// </summary>
        public string Sign { get; set; }

        /// <summary>
        /// Nullable int; the LicenseTypes enum has OnlineUser as 0 and MultiUser as 1, which match
        /// the two codes listed for this column.
        /// </summary>
        [SugarColumn(ColumnName = "LicenseType", ColumnDataType = "INT")]
        /// <summary>
        /// 授权类型(0=同时在线用户数（狗授权）  1=用户数（狗授权）)
        /// </summary>
        public int? LicenseType { get; set; }

        /// <summary>
        /// Stored as an int flag, not a bool; IsOffline below follows the same form.
        /// </summary>
        [SugarColumn(ColumnName = "IsTryOut", ColumnDataType = "INT")]
        /// <summary>
        /// 是否为试用模式（0=正常  1=试用）
        /// </summary>
        public int IsTryOut { get; set; }

        /// <summary>
        /// NVARCHAR(10) limits the version text to 10 characters, and ClientVersion has the same
        /// limit.
        /// </summary>
        [SugarColumn(ColumnName = "ApiVersion", ColumnDataType = "NVARCHAR(10)")]
        /// <summary>
        /// 软狗APi服务版本号
        /// </summary>
        public string ApiVersion { get; set; }

        [SugarColumn(ColumnName = "ClientVersion", ColumnDataType = "NVARCHAR(10)")]
        /// <summary>
        /// 客户端版本号
        /// </summary>
        public string ClientVersion { get; set; }

        [SugarColumn(ColumnName = "IsOffline", ColumnDataType = "INT")]
        /// <summary>
        /// 是否脱机激活（1=脱机  0=在线）
        /// </summary>
        public int IsOffline { get; set; }


        /// <summary>
        /// Defaults to DateTime.UtcNow, whereas FMD_AccountListEntity.CreateTime defaults to local
        /// DateTime.Now, so the two times are not directly comparable.
        /// </summary>
        [SugarColumn(ColumnName = "CreateTime", ColumnDataType = "DATETIME2")]
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; } = DateTime.UtcNow;
        /// <summary>
        /// BIGINT maps to long, the same type as CompanyID on IMasterConfiguration.
        /// </summary>
        [SugarColumn(ColumnName = "CompanyID", ColumnDataType = "BIGINT")]
        /// <summary>
        /// 公司ID
        /// </summary>
        public long CompanyID { get; set; } 
    }
}
