using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.DataValidate;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.BTypeCredit.Dtos
{
    /// <summary>
    /// 列表查询参数
    /// </summary>
    [Serializable]
    public class BTypeCreditPageParamsDto : PageBaseParams
    {
        /// <summary>
        /// 每行显示个数
        /// </summary>
        public int ColCount { get; set; }

        /// <summary>
        /// 打印状态
        /// </summary>
        public int IsPrintAll { get; set; }


        /// <summary>
        /// 往来类型
        /// </summary>
        public string Ntype { get; set; }

        /// <summary>
        /// 当前分支机构ID
        /// </summary>
        public string StypeId { get; set; } = string.IsNullOrWhiteSpace(TelriDor.Web.Config.UserInfoSetting.StypeID) ? "00001" : TelriDor.Web.Config.UserInfoSetting.StypeID;

        /// <summary>
        /// 往来单位ID
        /// </summary>
        public string BtypeId { get; set; } = string.Empty;
    
        /// <summary>
        /// 往来单位类型数组分类级数 1
        /// </summary>
        public int Level { get; set; } = 1;

        /// <summary>
        /// 页码
        /// </summary>

        public int PageNo { get; set; } = 1;

        /// <summary>
        /// 每次获取总记录数
        /// </summary>
        public int PageSize { get; set; } = 10;

        /// <summary>
        /// 操作员ID
        /// </summary>
        public int OperatorId { get; set; } = SessionManager.EID;

        /// <summary>
        /// 当前分支机构名称
        /// </summary>
        public string SfullName { get; set; } = string.IsNullOrWhiteSpace(TelriDor.Web.Config.UserInfoSetting.SFullName) ? "默认分支机构" : TelriDor.Web.Config.UserInfoSetting.SFullName;
    }


    /// <summary>
    /// 拷贝参数
    /// </summary>
    [Serializable]
    public class BTypeCreditCopyDto : PageBaseParams
    {
        /// <summary>
        /// 用户code
        /// </summary>
        public string UserCode { get; set; } = string.Empty;

        /// <summary>
        /// 用户姓名
        /// </summary>
        public string FullName { get; set; } = string.Empty;

        /// <summary>
        /// 分支机构ID
        /// </summary>
        public string SID { get; set; }

        /// <summary>
        /// 要拷贝分支机构ID
        /// </summary>
        public string SID1 { get; set; }

        /// <summary>
        /// 操作员ID
        /// </summary>
        public string OperatorId { get; set; }
    }

    /// <summary>
    /// 往来结果DTO
    /// </summary>
    public  class BTypeCreditDto 
    {
        /// <summary>
        /// 分支机构Id
        /// </summary>
        public string SID { get; set; }

        /// <summary>
        /// 往来Id
        /// </summary>
        public string BID { get; set; }

        /// <summary>
        /// 操作员Id
        /// </summary>
        public string OperatorId { get; set; }

        /// <summary>
        /// 信用额度
        /// </summary>
        public string Credit { get; set; }

        /// <summary>
        /// 是否控制信用额度
        /// </summary>
        public int Iscredit { get; set; }

        /// <summary>
        /// 操作标识
        /// </summary>
        public string OperateSign { get; set; }
    }
}
