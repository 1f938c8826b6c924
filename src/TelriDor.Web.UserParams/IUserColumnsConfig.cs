/*
 * Contract for saving a batch of user column settings and for loading them back as a list of
 * column properties.
 */
using System.Collections.Generic;
namespace TelriDor.Web.UserParams
{
    public interface IUserColumnsConfig
    {


        bool SaveData(List<UserColumnsConfigDto> dto);


        List<Columns_Property> LoadData(UserColumnsConfig_LoadDataDto dto);


    }
}
