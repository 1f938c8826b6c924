/*
 * Edits the express settings row. Initialize loads the first Bas_ExpressSettings row into the
 * context. Save updates the row whose ID matches the given id, or inserts a new one when none
 * matches. Any exception comes back as its message, and an empty string means success.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Common;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;

namespace TelriDor.Web.BasicConfigModules.ExpressSet
{
    public class ExpressSettings : Page {
        public override void Initialize() {
            base.Initialize();
            Context["entity"] = GetEntity();
        }

        public IHashObject GetEntity() {
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create()) {
                return conn.SelectFirstRow(@"select top 1 * from Bas_ExpressSettings");
            }
        }

        [WebMethod]
        public string Save(IHashObject obj) {
            try {
                using (var conn = IocInstance.Resolve<IDbContextFactory>().Create()) {
                    var parameters = new SqlDbParameters();
                    // Only id is checked for presence. The other values are read straight from obj
                    // with the indexer.
                    parameters.Add("@id", obj.Keys.Contains("id")?obj["id"]:"");
                    parameters.Add("@usercode", obj["usercode"]);
                    parameters.Add("@password",obj["password"]);
                    parameters.Add("@receiver", obj["receiver"]);
                    parameters.Add("@sender", obj["sender"]);
                    parameters.Add("@startnumber", obj["startnumber"]);
                    parameters.Add("@endnumber", obj["endnumber"]);
                    // The session EID is written as Reviser only when a row is inserted.
                    parameters.Add("@eid", SessionManager.EID);
                    // The update branch sets LastUpdateTime and leaves CreateDate and Reviser
                    // unchanged. The insert branch sets CreateDate and Reviser instead.
                    conn.Execute(@"if exists(select * from Bas_ExpressSettings where ID=@id)
	update Bas_ExpressSettings set Account=@usercode ,PassWord=@password,receiver=@receiver,sender=@sender
      ,startnumber=@startnumber,endnumber=@endnumber  ,LastUpdateTime=GETDATE()
else
	insert into Bas_ExpressSettings(Account,CreateDate,PassWord,Reviser,receiver,sender,startnumber,endnumber) 
    values(@usercode,GETDATE(),@password,@eid,@receiver,@sender,@startnumber,@endnumber)", parameters,conn.Transaction);
                }
                return "";
            } catch (Exception e) {
                return e.Message;
            }
        }
    }
}
