/*
 * Declares an empty class with no members, state or behaviour.
 */
using TelriDor.Web.CommonModules;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System.Net.Http;
using System.Net.Http.Headers;

namespace TelriDor.Web.CommonModules.Ai.AIService;

public class AIOcrService
{
    
}
