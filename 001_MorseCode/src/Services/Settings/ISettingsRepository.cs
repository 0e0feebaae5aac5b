using System.Threading.Tasks;

namespace MorseCode.Services.Settings
{
    /// <summary>
    ///     Repository interface for storing setting values in Key - Value format and retrieving them.
    /// </summary>
    public interface ISettingsRepository
    {
        /// <summary>
        /// The default is returned when the key is missing.
        /// </summary>
        string Get(string key, string defaultValue);

        bool Get(string key, bool defaultValue);

        int Get(string key, int defaultValue);

        double Get(string key, double defaultValue);

        /// <summary>
        /// Changes may persist only after ForceSaveAsync.
        /// </summary>
        void Set(string key, string value);

        void Set(string key, bool value);

        void Set(string key, int value);

        void Set(string key, double value);

        /// <summary>
        /// Removes every key, including settings from other features.
        /// </summary>
        void ClearAll();

        /// <summary>
        ///     As isolated storage has been found to be quite slow, we need to perform the saving in another thread.
        /// </summary>
        Task ForceSaveAsync();
    }
}
