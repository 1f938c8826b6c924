/*
 * Serves the equipment edit page. Initialize fills the page Context with the equipment record or
 * an empty one, the custom controls and the first, previous, next and last navigation ids. The web
 * methods let the client save, read user-defined fields and code values, and step to another
 * record. Initialize and GetEquipmentEntry find neighbours the same way: they take the pager data
 * provider registered under PageId, find the row with the current EquipmentId, and ask the
 * provider for the ids around that row's index. An id left at -1 gives its button the
 * "gobtn-disabled" class.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Manufacture.Core.Domain.Base.Equipment;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.CustomDesign;
using TelriDor.Web.FrameWorks;
using System.Reflection;
using System.Data;

namespace TelriDor.Web.Manufacture.Base.Equipment
{
    public class EquipmentEdit : ParamsPagerController<EquipmentPageParam>
    {
        public IEquipmentService Service { get; }

        public EquipmentEdit()
        {
            // The service is resolved once per controller instance and used by Initialize and by
            // every web method that talks to the equipment store.
            Service = Resolve<IEquipmentService>();
        }

        public override void Initialize()
        {
            base.Initialize();
            // Types 2, 3, 5 and 6 load the stored equipment, so EquipmentId must have a value for
            // them or .Value throws. Every other type starts from an empty HashObject.
            var source = pageParams.Type == 2 || pageParams.Type == 3 || pageParams.Type == 5 || pageParams.Type == 6 ? (HashObject)Service.GetEquipmentItem(pageParams.EquipmentId.Value) : new HashObject();
            // Types 1, 4 and 6 copy the parent id from the page params into the record, so type 6
            // both loads an existing item and overrides its parid.
            if (pageParams.Type == 6||pageParams.Type ==4||pageParams.Type==1) source["parid"] = pageParams.ParID;
            Context["CustomItems"] = CustomDesignHelper.GetCustomControls("525");

            Context["Source"] = source;
            Context["type"] = pageParams.Type;
            Context["parid"] = pageParams.ParID;
            Context["isPrint"] = true; 
            Context["isExport"] = true;
            Context["title"] = "";
            // Only types 3 and 5 get a title suffix; all other types keep the empty title set just
            // above.
            if (pageParams.Type == 3 || pageParams.Type == 5) Context["title"] = "--修改";

            // -1 marks "no neighbour" and is kept when the page was not opened from a pager or the
            // record is not in its result set.
            int preweid = -1, nextweid = -1, firstweid = -1, lastweid = -1;


            if (!string.IsNullOrEmpty(pageParams.PageId))
            {
                var dataSource = GetPagerDataSource(pageParams.PageId) as EquipmentDataProvider;
                // DefaultView.ToTable copies the rows in the view's current order, so row indices
                // here follow the order of the view rather than the raw table.
                var dataTable = dataSource.GetQuery().DefaultView.ToTable();

                // If several rows match, only the first one is used as the current position.
                var rowArr = dataTable.Select("EquipmentId='" + pageParams.EquipmentId + "'");

                if (rowArr.Length > 0)
                {
                    var rowIndex = dataTable.Rows.IndexOf(rowArr[0]);
                    preweid = dataSource.GetPreID(dataTable.Rows, rowIndex);
                    nextweid = dataSource.GetNextID(dataTable.Rows, rowIndex);
                    firstweid = dataSource.GetFirstID(dataTable.Rows);
                    lastweid = dataSource.GetLastID(dataTable.Rows);
                }
            }

            Context["preweid"] = preweid;
            Context["nextweid"] = nextweid;
            Context["firstweid"] = firstweid;
            Context["lastweid"] = lastweid;

            // Each button is enabled (empty class) only when its target id is positive and differs
            // from the current record. For example, with first id 10 and current id 10, both Pre
            // and First are disabled even if preweid is positive.
            Context["CanGoPre"] = (preweid > 0 && pageParams.EquipmentId != firstweid) ? "" : "gobtn-disabled";
            Context["CanGoNext"] = (nextweid > 0 && pageParams.EquipmentId != lastweid) ? "" : "gobtn-disabled";
            Context["CanGoFirst"] = (firstweid > 0 && pageParams.EquipmentId != firstweid) ? "" : "gobtn-disabled";
            Context["CanGoLast"] = (lastweid > 0 && pageParams.EquipmentId != lastweid) ? "" : "gobtn-disabled";
        }

        [WebMethod]
        public IHashObject GetEquipmentUserDefine(int equpimentid)
        {
            return Service.GetEquipmentUserDefine(equpimentid);
        }

        [WebMethod]
        public DataTable GetCodeValue(int codeTypeID)
        {
            // A database context is created for this call only and disposed when the query
            // returns.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters paramList = new SqlDbParameters();
                paramList.Add("@codeTypeID", codeTypeID);
                // Returns only the values of this code type that are not deleted, ordered by
                // ShowOrder, with the type id bound as a SQL parameter.
                return db.QueryDataTable("select CodeValueID,CodeTypeID,CodeValue from Bas_CodeValue where CodeTypeID=@codeTypeID and Deleted=0 order by ShowOrder", paramList);
            }
        }

        [WebMethod]
        public string Save(EquipmentDto dto)
        {
            return Service.EditEquipment(dto);           
        }

        [WebMethod]
        public HashObject GetEquipmentEntry(EquipmentPageParam pageParams)
        {
            // Unlike Initialize, this method always needs PageId and EquipmentId, and it fails
            // instead of falling back to -1 when the record is not in the pager.
            var itemData = Service.GetEquipmentItem(pageParams.EquipmentId.Value) as HashObject;
            int preweid = -1, nextweid = -1, firstweid = -1, lastweid = -1;
            // The request's params are registered as the page params before the pager data source
            // is read.
            this.SetPageParams(ObjectToMap(pageParams));
            var dataSource = GetPagerDataSource(pageParams.PageId) as EquipmentDataProvider;
            var dataTable = dataSource.GetQuery().DefaultView.ToTable();
            var rowArr = dataTable.Select("EquipmentId='" + pageParams.EquipmentId + "'");
            if (rowArr.Length > 0)
            {
                var rowIndex = dataTable.Rows.IndexOf(rowArr[0]);
                preweid = dataSource.GetPreID(dataTable.Rows, rowIndex);
                nextweid = dataSource.GetNextID(dataTable.Rows, rowIndex);
                firstweid = dataSource.GetFirstID(dataTable.Rows);
                lastweid = dataSource.GetLastID(dataTable.Rows);
            }
            else
            {
                // The record is no longer in the pager result set, so a fixed message is raised to
                // the client.
                throw new Exception("该设备不存在或已被删除，请刷新后重试！"); 
            }
            itemData["preweid"] = preweid;
            itemData["nextweid"] = nextweid;
            itemData["firstweid"] = firstweid;
            itemData["lastweid"] = lastweid;

            itemData["CanGoPre"] = (preweid > 0 && pageParams.EquipmentId != firstweid) ? "" : "gobtn-disabled";
            itemData["CanGoNext"] = (nextweid > 0 && pageParams.EquipmentId != lastweid) ? "" : "gobtn-disabled";
            itemData["CanGoFirst"] = (firstweid > 0 && pageParams.EquipmentId != firstweid) ? "" : "gobtn-disabled";
            itemData["CanGoLast"] = (lastweid > 0 && pageParams.EquipmentId != lastweid) ? "" : "gobtn-disabled";
            // The returned item carries the same navigation keys and button classes that
            // Initialize puts into Context, so the client can refresh the page in place.
            return itemData;
        }

        /// <summary>
        /// 对象转map
        /// </summary>
        public static IDictionary<string, object> ObjectToMap(Object obj)
        {
            // Builds a name-to-value map from the public instance properties that have a public
            // getter; properties whose value is null are left out of the map entirely.
            var map = new Dictionary<string, object>();
            var getProps = obj.GetType().GetProperties(BindingFlags.Instance
              | BindingFlags.Public);
            foreach (var prop in getProps)
            {
                var getMethod = prop.GetGetMethod();
                if (getMethod != null && getMethod.IsPublic)
                {
                    var propValue = getMethod.Invoke(obj, new object[] { });
                    if (propValue != null)
                    {
                        map.Add(prop.Name, getMethod.Invoke(obj, new object[] { }));
                    }
                }
            }
            return map;
        }
    }

}
