/*
 * Turns a batch of bills of one bill type into print text. ConvertToXml finds the page resource
 * and grid ids through GetGspxInfo and parses the page. From it, it builds a header column list
 * and one or two body lists, extends them with user-defined, grid-config, company, partner, fee
 * and member fields, and prunes them by system switches. PrintDetailFieldData writes each list as
 * field entries followed by row objects, enriching every row from the database before Formatdata
 * converts, masks and writes it. The text is built with AppendLine and cut back by fixed character
 * counts, so these methods depend on each other's trailing characters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.BaseInfoExpand;
using System.Data;
using TelriDor.DbConnection;
using System.Xml;
using Galbenia.Web.Utils;
using System.Reflection;
using System.Xml.Linq;
using TelriDor.Web.Config;
using TelriDor.Web.Config.BaseInfoCache;
using TelriDor;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.UI.Tools.BacthPrint
{
    /// <summary>
    /// Holds no per-call state apart from the replaceable logger. Every method reads the settings,
    /// the session and the database when it runs, so one instance can serve repeated ConvertToXml
    /// calls.
    /// </summary>
    public class BacthPrintHelper
    {
        /// <summary>
        /// Defaults to the container's log instance and can be replaced through the setter.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;


        /// <summary>
        /// 
        /// </summary>
        /// <param name="Dto">数据</param>
        /// <returns></returns>
        public ResultMsg ConvertToXml(List<HashObject> Dto, int BillType)
        {
            // A new ResultMsg has Success false. Only the path that finishes building the whole
            // text sets it to true.
            var result = new ResultMsg();

            // For a bill type that GetGspxInfo does not list, this returns a GspxInfo whose
            // properties were never assigned. AssemblyName is then null, and the check below
            // reports a page-read error before any assembly is loaded.
            var gspxInfo = GetGspxInfo(BillType);
            if (gspxInfo == null || string.IsNullOrEmpty(gspxInfo.AssemblyName))
            {
                return ResultMsg.CreateError("页面数据读取失败");
            }

            try
            {

                // The page layout is an embedded resource named "assembly/page" inside the
                // assembly that holds the page.
                Assembly asm = Assembly.Load(gspxInfo.AssemblyName);
                // For a sales bill (11) this is the UI assembly name, a slash, then
                // "Sale.SaleBill.SaleBill.gspx".
                string gspxurl = gspxInfo.AssemblyName + "/" + gspxInfo.PageName;
                XmlTextReader indexDataReader = new XmlTextReader(ResourceUtils.LoadResourceStream(asm, gspxurl));
                // sbs collects the page text node by node. Both parsed forms below are built from
                // this same string.
                StringBuilder sbs = new StringBuilder();
                // ReadOuterXml moves past each node it returns, so the loop rebuilds the document
                // text one top-level node at a time.
                while (indexDataReader.Read())
                {
                    var innerXml = indexDataReader.ReadOuterXml();
                    sbs.Append(innerXml);
                }

                var pageData = XDocument.Parse(sbs.ToString()); //读取数据  
                var doc = new XmlDocument();

                // Both field scans read this XmlDocument. GetElementsByTagName searches the whole
                // tree, so controls nested anywhere in the page are found.
                doc.LoadXml(sbs.ToString());

                // sb holds the final output: a bracketed list of block objects. Each body block is
                // preceded by a comma written just before it, so the header block must always come
                // first.
                var sb = new StringBuilder();
                sb.Append("[");
                //表头数据信息
                var HeaderFieldInfo = GetHeaderFieldInfoList(doc, BillType, Dto);
                // Type 1 writes one row per bill. The header block needs no grid key or serial
                // table, so those parameters keep their empty defaults.
                PrintDetailFieldData(1, sb, HeaderFieldInfo, Dto, BillType);

                // A lower grid config means a two-part bill: products print as type 3 with
                // DetailPart 2, and materials as type 2 with DetailPart 1.
                if (gspxInfo.DownConfigID != "")
                {
                    sb.AppendLine(",");
                    // Product columns come from the upper grid's config with DetailPart 2. Their
                    // rows are read from each bill's "products" list, and their serials use
                    // InOrOut = 0.
                    var dataDetailFieldInfo = GetBodyFieldInfoList(doc, gspxInfo.UpConfigID, BillType, 2, gspxInfo.UpGspxKeyID);
                    PrintDetailFieldData(3, sb, dataDetailFieldInfo, Dto, BillType, gspxInfo.UpGspxKeyID, gspxInfo.SerialDetailTable);

                    sb.AppendLine(",");
                    // Material columns come from the lower grid's config with DetailPart 1. Their
                    // rows are read from each bill's "details" list, and their serials use InOrOut
                    // = 1.
                    var downdataDetailFieldInfo = GetBodyFieldInfoList(doc, gspxInfo.DownConfigID, BillType, 1, gspxInfo.DownGspxKeyID);
                    PrintDetailFieldData(2, sb, downdataDetailFieldInfo, Dto, BillType, gspxInfo.DownGspxKeyID, gspxInfo.SerialDetailTable);
                }
                else
                {
                    sb.AppendLine(",");
                    // A single-grid bill reads its body columns from the upper config with
                    // DetailPart 1. Its rows come from each bill's "details" list.
                    var dataDetailFieldInfo = GetBodyFieldInfoList(doc, gspxInfo.UpConfigID, BillType, 1, gspxInfo.UpGspxKeyID);
                    // Per-fee columns are added only for single-grid bills, and before printing,
                    // so BodyFeeData can fill them.
                    FeeFieldInfoList(dataDetailFieldInfo, Dto);
                    PrintDetailFieldData(2, sb, dataDetailFieldInfo, Dto, BillType, gspxInfo.UpGspxKeyID, gspxInfo.SerialDetailTable);
                }

                sb.AppendLine("]");
                result.Success = true;
                // Newlines are removed after the whole text is built, not during. Every
                // cut above counts on AppendLine's line breaks still being present while the buffer
                // is assembled.
                result.Result = sb.Replace("\r", "").Replace("\n", " ").ToString();
                return result;
            }
            catch (Exception ex)
            {
                // The caller sees the generic binding-error text in Result. The full exception
                // text, stack included, goes to Message.
                return ResultMsg.CreateError("数据绑定错误", ex.ToString());
            }
        }

        /// <summary>
        /// Returns the scheme, "://", and the request authority (host plus any non-default port).
        /// PrintDetailFieldData places this in joinUrl for image columns. It reads
        /// HttpContext.Current, so it is meant to run during a web request.
        /// </summary>
        private string GetIP()
        {
            var request = System.Web.HttpContext.Current.Request;
            // When no request object is found the prefix is empty, and image columns get an empty
            // joinUrl.
            if (request == null)
            {
                return string.Empty;
            }
            // Url.Authority carries no scheme, so the scheme is added in front on the next line.
            string Authority = request.Url.Authority;
            Authority = request.Url.Scheme + "://" + Authority;//带上http
            return Authority;
        }

        /// <summary>
        /// Builds the header column list. Every edit and label control on the page gives at most
        /// one entry, billnumberid is appended, user-defined header fields follow, and visibility
        /// rules are applied. The fixed company, fee, partner and member fields are added last.
        /// </summary>
        public List<GetColumnInfo> GetHeaderFieldInfoList(XmlDocument doc, int Billtype, List<HashObject> Data)
        {
            // The order of the tag lists decides header column order, so all controls of one tag
            // type are written together in detailFields.
            List<XmlNodeList> defaultNodeList = new List<XmlNodeList>();
            defaultNodeList.Add(doc.GetElementsByTagName("TextEdit"));
            defaultNodeList.Add(doc.GetElementsByTagName("DateEdit"));
            defaultNodeList.Add(doc.GetElementsByTagName("SelectorEdit"));
            defaultNodeList.Add(doc.GetElementsByTagName("DropDownEdit"));
            defaultNodeList.Add(doc.GetElementsByTagName("FxNumberEdit"));
            defaultNodeList.Add(doc.GetElementsByTagName("NumberEdit"));
            defaultNodeList.Add(doc.GetElementsByTagName("TextLabel"));
            defaultNodeList.Add(doc.GetElementsByTagName("DateLimitEdit"));

            List<GetColumnInfo> list = new List<GetColumnInfo>();

            foreach (var nodeList in defaultNodeList)
            {
                foreach (XmlNode controlNode in nodeList)
                {
                    // Each control starts from a fresh entry whose properties default to empty
                    // strings. That is why the later string comparisons in VisibleColumn and the
                    // matching in Formatdata can rely on a non-null dataField.
                    var info = new GetColumnInfo();
                    var xmlItem = controlNode as XmlNode;

                    foreach (XmlAttribute att in xmlItem.Attributes)
                    {

                        // Label, Caption and ReportField all write Name, so when an element has
                        // more than one of them, the one that comes last in attribute order wins.
                        if (att.Name == "Label" || att.Name == "Caption" || att.Name == "ReportField")
                        {
                            var name1 = att.Value.ToUpper();
                            // Header captions are upper-cased, and ASCII brackets, slash and colon
                            // are turned into their full-width forms. Names compared later, such
                            // as "序列号：", must use the full-width colon to match.
                            info.Name = name1.Replace("(", "（").Replace(")", "）").Replace("/", "／").Replace(":", "：");
                        }

                        // SelectorEdit controls with a DisplayField print the display text.
                        // dataAndDisplayField becomes "DataField_DisplayField", which
                        // ConvertToDisPlay compares against grid config data fields. Other
                        // controls use DataField for both names.
                        if (controlNode.Attributes.GetNamedItem("DisplayField") != null && controlNode.GetStringValue("Name") == "SelectorEdit")
                        {
                            if (att.Name == "DisplayField")
                            {
                                info.dataField = att.Value;
                                // Without a DataField attribute, dataAndDisplayField keeps its
                                // empty default, so no grid config row can rename this entry in
                                // ConvertToDisPlay.
                                if (controlNode.Attributes.GetNamedItem("DataField") != null)
                                {
                                    info.dataAndDisplayField = controlNode.Attributes.GetNamedItem("DataField").Value + "_" + att.Value;
                                }
                            }
                        }
                        else
                        {
                            // Every other control uses DataField for both names. For example,
                            // DataField="billdate" sets both dataField and dataAndDisplayField to
                            // "billdate".
                            if (att.Name == "DataField")
                            {
                                info.dataField = att.Value;
                                info.dataAndDisplayField = att.Value;
                            }
                        }

                        // TypeName becomes Type. Formatdata uses Type to choose Price, Percentage,
                        // Total or Qty rounding, and PrintDetailFieldData uses it to mark
                        // System.Image columns.
                        if (att.Name == "TypeName")
                        {
                            info.Type = att.Value;
                        }

                        // Visible is kept as text. Only the exact value "false" hides a column in
                        // VisibleColumn, and any other text, or no attribute at all, keeps it.
                        if (att.Name == "Visible")
                        {
                            info.Visible = att.Value;
                        }

                        // ReportVisible is read in attribute order after Visible. Whichever of the
                        // two appears later on the element sets the value VisibleColumn tests.
                        if (att.Name == "ReportVisible")
                        {
                            info.Visible = att.Value;
                        }

                        // AllowConfig is stored for header entries too, but only the body rule in
                        // VisibleColumn reads it.
                        if (att.Name == "AllowConfig")
                        {
                            info.AllowConfig = att.Value;
                        }
                    }

                    // These captions are dropped from the page scan because CheckBilltypeColumn
                    // adds its own entries with fixed data fields for them. Keeping both would
                    // give duplicate columns.
                    if (!string.IsNullOrEmpty(info.Name)
                        && info.Name != "序列号："
                        && info.Name != "费用付款账户：" && info.Name != "审核人：")
                    {
                        // A control with none of the caption attributes is never listed, even if
                        // it has a DataField.
                        list.Add(info);
                    }

                }
            }

            // Every list carries billnumberid. PrintDetailFieldData and the serial lookups need it
            // in each printed row, whether or not the page shows it.
            list.Add(new GetColumnInfo { Name = "billnumberid", dataField = "billnumberid", dataAndDisplayField = "billnumberid" });


            // DetailPart 0 selects the user-defined header fields. Visibility filtering runs after
            // they are added, so the same rules also apply to them.
            UserDefineList(list, Billtype, 0);
            VisibleColumn(list, 1, Billtype);



            // The fixed company, fee, partner and member fields are added after VisibleColumn, so
            // those filters never remove them.
            CheckBilltypeColumn(list, Billtype, Data);


            // The list order is: page controls, billnumberid, user-defined fields, then fixed
            // fields. This is also the order in which entries are written to detailFields.
            return list;
        }

        /// <summary>
        /// Builds the body column list for one grid of the page. Each grid column tag contributes
        /// an entry when its parent grid's ConfigID equals config. User-defined fields for
        /// DetailPart, employee grid settings and, when serial printing is on, three serial columns
        /// are then added before visibility filtering.
        /// </summary>
        public List<GetColumnInfo> GetBodyFieldInfoList(XmlDocument doc
            , string config = ""
            , int Billtype = 0, int DetailPart = 0, string gspxkeyid = "")
        {
            //序列号打印
            var SerialNumberPrint = UserConfigSetting.SerialNumberPrintDefault;

            // The tag order decides body column order, in the same way as in the header scan.
            List<XmlNodeList> defaultNodeList = new List<XmlNodeList>();
            defaultNodeList.Add(doc.GetElementsByTagName("SelectorColumn"));
            defaultNodeList.Add(doc.GetElementsByTagName("TextColumn"));
            defaultNodeList.Add(doc.GetElementsByTagName("DateColumn"));
            defaultNodeList.Add(doc.GetElementsByTagName("FxNumberColumn"));
            defaultNodeList.Add(doc.GetElementsByTagName("DropDownColumn"));
            defaultNodeList.Add(doc.GetElementsByTagName("FxBaseInfoColumn"));
            defaultNodeList.Add(doc.GetElementsByTagName("HyperLinkColumn"));

            List<GetColumnInfo> list = new List<GetColumnInfo>();

            foreach (var nodeList in defaultNodeList)
            {
                foreach (XmlNode controlNode in nodeList)
                {
                    var info = new GetColumnInfo();
                    var xmlItem = controlNode as XmlNode;

                    //验证 如果有ConfigId
                    var configIdNode = controlNode.ParentNode.Attributes.GetNamedItem("ConfigID");
                    // Only columns whose direct parent grid has this ConfigID are kept. A grid
                    // without a ConfigID attribute is skipped as well, which is how the upper and
                    // lower grids of one page are told apart.
                    if (configIdNode == null || configIdNode.Value != config)
                    {
                        //如果都没有节点，跳过
                        continue;
                    }


                    foreach (XmlAttribute att in xmlItem.Attributes)
                    {
                        // Only Label and Caption name a body column. ReportField is not read here,
                        // and the caption keeps its case and ASCII punctuation.
                        if (att.Name == "Label" || att.Name == "Caption")
                        {
                            info.Name = att.Value;
                        }

                        if (controlNode.Attributes.GetNamedItem("DisplayField") != null && controlNode.GetStringValue("Name") == "SelectorColumn")
                        {
                            if (att.Name == "DisplayField")
                            {
                                info.dataField = att.Value;
                                if (controlNode.Attributes.GetNamedItem("DataField") != null)
                                {
                                    info.dataAndDisplayField = controlNode.Attributes.GetNamedItem("DataField").Value + "_" + att.Value;
                                }
                            }
                        }
                        else if (controlNode.Attributes.GetNamedItem("ColumnKey") != null && controlNode.GetStringValue("Name") == "FxBaseInfoColumn")
                        {
                            if (att.Name == "ColumnKey")
                            {
                                info.dataField = att.Value;
                                info.dataAndDisplayField = att.Value;
                            }
                        }
                        else
                        {
                            if (att.Name == "DataField")
                            {
                                info.dataField = att.Value;
                                info.dataAndDisplayField = att.Value;
                            }
                        }

                        if (att.Name == "TypeName")
                        {
                            info.Type = att.Value;
                        }

                        // Body columns read only Visible. ReportVisible is not consulted in this
                        // scan, unlike the header scan.
                        if (att.Name == "Visible")
                        {
                            info.Visible = att.Value;
                        }

                        if (att.Name == "AllowConfig")
                        {
                            info.AllowConfig = att.Value;
                        }


                    }

                    // The raw "serial" column from the page is always dropped here. When serial
                    // printing is on, the serial columns are appended again later as one fixed
                    // group of three.
                    if (!string.IsNullOrEmpty(info.Name) && info.dataField != "serial")
                    {
                        /// 0 表示不全打印，
                        /// 如果 不为0，判断是不是隐藏的序列号
                        if (SerialNumberPrint > 0 && info.dataField != "hasserial")
                        {
                            // Net effect: when serial printing is on, hasserial is dropped and
                            // every other named column is kept. When it is 0, every named column
                            // is kept. A setting below zero matches neither branch, so no page
                            // column is added.
                            list.Add(info);
                        }
                        else if (SerialNumberPrint == 0) //如果是0，直接添加
                        {
                            list.Add(info);
                        }
                    }
                }
            }

            // billnumberid is appended after the page columns, so every body row can carry it. The
            // serial extra rows written by GetSerialDetail also carry it.
            list.Add(new GetColumnInfo { Name = "billnumberid", dataField = "billnumberid", dataAndDisplayField = "billnumberid" });

            // DetailPart is passed through from the caller: 1 for the main or material grid, 2 for
            // the product grid of receive bills.
            UserDefineList(list, Billtype, DetailPart);

            // Grid config renames or adds columns after the user-defined ones exist, so a
            // user-defined field can also be renamed here.
            ConvertToDisPlay(gspxkeyid, list);

            // Order bills (300, 301) never get serial columns, matching CheckBilltypeColumn, which
            // skips the header serial field for them.
            if (SerialNumberPrint > 0 && Billtype != (int)BillType.SALEORDER_VCHTYPE && Billtype != (int)BillType.BUYORDER_VCHTYPE)
            {
                // These captions have no colon, which marks them as body captions. Their values
                // come from GetSerialDetail, which rewrites serial, serialremarks1 and
                // serialremarks2 on each row with the first group of serials.
                list.Add(new GetColumnInfo { Name = "序列号", dataField = "serial", dataAndDisplayField = "serial" });
                list.Add(new GetColumnInfo { Name = "序列号备注1", dataField = "serialremarks1", dataAndDisplayField = "serialremarks1" });
                list.Add(new GetColumnInfo { Name = "序列号备注2", dataField = "serialremarks2", dataAndDisplayField = "serialremarks2" });
            }




            // Type 2 filtering removes hidden columns only when AllowConfig is also "false". A
            // hidden column the user may configure still prints.
            VisibleColumn(list, 2, Billtype);

            return list;
        }


        /// <summary>
        /// This removes columns the current settings do not use. Type 1 is the header and anything
        /// else is the detail body. It iterates backwards so that Remove does not shift unvisited
        /// items. One item can hit Remove more than once, and the later calls then do nothing.
        /// </summary>
        public void VisibleColumn(List<GetColumnInfo> HeaderFieldInfo, int Type, int BillType)
        {
            // Example: for the list [a, b, c], i runs 2, 1, 0. Removing c at index 2 leaves a and
            // b at indexes 0 and 1, which are still visited.
            for (int i = HeaderFieldInfo.Count - 1; i >= 0; i--)
            {
                var item = HeaderFieldInfo[i];

                if (Type == 1)
                {
                    // Header rule: a hidden column is removed whatever its AllowConfig value. The
                    // sfullname field is always removed from the header.
                    if (item.Visible == "false")
                    {
                        HeaderFieldInfo.Remove(item);
                    }
                    else if (item.dataField.Equals("sfullname")) 
                    {
                        HeaderFieldInfo.Remove(item);
                    }
                }
                else
                {
                    // Body rule: a column is removed only when Visible and AllowConfig are both
                    // "false". The three POS columns are always removed from the body.
                    if (item.Visible == "false" && item.AllowConfig == "false")
                    {
                        HeaderFieldInfo.Remove(item);
                    }
                    else if (item.dataField.Equals("posusercode"))
                    {
                        HeaderFieldInfo.Remove(item);
                    }
                    else if (item.dataField.Equals("posfullname"))
                    {
                        HeaderFieldInfo.Remove(item);
                    }
                    else if (item.dataField.Equals("posqty"))
                    {
                        HeaderFieldInfo.Remove(item);
                    }
                }

                // The switches from here on apply to both header and body lists, one field at a
                // time. A field that matches one branch of this chain skips the rest of the chain.
                if (UserConfigSetting.IsFreeItem == false && item.dataField.Equals("itemid"))
                {
                    HeaderFieldInfo.Remove(item);
                }
                else if (UserConfigSetting.IfUseProduceDate == false && item.dataField.Equals("producedate"))
                {
                    HeaderFieldInfo.Remove(item);
                }
                else if (UserConfigSetting.IfUseValidDate == false && item.dataField.Equals("validdate"))
                {
                    HeaderFieldInfo.Remove(item);
                }
                else if (UserConfigSetting.IfUseGoodsNumber == false && item.dataField.Equals("goodsnumber"))
                {
                    HeaderFieldInfo.Remove(item);
                }
                else if (UserConfigSetting.PtypeAccountqty == false && item.dataField.Equals("accountqty"))
                {
                    HeaderFieldInfo.Remove(item);
                }
                else if (UserConfigSetting.PtypeVirtualStock == false && item.dataField.Equals("virtualstockqty"))
                {
                    HeaderFieldInfo.Remove(item);
                }
                else
                {
                    // This branch runs only for fields that matched none of the switch checks
                    // above. The blocks inside test separate field names, so their order among
                    // themselves does not change the result.
                    if (UserConfigSetting.DoubleUnit == false)
                    {
                        if (item.dataField.Equals("customassistantunit"))
                        {
                            HeaderFieldInfo.Remove(item);
                        }
                        else if (item.dataField.Equals("floatunit"))
                        {
                            HeaderFieldInfo.Remove(item);
                        }
                        else if (item.dataField.Equals("floatqty"))
                        {
                            HeaderFieldInfo.Remove(item);
                        }
                    }

                    // Discount columns stay only when Gridtype is 2 or 4, and tax columns only
                    // when it is 1 or 4. Gridtype 4 keeps both.
                    if (!(new List<int> { 2, 4 }.Contains(UserConfigSetting.Gridtype)))
                    {
                        if (item.dataField.Equals("discount"))
                        {
                            HeaderFieldInfo.Remove(item);
                        }
                        else if (item.dataField.Equals("nmdiscountprice"))
                        {
                            HeaderFieldInfo.Remove(item);
                        }
                        else if (item.dataField.Equals("ndiscounttotal"))
                        {
                            HeaderFieldInfo.Remove(item);
                        }
                    }

                    if (!(new List<int> { 1, 4 }.Contains(UserConfigSetting.Gridtype)))
                    {
                        if (item.dataField.Equals("tax"))
                        {
                            HeaderFieldInfo.Remove(item);
                        }
                        else if (item.dataField.Equals("nmtaxprice"))
                        {
                            HeaderFieldInfo.Remove(item);
                        }
                        else if (item.dataField.Equals("ntaxmoney"))
                        {
                            HeaderFieldInfo.Remove(item);
                        }
                        else if (item.dataField.Equals("ntaxtotal"))
                        {
                            HeaderFieldInfo.Remove(item);
                        }
                    }

                    // backqty is kept only when returns affect completion status.
                    if (UserConfigSetting.BackAffectsCompleteStatus == false && item.dataField.Equals("backqty"))
                    {
                        HeaderFieldInfo.Remove(item);
                    }

                    // cid is also the column that ConvertData replaces with the currency's full
                    // name, so dropping it here also skips that currency query for the row.
                    if (UserConfigSetting.IsForeignCurrency == false)
                    {
                        if (item.dataField.Equals("total"))
                        {
                            HeaderFieldInfo.Remove(item);
                        }
                        else if (item.dataField.Equals("cid"))
                        {
                            HeaderFieldInfo.Remove(item);
                        }
                        else if (item.dataField.Equals("rate"))
                        {
                            HeaderFieldInfo.Remove(item);
                        }
                    }

                    // Only the bid column is removed. Rows still carry bid, so the settlement-unit
                    // and balance lookups in CompanyInfo still run.
                    if (UserConfigSetting.UsedThirdPartyPay == false && item.dataField.Equals("bid"))
                    {
                        HeaderFieldInfo.Remove(item);
                    }

                    // Foreign-currency discount and tax totals need foreign currency turned on
                    // plus the matching Gridtype, so either switch being off removes them.
                    if (!(UserConfigSetting.IsForeignCurrency == true && new List<int>() { 2, 4 }.Contains(UserConfigSetting.Gridtype)))
                    {
                        if (item.dataField.Equals("discounttotal"))
                        {
                            HeaderFieldInfo.Remove(item);
                        }
                    }

                    if (!(UserConfigSetting.IsForeignCurrency == true && new List<int> { 1, 4 }.Contains(UserConfigSetting.Gridtype)))
                    {
                        if (item.dataField.Equals("taxmoney"))
                        {
                            HeaderFieldInfo.Remove(item);
                        }
                        else if (item.dataField.Equals("taxtotal"))
                        {
                            HeaderFieldInfo.Remove(item);
                        }
                    }


                    // BOM fields stay only when ProdcutClassify is "1" or "999".
                    if (SysDataSetting.ProdcutClassify != "1" && SysDataSetting.ProdcutClassify != "999")
                    {
                        if (item.dataField.Equals("bomtype"))
                        {
                            HeaderFieldInfo.Remove(item);
                        }
                        else if (item.dataField.Equals("bomstatus"))
                        {
                            HeaderFieldInfo.Remove(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This appends the fixed header fields. Their values are filled per bill by CompanyInfo,
        /// FeeMultAtype and ConvertData. A field with no value in the row is simply left out of
        /// that row's object by Formatdata.
        /// </summary>
        public void CheckBilltypeColumn(List<GetColumnInfo> HeaderFieldInfo, int BillType, List<HashObject> Data)
        {
            // Company columns are added for every bill type. CompanyInfo fills them on each row
            // from the company's own partner record, so every bill in a batch shows the same
            // values.
            HeaderFieldInfo.Add(new GetColumnInfo { Name = "公司全名", dataField = "companyfullname", dataAndDisplayField = "companyfullname" });
            HeaderFieldInfo.Add(new GetColumnInfo { Name = "公司编号", dataField = "companyusercode", dataAndDisplayField = "companyusercode" });
            HeaderFieldInfo.Add(new GetColumnInfo { Name = "联系人", dataField = "companyname", dataAndDisplayField = "companyname" });
            HeaderFieldInfo.Add(new GetColumnInfo { Name = "地址", dataField = "companytelandaddress", dataAndDisplayField = "companytelandaddress" });
            HeaderFieldInfo.Add(new GetColumnInfo { Name = "电话", dataField = "companytel1", dataAndDisplayField = "companytel1" });
            HeaderFieldInfo.Add(new GetColumnInfo { Name = "邮编", dataField = "companypostcode", dataAndDisplayField = "companypostcode" });
            HeaderFieldInfo.Add(new GetColumnInfo { Name = "税号", dataField = "companytaxnumber", dataAndDisplayField = "companytaxnumber" });
            HeaderFieldInfo.Add(new GetColumnInfo { Name = "开户银行", dataField = "companybank", dataAndDisplayField = "companybank" });
            HeaderFieldInfo.Add(new GetColumnInfo { Name = "公司账号", dataField = "companybankandacount", dataAndDisplayField = "companybankandacount" });
            HeaderFieldInfo.Add(new GetColumnInfo { Name = "公司备注", dataField = "companycomment", dataAndDisplayField = "companycomment" });


            // The name ends in a full-width colon, which is why GetHeaderFieldInfoList dropped the
            // page's own control with this caption. Without that, the field would appear twice.
            if (BillType != 300 && BillType != 301)
            {
                HeaderFieldInfo.Add(new GetColumnInfo { Name = "序列号：", dataField = "serial", dataAndDisplayField = "serial" });
            }

            // Sales bills (11) get the receivable breakdown that ConvertData computes for type 11.
            // The other bill types, except those listed in the next condition, get a single
            // receivable field from the deposit calculation.
            if (BillType == 11)
            {
                HeaderFieldInfo.Add(new GetColumnInfo { Name = "本次应收", dataField = "bcartotal", dataAndDisplayField = "bcartotal", Type = "Total" });
                HeaderFieldInfo.Add(new GetColumnInfo { Name = "本次应收_本币", dataField = "thisartotal", dataAndDisplayField = "thisartotal", Type = "Total" });
                HeaderFieldInfo.Add(new GetColumnInfo { Name = "此前应收_本币", dataField = "historybcartotal", dataAndDisplayField = "historybcartotal", Type = "Total" });
                HeaderFieldInfo.Add(new GetColumnInfo { Name = "累计应收_不包含预收", dataField = "sumartotal", dataAndDisplayField = "sumartotal", Type = "Total" });
                HeaderFieldInfo.Add(new GetColumnInfo { Name = "累计应收_包含预收", dataField = "sumartotalwithys", dataAndDisplayField = "sumartotalwithys", Type = "Total" });
                // The display field is "feedetails", not the data field "feeaccoutdetails".
                // ConvertToDisPlay matches on the display field, so grid config keyed "feedetails"
                // renames this entry.
                HeaderFieldInfo.Add(new GetColumnInfo { Name = "费用项目明细:", dataField = "feeaccoutdetails", dataAndDisplayField = "feedetails" });
                // For sales bills FeeMultAtype sets feepaymentfullname: a placeholder text for
                // several fee lines, or the account name for a single one.
                HeaderFieldInfo.Add(new GetColumnInfo { Name = "费用付款账户：", dataField = "feepaymentfullname", dataAndDisplayField = "feepaymentfullname" });
            }
            else if (BillType != 6
                && BillType != 305
                && BillType != 215
                && BillType != 45
                && BillType != 705
                && BillType != 804)
            {
                // Order bills in this branch get no fee fields, but they still get the single
                // receivable column.
                if (BillType != 300 && BillType != 301)
                {
                    HeaderFieldInfo.Add(new GetColumnInfo { Name = "费用项目明细:", dataField = "feeaccoutdetails", dataAndDisplayField = "feedetails" });
                    HeaderFieldInfo.Add(new GetColumnInfo { Name = "费用付款账户：", dataField = "feepaymentfullname", dataAndDisplayField = "feepaymentfullname" });
                }

                // receivable is written only by ConvertData's deposit branch, which requires
                // ndeposit to be printed. Otherwise the column is listed, but the rows have no
                // value for it.
                HeaderFieldInfo.Add(new GetColumnInfo { Name = "本次应收", dataField = "receivable", dataAndDisplayField = "receivable", Type = "Total" });
            }

            if (BillType != 705)
            {
                // FeeMultAtype fills multadetails only when a bill has more than one multatype
                // line. Single-account bills leave this column blank.
                HeaderFieldInfo.Add(new GetColumnInfo { Name = "收款账户明细:", dataField = "multadetails", dataAndDisplayField = "multadetails" });
            }

            // ysartotal and ysaptotal come from the partner's receivable/payable totals, which
            // CompanyInfo queries by bid.
            if (BillType == 305
                || BillType == 45
                || BillType == 11
                || BillType == 34
                || BillType == 6)
            {
                HeaderFieldInfo.Add(new GetColumnInfo { Name = "应收金额：", dataField = "ysartotal", dataAndDisplayField = "ysartotal", Type = "Total" });
                HeaderFieldInfo.Add(new GetColumnInfo { Name = "应付金额：", dataField = "ysaptotal", dataAndDisplayField = "ysaptotal", Type = "Total" });
            }


            // auditperson is filled by CompanyInfo only when the bill has at least one audit
            // event. Otherwise Formatdata finds no key and leaves the cell out.
            HeaderFieldInfo.Add(new GetColumnInfo { Name = "审核人：", dataField = "auditperson", dataAndDisplayField = "auditperson" });
            // Partner and settlement-unit fields, and their linkman columns, are not added for
            // self-made receive bills (705).
            if (BillType != 705)
            {
                // Both helpers query linkman counts for the whole batch. The number of numbered
                // linkman columns therefore follows the partner with the most linkmen among these
                // bills.
                GetDealColumn(HeaderFieldInfo, Data);
                GetBtypeColumn(HeaderFieldInfo, Data);
            }

            //是否启用会员
            bool ifhasvip = false;




            // The scan stops at the first bill with a positive vipid. One member bill is enough to
            // add the card columns for the whole batch.
            foreach (var item in Data)
            {


                // The member-card fields appear only if at least one bill in the batch has a
                // positive vipid. The bill type must also be one of the four below, matching the
                // lookup in CompanyInfo.
                if (item.Keys.Contains("vipid") && item["vipid"] != null && Convert.ToInt32(item["vipid"]) > 0)
                {
                    ifhasvip = true;
                    break;
                }
            }

            if (ifhasvip)
            {

                // The other bill types never get card columns, because CompanyInfo fills card
                // values only for these four types.
                if (BillType == 305
                    || BillType == 215
                    || BillType == 11
                    || BillType == 45)
                {
                    HeaderFieldInfo.Add(new GetColumnInfo { Name = "会员卡号", dataField = "vip_cardno", dataAndDisplayField = "vip_cardno" });
                    HeaderFieldInfo.Add(new GetColumnInfo { Name = "会员卡信息：", dataField = "vip_cardnote", dataAndDisplayField = "vip_cardnote" });
                    HeaderFieldInfo.Add(new GetColumnInfo { Name = "会员卡持卡人：", dataField = "vip_efullname", dataAndDisplayField = "vip_efullname" });
                    HeaderFieldInfo.Add(new GetColumnInfo { Name = "会员卡持卡人地址：", dataField = "vip_baddr", dataAndDisplayField = "vip_baddr" });
                    HeaderFieldInfo.Add(new GetColumnInfo { Name = "会员卡卡累积消费金额：", dataField = "vip_totalmoney", dataAndDisplayField = "vip_totalmoney", Type = "Total" });
                    HeaderFieldInfo.Add(new GetColumnInfo { Name = "会员卡累积积分：", dataField = "vip_totalcent", dataAndDisplayField = "vip_totalcent" });
                    HeaderFieldInfo.Add(new GetColumnInfo { Name = "储值卡消费前余额：", dataField = "vip_czbeginmoney", dataAndDisplayField = "vip_czbeginmoney", Type = "Total" });
                    HeaderFieldInfo.Add(new GetColumnInfo { Name = "储值卡支付：", dataField = "vip_cztotalinmoney", dataAndDisplayField = "vip_cztotalinmoney", Type = "Total" });
                    HeaderFieldInfo.Add(new GetColumnInfo { Name = "储值卡消费后余额：", dataField = "vip_czendmoney", dataAndDisplayField = "vip_czendmoney", Type = "Total" });
                }
            }


        }

        /// <summary>
        /// This writes one JSON-like object with detailFields and detailData. Type 1 writes one row
        /// per bill. Type 2 writes one row per entry in "details", and type 3 one per entry in
        /// "products". Keys are unquoted and values are written as-is, so the output is for a
        /// script reader rather than a strict JSON parser.
        /// </summary>
        public void PrintDetailFieldData(int type, StringBuilder sb, List<GetColumnInfo> HeaderFieldInfo, List<HashObject> Data, int BillType, string KeyID = "", string SerialDetailTable = "")
        {

            sb.AppendLine("{detailFields:[");
            // Each column becomes one field entry. The name is upper-cased, and dataField is
            // written as stored, because the printer matches it against the lower-case keys in the
            // row objects.
            foreach (var item in HeaderFieldInfo)
            {

                // A column becomes an image column only when its Type is exactly "System.Image",
                // taken from the page's TypeName or from grid config.
                if (item.Type == "System.Image")
                {
                    // Image columns carry the request's scheme and host so the printer can turn
                    // the stored relative path into a full URL.
                    sb.AppendLine("{name:\"" + item.Name.ToUpper() + "\",dataField:\"" + item.dataField + "\",columnType:\"Image\",joinUrl:\"" + GetIP() + "\"},");
                }
                else
                {
                    sb.AppendLine("{name:\"" + item.Name.ToUpper() + "\",dataField:\"" + item.dataField + "\"},");
                }

            }
            // This cuts the trailing comma and the line break written by AppendLine after the
            // final field entry. It assumes at least one entry was written. An empty column list
            // would cut into the "{detailFields:[" opening instead.
            sb.Remove(sb.Length - 1 - Environment.NewLine.Length, 1 + Environment.NewLine.Length);
            // itemCount is always written as 2, whatever the number of rows.
            sb.AppendLine("],detailData:{itemCount: 2,itemList:[");

            // This list of dataFields decides which row keys Formatdata prints. ConvertData,
            // GetExpandBase, BodyFeeData and CompanyInfo also check it, so work for fields that
            // are not printed is skipped.
            List<string> datafieldlist = HeaderFieldInfo.Select(s => s.dataField).ToList();
            if (type == 1)
            {

                // Header rows are the caller's bill objects themselves, so the lookups below add
                // keys straight onto them. Each bill runs its own company, partner, audit, balance
                // and member queries.
                foreach (var item in Data)
                {
                    //供应商信息
                    CompanyInfo(item, datafieldlist, BillType);
                    //处理费用数据
                    FeeMultAtype(item);
                    Formatdata(item, datafieldlist, HeaderFieldInfo, sb, BillType);
                }
            }
            else if (type == 2)
            {
                // Type 2 walks each bill's "details" list. A detail row gets its grid's base-info
                // fields, serial groups and fee columns before it is written.
                foreach (var item in Data)
                {
                    // Each detail row is extended with base-info fields and fee columns before
                    // formatting. Its serial extra rows are written right after it.
                    foreach (HashObject itemList in item.GetValue<object>("details").ToHashObjectList())
                    {
                        //扩展按钮信息
                        var gp = GetExpandBase(itemList, datafieldlist, KeyID);
                        // The serial lookup runs before BodyFeeData and Formatdata because it
                        // rewrites the serial fields that Formatdata then prints.
                        GetSerialDetail(gp, SerialDetailTable, type, out string serialDetailResult);

                        BodyFeeData(item, itemList, gp, datafieldlist);

                        Formatdata(gp, datafieldlist, HeaderFieldInfo, sb, BillType);

                        // AppendLine writes the serial extra rows after the detail row. When there
                        // are none, it writes only a line break, which the next row's text
                        // follows.
                        sb.AppendLine(serialDetailResult.ToString());

                    }
                }
            }
            else if (type == 3) //子表（产品／副产品／拆卸件）数据
            {
                // Type 3 walks each bill's "products" list with the same steps as type 2. The type
                // value makes GetSerialDetail filter receive-bill serials with InOrOut = 0.
                foreach (var item in Data)
                {
                    foreach (HashObject itemList in item.GetValue<object>("products").ToHashObjectList())
                    {
                        //处理序列号

                        var gp = GetExpandBase(itemList, datafieldlist, KeyID);

                        GetSerialDetail(gp, SerialDetailTable, type, out string serialDetailResult);
                        BodyFeeData(item, itemList, gp, datafieldlist);
                        Formatdata(gp, datafieldlist, HeaderFieldInfo, sb, BillType);

                        sb.AppendLine(serialDetailResult.ToString());
                    }
                }
            }

            // This trims the tail left by the last row, or by the serial lines after it, before
            // the list is closed. It depends on the exact characters Formatdata and
            // GetSerialDetail leave at the end, so changing their trailing text changes what gets
            // cut here.
            sb.Remove(sb.Length - 3, 3);
            // This closes itemList, detailData and the block object that "{detailFields:[" opened.
            sb.AppendLine("]}}");
        }

        /// <summary>
        /// This appends the user-defined display fields configured for the bill type and part. Only
        /// rows with IsDisplay = 1 are used.
        /// </summary>
        public void UserDefineList(List<GetColumnInfo> columnList, int BillType, int DetailPart)
        {
            // Each call opens its own context. The query maps ColumnName to dataField and
            // DisplayName to Name, so Query can fill GetColumnInfo directly.
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var currencyparam = new SqlDbParameters();
                currencyparam.Add("@BillType", BillType);
                currencyparam.Add("@DetailPart", DetailPart);

                string currencyString = @"select c.ColumnName as dataField,b.DisplayName as Name from Sys_Column_ConfigMoudle a 
                            inner join Sys_Column_UserDefine b on a.ConfigModuleID = b.ConfigModuleID
                            inner join Sys_Column_UserDefineDisplayName c 
                            on b.ColumnID = c.ColumnID where a.BillType = @BillType 
                            and b.DetailPart = @DetailPart and b.IsDisplay = 1";
                var data = context.Query<GetColumnInfo>(currencyString, currencyparam);
                // Header captions get a full-width colon to match the page's own header captions,
                // while body captions get none.
                var conintpos = DetailPart == 0 ? "：" : "";
                foreach (var item in data)
                {
                    var info = new GetColumnInfo();
                    // Example: DisplayName "Remark" becomes "REMARK：" for the header (DetailPart
                    // 0) and "REMARK" for a body part.
                    info.Name = (item.Name + conintpos).ToUpper();

                    info.dataField = item.dataField;
                    // The user-defined fields ud26 to ud31 are printed from their
                    // "billdiyfullname_" fields rather than their raw "billdiy_" values.
                    if (item.dataField == "billdiy_ud26")
                    {
                        info.dataField = "billdiyfullname_ud26";
                    }
                    if (item.dataField == "billdiy_ud27")
                    {
                        info.dataField = "billdiyfullname_ud27";
                    }
                    if (item.dataField == "billdiy_ud28")
                    {
                        info.dataField = "billdiyfullname_ud28";
                    }
                    if (item.dataField == "billdiy_ud29")
                    {
                        info.dataField = "billdiyfullname_ud29";
                    }
                    if (item.dataField == "billdiy_ud30")
                    {
                        info.dataField = "billdiyfullname_ud30";
                    }
                    if (item.dataField == "billdiy_ud31")
                    {
                        info.dataField = "billdiyfullname_ud31";
                    }
                    // dataAndDisplayField follows the final dataField. A grid config row must
                    // therefore use the fullname form, such as "billdiyfullname_ud26", to rename
                    // one of these fields.
                    info.dataAndDisplayField = info.dataField;

                    // User-defined entries keep an empty Type, so Formatdata prints them as plain
                    // text. Their Visible is empty, so VisibleColumn removes them only when one of
                    // the named switch fields matches.
                    columnList.Add(info);
                }
            }
        }

        /// <summary>
        /// This copies configured base-info fields of the row's product (looked up by "pid") onto
        /// the row under "TypeName_PrimaryKey_field" in lower case. It does this only for fields
        /// the print list asks for. The row passed in is changed and returned.
        /// </summary>
        public HashObject GetExpandBase(HashObject itemList, List<string> datafieldlist, string KeyID)
        {
            // The configured groups are queried for every row passed in, so a body with many rows
            // calls the stored procedure once per row.
            var exitModel = GetExpandBaseInfoDetail(KeyID);

            //获取两层数据

            if (exitModel.Count > 0)
            {
                foreach (var detailitem in exitModel)
                {
                    // A group adds fields only when its PrimaryKey, such as "pid", is itself one
                    // of the printed fields.
                    if (datafieldlist.Contains(detailitem.PrimaryKey))
                    {
                        // The cache is read by table name and the row's pid. A missing record
                        // becomes an empty HashObject, and the key-count check below then skips
                        // the group.
                        var baseinfo = BaseInfoCacheSetting.GetValue(
                             detailitem.TableName
                           , Convert.ToString(itemList["pid"])) ?? new HashObject();

                        var hobase = baseinfo;
                        // DataField is a comma list that may have leading or trailing commas. Trim
                        // drops those so Split gives no empty names.
                        var datafield = detailitem.DataField.Trim(new char[] { ',' }).Split(',');
                        if (hobase.Keys.Count > 0)
                        {
                            foreach (var dataitem in datafield)
                            {
                                // Example: TypeName "ptype", PrimaryKey "pid" and field
                                // "PreSalePrice1" give "ptype_pid_presaleprice1". That is one of
                                // the keys ConvertData masks when the matching price right is
                                // missing.
                                var headkeyname = detailitem.TypeName + "_" + detailitem.PrimaryKey + "_" + dataitem;
                                if (datafieldlist.Contains(headkeyname.ToLower()))
                                {
                                    // A field missing from the cached record still gets an empty
                                    // value, so its column prints blank instead of being absent.
                                    try
                                    {
                                        itemList.Add(headkeyname.ToLower(), hobase[dataitem.ToLower()]);
                                    }
                                    catch (System.Exception)
                                    {
                                        itemList.Add(headkeyname.ToLower(), "");
                                    }
                                }

                            }
                        }
                    }
                }
            }
            return itemList;
        }

        /// <summary>
        /// This builds the serial text for one detail row. The row's own serial fields are
        /// rewritten, and the extra rows are returned through sb. sb is always assigned, and it
        /// stays empty when the row has no "serial" key.
        /// </summary>
        public void GetSerialDetail(HashObject itemList, string SerialDetailTable, int type, out string sb)
        {
            sb = "";
            //得到打印序列号
            int SerialNumberPrint = UserConfigSetting.SerialNumberPrintDefault;

            // SerialNumberPrint is the number of serials per printed line, and 0 means serials are
            // not printed line by line. GetBodyFieldInfoList and CompanyInfo switch on the same
            // setting.
            if (SerialNumberPrint > 0)
            {
                // Rows without a "serial" key leave sb empty and are not changed.
                if (itemList.Keys.Contains("serial"))
                {
                    using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        string sbs = "";

                        // Convert.ToString turns a null serial value into an empty string, so such
                        // a row skips the grouping and returns an empty sb.
                        var serials = Convert.ToString(itemList["serial"]);
                        if (!string.IsNullOrEmpty(serials))
                        {
                            //生成序列号各位
                            string[] serialsArray = serials.Split('я');

                            //平均分配打印位数
                            //缺少几位 就打印几遍
                            var surplus = Math.Ceiling(((decimal)serialsArray.Count()) / SerialNumberPrint);

                            // surplus is the number of groups. For example, 7 serials at 3 per
                            // line gives ceiling(7 / 3) = 3 groups, of sizes 3, 3 and 1.
                            for (var surplusI = 0; surplusI < surplus; surplusI++)
                            {
                                var serialArr = "";
                                // This is the exclusive upper index of the current group, capped
                                // at the array length so the last group can be short. Example: 7
                                // serials at 3 per group, group 2, gives min(9, 7) = 7.
                                var sPart = (SerialNumberPrint * (surplusI + 1)) > serialsArray.Count() ? serialsArray.Count() : (SerialNumberPrint * (surplusI + 1));
                                // The start index is SerialNumberPrint × group. In the
                                // 7-serials-at-3 example, the last group starts at 6 and stops
                                // before 7, so it holds one serial.
                                for (var SerialsI = SerialNumberPrint * surplusI; SerialsI < sPart; SerialsI++)
                                {
                                    serialArr += serialsArray[SerialsI];

                                    // Commas go only between serials of a group, so the text
                                    // passed to f_split has no empty trailing element.
                                    if (SerialsI < sPart - 1)
                                    {
                                        serialArr += ",";
                                    }
                                }


                                // Each group runs its own query with the row's bill number, its
                                // detail id and the group's comma list. A row with n groups costs
                                // n queries.
                                var serialparam = new SqlDbParameters();
                                serialparam.Add("@billnumberid", itemList["billnumberid"]);
                                serialparam.Add("@billdetailid", itemList["id"]);
                                serialparam.Add("@Serial", serialArr);

                                // For serial tables other than the two receive-bill tables, the
                                // direction filter stays empty and all matching serials are read.
                                var InOutString = "";
                                // Only the two receive-bill serial tables hold both directions in
                                // one table. InOrOut = 0 is used for the product sub-table (type
                                // 3) and InOrOut = 1 for the material part, so each part prints
                                // only its own serials.
                                if (new string[] { "Bill_SelfMadeReceiveBill_Serial", "Bill_SubcontractReceiveBill_Serial" }.Contains(SerialDetailTable))
                                {
                                    if (type == 3)
                                    {
                                        InOutString = " and InOrOut = 0";
                                    }
                                    else
                                    {
                                        InOutString = " and InOrOut = 1";
                                    }
                                }



                                // The same table name and direction filter are formatted in three
                                // times, once per aggregated column. Each STUFF(... FOR XML
                                // PATH('')) joins the matching values with commas and drops the
                                // leading comma. Remarks join a comma only when the remark is
                                // non-empty.
                                var serialstring = string.Format(@"select 
                                        stuff(( SELECT ',' + Serial  FROM {0} WHERE BillDetailID =@billdetailid and  billnumberid = @billnumberid
                                        and Serial IN (SELECT a FROM dbo.f_split(@Serial, ',')) {1} FOR XML path('') ), 1, 1, '') AS serial,
                                        stuff(( SELECT (case when Remarks1='' then '' else ',' end) + Remarks1  FROM  {2} 
                                        WHERE BillDetailID = @billdetailid and  billnumberid = @billnumberid and Serial IN (SELECT a FROM dbo.f_split(@Serial, ',')) {3}  FOR XML path('') ), 1, 1, '')AS serialRemarks1,
                                        stuff(( SELECT (case when Remarks2='' then '' else ',' end) + Remarks2  FROM {4}  WHERE BillDetailID = @billdetailid and  billnumberid = @billnumberid
                                        and Serial IN (SELECT a FROM dbo.f_split(@Serial, ',')) {5}  FOR XML path('') ), 1, 1, '') AS serialRemarks2", SerialDetailTable, InOutString, SerialDetailTable, InOutString, SerialDetailTable, InOutString);
                                // The select has no FROM clause, so it returns a single row. A
                                // column with no match comes back null, and the reads below pass
                                // "" as their default.
                                var s = context.SelectFirstRow(serialstring, serialparam);

                                if (s != null)
                                {
                                    var serialvalue = s.GetValue<string>("serial", "");



                                    var serialremarks1value = s.GetValue<string>("serialremarks1", "");


                                    var serialremarks2value = s.GetValue<string>("serialremarks2", "");

                                    // The first group overwrites the detail row's own serial
                                    // fields. Each later group becomes an extra row object with
                                    // only billnumberid and the serial fields. Those are appended
                                    // after the detail row through serialDetailResult.
                                    if (surplusI == 0)
                                    {
                                        // The first group overwrites the row's serial fields in
                                        // place, so Formatdata prints it as part of the detail row
                                        // itself.
                                        itemList["serial"] = serialvalue;
                                        itemList["serialremarks1"] = serialremarks1value;
                                        itemList["serialremarks2"] = serialremarks2value;
                                    }
                                    else
                                    {
                                        // Each extra row ends with "}," so the caller's AppendLine
                                        // puts it in the same comma-separated list as the detail
                                        // rows.
                                        sbs = sbs + "{ billnumberid:\"" + itemList["billnumberid"].ToString() + "\",serial:\"" + serialvalue.ToString() + "\", serialremarks1: \"" + serialremarks1value.ToString() + "\",serialremarks2:\"" + serialremarks2value.ToString() + "\"},";
                                    }
                                }
                            }



                        }

                        // sb is assigned even when the serial text was empty, and it is then
                        // empty.
                        sb = sbs;
                    }
                }
            }
            else
            {
                // When serial printing is off, the serials are not expanded. The row only gets a
                // check mark in hasserial when it has at least one serial. GetBodyFieldInfoList
                // keeps the hasserial column only in this mode.
                if (itemList.Keys.Contains("serial"))
                {
                    string sbs = "";
                    if (!string.IsNullOrEmpty(Convert.ToString(itemList["serial"])))
                    {

                        itemList["hasserial"] = "√";
                    }

                    sb = sbs;

                }
            }
        }

        /// <summary>
        /// This adds company, partner, audit, balance and member-card values to one bill row. Add
        /// is used for new keys, so calling this twice on the same row would meet existing keys.
        /// </summary>
        public void CompanyInfo(HashObject item, List<string> datafieldlist, int BillType)
        {
            // One context serves every lookup for this bill. Each block first checks the row keys
            // it needs, so a bill without bid, billnumberid or vipid simply skips that block.
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {



                // The company's own record is the partner row with typeId '00000'.
                var strings = @"select UserCode companyUserCode,FullName companyFullName,Name companyName
                                                  , b.TelAndAddress companyTelAndAddress, b.Tel1 companyTel1, b.PostCode companyPostCode
                                                  , b.TaxNumber companyTaxNumber, b.Bank companyBank, b.BankAndAcount companyBankAndAcount, b.Comment companyComment 
                                                    from Bas_BType a inner join Bas_BType_Assist b on a.BID = b.BID where typeId = '00000'";

                var currencyparam = new SqlDbParameters();
                // This query takes no parameters, so every bill in the batch receives the same
                // company values.
                var cpminfo = context.SelectFirstRow(strings, null);
                if (cpminfo != null)
                {
                    // The keys are the lower-case dataFields that CheckBilltypeColumn listed, so
                    // Formatdata picks them up by name.
                    item.Add("companyusercode", cpminfo.GetValue<string>("companyusercode"));
                    item.Add("companyfullname", cpminfo.GetValue<string>("companyfullname"));
                    item.Add("companyname", cpminfo.GetValue<string>("companyname"));
                    item.Add("companytelandaddress", cpminfo.GetValue<string>("companytelandaddress"));
                    item.Add("companytel1", cpminfo.GetValue<string>("companytel1"));
                    item.Add("companypostcode", cpminfo.GetValue<string>("companypostcode"));
                    item.Add("companytaxnumber", cpminfo.GetValue<string>("companytaxnumber"));
                    item.Add("companybank", cpminfo.GetValue<string>("companybank"));
                    item.Add("companybankandacount", cpminfo.GetValue<string>("companybankandacount"));
                    item.Add("companycomment", cpminfo.GetValue<string>("companycomment"));
                }

                // These fill the partner and settlement-unit keys, plus the numbered linkman keys,
                // that GetDealColumn and GetBtypeColumn listed.
                BindDealData(item);
                BindBtypeData(item);


                //序列号打印
                if (datafieldlist.Contains("serial"))
                {
                    // Example: a setting of 3 gives "3个/行", and 0 gives the "不打印" text.
                    int SerialNumberPrint = UserConfigSetting.SerialNumberPrintDefault;
                    string preserialnumber = "";

                    if (SerialNumberPrint == 0)
                    {
                        preserialnumber = "不打印";
                    }
                    else
                    {
                        preserialnumber = SerialNumberPrint + "个/行";
                    }

                    // In the header the serial field shows the print mode rather than serial
                    // numbers, for example "3个/行".
                    item.Add("serial", preserialnumber);
                }

                // Audit events are matched by the row's own billtype value, while the member
                // queries further down use the BillType argument.
                if (item.Keys.Contains("billnumberid") &&  item.Keys.Contains("billtype"))
                {
                    SqlDbParameters par = new SqlDbParameters();
                    par.Add("@BillNumberId", item["billnumberid"]);
                    par.Add("@BillType", item["billtype"]);
                    var Auditdta = context.Select("SELECT b.fullname as AuditName,AudtingTime from Bill_AuditingEvent a inner join Bas_Employee b\r\n                            on a.AuditEID = b.EID WHERE BillNumberId=@BillNumberId AND BillType=@BillType order by AudtingTime desc", par);
                    if (Auditdta.Count > 0)
                    {
                        string auditperson = "";
                        foreach (var Audititem in Auditdta)
                        {
                            string AuditName = Audititem.GetValue<string>("auditname");
                            DateTime dt = Audititem.GetValue<DateTime>("audtingtime");
                            // Every audit event is listed, newest first, as "name,yyyy-MM-dd
                            // HH:mm:ss;" followed by padding spaces.
                            auditperson += AuditName + "," + dt.ToString("yyyy-MM-dd HH:mm:ss") + ";              ";
                        }
                        // The key is added only when at least one audit event exists, so a bill
                        // that has never been audited prints no audit text.
                        item.Add("auditperson", auditperson);
                    }
                }




                // The balance needs the bill's billnumberid, bid and sid together. A bill missing
                // any of them gets no sumartotal or sumartotalwithys, and those header cells stay
                // empty.
                if (item.Keys.Contains("billnumberid") && item.Keys.Contains("bid") && item.Keys.Contains("sid"))
                {
                    // sumartotal is receivable minus payable. sumartotalwithys also removes
                    // prepayments on both sides: AR - PreAR - AP + PreAP.
                    string selectExpAccountingBalanceSql = @" select 
                            DBO.F_RoundTotal(ISNULL((ARTotal-APTotal),0)) AS sumartotal,
                            DBO.F_RoundTotal(ISNULL((ARTotal-PreARTotal-APTotal+PreAPTotal),0)) AS sumartotalwithys 
                            from Bill_SaleIndex
                            WHERE BillNumberId=@BillNumberId AND SID=@SID AND BID=@BID ";
                    var selectExpAccountParameters = new SqlDbParameters();
                    selectExpAccountParameters.Add("@BillNumberId", item["billnumberid"]);
                    selectExpAccountParameters.Add("@SID", item["sid"]);
                    selectExpAccountParameters.Add("@BID", item["bid"]);
                    var ExpAccoutBalancedata = context.SelectFirstRow(selectExpAccountingBalanceSql, selectExpAccountParameters);
                    if (ExpAccoutBalancedata != null)
                    {
                        // These columns are listed only for sales bills (11) and have Type
                        // "Total", so Formatdata applies total rounding to them.
                        item.Add("sumartotal", ExpAccoutBalancedata.GetValue<decimal>("sumartotal"));
                        item.Add("sumartotalwithys", ExpAccoutBalancedata.GetValue<decimal>("sumartotalwithys"));
                    }
                }

                currencyparam = new SqlDbParameters();
                if (item.Keys.Contains("bid"))
                {
                    currencyparam.Add("@BID", item["bid"]);
                    // artotal is the receivable minus prepaid receipts, and aptotal is the payable
                    // minus prepayments. Example: nArTotal 500 and nPreARTotal 200 give ysartotal
                    // 300.
                    var currencyString = @" SELECT TOP 1
                                                (IsNull(br.nArTotal,0)-IsNull(br.nPreARTotal,0)) as artotal
                                                ,(IsNull(br.nApTotal,0)-IsNull(br.nPreAPTotal,0)) as aptotal
                                                ,IsNull(br.nArTotal,0) as bartotal
                                                ,IsNull(br.nApTotal,0) as baptotal
                                                ,IsNull(br.nPreARTotal,0) as bystotal
                                                ,IsNull(br.nPreAPTotal,0) as byftotal
                                                ,0 as cartotal
                                                ,0 as captotal
                                                ,0 as cystotal
                                                ,0 as cyftotal
                                                FROM Main_BType_ARAPTotal  br where bid=@bid";


                    var ARAPdata = context.SelectFirstRow(currencyString, currencyparam);
                    if (ARAPdata != null)
                    {

                        // These values are added for any bill type with a bid. Formatdata prints
                        // them only where CheckBilltypeColumn listed ysartotal and ysaptotal.
                        item.Add("ysartotal", ARAPdata.GetValue<decimal>("artotal"));
                        item.Add("ysaptotal", ARAPdata.GetValue<decimal>("aptotal"));
                    }
                }

                //查询会员卡相关
                if (BillType == 305
                    || BillType == 215
                    || BillType == 11
                    || BillType == 45)
                {
                    currencyparam = new SqlDbParameters();
                    // Same positive-vipid test as in CheckBilltypeColumn. A bill without a card
                    // gets no card keys, even in a batch where other bills have them.
                    if (item.Keys.Contains("vipid") && item["vipid"] != null && Convert.ToInt32(item["vipid"]) > 0)
                    {
                        currencyparam.Add("@vipid", item["vipid"]);
                        var currencyString = @" select VipCardCode,b.FullName,a.Name,DiscountType
                                ,a.BalanceChargeMoney,(a.BeginCent+a.totalCent) as endCent
		                        ,bvt.TypeName,a.address,a.totalmoney from Bas_VipCard a 
		                        LEFT JOIN Bas_VipCardType bvt ON a.vipCardTypeId = bvt.vipCardTypeId		        
		                        left join Bas_BType b on a.BID = b.BID where id=@vipid";
                        var vipdata = context.SelectFirstRow(currencyString, currencyparam);
                        var vip_cardnote = "";

                        // balanceChargeMoney stays 0 when no card row is found, so the fallback
                        // below would then show zero balances.
                        decimal balanceChargeMoney = 0;
                        if (vipdata != null)
                        {
                            string cardcode = vipdata.GetValue<string>("vipcardcode");
                            string feeRoleName = vipdata.GetValue<string>("fullname");
                            string eName = vipdata.GetValue<string>("name");
                            int DiscountType = vipdata.GetValue<int>("discounttype");
                            balanceChargeMoney = vipdata.GetValue<decimal>("balancechargemoney");
                            int CurrentCent = vipdata.GetValue<int>("endcent");
                            string CardTypeName = vipdata.GetValue<string>("typename");
                            string ss = "";
                            // DiscountType indexes this array. Example: 5 selects "会员价1".
                            string[] strArray = { "无优惠", "预设折扣1", "预设折扣2", "预设折扣3", "预设折扣4", "会员价1", "会员价2", "会员价3", "会员价4", "会员价5", "卡类型折扣" };
                            // Only indexes 0-9 are looked up, so type 10 and anything out of range
                            // leave the discount text empty.
                            if (DiscountType > -1 && DiscountType < 10)
                            {
                                ss = strArray[DiscountType];
                            }
                            item.Add("vip_cardno", cardcode);
                            // The card note joins code, settlement unit, holder, discount text,
                            // stored-value balance, points and card type in a fixed order, in one
                            // line.
                            vip_cardnote = "会员卡号:" + cardcode + "，结算单位：" + feeRoleName + "，持卡人：" + eName + "，商品折扣：" + ss + "，储值余额：" + balanceChargeMoney + "，积分余额：" + CurrentCent + "，卡类型：" + CardTypeName;
                            item.Add("vip_cardnote", vip_cardnote);
                            item.Add("vip_efullname", eName);
                            item.Add("vip_baddr", vipdata.GetValue<string>("address"));
                            item.Add("vip_totalmoney", vipdata.GetValue<decimal>("totalmoney"));
                            item.Add("vip_totalcent", CurrentCent);
                        }
                        //查询现在变动后会员卡余额及消费前余额
                        if (item.Keys.Contains("billnumberid"))
                        {
                            string _selectsql2 = string.Empty;
                            string _selectsql1 = string.Empty;
                            StringBuilder _sb = new StringBuilder();
                            _selectsql1 = "      , a.total";
                            // The inner join means a bill with no stored-value payment line (aid
                            // '34') returns no row. Such bills take the fallback branch that shows
                            // the card's current balance.
                            _sb.Append(" INNER JOIN (");
                            // aid '34' picks the multi-account lines paid from the stored-value
                            // balance. Their totalinMoney is summed per bill.
                            _sb.Append("   SELECT sum(totalinMoney) as total,billnumberid,billtype  \r\n                                        FROM bill_MulAccount a where  a.aid = '34'  and a.BillNumberID =@billnumberid  AND a.billtype=@billtype\r\n                                        GROUP BY Billnumberid, billtype");
                            _sb.Append("  ) a ON i.billnumberid=a.billnumberid AND i.billtype=a.billtype  ");
                            _selectsql2 = string.Format(@" SELECT TOP 1	 i.billtype,i.draft,isnull(i.totalinmoney,0) as totalinmoney,BalanceChargeMoney as vipczmoney {0}
                                                   from v_billindextable  i
                                                   {1}
                                                   WHERE i.BillNumberID=@billnumberid and i.billtype=@billtype", _selectsql1, _sb.ToString());
                            var _selectend = new SqlDbParameters();
                            _selectend.Add("@billnumberid", item["billnumberid"]);
                            _selectend.Add("@billtype", BillType);
                            var vipczdata = context.SelectFirstRow(_selectsql2.ToString(), _selectend);

                            decimal vip_czbeginmoney = 0;//储值消费前余额
                            decimal vip_cztotalinmoney = 0;//储值支付
                            decimal vip_czendmoney = 0;//储值消费后余额

                            // Only saved bills (draft = 0) use the bill's recorded balance as the
                            // starting balance. Drafts, and bills with no row, fall back to the
                            // card's current balance with no payment.
                            if (vipczdata != null && vipczdata.GetValue<int>("draft", 0) == 0)
                            {
                                // vipczmoney is the balance recorded on the bill and total is the
                                // summed stored-value payment. Both are read by direct cast, so
                                // they must come back as decimals.
                                vip_czbeginmoney = (decimal)vipczdata["vipczmoney"];

                                decimal totaltemp = (decimal)vipczdata["total"];

                                vip_czendmoney = totaltemp;

                                if (totaltemp != 0)
                                {
                                    vip_cztotalinmoney = totaltemp;
                                    //零售销售单是减，零售退货单是加
                                    decimal vip_czendmoneytemp = vipczdata.GetValue<decimal>("vipczmoney", 0);
                                    // Retail return (215) and sale return (45) add the payment
                                    // back to the balance, and the other types subtract it.
                                    // Example: a balance of 100 and a payment of 30 ends at 70 for
                                    // a sale and 130 for a return.
                                    decimal vip_cztotalinmoneytemp = (new List<int>() { 45, 215 }.Contains(BillType)) ? totaltemp : (-totaltemp);
                                    vip_czendmoney = vip_czendmoneytemp + vip_cztotalinmoneytemp;
                                }
                            }
                            else
                            {
                                int vip_cztotalinmoneyTemp = 0;
                                vip_czbeginmoney = balanceChargeMoney;
                                vip_cztotalinmoney = 0;
                                vip_czendmoney = balanceChargeMoney;

                                if (vip_cztotalinmoneyTemp != 0)
                                {
                                    vip_cztotalinmoney = vip_cztotalinmoneyTemp;
                                    //零售销售单是减，零售退货单是加
                                    decimal vip_czendmoneytemp = balanceChargeMoney;
                                    int vip_cztotalinmoneyTemp1 = (new List<int>() { 45, 215 }.Contains(BillType)) ? vip_cztotalinmoneyTemp : (-vip_cztotalinmoneyTemp);
                                    vip_czendmoney = vip_czendmoneytemp + vip_cztotalinmoneyTemp1;
                                }
                            }

                            // These three keys are added whenever billnumberid is present, even if
                            // the card row itself was not found.
                            item.Add("vip_czbeginmoney", vip_czbeginmoney);
                            item.Add("vip_cztotalinmoney", vip_cztotalinmoney);
                            item.Add("vip_czendmoney", vip_czendmoney);

                        }
                    }
                }



            }
        }

        /// <summary>
        /// This applies the employee's own grid settings for this grid key. A configured column
        /// that matches an existing display field is renamed. Any other configured column is
        /// appended, with its display field set to the part after the last underscore.
        /// </summary>
        public void ConvertToDisPlay(string KeyID, List<GetColumnInfo> columnList)
        {
            // Grid settings are read for this grid key and the current session's employee. Only
            // rows with a non-empty DisplayName are returned.
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var currencyparam = new SqlDbParameters();
                currencyparam.Add("@KeyID", KeyID);
                currencyparam.Add("@EID", SessionManager.EID);

                // The aliases map datafield, DisplayName, DataType and columntypeName onto
                // GetColumnInfo properties, so Query fills dataField, Name, DataType and Type.
                string currencyString = @"select datafield,DisplayName as Name,DataType as DataType,columntypeName type 
                            from Bill_GridConfig where KeyID =@KeyID and EID = @EID and DisplayName !=''";
                var data = context.Query<GetColumnInfo>(currencyString, currencyparam);


                // The list of names to match is taken once, before the loop. A column appended
                // during this loop is not matched by a later config row, so that later row appends
                // another entry.
                var columnDataFiledList = columnList.Select(s => s.dataAndDisplayField).ToList();
                //显示名称为空的，将不作处理，继续使用原来的
                foreach (var item in data)
                {
                    // Columns are matched on dataAndDisplayField, so selector columns must match
                    // by their "DataField_DisplayField" form.
                    if (columnDataFiledList.Contains(item.dataField) && !string.IsNullOrEmpty(item.Name))
                    {
                        // Only the first entry with this display field is renamed. The new name is
                        // upper-cased, matching how header captions are stored.
                        var list = columnList.Where(c => c.dataAndDisplayField == item.dataField).FirstOrDefault();
                        if (list != null)
                        {
                            list.Name = item.Name.ToUpper();
                        }
                    }
                    else
                    {
                        // Example: the config field "PTYPE_PID_RetailPrice" gives dataField
                        // "ptype_pid_retailprice" and dataAndDisplayField "retailprice". The cell
                        // fills only when the row carries that key, for instance from
                        // GetExpandBase.
                        var info = new GetColumnInfo();
                        info.dataField = item.dataField.ToLower();

                        var dataf = item.dataField.Split('_');
                        if (dataf.Length > 0)
                        {
                            info.dataAndDisplayField = dataf[dataf.Length - 1].ToLower();
                        }

                        info.Name = item.Name.ToUpper();
                        // The grid's column type name wins over DataType. Either one can select
                        // the Price, Percentage, Total, Qty or image handling in Formatdata.
                        if (!string.IsNullOrEmpty(item.Type))
                        {
                            info.Type = item.Type;
                        }
                        else
                        {
                            info.Type = item.DataType;
                        }

                        columnList.Add(info);
                    }
                }
            }
        }
        /// <summary>
        /// This writes one row object holding only the keys the print list asks for. ConvertData
        /// first turns codes into text and applies masking, so masked values print as "***" before
        /// any numeric formatting.
        /// </summary>
        public void Formatdata(HashObject item, List<string> datafieldlist, List<GetColumnInfo> HeaderFieldInfo, StringBuilder sb, int BillType = 0)
        {
            // Every row object opens on its own line. The trimming at the end of this method
            // relies on that line being there when no field is written.
            sb.AppendLine("{ ");
            // ConvertData runs once per row, right before its keys are read. Code texts, derived
            // totals and masks are therefore in place when values are written.
            ConvertData(item, datafieldlist, BillType);
            // Fields are written in the row's key order, not in column order. The printer matches
            // them by name.
            foreach (var detailitem in item.Keys)
            {
                if (datafieldlist.Contains(detailitem.ToLower()))
                {
                    // Keys are matched case-insensitively against the lower-case dataField, so
                    // every listed field has a GetColumnInfo entry here.
                    var type = HeaderFieldInfo.Where(s => s.dataField == detailitem.ToLower()).FirstOrDefault().Type;
                    // A null value is written as an empty quoted string, for example remark:"",.
                    if (item[detailitem] == null)
                    {
                        sb.AppendLine(detailitem.ToLower() + ":" + "\"" + item[detailitem] + "\",");
                    }
                    else
                    if (item[detailitem].ToString() == "***")
                    {
                        // Masked values are handled before the numeric branches, because the
                        // decimal conversion below cannot parse "***".
                        sb.AppendLine(detailitem.ToLower() + ":\"" + item[detailitem].ToString() + "\",");
                    }
                    else if (type == "Price")
                    {
                        // An empty string prints as 0. Other values are rounded by the project's
                        // own price, percentage, total or quantity helpers.
                        double newvalue = item[detailitem].ToString() != ""
                            ? Convert.ToDouble(Convert.ToDecimal(item[detailitem]).ToPrice())
                            : 0;
                        sb.AppendLine(detailitem.ToLower() + ":" + "\"" + newvalue + "\",");
                    }
                    else if (type == "Percentage")
                    {
                        double newvalue = (item[detailitem]).ToString() != ""
                          ? Convert.ToDouble(Convert.ToDecimal(item[detailitem]).ToPercentage())
                          : 0;
                        sb.AppendLine(detailitem.ToLower() + ":" + "\"" + newvalue + "\",");
                    }
                    else if (type == "Total")
                    {
                        double newvalue = (item[detailitem]).ToString() != ""
                          ? Convert.ToDouble(Convert.ToDecimal(item[detailitem]).ToTotal())
                          : 0;
                        sb.AppendLine(detailitem.ToLower() + ":" + "\"" + newvalue + "\",");
                    }
                    else if (type == "Qty")
                    {
                        double newvalue = (item[detailitem]).ToString() != ""
                        ? Convert.ToDouble(Convert.ToDecimal(item[detailitem]).ToQty())
                        : 0;
                        sb.AppendLine(detailitem.ToLower() + ":" + "\"" + newvalue + "\",");
                    }
                    else if (type == "System.Image")
                    {
                        // Image values are written raw, as a relative path. The printer joins them
                        // with the joinUrl from the field entry.
                        sb.AppendLine(detailitem.ToLower() + ":\"" + (item[detailitem]).ToString() + "\",");
                    }
                    else
                    {
                        sb.AppendLine(detailitem.ToLower() + ":\"" + (item[detailitem]).ToString() + "\",");
                    }
                }
            }
            // This drops the comma and newline after the last field so the object closes cleanly.
            // If no key of the item is in datafieldlist, the cut eats into the opening "{ " line
            // instead.
            sb.Remove(sb.Length - 1 - Environment.NewLine.Length, 1 + Environment.NewLine.Length);
            // Each row closes with "}, ", so consecutive rows and the serial extra rows form one
            // comma-separated list.
            sb.AppendLine("}, ");

            // This removes only the final "\n" of the "}, " line (a Windows line break leaves its
            // "\r", which ConvertToXml later strips), so rows end up separated by "}, ".
            sb.Remove(sb.Length - 1, 1);
        }


        /// <summary>
        /// This changes the row in place, turning codes into display text and deriving totals
        /// before printing. Every conversion checks datafieldlist, so fields that are not printed
        /// keep their raw values.
        /// </summary>
        public void ConvertData(HashObject item, List<string> datafieldlist, int BillType = 0)
        {
            // currencyId defaults to 0 when the row has no cid. It is kept apart because the next
            // block replaces item["cid"] with a name.
            var currencyId = 0;
            if (item.Keys.Contains("cid"))
            {
                currencyId = Convert.ToInt32(item["cid"]);
            }

            if (datafieldlist.Contains("cid") && item["cid"] != null)
            {
                using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var currencyparam = new SqlDbParameters();
                    currencyparam.Add("@cid", currencyId);
                    var currencyString = @"SELECT fullname FROM ac_currency WHERE cid=@cid";
                    var data = context.SelectFirstRow(currencyString, currencyparam);
                    // After this line the row's cid holds the currency name. The sales branch
                    // therefore reads the rate by currencyId, not by item["cid"].
                    item["cid"] = data.GetValue<string>("fullname");
                }
            }

            if (datafieldlist.Contains("bomtype") && item.Keys.Contains("bomtype")
                && item["bomtype"] != null)
            {
                var bomtype = item["bomtype"];
                // Every value other than "1", including an empty one, shows the order-BOM text.
                item["bomtype"] = bomtype.ToString() == "1" ? "标准BOM" : "订单BOM";
            }

            if (datafieldlist.Contains("pqtype") && item.Keys.Contains("pqtype") && item["pqtype"] != null)
            {
                string pqtype = item["pqtype"].ToString();
                string pqtypevalue = "";
                // pqtype values outside 0 to 3 become an empty string.
                if (pqtype == "0")
                {
                    pqtypevalue = "不启用";
                }
                if (pqtype == "1")
                {
                    pqtypevalue = "全检";
                }
                if (pqtype == "2")
                {
                    pqtypevalue = "抽检";
                }
                if (pqtype == "3")
                {
                    pqtypevalue = "免检";
                }
                item["pqtype"] = pqtypevalue;
            }

            if (datafieldlist.Contains("alertday") && item.Keys.Contains("alertday") && item["alertday"] != null)
            {
                var alertday = item["alertday"];
                // Example: 7 becomes "7天".
                item["alertday"] = alertday.ToString() + "天";
            }

            if (datafieldlist.Contains("isgift") && item.Keys.Contains("isgift") && item["isgift"] != null)
            {
                bool isgiftflg = item.GetValue<bool>("isgift");
                item["isgift"] = isgiftflg ? "赠品" : "";
            }

            if (datafieldlist.Contains("feepaytype") && item.Keys.Contains("feepaytype") && item["feepaytype"] != null)
            {
                var feepaytype = item["feepaytype"];
                // Every value other than "1" shows the customer-advance text. The sales receivable
                // below compares against that text, so it counts advanced fees only when
                // feepaytype is printed and was converted here.
                item["feepaytype"] = feepaytype.ToString() == "1" ? "我方支付" : "代客垫付";
            }

            // ntotalmoney is reduced by the discount. afterpreference is set only when it is
            // printed. Example: 500 - 20 gives 480.
            if (item.Keys.Contains("ntotalmoney")
                && datafieldlist.Contains("npreferencemoney")
                && item["npreferencemoney"] != null && item["npreferencemoney"] != null)
            {
                // An empty string counts as 0. Values are rounded with the project's total helper
                // before they are subtracted.
                decimal ntotalmoney = item["ntotalmoney"].ToString() != "" ? Convert.ToDecimal(item["ntotalmoney"]).ToTotal() : 0;
                decimal npreferencemoney = item["npreferencemoney"].ToString() != "" ? Convert.ToDecimal(item["npreferencemoney"]).ToTotal() : 0;
                if (datafieldlist.Contains("afterpreference"))
                {
                    item["afterpreference"] = ntotalmoney - npreferencemoney;
                }
                item["ntotalmoney"] = ntotalmoney - npreferencemoney;
            }


            // For sales bills the receivable is derived from the already reduced afterpreference
            // value, so the step above must run first.
            if (BillType == 11)
            {
                // This needs afterpreference on the row. The discount step above writes it only
                // when afterpreference is printed, or when the row already had it.
                if (item.Keys.Contains("ntotalinmoney")
               && item.Keys.Contains("afterpreference") && datafieldlist.Contains("npreferencemoney") && item["afterpreference"] != null)
                {
                    // If feepaytype is not printed, neither amount is computed, and both are
                    // written to the row as 0.
                    decimal bcartotal = 0;
                    decimal thisartotal = 0;
                    decimal ntotalinmoney = item["ntotalinmoney"].ToString() != "" ? Convert.ToDecimal(item["ntotalinmoney"]).ToTotal() : 0;
                    decimal afterpreference = item["afterpreference"].ToString() != "" ? Convert.ToDecimal(item["afterpreference"]).ToTotal() : 0;



                    if (datafieldlist.Contains("feepaytype") && item.Keys.Contains("feepaytype")
                        && item["feepaytype"] != null)
                    {
                        // bcartotal is the amount still owed in bill currency. For fees advanced
                        // on the customer's behalf the fee is added. Example: 480 - 300 + 50 =
                        // 230.
                        bcartotal = afterpreference - ntotalinmoney;

                        decimal exchangeRateValue = 0;

                        int exchangeRateType = 0;

                        decimal thisfeemoney = 0;

                        using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
                        {
                            var currencyparam = new SqlDbParameters();
                            currencyparam.Add("@cid", currencyId);
                            var currencyString = @"SELECT Rate,BasisType FROM ac_currency WHERE cid=@cid";
                            // The rate row is read by currencyId, saved before cid was replaced by
                            // a name.
                            var data = context.SelectFirstRow(currencyString, currencyparam);
                            if (data != null)
                            {
                                // A zero rate is treated as 1, so the division below cannot divide
                                // by zero. BasisType 1 divides by the rate and any other type
                                // multiplies by it.
                                exchangeRateValue = data.GetValue<decimal>("rate") == 0 ? 1 : data.GetValue<decimal>("rate");
                                exchangeRateType = data.GetValue<int>("basistype");
                                // If no currency row is found, the rate and the rate type stay 0.
                                // The conversions below then multiply by 0, and the home-currency
                                // totals come out as 0.
                                thisfeemoney = afterpreference;
                            }
                        }


                        if (item["feepaytype"].ToString() == "代客垫付" && datafieldlist.Contains("feemoney") && item.Keys.Contains("feemoney"))
                        {
                            decimal feemoney = item["feemoney"].ToString() != "" ? Convert.ToDecimal(item["feemoney"]).ToTotal() : 0;
                            // Example: a fee of 50 at rate 2 with BasisType 1 gives 25, and with
                            // any other type gives 100.
                            var rateValue = (exchangeRateType == 1 ? feemoney / exchangeRateValue : feemoney * exchangeRateValue);
                            thisartotal = rateValue.ToTotal();
                            bcartotal = bcartotal + feemoney;
                        }

                        var bartotal = 0.00M;
                        var iartotal = 0.00M;

                        // bartotal is the discounted bill total in home currency, and iartotal is
                        // the amount received, converted the same way.
                        bartotal = (exchangeRateType == 1 ? thisfeemoney / exchangeRateValue : thisfeemoney * exchangeRateValue).ToTotal();
                        iartotal = (exchangeRateType == 1 ? ntotalinmoney / exchangeRateValue : ntotalinmoney * exchangeRateValue).ToTotal();

                        // thisartotal is the home-currency receivable: converted total minus
                        // converted payment plus converted advanced fee. Example: rate 2
                        // multiplying, 100 - 40 + 10 = 140.
                        thisartotal = (bartotal - iartotal + thisartotal).ToTotal();
                    }
                    // Both keys are set for every sales bill that reaches this point, so the
                    // masking below can still replace them.
                    item["bcartotal"] = bcartotal;
                    item["thisartotal"] = thisartotal;
                    decimal historybcartotal = 0;
                    // The prior balance is computed only when arapbalance is printed. Otherwise
                    // historybcartotal is written as 0.
                    if (item.Keys.Contains("arapbalance") && datafieldlist.Contains("arapbalance"))
                    {
                        decimal arapbalance = item["arapbalance"].ToString() != "" ? Convert.ToDecimal(item["arapbalance"]).ToTotal() : 0;
                        if (item.Keys.Contains("draft") && item["draft"] != null)
                        {
                            if (item.GetValue<bool>("draft"))
                            {
                                historybcartotal = arapbalance;
                            }
                            else
                            {
                                // For saved bills the prior balance excludes this bill's
                                // receivable. Drafts show the stored balance unchanged because
                                // they have not posted yet.
                                historybcartotal = (arapbalance - thisartotal).ToTotal();
                            }
                        }
                    }


                    item["historybcartotal"] = historybcartotal;
                }
            }

            else if (item.Keys.Contains("ntotalmoney")
                     && item.Keys.Contains("ndeposit")
                     && datafieldlist.Contains("ndeposit")
                     && item["ntotalmoney"] != null && item["ndeposit"] != null)
            {
                // Example: ntotalmoney 300 and ndeposit 50 give a receivable of 250.
                decimal ntotalmoney = item["ntotalmoney"].ToString() != "" ? Convert.ToDecimal(item["ntotalmoney"]).ToTotal() : 0;
                decimal ndeposit = item["ndeposit"].ToString() != "" ? Convert.ToDecimal(item["ndeposit"]).ToTotal() : 0;

                // The other bill types receive the total minus the deposit, for example 300 - 50 =
                // 250.
                item["receivable"] = ntotalmoney - ndeposit;
            }

            if (datafieldlist.Contains("billdate") && item.Keys.Contains("billdate") && item["billdate"] != null)
            {
                // A value that parses as a date is cut to year-month-day. A value that does not
                // parse is kept unchanged by the catch below.
                var billdate = item["billdate"].ToString();
                if (!string.IsNullOrEmpty(billdate))
                {
                    try
                    {
                        var d = DateTime.Parse(item["billdate"].ToString());
                        billdate = Convert.ToDateTime(billdate).ToString("yyyy-MM-dd");
                        item["billdate"] = billdate;
                    }
                    catch
                    {
                        item["billdate"] = billdate;
                    }
                }
            }


            if (datafieldlist.Contains("finishtype") && item.Keys.Contains("finishtype") && item["finishtype"] != null)
            {
                var finishtype = item["finishtype"];
                // "0", "1" and any other value map to three fixed texts. An empty value therefore
                // gets the third one.
                item["finishtype"] = finishtype.ToString() == "0" ? "正品" : (finishtype.ToString() == "1" ? "次品" : "废品");
            }

            if (datafieldlist.Contains("proceduretype") && item.Keys.Contains("proceduretype") && item["proceduretype"] != null)
            {
                // Only 2 and 3 have their own texts. Any other value, 1 included, shows the
                // no-procedure text.
                var proceduretype = item.GetValue<int>("proceduretype");
                var proceduretypestr = "无工序";
                if (proceduretype == 2)
                {
                    proceduretypestr = "严格工序";
                }
                else if (proceduretype == 3)
                {
                    proceduretypestr = "非严格工序";
                }
                item["proceduretype"] = proceduretypestr;
            }

            if (datafieldlist.Contains("selfmadetype") && item.Keys.Contains("selfmadetype") && item["selfmadetype"] != null)
            {
                var selfmadetype = item["selfmadetype"];
                // "1" and "2" have their own texts. Every other value gets the
                // procedure-processing text, and subcontracttype below follows the same rule.
                item["selfmadetype"] = selfmadetype.ToString() == "1" ? "正常" : (selfmadetype.ToString() == "2" ? "返工" : "工序加工");
            }

            if (datafieldlist.Contains("subcontracttype") && item.Keys.Contains("subcontracttype") && item["subcontracttype"] != null)
            {
                var subcontracttype = item["subcontracttype"];
                item["subcontracttype"] = subcontracttype.ToString() == "1" ? "正常" : (subcontracttype.ToString() == "2" ? "返工" : "工序加工");
            }

            if (datafieldlist.Contains("billdiy_ud32") && item.Keys.Contains("billdiy_ud32") && item["billdiy_ud32"] != null)
            {
                // ud32 is reformatted like billdate: parsed values are cut to year-month-day, and
                // unparseable text is left as is.
                var ud32 = item["billdiy_ud32"].ToString();
                if (!string.IsNullOrEmpty(ud32))
                {
                    try
                    {
                        var d = DateTime.Parse(item["billdiy_ud32"].ToString());
                        ud32 = Convert.ToDateTime(ud32).ToString("yyyy-MM-dd");
                        item["billdiy_ud32"] = ud32;
                    }
                    catch
                    {
                        item["billdiy_ud32"] = ud32;
                    }
                }
            }

            // Masking applies only to non-admin users with a known bill type. Bills 300, 11, 45,
            // 305 and 215 use the sale-price right, while 301, 34, 6, 705 and 804 use the
            // cost-price right.
            if (!SessionManager.IsAdmin && BillType > 0)
            {
                var salearray = new List<int> { 301, 34, 6, 705, 804 };
                var salearray1 = new List<int> { 300, 11, 45, 305, 215 };


                // The rights are checked against the BillType argument, not against the row's
                // billtype. Admins, and calls with BillType 0, see every value.
                if ((LimitSetting.LIMIT_CHECKSALEPRICE == false && salearray1.Contains(BillType)) || (LimitSetting.LIMIT_CHECKCOSTPRICE == false && salearray.Contains(BillType)))
                {

                    // The masked amount fields include the computed receivables, so masking must
                    // run after they are derived above.
                    var array = new List<string> { "nmprice", "ntotal", "nmdiscountprice", "ndiscounttotal", "nmtaxprice", "ntaxmoney", "ntaxtotal", "nprice", "total", "discounttotal", "taxmoney", "taxtotal", "ntotalmoney", "afterpreference", "chargeofftotal", "nchargeofftotal", "bcartotal", "thisartotal", "historybcartotal" };
                    foreach (var t in array)
                    {
                        if (datafieldlist.Contains(t) && item.Keys.Contains(t))
                        {
                            item[t] = "***";
                        }
                    }
                }

                // refercostprice is also masked by the receivable-balance right below, so either
                // right being off hides it.
                if ((LimitSetting.LIMIT_REFERENCE_COSTPRICE == false) && datafieldlist.Contains("refercostprice") && item.Keys.Contains("refercostprice"))
                {
                    item["refercostprice"] = "***";
                }

                // The accumulated and current receivable balances share this one right. The
                // payable balance is checked separately below.
                if (LimitSetting.LIMIT_PTYPE_RECEIVABLEBALANCE_BILL == false)
                {

                    if (datafieldlist.Contains("refercostprice") && item.Keys.Contains("refercostprice"))
                    {
                        item["refercostprice"] = "***";
                    }

                    if (datafieldlist.Contains("sumartotal") && item.Keys.Contains("sumartotal"))
                    {
                        item["sumartotal"] = "***";
                    }

                    if (datafieldlist.Contains("sumartotalwithys") && item.Keys.Contains("sumartotalwithys"))
                    {
                        item["sumartotalwithys"] = "***";
                    }

                    if (datafieldlist.Contains("ysartotal") && item.Keys.Contains("ysartotal"))
                    {
                        item["ysartotal"] = "***";//应收金额
                    }
                }
                if (LimitSetting.LIMIT_PTYPE_PAYBALANCE_BILL == false)
                {

                    if (datafieldlist.Contains("ysaptotal") && item.Keys.Contains("ysaptotal"))
                    {
                        item["ysaptotal"] = "***";//应付金额
                    }
                }

                // The ptype_pid_ price keys come from GetExpandBase. Each one is masked by its own
                // right, so a user can see some preset prices and not others.
                if (datafieldlist.Contains("ptype_pid_prebuyprice1") && item.Keys.Contains("ptype_pid_prebuyprice1"))
                {
                    if (LimitSetting.LIMIT_DEFAULT_BUYPRICE1 == false)
                    {
                        item["ptype_pid_prebuyprice1"] = "***";
                    }
                }
                if (datafieldlist.Contains("ptype_pid_prebuyprice2") && item.Keys.Contains("ptype_pid_prebuyprice2"))
                {
                    if (LimitSetting.LIMIT_DEFAULT_BUYPRICE2 == false)
                    {
                        item["ptype_pid_prebuyprice2"] = "***";
                    }
                }
                if (datafieldlist.Contains("ptype_pid_prebuyprice3") && item.Keys.Contains("ptype_pid_prebuyprice3"))
                {
                    if (LimitSetting.LIMIT_DEFAULT_BUYPRICE3 == false)
                    {
                        item["ptype_pid_prebuyprice3"] = "***";
                    }
                }
                if (datafieldlist.Contains("ptype_pid_prebuyprice4") && item.Keys.Contains("ptype_pid_prebuyprice4"))
                {
                    if (LimitSetting.LIMIT_DEFAULT_BUYPRICE4 == false)
                    {
                        item["ptype_pid_prebuyprice4"] = "***";
                    }
                }
                if (datafieldlist.Contains("ptype_pid_prebuyprice5") && item.Keys.Contains("ptype_pid_prebuyprice5"))
                {
                    if (LimitSetting.LIMIT_DEFAULT_BUYPRICE5 == false)
                    {
                        item["ptype_pid_prebuyprice5"] = "***";
                    }
                }

                if (datafieldlist.Contains("ptype_pid_topbuyprice") && item.Keys.Contains("ptype_pid_topbuyprice"))
                {
                    if (LimitSetting.LIMIT_DEFAULT_TOPBUYPRICE == false)
                    {
                        item["ptype_pid_topbuyprice"] = "***";
                    }
                }
                if (datafieldlist.Contains("ptype_pid_presaleprice1") && item.Keys.Contains("ptype_pid_presaleprice1"))
                {
                    if (LimitSetting.LIMIT_DEFAULT_SALEPRICE1 == false)
                    {
                        item["ptype_pid_presaleprice1"] = "***";
                    }
                }
                if (datafieldlist.Contains("ptype_pid_presaleprice2") && item.Keys.Contains("ptype_pid_presaleprice2"))
                {
                    if (LimitSetting.LIMIT_DEFAULT_SALEPRICE2 == false)
                    {
                        item["ptype_pid_presaleprice2"] = "***";
                    }
                }
                if (datafieldlist.Contains("ptype_pid_presaleprice3") && item.Keys.Contains("ptype_pid_presaleprice3"))
                {
                    if (LimitSetting.LIMIT_DEFAULT_SALEPRICE3 == false)
                    {
                        item["ptype_pid_presaleprice3"] = "***";
                    }
                }
                if (datafieldlist.Contains("ptype_pid_presaleprice4") && item.Keys.Contains("ptype_pid_presaleprice4"))
                {
                    if (LimitSetting.LIMIT_DEFAULT_SALEPRICE4 == false)
                    {
                        item["ptype_pid_presaleprice4"] = "***";
                    }
                }
                if (datafieldlist.Contains("ptype_pid_presaleprice5") && item.Keys.Contains("ptype_pid_presaleprice5"))
                {
                    if (LimitSetting.LIMIT_DEFAULT_SALEPRICE5 == false)
                    {
                        item["ptype_pid_presaleprice5"] = "***";
                    }
                }
                if (datafieldlist.Contains("ptype_pid_presaleprice6") && item.Keys.Contains("ptype_pid_presaleprice6"))
                {
                    if (LimitSetting.LIMIT_DEFAULT_SALEPRICE6 == false)
                    {
                        item["ptype_pid_presaleprice6"] = "***";
                    }
                }
                if (datafieldlist.Contains("ptype_pid_presaleprice7") && item.Keys.Contains("ptype_pid_presaleprice7"))
                {
                    if (LimitSetting.LIMIT_DEFAULT_SALEPRICE7 == false)
                    {
                        item["ptype_pid_presaleprice7"] = "***";
                    }
                }
                if (datafieldlist.Contains("ptype_pid_presaleprice8") && item.Keys.Contains("ptype_pid_presaleprice8"))
                {
                    if (LimitSetting.LIMIT_DEFAULT_SALEPRICE8 == false)
                    {
                        item["ptype_pid_presaleprice8"] = "***";
                    }
                }
                if (datafieldlist.Contains("ptype_pid_presaleprice9") && item.Keys.Contains("ptype_pid_presaleprice9"))
                {
                    if (LimitSetting.LIMIT_DEFAULT_SALEPRICE9 == false)
                    {
                        item["ptype_pid_presaleprice9"] = "***";
                    }
                }
                if (datafieldlist.Contains("ptype_pid_presaleprice10") && item.Keys.Contains("ptype_pid_presaleprice10"))
                {
                    if (LimitSetting.LIMIT_DEFAULT_SALEPRICE10 == false)
                    {
                        item["ptype_pid_presaleprice10"] = "***";
                    }
                }
                if (datafieldlist.Contains("ptype_pid_retailprice") && item.Keys.Contains("ptype_pid_retailprice"))
                {
                    if (LimitSetting.LIMIT_DEFAULT_RETAILPRICE == false)
                    {
                        item["ptype_pid_retailprice"] = "***";
                    }
                }
                if (datafieldlist.Contains("ptype_pid_topsaleprice") && item.Keys.Contains("ptype_pid_topsaleprice"))
                {
                    if (LimitSetting.LIMIT_DEFAULT_TOPSALEPRICE == false)
                    {
                        item["ptype_pid_topsaleprice"] = "***";
                    }
                }
                if (datafieldlist.Contains("ptype_pid_lowsaleprice") && item.Keys.Contains("ptype_pid_lowsaleprice"))
                {
                    if (LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE == false)
                    {
                        item["ptype_pid_lowsaleprice"] = "***";
                    }
                }

                if (datafieldlist.Contains("ptype_pid_recprice") && item.Keys.Contains("ptype_pid_recprice"))
                {
                    if (LimitSetting.LIMIT_CHECKRECPRICE == false)
                    {
                        item["ptype_pid_recprice"] = "***";
                    }
                }
            }
        }


        /// <summary>
        /// This reads the base-info expansion groups configured for this grid key and the current
        /// employee from a stored procedure.
        /// </summary>
        private List<BaseInfoGroup> GetExpandBaseInfoDetail(string KeyId)
        {
            // Runs the stored procedure each time it is called, with no caching between rows.
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@KeyId", KeyId);
                parameters.Add("@OperatorId", SessionManager.EID);
                return context.Query<BaseInfoGroup>("GP_GetBaseInfoExpandConfig", parameters, null, true, null, CommandType.StoredProcedure).ToList();
            }
        }



        //处理费用数据
        private void FeeMultAtype(HashObject item)
        {
            // feemoney is what the sales receivable reads when fees are advanced for the customer,
            // so it is copied from ntotalfee before ConvertData runs.
            if (item.Keys.Contains("ntotalfee"))
            {
                item.Add("feemoney", item["ntotalfee"]);
            }

            if (item.Keys.Contains("nfeetotalinmoney"))
            {
                item.Add("feetotalin", item["nfeetotalinmoney"]);
            }


            // When there are several fee lines, names become placeholders and a joined detail text
            // is built. A single line copies its names, and the payment account is set with the
            // indexer.
            if (item.Keys.Contains("feeaccount"))
            {
                var feeitem = item.GetValue<object>("feeaccount").ToHashObjectList();
                if (feeitem.Count() > 1)
                {
                    // These three names are added only when there are several fee lines. For one
                    // line, feeafullname and feebfullname are copied directly.
                    item.Add("feeafullname", "【多费用】");
                    item.Add("feebfullname", "【多结算单位】");
                    item.Add("feepaymentfullname", "【多账户】");

                    string detailsString = "";
                    foreach (var feedetailitem in feeitem)
                    {
                        // Example for two lines: "Freight:20;UnitA;Cash:20  Packing:5;UnitB;Bank:5
                        // " is built. Fee name and amount, unit, then account and amount paid,
                        // each line followed by two spaces.
                        detailsString = detailsString + feedetailitem["fullname"] + ":" + feedetailitem["ntotalfee"] + ";" + feedetailitem["bfullname"] + ";" + feedetailitem["afullname"] + ":" + feedetailitem["ntotalinmoney"] + "  ";
                    }
                    item.Add("feeaccoutdetails", detailsString);
                }
                else if (feeitem.Count() == 1)
                {
                    item.Add("feeafullname", feeitem[0]["fullname"]);
                    item.Add("feebfullname", feeitem[0]["bfullname"]);
                    item["feepaymentfullname"] = feeitem[0]["afullname"];
                }
            }

            if (item.Keys.Contains("multatype"))
            {
                // A bill with a single multatype line adds nothing, so its multadetails cell
                // prints blank.
                var feeitem = item.GetValue<object>("multatype").ToHashObjectList();
                if (feeitem.Count() > 1)
                {

                    string detailsString = "";
                    foreach (var feedetailitem in feeitem)
                    {
                        detailsString = detailsString + feedetailitem["afullname"] + ":" + feedetailitem["ntotalinmoney"] + "       ";
                    }
                    item.Add("multadetails", detailsString);
                }
            }
        }

        /// <summary>
        /// This adds two columns per fee line to the body: the bill-currency amount as "nfeedetail"
        /// + feeaid and the home-currency amount as "feedetail" + feeaid. A fee appearing on
        /// several bills is added once per bill.
        /// </summary>
        private void FeeFieldInfoList(List<GetColumnInfo> HeaderFieldInfo, List<HashObject> Data)
        {
            foreach (var item in Data)
            {
                if (item.Keys.Contains("feeaccount"))
                {
                    var feeitem = item.GetValue<object>("feeaccount").ToHashObjectList();
                    foreach (var feedetailitem in feeitem)
                    {
                        // Fee lines without a name add no columns. BodyFeeData still looks for
                        // their values by feeaid, but finds no printed field.
                        if (feedetailitem["fullname"] != null)
                        {
                            // Example: feeaid 12 named "Freight" adds the columns "nfeedetail12"
                            // and "feedetail12". The second column's name starts with the
                            // home-currency prefix.
                            HeaderFieldInfo.Add(new GetColumnInfo { Name = feedetailitem["fullname"].ToString(), dataField = "nfeedetail" + feedetailitem["feeaid"].ToString(), dataAndDisplayField = "nfeedetail" + feedetailitem["feeaid"].ToString() });
                            HeaderFieldInfo.Add(new GetColumnInfo { Name = "本位币" + feedetailitem["fullname"].ToString(), dataField = "feedetail" + feedetailitem["feeaid"].ToString(), dataAndDisplayField = "feedetail" + feedetailitem["feeaid"].ToString() });
                        }
                    }
                }
            }
        }


        //明细费用数据
        private void BodyFeeData(HashObject item, HashObject detail, HashObject itemList, List<string> datafieldlist)
        {
            if (item.Keys.Contains("feedetails"))
            {
                // Fee lines are matched to the detail row by bill number and detail id. Only fee
                // columns present in the print list are copied.
                var feeitem = item.GetValue<object>("feedetails").ToHashObjectList().Where(s => s["billnumberid"].ToString() == detail["billnumberid"].ToString() && s["billid"].ToString() == detail["id"].ToString()).ToList();
                if (feeitem != null)
                {
                    foreach (var feedetailitem in feeitem)
                    {
                        if (feedetailitem["feeaid"] != null)
                        {
                            var nf = "feedetail" + feedetailitem["feeaid"].ToString();
                            if (datafieldlist.Contains(nf))
                            {
                                // feedetail gets totalfee, and nfeedetail gets ntotalfee from the
                                // same fee line.
                                itemList.Add(nf, feedetailitem["totalfee"]);
                            }
                        }
                        if (feedetailitem["feeaid"] != null)
                        {
                            var nfi = "nfeedetail" + feedetailitem["feeaid"].ToString();
                            if (datafieldlist.Contains(nfi))
                            {
                                itemList.Add(nfi, feedetailitem["ntotalfee"]);
                            }
                        }
                    }
                }
            }
        }

        //往来单位
        private void GetDealColumn(List<GetColumnInfo> fieldInfoList, List<HashObject> Data)
        {

            // The fixed partner columns are filled by BindDealData from each bill's dealbid. Bills
            // without dealbid print them blank.
            fieldInfoList.Add(new GetColumnInfo { Name = "往来单位-编号", dataField = "btypeusercode", dataAndDisplayField = "btypeusercode" });
            fieldInfoList.Add(new GetColumnInfo { Name = "往来单位-电话1", dataField = "tel1", dataAndDisplayField = "tel1" });
            fieldInfoList.Add(new GetColumnInfo { Name = "往来单位-电话2", dataField = "tel2", dataAndDisplayField = "tel2" });
            fieldInfoList.Add(new GetColumnInfo { Name = "往来单位-电话3", dataField = "tel3", dataAndDisplayField = "tel3" });
            fieldInfoList.Add(new GetColumnInfo { Name = "往来单位-传真", dataField = "fax", dataAndDisplayField = "fax" });
            fieldInfoList.Add(new GetColumnInfo { Name = "往来单位-电子邮件", dataField = "email", dataAndDisplayField = "email" });
            fieldInfoList.Add(new GetColumnInfo { Name = "往来单位-网络地址", dataField = "www", dataAndDisplayField = "www" });
            fieldInfoList.Add(new GetColumnInfo { Name = "往来单位-邮编", dataField = "postcode", dataAndDisplayField = "postcode" });
            fieldInfoList.Add(new GetColumnInfo { Name = "往来单位-地址", dataField = "telandaddress", dataAndDisplayField = "telandaddress" });
            fieldInfoList.Add(new GetColumnInfo { Name = "往来单位-银行账号", dataField = "bankandacount", dataAndDisplayField = "bankandacount" });
            fieldInfoList.Add(new GetColumnInfo { Name = "往来单位-银行户名", dataField = "bank", dataAndDisplayField = "bank" });
            fieldInfoList.Add(new GetColumnInfo { Name = "往来单位-开户银行", dataField = "bankname", dataAndDisplayField = "bankname" });
            fieldInfoList.Add(new GetColumnInfo { Name = "往来单位-税号", dataField = "taxnumber", dataAndDisplayField = "taxnumber" });
            fieldInfoList.Add(new GetColumnInfo { Name = "往来单位-备注", dataField = "btypecomment", dataAndDisplayField = "btypecomment" });

            fieldInfoList.Add(new GetColumnInfo { Name = "往来单位-信用额度", dataField = "btypecredit", dataAndDisplayField = "btypecredit" });
            fieldInfoList.Add(new GetColumnInfo { Name = "往来单位-收款期限", dataField = "arlimittime", dataAndDisplayField = "arlimittime" });
            fieldInfoList.Add(new GetColumnInfo { Name = "往来单位-付款期限", dataField = "btypepaymentltime", dataAndDisplayField = "btypepaymentltime" });


            //查询联系人表的数据条数
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string dealbid = "";

                // Every bill's partner id goes into one comma list for f_split. The list ends with
                // a comma.
                for (var i = 0; i < Data.Count(); i++)
                {
                    if (Data[i].Keys.Contains("dealbid"))
                    {
                        dealbid = dealbid + Data[i]["dealbid"] + ",";
                    }
                }

                var param = new SqlDbParameters();
                param.Add("@BID", dealbid);

                // The query counts linkmen per partner in the list. The highest count comes first,
                // and only that first row is read.
                var linkmancountstr = @"select BID,COUNT(BID) count from bas_btype_LinkMan where bid IN (SELECT a FROM dbo.f_split(@BID,',')) group by BID order by COUNT(BID) desc ";
                //返回的对象
                var data = context.SelectFirstRow(linkmancountstr, param);

                if (data != null)
                {


                    int i = 1;

                    // The linkman column count comes from the first row returned, with rows
                    // ordered by linkman count descending.
                    int count = data.GetValue<int>("count", 0);
                    // Example: a highest count of 2 adds ten columns, linkman1 to linkaddress2. A
                    // batch whose partners have no linkmen returns no row and adds none.
                    while (i <= count)
                    {
                        fieldInfoList.Add(new GetColumnInfo { Name = "往来单位-" + "联系人" + i, dataField = string.Format("linkman{0}", i), dataAndDisplayField = string.Format("linkman{0}", i) });
                        fieldInfoList.Add(new GetColumnInfo { Name = string.Format("往来单位-联{0}称呼", i), dataField = string.Format("linkcall{0}", i), dataAndDisplayField = string.Format("linkcall{0}", i) });
                        fieldInfoList.Add(new GetColumnInfo { Name = string.Format("往来单位-联{0}电话", i), dataField = string.Format("linktel{0}", i), dataAndDisplayField = string.Format("linktel{0}", i) });
                        fieldInfoList.Add(new GetColumnInfo { Name = string.Format("往来单位-联{0}手机", i), dataField = string.Format("linkmobile{0}", i), dataAndDisplayField = string.Format("linkmobile{0}", i) });
                        fieldInfoList.Add(new GetColumnInfo { Name = string.Format("往来单位-联{0}地址", i), dataField = string.Format("linkaddress{0}", i), dataAndDisplayField = string.Format("linkaddress{0}", i) });
                        i++;
                    }

                }
            }
        }


        private void GetBtypeColumn(List<GetColumnInfo> fieldInfoList, List<HashObject> Data)
        {

            // Settlement-unit columns use the s_ prefix and are filled by BindBtypeData from each
            // bill's bid.
            fieldInfoList.Add(new GetColumnInfo { Name = "结算单位-编号", dataField = "s_usercode", dataAndDisplayField = "s_usercode" });
            fieldInfoList.Add(new GetColumnInfo { Name = "结算单位-电话1", dataField = "s_tel1", dataAndDisplayField = "s_tel1" });
            fieldInfoList.Add(new GetColumnInfo { Name = "结算单位-电话2", dataField = "s_tel2", dataAndDisplayField = "s_tel2" });
            fieldInfoList.Add(new GetColumnInfo { Name = "结算单位-电话3", dataField = "s_tel3", dataAndDisplayField = "s_tel3" });
            fieldInfoList.Add(new GetColumnInfo { Name = "结算单位-传真", dataField = "s_fax", dataAndDisplayField = "s_fax" });
            fieldInfoList.Add(new GetColumnInfo { Name = "结算单位-电子邮件", dataField = "s_email", dataAndDisplayField = "s_email" });
            fieldInfoList.Add(new GetColumnInfo { Name = "结算单位-网络地址", dataField = "s_www", dataAndDisplayField = "s_www" });
            fieldInfoList.Add(new GetColumnInfo { Name = "结算单位-邮编", dataField = "s_postcode", dataAndDisplayField = "s_postcode" });
            fieldInfoList.Add(new GetColumnInfo { Name = "结算单位-地址", dataField = "s_telandaddress", dataAndDisplayField = "s_telandaddress" });
            fieldInfoList.Add(new GetColumnInfo { Name = "结算单位-银行账号", dataField = "s_bankandacount", dataAndDisplayField = "s_bankandacount" });
            fieldInfoList.Add(new GetColumnInfo { Name = "结算单位-银行户名", dataField = "s_bank", dataAndDisplayField = "s_bank" });
            fieldInfoList.Add(new GetColumnInfo { Name = "结算单位-开户银行", dataField = "s_bankname", dataAndDisplayField = "s_bankname" });
            fieldInfoList.Add(new GetColumnInfo { Name = "结算单位-税号", dataField = "s_taxnumber", dataAndDisplayField = "s_taxnumber" });
            fieldInfoList.Add(new GetColumnInfo { Name = "结算单位-备注", dataField = "s_btypecomment", dataAndDisplayField = "s_btypecomment" });

            // These two linkman groups are listed no matter how many linkmen any settlement unit
            // has. The loop below then adds numbered groups from the batch's highest count.
            fieldInfoList.Add(new GetColumnInfo { Name = "结算单位-联系人1", dataField = "s_linkman1", dataAndDisplayField = "s_linkman1" });
            fieldInfoList.Add(new GetColumnInfo { Name = "结算单位-联1电话", dataField = "s_linktel1", dataAndDisplayField = "s_linktel1" });
            fieldInfoList.Add(new GetColumnInfo { Name = "结算单位-联1手机", dataField = "s_linkmobile1", dataAndDisplayField = "s_linkmobile1" });
            fieldInfoList.Add(new GetColumnInfo { Name = "结算单位-联1地址", dataField = "s_linkaddress1", dataAndDisplayField = "s_linkaddress1" });

            fieldInfoList.Add(new GetColumnInfo { Name = "结算单位-联系人2", dataField = "s_linkman2", dataAndDisplayField = "s_linkman2" });
            fieldInfoList.Add(new GetColumnInfo { Name = "结算单位-联2电话", dataField = "s_linktel2", dataAndDisplayField = "s_linktel2" });
            fieldInfoList.Add(new GetColumnInfo { Name = "结算单位-联2手机", dataField = "s_linkmobile2", dataAndDisplayField = "s_linkmobile2" });
            fieldInfoList.Add(new GetColumnInfo { Name = "结算单位-联2地址", dataField = "s_linkaddress2", dataAndDisplayField = "s_linkaddress2" });

            fieldInfoList.Add(new GetColumnInfo { Name = "结算单位-信用额度", dataField = "s_btypecredit", dataAndDisplayField = "s_btypecredit" });
            fieldInfoList.Add(new GetColumnInfo { Name = "结算单位-收款期限", dataField = "s_arlimittime", dataAndDisplayField = "s_arlimittime" });
            fieldInfoList.Add(new GetColumnInfo { Name = "结算单位-付款期限", dataField = "s_btypepaymentltime", dataAndDisplayField = "s_btypepaymentltime" });



            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string bid = "";

                for (var i = 0; i < Data.Count(); i++)
                {

                    if (Data[i].Keys.Contains("bid"))
                    {
                        // The bid list is built the same way as dealbid, with a trailing comma,
                        // for f_split.
                        bid = bid + Data[i]["bid"] + ",";
                    }
                }

                var param = new SqlDbParameters();
                param.Add("@BID", bid);

                var linkmancountstr = @"select BID,COUNT(BID) count from bas_btype_LinkMan where bid IN (SELECT a FROM dbo.f_split(@BID,',')) group by BID order by COUNT(BID) desc ";
                //返回的对象
                var data = context.SelectFirstRow(linkmancountstr, param);

                if (data != null)
                {
                    int i = 1;

                    int count = data.GetValue<int>("count", 0);
                    while (i <= count)
                    {
                        fieldInfoList.Add(new GetColumnInfo { Name = "结算单位-" + "联系人" + i, dataField = string.Format("s_linkman{0}", i), dataAndDisplayField = string.Format("s_linkman{0}", i) });
                        fieldInfoList.Add(new GetColumnInfo { Name = string.Format("结算单位-联{0}称呼", i), dataField = string.Format("s_linkcall{0}", i), dataAndDisplayField = string.Format("s_linkcall{0}", i) });
                        fieldInfoList.Add(new GetColumnInfo { Name = string.Format("结算单位-联{0}电话", i), dataField = string.Format("s_linktel{0}", i), dataAndDisplayField = string.Format("s_linktel{0}", i) });
                        fieldInfoList.Add(new GetColumnInfo { Name = string.Format("结算单位-联{0}手机", i), dataField = string.Format("s_linkmobile{0}", i), dataAndDisplayField = string.Format("s_linkmobile{0}", i) });
                        fieldInfoList.Add(new GetColumnInfo { Name = string.Format("结算单位-联{0}地址", i), dataField = string.Format("s_linkaddress{0}", i), dataAndDisplayField = string.Format("s_linkaddress{0}", i) });
                        i++;
                    }

                }

            }
        }


        private void BindDealData(HashObject item)
        {
            var param = new SqlDbParameters();

            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {

                // Without a dealbid on the row, no partner keys are added, and those columns print
                // blank.
                if (item.Keys.Contains("dealbid"))
                {
                    param.Add("@BID", item["dealbid"]);
                    // The LEFT JOIN together with IsNull means a partner without an assist row
                    // still returns a row, with empty strings for the assist fields.
                    string strings = @"Select
                                                  IsNull(btypeAss.TelAndAddress,'') as TelAndAddress
                                                , IsNull(btypeAss.PostCode,'') as postcode
                                                , IsNull(btypeAss.Tel1,'') as Tel1
                                                , IsNull(btypeAss.Tel2,'') as Tel2
                                                , IsNull(btypeAss.Tel3,'') as Tel3
                                                , IsNull(btypeAss.TaxNumber,'') as TaxNumber
                                                , IsNull(btypeAss.Fax,'') as Fax
                                                , IsNull(btypeAss.WWW,'') as WWW
                                                , IsNull(btypeAss.Email,'') as Email
                                                , CASE WHEN ARLimitTime=9999 THEN 0 ELSE IsNull(ARLimitTime,0) END as ARLimitTime
                                                ,  IsNull(btypeAss.Bank,'') Bank, IsNull(BankName,'') as BankName
                                                , IsNull(btypeAss.BankAndAcount,'') as BankAndAcount
                                                ,  IsNull(btypeAss.Comment,'') as btypeComment
                                                , IsNull(btype.UserCode,'') as btypeusercode
                                                , CASE WHEN btypeAss.paymentLTime=9999 THEN 0 ELSE IsNull(btypeAss.paymentLTime,0) END as btypepaymentLTime
                                                ,btype.salepricetype
                                                ,btype.buypricetype
                                                From bas_Btype  btype
                                         LEFT JOIN bas_Btype_Assist btypeAss  ON btype.bid=btypeAss.bid
                                         Where btype.bid = @BID";
                    var currencyString = string.Format(strings);

                    var billDataUpOut = context.SelectFirstRow(currencyString, param);
                    if (billDataUpOut != null)
                    {
                        // Keys are added with Add, matching the dataFields listed by
                        // GetDealColumn.
                        item.Add("telandaddress", billDataUpOut.GetValue<string>("telandaddress"));
                        item.Add("postcode", billDataUpOut.GetValue<string>("postcode"));
                        item.Add("tel1", billDataUpOut.GetValue<string>("tel1"));
                        item.Add("tel2", billDataUpOut.GetValue<string>("tel2"));
                        item.Add("tel3", billDataUpOut.GetValue<string>("tel3"));

                        item.Add("fax", billDataUpOut.GetValue<string>("fax"));
                        item.Add("www", billDataUpOut.GetValue<string>("www"));
                        item.Add("email", billDataUpOut.GetValue<string>("email"));
                        item.Add("btypeusercode", billDataUpOut.GetValue<string>("btypeusercode"));
                        item.Add("bankandacount", billDataUpOut.GetValue<string>("bankandacount"));

                        item.Add("bank", billDataUpOut.GetValue<string>("bank"));
                        item.Add("bankname", billDataUpOut.GetValue<string>("bankname"));
                        item.Add("taxnumber", billDataUpOut.GetValue<string>("taxnumber"));
                        item.Add("btypecomment", billDataUpOut.GetValue<string>("btypecomment"));
                        // A term of 9999 is shown as 0 by the query.
                        item.Add("arlimittime", billDataUpOut.GetValue<string>("arlimittime"));
                        item.Add("btypepaymentltime", billDataUpOut.GetValue<string>("btypepaymentltime"));
                    }

                    string BillDetailSellString = @"SELECT [linkman],[linksex]
                    ,[linkbirthday] ,[linkjob],[linkcall],[linktel],[linkmobile]
                    ,[linkpost],[linkaddress],[linkemail],[linkcomment],[showorder]
                    FROM bas_btype_LinkMan  where bid=@bid order by bid";



                    var billDetailSellData = context.Select(BillDetailSellString, param);
                    if (billDetailSellData == null)
                    {
                        billDetailSellData = new HashObjectList();
                    }

                    int linkCount = 0;
                    // Each linkman row adds five numbered keys, starting at 1, in the order the
                    // query returns them.
                    billDetailSellData.ToList().ForEach(data =>
                    {
                        linkCount += 1;
                        item.Add("linkman" + linkCount, data.GetValue<string>("linkman"));
                        item.Add("linkcall" + linkCount, data.GetValue<string>("linkcall"));
                        item.Add("linktel" + linkCount, data.GetValue<string>("linktel"));
                        item.Add("linkmobile" + linkCount, data.GetValue<string>("linkmobile"));
                        item.Add("linkaddress" + linkCount, data.GetValue<string>("linkaddress"));
                    });

                    // F_ClearInvalidDecimal is applied to the credit value, and TOP 1 keeps a
                    // single record per partner.
                    string sql = @"  SELECT TOP 1   dbo.F_ClearInvalidDecimal(ISNULL(Credit,'')) as btypecredit  FROM bas_btype_credit where bid=@bid";
                    var creditdata = context.SelectFirstRow(sql, param);

                    if (creditdata == null)
                    {
                        creditdata = new HashObject();
                    }
                    var credit = creditdata;

                    // -1 marks a partner with no credit record.
                    item.Add("btypecredit", credit.GetValue<decimal>("btypecredit", -1));

                }
            }
        }

        private void BindBtypeData(HashObject item)
        {
            var param = new SqlDbParameters();

            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The same steps as BindDealData, keyed by bid, with every key prefixed by "s_".
                if (item.Keys.Contains("bid"))
                {
                    param.Add("@BID", item["bid"]);
                    string strings = @"Select
                                                  IsNull(btypeAss.TelAndAddress,'') as s_TelAndAddress
                                                , IsNull(btypeAss.PostCode,'') as s_postcode
                                                , IsNull(btypeAss.Tel1,'') as s_Tel1
                                                , IsNull(btypeAss.Tel2,'') as s_Tel2
                                                , IsNull(btypeAss.Tel3,'') as s_Tel3
                                                , IsNull(btypeAss.TaxNumber,'') as s_TaxNumber
                                                , IsNull(btypeAss.Fax,'') as s_Fax
                                                , IsNull(btypeAss.WWW,'') as s_WWW
                                                , IsNull(btypeAss.Email,'') as s_Email
                                                , CASE WHEN ARLimitTime=9999 THEN 0 ELSE IsNull(ARLimitTime,0) END as s_ARLimitTime
                                                ,  IsNull(btypeAss.Bank,'') as s_Bank, IsNull(BankName,'') as s_BankName
                                                , IsNull(btypeAss.BankAndAcount,'') as s_BankAndAcount
                                                ,  IsNull(btypeAss.Comment,'') as s_btypeComment
                                                , IsNull(btype.UserCode,'') as s_UserCode
                                                , CASE WHEN btypeAss.paymentLTime=9999 THEN 0 ELSE IsNull(btypeAss.paymentLTime,0) END as s_btypepaymentLTime
                                                ,btype.salepricetype as s_salepricetype
                                                ,btype.buypricetype as s_buypricetype
                                         From bas_Btype  btype
                                         LEFT JOIN bas_Btype_Assist btypeAss  ON btype.bid=btypeAss.bid
                                         Where btype.bid = @bid";
                    var currencyString = string.Format(strings);

                    // A missing partner row adds no s_ keys, but the linkman and credit lookups
                    // below still run.
                    var billDataUpOut = context.SelectFirstRow(currencyString, param);
                    if (billDataUpOut != null)
                    {
                        item.Add("s_telandaddress", billDataUpOut.GetValue<string>("s_telandaddress"));
                        item.Add("s_postcode", billDataUpOut.GetValue<string>("s_postcode"));
                        item.Add("s_tel1", billDataUpOut.GetValue<string>("s_tel1"));
                        item.Add("s_tel2", billDataUpOut.GetValue<string>("s_tel2"));
                        item.Add("s_tel3", billDataUpOut.GetValue<string>("s_tel3"));

                        item.Add("s_taxnumber", billDataUpOut.GetValue<string>("s_taxnumber"));
                        item.Add("s_fax", billDataUpOut.GetValue<string>("s_fax"));
                        item.Add("s_www", billDataUpOut.GetValue<string>("s_www"));
                        item.Add("s_email", billDataUpOut.GetValue<string>("s_email"));
                        item.Add("s_arlimittime", billDataUpOut.GetValue<string>("s_arlimittime"));

                        item.Add("s_bank", billDataUpOut.GetValue<string>("s_bank"));
                        item.Add("s_bankname", billDataUpOut.GetValue<string>("s_bankname"));
                        item.Add("s_bankandacount", billDataUpOut.GetValue<string>("s_bankandacount"));
                        item.Add("s_btypecomment", billDataUpOut.GetValue<string>("s_btypecomment"));
                        item.Add("s_usercode", billDataUpOut.GetValue<string>("s_usercode"));

                        item.Add("s_btypepaymentltime", billDataUpOut.GetValue<string>("s_btypepaymentltime"));
                    }

                    string BillDetailSellString = @"SELECT [linkman],[linksex]
                    ,[linkbirthday] ,[linkjob],[linkcall],[linktel],[linkmobile]
                    ,[linkpost],[linkaddress],[linkemail],[linkcomment],[showorder]
                    FROM bas_btype_LinkMan  where bid=@bid order by bid";



                    var billDetailSellData = context.Select(BillDetailSellString, param);
                    if (billDetailSellData == null)
                    {
                        billDetailSellData = new HashObjectList();
                    }


                    int linkCount = 0;
                    // Settlement-unit linkman keys are numbered from 1, like the partner ones,
                    // with the s_ prefix.
                    billDetailSellData.ToList().ForEach(data =>
                    {
                        linkCount += 1;
                        item.Add("s_linkman" + linkCount, data.GetValue<string>("linkman"));
                        item.Add("s_linkcall" + linkCount, data.GetValue<string>("linkcall"));
                        item.Add("s_linktel" + linkCount, data.GetValue<string>("linktel"));
                        item.Add("s_linkmobile" + linkCount, data.GetValue<string>("linkmobile"));
                        item.Add("s_linkaddress" + linkCount, data.GetValue<string>("linkaddress"));
                    });

                    string sql = @"SELECT TOP 1 dbo.F_ClearInvalidDecimal(ISNULL(Credit,'')) as btypecredit FROM bas_btype_credit where bid=@bid";
                    var creditdata = context.SelectFirstRow(sql, param);

                    if (creditdata == null)
                    {
                        creditdata = new HashObject();
                    }
                    var credit = creditdata;

                    // As for the partner, -1 marks a settlement unit with no credit record.
                    item.Add("s_btypecredit", credit.GetValue<decimal>("btypecredit", -1));

                }
            }
        }

        /// <summary>
        /// This maps a bill type to its page resource, grid config ids, grid keys and serial table.
        /// An unknown type returns an empty object, and ConvertToXml then reports a page-read
        /// failure. Only the receive bills (705, 804) have a lower grid.
        /// </summary>
        public GspxInfo GetGspxInfo(int Billtype)
        {
            // Each case sets every property. The default path leaves all of them unassigned.
            var result = new GspxInfo();
            switch (Billtype)
            {
                // The order bills (301 and 300) have no serial table. Their body lists also never
                // get serial columns.
                case 301: //采购订单
                    result.AssemblyName = "TelriDor.Web.CoreModules.UI";
                    result.PageName = "Buy.BuyOrderBill.BuyOrderBill.gspx";
                    // UpConfigID must equal the ConfigID attribute of the grid on the page, or the
                    // body scan keeps no columns. UpGspxKeyID is the key used for employee grid
                    // settings and base-info expansion.
                    result.UpConfigID = "133";
                    result.DownConfigID = "";
                    result.UpGspxKeyID = "BUYORDER_VCHTYPE_0_grid_133";
                    result.DownGspxKeyID = "";
                    result.SerialDetailTable = "";
                    break;

                case 300:
                    result.AssemblyName = "TelriDor.Web.CoreModules.UI";
                    result.PageName = "Sale.SaleOrderBill.SaleOrderBill.gspx";
                    result.UpConfigID = "117";
                    result.DownConfigID = "";
                    result.UpGspxKeyID = "SALEORDER_VCHTYPE_0_grid_117";
                    result.DownGspxKeyID = "";
                    result.SerialDetailTable = "";
                    break;

                case 305:
                    result.AssemblyName = "TelriDor.Web.CoreModules.UI";
                    result.PageName = "Sale.RetailBill.RetailBill.gspx";
                    result.UpConfigID = "115";
                    result.DownConfigID = "";
                    result.UpGspxKeyID = "RETAILSALE_VCHTYPE_0_gridout_115";
                    result.DownGspxKeyID = "";
                    result.SerialDetailTable = "Bill_RetailBill_Serial";
                    break;

                case 215:
                    result.AssemblyName = "TelriDor.Web.CoreModules.UI";
                    result.PageName = "Sale.RetailBackBill.RetailBackBill.gspx";
                    result.UpConfigID = "116";
                    result.DownConfigID = "";
                    result.UpGspxKeyID = "RetailBackBill_0_gridin_116";
                    result.DownGspxKeyID = "";
                    result.SerialDetailTable = "Bill_RetailBackBill_Serial";
                    break;

                case 11:
                    result.AssemblyName = "TelriDor.Web.CoreModules.UI";
                    result.PageName = "Sale.SaleBill.SaleBill.gspx";
                    result.UpConfigID = "118";
                    result.DownConfigID = "";
                    result.UpGspxKeyID = "SALE_VCHTYPE_0_gridout_118";
                    result.DownGspxKeyID = "";
                    result.SerialDetailTable = "Bill_SaleBill_Serial";
                    break;

                case 34:
                    result.AssemblyName = "TelriDor.Web.CoreModules.UI";
                    result.PageName = "Buy.BuyBill.BuyBill.gspx";
                    result.UpConfigID = "134";
                    result.DownConfigID = "";
                    result.UpGspxKeyID = "BUY_VCHTYPE_0_gridin_134";
                    result.DownGspxKeyID = "";
                    result.SerialDetailTable = "Bill_BuyBill_Serial";
                    break;

                case 45:
                    result.AssemblyName = "TelriDor.Web.CoreModules.UI";
                    result.PageName = "Sale.SaleBackBill.SaleBackBill.gspx";
                    result.UpConfigID = "119";
                    result.DownConfigID = "";
                    result.UpGspxKeyID = "SALEBACK_VCHTYPE_0_gridin_119";
                    result.DownGspxKeyID = "";
                    result.SerialDetailTable = "Bill_SaleBackBill_Serial";
                    break;

                case 6:
                    result.AssemblyName = "TelriDor.Web.CoreModules.UI";
                    result.PageName = "Buy.BuyBackBill.BuyBackBill.gspx";
                    result.UpConfigID = "135";
                    result.DownConfigID = "";
                    result.UpGspxKeyID = "BUYBACK_VCHTYPE_0_gridout_135";
                    result.DownGspxKeyID = "";
                    result.SerialDetailTable = "Bill_BuyBackBill_Serial";
                    break;

                // Receive bills come from the manufacturing assembly. They name a product grid
                // (upper) and a material grid (lower), and their serial table holds both
                // directions, told apart by InOrOut.
                case 705:
                    result.AssemblyName = "TelriDor.Web.Manufacture";
                    result.PageName = "SelfMade.SelfMadeReceive.SelfMadeReceiveBill.gspx";
                    result.UpConfigID = "469";
                    result.DownConfigID = "482";
                    result.UpGspxKeyID = "SELFMADE_RECEIVEBILL_VCHTYPE_0_gridproduct_469";
                    result.DownGspxKeyID = "SELFMADE_RECEIVEBILL_VCHTYPE_0_gridmaterial_482";
                    result.SerialDetailTable = "Bill_SelfMadeReceiveBill_Serial";
                    break;

                case 804:
                    result.AssemblyName = "TelriDor.Web.Manufacture";
                    result.PageName = "Subcontract.SubcontractReceive.SubcontractReceiveBill.gspx";
                    result.UpConfigID = "475";
                    result.DownConfigID = "487";
                    result.UpGspxKeyID = "SUBCONTRACT_RECEIVEBILL_VCHTYPE_0_gridproduct_475";
                    result.DownGspxKeyID = "SUBCONTRACT_RECEIVEBILL_VCHTYPE_0_gridmaterial_487";
                    result.SerialDetailTable = "Bill_SubcontractReceiveBill_Serial";
                    break;
            }
            return result;
        }

        /// <summary>
        /// The properties have no initializers, so an unlisted bill type leaves them all null.
        /// </summary>
        public class GspxInfo
        {
            public string AssemblyName { get; set; }

            public string PageName { get; set; }

            public string SerialDetailTable { get; set; }

            public string UpConfigID { get; set; }

            public string DownConfigID { get; set; }

            public string UpGspxKeyID { get; set; }

            public string DownGspxKeyID { get; set; }
        }

        /// <summary>
        /// Describes one printed column. All properties default to empty strings, so comparisons in
        /// the scans and filters start from a non-null value.
        /// </summary>
        public class GetColumnInfo
        {
            /// <summary>
            /// The row key this column prints. Formatdata and the row enrichers match row keys
            /// against it, in lower case.
            /// </summary>
            public string dataField { get; set; } = "";
            /// <summary>
            /// The key that grid config rows match when renaming. For a selector with a
            /// DisplayField it has the form "DataField_DisplayField".
            /// </summary>
            public string dataAndDisplayField { get; set; } = "";
            public string Name { get; set; } = "";
            /// <summary>
            /// Selects numeric rounding or image handling in Formatdata and PrintDetailFieldData.
            /// </summary>
            public string Type { get; set; } = "";
            /// <summary>
            /// Filled only from grid config rows, and used as Type when the config row has no
            /// column type name.
            /// </summary>
            public string DataType { get; set; } = "";
            /// <summary>
            /// Only the exact text "false" counts as hidden in VisibleColumn.
            /// </summary>
            public string Visible { get; set; } = "";
            /// <summary>
            /// Read only by the body rule in VisibleColumn, where a hidden column is removed only
            /// if this is also "false".
            /// </summary>
            public string AllowConfig { get; set; } = "";
        }

        /// <summary>
        /// Carries the outcome of ConvertToXml. On success Result holds the print text; on failure
        /// Result holds the user-facing text and Message the detail.
        /// </summary>
        public class ResultMsg
        {
            /// <summary>
            /// Starts false and is set only by the success path in ConvertToXml.
            /// </summary>
            public bool Success { get; set; }

            public string Result { get; set; }

            public string Message { get; set; }

            /// <summary>
            /// Success stays false on this path. Result holds the user-facing text and Message the
            /// detail.
            /// </summary>
            public static ResultMsg CreateError(string result, string message = null)
            {
                // Success keeps its default of false.
                ResultMsg resultMessage = new ResultMsg() { Result = result, Message = message };
                return resultMessage;
            }

            /// <summary>
            /// When both overloads apply, C# prefers the one that needs no default arguments. A
            /// one-argument call therefore binds here, and this overload passes null explicitly.
            /// </summary>
            public static ResultMsg CreateError(string result)
            {
                return CreateError(result, null);
            }
        }
    }
}
