/*
 * Adds configured base-information columns to grid data and builds column layouts for
 * base-information views. Both JoinBaseInfo overloads read the expansion columns for a grid key
 * and the session EID from Bill_GridConfig, append any missing ones, then fill each row by looking
 * up the referenced record in BaseInfoCacheSetting; added columns are named
 * TypeName_PrimaryKey_Field, matching the groups from GP_GetBaseInfoExpandConfig.
 * GetBaseInfoExpand gathers prefixed values for single records and masks those without permission.
 * GetBaseInfoConfig reads an embedded XML layout and merges it with reflected caption classes and
 * user-defined columns stored in the database.
 */
using Galbenia.Dependency;
using Galbenia.Web.Models;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using Galbenia.Web.UI.Grid;
using Dapper;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Config.BaseInfoCache;
using TelriDor.Web.CommonModules.BaseInfoExpand.Config;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Xml;
using Galbenia.Web.UI.Grid.BaseInfoExpand;
using Galbenia.Web.UI.Grid.BaseInfoExpand.Model;
using Galbenia.Language;
using TelriDor.Web.Core;
using TelriDor;

namespace TelriDor.Web.CommonModules.BaseInfoExpand
{
    /// <summary>
    /// 基础资料扩展列
    /// </summary>
    [IocServiceNamed("GetBaseInfoExpand")]
    public class GetBaseInfoExpand : IGetBaseInfoExpand, ITransientDependency
    {

        /// <summary>
        /// Resolved once in the constructor; every method creates its own context from it and
        /// disposes it at the end of its using block.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }
        /// <summary>
        /// Field initializers run before the constructor body, so Manger is already set when the
        /// constructor resolves the factory.
        /// </summary>
        protected IIocManager Manger = IocManager.Instance;

        public GetBaseInfoExpand()
        {
            DbContextFacotry = Manger.Resolve<IDbContextFactory>();
        }

        /// <summary>
        /// Returns the DataField and DataType of each column flagged IsBaseInfoExpand for this grid
        /// KeyId and the session's EID; both JoinBaseInfo overloads use it to decide which columns
        /// to add.
        /// </summary>
        private IHashObjectList GetExpandBaseInfoColumn(string KeyId)
        {
            using (IDbContext db = DbContextFacotry.Create())
            {
                string sql = "SELECT DataField,DataType FROM dbo.Bill_GridConfig WHERE IsBaseInfoExpand = 1 AND EID = @OperatorId AND KeyID = @KeyId";
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@KeyId", KeyId);
                parameters.Add("@OperatorId", SessionManager.EID);
                return db.Select(sql, parameters);
            }
        }

        /// <summary>
        /// Each returned group names a cache table, a TypeName, the grid column holding the key
        /// (PrimaryKey) and a comma-separated DataField list, which the join methods combine into
        /// TypeName_PrimaryKey_Field column names.
        /// </summary>
        private List<BaseInfoGroup> GetExpandBaseInfoDetail(string KeyId)
        {
            using (IDbContext db = DbContextFacotry.Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@KeyId", KeyId);
                parameters.Add("@OperatorId", SessionManager.EID);
                return db.Query<BaseInfoGroup>("GP_GetBaseInfoExpandConfig", parameters, null, true, null, CommandType.StoredProcedure).ToList<BaseInfoGroup>();
            }
        }


        /// <summary>
        /// Widens a script item list, whose fields, fieldSizes, fieldTypes and rows arrays run in
        /// parallel, by the configured expansion columns and fills them per row. ItemList must be a
        /// _ScriptDbItemList or the cast throws; the same instance is modified and returned.
        /// </summary>
        public object JoinBaseInfo(object ItemList, string KeyId)
        {

            _ScriptDbItemList itemList = (_ScriptDbItemList)ItemList;
            IHashObjectList ExpandColumnsList = GetExpandBaseInfoColumn(KeyId);
            // With no configured columns the input comes back unchanged, before any of its arrays
            // are touched.
            if (ExpandColumnsList == null || ExpandColumnsList.Count == 0)
            {
                return ItemList;
            }

