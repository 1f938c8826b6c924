/*
 * Backs the cargo location edit page and its AJAX calls. Initialize and GetCargoEntry share the
 * same navigation logic: they find the current id's row in the list page's cached pager data, then
 * ask that data source for the previous, next, first and last ids. Save stores a location through
 * the cargo application service and may push a change message. checkCargoIsUsed asks a stored
 * procedure whether a location is in use. A navigation flag holding "gobtn-disabled" marks a
 * button the view should disable.
 */
namespace TelriDor.Web.BasicConfigModules.Base.Cargo
{
    using Galbenia.Web.Ajax;
    using Galbenia.Web.Script;
    using TelriDor.DbConnection;
    using TelriDor.PushMessageSDK;
    using TelriDor.Web.BasicConfigModules.Application.Dto.Cargo;
    using TelriDor.Web.BasicConfigModules.Base.Cargo.DataSources;
    using TelriDor.Web.BasicConfigModules.Base.Cargo.PageRefrences;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core.Operator.Power;
    using TelriDor.Web.Core.Pages;
    using TelriDor.Web.FrameWorks;
    using TelriDor.Web.Models;
    using System;
    using System.Data;
    using DbType = System.Data.DbType;

    [NeedLogin]
    public class CargoEdit : CargoPage<CargoEditPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            this.Context["PermitedToModify"] = true;

            #region 控制上下页

            // All four ids start at -1, so when no list page is linked or the id is not found,
            // every flag below resolves to "gobtn-disabled".
            int preid = -1;
            int nextid = -1;
            int firstid = -1;
            int lastid = -1;

            this.Context["title"] = "";
            // A positive id means an existing location is opened, so the title gets the modify
            // suffix; zero or a negative id keeps it blank for a new entry.
            if (pageParams.Id > 0)
            {
                this.Context["title"] = "--修改";
            }

