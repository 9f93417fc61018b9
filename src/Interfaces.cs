using System.Collections.Generic;

namespace Albenor.Common.Interfaces
{
    /// <summary>
    /// Admin service of the V6 server, reached over .NET Remoting at "AdminService.rem".
    /// "GetClientUpdateInfo" answers a DataSet whose first table has Key/Value rows.
    /// </summary>
    public interface IAdminService
    {
        object Execute(string methodName, params object[] args);
    }

    /// <summary>
    /// Application service of the V6 server, reached over .NET Remoting at
    /// "ApplicationService.rem".
    /// </summary>
    public interface IApplicationService
    {
        string GetClientUpdateUriAsString();

        List<string> GetAlternativeUpdateUriList();
    }
}
