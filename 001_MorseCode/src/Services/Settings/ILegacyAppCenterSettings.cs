namespace MorseCode.Services.Settings
{
    /// <summary>
    ///     Settings regarding whether App Center may perform network requests.
    /// </summary>
    public interface ILegacyAppCenterSettings
    {
        /// <summary>
        /// Whether App Center may send data.
        /// </summary>
        bool IsNetworkRequestsAllowed { get; }

        /// <summary>
        /// Distinguishes a never-set value from a false one.
        /// </summary>
        bool HasNetworkRequestsAllowedSettingBeenSet { get; }
    }
}
