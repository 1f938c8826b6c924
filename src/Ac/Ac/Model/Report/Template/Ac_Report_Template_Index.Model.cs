using Ac.Model.Enum;
using Ac.Model.Enum.Report;
using SqlSugar;
using System;

namespace Ac.Model.Report.Template
{    
     /// <summary>
    /// 财务报表模板 数据表对应实体
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Report_Template_Index")]
    public class Ac_Report_Template_Index_Db : BasicsDb
    {       
        /// <summary>
        /// 套账编号
        /// </summary>
        public   int Sid { get; set; }

        /// <summary>
        /// 报表名称
        /// </summary>
        public string TemplateName { get; set; }
     
        /// <summary>
        /// 报表类型
        /// </summary>
        public Byte TemplateType { get; set; }

        /// <summary>
        /// 报表说明
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 是否默认模板
        /// </summary>
        public bool IsCefault { get; set; }

        /// <summary>
        /// 是否禁用
        /// </summary>
        public bool IsStop { get; set; }
    }  
   
    /// <summary>
    /// 财务报表模板 视图对应实体
    /// </summary>
    [Serializable]
    public class Ac_Report_Template_Index_Dto
    {
        /// <summary>
        /// 唯一性id
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 套账明细账号
        /// </summary>
        public int Sid { get; set; }

        /// <summary>
        /// 报表名称
        /// </summary>
        public string TemplateName { get; set; }

        /// <summary>
        /// 报表类型
        /// </summary>
        public Byte TemplateType { get; set; }

        /// <summary>
        /// 报表说明
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 是否默认模板
        /// </summary>
        public bool IsCefault { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime? ModifyDate { get; set; }
    }

    /// <summary>
    /// 报表指标 传输对象
    /// </summary>
    [Serializable]
    public class ReportItemDto
    {
        /// <summary>
        /// 唯一性id
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 报表类型

        /// </summary>
        public byte TemplateType { get; set; }

        /// <summary>
        /// 属于哪个报表模板id

        /// </summary>
        public long TemplateId { get; set; }

        /// <summary>
        /// 套账编号

        /// </summary>
        public int Sid { get; set; }

        /// <summary>
        /// 行次 1

        /// </summary>
        public short LineNumber1 { get; set; }

        /// <summary>
        /// 行次 2

        /// </summary>
        public short LineNumber2 { get; set; }

        /// <summary>
        /// 栏1
        /// </summary>
        public string ItemName1 { get; set; } = string.Empty;

        /// <summary>
        /// 栏2
        /// </summary>
        public string ItemName2 { get; set; } = string.Empty;

        /// <summary>
        /// 所属列数
        /// </summary>
        public ReportColumnType ColumnType { get; set; }

        /// <summary>
        /// 公式类型
        /// </summary>
        public ReportFormulaType FormulaType { get; set; }

        /// <summary>
        /// 填充内容
        /// </summary>
        public string CellValue { get; set; } = string.Empty;
    }
}
