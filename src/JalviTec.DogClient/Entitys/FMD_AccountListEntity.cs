using System;
using SqlSugar;

namespace JalviTec.DogClient.Entitys
{
    /// <summary>
    /// 账户列表
    /// </summary>
    /// <remarks>
    /// 用于管理账户的基本信息和状态
    /// </remarks>
    [SugarTable("FMD_AccountList")]
    public class FMD_AccountListEntity : TelriDor.IEntity
    {
        /// <summary>
        /// 主键ID
        /// </summary>
        [SugarColumn(ColumnName = "id", IsIdentity = true)]
        public int Id { get; set; }

        /// <summary>
        /// 账户全局唯一标识符
        /// </summary>
        [SugarColumn(ColumnName = "AGUID")]
        public string AGUID { get; set; }

        /// <summary>
        /// 数据库名称
        /// </summary>
        [SugarColumn(ColumnName = "DBName")]
        public string DBName { get; set; }

        /// <summary>
        /// 账号编码
        /// </summary>
        [SugarColumn(ColumnName = "ACode")]
        public string ACode { get; set; }

        /// <summary>
        /// 账号名称
        /// </summary>
        [SugarColumn(ColumnName = "AName")]
        public string AName { get; set; }

        /// <summary>
        /// 显示状态
        /// </summary>
        [SugarColumn(ColumnName = "Display")]
        public int Display { get; set; }

        /// <summary>
        /// 显示顺序
        /// </summary>
        [SugarColumn(ColumnName = "DisplayOrder")]
        public int DisplayOrder { get; set; }

        /// <summary>
        /// 是否激活
        /// </summary>
        [SugarColumn(ColumnName = "Actived")]
        public int Actived { get; set; }

        /// <summary>
        /// 是否开启API接口
        /// </summary>
        [SugarColumn(ColumnName = "IsOpenApi")]
        public int IsOpenApi { get; set; }

        /// <summary>
        /// 是否已删除
        /// </summary>
        [SugarColumn(ColumnName = "ISDeleted")]
        public int ISDeleted { get; set; }

        /// <summary>
        /// 使用状态
        /// </summary>
        [SugarColumn(ColumnName = "Used")]
        public int Used { get; set; }

        /// <summary>
        /// 是否来自年结库
        /// </summary>
        [SugarColumn(ColumnName = "IsFromYearProc")]
        public bool IsFromYearProc { get; set; }

        /// <summary>
        /// 公司ID
        /// </summary>
        [SugarColumn(ColumnName = "CompanyID")]
        public long CompanyID { get; set; }

        /// <summary>
        /// 数据库服务器
        /// </summary>
        [SugarColumn(ColumnName = "dbserver")]
        public string Dbserver { get; set; }

        /// <summary>
        /// 数据库用户名
        /// </summary>
        [SugarColumn(ColumnName = "dbuser")]
        public string Dbuser { get; set; }

        /// <summary>
        /// 数据库密码
        /// </summary>
        [SugarColumn(ColumnName = "dbpwd")]
        public string Dbpwd { get; set; }

        /// <summary>
        /// 云账户ID
        /// </summary>
        [SugarColumn(ColumnName = "YunCID")]
        public string YunCID { get; set; } = "";

        /// <summary>
        /// 云服务器ID
        /// </summary>
        [SugarColumn(ColumnName = "YunServerID")]
        public string YunServerID { get; set; } = "";

        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(ColumnName = "CreateTime")]
        public DateTime CreateTime { get; set; } = DateTime.Now;
    }

}
