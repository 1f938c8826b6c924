/*
 * Plain data holders for importing basic information from Excel. CodeType maps a code value to its
 * id and column. UserDefine groups the user-defined columns of one configuration module into
 * combined, text and numeric lists. Ud and UserDefineColumn each describe a single column with its
 * type, length, required flag, numeric bounds and value. Apart from property storage, the only
 * logic is UserDefineColumn.Clone.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    /// <summary>
    /// Links one code value to its id and to the column it belongs to.
    /// </summary>
    public class CodeType
    {
        /// <summary>
        /// 对应编码值 例：分类信息0局,分类信息1
        /// </summary>
        public string CodeValue { get; set; }

        /// <summary>
        /// 编码值ID
        /// </summary>
        public string CodeValueId { get; set; }

        /// <summary>
        /// 列ID
        /// </summary>
        public int ColumnID { get; set; }
    }

    /// <summary>
    /// The three lists start empty, so reading a group that was never set gives an empty list, not
    /// null.
    /// </summary>
    public class UserDefine
    {
        /// <summary>
        /// 用户自定义名称
        /// </summary>
        public string ConfigModule { get; set; }

        /// <summary>
        /// 自定义表格
        /// </summary>
        List<UserDefineColumn> combineUdList = new List<UserDefineColumn>();

        /// <summary>
        /// 自定义表格
        /// </summary>
        public List<UserDefineColumn> CombineUdList
        {
            get
            {
                return this.combineUdList;
            }
            // The setter accepts null and replaces the default list, so code reading CombineUdList
            // after a set must allow for null.
            set
            {
                this.combineUdList = value;
            }
        }

        /// <summary>
        /// 文本自定义表格
        /// </summary>
        List<UserDefineColumn> textUdList = new List<UserDefineColumn>();

        /// <summary>
        /// 文本自定义表格
        /// </summary>
        public List<UserDefineColumn> TextUdList
        {
            get
            {
                return this.textUdList;
            }
            // Same rule as CombineUdList: assigning null drops the empty default.
            set
            {
                this.textUdList = value;
            }
        }

        /// <summary>
        /// 数值自定义表格
        /// </summary>
        List<UserDefineColumn> numberUdList = new List<UserDefineColumn>();

        /// <summary>
        /// 数值自定义表格
        /// </summary>
        public List<UserDefineColumn> NumberUdList
        {
            get
            {
                return this.numberUdList;
            }
            set
            {
                this.numberUdList = value;
            }
        }
    }

    /// <summary>
    /// Carries the column fields of UserDefineColumn except UserDefineColumnName and IsDisplay,
    /// with DataType in place of DataTypeID.
    /// </summary>
    public class Ud
    {
        public int ColumnId { get; set; }

        public string ColumnName { get; set; }

        public string Value { get; set; }

        public int DataType { get; set; }

        public bool IsMustInput { get; set; }

        public int DataLen { get; set; }

        /// <summary>
        /// MaxValue and MinValue are 0 until set.
        /// </summary>
        public decimal MaxValue
        {
            get;
            set;
        }

        public decimal MinValue
        {
            get;
            set;
        }

        public string DataFieldName
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Describes one user-defined column: ColumnName holds the system column name and
    /// UserDefineColumnName the caption shown to users.
    /// </summary>
    public class UserDefineColumn
    {
        /// <summary>
        /// (主键)
        /// </summary>
        public int ColumnId { get; set; }

        /// <summary>
        /// 自定义列名(用于显示给用户看的) 比如业务员 订艺费等
        /// </summary>
        public string UserDefineColumnName { get; set; }

        /// <summary>
        /// 系统自定义列名(如U1或U2....)
        /// </summary>
        public string ColumnName { get; set; }

        /// <summary>
        /// 在明细里是否必填
        /// </summary>
        public bool IsMustInput { get; set; }

        /// <summary>
        /// 在表格里是否显示
        /// </summary>
        public bool IsDisplay { get; set; }

        /// <summary>
        /// 数据长度（字符长度）
        /// </summary>
        public int DataLen { get; set; }

        /// <summary>
        /// 范围验证的 当DataTypeID=26时 数字的最大值  
        /// </summary>
        public decimal MaxValue
        {
            get;
            set;
        }

        ///<summary>
        /// 当DataTypeID=26时 数字的最小值
        /// </summary>
        public decimal MinValue
        {
            get;
            set;
        }

        /// <summary>
        /// 显示的文字指定为该数据表的字段名称
        /// </summary>
        public string DataFieldName
        {
            get;
            set;
        }

        /// <summary>
        /// 数据类型ID
        /// </summary>
        public int DataTypeID { get; set; }

        /// <summary>
        /// 值
        /// </summary>
        public string Value
        {
            get;
            set;
        }

        /// <summary>
        /// Builds a new instance property by property from the list below. Strings are immutable,
        /// so changing a string property on the copy leaves the original untouched.
        /// </summary>
        public UserDefineColumn Clone()
        {
            return new UserDefineColumn
            {
                ColumnId = ColumnId,
                UserDefineColumnName = UserDefineColumnName,
                ColumnName = ColumnName,
                IsMustInput = IsMustInput,
                DataLen = DataLen,
                MaxValue = MaxValue,
                MinValue = MinValue,
                DataFieldName = DataFieldName,
                DataTypeID = DataTypeID,
                Value = Value
            };
        }
    }
}