            // Maps each newly appended field name to its index in the widened row; only these
            // columns are filled below.
            Dictionary<string, int> ColumnPostion = new Dictionary<string, int>();
            List<int> fieldSizes = new List<int>();
            // fieldSizes and fieldTypes may be null; the local lists still grow so indexes line
            // up, but they are written back only when the original array existed.
            if (itemList.fieldSizes != null)
            {
                fieldSizes = itemList.fieldSizes.ToList<int>();
            }

            List<int> fieldTypes = new List<int>();
            if (itemList.fieldTypes != null)
            {
                fieldTypes = itemList.fieldTypes.ToList<int>();
            }

            List<string> fields = itemList.fields.ToList<string>();
            int fieldsCount = fields.Count;

            foreach (IHashObject expandColumn in ExpandColumnsList)
            {
                string DataField = expandColumn.GetValue<string>("datafield", "");
                // Columns the grid already has are left alone. Example: with 5 existing fields and
                // two new configured columns, they take positions 5 and 6, and fieldsCount becomes
                // 7.
                if (!itemList.fields.Contains(DataField))
                {
                    ColumnPostion.Add(DataField, fields.Count);
                    // -1 is the size recorded for every appended column.
                    fieldSizes.Add(-1);
                    DataType dataType = GetFieldType(expandColumn.GetValue<string>("datatype", ""));
                    fieldTypes.Add((int)dataType);
                    fields.Add(DataField);
                    fieldsCount++;
                }
            }

            // If every configured column already existed, rows are not rebuilt and no cache
            // lookups happen.
            if (ColumnPostion.Count > 0)
            {
                // Fetched once per call and reused for every row.
                List<BaseInfoGroup> ExpandColumnDetail = GetExpandBaseInfoDetail(KeyId);
                List<object> rowList = new List<object>();
                foreach (object[] row in (object[])itemList.rows)
                {
                    // Original values keep their indexes at the front; appended slots start as
                    // null and stay null unless a lookup fills them.
                    object[] rowTemp = new object[fieldsCount];
                    row.CopyTo(rowTemp, 0);
                    foreach (BaseInfoGroup detail in ExpandColumnDetail)
                    {//循环主键

                        // The key column is searched in the original fields array; a group whose
                        // PrimaryKey is not a grid column is skipped, leaving its cells null.
                        int OccurPosition = Array.IndexOf(itemList.fields, detail.PrimaryKey);
                        if (OccurPosition > -1)
                        {
                            //从缓存中拿取基础资料
                            IHashObject infoExpend = BaseInfoCacheSetting.GetValue(detail.TableName, Convert.ToString(row[OccurPosition]));
                            // The key value is converted to a string for the lookup; a record the
                            // cache does not return is replaced by an empty HashObject, which the
                            // Keys check below then skips.
                            if (infoExpend == null)
                            {
                                infoExpend = new HashObject();
                            }
                            IHashObject info = infoExpend;
                            string[] Fields = detail.DataField.Trim(',').Split(',');
                            // An empty record leaves every cell of this group null.
                            if (info.Keys.Count > 0)
                            {
                                foreach (string Field in Fields)
                                {
                                    // A field whose column was not added here, for example
                                    // because the grid already had that column, is skipped.
                                    if (!ColumnPostion.TryGetValue(detail.TypeName + "_" + detail.PrimaryKey + "_" + Field, out int InsertPoint))
                                    {
                                        continue;
                                    }
                                    try
                                    {
                                        // Cache records are read with lower-cased field names; an
                                        // indexer failure is caught and stored as null.
                                        rowTemp[InsertPoint] = info[Field.ToLower()];
                                    }
                                    catch
                                    {
                                        //如果找不到则为NULL值
                                        rowTemp[InsertPoint] = null;
                                    }

                                }
                            }
                        }
                    }
                    rowList.Add(rowTemp);
                }
                // rows is replaced with the widened copies; the original row arrays are only read.
                itemList.rows = rowList.ToArray();
            }
            if (itemList.fieldSizes != null)
            {
                itemList.fieldSizes = fieldSizes.ToArray();
            }

            if (itemList.fieldTypes != null)
            {
                itemList.fieldTypes = fieldTypes.ToArray();
            }

            // fields is always replaced, even when nothing was appended, giving the caller a new
            // array with the same contents.
            itemList.fields = fields.ToArray();
            return itemList;
        }

