using AutoMapper;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using System;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Config;
using TelriDor.Web.BasicConfigModules.Base.Stype.Dtos;

namespace TelriDor.Web.BasicConfigModules.Base.Stype.Dtos
{
    /// <summary>
    /// 分支机构添加Dto
    /// </summary>
    public class STypeCreationDto : ICreation
    {


        /// <summary>
        /// 父级id
        /// </summary>
        public string ParId { get; set; }
        /// <summary>
        /// 编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 全称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 简称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 联系人
        /// </summary>
        public string LinkMan { get; set; }
        /// <summary>
        /// 联系电话
        /// </summary>
        public string Tel { get; set; }
        /// <summary>
        /// 地址
        /// </summary>
        public string Address { get; set; }
        /// <summary>
        /// 拼音简码
        /// </summary>
        public string PyCode { get; set; }
        /// <summary>
        /// 邮编
        /// </summary>
        public string PostCode { get; set; }
        /// <summary>
        /// 税号
        /// </summary>
        public string TaxNo { get; set; }
        /// <summary>
        /// 开户银行
        /// </summary>
        public string Bank { get; set; }
        /// <summary>
        /// 银行账户
        /// </summary>
        public string Account { get; set; }
        /// <summary>
        /// 供应商部门
        /// </summary>
        public int BtypeId1 { get; set; }
        /// <summary>
        /// 客户部门
        /// </summary> 
        public int BtypeId2 { get; set; }
        /// <summary>
        /// 物价类型
        /// </summary>
        public int PriceType { get; set; }
        /// <summary>
        /// 自定义栏位1
        /// </summary>
        public int AFId1 { get; set; }
        /// <summary>
        /// 自定义栏位2
        /// </summary>
        public int AFId2 { get; set; }
        /// <summary>
        /// 自定义栏位3
        /// </summary>
        public int AFId3 { get; set; }
        /// <summary>
        /// 自定义栏位4
        /// </summary>
        public int AFId4 { get; set; }
        /// <summary>
        ///  核算制
        /// </summary>
        public int IsSelfverify { get; set; }
        /// <summary>
        /// 供应商id
        /// </summary>
        public int VerifyId { get; set; }
        /// <summary>
        /// 核算名称
        /// </summary>
        public string CalcFullName { get; set; }
        /// <summary>
        /// 自定义数据
        /// </summary>
        public CustomValueDto CustomData { get; set; }
        /// <summary>
        /// Id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; } = DateTime.Now;

        /// <summary>
        /// 创建人
        /// </summary>
        public string UserId { get; set; } = UserInfoSetting.UserTypeID;

        /// <summary>
        /// 企业号
        /// </summary>
        public int Eid { get; set; } = SessionManager.EID;





    }
}
