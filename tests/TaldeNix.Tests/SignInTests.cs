/*
 * Checks the sign-in controller shared through the host fixture against a license server that
 * refuses requests. It also checks the token, device-object and client-config helpers the
 * controller relies on. Tests that watch the controller first clear the fixture's recorded status
 * events under a lock on that list, then act and assert on what was recorded. Tokens are built
 * locally as RS256-signed JWTs with a chosen expiry, and Pem exports the matching public key so
 * validity can be checked against the right key or a wrong one. One test disposes the fixture's
 * server and must recreate it on the same port so later tests in the collection still reach it.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Threading.Tasks;
using KeycloakCsharpAuthLib;
using Microsoft.IdentityModel.Tokens;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

namespace TaldeNix.Tests
{
    /// <summary>
    /// Shares the "host" collection with the other test classes, so xUnit runs them one at a time
    /// over a single HostFixture; the tests depend on that because they clear and read the
    /// fixture's shared event list and controller state.
    /// </summary>
    [Collection("host")]
    public class SignInTests
    {
        private readonly HostFixture fx;
        public SignInTests(HostFixture fx) { this.fx = fx; }

        [Fact]
        public async Task SignInAgainstRefusingServerEndsRefused()
        {
            lock (fx.Events) fx.Events.Clear();
            // AuthorizationCheck must throw against the refusing server; the failure must be
            // reported as LicenseServerUnavailable and never as Success.
            await Assert.ThrowsAnyAsync<Exception>(() => fx.Controller.AuthorizationCheck());
            Assert.Contains(FentavioLicenseStatusEnum.LicenseServerUnavailable, fx.Events);
            Assert.DoesNotContain(FentavioLicenseStatusEnum.Success, fx.Events);
            Assert.False(fx.Controller.IsTokenContainerReadyAndValid());
            // With no valid token, GetUserName returns this fixed sentence rather than null or an
            // empty name.
            Assert.Equal("user need to logon first", fx.Controller.GetUserName());
        }

        [Fact]
        public async Task SessionRestoreWithoutOrWithExpiredTokenContactsNoServer()
        {
            lock (fx.Events) fx.Events.Clear();
            // Initialize runs twice, first with no saved refresh token and then with one that has
            // already expired; neither case may reach the server, so no status event may be
            // recorded.
            File.Delete(fx.RefreshFile);
            await fx.Controller.Initialize();
            Directory.CreateDirectory(Path.GetDirectoryName(fx.RefreshFile));
            // Token gives a window from three hours ago to one hour ago (expires = now − 1h, start
            // = expires − 2h), so the saved token is already expired when Initialize reads it.
            File.WriteAllText(fx.RefreshFile, Token(new RSACryptoServiceProvider(2048), DateTime.UtcNow.AddHours(-1)));
            await fx.Controller.Initialize();
            // The file is removed before the assertions, so the expired token is not left on disk
            // for other tests even if an assertion below fails.
            File.Delete(fx.RefreshFile);
            Assert.Empty(fx.Events);
            Assert.Null(fx.Controller.GetRefreshToken());
            Assert.Equal("user need to logon first", fx.Controller.GetUserName());
        }

        [Fact]
        public void SignOutWithoutTokenDoesNothing()
        {
            lock (fx.Events) fx.Events.Clear();
            // With no refresh token held, Logout must return without raising any status event.
            fx.Controller.Logout();
            Assert.Empty(fx.Events);
        }

        [Fact]
        public async Task SignOutWhileTheServerIsDownClearsTheLocalToken()
        {
            lock (fx.Events) fx.Events.Clear();
            // A token valid for the next hour gives Logout something to revoke, and the port is
            // kept so the server can be recreated on it after being disposed.
            fx.Controller.SetRefreshToken(Token(new RSACryptoServiceProvider(2048), DateTime.UtcNow.AddHours(1)));
            int port = new Uri(fx.Server.Address).Port;
            fx.Server.Dispose();
            try
            {
                fx.Controller.Logout();
                // The token may be cleared after Logout returns, so this polls every 50 ms for up
                // to about 5 s (100 × 50 ms) until it is gone.
                for (int i = 0; i < 100 && fx.Controller.GetRefreshToken() != null; i++) await Task.Delay(50);
            }
            finally { fx.Server = new LicenceServer.RefusingServer(port); } // the stand-in is back for the other tests
            // Even with the server unreachable the local token is dropped, and the outcome is
            // reported as AccessDeclined.
            Assert.Null(fx.Controller.GetRefreshToken());
            Assert.Contains(FentavioLicenseStatusEnum.AccessDeclined, fx.Events);
            Assert.DoesNotContain(FentavioLicenseStatusEnum.Success, fx.Events);
        }

        [Fact]
        public async Task TokenHelperFailureReachesItsCaller()
        {
            // Nothing listens on the helper's fixed address here, so its request fails.
            await Assert.ThrowsAnyAsync<System.Net.Http.HttpRequestException>(CAuth_test.asyncTest.zzz);
        }

        /// <summary>
        /// Builds a compact JWT signed with RS256 by key, with issuer "test", no audience and one
        /// name claim, valid from two hours before expires until expires; for example, expires =
        /// now + 1h gives now − 1h to now + 1h.
        /// </summary>
        internal static string Token(RSA key, DateTime expires)
        {
            var creds = new SigningCredentials(new RsaSecurityKey(key), SecurityAlgorithms.RsaSha256);
            var jwt = new JwtSecurityToken("test", null, new[] { new Claim("name", "Иван") }, expires.AddHours(-2), expires, creds);
            return new JwtSecurityTokenHandler().WriteToken(jwt);
        }

        /// <summary>
        /// Exports the public half of key as a PEM SubjectPublicKeyInfo block, with the whole
        /// base64 body on a single line between header and footer; IsTokenValid is given this text.
        /// </summary>
        internal static string Pem(RSACryptoServiceProvider key)
        {
            var info = SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(DotNetUtilities.GetRsaPublicKey(key));
            return "-----BEGIN PUBLIC KEY-----\n" + Convert.ToBase64String(info.GetEncoded()) + "\n-----END PUBLIC KEY-----";
        }

        [Fact]
        public void TokenSignatureAndExpiry()
        {
            // One key signs both tokens, so validation must pass only with its own PEM and fail
            // for a fresh key or an empty string.
            var key = new RSACryptoServiceProvider(2048);
            var live = new FentavioTokenContainer { access_token = Token(key, DateTime.UtcNow.AddHours(1)), refresh_token = Token(key, DateTime.UtcNow.AddHours(1)) };
            Assert.True(live.IsTokenValid(Pem(key)));
            Assert.False(live.IsTokenValid(Pem(new RSACryptoServiceProvider(2048))));
            Assert.False(live.IsTokenValid(""));
            Assert.False(live.IsAccessTokenExpired());
            Assert.False(live.IsRefreshTokenExpired());
            Assert.Equal("Иван", live.GetAccessTokenContent().getUserName());

            // An access token expired five minutes ago, a refresh token that cannot be parsed and
            // a container with no tokens at all must each count as expired.
            var old = new FentavioTokenContainer { access_token = Token(key, DateTime.UtcNow.AddMinutes(-5)), refresh_token = "not a token" };
            Assert.True(old.IsAccessTokenExpired());
            Assert.True(old.IsRefreshTokenExpired());
            Assert.True(new FentavioTokenContainer().IsAccessTokenExpired());
        }

        [Fact]
        public void DeviceObjectExpiresAfterItsLifetime()
        {
            // Before setExpire the object reports expired even with a positive lifetime; setExpire
            // fixes the expiry from expires_in, so 600 leaves it live and −1 puts it in the past.
            var dev = new FentavioDeviceAuthObject { expires_in = 600 };
            Assert.True(dev.IsExpire());
            dev.setExpire();
            Assert.False(dev.IsExpire());
            dev.expires_in = -1;
            dev.setExpire();
            Assert.True(dev.IsExpire());
        }

        [Fact]
        public void DnsNameIsTheHostPartOfTheAddress()
        {
            // GetDnsName drops the scheme and any path but keeps a port when one is given.
            Assert.Equal("auth.example:8443", new ClientConfig { host = "https://auth.example:8443/auth/realms" }.GetDnsName());
            Assert.Equal("auth.example", new ClientConfig { host = "https://auth.example" }.GetDnsName());
        }
    }
}
