/*
 * Outcomes a licence or authorization check reports, from success to required user actions.
 */
namespace KeycloakCsharpAuthLib
{
    public enum FentavioLicenseStatusEnum
    {
        Success,
        AccessDeclined,
        LicenseServerUnavailable,
        TokenContainerRequired,
        UserWebPageAuthorizationRequired,
        WebFormManualOpenRequired,
        TokenContainerExpired
    }
}