        /// <summary>
        /// Maps a configured type string to the grid DataType: "System.String" gives String,
        /// "System.Decimal" and "System.Int" give Number, and any other string gives Unknow.
        /// </summary>
        private static DataType GetFieldType(string type)
        {
            switch (type)
            {
                case "System.String":
                    return DataType.String;
                case "System.Decimal":
                case "System.Int":
                    return DataType.Number;
                default:
                    return DataType.Unknow;
            }
        }

        /// <summary>
        /// Adds configured expansion columns to a DataTable in place and fills them from the cache
        /// for every row; a null or column-less table is returned unchanged without any database
        /// query.
        /// </summary>
        public DataTable JoinBaseInfo(DataTable table, string KeyId)
        {
            if (table == null)
            {
                return table;
            }

            if (table.Columns.Count <= 0)
            {
                return table;
            }
            //判断那些列是基础资料扩展列
            IHashObjectList ExpandColumnsList = GetExpandBaseInfoColumn(KeyId);

            foreach (IHashObject expandColumn in ExpandColumnsList)
            {
                string DataField = expandColumn.GetValue<string>("datafield", "");
                // An existing column with the same name is kept as is, with its own type.
                if (!table.Columns.Contains(DataField))
                {
                    // string is the fallback, so "System.Image" and any unlisted type string
                    // produce a text column; "System.Int32" gives int and "System.Decimal" gives
                    // decimal.
                    Type type = typeof(string);
                    switch (expandColumn.GetValue<string>("datatype", ""))
                    {
                        case "System.String":
                        case "System.Image":
                            type = typeof(string);
                            break;
                        case "System.Int32":
                            type = typeof(int);
                            break;
                        case "System.Decimal":
                            type = typeof(decimal);
                            break;
                    }
                    DataColumn column = new DataColumn(expandColumn.GetValue<string>("datafield", ""), type);
                    table.Columns.Add(column);
                }
            }
            // The schema is widened even for an empty table, so callers still see the expansion
            // columns.
            if (table.Rows.Count == 0)
            {
                return table;
            }
            using (IDbContext db = DbContextFacotry.Create())
            {
                // Groups are loaded once and applied to every row.
                List<BaseInfoGroup> list = GetExpandBaseInfoDetail(KeyId);
                foreach (DataRow row in table.Rows)
                {
                    foreach (BaseInfoGroup bInfo in list)
                    {
                        // A group is applied only when the table has its key column.
                        if (row.Table.Columns.Contains(bInfo.PrimaryKey))
                        {
                            IHashObject infoExpend = BaseInfoCacheSetting.GetValue(bInfo.TableName, Convert.ToString(row[bInfo.PrimaryKey]));
                            if (infoExpend == null)
                            {
                                infoExpend = new HashObject();
                            }
                            IHashObject hInfo = infoExpend;
                            string[] Fields = bInfo.DataField.Trim(',').Split(',');
                            foreach (string Field in Fields)
                            {
                                // Same naming rule as the item-list overload, e.g. TypeName "T",
                                // PrimaryKey "K" and field "Name" give column "T_K_Name".
                                string ColumnName = bInfo.TypeName + "_" + bInfo.PrimaryKey + "_" + Field;
                                try
                                {
                                    // An empty record writes DBNull into each of the group's
                                    // columns.
                                    if (hInfo != null && hInfo.Count > 0)
                                    {

                                        // Assigning into a typed column converts the value; a
                                        // failed lookup or conversion throws and the catch stores
                                        // DBNull.
                                        row[ColumnName] = hInfo[Field.ToLower()];
                                    }
                                    else
                                    {
                                        row[ColumnName] = DBNull.Value;

                                    }
                                }
                                catch
                                {
                                    //如果找不到则为NULL值
                                    row[ColumnName] = DBNull.Value;
                                }
                            }
                        }
                    }
                }
                return table;
            }
        }
        /// <summary>
        /// 获取基础资料表指定记录的字段数据
        /// </summary>
        /// <param name="input">查询的表名、主键值（逗号分割）及需要获取的字段</param>
        /// <returns></returns>
        public IHashObjectList GetBaseInfo(BaseInfoInputEntity input)
        {
            // Looks up several records at once: the table name is lower-cased, leading and
            // trailing commas are trimmed from QueryValue and the rest is split into keys, so
            // ",12,15," queries keys "12" and "15".
            return BaseInfoCacheSetting.GetValue(input.TableName.ToLower(), input.QueryValue.Trim(',').Split(','), input.QueryDataField);
        }

