/*
 * Contract for the license server, where each call takes a typed request and returns the matching
 * typed answer. Seven of the eight calls also take Credentials, and SendUpdateRequest is the only
 * one without them.
 */
using UtilsLib.ApiWorks.Contracts;

namespace UtilsLib.ApiWorks.ServerInterface
{
    public interface ILicenseManagerServer
    {
        ReleaseHardwareAnswer SendReleaseHardwareRequest(ReleaseHardwareRequest request, Credentials authority);

        GetLicenseAnswer SendLicenseRequest(GetLicenseRequest request, Credentials authority);

        TrialAnswer SendTrialRequest(TrialRequest request, Credentials authority);

        AddinStatusAnswer SendAddinStatusRequest(AddinStatusRequest request, Credentials authority);

        AvailableAddinsAnswer SendAvailableAddinsRequest(AvailableAddinsRequest request, Credentials authority);

        ChangeActivationAnswer SendChangeActivationRequest(ChangeActivationRequest request, Credentials authority);

        CustomPropertiesAnswer SendCustomPropertiesRequest(CustomPropertiesRequest request, Credentials authority);

        /// <summary>
        /// Takes no Credentials, so it can be called without an authenticated identity.
        /// </summary>
        UpdateAnswer SendUpdateRequest(UpdateRequest request);
    }
}
