/*
 * Gives access token payload claims a typed shape for Json.NET: expiry and issue times, client
 * roles keyed by client id, authorization permissions and user names. FentavioTokenContainer fills
 * these types, and the controller reads expiry, roles and the user name from them.
 */
using System.Collections.Generic;
using System;

namespace KeycloakCsharpAuthLib
{
    public class FentavioAccessTokenObject
    {
        /// <summary>
        /// Nullable, so a token without exp can be told apart; getTokenExpDate then throws, and
        /// IsAccessTokenExpired reads that as expired.
        /// </summary>
        public long? exp { get; set; }
        public long iat { get; set; }
        public long auth_time { get; set; }
        public string jti { get; set; }
        public string iss { get; set; }
        public string aut { get; set; }
        public string typ { get; set; }
        public string azp { get; set; }
        public string session_state { get; set; }
        /// <summary>
        /// Keyed by client id; GetResourceAccess picks this client's roles from it.
        /// </summary>
        public IDictionary<string, Container> resource_access { get; set; }
        public JWTAuth authorization { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string scope { get; set; }
        public string sid { get; set; }
        public bool email_verified { get; set; }
        public string preferred_username { get; set; }

        public DateTime getTokenExpDate()
        {
            if (exp == null) throw new Exception("Token not valid, if this issue is continue, please contact to application Vendor, Token Expiration Date should be set in Realm Config");
            DateTimeOffset time = DateTimeOffset.FromUnixTimeSeconds((long)exp);
            time = time.ToLocalTime();

            return time.DateTime;
        }

        /// <summary>
        /// Falls back from name to preferred_username, then to a fixed message, so it never returns
        /// null.
        /// </summary>
        public string getUserName()
        {
            if (name != null) return name;
            if (preferred_username != null) return preferred_username;
            return "KeyCloack User Name value was not set, please contact Vendor to fillup user account values";
        }

    }

    public class Container
    {
        public string[] roles { get; set; }
    }

    public class JWTResoureAccess
    {
        public Dictionary<string, Container> containers { get; set; }
    }

    public class JWTAuth
    {
        public JwtPerm[] permissions { get; set; }
    }

    public class JwtPerm
    {
        public string[] scopes;
        public string rsid;
        public string rsname;
    }

}
