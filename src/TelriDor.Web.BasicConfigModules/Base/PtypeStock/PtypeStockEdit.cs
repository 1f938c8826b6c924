/*
 * Drives the add and edit page for product stock types and its record navigation. Initialize picks
 * the permission flag and title by pageParams.Type. It loads the record from the database, or a
 * blank one with type 0. It then takes button states from the list cached under PageId, using the
 * PtypeStockDataProvider id helpers. GetEntry repeats the navigation work for ajax moves but
 * returns the cached row itself. IsUsedByPtype checks whether products reference a type. Save
 * updates or inserts a row depending on the id and skips the write when the user code is taken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Galbenia.Web.Script;
using JalviTec.ORM;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeStock
{
    public class PtypeStockEdit : ParamsPagerController<PtypeStockParam>
    {
        public override void Initialize()
        {

            // Type 1 is the add mode and gets the add limit with no title suffix; any other type
            // gets the modify limit and a title.
            if (pageParams.Type == 1)
            {
                Context["isModify"] = LimitSetting.LIMIT_PTYPESTOCKTYPE_ADD;
            }
            else
            {
                Context["isModify"] = LimitSetting.LIMIT_PTYPESTOCKTYPE_MODIFY;
                Context["title"] = "--修改";
            }
            base.Initialize();
            Context["finance"] = UserConfigSetting.Finance;

            int preid, nextid;
            preid = -1;
            nextid = -1;
            int firstid = -1, lastid = -1;
            // Without a PageId all four ids stay -1, so every navigation button is disabled.
            if (!string.IsNullOrEmpty(pageParams.PageId))
            {
                PtypeStockDataProvider currencyDataProvider = GetPagerDataSource(pageParams.PageId) as PtypeStockDataProvider;
                var query = currencyDataProvider.GetQuery();
                // DataView.ToTable copies the rows in the view's current order and filter, so
                // neighbours follow the order the list shows.
                var dt = query.DefaultView.ToTable();
                DataRow[] rows = dt.Select("id='" + pageParams.Id + "'");
                // An id missing from the cached list leaves all ids at -1 here; GetEntry throws in
                // the same case.
                if (rows.Length > 0)
                {
                    int nowindex = dt.Rows.IndexOf(rows[0]);
                    preid = currencyDataProvider.GetPreID(dt.Rows, nowindex);
                    nextid = currencyDataProvider.GetNextID(dt.Rows, nowindex);
                    firstid = currencyDataProvider.GetFirstID(dt.Rows);
                    lastid = currencyDataProvider.GetLastID(dt.Rows);
                }
            }

            // The cast gives both branches of the conditional the same type.
            Context["data"] = pageParams.Type != 1 ? GetObject(pageParams.Id) : new HashObject(new Dictionary<string, object> { { "type", 0 } }) as IHashObject;
        
            Context["preid"] = preid;

            Context["nextid"] = nextid;
            Context["firstid"] = firstid;
            Context["lastid"] = lastid;
            // An empty class enables a button and gobtn-disabled disables it. For list ids [3, 7,
            // 9] with current id 7, preid is 3, nextid is 9, first is 3 and last is 9, so all four
            // are enabled; with current id 3, preid is -1 and id equals firstid, so Previous and
            // First are disabled.
            Context["CanGoPre"] = (preid > 0 && pageParams.Id != firstid) ? "" : "gobtn-disabled";
            Context["CanGoNext"] = (nextid > 0 && pageParams.Id != lastid) ? "" : "gobtn-disabled";
            Context["CanGoFirst"] = (firstid > 0 && pageParams.Id != firstid) ? "" : "gobtn-disabled";
            Context["CanGoLast"] = (lastid > 0 && pageParams.Id != lastid) ? "" : "gobtn-disabled";
            Context["accountlimit"] = LimitSetting.LIMIT_ALLOWACCOUNT_VIEW;
        }

        /// <summary>
        /// Reads one stock type by id with its three account names; field names are lowered, so the
        /// page reads lowercase keys.
        /// </summary>
        public IHashObject GetObject(int id)
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var sql = @"select pst.*,gain.FullName as gainitemname,cost.FullName as costitemname,account.FullName as accountitemname from Bas_ptypestocktype pst 
left join Ac_Bas_Account gain on pst.gainitemid=gain.Id left join Ac_Bas_Account cost on pst.costitemid=cost.Id left join Ac_Bas_Account account on pst.accountitemid=account.Id where pst.id=@id";

                var p = new SqlDbParameters();

                p.Add("@id", id);
                return context.SelectFirstRow(sql, p, fieldNameToLower: true);
            }
        }

        [WebMethod]
        public IHashObject GetEntry(string pageid, int id)
        {
            IHashObject obj = new HashObject();
            int preid, nextid;
            preid = -1;
            nextid = -1;
            int firstid = -1, lastid = -1;
            if (!string.IsNullOrEmpty(pageid))
            {
                PtypeStockDataProvider currencyDataProvider = GetPagerDataSource(pageid) as PtypeStockDataProvider;
                var query = currencyDataProvider.GetQuery();
                var dt = query.DefaultView.ToTable();
                DataRow[] rows = dt.Select("id='" + id + "'");
                if (rows.Length > 0)
                {
                    int nowindex = dt.Rows.IndexOf(rows[0]);
                    preid = currencyDataProvider.GetPreID(dt.Rows, nowindex);
                    nextid = currencyDataProvider.GetNextID(dt.Rows, nowindex);
                    firstid = currencyDataProvider.GetFirstID(dt.Rows);
                    lastid = currencyDataProvider.GetLastID(dt.Rows);
                }
                else
                {
                    throw new Exception("该商品存货类型不存在或已被删除，请刷新后重新查询！");
                }
                // rows[0] exists here, because the empty case threw above.
                obj = ConvertIHashObject(rows[0]);
            }
            obj["preid"] = preid;
            obj["nextid"] = nextid;
            obj["firstid"] = firstid;
            obj["lastid"] = lastid;
            obj["CanGoPre"] = (preid > 0 && id != firstid) ? "" : "gobtn-disabled";
            obj["CanGoNext"] = (nextid > 0 && id != lastid) ? "" : "gobtn-disabled";
            obj["CanGoFirst"] = (firstid > 0 && id != firstid) ? "" : "gobtn-disabled";
            obj["CanGoLast"] = (lastid > 0 && id != lastid) ? "" : "gobtn-disabled";
            return obj;
        }
        /// <summary>
        /// Pairs ItemArray values with the table's columns by position, so keys keep the cached
        /// table's column names; a null row gives null.
        /// </summary>
        public IHashObject ConvertIHashObject(DataRow row)
        {
            if (row == null)
            {
                return null;
            }
            var hashObject = new HashObject();
            int index = 0;
            foreach (var item in row.ItemArray)
            {
                var keyName = row.Table.Columns[index].ColumnName;
                hashObject.Add(keyName, item);
                index++;
            }
            return hashObject;
        }

        /// <summary>
        /// 判断该商品存货类型是否被商品列表使用
        /// </summary>
        /// <param name="id">商品存货类型id</param>
        /// <returns></returns>
        [WebMethod]
        public bool IsUsedByPtype(int id) {
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var sql = @"select * from Bas_ptypestocktype pst inner join Bas_PType p on pst.id=p.stocktypeid where pst.id=@id";
                var p = new SqlDbParameters();
                p.Add("@id", id);
              
                var rows = context.Select(sql, p);
               
                return rows.Count() > 0;
            }
        
        }

        [WebMethod]
        public int Save(HashObject obj)
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {             
                var p = new SqlDbParameters();
                p.Add("@usercode", obj.GetValue<string>("usercode", ""));
                p.Add("@fullname", obj.GetValue<string>("fullname", ""));
                p.Add("@pycode", obj.GetValue<string>("pycode",""));
                p.Add("@type", obj.GetValue<int>("type",0));
                p.Add("@comment", obj.GetValue<string>("comment", ""));
                p.Add("@gainitemid", obj.GetValue<int>("gainitemid", 0));
                p.Add("@costitemid", obj.GetValue<int>("costitemid", 0));
                p.Add("@accountitemid", obj.GetValue<int>("accountitemid", 0));
                var sql = "";
                if (obj.GetValue<int>("id", 0) != 0)
                {
                    p.Add("@id", obj.GetValue<int>("id", 0));
                    // The duplicate check leaves out the row's own id, so saving without changing
                    // the user code still updates.
                    sql = @"if not exists(select * from Bas_ptypestocktype where usercode=@usercode and id !=@id) update Bas_ptypestocktype set UserCode=@usercode,FullName=@fullname,PyCode=@pycode,type=@type,gainitemid=@gainitemid,comment=@comment,costitemid=@costitemid,
                            accountitemid=@accountitemid where id=@id";
                }
                else
                {
                    // The insert gives no id and uses INSERT ... SELECT under the same user code
                    // guard.
                    sql = @"if not exists(select * from Bas_ptypestocktype where usercode=@usercode) insert into Bas_ptypestocktype(UserCode,FullName,PyCode,type,gainitemid,costitemid,accountitemid,comment)
                        select @usercode,@fullname,@pycode,@type,@gainitemid,@costitemid,@accountitemid,@comment";
                }
                return context.Execute(sql, p);
            }
        }
    }
}
