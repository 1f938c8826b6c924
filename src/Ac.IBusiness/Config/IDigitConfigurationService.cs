/*
 * Contract that returns the full list of digit configuration entries.
 */
using Ac.Model.System;
using Models;
using System.Collections.Generic;

namespace Ac.IBusiness.Config
{
    public interface IDigitConfigurationService
    {
        List<Ac_Digit_Configuration_Dto> Getlist();
    }
}