        #region IGetBaseInfoExpand的成员方法继承
        #region 基础资料扩展列
        /// <summary>
        /// 基础信息扩展列
        /// </summary>
        /// <param name="entity">扩展列前缀与基础资料扩展配置</param>
        /// <returns></returns>
        IHashObject IGetBaseInfoExpand.GetBaseInfoExpand(Dictionary<string, BaseInfoExpandEntity> entity)
        {
            // Builds one flat record from several referenced records: each dictionary key is a
            // prefix, each entry names a cache table, a key value and the fields to copy, and each
            // output key is prefix_datafield, e.g. prefix "B" with field "Name" gives "B_Name".
            IHashObject DRInfo = new HashObject();

            foreach (var item in entity)
            {
                // A record missing from the cache becomes empty, so every field falls back to its
                // default below.
                IHashObject RInfo = BaseInfoCacheSetting.GetValue(item.Value.TableName.ToLower(), item.Value.PrimaryKey.ToString());
                if (RInfo == null)
                {
                    RInfo = new HashObject();
                }
                IHashObject Rinfo = RInfo;
                foreach (DataField DRInfoItem in item.Value.DataField)
                {

                    // Defaults depend on the type: an empty string for String and Image, 0 for
                    // Int32, and for Decimal the raw cached value or 0 when the indexer throws;
                    // other type strings write no value.
                    switch (DRInfoItem.datatype)
                    {
                        case "System.String":
                        case "System.Image":
                            DRInfo[item.Key + "_" + DRInfoItem.datafield] = Rinfo.GetValue<string>(DRInfoItem.datafield.ToLower(), "");
                            break;
                        case "System.Int32":
                            DRInfo[item.Key + "_" + DRInfoItem.datafield] = Rinfo.GetValue<int>(DRInfoItem.datafield.ToLower(), 0);
                            break;
                        case "System.Decimal":
                            try
                            {
                                DRInfo[item.Key + "_" + DRInfoItem.datafield] = Rinfo[DRInfoItem.datafield.ToLower()];
                            }
                            catch
                            {
                                DRInfo[item.Key + "_" + DRInfoItem.datafield] = 0;

                            }
                            break;
                    }
                    // A set Limit must parse as an integer OperatorLimit; without that permission
                    // the value becomes "****", which also adds the key for type strings the
                    // switch did not handle.
                    if (DRInfoItem.Limit != "")
                    {
                        if (!LimitSetting.GetValue((OperatorLimit)Convert.ToInt32(DRInfoItem.Limit)))//没有权限就掩盖掉
                        {
                            DRInfo[item.Key + "_" + DRInfoItem.datafield] = "****";
                        }
                    }
                }
            }
            return DRInfo;
        }

