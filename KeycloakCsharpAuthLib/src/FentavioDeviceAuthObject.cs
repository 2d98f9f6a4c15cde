/*
 * Holds a device authorization reply from the license server and tracks when its device code stops
 * being usable.
 */
using System;

namespace KeycloakCsharpAuthLib
{
    public class FentavioDeviceAuthObject
    {
        public string device_code { get; set; }
        public string user_code { get; set; }
        public string verification_uri { get; set; }
        public string verification_uri_complete { get; set; }
        public int expires_in { get; set; }
        public int interval { get; set; }

        /// <summary>
        /// Stays at DateTime.MinValue until setExpire runs, so IsExpire reports true before then.
        /// </summary>
        private DateTime _expireDate;

        public bool IsExpire()
        {
            bool expired = DateTime.Now > _expireDate;
            return expired;
        }

        /// <summary>
        /// Counts expires_in seconds from the moment of the call: 600 means ten minutes from now.
        /// </summary>
        public void setExpire()
        {
            _expireDate = DateTime.Now.AddSeconds(expires_in);
        }

    }
}
