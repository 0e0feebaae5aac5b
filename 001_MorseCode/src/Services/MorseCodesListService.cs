/*
 * Loads the Morse code items for a version by deserializing an embedded JSON resource on a
 * thread-pool task, and times the read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using MorseCode.Models;

namespace MorseCode.Services
{
    public class MorseCodesListService
    {
        private long jsonReadingMiliseconds;

        public long JsonReadingMiliseconds
        {
            set
            {
                jsonReadingMiliseconds = value;
            }
        }

        public Task<List<MorseCodeItem>> GetAllCodesAsync(
            MorseCodeVersion morseCodeVersion)
        {
            return GetAllCodesAsync(morseCodeVersion.FileName);
        }

        public Task<List<MorseCodeItem>> GetAllCodesAsync(
            string jsonFileName)
        {
            return Task.Run(async () =>
            {
                var stopwatch = new Stopwatch();
                stopwatch.Start();
                var assembly = GetType().GetTypeInfo().Assembly;
                // The resource name is the fixed prefix plus the file name, e.g.
                // MorseCode.Data.MorseCodes.MorseCzechStandard.json.
                using (var jsonStream = assembly.GetManifestResourceStream($"MorseCode.Data.MorseCodes.{jsonFileName}"))
                {
                    // ConfigureAwait(false) keeps the continuation off any captured context, so
                    // the deserialization does not need the UI thread.
                    IEnumerable<MorseCodeItem> result = await JsonSerializer.DeserializeAsync<IEnumerable<MorseCodeItem>>(jsonStream).ConfigureAwait(false);
                    stopwatch.Stop();
                    // The elapsed time covers opening the resource and deserializing it, and is
                    // stored through the write-only property.
                    JsonReadingMiliseconds = stopwatch.ElapsedMilliseconds;
                    return result.ToList();
                }
            });
        }
    }
}
