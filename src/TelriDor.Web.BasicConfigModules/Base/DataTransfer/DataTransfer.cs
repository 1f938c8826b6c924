/*
 * Runs a login-only page and its browser-callable methods for moving records of one base-data
 * kind, picked by the request value t. Initialize maps t to a table name and parent id in the
 * shared pageParams. It then puts into Context a title, column captions, grid widths, column flags
 * and two paging providers for the view. InitConfigId maps the same t to a grid configuration id.
 * The web methods then handle client calls. FindIfHaveData joins selected ids into a comma list,
 * and removePtype looks up product rows for such a list. Getsonid collects child employee ids by
 * prefix, and Save passes the chosen ids and target fields to IDataTransferService.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules.Utils;
using Galbenia.Dependency;
using System;
using System.Data;
using System.Linq;
using System.Web;
using TelriDor.Web.BasicConfigModules.Base.DataTransfer.Service;
using TelriDor.Web.BasicConfigModules.Base.DataTransfer.Dtos;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Base.DataTransfer
{
    [NeedLogin]
    public class DataTransfer : ParamsPagerController<DataTransferSaveDto>
    {
        /// <summary>
        /// A new property read resolves BasicConfigModuleDependencyProvider.Default each time. Save
        /// uses it to get IDataTransferService.
        /// </summary>
        protected IDependencyProvider Dependencies
        {
            get
            {
                return BasicConfigModuleDependencyProvider.Default;
            }
        }

        public override void Initialize()
        {
            base.Initialize();
            // Stays empty only until the switch runs. Every path, including default, assigns a
            // title.
            string sTitle = string.Empty;
            // Request["t"] must be present, or ToString throws. It selects the table, the parent
            // id and the layout below.
            pageParams.t = Request["t"].ToString();//接收参数mode
            // These flags start false and are turned on only by the modes that need the extra
            // columns. Product mode sets the first two, and mode 22 sets the third.
            bool isShowStandard = false;//规格
            bool isShowType = false;//类型
            bool isShowPqnorm = false;//检验标准
            // widths and widtht become SWidth and TWidth, the source and target grid widths. width
            // and width1 become Width and Width1. Every mode except "1" keeps 448 and 500.
            string widths = "448";
            string widtht = "448";
            string width = "500";
            string width1 = "500";
            // Modes share tables but differ by ParID. Customers and suppliers are both bas_btype,
            // split by 00001 and 00002. The ac_items modes each take a different ParID.
            switch (pageParams.t)
            {
                case "1":
                    sTitle = "商品档案数据搬移";
                    pageParams.DbName = "bas_ptype";
                    pageParams.ParID = "00000";
                    isShowStandard = true;
                    isShowType = true;
                    // Only product mode widens the grids, to make room for the extra columns.
                    widths = "691";
                    widtht = "691";
                    width = "700";
                    width1 = "700";
                    break;
                case "2":
                    sTitle = "客户档案数据搬移";
                    pageParams.DbName = "bas_btype";
                    pageParams.ParID = "00001";
                    break;
                case "3":
                    sTitle = "供货商档案数据搬移";
                    pageParams.DbName = "bas_btype";
                    pageParams.ParID = "00002";
                    break;
                case "4":
                    sTitle = "职员档案数据搬移";
                    pageParams.DbName = "bas_employee";
                    pageParams.ParID = "00000";
                    break;
                case "5":
                    sTitle = "仓储档案数据搬移";
                    pageParams.DbName = "bas_stock";
                    pageParams.ParID = "00000";
                    break;
                case "6":
                    sTitle = "银行账户档案数据搬移";
                    pageParams.DbName = "ac_items";
                    pageParams.ParID = "0000100004";
                    break;
                case "7":
                    sTitle = "其他收入数据搬移";
                    pageParams.DbName = "ac_items";
                    pageParams.ParID = "0000300003";
                    break;
                case "8":
                    sTitle = "费用类型数据搬移";
                    pageParams.DbName = "ac_items";
                    pageParams.ParID = "0000400003";
                    break;
                case "9":
                    sTitle = "固定资产数据搬移";
                    pageParams.DbName = "ac_items";
                    pageParams.ParID = "0000100002";
                    break;
                case "10":
                    sTitle = "地区数据搬移";
                    pageParams.DbName = "bas_areatype";
                    pageParams.ParID = "00000";
                    break;
                case "11":
                    sTitle = "部门数据搬移";
                    pageParams.DbName = "bas_department";
                    pageParams.ParID = "00000";
                    break;
                case "16":
                    sTitle = "分支机构数据搬移";
                    pageParams.DbName = "bas_stype";
                    pageParams.ParID = "00000";
                    break;
                case "17":
                    sTitle = "现金账户档案数据搬移";
                    pageParams.DbName = "ac_items";
                    pageParams.ParID = "0000100003";
                    break;
                case "18":
                    sTitle = "车间档案数据搬移";
                    pageParams.DbName = "bas_workshop";
                    pageParams.ParID = "00000";
                    break;
                case "19":
                    sTitle = "设备档案数据搬移";
                    pageParams.DbName = "bas_equipment";
                    pageParams.ParID = "00000";
                    break;
                case "20":
                    sTitle = "工作组档案数据搬移";
                    pageParams.DbName = "bas_workgroup";
                    pageParams.ParID = "00000";
                    break;
                case "21":
                    sTitle = "工序档案数据搬移";
                    pageParams.DbName = "bas_procedure";
                    pageParams.ParID = "00000";
                    break;
                case "22":
                    sTitle = "质检数据搬移";
                    pageParams.DbName = "bas_pqitems";
                    pageParams.ParID = "00000";
                    isShowPqnorm = true;
                    break;
                // An unknown t leaves DbName and ParID as they were and only sets a generic title.
                default:
                    sTitle = "数据搬移";
                    break;
            }

            // The caption comes from the table and parent id together, so customers and suppliers
            // can differ on the same table. For an unknown t it gets whatever DbName and ParID
            // pageParams already held.
            string columnCaption = TelriDor.Web.BasicConfigModules.Base.DataTransfer.DataTransHelper.GetColumnCaption(pageParams.DbName, pageParams.ParID);
            this.Context["dbname"] = pageParams.DbName;
            // The number and name column headers share one caption root, with "编号" and "名称"
            // appended.
            this.Context["numCaption"] = columnCaption + "编号";
            this.Context["nameCaption"] = columnCaption + "名称";
            // The source and target grids get separate providers over the same pageParams object.
            this.Context["transDataSourse"] = new DataTransferPagerDataSourceProvider(pageParams);
            this.Context["targetDataSourse"] = new DataTransferPagerDataSourceProvider(pageParams);
            this.Context["title"] = sTitle;
            // The view reads these flags to decide whether to show the standard, type and
            // inspection-standard columns. They are true only for mode 1 (first two) and mode 22
            // (third).
            this.Context["isshowstandard"] = isShowStandard;
            this.Context["isshowtype"] = isShowType;
            this.Context["isshowpqnorm"] = isShowPqnorm;


            // The width strings are passed as they are, with no unit, for the view to apply.
            this.Context["SWidth"] = widths;
            this.Context["TWidth"] = widtht;
            this.Context["Width"] = width;
            this.Context["Width1"] = width1;
            // isCustomer is true only for mode "2". Suppliers share the table but not this flag.
            this.Context["isCustomer"] = (pageParams.t == "2");
        }

        public override string InitConfigId(Galbenia.Web.Script.UI.ConfigIdCreatorEntity entity)
        {
            // t is read again here too, so this works whether or not Initialize has already run.
            pageParams.t = Request["t"].ToString();//接收参数mode

            // The base id is still computed for every mode, but the switch overwrites it for each
            // known t.
            string configId = base.InitConfigId(entity);
            // Each id pairs the table with its parent id where the table is shared (bas_btype,
            // ac_items). For example, mode 6 gives "ac_items_0000100004", which matches the DbName
            // and ParID that Initialize set.
            switch (pageParams.t)
            {
                case "1":
                    configId = "bas_ptype";
                    break;
                case "2":
                    configId = "bas_btype_00001";
                    break;
                case "3":
                    configId = "bas_btype_00002";
                    break;
                case "4":
                    configId = "bas_employee";
                    break;
                case "5":
                    configId = "bas_stock";
                    break;
                case "6":
                    configId = "ac_items_0000100004";
                    break;
                case "7":
                    configId = "ac_items_0000300003";
                    break;
                case "8":
                    configId = "ac_items_0000400003";
                    break;
                case "9":
                    configId = "ac_items_0000100002";
                    break;
                case "10":
                    configId = "bas_areatype";
                    break;
                case "11":
                    configId = "bas_department";
                    break;
                case "16":
                    configId = "bas_stype";
                    break;
                case "17":
                    configId = "ac_items_0000100003";
                    break;
                case "18":
                    // Mode 18 uses "ac_items_bas_workshop" even though its table is bas_workshop.
                    // Renaming it changes which saved grid configuration is loaded.
                    configId = "ac_items_bas_workshop";
                    break;
                case "19":
                    configId = "bas_equipment";
                    break;
                case "20":
                    configId = "bas_workgroup";
                    break;
                case "21":
                    configId = "bas_procedure";
                    break;
                case "22":
                    configId = "bas_pqitems";
                    break;
            }
            // The result always has "_0" appended. Example: mode 2 gives "bas_btype_00001_0". An
            // unknown mode appends it to the base id.
            return string.Format("{0}_0", configId);
        }

        /// <summary>
        /// Looks up id, code and full name of products for a comma-separated id list, such as the
        /// valueList built by FindIfHaveData. Only Bas_PTYPE is queried, whatever mode the page is
        /// in.
        /// </summary>
        [WebMethod, NeedSyncProxy]
        public IHashObjectList removePtype(string valueList)
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters paramList = new SqlDbParameters();
                // The whole list goes in as one parameter, and dbo.f_split breaks it apart on
                // commas inside the query. DISTINCT collapses ids that appear more than once.
                paramList.Add("@valueList", valueList);
                return context.Select("SELECT DISTINCT typeId,UserCode,FullName FROM Bas_PTYPE WHERE typeId IN (SELECT a FROM  dbo.f_split(@valueList,','))", paramList);
            }
        }

        /// <summary>
        /// Non-empty values are joined with a trailing comma. Example: ["a", "", "b"] gives "a,b,"
        /// with selectedCount 2. arrayName is not read.
        /// </summary>
        [WebMethod, NeedSyncProxy]
        public IHashObject FindIfHaveData(string dbname, string[] arrayValue, string[] arrayName)
        {
            IHashObject IH = new HashObject();
            int selectedCount = 0;
            string str = string.Empty;
            IHashObject obj = new HashObject();
            obj["connectionString"] = ConnectionUtils.GetSessionConnectionString;
            // arrayValue must not be null, or reading Length throws. An empty array gives "" and a
            // count of 0.
            for (int i = 0; i < arrayValue.Length; i++)
            {
                // Only the exact empty string is skipped. A null entry passes this test, appends a
                // lone comma and is counted.
                if (arrayValue[i] != "")
                {
                    if (dbname.ToLower() == "Bas_EMPLOYEE".ToLower())
                    {
                        obj["UserID"] = arrayValue[i];
                    }
                    str += arrayValue[i] + ",";
                    selectedCount++;
                }
            }
            // The caller reads the keys "valueList" and "selectedCount". selectedCount equals the
            // number of commas in valueList.
            IH.Add("valueList", str);
            IH.Add("selectedCount", selectedCount);
            return IH;
        }

        /// <summary>
        /// data must hold typeIDs, dbname, parid, ID, TagID and levelname. ID and TagID must parse
        /// as integers, or this throws.
        /// </summary>
        [WebMethod]
        public int Save(HashObject data)
        {
            // The service wrapper is disposed when the using block ends. The int from
            // service.Object.Save is returned unchanged.
            using (var service = Dependencies.GetService<IDataTransferService>())
            {
                // Every key is read with ToString, so a missing key throws before the service is
                // called.
                return service.Object.Save(new DataTransferSaveDto()
                {
                    TypeIDs = data["typeIDs"].ToString(),
                    DbName = data["dbname"].ToString(),
                    ParID = data["parid"].ToString(),
                    ID = int.Parse(data["ID"].ToString()),
                    TagID = int.Parse(data["TagID"].ToString()),
                    LevelName = data["levelname"].ToString()
                });
            }
        }

        /// <summary>
        /// Returns the ids of all descendants of employee id as one comma-terminated string. Any
        /// typeName other than "employee", in any letter case, returns "" without touching the
        /// database.
        /// </summary>
        [WebMethod, NeedSyncProxy]
        public string Getsonid(string id, string typeName)
        {
            string typeid = string.Empty;
            if (typeName.ToLower() == "EMPLOYEE".ToLower())
            {
                IHashObject obj = new HashObject();
                obj["connectionString"] = ConnectionUtils.GetSessionConnectionString;
                using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    SqlDbParameters p = new SqlDbParameters();
                    p.Add("@id", id);
                    // The prefix match picks up every deeper level, not just direct children, and
                    // the second condition drops the id itself. Example: id "00001" matches
                    // "0000100002" and "000010000200003" but not "00001".
                    DataTable tb = context.QueryDataTable("SELECT typeId,fullname FROM  employee WHERE typeId LIKE @id + '%' AND typeId <> @id", p);
                    for (int i = 0; i < tb.Rows.Count; i++)
                    {
                        obj["UserID"] = tb.Rows[i]["typeId"];
                        // Each id gets a trailing comma. Two children give
                        // "0000100002,0000100003,", and no match leaves "".
                        typeid += tb.Rows[i]["typeId"].ToString() + ",";
                    }
                }
            }
            return typeid;
        }
    }
}
