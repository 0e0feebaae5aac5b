/*
 * Loads the Q-code list for a version by deserializing an embedded JSON resource inside a
 * thread-pool task. The read is timed with a stopwatch, and the elapsed milliseconds go into a
 * write-only property.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Linq;
using System.Threading.Tasks;
using MorseCode.Models;

namespace MorseCode.Services
{
    /// <summary>
    /// Provides the list of QCodes with translations.
    /// </summary>
    public class QCodesListService
    {
        public long JsonReadingMiliseconds
        {
            set
            {
                this._jsonReadingMiliseconds = value;
            }
        }
        private long _jsonReadingMiliseconds;


        public Task<List<QCode>> GetAllCodesAsync(QCodesVersion version)
        {
            return GetAllCodesAsync(version.FileName);
        }

        /// <summary>
        /// Gets all known Q-codes.
        /// </summary>
        /// <returns>The list with all Q-codes.</returns>
        public Task<List<QCode>> GetAllCodesAsync(string jsonFileName)
        {
            return Task.Run(async() =>
			{
				Stopwatch stopwatch = new Stopwatch();
				stopwatch.Start();

				var assembly = GetType().GetTypeInfo().Assembly;
				IEnumerable<QCode> codes;

				// The resource name is the fixed prefix plus the file name, so the JSON file must
				// be embedded under that name; a missing resource yields a null stream.
				using (Stream stream = assembly.GetManifestResourceStream("MorseCode.Data.QCodes." + jsonFileName))
				{
                    // Using the System.Text.Json deserializer here.
                    codes = await JsonSerializer.DeserializeAsync<IEnumerable<QCode>>(stream).ConfigureAwait(false);	
				}

				stopwatch.Stop();
				this.JsonReadingMiliseconds = stopwatch.ElapsedMilliseconds;
				// Materializes the deserialized sequence into a list for the caller.
				return codes.ToList();
			});
        }
    }
}
