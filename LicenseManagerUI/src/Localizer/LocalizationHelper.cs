/*
 * Looks up texts by enum: the name of each LocalizationStringId member is used as the resource
 * key, read for the current UI culture.
 */
using System.Resources;

namespace LicenseManagerUI.Localizer
{
    /// <summary>
    /// Names of the store's texts in its resources (Localizer/Strings.resx).
    /// </summary>
    public enum LocalizationStringId
    {
        DownloadingStateText,
        ForceUpdateMessageBoxCaption,
        ForceUpdateMessageBoxText,
        InstallingStateText,
        LogOutMessageBoxCaption,
        LogOutMessageBoxText,
        NoConnectionErrorMessage,
        NotAllowedErrorMessage,
        PurchaseConfirmationCaption,
        PurchaseConfirmationMessage,
        RefreshingStateText,
        ServerErrorErrorMessage,
        UnauthorizedErrorMessage
    }

    public static class LocalizationHelper
    {
        private static readonly ResourceManager Strings = new ResourceManager("LicenseManagerUI.Localizer.Strings", typeof(LocalizationHelper).Assembly);

        /// <summary>
        /// Renaming a member needs the same rename in Strings.resx; a key the resources lack gives
        /// null rather than an exception.
        /// </summary>
        public static string GetLocalizedText(LocalizationStringId id) => Strings.GetString(id.ToString());
    }
}
