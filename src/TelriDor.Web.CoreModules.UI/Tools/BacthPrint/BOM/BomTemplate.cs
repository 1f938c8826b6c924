/*
 * Builds BOM print data as one single-line, JavaScript-style array literal with unquoted keys. It
 * has up to four sections: the header, the main material rows, and side products and processing
 * steps when the matching UserConfigSetting flags are on. GetBomData picks each section's columns
 * through AddHeaderColumn or GetBodyFieldInfoList, which combine fixed columns with user-defined
 * ones read from the database. PrintDetailFieldData then writes the column list and passes each
 * row to Formatdata, which filters and converts the values. All of these append to one shared
 * StringBuilder and depend on exact trims of trailing characters, so the order of appends and the
 * length of the line break matter.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace TelriDor.Web.CoreModules.UI.Tools.BacthPrint.BOM
{
    public class BomTemplate
    {
        /// <summary>
        /// 获取BOM数据
        /// </summary>
        /// <param name="Dto"></param>
        /// <returns></returns>
        public ResultMsg GetBomData(List<HashObject> Dto, IDbContext db, int BomType)
        {
            var msg = new ResultMsg();
            StringBuilder sb = new StringBuilder();
            sb.Append("[");
            List<GetColumnInfo> headerFieldInfo = AddHeaderColumn(BomType);
            // Section 1 is the header: one row per input item, enriched with company fields.
            PrintDetailFieldData(1, sb, headerFieldInfo, Dto, db);
            sb.AppendLine(",");

            //可印主要参数
            List<GetColumnInfo> productFieldInfo = GetBodyFieldInfoList(1, BomType, 2);
            PrintDetailFieldData(2, sb, productFieldInfo, Dto, db);

            // Each optional section writes its separating comma first, so leaving a section out
            // leaves no stray comma.
            if (UserConfigSetting.allowsideproductfunction)
            {
                sb.AppendLine(",");
                //可印副产品
                List<GetColumnInfo> sideProductFieldInfo = GetBodyFieldInfoList(2, BomType, 1);
                PrintDetailFieldData(3, sb, sideProductFieldInfo, Dto, db);
            }

            if (UserConfigSetting.allowprocessfunction)
            {
                sb.AppendLine(",");
                //可印加工工序
                List<GetColumnInfo> processFieldInfo = GetBodyFieldInfoList(3, BomType, 3);
                PrintDetailFieldData(4, sb, processFieldInfo, Dto, db);
            }



            sb.AppendLine("]");
            // Success is set on every normal return. An exception from a query or a conversion
            // propagates instead of filling Error.
            msg.Success = true;
            // Every line break is stripped here, so the result is a single line. The trims in
            // PrintDetailFieldData and Formatdata have already run and still count the breaks.
            msg.Result = sb.Replace("\r", "").Replace("\n", "").ToString();
            return msg;
        }

        /// <summary>
        /// 打印明细字段
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="HeaderFieldInfo"></param>
        /// <param name="Data"></param>
        /// <param name="db"></param>
        public void PrintDetailFieldData(int type, StringBuilder sb, List<GetColumnInfo> HeaderFieldInfo, List<HashObject> Data, IDbContext db)
        {
            // Writes one section object: detailFields lists the columns, then detailData holds the
            // rows in itemList.
            sb.AppendLine("{detailFields:[");

            foreach (var item in HeaderFieldInfo)
            {
                // ToUpper changes only Latin letters. A column named bomid is written as BOMID,
                // while the Chinese labels stay as they are.
                sb.AppendLine("{name:\"" + item.Name.ToUpper() + "\",dataField:\"" + item.dataField + "\"},");
            }
            //去掉最后一个逗号
            sb.ToString(sb.Length - 1, 1);
            // Each column line ends in "}," plus a line break; removing the comma and the break
            // closes the list. With no columns this cuts into the "[" line instead.
            sb.Remove(sb.Length - 1 - Environment.NewLine.Length, 1 + Environment.NewLine.Length);

            sb.AppendLine("],detailData:{itemCount: 2,itemList:[ ");
            // Only these field names survive into a row, and Formatdata drops every other key of
            // the item.
            var fieldlist = HeaderFieldInfo.Select(s => s.dataField).ToList();
            if (type == 1)
            {
                // Header rows are the top-level items themselves. Each one gets company fields
                // added before formatting, which runs one query per item.
                foreach (var item in Data)
                {
                    CompanyAndProductInfo(item, fieldlist, db);
                    Formatdata(item, fieldlist, HeaderFieldInfo, sb);
                }
            }
            else if (type == 2)
            {
                foreach (var item in Data)
                {
                    // Main rows from every item's detail list are flattened into a single
                    // itemList. Only the bomid column can tell rows of different BOMs apart.
                    foreach (var detail in item.GetValue<object>("detail").ToHashObjectList())
                    {
                        Formatdata(detail, fieldlist, HeaderFieldInfo, sb);
                    }
                }
            }
            else if (type == 3)
            {
                foreach (var item in Data)
                {
                    // Items with no sideproducts value add no rows.
                    if (item.GetValue<object>("sideproducts") != null)
                    {
                        foreach (var detail in item.GetValue<object>("sideproducts").ToHashObjectList())
                        {
                            Formatdata(detail, fieldlist, HeaderFieldInfo, sb);
                        }
                    }
                }
            }
            else if (type == 4)
            {
                foreach (var item in Data)
                {
                    // Items with no procedures value add no rows.
                    if (item.GetValue<object>("procedures") != null)
                    {
                        foreach (var detail in item.GetValue<object>("procedures").ToHashObjectList())
                        {
                            Formatdata(detail, fieldlist, HeaderFieldInfo, sb);
                        }
                    }
                }
            }
            // With a \r\n line break, each row ends in ", " plus \r, and removing 3 characters
            // drops that tail after the last row. With no rows, it drops the space and line break
            // after itemList:[ instead, leaving an empty list.
            sb.Remove(sb.Length - 3, 3);
            // Closes itemList, then detailData, then the section object.
            sb.AppendLine("]}}");
        }

        /// <summary>
        /// Builds the header columns in print order: 14 shared company and signer fields, then 2
        /// fields for BomType 1 or 14 order-BOM fields for any other BomType, then 14 product and
        /// BOM fields, then the user-defined header fields. BomType 1 therefore yields 30 fixed
        /// columns, and any other value yields 42.
        /// </summary>
        public List<GetColumnInfo> AddHeaderColumn(int BomType)
        {
            List<GetColumnInfo> columnList = new List<GetColumnInfo>();
            //表头字段显示顺序：
            //公司全名、公司编号、联系人、地址、电话、邮编、税号、开户银行、公司账号、公司备注、修改人：、制单人：、审核人：、bomid、
            //BOM类别、数量

            columnList.Add(new GetColumnInfo() { Name = "公司全名", dataField = "companyfullname" });
            columnList.Add(new GetColumnInfo() { Name = "公司编号", dataField = "companyusercode" });
            columnList.Add(new GetColumnInfo() { Name = "联系人", dataField = "companyname" });
            columnList.Add(new GetColumnInfo() { Name = "地址", dataField = "companytelandaddress" });
            columnList.Add(new GetColumnInfo() { Name = "电话", dataField = "companytel1" });
            columnList.Add(new GetColumnInfo() { Name = "邮编", dataField = "companypostcode" });
            columnList.Add(new GetColumnInfo() { Name = "税号", dataField = "companytaxnumber" });
            columnList.Add(new GetColumnInfo() { Name = "开户银行", dataField = "companybank" });
            columnList.Add(new GetColumnInfo() { Name = "公司账号", dataField = "companybankandacount" });
            columnList.Add(new GetColumnInfo() { Name = "公司备注", dataField = "companycomment" });
            columnList.Add(new GetColumnInfo() { Name = "修改人：", dataField = "revisername" });
            columnList.Add(new GetColumnInfo() { Name = "制单人：", dataField = "makername" });
            columnList.Add(new GetColumnInfo() { Name = "审核人：", dataField = "auditperson" });
            columnList.Add(new GetColumnInfo() { Name = "bomid", dataField = "bomid" });
            if (BomType == 1)
            {

                columnList.Add(new GetColumnInfo() { Name = "BOM类别：", dataField = "bomtypename" });
                // Type Qty makes Formatdata pass the value through ToQty, and Percentage makes it
                // use ToPercentage. An empty Type leaves the value unchanged.
                columnList.Add(new GetColumnInfo() { Name = "数量：", dataField = "qty", Type = "Qty" });
            }
            else
            {
                //订单BOM独有字段
                columnList.Add(new GetColumnInfo() { Name = "录单日期：", dataField = "billdate" });
                columnList.Add(new GetColumnInfo() { Name = "订单编号：", dataField = "billcode" });
                columnList.Add(new GetColumnInfo() { Name = "往来单位：", dataField = "bname" });
                columnList.Add(new GetColumnInfo() { Name = "订单数量：", dataField = "qty", Type = "Qty" });
                columnList.Add(new GetColumnInfo() { Name = "订单备注：", dataField = "remarks" });
                columnList.Add(new GetColumnInfo() { Name = "原物料编号：", dataField = "originalcode" });
                columnList.Add(new GetColumnInfo() { Name = "原物料名称：", dataField = "originalname" });
                columnList.Add(new GetColumnInfo() { Name = "原物料规格：", dataField = "originalstandard" });
                columnList.Add(new GetColumnInfo() { Name = "原物料型号：", dataField = "originaltype" });
                columnList.Add(new GetColumnInfo() { Name = "原物料数量：", dataField = "originalqty", Type = "Qty" });
                columnList.Add(new GetColumnInfo() { Name = "原物料损耗率：", dataField = "originallossrate", Type = "Percentage" });
                columnList.Add(new GetColumnInfo() { Name = "原预计耗用量：", dataField = "originalrequireqty", Type = "Qty" });
                columnList.Add(new GetColumnInfo() { Name = "原物料工序编号：", dataField = "procedureusercode" });
                columnList.Add(new GetColumnInfo() { Name = "原物料工序名称：", dataField = "procedurefullname" });
            }
            columnList.Add(new GetColumnInfo() { Name = "产成品编号：", dataField = "pusercode" });
            columnList.Add(new GetColumnInfo() { Name = "产成品名称：", dataField = "pusername" });
            columnList.Add(new GetColumnInfo() { Name = "规格：", dataField = "standard" });
            columnList.Add(new GetColumnInfo() { Name = "型号：", dataField = "type" });
            columnList.Add(new GetColumnInfo() { Name = "自由项：", dataField = "itemname" });
            columnList.Add(new GetColumnInfo() { Name = "成本分摊比例：", dataField = "shareratetotal", Type = "Percentage" });
            columnList.Add(new GetColumnInfo() { Name = "BOM编号：", dataField = "bomcode" });
            columnList.Add(new GetColumnInfo() { Name = "BOM名称：", dataField = "bomname" });
            columnList.Add(new GetColumnInfo() { Name = "BOM版本号：", dataField = "bomversion" });
            columnList.Add(new GetColumnInfo() { Name = "定额工时：", dataField = "fixedtime" });
            // proceduretype arrives as an integer code, which ConvertData replaces with a label.
            columnList.Add(new GetColumnInfo() { Name = "工序流程管理：", dataField = "proceduretype" });
            columnList.Add(new GetColumnInfo() { Name = "计量单位：", dataField = "ufullname" });
            columnList.Add(new GetColumnInfo() { Name = "摘要：", dataField = "comment" });
            columnList.Add(new GetColumnInfo() { Name = "说明：", dataField = "explain" });

            // The config module number selects which user-defined column settings apply: 800100
            // for BomType 1 and 800200 for every other value. GetBodyFieldInfoList makes the same
            // choice.
            var configModuleType = BomType == 1 ? 800100 : 800200;

            //查询用户表头自定义字段设置
            UserDefineList(columnList, configModuleType, 0);
            return columnList;
        }

        /// <summary>
        /// Every body section starts with bomid and level. Type 1 means main materials, 2 side
        /// products, and any other value processing steps. For the first two, user-defined columns
        /// come right after level and before the fixed ones. For processing steps they come from
        /// ProcessUserDefineList, which ignores BomType and DetailPart.
        /// </summary>
        public List<GetColumnInfo> GetBodyFieldInfoList(int type, int BomType, int DetailPart)
        {
            List<GetColumnInfo> columnList = new List<GetColumnInfo>();
            //列字段显示顺序：
            // *1.表身 主要参数
            //层级、物料编号、物料名称、工序编号、工序名称、计量单位、数量、损耗率(%)、预计耗用量、备注
            // *2.表身 可印副产品
            //层级、副产品编号、副产品名称、计量单位、数量、成本分摊比例、备注
            // *3.表身 加工工序
            // 层级、加工工序编号、加工工序名称、下一道工序编号、下一道工序名称、工作组名称、车间名称、计价方式、
            // 单位工时工资、基本单位工资、允许超额移交、负责人、设备名称、备注

            columnList.Add(new GetColumnInfo() { Name = "bomid", dataField = "bomid" });
            var configModuleType = BomType == 1 ? 800100 : 800200;
            columnList.Add(new GetColumnInfo() { Name = "层级", dataField = "level" });
            if (type == 1)
            {
                //查询用户表身自定义字段设置
                UserDefineList(columnList, configModuleType, DetailPart);

                // Both branches read the same fields except the unit, which only the BomType 1 set
                // includes; otherwise only the labels differ.
                if (BomType == 1)
                {
                    columnList.Add(new GetColumnInfo() { Name = "物料编号", dataField = "usercode" });
                    columnList.Add(new GetColumnInfo() { Name = "物料名称", dataField = "fullname" });
                    columnList.Add(new GetColumnInfo() { Name = "工序编号", dataField = "procedureusercode" });
                    columnList.Add(new GetColumnInfo() { Name = "工序名称", dataField = "procedurefullname" });
                    columnList.Add(new GetColumnInfo() { Name = "计量单位", dataField = "ufullname" });
                    columnList.Add(new GetColumnInfo() { Name = "数量", dataField = "qty", Type = "Qty" });
                    columnList.Add(new GetColumnInfo() { Name = "损耗率(%)", dataField = "lossrate", Type = "Percentage" });
                    columnList.Add(new GetColumnInfo() { Name = "预计耗用量", dataField = "requireqty", Type = "Qty" });
                    columnList.Add(new GetColumnInfo() { Name = "备注", dataField = "remarks" });
                }
                else {
                    columnList.Add(new GetColumnInfo() { Name = "现物料编号", dataField = "usercode" });
                    columnList.Add(new GetColumnInfo() { Name = "现物料名称", dataField = "fullname" });
                    columnList.Add(new GetColumnInfo() { Name = "现物料工序编号", dataField = "procedureusercode" });
                    columnList.Add(new GetColumnInfo() { Name = "现物料工序名称", dataField = "procedurefullname" });
                    columnList.Add(new GetColumnInfo() { Name = "现物料数量", dataField = "qty", Type = "Qty" });
                    columnList.Add(new GetColumnInfo() { Name = "现物料损耗率", dataField = "lossrate", Type = "Percentage" });
                    columnList.Add(new GetColumnInfo() { Name = "现预计耗用量", dataField = "requireqty", Type = "Qty" });
                    columnList.Add(new GetColumnInfo() { Name = "备注", dataField = "remarks" });
                }
            }
            else if (type == 2)
            {
                //查询用户表身自定义字段设置
                UserDefineList(columnList, configModuleType, DetailPart);

                columnList.Add(new GetColumnInfo() { Name = "副产成品编号", dataField = "usercode" });
                columnList.Add(new GetColumnInfo() { Name = "副产成品名称", dataField = "fullname" });
                columnList.Add(new GetColumnInfo() { Name = "计量单位", dataField = "ufullname" });
                columnList.Add(new GetColumnInfo() { Name = "数量", dataField = "qty", Type = "Qty" });
                columnList.Add(new GetColumnInfo() { Name = "成本分摊比例", dataField = "sharerate", Type = "Percentage" });
                columnList.Add(new GetColumnInfo() { Name = "备注", dataField = "remarks" });
            }
            else
            {
                //表头加工工序用户自定义工序字段
                ProcessUserDefineList(columnList);

                columnList.Add(new GetColumnInfo() { Name = "加工工序编号", dataField = "usercode" });
                columnList.Add(new GetColumnInfo() { Name = "加工工序名称", dataField = "fullname" });
                columnList.Add(new GetColumnInfo() { Name = "下一道工序编号", dataField = "nextusercode" });
                columnList.Add(new GetColumnInfo() { Name = "下一道工序名称", dataField = "nextfullname" });
                columnList.Add(new GetColumnInfo() { Name = "工作组名称", dataField = "workgroupusercode" });
                columnList.Add(new GetColumnInfo() { Name = "车间名称", dataField = "workgroupfullname" });
                columnList.Add(new GetColumnInfo() { Name = "计价方式", dataField = "pricingtype" });
                columnList.Add(new GetColumnInfo() { Name = "单位工时工资", dataField = "salaryhor" });
                columnList.Add(new GetColumnInfo() { Name = "基本单位工资", dataField = "salary" });
                columnList.Add(new GetColumnInfo() { Name = "允许超额移交", dataField = "hasallowovermove" });
                columnList.Add(new GetColumnInfo() { Name = "负责人", dataField = "efullname" });
                columnList.Add(new GetColumnInfo() { Name = "设备名称", dataField = "equipmentfullname" });
                columnList.Add(new GetColumnInfo() { Name = "备注", dataField = "remarks" });
            }
            return columnList;
        }

        /// <summary>
        /// Adds ten company fields to a header item from the one row selected by typeId. When no
        /// row matches, the item is left as it was and those columns are missing from its printed
        /// row. The query runs on every call.
        /// </summary>
        public void CompanyAndProductInfo(HashObject item, List<String> datafieldlist, IDbContext db)
        {
            var CompanyInfo = db.SelectFirstRow(@"select UserCode companyUserCode,FullName companyFullName,Name companyName
                                                  , b.TelAndAddress companyTelAndAddress, b.Tel1 companyTel1, b.PostCode companyPostCode
                                                  , b.TaxNumber companyTaxNumber, b.Bank companyBank, b.BankAndAcount companyBankAndAcount, b.Comment companyComment 
                                                    from Bas_BType a inner join Bas_BType_Assist b on a.BID = b.BID where typeId = '00000'");
            if (CompanyInfo != null)
            {
                item.Add("companyusercode", CompanyInfo.GetValue<string>("companyusercode"));
                item.Add("companyfullname", CompanyInfo.GetValue<string>("companyfullname"));
                item.Add("companyname", CompanyInfo.GetValue<string>("companyname"));
                item.Add("companytelandaddress", CompanyInfo.GetValue<string>("companytelandaddress"));
                item.Add("companytel1", CompanyInfo.GetValue<string>("companytel1"));
                item.Add("companypostcode", CompanyInfo.GetValue<string>("companypostcode"));
                item.Add("companytaxnumber", CompanyInfo.GetValue<string>("companytaxnumber"));
                item.Add("companybank", CompanyInfo.GetValue<string>("companybank"));
                item.Add("companybankandacount", CompanyInfo.GetValue<string>("companybankandacount"));
                item.Add("companycomment", CompanyInfo.GetValue<string>("companycomment"));
            }
        }

        //格式化明细数据
        public void Formatdata(HashObject item, List<String> datafieldlist, List<GetColumnInfo> HeaderFieldInfo, StringBuilder sb)
        {
            //格式化时间数据
            HashObject obj = new HashObject();
            // Dates and process-flow codes are rewritten inside item before filtering, so the
            // caller's data changes as well.
            ConvertData(item, datafieldlist);

            // Output keys are lower-cased and follow the item's own key order, not the column
            // order. A column the item lacks is simply absent from the row.
            foreach (var key in item.Keys)
            {
                if (datafieldlist.Contains(key.ToLower()))
                {
                    // A match always exists, because datafieldlist was built from these same
                    // columns. If two columns share a dataField, the first one's Type is used.
                    var type = HeaderFieldInfo.Where(s => s.dataField == key.ToLower()).FirstOrDefault().Type;
                    // A null value stays null whatever the column type.
                    if (item[key] == null)
                    {
                        obj.Add(key.ToLower(), item[key]);
                    }
                    else if (type == "Qty")
                    {
                        // Empty text becomes 0. Any other value goes through Convert.ToDecimal, so
                        // text that is not a number throws FormatException and aborts the whole
                        // build. The ToQty result is then read back as a double.
                        double val = item[key].ToString() != "" ? Convert.ToDouble((Convert.ToDecimal(item[key])).ToQty()) : 0;
                        obj.Add(key.ToLower(), val);//转换为带单位名的小数点4位(见租户应用配置里的小数配置界面)
                    }
                    else if (type == "Percentage")
                    {
                        // The same conversion as for quantities, but through ToPercentage: empty
                        // text becomes 0 and non-numeric text throws.
                        double val = item[key].ToString() != "" ? Convert.ToDouble((Convert.ToDecimal(item[key])).ToPercentage()) : 0;
                        obj.Add(key.ToLower(), val);//转换为带单位名的小数点2位(见租户应用配置里的小数配置界面)
                    }
                    else
                    {
                        obj.Add(key.ToLower(), item[key]);
                    }
                }

            }
            sb.AppendLine(obj.ToJsonString());
            sb.AppendLine(", ");
            // Removing the last character of the line break leaves the row followed by ", " and,
            // with a \r\n break, a lone \r. Those are the three characters that
            // PrintDetailFieldData removes after the last row.
            sb.Remove(sb.Length - 1, 1);


        }

        /// <summary>
        /// Rewrites each of two display fields only when it is among the printed columns and is
        /// present and non-null in the item.
        /// </summary>
        public void ConvertData(HashObject item, List<String> datafieldlist, int BillType = 0)
        {

            //格式化日期
            if (datafieldlist.Contains("billdate") && item.Keys.Contains("billdate") && item["billdate"] != null)
            {
                var date = item["billdate"].ToString();
                if (!string.IsNullOrEmpty(date))
                {
                    try
                    {
                        // A value that DateTime.Parse rejects falls into the catch and is written
                        // back unchanged. A parseable value is rewritten as yyyy-MM-dd, which
                        // drops any time part.
                        DateTime c = DateTime.Parse(item["billdate"].ToString());
                        date = Convert.ToDateTime(date).ToString("yyyy-MM-dd");
                        item["billdate"] = date;
                    }
                    catch
                    {
                        item["billdate"] = date;
                    }
                }
            }

            //流程转换
            if (datafieldlist.Contains("proceduretype") && item.Keys.Contains("proceduretype") && item["proceduretype"] != null)
            {
                // Codes 2, 1 and 0 map to fixed labels, with 0 becoming empty text, and every
                // other integer maps to a fourth label. A value that Convert.ToInt32 cannot read
                // throws.
                item["proceduretype"] = Convert.ToInt32(item["proceduretype"]) == 2 ? "严格工序" : Convert.ToInt32(item["proceduretype"]) == 1 ? "无工序" : Convert.ToInt32(item["proceduretype"]) == 0 ? "" : "非严格工序";
            }

        }

        /// <summary>
        /// BOM表头自定义字段
        /// </summary>
        /// <param name="columnList"></param>
        public void UserDefineList(List<GetColumnInfo> columnList, int BillType, int DetailPart)
        {
            // Opens its own database context instead of using the caller's. It reads the displayed
            // user-defined columns for one config module and one detail part.
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {

                var parameter = new SqlDbParameters();
                parameter.Add("@BillType", BillType);
                parameter.Add("@DetailPart", DetailPart);
                var sql = @"select c.ColumnName as dataField,b.DisplayName as Name from Sys_Column_ConfigMoudle a 
                            inner join Sys_Column_UserDefine b on a.ConfigModuleID = b.ConfigModuleID
                            inner join Sys_Column_UserDefineDisplayName c 
                            on b.ColumnID = c.ColumnID where a.BillType = @BillType 
                            and b.DetailPart = @DetailPart and b.IsDisplay = 1";
                var result = db.Query<GetColumnInfo>(sql, parameter);

                // Header labels (DetailPart 0) get the same full-width colon that the fixed header
                // labels end with, and body labels get none.
                var columnstring = DetailPart == 0 ? "：" : "";

                foreach (var item in result)
                {
                    GetColumnInfo setColumn = new GetColumnInfo();

                    // Labels are upper-cased like the fixed ones. Type stays empty, so Formatdata
                    // prints these values without conversion.
                    setColumn.Name = (item.Name + columnstring).ToUpper();

                    setColumn.dataField = item.dataField;

                    columnList.Add(setColumn);
                }
            }

        }

        /// <summary>
        /// BOM表头加工工序自定义字段
        /// </summary>
        /// <param name="columnList"></param>
        public void ProcessUserDefineList(List<GetColumnInfo> columnList)
        {
            // Reads the columns of config module 800301 that are in use and whose DataTypeID is
            // not 1. Unlike UserDefineList, it filters on IsUsed rather than IsDisplay, and it
            // renames each kept column to a billdiy_ud field.
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {

                var sql = @"select c.ColumnName as dataField,b.DisplayName as Name,b.DetailPart ,b.IsDisplay from Sys_Column_ConfigMoudle a 
                            inner join Sys_Column_UserDefine b on a.ConfigModuleID = b.ConfigModuleID
                            inner join Sys_Column_UserDefineDisplayName c 
                            on b.ColumnID = c.ColumnID where a.BillType = 800301 
                            and b.IsUsed = 1 and c.DataTypeID !=1";
                var result = db.Query<GetColumnInfo>(sql);

                foreach (var item in result)
                {
                    GetColumnInfo setColumn = new GetColumnInfo();
                    setColumn.Name = item.Name.ToUpper();
                    // The last two characters of the column name decide the target. If they
                    // contain no lower-case d, they are read as a number and 10 is subtracted, so
                    // a name ending in 12 maps to billdiy_ud2 and one ending in 35 to
                    // billdiy_ud25. Names whose ending contains d are skipped. A name shorter than
                    // two characters, or a non-numeric ending, throws.
                    string usc = item.dataField.Substring(item.dataField.Length - 2);
                    if (usc.Contains("d") == false)
                    {
                        int num = Convert.ToInt32(usc) - 10;
                        item.dataField = "billdiy_ud" + num;
                        setColumn.dataField = item.dataField;
                        columnList.Add(setColumn);
                    }

                }
            }

        }

        /// <summary>
        /// Describes one printed column. The user-defined queries fill dataField and Name through
        /// their column aliases. Every property defaults to empty text, so Formatdata's Type checks
        /// see an empty string rather than null on untyped columns.
        /// </summary>
        public class GetColumnInfo
        {
            public string dataField { get; set; } = "";
            public string Name { get; set; } = "";

            public string DataType { get; set; } = "";

            public string Type{ get; set; } = "";

        }

        /// <summary>
        /// Carries GetBomData's output, with Result holding the single-line print text.
        /// </summary>
        public class ResultMsg
        {
            /// <summary>
            /// 请求是否成功
            /// </summary>
            public bool Success { get; set; }

            /// <summary>
            /// 返回值
            /// </summary>
            public string Result { get; set; }

            /// <summary>
            /// 错误提示信息
            /// </summary>
            public string Error { get; set; }
        }

        /// <summary>
        /// 前端返回的PIds
        /// </summary>
        public class PidDto
        {

            /// <summary>
            /// 表身PIds
            /// </summary>
            public List<int> Pids { get; set; }

        }

    }


}
