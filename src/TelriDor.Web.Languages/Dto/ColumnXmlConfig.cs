/*
 * Holds the data objects that GetConfig fills: one ColumnXmlConfig per template file, a table
 * object per child element of the root, and a list of column objects per table. Flag values are
 * kept as strings rather than bools. Several setters swap a null or blank value for a fixed
 * default, so a missing XML attribute reads back as "0", "None" or "True" instead of null, and
 * code comparing these values must expect those words. Values assigned directly through the public
 * lower-case isReferModify and isReferRequire properties skip that check.
 */
using System.Collections.Generic;

namespace TelriDor.Web.Languages.Dto
{
    /// <summary>
    /// 列配置模版文件
    /// </summary>
    public class ColumnXmlConfig
    {
        /// <summary>
        /// Set from the pageid argument; for a cached file it keeps the page id of the first call
        /// that stored it, and referenced templates loaded during resolution carry an empty one.
        /// </summary>
        public string PageID { get; set; }

        /// <summary>
        /// This comes from the root's Caption attribute, which GetConfig requires.
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// 是否基础数据
        /// </summary>
        public bool IsBase { get; set; }

		/// <summary>
		/// 最上层字段列表
		/// </summary>
		public List<ColumnXmlConfigTable> Tables { get; set;}
    }

    /// <summary>
    /// 列配置模版XML中所有表字段
    /// </summary>
    public class ColumnXmlConfigTable
    {
        /// <summary>
        /// 表格主子表主键标识[0-主表字段，1-2-子表等]
        /// </summary>
        private string detailPart;

        /// <summary>
        /// 表名标题
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// 表格配置ID
        /// </summary>
        public string GridConfigID { get; set; }

        /// <summary>
        /// 表格主子表主键标识[0-主表字段，1-2-子表等]
        /// </summary>
        public string DetailPart
        {
            get
            {
                return detailPart;
            }
            set
            {
                // A null or blank DetailPart is stored as "0", the same value GetConfig gives an
                // empty ReferDetailPart, so unmarked tables and unmarked references meet at "0".
                if (string.IsNullOrWhiteSpace(value))
                {
                    this.detailPart = "0";
                    return;
                }
                this.detailPart = value;
            }
        }

        /// <summary>
        /// 是否修改参照ID
        /// </summary>
        public string ReplaceText { get; set; }

        /// <summary>
        /// 修改参照数据项的标识(None:不变，True:设为True，False:设为False)
        /// </summary>
        public string IsReferModify { get; set; }

        /// <summary>
        /// 修改参照数据项的标识(None:不变，True:设为True，False:设为False)
        /// </summary>
        public string IsReferRequire { get; set; }

        /// <summary>
        /// 每款列参照前列下列实体集合
        /// </summary>
        public List<ColumnXmlConfigColumn> Columns { get; set; }
    }

    /// <summary>
    /// 列配置模版XML中所有字段
    /// </summary>
    public class ColumnXmlConfigColumn
    {
        /// <summary>
        /// 配置表格ID标识
        /// </summary>
        public string GridConfigID { get; set; }

        /// <summary>
        /// 字段名
        /// </summary>
        public string DataField { get; set; }

