/*
 * Sorts learning statistics for display. Two OrderResultsBy extension methods, one for
 * per-character statistics items and one for session result items, map a sort key and a direction
 * onto a private helper that builds the LINQ ordering and returns a new list. Each helper adds
 * fixed tie-breakers so that equal keys still come out in a predictable order.
 * GetDefaultCharacterGroup puts a statistics entry into a MorseCodeGroup based on the first
 * character of its Character string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MorseCode.Models;

namespace MorseCode.Services.Learning
{
    public static class LearningHistoryExtensions
    {
        /// <summary>
        /// Null or empty input comes back as the same reference, not a new list. Any other input
        /// yields a fresh list from ToList, and the caller's list keeps its order. In most helpers
        /// the direction flag flips only the main key, and the tie-breakers keep their own
        /// direction. An enum value without a case throws ApplicationException.
        /// </summary>
        public static List<LearningCharacterBasicStatisticsItem> OrderResultsBy(this List<LearningCharacterBasicStatisticsItem> results, OrderCharacterResultsBy orderBy, bool orderByDescending)
        {
            if (results == null || results.Count == 0)
                return results;

            switch (orderBy)
            {
                case OrderCharacterResultsBy.Date: 
                    if (orderByDescending)
                        return OrderResultsByDateDesc(results);
                    return OrderResultsByDate(results);

                case OrderCharacterResultsBy.Count:
                    if (orderByDescending)
                        return OrderResultsByCountDesc(results);
                    return OrderResultsByCount(results);

                case OrderCharacterResultsBy.SuccessRate:
                    if (orderByDescending)
                        return OrderResultsBySuccessRateDesc(results);
                    return OrderResultsBySuccessRate(results);

                case OrderCharacterResultsBy.AverageAnswerTime:
                    if (orderByDescending)
                        return OrderResultsByTimeDesc(results);
                    return OrderResultsByTime(results);

                default: throw new ApplicationException(string.Format("Unknown value of OrderCharacterResultsBy: {0}", orderBy));
            }
        }

        static List<LearningCharacterBasicStatisticsItem> OrderResultsByDate(List<LearningCharacterBasicStatisticsItem> results)
        {
            // Enumerable.OrderBy is a stable sort, so items with equal SessionCompleted keep their
            // incoming order.
            return results.OrderBy(r => r.SessionCompleted).ToList();
        }

        static List<LearningCharacterBasicStatisticsItem> OrderResultsByDateDesc(List<LearningCharacterBasicStatisticsItem> results)
        {
            return results.OrderByDescending(r => r.SessionCompleted).ToList();
        }

        /// <summary>
        /// Ties on Answered fall back to SessionCompleted ascending. The descending variant below
        /// keeps that ascending tie-breaker, so equal counts always list the lowest
        /// SessionCompleted first.
        /// </summary>
        static List<LearningCharacterBasicStatisticsItem> OrderResultsByCount(List<LearningCharacterBasicStatisticsItem> results)
        {
            return results
                .OrderBy(r => r.Answered)
                .ThenBy(r => r.SessionCompleted)
                .ToList();
        }

        static List<LearningCharacterBasicStatisticsItem> OrderResultsByCountDesc(List<LearningCharacterBasicStatisticsItem> results)
        {
            return results
                .OrderByDescending(r => r.Answered)
                .ThenBy(r => r.SessionCompleted)
                .ToList();
        }

        /// <summary>
        /// AnsweredAtLeastOnce is sorted descending both here and in the descending variant, so the
        /// grouping by it never flips with the direction, and SuccessRate is then applied within
        /// each group. Ties on rate fall back to CorrectlyAnswered in the same direction as the
        /// rate, then to SessionCompleted ascending.
        /// </summary>
        static List<LearningCharacterBasicStatisticsItem> OrderResultsBySuccessRate(List<LearningCharacterBasicStatisticsItem> results)
        {
            return results
                .OrderByDescending(r => r.AnsweredAtLeastOnce)
                .ThenBy(r => r.SuccessRate)
                .ThenBy(r => r.CorrectlyAnswered)
                .ThenBy(r => r.SessionCompleted)
                .ToList();
        }

        static List<LearningCharacterBasicStatisticsItem> OrderResultsBySuccessRateDesc(List<LearningCharacterBasicStatisticsItem> results)
        {
            return results
                .OrderByDescending(r => r.AnsweredAtLeastOnce)
                .ThenByDescending(r => r.SuccessRate)
                .ThenByDescending(r => r.CorrectlyAnswered)
                .ThenBy(r => r.SessionCompleted)
                .ToList();
        }

        /// <summary>
        /// Uses the same AnsweredAtLeastOnce grouping as the success-rate helpers.
        /// AverageAnswerTime is the only key that changes direction in the descending variant, and
        /// SessionCompleted ascending is the last tie-breaker.
        /// </summary>
        static List<LearningCharacterBasicStatisticsItem> OrderResultsByTime(List<LearningCharacterBasicStatisticsItem> results)
        {
            return results
                .OrderByDescending(r => r.AnsweredAtLeastOnce)
                .ThenBy(r => r.AverageAnswerTime)
                .ThenBy(r => r.SessionCompleted)
                .ToList();
        }

        static List<LearningCharacterBasicStatisticsItem> OrderResultsByTimeDesc(List<LearningCharacterBasicStatisticsItem> results)
        {
            return results
                .OrderByDescending(r => r.AnsweredAtLeastOnce)
                .ThenByDescending(r => r.AverageAnswerTime)
                .ThenBy(r => r.SessionCompleted)
                .ToList();
        }

        /// <summary>
        /// Has the same shape as the overload above, but for session result items. These helpers
        /// break ties by character group and then by character, instead of by session time, and
        /// unknown enum values throw ApplicationException.
        /// </summary>
        public static List<LearningSessionResultItem> OrderResultsBy(this List<LearningSessionResultItem> results, OrderLearningResultsBy orderBy, bool orderByDescending)
        {
            if (results == null || results.Count == 0)
                return results;

            switch (orderBy)
            {
                case OrderLearningResultsBy.Character:
                    if (orderByDescending)
                        return OrderResultsByCharacterDesc(results);

                    return OrderResultsByCharacter(results);

                case OrderLearningResultsBy.Count:
                    if (orderByDescending)
                        return OrderResultsByCountDesc(results);
                    return OrderResultsByCount(results);

                case OrderLearningResultsBy.SuccessRate:
                    if (orderByDescending)
                        return OrderResultsBySuccessRateDesc(results);
                    return OrderResultsBySuccessRate(results);

                case OrderLearningResultsBy.AverageAnswerTime:
                    if (orderByDescending)
                        return OrderResultsByTimeDesc(results);
                    return OrderResultsByTime(results);

                default: throw new ApplicationException(string.Format("Unknown value of OrderLearningResultsBy: {0}", orderBy));
            }
        }

        static List<LearningSessionResultItem> OrderResultsByCharacter(List<LearningSessionResultItem> results)
        {
            // CharacterGroup is cast to int, so groups are ordered by the enum's numeric values,
            // not by name. Within a group, Character sorts with the default comparer for its type.
            return results
                .OrderBy(r => (int)r.CharacterGroup)
                .ThenBy(r => r.Character)
                .ToList();
        }

        /// <summary>
        /// Unlike the other descending helpers, this one reverses both group and character, so the
        /// whole ordering is reversed and not just the main key.
        /// </summary>
        static List<LearningSessionResultItem> OrderResultsByCharacterDesc(List<LearningSessionResultItem> results)
        {
            return results
                .OrderByDescending(r => (int)r.CharacterGroup)
                .ThenByDescending(r => r.Character)
                .ToList();
        }

        static List<LearningSessionResultItem> OrderResultsByCount(List<LearningSessionResultItem> results)
        {
            return results
                .OrderBy(r => r.Answered)
                .ThenBy(r => (int)r.CharacterGroup)
                .ThenBy(r => r.Character)
                .ToList();
        }

        static List<LearningSessionResultItem> OrderResultsByCountDesc(List<LearningSessionResultItem> results)
        {
            return results
                .OrderByDescending(r => r.Answered)
                .ThenBy(r => (int)r.CharacterGroup)
                .ThenBy(r => r.Character)
                .ToList();
        }

        static List<LearningSessionResultItem> OrderResultsBySuccessRate(List<LearningSessionResultItem> results)
        {
            // Unlike the statistics-item version, there is no CorrectlyAnswered tie-breaker here,
            // so equal rates fall straight through to group and then character, both ascending.
            return results
                .OrderByDescending(r => r.AnsweredAtLeastOnce)
                .ThenBy(r => r.SuccessRate)
                .ThenBy(r => (int)r.CharacterGroup)
                .ThenBy(r => r.Character)
                .ToList();
        }

        static List<LearningSessionResultItem> OrderResultsBySuccessRateDesc(List<LearningSessionResultItem> results)
        {
            return results
                .OrderByDescending(r => r.AnsweredAtLeastOnce)
                .ThenByDescending(r => r.SuccessRate)
                .ThenBy(r => (int)r.CharacterGroup)
                .ThenBy(r => r.Character)
                .ToList();
        }

        static List<LearningSessionResultItem> OrderResultsByTime(List<LearningSessionResultItem> results)
        {
            return results
                .OrderByDescending(r => r.AnsweredAtLeastOnce)
                .ThenBy(r => r.AverageAnswerTime)
                .ThenBy(r => (int)r.CharacterGroup)
                .ThenBy(r => r.Character)
                .ToList();
        }

        static List<LearningSessionResultItem> OrderResultsByTimeDesc(List<LearningSessionResultItem> results)
        {
            return results
                .OrderByDescending(r => r.AnsweredAtLeastOnce)
                .ThenByDescending(r => r.AverageAnswerTime)
                .ThenBy(r => (int)r.CharacterGroup)
                .ThenBy(r => r.Character)
                .ToList();
        }

        /// <summary>
        /// Only the first character of Character is examined. For example, "A" gives Letter, "7"
        /// gives Number, "?" gives Other, and "AR" still gives Letter. A null statistics object, or
        /// a null or empty Character, gives Other instead of throwing.
        /// </summary>
        public static MorseCodeGroup GetDefaultCharacterGroup(this LearningCharacterBasicStatistics characterStatistics)
        {
            if (string.IsNullOrEmpty(characterStatistics?.Character))
                return MorseCodeGroup.Other;

            var character = characterStatistics.Character.First();

            if (char.IsLetter(character))
                return MorseCodeGroup.Letter;

            // char.IsNumber accepts any Unicode numeric character, not only the ASCII digits 0 to
            // 9.
            if (char.IsNumber(character))
                return MorseCodeGroup.Number;

            return MorseCodeGroup.Other;
        }
    }
}
