using System.Collections.Generic;
using System.Threading.Tasks;
using MorseCode.Models;

namespace MorseCode.Services.Learning
{
    /// <summary>
    ///     Interface encapsulating saving and loading all the information from 'learning' activities.
    ///     Heavy objects models contain character specific collections of various information -
    ///     we definitely don't want to deserialize all that, expecially when we just want to display an overview.
    ///     Large objects which we don't want to deserialize reside in their own set of classes with '..WithItems()' suffix.
    ///     The user may stop learning at any moment, in order not to lose unsaved data, the learning information is serialized
    ///     after
    ///     every question. A technique similar to write journals in databases.
    /// </summary>
    public interface ILearningSessionsRepository
    {
        /// <summary>
        ///     Retrieve learning sessions containing all additional information, but on the other hand, only summary without large
        ///     collections.
        /// </summary>
        /// <returns>null if file doesn't exist or data are corrupted.</returns>
        Task<List<LearningSessionResult>?> GetAllSessionsWithoutItemsAsync();

        /// <summary>
        /// Loads full per-character collections as well, so it is slower; use it only when details
        /// are needed.
        /// </summary>
        Task<List<LearningSessionResult>?> GetAllSessionsWithItemsAsync();

        /// <summary>
        ///     Saves a complete learning session.
        /// </summary>
        /// <param name="learningSession"></param>
        Task SaveAsync(LearningSessionResult learningSession);

        /// <summary>
        ///     Clears everything saved in a single operation (instead of deleting sessions one by one (which is inefficient) if
        ///     the user gets tired of all the statistics).
        /// </summary>
        Task ClearAllAsync();

        /// <summary>
        ///     During a learning session, the weights of each character provide a way to the user to focus only on
        ///     characters which he/she has troubles with. This method allows saving weights and loading weights for the next
        ///     session.
        /// </summary>
        /// <returns>null when not available.</returns>
        Task<WeightsForCharactersDictionary?> GetWeightsFromLastLearning();

        /// <summary>
        /// The saved weights become the starting point returned by GetWeightsFromLastLearning next
        /// session.
        /// </summary>
        Task SaveWeightsFromLastLearning(WeightsForCharactersDictionary weightsDictionary);

        /// <summary>
        ///     The last available learning results containing all characters again without full history,
        ///     which can be rendered as an overall statistics, sortable by date, count, success rate and average answer time.
        /// </summary>
        /// <returns></returns>
        Task<List<LearningCharacterBasicStatistics>?> GetCharactersStatisticsWithoutItemsAsync();
    }
}
