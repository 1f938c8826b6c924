/*
 * Reads, upserts and deletes the local licence rows in FMD_RENSATRASysadmin through a DbHelper
 * that the caller supplies. Every method first registers its parameters on that helper and then
 * runs one SQL statement, so the parameters must be bound before the call that executes. Reads and
 * writes pick rows by company, while deletes pick them by dog number.
 */
using Galbenia.Web.Script;
using GartaDor.SDK.Entitys;

namespace GartaDor.SDK.Domain
{
    /// <summary>
    /// 主数据库中本地授权记录 FMD_RENSATRASysadmin 的读写
    /// </summary>
    internal class FMD_RENSATRASysadminOper
    {
        internal static IHashObject GetLocalDogInfo(DbHelper db, long companyID)
        {
            // Only the newest row counts: when one company has several rows, ORDER BY ID DESC with
            // TOP 1 picks the one with the highest ID.
            db.AddParameter("@companyID", companyID);
            return db.SelectFirstRow("SELECT TOP 1 * FROM FMD_RENSATRASysadmin WHERE companyid=@companyID ORDER BY ID DESC");
        }

        /// <summary>
        /// 写入（或按公司更新）本地授权记录
        /// </summary>
        internal static void WriteRensatraSysAdmin(DbHelper db, FMD_RENSATRASysadmin_Model model)
        {
            db.AddParameter("@CompanyID", model.CompanyID);
            // Null strings are stored as empty text rather than NULL, so a row read back gives ""
            // for them either way.
            db.AddParameter("@ProductTag", model.ProductTag ?? "");
            db.AddParameter("@DogNumber", model.DogNumber ?? "");
            db.AddParameter("@EncryRegisterCode", model.EncryRegisterCode ?? "");
            db.AddParameter("@Token", model.Token ?? "");
            db.AddParameter("@Aes", model.Aes ?? "");
            db.AddParameter("@Content", model.Content ?? "");
            db.AddParameter("@Sign", model.Sign ?? "");
            db.AddParameter("@Body", model.Body ?? "");
            db.AddParameter("@LicenseType", model.LicenseType);
            db.AddParameter("@ApiVersion", model.ApiVersion ?? "");
            db.AddParameter("@ClientVersion", model.ClientVersion ?? "");
            db.AddParameter("@IsTryOut", model.IsTryOut);
            db.AddParameter("@IsOffline", model.IsOffline);
            db.AddParameter("@CreateTime", model.CreateUtcTime);
            // Upsert by company: when any row exists for CompanyID, every such row is overwritten;
            // otherwise one new row is inserted. CreateTime takes the model's UTC time exactly as
            // given.
            db.ExecuteNonQuerySQL(@"IF EXISTS(SELECT 1 FROM FMD_RENSATRASysadmin WHERE companyid=@CompanyID)
 UPDATE FMD_RENSATRASysadmin SET ProductTag=@ProductTag,DogNumber=@DogNumber,EncryRegisterCode=@EncryRegisterCode,Token=@Token,Aes=@Aes,Content=@Content,Sign=@Sign,body=@Body,LicenseType=@LicenseType,ApiVersion=@ApiVersion,ClientVersion=@ClientVersion,IsTryOut=@IsTryOut,IsOffline=@IsOffline,CreateTime=@CreateTime WHERE companyid=@CompanyID
ELSE
 INSERT INTO FMD_RENSATRASysadmin (CompanyID,ProductTag,DogNumber,EncryRegisterCode,Token,Aes,Content,Sign,body,LicenseType,ApiVersion,ClientVersion,IsTryOut,IsOffline,CreateTime) VALUES (@CompanyID,@ProductTag,@DogNumber,@EncryRegisterCode,@Token,@Aes,@Content,@Sign,@Body,@LicenseType,@ApiVersion,@ClientVersion,@IsTryOut,@IsOffline,@CreateTime)");
        }

        internal static void ClearRensatraSysAdmin(DbHelper db, string dogNumber)
        {
            // A null number becomes empty text, so it deletes the rows whose DogNumber is empty.
            db.AddParameter("@DogNumber", dogNumber ?? "");
            db.ExecuteNonQuerySQL("DELETE FROM FMD_RENSATRASysadmin WHERE DogNumber=@DogNumber");
        }
    }
}
