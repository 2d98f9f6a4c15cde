/*
 * Runs the device authorization flow against an OpenID Connect server's realm endpoints, using
 * RestSharp. GetAuthorizationCode obtains a device code and a verification address. The caller
 * then polls GetTokenContainerForDevice with that device_code until it returns a token container.
 * RefreshDeviceToken, GetDetailsToken and Logout act on the tokens that come back. Every call
 * shares one RestClient bound to config.host and posts form-encoded fields, adding client_id and
 * secret from the same config, except the permissions exchange, which authenticates with the
 * bearer token. Depending on the method, failures surface either as exceptions or as null results.
 */
using RestSharp;
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace KeycloakCsharpAuthLib
{
    [Obsolete]
    public class FentavioAuthServiceBouncyCastle : IFentavioAuthService
    {
        /// <summary>
        /// Realm, client_id and secret are read from here on every request, but host is read only
        /// in the constructor, so changing it later does not move the shared client.
        /// </summary>
        private IConfig _config;
        private RestClient client;
        public FentavioAuthServiceBouncyCastle(IConfig config)
        {
            _config = config;
            client = new RestClient(_config.host);
        }
        /// <summary>
        /// Reachability is judged by ICMP ping of the host, so a server that blocks ping reads as
        /// offline even when HTTP works.
        /// </summary>
        public bool LicenceServerConnectionCheck()
        {
            RestRequest request = new RestRequest(_config.host);
            // Only the host name of the configured address is pinged; scheme, port and path are
            // dropped, so the result says nothing about the HTTP port.
            var uri = new Uri(_config.host);
            return PingHost(uri.Host);
        }

        /// <summary>
        /// Every failure ends as a new Exception whose message carries the same prefix: a non-200
        /// status, a null body or a transport error. The original exception is only printed and is
        /// not attached as the inner exception.
        /// </summary>
        public async Task<FentavioDeviceAuthObject> GetAuthorizationCode(CancellationToken cToken)
        {
            RestRequest req = new RestRequest("/auth/realms/" + _config.realm + "/protocol/openid-connect/auth/device", Method.POST);
            req.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            req.AddParameter("client_id", _config.client_id, ParameterType.GetOrPost);
            req.AddParameter("client_secret", _config.secret, ParameterType.GetOrPost);

            try
            {
                var res = await client.ExecuteAsync(req, cToken);
                if (res.StatusCode == HttpStatusCode.OK)
                {
                    string content = res.Content;
                    FentavioDeviceAuthObject authObject = JsonConvert.DeserializeObject<FentavioDeviceAuthObject>(content);
                    // Json.NET returns null for empty content, so an empty 200 body ends up here
                    // rather than as an empty object.
                    if (authObject == null)
                    {
                        throw new Exception("Not Able to recieve authorization Url. Due to Server unaccessibility or Cofig mistake.");
                    }
                    authObject.setExpire();
                    return authObject;
                }
                // Status 0 means no response came back, so the transport error is rethrown and
                // then wrapped below.
                if (res.StatusCode == 0)
                {
                    throw res.ErrorException; 
                }
                throw new Exception(String.Format("Not Able to get verification url from remote server. Server status code: {0}", res.StatusCode));
            }
            catch (Exception ex)
            {
                  Console.WriteLine(ex.Message);  
                  if (ex.InnerException != null) Console.WriteLine(ex.InnerException.Message);

                throw new Exception("Not Able to get verification url from remote server. " + ex.Message);
            }

        }

        /// <summary>
        /// Meant to be called repeatedly after GetAuthorizationCode. A transport failure shows as
        /// status 0 and ends in the unexpected-status exception, reporting code 0.
        /// </summary>
        public async Task<FentavioTokenContainer> GetTokenContainerForDevice(string device_code, CancellationToken cToken = default(CancellationToken))
        {
            RestRequest req = new RestRequest("/auth/realms/" + _config.realm + "/protocol/openid-connect/token", Method.POST);
            req.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            req.AddParameter("device_code", device_code, ParameterType.GetOrPost);
            // The standard device-code grant; device_code must be the value returned by
            // GetAuthorizationCode.
            req.AddParameter("grant_type", "urn:ietf:params:oauth:grant-type:device_code", ParameterType.GetOrPost);
            req.AddParameter("client_id", _config.client_id, ParameterType.GetOrPost);
            req.AddParameter("client_secret", _config.secret, ParameterType.GetOrPost);

            try
            {
                var res = await client.ExecuteAsync(req,cToken);
                if (res.StatusCode == HttpStatusCode.OK)
                {
                    string content = res.Content;
                    FentavioTokenContainer result = JsonConvert.DeserializeObject<FentavioTokenContainer>(content);
                    return result;
                }
                // A 400 is read as "not approved yet" or an invalid code, and is returned as null
                // so the caller keeps polling.
                if (res.StatusCode == HttpStatusCode.BadRequest)
                {
                  return null;
                }
                throw new Exception(String.Format("Server return unexpected status code: {0}", res.StatusCode));
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        public async Task<FentavioTokenContainer> RefreshDeviceToken(string refresh_token, CancellationToken cToken = default(CancellationToken))
        {
            // A null or empty refresh token returns null without any request, so the caller cannot
            // tell it apart from a refused token.
            if (refresh_token == null || refresh_token == "")
            {
                return null;
            }
            RestRequest req = new RestRequest("/auth/realms/" + _config.realm + "/protocol/openid-connect/token", Method.POST);
            req.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            req.AddParameter("refresh_token", refresh_token, ParameterType.GetOrPost);
            req.AddParameter("grant_type", "refresh_token", ParameterType.GetOrPost);
            req.AddParameter("client_id", _config.client_id, ParameterType.GetOrPost);
            req.AddParameter("client_secret", _config.secret, ParameterType.GetOrPost);
            try
            {
               // A transport failure arrives as status 0, as GetAuthorizationCode treats it, and
               // so reaches the final return null instead of throwing here.
               var res = await client.ExecuteAsync(req, cToken);
                if (res.StatusCode == HttpStatusCode.OK)
                {
                    string content = res.Content;
                    FentavioTokenContainer result = JsonConvert.DeserializeObject<FentavioTokenContainer>(content);
                    return result;
                }
                // A 400 means the refresh token was refused and returns null; other non-OK codes
                // fall through and also return null.
                if (res.StatusCode == HttpStatusCode.BadRequest)
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return null;
        }

        /// <summary>
        /// Exchanges the access token for one that carries the user's permissions (the realm's
        /// UMA ticket grant for this client).
        /// </summary>
        public async Task<FentavioTokenContainer> GetDetailsToken(string access_token)
        {
            // Unlike the token calls, this takes no cancellation token. Status 0 rethrows
            // RestSharp's stored transport exception unchanged; other non-200 codes become an
            // Exception carrying the code.
            RestRequest req = new RestRequest("/auth/realms/" + _config.realm + "/protocol/openid-connect/token", Method.POST);
            req.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            // Authenticates with the caller's access token instead of the client secret; audience
            // names this client as the one whose permissions are requested.
            req.AddHeader("Authorization", "Bearer " + access_token);
            req.AddParameter("grant_type", "urn:ietf:params:oauth:grant-type:uma-ticket", ParameterType.GetOrPost);
            req.AddParameter("audience", _config.client_id, ParameterType.GetOrPost);
            var res = await client.ExecuteAsync(req);
            if (res.StatusCode == HttpStatusCode.OK)
            {
                return JsonConvert.DeserializeObject<FentavioTokenContainer>(res.Content);
            }
            if (res.StatusCode == 0) throw res.ErrorException;
            throw new Exception(String.Format("Not Able to get token details. Server status code: {0}", res.StatusCode));
        }

        /// <summary>
        /// Ends the user's session on the server for this refresh token.
        /// </summary>
        public async Task Logout(string refresh_token)
        {
            // Only a missing response throws; any HTTP status, error codes included, is ignored,
            // so a rejected logout still completes normally.
            RestRequest req = new RestRequest("/auth/realms/" + _config.realm + "/protocol/openid-connect/logout", Method.POST);
            req.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            req.AddParameter("refresh_token", refresh_token, ParameterType.GetOrPost);
            req.AddParameter("client_id", _config.client_id, ParameterType.GetOrPost);
            req.AddParameter("client_secret", _config.secret, ParameterType.GetOrPost);
            var res = await client.ExecuteAsync(req);
            if (res.StatusCode == 0) throw res.ErrorException;
        }

        /// <summary>
        /// Sends a synchronous ping that blocks the calling thread until a reply or a timeout. Only
        /// PingException becomes false; other exceptions reach the caller, and the Ping is disposed
        /// on every path.
        /// </summary>
        private bool PingHost(string nameOrAddress)
        {
            bool pingable = false;
            Ping pinger = null;

            try
            {
                pinger = new Ping();
                PingReply reply = pinger.Send(nameOrAddress);
                // Any status other than Success, such as a timeout, counts as unreachable.
                pingable = reply.Status == IPStatus.Success;
            }
            catch (PingException)
            {
                // Discard PingExceptions and return false;
            }
            finally
            {
                if (pinger != null)
                {
                    pinger.Dispose();
                }
            }

            return pingable;
        }
    }
}
