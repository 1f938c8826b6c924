using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Repository.Entitys.Bas;
using TelriDor.Versions;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Languages;
using TelriDor.Web.Models;
using Microsoft.Extensions.Primitives;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations.DefineConfig
{
    /// <summary>
    /// 业务类型枚举
    /// </summary>
    public enum DefineFiledTypeEnum
    {
        /// <summary>
        /// 组合自定义
        /// </summary>
        [EnumDescription("组合自定义")]
        AssemblyDefine = 1,

        /// <summary>
        /// 文本自定义
        /// </summary>
        [EnumDescription("文本自定义")]
        TextDefine = 2,

        /// <summary>
        /// 数字自定义
        /// </summary>
        [EnumDescription("数字自定义")]
        NumberDefine = 3,

        /// <summary>
        /// 日期自定义
        /// </summary>
        [EnumDescription("日期自定义")]
        DateDefine = 4,

        /// <summary>
        /// 关联显示自定义
        /// </summary>
        [EnumDescription("关联显示自定义")]
        RelevanceDefine = 5,

        /// <summary>
        /// 商品自定义
        /// </summary>
        [EnumDescription("商品自定义")]
        PtypeDefine = 6,

        /// <summary>
        /// 往来显示自定义
        /// </summary>
        [EnumDescription("往来显示自定义")]
        BtypeDefine = 7,

        /// <summary>
        /// 职员显示自定义
        /// </summary>
        [EnumDescription("职员显示自定义")]
        EtypeDefine = 8,

        /// <summary>
        /// 部门自定义
        /// </summary>
        [EnumDescription("部门自定义")]
        DtypeDefine = 9,

        /// <summary>
        /// 仓库自定义
        /// </summary>
        [EnumDescription("仓库自定义")]
        KtypeDefine = 10,

        /// <summary>
        /// 车间自定义
        /// </summary>
        [EnumDescription("车间自定义")]
        WtypeDefine = 11,

        /// <summary>
        /// 分支机构自定义
        /// </summary>
        [EnumDescription("分支机构自定义")]
        StypeDefine = 12,

        /// <summary>
        /// 基础资料选择自定义
        /// </summary>
        [EnumDescription("基础资料选择自定义")]
        BasSelectDefine = 999,
    }

    /// <summary>
    /// 用户自定义逻辑管理接口
    /// </summary>
    public interface IUserDefineManger
    {
        /// <summary>
        /// 用户自定义保存
        /// </summary>
        /// <param name="db"></param>
        /// <param name="defineConfigInput"></param>
        /// <returns></returns>
        public ResultOutput UserDefineSave(IDbContext db, DefineConfigInput defineConfigInput);
    }

    /// <summary>
    /// 用户自定义配置
    /// </summary>
    public interface IUerDefineConfigManger
    {
        /// <summary>
        /// 用户自定义配置保存
        /// </summary>
        /// <param name="db"></param>
        /// <param name="defineConfigInput"></param>
        /// <returns></returns>
        public ResultOutput DefineConfigSave(IDbContext db, DefineConfigInput defineConfigInput);
    }
}