        /// <summary>
        /// 语言包ID
        /// </summary>
        public string LangID { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// 参照表ID
        /// </summary>
        public string ReferPageID { get; set; }

        /// <summary>
        /// 参照表页码
        /// </summary>
        public string ReferDetailPart { get; set; }

        /// <summary>
        /// 参照列
        /// </summary>
        public string ReferColumnDataField { get; set; }

        /// <summary>
        /// 参照表格配置ID
        /// </summary>
        public string ReferGridConfigID { get; set; }

        /// <summary>
        /// 是否为前缀引用项
        /// </summary>
        public bool IsReferColumn { get; set; }

        /// <summary>
        /// 修改参照数据项的标识(None:不变，True:设为True，False:设为False)
        /// </summary>
        public string isReferModify { get; set; }
        /// <summary>
        /// 修改参照数据项的标识(None:不变，True:设为True，False:设为False)
        /// </summary>
        public string IsReferModify
        {
            get
            {
                return this.isReferModify;
            }
            set
            {
                // When neither the element nor its table sets IsReferModify, the null reaching
                // this setter is stored as "None".
                if (string.IsNullOrWhiteSpace(value))
                {
                    this.isReferModify = "None";
                    return;
                }
                this.isReferModify = value;
            }
        }

        /// <summary>
        /// 修改参照数据项的标识(None:不变，True:设为True，False:设为False)
        /// </summary>
        public string isReferRequire { get; set; }
        /// <summary>
        /// 修改参照数据项的标识(None:不变，True:设为True，False:设为False)
        /// </summary>
        public string IsReferRequire
        {
            get
            {
                return this.isReferRequire;
            }
            set
            {
                // As with IsReferModify, a blank value becomes "None" here.
                if (string.IsNullOrWhiteSpace(value))
                {
                    this.isReferRequire = "None";
                    return;
                }
                this.isReferRequire = value;
            }
        }

        /// <summary>
        /// 被引用列配置实体
        /// </summary>
        public ColumnXmlConfigColumn ReferColumn { get; set; }

        /// <summary>
        /// 分组字段名
        /// </summary>
        public string GroupDataField { get; set; }

        /// <summary>
        /// 分组效验字段名
        /// </summary>
        public string ValidateDataField { get; set; }

        /// <summary>
        /// 显示在列配置面板中
        /// </summary>
        private string isConfigShow;
        /// <summary>
        /// 显示在列配置面板中
        /// </summary>
        public string IsConfigShow
        {
            get
            {
                return this.isConfigShow;
            }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    // Columns show in the configuration panel by default; GetConfig stores "False"
                    // for nested group members and copies a ReferColumn element's value onto the
                    // columns it brings in.
                    this.isConfigShow = "True";
                    return;
                }
                this.isConfigShow = value;
            }
        }

        /// <summary>
        /// 是否修改参照ID
        /// </summary>
        public string ReplaceText { get; set; }

        /// <summary>
        /// 可见标识位
        /// </summary>
        private string isVisible;

        public string IsVisible
        {
            get
            {
                return this.isVisible;
            }
            set
            {
                // A blank visibility is stored as "None" rather than "False", and GetConfig copies
                // that stored value onto referenced columns.
                if (string.IsNullOrWhiteSpace(value))
                {
                    this.isVisible = "None";
                    return;
                }
                this.isVisible = value;
            }
        }

        /// <summary>
        /// 可修改位
        /// </summary>
        private string isModify;

        public string IsModify
        {
            get
            {
                return this.isModify;
            }
            set
            {
                // A blank value here means editable ("True"), unlike IsVisible and IsRequire,
                // whose blank value becomes "None".
                if (string.IsNullOrWhiteSpace(value))
                {
                    this.isModify = "True";
                    return;
                }
                this.isModify = value;
            }
        }

        /// <summary>
        /// 必填位
        /// </summary>
        string isRequire;

        public string IsRequire
        {
            get
            {
                return this.isRequire;
            }
            set
            {
                // A blank required flag falls back to "None", the same default as IsVisible.
                if (string.IsNullOrWhiteSpace(value))
                {
                    this.isRequire = "None";
                    return;
                }
                this.isRequire = value;
            }
        }

        /// <summary>
        /// 默认值
        /// </summary>
        public string DefaultValue { get; set; }

        /// <summary>
        /// 配置参数KEY
        /// </summary>
        public string ConfigurationKey { get; set; }

        /// <summary>
        /// 配置参数VALUE
        /// </summary>
        public string ConfigurationValue { get; set; }

        /// <summary>
        /// 限制参数KEY
        /// </summary>
        public string LimitKey { get; set; }
    }
}