        /// <summary>
        /// 从XML中读取基础信息显示
        /// </summary>
        /// <param name="TypeName"></param>
        /// <param name="DisplayField"></param>
        /// <param name="ExcludeField"></param>
        /// <param name="CaptionClass">界面显示配置的类名</param>
        /// <returns></returns>
        public XMLConfig GetBaseInfoConfig(string TypeName, string DisplayField, string ExcludeField, string CaptionClass)
        {
            // Builds a column layout from the embedded XML for TypeName: ordinary child elements
            // of the root become columns, and the children of the UserDefineColumn element are
            // added only when the database marks them used. ExcludeField must not be null, and an
            // empty DisplayField shows every non-excluded column.
            XMLConfig config = new XMLConfig();
            Galbenia.Web.UI.Grid.BaseInfoExpand.Column BaseInfoColumn = null;

            XmlDocument doc = new XmlDocument();
            System.IO.Stream filestream = LoadXMLStream(TypeName);
            if (filestream == null)
            {
                // A missing resource yields an empty config, with TypeName, table and columns left
                // unset.
                return config;
            }
            config.TypeName = TypeName;
            //获得数据接口名称
            XmlReader reader = XmlReader.Create(filestream);
            doc.Load(reader);
            XmlNode root = doc.DocumentElement;
            // The root element must carry Table, DropDownName and PrimaryKey attributes; a missing
            // one makes .Value throw.
            config.TableName = root.Attributes["Table"].Value;
            config.DropDownName = root.Attributes["DropDownName"].Value;
            config.PrimaryKey = root.Attributes["PrimaryKey"].Value;
            //获得资源列
            List<Galbenia.Web.UI.Grid.BaseInfoExpand.Column> ColName = new List<Galbenia.Web.UI.Grid.BaseInfoExpand.Column>();


            Dictionary<string, string> dic = GetCaption(CaptionClass);
            using (IDbContext db = DbContextFacotry.Create())
            {
                // Children are read in document order and the loop stops at the first
                // UserDefineColumn element, so ordinary columns placed after it are never read.
                for (int i = 0; i < root.ChildNodes.Count; i++)
                {

                    BaseInfoColumn = new Galbenia.Web.UI.Grid.BaseInfoExpand.Column();
                    XmlNode node = root.ChildNodes[i];
                    if (node.Name == "UserDefineColumn")
                    {
                        break;
                    }
                    BaseInfoColumn.DataField = node.Attributes["DataField"].Value;
                    if (node.Attributes["MaxLength"] != null)
                    {
                        BaseInfoColumn.MaxLength = node.Attributes["MaxLength"].Value.ParseToInt();
                    }
                    //排除掉配置中的字段
                    if (!ExcludeField.Split(',').Contains(BaseInfoColumn.DataField))
                    {
                        //显示指定字段
                        if (string.IsNullOrEmpty(DisplayField) || DisplayField.Split(',').Contains(BaseInfoColumn.DataField))
                        {
                            //多语言配置
                            string LangID = node.Attributes["LangID"] == null ? null : node.Attributes["LangID"].Value;
                            // Reached only for columns that pass the exclusion and display checks,
                            // which compare whole comma-separated names case-sensitively; without
                            // a LangID the raw Caption attribute is used.
                            string caption = string.IsNullOrEmpty(LangID) ? node.Attributes["Caption"].Value : AppLanguage.GetText(LangID, node.Attributes["Caption"].Value);
                            // With a CaptionClass the caption map wins over the XML caption, tried
                            // first with the exact DataField and then lower-cased; e.g. DataField
                            // "Name" with BtypeBaseInfoConfig gives that class's Name caption.
                            BaseInfoColumn.Caption = string.IsNullOrEmpty(CaptionClass) ? caption : (dic.TryGetValue(BaseInfoColumn.DataField, out string value) ? value : dic.TryGetValue(BaseInfoColumn.DataField.ToLower(), out value) ? value : caption);//如果原有字段的值在配置文件里则取配置的值
                            BaseInfoColumn.DataType = node.Attributes["DataType"].Value;

                            //自定义字段
                            if (dic.ContainsKey(BaseInfoColumn.DataField.ToLower()))
                            {
                                BaseInfoColumn.SystemName = dic.TryGetValue(BaseInfoColumn.DataField.ToLower(), out value) ? value : BaseInfoColumn.Caption;
                                BaseInfoColumn.isUserDefine = true;
                            }
                            else
                            {
                                BaseInfoColumn.SystemName = BaseInfoColumn.Caption;
                            }

                            if (node.Attributes["ColumnTypeName"] != null)
                            {
                                BaseInfoColumn.ColumnTypeName = node.Attributes["ColumnTypeName"].Value;
                            }
                            //判断是否取计绚项的内容  
                            if (node.Attributes["FormulaContentSource"] != null)
                            {
                                // Only the value "1" turns this on here; the user-defined branch
                                // below turns it on whenever the attribute exists.
                                BaseInfoColumn.FormulaContentSource = node.Attributes["FormulaContentSource"].Value == "1" ? true : false;
                            }

                            //权限项
                            if (node.Attributes["LimitSetting"] != null)
                            {
                                BaseInfoColumn.Limit = node.Attributes["LimitSetting"].Value;
                            }

                            // Visibility gate: for ProdcutClassify the column is hidden when the
                            // system setting's value is one of the comma-separated
                            // ConfigurationValue entries; for QualityProcess it is hidden in the
                            // S1 version; for any other key it is hidden unless the user setting
                            // equals ConfigurationValue exactly.
                            bool hasColumn = true;
                            if (node.Attributes["ConfigurationKey"] != null)
                            {
                                if (node.Attributes["ConfigurationKey"].Value == "ProdcutClassify")
                                {
                                    if (node.Attributes["ConfigurationValue"].Value.Split(',').Contains(SysDataSetting.Setting.GetValue<string>(node.Attributes["ConfigurationKey"].Value, "")))
                                    {
                                        hasColumn = false;
                                    }
                                }
                                else if (node.Attributes["ConfigurationKey"].Value == "QualityProcess")
                                {
                                    //工序产品分类之分类加工物料
                                    if (VersionInfo.IsS1Version())
                                    {
                                        hasColumn = false;
                                    }
                                }
                                else
                                {
                                    //判断是否有对应的配置
                                    if (node.Attributes["ConfigurationValue"].Value != UserConfigSetting.Setting.GetValue<string>(node.Attributes["ConfigurationKey"].Value, ""))
                                    {
                                        hasColumn = false;
                                    }
                                }
                            }
                            if (hasColumn)
                            {
                                ColName.Add(BaseInfoColumn);
                            }
                        }
                    }
                }

                // The XPath expects the root element to be named root, and only the first
                // UserDefineColumn element is used.
                XmlNodeList fileds = doc.SelectNodes("/root/UserDefineColumn");
                //搜索用户自定义列
                if (fileds != null && fileds.Count > 0)
                {
                    bool IsUseDefine = false;
                    XmlNode UserDefineColumn = fileds[0];
                    List<UserDefine> UserDefineList = new List<UserDefine>();
                    if (UserDefineColumn.Attributes["ConfigModuleID"] != null)
                    {
                        //获取数据库配置里的判断是否该字段需要显示在列里
                        UserDefineList = GetExpandUserDefine(UserDefineColumn.Attributes["ConfigModuleID"].Value);
                        if (UserDefineList.Count > 0)
                        {
                            config.UserDefineColumn = UserDefineList;
                            // Count counts every projected element, true or false, so this is true
                            // whenever the list is non-empty; the per-node Exists check below is
                            // what requires IsUsed == 1.
                            IsUseDefine = UserDefineList.Select(udnode => udnode.IsUsed == 1).Count() > 0;
                        }
                    }
                    if (IsUseDefine)
                    {
                        foreach (XmlNode node in UserDefineColumn.ChildNodes)
                        {
                            // A child is added only when a used database entry has the same
                            // DataField, compared case-insensitively.
                            if (
                                UserDefineList.Exists(udnode => udnode.UserDefineColumnName.ToLower() == node.Attributes["DataField"].Value.ToLower() && udnode.IsUsed == 1)
                                )
                            {
                                UserDefine usedef = UserDefineList.FirstOrDefault(udnode => udnode.UserDefineColumnName.ToLower() == node.Attributes["DataField"].Value.ToLower());

                                BaseInfoColumn = new Galbenia.Web.UI.Grid.BaseInfoExpand.Column();
                                BaseInfoColumn.DataField = node.Attributes["DataField"].Value;
                                if (!ExcludeField.Split(',').Contains(BaseInfoColumn.DataField))
                                {
                                    // User-defined captions come from the caption map only by
                                    // exact DataField, without the lower-case retry used above.
                                    BaseInfoColumn.Caption = string.IsNullOrEmpty(CaptionClass) ? node.Attributes["Caption"].Value : (dic.TryGetValue(BaseInfoColumn.DataField, out string value) ? value : node.Attributes["Caption"].Value);    //用户定义列不能改
                                    BaseInfoColumn.DataType = node.Attributes["DataType"].Value;
                                    BaseInfoColumn.isUserDefine = true;
                                    // DisplayName comes from GetExpandUserDefine, which prefixes
                                    // it for modules 1 and 2.
                                    BaseInfoColumn.SystemName = usedef.DisplayName;
                                    if (node.Attributes["MaxLength"] != null)
                                    {
                                        BaseInfoColumn.MaxLength = node.Attributes["MaxLength"].Value.ParseToInt();
                                    }
                                    if (node.Attributes["FormulaContentSource"] != null)
                                    {
                                        //判断是否取计绚项的内容  
                                        BaseInfoColumn.FormulaContentSource = true;
                                    }
                                    ColName.Add(BaseInfoColumn);
                                }
                            }
                        }
                    }
                }
            }
            config.BaseInfoColumn = ColName;
            return config;
        }