            // Navigation is computed only when the page was opened from a list page whose id names
            // a cached pager data source.
            if (!string.IsNullOrEmpty(pageParams.PageId))
            {
                CargoListPagerDataSource parient = GetPagerDataSource(pageParams.PageId) as CargoListPagerDataSource;
                // The table is rebuilt from its DefaultView, so row positions follow the view's
                // sort and filter, and neighbours are taken in that order.
                var dataSource = parient.GetQuery(false).DefaultView.ToTable();

                var cargoRows = dataSource.Select("CARGOID='" + pageParams.Id + "'");
                if (cargoRows.Length > 0)
                {
                    // The index of the matching row in the rebuilt table is the position that
                    // GetPreID and GetNextID step from.
                    var rowIndex = dataSource.Rows.IndexOf(cargoRows[0]);
                    preid = parient.GetPreID(dataSource.Rows, rowIndex);
                    nextid = parient.GetNextID(dataSource.Rows, rowIndex);
                    firstid = parient.GetFirstID(dataSource.Rows);
                    lastid = parient.GetLastID(dataSource.Rows);
                }
            }
            this.Context["precargoid"] = preid;
            this.Context["nextcargoid"] = nextid;
            this.Context["firstcargoid"] = firstid;
            this.Context["lastcargoid"] = lastid;
            // A button is enabled only when its target id is positive and the record is not
            // already at that end. For example, if the current id equals firstid, Pre and First
            // are disabled whatever GetPreID returns.
            this.Context["CanGoPre"] = (preid > 0 && pageParams.Id != firstid) ? "" : "gobtn-disabled";
            this.Context["CanGoNext"] = (nextid > 0 && pageParams.Id != lastid) ? "" : "gobtn-disabled";
            this.Context["CanGoFirst"] = (firstid > 0 && pageParams.Id != firstid) ? "" : "gobtn-disabled";
            this.Context["CanGoLast"] = (lastid > 0 && pageParams.Id != lastid) ? "" : "gobtn-disabled";
            #endregion
        }

        /// <summary>
        /// Joins stock to its SType on SID and returns the FullName for the given KID, converted
        /// with ToString.
        /// </summary>
        [WebMethod]
        public string GetStockRelatedStypeName(int id)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var dbParameters = new SqlDbParameters();

                dbParameters.Add("@KID", id);

                return db.SelectFirstRow("SELECT T1.FullName FROM Bas_SType T1 INNER JOIN Bas_Stock T2 ON T1.SID=T2.SID WHERE T2.KID=@KID", dbParameters).ToString();
            }
        }

        [WebMethod]
        public SaveCargoOutput Save(SaveCargoInput dto)
        {
            // ImportType is always overwritten with -999 before the service call, so any value
            // sent by the client is ignored.
            dto.ImportType = -999;
            var result = this.CargoAppService.SaveCargo(dto);
            // Messages go out only when isallchannel is set. An edit uses the incoming dto.Id with
            // "update". A new entry uses the id returned by SaveCargo with "add", and nothing is
            // sent if that id is not positive.
            if (UserConfigSetting.isallchannel)//全渠道发送消息，仅货位信息修改的时候非全渠道客户将不会进行消息发送
            {
                SendPostMessage sendPostMessage = new SendPostMessage();
                if (dto.Id > 0)
                {
                    sendPostMessage.QQDSendMessage(dto.Id, "whspt", "update", 0, 0, 0);
                }
                else if (result.Id > 0)
                {
                    sendPostMessage.QQDSendMessage(result.Id, "whspt", "add", 0, 0, 0);
                }
            }

            return result;
        }

       

        /// <summary>
        /// Runs Web_CheckCargoIsUsed for the given cargo id and returns its integer output; the
        /// output starts at 0.
        /// </summary>
        [WebMethod]
        public int checkCargoIsUsed(int id)
        {

            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@Cargoid", id);
                // The parameter must be declared with ParameterDirection.Output so that Get<int>
                // can read the procedure's value after Execute returns.
                parameters.Add("@CarGoUsed", 0, DbType.Int32, ParameterDirection.Output);

                db.Execute("Web_CheckCargoIsUsed", parameters, db.Transaction, commandType: CommandType.StoredProcedure);

                return parameters.Get<int>("@CarGoUsed");
            }
        }

        /// <summary>
        /// Unlike Initialize, this method always uses PageId. It throws with a refresh-and-retry
        /// message when the id is no longer in the list, for example when the row was deleted after
        /// the list was loaded.
        /// </summary>
        [WebMethod]
        public IHashObject GetCargoEntry(CargoEditPageParams pageParams)
        {
            IHashObject retValue = new HashObject();

            int preid = -1;
            int nextid = -1;
            int firstid = -1;
            int lastid = -1;

            CargoListPagerDataSource parient = GetPagerDataSource(pageParams.PageId) as CargoListPagerDataSource;
            var dataSource = parient.GetQuery(false).DefaultView.ToTable();

            var cargoRows = dataSource.Select("CARGOID='" + pageParams.Id + "'");
            if (cargoRows.Length > 0)
            {
                var rowIndex = dataSource.Rows.IndexOf(cargoRows[0]);
                preid = parient.GetPreID(dataSource.Rows, rowIndex);
                nextid = parient.GetNextID(dataSource.Rows, rowIndex);
                firstid = parient.GetFirstID(dataSource.Rows);
                lastid = parient.GetLastID(dataSource.Rows);

            }
            else
            {
                throw new Exception("该货位不存在或已被删除，请刷新后重新查询！");
            }
            // The row is flattened into a hash keyed by column name, and the navigation keys are
            // then written into the same object, so a column with one of those names is
            // overwritten.
            IHashObject temp = this.ConvertIHashObject(cargoRows[0]);
            temp["precargoid"] = preid;
            temp["nextcargoid"] = nextid;
            temp["firstcargoid"] = firstid;
            temp["lastcargoid"] = lastid;
            temp["CanGoPre"] = (preid > 0 && pageParams.Id != firstid) ? "" : "gobtn-disabled";
            temp["CanGoNext"] = (nextid > 0 && pageParams.Id != lastid) ? "" : "gobtn-disabled";
            temp["CanGoFirst"] = (firstid > 0 && pageParams.Id != firstid) ? "" : "gobtn-disabled";
            temp["CanGoLast"] = (lastid > 0 && pageParams.Id != lastid) ? "" : "gobtn-disabled";




            return temp;
        }


        /// <summary>
        /// Copies each value of the row into a HashObject keyed by its column name, and returns
        /// null for a null row. ItemArray and Table.Columns share the same column order, so index i
        /// pairs each value with its name.
        /// </summary>
        public IHashObject ConvertIHashObject(DataRow row)
        {
            if (row == null)
            {
                return null;
            }

            var data = new HashObject();

            var i = 0;
            foreach (var propValue in row.ItemArray)
            {
                var name = row.Table.Columns[i].ColumnName;

                data.Add(name, propValue);
                i++;
            }
            return data;
        }

    }
}
