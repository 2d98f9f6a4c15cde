/*
 * Maps the claims decoded from a refresh token's payload and turns its exp claim into a local
 * expiry time.
 */
using System;

namespace KeycloakCsharpAuthLib
{
    public class FentavioJwtRefreshToken
    { 
        public long exp { get; set; }
        public string iss { get; set; }
        public string azp { get; set; }
        public string scope { get; set; }
        public string sid { get; set; }

        public DateTime getTokenExpDate()
        {
            if (exp == null) throw new Exception("Token format is not valid, plese obtain correct token before. License server Realm require configuration. Please contact Vendor.");
            // exp counts seconds since the Unix epoch; converting to local time makes the result
            // comparable with DateTime.Now in IsRefreshTokenExpired.
            DateTimeOffset time = DateTimeOffset.FromUnixTimeSeconds(exp);
            time = time.ToLocalTime();
            return time.DateTime;
        }

    }
}
