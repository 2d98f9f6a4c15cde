/*
 * Drives a device-code sign-in against a license server and keeps the resulting tokens alive. A
 * single shared controller gets a config and a service once. AuthorizationCheck then loops through
 * four steps: accept a held valid access token, refresh through the refresh token, request a new
 * device code and open its page, and poll for the token the server issues for that code.
 * UpdateTokenContainer accepts or drops each fetched container. On acceptance it arms a timer for
 * the token lifetime, raises Success and writes the refresh token to a file that Initialize reads
 * back on the next start. When the timer elapses, the whole check runs again, and outcomes reach
 * callers through AuthorizationEvent as well as return values.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Newtonsoft.Json;

namespace KeycloakCsharpAuthLib
{
    public class FentavioAuthController
    {
        /// <summary>
        /// Backing field for GetInstance, which uses the parameterless constructor, so SetConfig
        /// and SetService must run before any check.
        /// </summary>
        private static FentavioAuthController instance;
        private IFentavioAuthService _service;
        /// <summary>
        /// Current tokens, null when none are held. Set by UpdateTokenContainer, by SetRefreshToken
        /// (refresh token only) and by TryToRefreshTokenOrNullIfFail.
        /// </summary>
        private FentavioTokenContainer tokenContainer;
        /// <summary>
        /// Device code from the latest GetAuthorizationCode call; reset to null whenever
        /// UpdateTokenContainer rejects a container.
        /// </summary>
        private FentavioDeviceAuthObject deviceAuthObject;
        private IConfig _config;
        /// <summary>
        /// Armed by UpdateTokenContainer for the access token lifetime; when it elapses,
        /// OnTimedEvent runs AuthorizationCheck again.
        /// </summary>
        private System.Timers.Timer tokenExpireTimer;
        /// <summary>
        /// Last known state: returned by a check that a newer check superseded, and written along
        /// the device-code path, by IsLicenseServerOnline and by Initialize.
        /// </summary>
        private FentavioLicenseStatusEnum licenseState;
        public event EventHandler<onAuthorizationEventArgs> AuthorizationEvent;
        /// <summary>
        /// Default until SetCancellationToken runs; shared by every check, service call and delay,
        /// and once cancelled, the next round of a live check returns AccessDeclined.
        /// </summary>
        private CancellationToken cancelToken;


        /// <summary>
        /// Stops the timer so it cannot fire again while the check runs; a check that accepts a new
        /// container through UpdateTokenContainer re-arms it. Being async void, it turns any
        /// failure into a LicenseServerUnavailable event instead of throwing.
        /// </summary>
        private async void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            tokenExpireTimer.Stop();
            try
            {
                await AuthorizationCheck();
            }
            catch (Exception)
            {
                Invoke(new onAuthorizationEventArgs() { status = FentavioLicenseStatusEnum.LicenseServerUnavailable, payload = null });
            }
         
        }

        /// <summary>
        /// Raises AuthorizationEvent synchronously on the calling thread; the local copy keeps a
        /// handler removed concurrently from turning into a null call.
        /// </summary>
        protected virtual void Invoke(onAuthorizationEventArgs e)
        { 
            EventHandler<onAuthorizationEventArgs> handler = AuthorizationEvent;
            if (handler != null)
            {
                handler(this, e);
            }
        }


        /// <summary>
        /// Incremented by each AuthorizationCheck call to number its LicTask.
        /// </summary>
        private int taskId = 0;

        /// <summary>
        /// Checks still running. A new check sets status to false on every earlier entry, and each
        /// return path and the device-code failure path remove their own entry.
        /// </summary>
        private System.Collections.Generic.List<LicTask> _licTasks = new System.Collections.Generic.List<LicTask>();


        /// <summary>
        /// Leaves config and service null, so AuthorizationCheck and Initialize throw until both
        /// setters run; licenseState is not set here.
        /// </summary>
        private FentavioAuthController()
        {
            _config = null;
            _service = null;
            tokenExpireTimer = new System.Timers.Timer();
            tokenExpireTimer.Elapsed += OnTimedEvent;
           
        }

        /// <summary>
        /// Takes both dependencies at once and starts in UserWebPageAuthorizationRequired.
        /// </summary>
        private FentavioAuthController( IConfig config, IFentavioAuthService service)
        {
            _config = config;
            _service = service;
            licenseState = FentavioLicenseStatusEnum.UserWebPageAuthorizationRequired;
            tokenExpireTimer = new System.Timers.Timer();
            tokenExpireTimer.Elapsed += OnTimedEvent;

        }

        /// <summary>
        /// Returns this so the setters can be chained after GetInstance.
        /// </summary>
        public FentavioAuthController SetCancellationToken(CancellationToken cancellationToken)
        {
            cancelToken = cancellationToken;
            return this;
        }

        /// <summary>
        /// Builds a container that holds only the refresh token and ignores null, expired or
        /// unreadable tokens. With no access token, IsTokenContainerReadyAndValid is false, so the
        /// next check tries a refresh.
        /// </summary>
        public FentavioAuthController SetRefreshToken(string refreshToken)
        {
            if (refreshToken == null) return this;
            var container = new FentavioTokenContainer();
            container.refresh_token = refreshToken;
            if (container.IsRefreshTokenExpired()) return this;
            tokenContainer = container;
            return this;
        }

        /// <summary>
        /// Singleton
        /// </summary>
        public static FentavioAuthController GetInstance()
        {
            if (instance != null) return instance;
            else
            {
                instance = new FentavioAuthController();
                return instance;
            }
        }

        /// <summary>
        /// Loops until a valid token is held, the task is superseded, the attempt limit or
        /// cancellation is reached, or a refresh or device poll succeeds, waiting TryDelay
        /// milliseconds between rounds. Each call starts a new LicTask and marks all earlier ones
        /// as stopped, so only the newest check keeps polling.
        /// </summary>
        public async Task<FentavioLicenseStatusEnum> AuthorizationCheck()
        {
            // When the timer starts the check, OnTimedEvent catches this and reports
            // LicenseServerUnavailable.
            if (_config == null || _service == null) throw new Exception("Config and Service must be set before further actions");
            LicTask task = new LicTask
            {
                id = ++taskId,
                status = true
            };

            LicTask currentTask = task;
            _licTasks.ForEach(t => t.status = false); // wystopuj wszytskie poprzednie zadania
            _licTasks.Add(currentTask);

            // Counts rounds for the maxAttempts limit: with maxAttempts 3, round four returns
            // AccessDeclined unless a valid token or a newer check ended it first.
            int attemptCount = 0;

            while (true)
            {
                ++attemptCount;
                Logger.log(attemptCount.ToString(), "");

                // Checked first, so a token gained by the timer's run or another check ends this
                // loop with Success on the next round.
                if (IsTokenContainerReadyAndValid())
                {
                    Logger.log("IsTokenContainerReadyAndValid", "");
                    licenseState = FentavioLicenseStatusEnum.Success;
                    Invoke(new onAuthorizationEventArgs() { status = FentavioLicenseStatusEnum.Success, payload = tokenContainer.GetAccessTokenContentAsJsonString() });
                    currentTask.status = false;
                    currentTask.isWebPageCallRequired = false;
                    _licTasks.Remove(currentTask);
                    return licenseState;
                }

                // A newer check cleared status; return the shared state without raising an event
                // and leave the reporting to that check.
                if (!currentTask.status)
                {
                    _licTasks.Remove(currentTask);
                    return licenseState;
                }

                //3. jeżeli została anulowana raz i limit przekroczony
                if (IsLicenseCheckCancelledOrReachAttemptLimit(attemptCount))
                {
                    Logger.log("IsLicenseCheckCancelledOrReachAttemptLimit", "");
                    Invoke(new onAuthorizationEventArgs() { status = FentavioLicenseStatusEnum.AccessDeclined, payload = "" });
                    _licTasks.Remove(currentTask);
                    return FentavioLicenseStatusEnum.AccessDeclined;
                }

                // Access token expired but refresh token still good. A failed refresh goes through
                // UpdateTokenContainer(null), which clears the container and device code and
                // raises AccessDeclined, and the loop goes on to the device-code steps.
                if (IsTokenContainerRefreshRequired())
                {
                    Logger.log("IsTokenContainerRefreshRequired", "");
                    FentavioTokenContainer token = await TryToRefreshTokenOrNullIfFail(tokenContainer.refresh_token, cancelToken);
                    if (UpdateTokenContainer(token))
                    {
                        _licTasks.Remove(currentTask);
                        return FentavioLicenseStatusEnum.Success;
                    }
                }

                // Records how far the device-code steps got, so the thrown exception names the
                // failing step: "2" means GetAuthorizationCode failed, "3" means opening the page
                // failed.
                string errorcode = "";
                // True on the first round of every check, so each AuthorizationCheck call that
                // gets this far requests a new device code and opens the page.
                if (IsDeviceCodeRequired(currentTask))
                {
                    Logger.log("IsDeviceCodeRequired", "");
                    try
                    {
                        errorcode = "1";
                        licenseState = FentavioLicenseStatusEnum.UserWebPageAuthorizationRequired;
                        errorcode = "2";
                        // OpenAuthorizationWebPage reuses this object only while IsExpire reports
                        // it live; otherwise it requests another code itself.
                        deviceAuthObject = await _service.GetAuthorizationCode(cancelToken);
                        errorcode = "3";
                       
                        await OpenAuthorizationWebPage();
                        errorcode = "4";

                        Invoke(new onAuthorizationEventArgs() { payload = "", status = FentavioLicenseStatusEnum.TokenContainerRequired });
                        licenseState = FentavioLicenseStatusEnum.TokenContainerRequired;
                    }
                    catch (Exception ex)
                    {
                        // Reports before rethrowing: with no device object the server counts as
                        // unavailable, otherwise the caller gets verification_uri_complete to open
                        // by hand.
                        _licTasks.Remove(currentTask);
                        if (deviceAuthObject == null)
                        { 
                            Invoke(new onAuthorizationEventArgs() { status = FentavioLicenseStatusEnum.LicenseServerUnavailable, payload = null });
                        }
                        else
                        {
                            Invoke(new onAuthorizationEventArgs() { status = FentavioLicenseStatusEnum.WebFormManualOpenRequired, payload =  deviceAuthObject.verification_uri_complete });
                        }
                        throw new Exception("Some issue with Device Object appears. Error Code: " + errorcode, ex);
                    }
                }

                // Polls for the token issued once the user confirms the code. A null reply skips
                // UpdateTokenContainer, so the same code is polled again next round. A reply that
                // fails validation clears the device code, so the next round requests a new one.
                if (IsAwaitForTokenContainer())
                {
                    Logger.log("IsAwaitForTokenContainer", "");
                    FentavioTokenContainer token = await _service.GetTokenContainerForDevice(deviceAuthObject.device_code, cancelToken);
                    if (token != null && UpdateTokenContainer(token))
                    {
                        _licTasks.Remove(currentTask);
                        return FentavioLicenseStatusEnum.Success;
                    }
                }

                // Waits without blocking the calling thread; a cancellation ends the wait early and
                // the next round reports it.
                await Task.WhenAny(Task.Delay(_config.TryDelay, cancelToken));
            }
        }

        /// <summary>
        /// Call only while a container is held; tokenContainer is read without a null check.
        /// </summary>
        public Task<FentavioTokenContainer> GetFullToken()
        {
            return _service.GetDetailsToken(tokenContainer.access_token);
        }

        /// <summary>
        /// Accepts one non-null config for the controller's lifetime; a second call throws, even
        /// with the same object.
        /// </summary>
        public FentavioAuthController SetConfig(IConfig config)
        {
            if (config == null) throw new Exception("Proper service must be provided");
            if (_config != null) throw new Exception("Service already provided. It could be set only once");
            _config = config;
            return this;
        }

        /// <summary>
        /// Same once-only rule as SetConfig; every server call below goes through this service.
        /// </summary>
        public FentavioAuthController SetService(IFentavioAuthService service)
        {
            if (service == null) throw new Exception("Proper service must be provided");
            if (_service != null) throw new Exception("Service already provided. It could be set only once");
            _service = service;
            return this;
        }

        /// <summary>
        /// Needs an access token that is present, unexpired and signed by the key in
        /// _config.certificate; an unreadable token counts as expired because IsAccessTokenExpired
        /// catches its own errors.
        /// </summary>
        public bool IsTokenContainerReadyAndValid()
        {
            if (tokenContainer == null) return false;
            if (tokenContainer.access_token == null) return false;
            if (tokenContainer.IsAccessTokenExpired()) return false;
            return tokenContainer.IsTokenValid(_config.certificate);
        }

        /// <summary>
        /// Null when nothing is held; GetRefreshTokenAsString throws if a held container has no
        /// refresh token.
        /// </summary>
        public string GetRefreshToken()
        {
            if (tokenContainer == null) return null;
            return tokenContainer.GetRefreshTokenAsString();
        }

        /// <summary>
        /// Writes licenseState only on failure; a reachable server leaves the state unchanged.
        /// </summary>
        public bool IsLicenseServerOnline()
        {
            Logger.log("check IsLicenseServerOnline", "");
            if (!_service.LicenceServerConnectionCheck())
            {
                licenseState = FentavioLicenseStatusEnum.LicenseServerUnavailable;
                return false;
            }
            return true;
        }

        /// <summary>
        /// async void: callers cannot await it or observe a failed server logout; the local token
        /// is cleared after the server call, also when that call fails.
        /// </summary>
        public async void Logout()
        {
            // With nothing held there is nothing to revoke, and no event is raised.
            if (tokenContainer == null) return;
            try
            {
                await _service.Logout(tokenContainer.GetRefreshTokenAsString());
            }
            catch (Exception)
            {
                // An unreachable server does not keep the user signed in here: the local token is
                // cleared below all the same.
            }
            // Null takes UpdateTokenContainer's reject path, which stops the timer, clears the
            // container and device code and raises AccessDeclined, so handlers see AccessDeclined
            // from both this call and the next line.
            UpdateTokenContainer(null);
            Invoke(new onAuthorizationEventArgs() { payload = null, status = FentavioLicenseStatusEnum.AccessDeclined });
        }

        /// <summary>
        /// Hands a verification URL to Utility.OpenUrl. If the server is offline, it returns
        /// without opening anything. A live device object is reused; otherwise a new code is
        /// requested, and a failed request leaves url empty, which is still passed on.
        /// </summary>
        public async Task OpenAuthorizationWebPage()
        {
            if (!IsLicenseServerOnline())
            {
                Logger.log("!IsLicenseServerOnline()", "");
                return;
            }
            string url;
            if (deviceAuthObject != null && !deviceAuthObject.IsExpire())
            {
                if (deviceAuthObject.verification_uri == null) throw new Exception("Authorization URL was not properly provided by License Server, please contact with Vendor");
                url = deviceAuthObject.verification_uri_complete; 
            }
            else
            { 
                try
                {
                   
                    deviceAuthObject = await _service.GetAuthorizationCode(cancelToken);
                    url = deviceAuthObject.verification_uri_complete;

                }
                catch (Exception ex)
                {
                    url = "";
                    Console.WriteLine(ex.Message);
                }
            }
            // Reached on both branches, including when the code request failed and url is empty.
            licenseState = FentavioLicenseStatusEnum.TokenContainerRequired;
            Utility.OpenUrl(url);
        }

        /// <summary>
        /// Picks this client's roles from the access token's resource_access map by client_id;
        /// needs a held access token, and a client absent from the map makes the indexer throw.
        /// </summary>
        public Container GetResourceAccess()
        {
            return tokenContainer.GetAccessTokenContent().resource_access[_config.client_id];
        }

        /// <summary>
        /// getUserName prefers the name claim, then preferred_username.
        /// </summary>
        public string GetUserName()
        {
            if (tokenContainer == null || tokenContainer.access_token == null) return "user need to logon first";
            return tokenContainer.GetAccessTokenContent().getUserName();
        }

        /// <summary>
        /// Returns the payload claims as JSON, or a fixed JSON object when nothing is held; a
        /// container without an access token throws inside ReadJwtToken instead.
        /// </summary>
        public string GetTokenContentAsJsonString()
        {
            if (tokenContainer == null) return "{\"issue\":\"user need to logon first\"}";
            return tokenContainer.GetAccessTokenContentAsJsonString();
        }

        /// <summary>
        /// SaveRefreshTokenOrNull deletes the old file first, so a null refresh token leaves no
        /// file.
        /// </summary>
        public void SaveRefreshTokenToFile()
        {
            var token = GetRefreshToken();
                     
            string path = GetAppDataPath();


            SaveRefreshTokenOrNull(path, token);
        }

        /// <summary>
        /// Restores a session from the saved refresh token. A missing file gives null, which
        /// IsRefreshTokenExpired treats as expired, so the method returns without a server call.
        /// Otherwise the token is exchanged and the result goes to UpdateTokenContainer. Any
        /// exception, including a server failure, leaves UserWebPageAuthorizationRequired.
        /// </summary>
        public async Task Initialize()
        {
            if (_service == null || _config == null) throw new Exception("Config and service should be set before any further actions");
            try
            {
                var token = LoadRefreshTokenOrNull(GetAppDataPath());
                var expireCheck = new FentavioTokenContainer();
                expireCheck.refresh_token = token;
                if (expireCheck.IsRefreshTokenExpired()) return;
                SetRefreshToken(token);
                var tc = await _service.RefreshDeviceToken(tokenContainer.GetRefreshTokenAsString());
                // A null reply is recorded as TokenContainerExpired; UpdateTokenContainer(null)
                // then also drops the container SetRefreshToken just set.
                if (tc == null) licenseState = FentavioLicenseStatusEnum.TokenContainerExpired;
                UpdateTokenContainer(tc);
            }
            catch (Exception)
            {
                licenseState = FentavioLicenseStatusEnum.UserWebPageAuthorizationRequired;
            }
        }

        #region Helpers

        /// <summary>
        /// Creates the folder when needed and removes any earlier file before writing, so the file
        /// holds only the latest token or nothing.
        /// </summary>
        private void SaveRefreshTokenOrNull(string path, string token)
        {
            string dirName = Path.GetDirectoryName(path);
            if (!Directory.Exists(dirName)) Directory.CreateDirectory(dirName);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            if (token == null) return;
            File.WriteAllText(path, token);
        }

        /// <summary>
        /// Returns the text exactly as SaveRefreshTokenOrNull wrote it, without trimming, or null
        /// when the file is absent.
        /// </summary>
        private static string LoadRefreshTokenOrNull(string path)
        {
            if (File.Exists(path))
            {
                string text = File.ReadAllText(path, System.Text.Encoding.UTF8);
                return text;
            }
            return null;
        }

        /// <summary>
        /// Cancellation wins over the count; the limit uses &gt;, so maxAttempts full rounds run
        /// before declining.
        /// </summary>
        private bool IsLicenseCheckCancelledOrReachAttemptLimit(int attemptCount)
        {
            if (cancelToken.IsCancellationRequested) return true; 
            return attemptCount > _config.maxAttempts;
        }

        /// <summary>
        /// A missing container counts as expired, which lets IsDeviceCodeRequired ask for a code
        /// when nothing is held.
        /// </summary>
        private bool IsRefreshTokenExpired()
        {
            if (tokenContainer == null) return true;
            if (tokenContainer.IsRefreshTokenExpired()) return true;
            return false;
        }

        /// <summary>
        /// True only for a held container whose access token is expired or unreadable while its
        /// refresh token is readable and unexpired.
        /// </summary>
        private bool IsTokenContainerRefreshRequired()
        {
            if (tokenContainer == null) return false;
            if (tokenContainer.IsAccessTokenExpired() && !tokenContainer.IsRefreshTokenExpired())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// False while an unexpired access token is held or once the device code has expired.
        /// Expects deviceAuthObject to be set whenever no valid access token is held.
        /// </summary>
        private bool IsAwaitForTokenContainer()
        { 
            if (tokenContainer != null && !tokenContainer.IsAccessTokenExpired()) return false;
            if (deviceAuthObject.IsExpire()) return false;
            return true;
        }

        /// <summary>
        /// The first call for a task always requests a fresh device code and opens the page; later
        /// calls do so only when no refreshable container and no live device object remain.
        /// </summary>
        private bool IsDeviceCodeRequired(LicTask t)
        {
            // to wejdzie na dole zeby odpetlec petle dajac stan do wyboru
            if (t.isWebPageCallRequired)
            {
                t.isWebPageCallRequired = false;
                return true;
            }
            // to powinno wejsc na gorze w chwili otwierania
            if (!IsRefreshTokenExpired()) return false;
            // A live code is still being polled, so no new one is requested.
            if (deviceAuthObject != null && !deviceAuthObject.IsExpire()) return false;
            return true;
        }

        /// <summary>
        /// Same path for saving, loading and Initialize: a library subfolder of the user's
        /// ApplicationData folder.
        /// </summary>
        private static string GetAppDataPath()
        {
            string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string path = Path.Combine(appDataPath, "fentavio", "refresh.cfg");
            return path;
        }

        /// <summary>
        /// Returns the service's refreshed container, or null when the refresh token is expired or
        /// the service gives nothing.
        /// </summary>
        private async Task<FentavioTokenContainer> TryToRefreshTokenOrNullIfFail(string refreshToken, CancellationToken cToken = default(CancellationToken))
        {
            if (tokenContainer == null)
            {
                // This local shadows the field; the field is assigned through this.tokenContainer
                // only if the token is unexpired.
                var tokenContainer = new FentavioTokenContainer();
                tokenContainer.refresh_token = refreshToken;
                if (tokenContainer.IsRefreshTokenExpired()) return null;
                this.tokenContainer = tokenContainer;
            }

            // Checked again after the branch, so a held container with a stale refresh token gives
            // null without a server call.
            if (tokenContainer.IsRefreshTokenExpired()) return null;
            FentavioTokenContainer newToken = await _service.RefreshDeviceToken(tokenContainer.refresh_token, cToken);
            if (newToken == null) return null;
            return newToken;
        }


        /// <summary>
        /// Accepts a container only if it has an access token that validates against
        /// _config.certificate. Acceptance arms the timer, stores the container, raises Success and
        /// persists the refresh token. Anything else stops the timer, drops the container and
        /// device code and raises AccessDeclined. Returns whether the container was accepted.
        /// </summary>
        private bool UpdateTokenContainer(FentavioTokenContainer token)
        {
            if (token != null && token.access_token != null && token.IsTokenValid(_config.certificate))
            {
                // AXPIRE TIMER - RESET
                tokenExpireTimer.AutoReset = true;
                // expires_in is in seconds: 300 gives a 300000 ms interval, so the timer fires as
                // the access token runs out; a zero or negative result makes Interval throw
                // ArgumentException.
                tokenExpireTimer.Interval = token.expires_in * 1000;
                tokenExpireTimer.Enabled = true;
                tokenExpireTimer.Start();

                tokenContainer = token;
                Invoke(new onAuthorizationEventArgs() { payload = tokenContainer.GetAccessTokenContentAsJsonString(), status = FentavioLicenseStatusEnum.Success });
                // Persisted so Initialize can restore the session on the next start.
                SaveRefreshTokenToFile();
                return true;
            }
            else
            {

                // EKSPIRE TIMER - CLER
                tokenExpireTimer.Stop();

                tokenContainer = null;
                // Dropping the device code as well makes the next check request a fresh one
                // instead of polling the old one.
                deviceAuthObject = null;
                Invoke(new onAuthorizationEventArgs() { payload = null, status = FentavioLicenseStatusEnum.AccessDeclined });
                return false;
            }
        }
        #endregion
    }

    public class onAuthorizationEventArgs : EventArgs
    {
        public FentavioLicenseStatusEnum status;
        /// <summary>
        /// Access token claims as JSON on Success, the verification link on
        /// WebFormManualOpenRequired, and null or empty for the other statuses raised.
        /// </summary>
        public string payload;
    }


    /// <summary>
    /// Per-check flags: status goes false when a newer check starts or this one finishes, and
    /// isWebPageCallRequired forces one device-code request on the first round.
    /// </summary>
    class LicTask
    {
        internal int id;
        internal bool status;
        internal bool isWebPageCallRequired = true;
    }
}
