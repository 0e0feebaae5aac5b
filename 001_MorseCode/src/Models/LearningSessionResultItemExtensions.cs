/*
 * Converts whole lists of per-character session results between stored rows and models, and gives
 * every row the same session id when saving.
 */
using System.Collections.Generic;
using System.Linq;

namespace MorseCode.Models
{
    public static class LearningSessionResultItemExtensions
    {
        public static List<LearningSessionResultItem> ToModel(this List<LearningSessionResultItemDb> list) => list.Select(m => m.ToModel()).ToList();

        public static List<LearningSessionResultItemDb> ToDatabase(this List<LearningSessionResultItem> list, int sessionId) => list.Select(m => m.ToDatabase(sessionId)).ToList();
    }
}
