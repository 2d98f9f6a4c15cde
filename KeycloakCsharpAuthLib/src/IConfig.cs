/*
 * Settings the auth service reads: host for the REST client, realm for endpoint paths, client_id
 * and secret for requests.
 */
namespace KeycloakCsharpAuthLib
{
    public interface IConfig
    {
        string host { get; set; }
        string realm { get; set; }
        string client_id { get; set; }
        string secret { get; set; }
        string certificate { get; set; }
        int TryDelay { get; set; }
        int maxAttempts { get; set; }
    }
}