        /// <summary>
        /// 读取详细显示界面配置文件名称
        /// </summary>
        /// <param name="TypeName"></param>
        /// <returns></returns>
        private System.IO.Stream LoadXMLStream(string TypeName)
        {
            // The name must match an embedded resource exactly, e.g. TypeName "Ptype" reads the
            // resource ending in "XML.PtypeInfoExpand.xml"; GetManifestResourceStream returns null
            // rather than throwing when no such resource exists.
            string configUrl = "TelriDor.Web.CommonModules.BaseInfoExpand.XML." + TypeName + "InfoExpand.xml";
            System.IO.Stream filestream = null;
            try
            {
                filestream = Assembly.GetExecutingAssembly().GetManifestResourceStream(configUrl);
            }
            catch (System.IO.FileLoadException)
            {
                // Load failures are rethrown as a plain Exception with a Chinese message.
                throw new Exception("导入配置文件错误，请重试！");
            }
            catch (System.IO.FileNotFoundException)
            {
                throw new Exception("导入配置文件未找到！");
            }

            return filestream;

        }

        /// <summary>
        /// 读取字段映射
        /// </summary>
        /// <param name="Classname"></param>
        /// <returns></returns>
        public Dictionary<string, string> GetCaption(string Classname)
        {
            // Finds a caption class in the Config namespace by simple class name, e.g.
            // "MPtypeBaseInfoConfig". Type.GetType without an assembly name searches only the
            // calling assembly and mscorlib; an unknown name gives null, IsAssignableFrom(null) is
            // false, and an empty map is returned. CreateInstance needs a public parameterless
            // constructor, and CaptionList is then read through reflection.
            Dictionary<string, string> dic = new Dictionary<string, string>();    //更换显示字段名
            if (!string.IsNullOrEmpty(Classname))
            {
                Type str = Type.GetType("TelriDor.Web.CommonModules.BaseInfoExpand.Config." + Classname);
                if (typeof(IBaseInfoConfig).IsAssignableFrom(str))
                {
                    Assembly A = str.Assembly;

                    var x = A.CreateInstance("TelriDor.Web.CommonModules.BaseInfoExpand.Config." + Classname);

                    dic = (Dictionary<string, string>)str.GetProperty("CaptionList").GetValue(x, null);
                }
            }
            return dic;
        }

