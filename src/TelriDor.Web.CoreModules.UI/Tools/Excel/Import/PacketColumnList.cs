/*
 * Builds the column list for bill Excel import templates by splicing tenant-defined user fields,
 * read from the database, into a caller-supplied List<Column> right after fixed anchor columns,
 * then pruning columns that the tenant's settings switch off. AddDefine, reached through
 * DynalAddColumn, handles whole-bill layouts: head fields go after "Comment", and detail, material
 * and procedure fields go after their own remarks columns, with DataField names built from a
 * prefix plus the stored UD name. AddDetailDefine, reached through DynalDetailAddColumn, does the
 * same for one grid at a time, using plain Ud, WUd or GUd names. Both read rows from GetDefineList
 * and type strings from GetDataTypeByDataTypeID, and both change the given list in place.
 */
using System.Collections.Generic;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System.Linq;
using System.Data;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import
{
    /// <summary>
    /// 业务模板列包装类
    /// </summary>
    public class PacketColumnList
    {


        //动态添加列
        public void DynalAddColumn(List<Column> list, int ExcelType)
        {
            //如果:自定义属性打开，获取数据包含自定义属性
            AddDefine(list, ExcelType);
        }

        /// <summary>
        /// 自定义属性添加表头
        /// </summary>
        /// <param name="list"></param>
        /// <param name="ExcelType"></param>
        public void AddDefine(List<Column> list, int ExcelType)
        {
            //列头
            var linelist = GetDefineList(ExcelType);

            //自定义列表头对应获取数据查询Ud.. 需要加Fullname
            string[] userdefineFullname = new string[] { "UD26", "UD27", "UD28", "UD29", "UD30" };

            // Only rows with DetailPart 0 are head fields; the query returns them ordered by
            // ColumnID, and the index walk below keeps that order.
            var HeadModel = linelist.Where(s => s.DetailPart == 0).ToList();

            // The insertion point is one past the "Comment" column. If no column has that
            // DataField, Find returns null, IndexOf gives -1 and Index becomes 0, so the fields
            // land at the front of the list.
            int Index = list.IndexOf(list.Find((v) => v.DataField == "Comment")) + 1;


            foreach (var item in HeadModel)
            {
                // The five names in userdefineFullname get the BillDIYFullname_ prefix and all
                // others get BillDIY_. For example, "UD27" becomes "BillDIYFullname_Ud27", while
                // "UD05" becomes "BillDIY_Ud05".
                string PreName = "BillDIY_";
                if (userdefineFullname.Contains(item.UserDefineColumnName))
                {
                    PreName = "BillDIYFullname_";
                }
                // Replace swaps every "UD" in the name, not just the leading one; DataType is
                // empty for any data type id that GetDataTypeByDataTypeID does not map.
                Column temp = new Column
                {
                    DataField = PreName + item.UserDefineColumnName.Replace("UD", "Ud"),
                    Caption = item.DefaultName,
                    IsUserDefine = true,
                    DataType = GetDataTypeByDataTypeID(item.DataTypeID)
                };

                // Inserting at Index and then advancing it keeps the new columns contiguous and in
                // query order. With "Comment" at 4 and three fields, they occupy 5, 6 and 7, and
                // the columns that followed "Comment" shift right by three.
                list.Insert(Index, temp);

                Index++;
            }
            //是产品类型才需要添加
            switch (ExcelType)
            {
                // These four ExcelType values are the ones GetDefineList maps to BillType 701 and
                // 801; they get separate product, material and, optionally, procedure groups,
                // while every other type takes the default branch.
                case 1035:
                case 701001:
                case 1036:
                case 801001:

                    var HeadModel2 = linelist.Where(s => s.DetailPart == 1).ToList();

                    // "Remarks" is looked up after the head insertions, so its index already
                    // counts them.
                    Index = list.IndexOf(list.Find((v) => v.DataField == "Remarks")) + 1;
                    foreach (var item in HeadModel2)
                    {
                        string PreName = "BillDIY_";
                        if (userdefineFullname.Contains(item.UserDefineColumnName))
                        {
                            PreName = "BillDIYFullname_";
                        }
                        // Detail fields use the "UdS" form, so "UD03" becomes "BillDIY_UdS03", and
                        // the caption is prefixed 产成品 so it differs from a head field with the
                        // same default name.
                        Column temp = new Column
                        {
                            DataField = PreName + item.UserDefineColumnName.Replace("UD", "UdS"),
                            Caption = "产成品" + item.DefaultName,
                            IsUserDefine = true,
                            DataType = GetDataTypeByDataTypeID(item.DataTypeID)
                        };

                        list.Insert(Index, temp);

                        Index++;
                    }

                    var HeadMaterial = linelist.Where(s => s.DetailPart == 2).ToList();

                    // Material fields anchor on "Remarks_Material" and add "_Material" after the
                    // UdS name, e.g. "BillDIY_UdS03_Material", with captions prefixed 物料.
                    Index = list.IndexOf(list.Find((v) => v.DataField == "Remarks_Material")) + 1;
                    foreach (var item in HeadMaterial)
                    {
                        string PreName = "BillDIY_";
                        if (userdefineFullname.Contains(item.UserDefineColumnName))
                        {
                            PreName = "BillDIYFullname_";
                        }
                        Column temp = new Column
                        {
                            DataField = PreName + item.UserDefineColumnName.Replace("UD", "UdS") + "_Material",
                            Caption = "物料" + item.DefaultName,
                            IsUserDefine = true,
                            DataType = GetDataTypeByDataTypeID(item.DataTypeID)
                        };
                        list.Insert(Index, temp);

                        Index++;
                    }
                    // Procedure fields (DetailPart 4) are added only when allowprocessfunction is
                    // on; when it is off, RemoveWholeDetailField later strips the
                    // "Remarks_Procedure" anchor as well.
                    if (Config.UserConfigSetting.allowprocessfunction)
                    {
                        var HeadProcedure = linelist.Where(s => s.DetailPart == 4).ToList();

                        Index = list.IndexOf(list.Find((v) => v.DataField == "Remarks_Procedure")) + 1;
                        foreach (var item in HeadProcedure)
                        {
                            string PreName = "BillDIY_";
                            if (userdefineFullname.Contains(item.UserDefineColumnName))
                            {
                                PreName = "BillDIYFullname_";
                            }
                            Column temp = new Column
                            {
                                DataField = PreName + item.UserDefineColumnName.Replace("UD", "UdS") + "_Procedure",
                                Caption = "工序" + item.DefaultName,
                                IsUserDefine = true,
                                DataType = GetDataTypeByDataTypeID(item.DataTypeID)
                            };
                            list.Insert(Index, temp);

                            Index++;
                        }
                    }
                    break;
                default:
                    // Other bill types have a single detail grid: DetailPart 1 fields go after
                    // "Remarks" with the same UdS names as the product case, but captions prefixed
                    // 表体. DetailPart 2 and 4 rows are ignored here.
                    var HeadModel3 = linelist.Where(s => s.DetailPart == 1).ToList();

                    Index = list.IndexOf(list.Find((v) => v.DataField == "Remarks")) + 1;
                    foreach (var item in HeadModel3)
                    {
                        string PreName = "BillDIY_";
                        if (userdefineFullname.Contains(item.UserDefineColumnName))
                        {
                            PreName = "BillDIYFullname_";
                        }
                        Column temp = new Column
                        {
                            DataField = PreName + item.UserDefineColumnName.Replace("UD", "UdS"),
                            Caption = "表体" + item.DefaultName,
                            IsUserDefine = true,
                            DataType = GetDataTypeByDataTypeID(item.DataTypeID)
                        };

                        list.Insert(Index, temp);

                        Index++;
                    }
                    break;
            }
            // Pruning runs after all insertions; every inserted user field starts with BillDIY, so
            // none of them match the fixed names it removes.
            RemoveWholeDetailField(list, ExcelType);
        }

        /// <summary>
        /// 根据权限删掉多余
        /// </summary>
        /// <param name="list"></param>
        /// <param name="ExcelType"></param>
        public void RemoveWholeDetailField(List<Column> list, int ExcelType)
        {
            // With the process function off, each fixed procedure column is dropped, including the
            // anchor the procedure block would have used. RemoveAll drops every match, so
            // duplicates go too, and absent names change nothing.
            if (!Config.UserConfigSetting.allowprocessfunction) //未开启“生产工序管理”的租户：不显示工序相关信息
            {
                list.RemoveAll(item => item.DataField == "ProcedureflowInfo");
                list.RemoveAll(item => item.DataField == "WProcedureInfo");
                list.RemoveAll(item => item.DataField == "ProcedureInfo");
                list.RemoveAll(item => item.DataField == "NextProcedureInfo");
                list.RemoveAll(item => item.DataField == "WorkGroupInfo");
                list.RemoveAll(item => item.DataField == "WtypeInfo_Procedure");
                list.RemoveAll(item => item.DataField == "StartDate_Procedure");
                list.RemoveAll(item => item.DataField == "EndDate_Procedure");
                list.RemoveAll(item => item.DataField == "PricingTypeInfo");
                list.RemoveAll(item => item.DataField == "EtypeInfo_Procedure");//可领取人
                list.RemoveAll(item => item.DataField == "SalaryHor");
                list.RemoveAll(item => item.DataField == "Salary");
                list.RemoveAll(item => item.DataField == "AllowOverMove");
                list.RemoveAll(item => item.DataField == "EQtypeInfo");
                list.RemoveAll(item => item.DataField == "Remarks_Procedure");
            }
            // The quality-check columns are removed only for ExcelType 1035 and 1036 when
            // self-made QC is off; 701001 and 801001 keep them either way.
            if ((!Config.UserConfigSetting.AllowSelfMadeQC && ExcelType == 1035) ||
                (!Config.UserConfigSetting.AllowSelfMadeQC && ExcelType == 1036))
            {
                list.RemoveAll(item => item.DataField == "PQTypeInfo");
                list.RemoveAll(item => item.DataField == "PQRatioInfo");
            }
        }

        //动态添加表体列
        public void DynalDetailAddColumn(List<Column> list, int ExcelType, int type)
        {
            // Pure pass-through; type selects the grid as described on AddDetailDefine.
            AddDetailDefine(list, ExcelType, type);
        }
        /// <summary>
        /// 自定义属性添加表体
        /// </summary>
        /// <param name="list"></param>
        /// <param name="ExcelType"></param>
        /// <param name="type">1产成品，2物料，其他工序</param>
        public void AddDetailDefine(List<Column> list, int ExcelType, int type)
        {
            //列头
            var linelist = GetDefineList(ExcelType);

            // Each call uses a single DetailPart; every branch replaces this empty list.
            var HeadModel = new List<UdColumn>();
            int Index = 0;
            if (type == 1)
            {
                HeadModel = linelist.Where(s => s.DetailPart == 1).ToList();

                // Product-grid fields go after "Remarks". Unlike AddDefine, the DataField has no
                // BillDIY prefix, so "UD03" becomes "Ud03".
                Index = list.IndexOf(list.Find((v) => v.DataField == "Remarks")) + 1;

                foreach (var item in HeadModel)
                {
                    Column temp = new Column
                    {
                        DataField = item.UserDefineColumnName.Replace("UD", "Ud"),
                        Caption = "产成品" + item.DefaultName,
                        IsUserDefine = true,
                        DataType = GetDataTypeByDataTypeID(item.DataTypeID)
                    };

                    list.Insert(Index, temp);

                    Index++;
                }
            }
            else if (type == 2)
            {
                // Material grid: DetailPart 2 fields go after "WRemarks", and "UD03" becomes
                // "WUd03".
                HeadModel = linelist.Where(s => s.DetailPart == 2).ToList();

                Index = list.IndexOf(list.Find((v) => v.DataField == "WRemarks")) + 1;

                foreach (var item in HeadModel)
                {
                    Column temp = new Column
                    {
                        DataField = item.UserDefineColumnName.Replace("UD", "WUd"),
                        Caption = "物料" + item.DefaultName,
                        IsUserDefine = true,
                        DataType = GetDataTypeByDataTypeID(item.DataTypeID)
                    };

                    list.Insert(Index, temp);

                    Index++;
                }
            }
            else
            {
                // Any type other than 1 or 2 is treated as the procedure grid: DetailPart 4 fields
                // go after "GRemarks", and "UD03" becomes "GUd03". As in AddDefine, a missing
                // anchor makes Index 0.
                HeadModel = linelist.Where(s => s.DetailPart == 4).ToList();

                Index = list.IndexOf(list.Find((v) => v.DataField == "GRemarks")) + 1;

                foreach (var item in HeadModel)
                {
                    Column temp = new Column
                    {
                        DataField = item.UserDefineColumnName.Replace("UD", "GUd"),
                        Caption = "工序" + item.DefaultName,
                        IsUserDefine = true,
                        DataType = GetDataTypeByDataTypeID(item.DataTypeID)
                    };

                    list.Insert(Index, temp);

                    Index++;
                }
            }

        }
        /// <summary>
        /// 根据权限删掉多余
        /// </summary>
        /// <param name="list"></param>
        /// <param name="type">1表体，其他工序</param>
        public void RemoveDetailField(List<Column> list, int type)
        {
            // Type 1 drops the procedure-type column; any other value drops the procedure-name
            // column instead. Names that are absent are ignored.
            if (type == 1)
            {
                list.RemoveAll(item => item.DataField == "ProcedureTypeInfo");
            }
            else
            {
                list.RemoveAll(item => item.DataField == "WProcedureInfo"); //工序名称
            }
        }

        /// <summary>
        /// 获取单据自定义列表
        /// </summary>
        /// <param name="ExcelType"></param>
        /// <returns></returns>
        public List<UdColumn> GetDefineList(int ExcelType)
        {
            // The context is disposed when the using block ends, after ToList has materialised the
            // rows.
            using (var cnn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                //用于查询的单据类型
                int BillType = 0;
                // ExcelType is mapped to the BillType that the configuration tables are keyed on:
                // 1035 and 701001 map to 701, 1036 and 801001 to 801, and 1037 to 806. Any other
                // ExcelType leaves BillType at 0, and the query runs with 0.
                switch (ExcelType)
                {
                    case 1035:
                    case 701001:
                        BillType = 701;
                        break;
                    case 1036:
                    case 801001:
                        BillType = 801;
                        break;
                    case 1037:
                        BillType = 806;
                        break;
                }
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@BillType", BillType);
                // For BillType 806, the caption comes from ud.DisplayName aliased to DefaultName,
                // so callers read the caption from DefaultName in every case. Both queries keep
                // only displayed columns with ColumnID up to 137, ordered by ColumnID.
                if (BillType == 806)
                {
                    return cnn.Query<UdColumn>(@"select ud.DisplayName as DefaultName,ccm.DetailPart DetailPart, cmn.UserDefineColumnName ,ud.datatypeid  
                                from Sys_Column_UserDefine ud inner join Sys_Column_ConfigMoudle ccm on ud.ConfigModuleID = ccm.ConfigModuleID
                                inner join Sys_Column_DisplayName cmn on ud.ColumnID = cmn.ColumnID
                                WHERE ccm.BillType = @BillType and ud.ColumnID <=137  and IsDisplay = 1 order by ud.ColumnID", pars).ToList();
                }
                return cnn.Query<UdColumn>(@"select ud.DefaultName,ccm.DetailPart DetailPart, cmn.UserDefineColumnName ,ud.datatypeid  
                                from Sys_Column_UserDefine ud inner join Sys_Column_ConfigMoudle ccm on ud.ConfigModuleID = ccm.ConfigModuleID
                                inner join Sys_Column_DisplayName cmn on ud.ColumnID = cmn.ColumnID
                                WHERE ccm.BillType = @BillType and ud.ColumnID <=137 and IsDisplay = 1 order by ud.ColumnID", pars).ToList();
            }
        }

        /// <summary>
        /// 数据类型转换
        /// </summary>
        /// <param name="dataTypeId"></param>
        /// <returns></returns>
        internal static string GetDataTypeByDataTypeID(int dataTypeId)
        {
            var dto = "";

            // Id 3 maps to "System.Decimal" and id 10 to "System.DateTime"; any other id yields an
            // empty string, which then becomes the Column's DataType.
            switch (dataTypeId)
            {
                case 3:
                    dto = "System.Decimal";
                    break;
                case 10:
                    dto = "System.DateTime";
                    break;
                default:
                    dto = "";
                    break;
            }

            return dto;
        }

        #region 内部类

        /// <summary>
        /// Row shape for GetDefineList: the queries' column names DefaultName, DetailPart,
        /// UserDefineColumnName and datatypeid correspond to properties here, while neither query
        /// selects a column named DisplayName, FiledType, DataLen or IsNullable.
        /// </summary>
        public class UdColumn
        {
            public string DisplayName { get; set; }
            public string DefaultName { get; set; }
            public string UserDefineColumnName { get; set; }

            /// <summary>
            /// Besides 0, 1 and 2, AddDefine and AddDetailDefine also use 4 for procedure fields.
            /// </summary>
            public int DetailPart { get; set; }

            public int DataTypeID { get; set; }

            /// <summary>
            /// The user field's kind and length as its configuration holds them (FiledType, DataLen of
            /// the display-name configuration); IsNullable marks a column that may stay empty.
            /// </summary>
            public int FiledType { get; set; }
            public int DataLen { get; set; }
            public bool IsNullable { get; set; }


        }

        /// <summary>
        /// UdColumn.DetailPart 的取值：0 表头，1 表体（产成品），2 物料，如 UdColumn 所说
        /// </summary>
        public static class DetailPart
        {
            /// <summary>
            /// Several names share each value, so two of them cannot appear as case labels in the
            /// same switch. No constant here names the procedure value 4.
            /// </summary>
            public const int Head = 0;
            public const int HomeTable = 0;
            public const int Main = 0;
            public const int Detal = 1;
            public const int RearsTable = 1;
            public const int Material = 2;
            // numbers not shown by the project: the packet bill's out and in grids
            public const int DetailOut = 1;
            public const int DetailIn = 2;
        }

        #endregion
    }
}
