/*
 * Holds client, realm, retry and certificate settings, and derives a host name from the host
 * address: the characters between its second and third slash.
 */
namespace KeycloakCsharpAuthLib
{
    public class ClientConfig : IConfig
    {
        public string scope { get; set; }
        public string secret { get; set; }
        public string client_id { get; set; }
        public string realm { get; set; }
        public string host { get; set; }
        public int TryDelay { get; set; }
        public int maxAttempts { get; set; }
        public string certificate { get; set; }

        private string _dns;
         
        public string GetDnsName()
        {
            // Only a scan that finds no third slash stores its result here; the early return below
            // leaves _dns null.
            if (_dns != null) return _dns;
            int slashCounter = 0;
            string dnsName = "";
            for (int i = 0; i < host.Length; i++)
            {
                var t = host[i];
                if (slashCounter == 2 && t != '/')
                {
                    dnsName += t.ToString();
                }
                if (t == '/') slashCounter++;
                if (slashCounter == 3) return dnsName;
            }
            _dns = dnsName;
            return _dns;
        }

    }
}
