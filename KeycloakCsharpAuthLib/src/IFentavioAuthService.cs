/*
 * Contract of the auth service: start device authorization, poll for and refresh tokens, exchange
 * for a permissions token, log out, and check server reachability. Poll and refresh accept
 * cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace KeycloakCsharpAuthLib
{
    public interface IFentavioAuthService
    {
        Task<FentavioDeviceAuthObject> GetAuthorizationCode(CancellationToken cToken);
        Task<FentavioTokenContainer> GetTokenContainerForDevice(string device_code, CancellationToken cToken = default(CancellationToken));
        Task<FentavioTokenContainer> RefreshDeviceToken(string refresh_token, CancellationToken cToken = default(CancellationToken));
        Task<FentavioTokenContainer> GetDetailsToken(string access_token);
        bool LicenceServerConnectionCheck();
        Task Logout(string refresh_token);
    }
}