        /// <summary>
        /// 获取对应模块扩展列
        /// </summary>
        /// <param name="ConfigModuleID"></param>
        /// <returns></returns>
        private List<UserDefine> GetExpandUserDefine(string ConfigModuleID)
        {
            using (IDbContext db = DbContextFacotry.Create())
            {
                // DisplayName is prefixed with a Chinese module label for ConfigModuleID '1' and
                // '2' and left as stored for any other module.
                string sql = @"
                            SELECT  ud.ColumnID ,
                            ud.ConfigModuleID ,
                            ud.DefaultName ,
                            CASE WHEN @ConfigModuleID = '1' THEN '商品'+ ud.DisplayName
                            WHEN @ConfigModuleID = '2' THEN '往来单位'+ud.DisplayName
                            ELSE  ud.DisplayName  END AS DisplayName,
                            ud.UserDefineColumnName ,
                            ud.IsUsed
                    FROM    dbo.Sys_Column_UserDefine ud
                    WHERE ud.ConfigModuleID =  @ConfigModuleID";//自定义列
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@ConfigModuleID", ConfigModuleID);
                return db.Query<Galbenia.Web.UI.Grid.BaseInfoExpand.UserDefine>(sql, parameters).ToList<Galbenia.Web.UI.Grid.BaseInfoExpand.UserDefine>();
            }

        }
        #endregion
        #endregion
    }
}
