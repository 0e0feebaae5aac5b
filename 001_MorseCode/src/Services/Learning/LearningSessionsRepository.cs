/*
 * Keeps learning history in a SQLite database through one shared, lazily created repository
 * instance. The stored data is session results, the per-character items of each session, and a set
 * of character weights. GetInstanceAsync builds the instance once: it opens the connection and
 * creates the three tables, and every instance method then uses that connection. Items point to
 * their session through SessionId. Saving writes the session first so its key is known, then
 * replaces that session's items. Deleting removes items before sessions. Character statistics come
 * from raw SQL that joins items to their session's completion time, and the weights table is
 * rewritten as a whole each time it is saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MorseCode.Models;
using SQLite;

namespace MorseCode.Services.Learning
{
    public class LearningSessionsRepository : ILearningSessionsRepository
    {
        // exists only one repository
        private static LearningSessionsRepository repository;

        // database for data stroring
        private SQLiteAsyncConnection database;

        // private constructor because only instance of this class shall exist
        private LearningSessionsRepository()
        {
        }

        /// <summary>
        /// Creates a single instance of <see cref="LearningSessionsRepository"/>. It sets database path and creates database tables if they don't exist.
        /// </summary>
        /// <param name="dbPath">Full database path (on Android, for example "/data/user/0/app.service.morsecode/files/morse.db") </param>
        private static async Task<LearningSessionsRepository> CreateInstanceAsync(string dbPath)
        {
            // The constructor is private, so this factory is the only place a repository gets its
            // connection, and the instance is returned only after all three tables exist.
            var repository = new LearningSessionsRepository();

            // create database connection
            repository.database = new SQLiteAsyncConnection(dbPath, true);

            // create tables
            try
            {
                // Each table is created in its own try block so the ApplicationException names the
                // table that failed while keeping the original exception as inner;
                // CreateTableAsync leaves an existing table in place, so repeated startups do not
                // lose data.
                await repository.database.CreateTableAsync<LearningSessionResultDb>();
            }
            catch (Exception e)
            {
                throw new ApplicationException("Error creating table for LearningSessionResultDb: " + e.Message, e);
            }
            try
            {
                await repository.database.CreateTableAsync<LearningSessionResultItemDb>();
            }
            catch (Exception e)
            {
                throw new ApplicationException("Error creating table for LearningSessionResultItemDb: " + e.Message, e);
            }
            try
            {
                await repository.database.CreateTableAsync<LearningCharacterWeightDb>();
            }
            catch (Exception e)
            {
                throw new ApplicationException("Error creating table for LearningCharacterWeightDb: " + e.Message, e);
            }

            return repository;
        }

        /// <summary>
        /// Gets the reference to the repository
        /// </summary>
        public static async ValueTask<LearningSessionsRepository> GetInstanceAsync()
        {
            // Only the first call awaits creation and caches the result in the static field; later
            // calls complete synchronously with the cached instance.
            if (repository == null)
            {
                repository = await CreateInstanceAsync(PlatformHelper.DatabaseFullPath);
            }

            return repository;
        }

        /// <summary>
        /// Sessions come back newest first by descending Id, and no item rows are read.
        /// </summary>
        public async Task<List<LearningSessionResult>> GetAllSessionsWithoutItemsAsync() =>
            (await database.Table<LearningSessionResultDb>().OrderByDescending(session => session.Id).ToListAsync().ConfigureAwait(false)).ToModel();

        public async Task<List<LearningSessionResult>> GetAllSessionsWithItemsAsync()
        {
            List<LearningSessionResultDb> sessionsTable =
                await database.Table<LearningSessionResultDb>().OrderByDescending(session => session.Id).ToListAsync().ConfigureAwait(false);
            // Every item row is loaded in one query and matched to sessions in memory, so each
            // session scans the whole item list; a session with no matching items gets an empty
            // list rather than null.
            List<LearningSessionResultItemDb> itemsTable = await database.Table<LearningSessionResultItemDb>().ToListAsync().ConfigureAwait(false);

            // assigns items to sessions
            var result = new List<LearningSessionResult>(sessionsTable.Count);
            foreach (LearningSessionResultDb sessionDb in sessionsTable)
            {
                LearningSessionResult session = sessionDb.ToModel();
                session.Items = itemsTable.Where(item => item.SessionId == session.Id).Select(item => item.ToModel()).ToList();
                result.Add(session);
            }

            return result;
        }

        public async Task<LearningSessionResult> GetSessionAsync(int id)
        {
            // FirstOrDefaultAsync yields null when no session has this id, while the item query
            // filters by SessionId alone and does not depend on the session row.
            LearningSessionResultDb learningSessionDb =
                await database.Table<LearningSessionResultDb>().FirstOrDefaultAsync(session => session.Id == id).ConfigureAwait(false);
            List<LearningSessionResultItemDb> itemsDb =
                await database.Table<LearningSessionResultItemDb>().Where(item => item.SessionId == id).ToListAsync().ConfigureAwait(false);
            LearningSessionResult result = learningSessionDb.ToModel();
            result.Items = itemsDb.ToModel();

            return result;
        }

        /// <summary>
        /// Returns one row per distinct character, summing answer counts across all sessions. The
        /// left join keeps items whose session row is gone, with null completion times. Column
        /// aliases must match the property names of LearningCharacterBasicStatistics for sqlite-net
        /// to fill them, and the table names in the SQL must match the tables the Db types map to.
        /// </summary>
        public async Task<List<LearningCharacterBasicStatistics>> GetCharactersStatisticsWithoutItemsAsync() =>
            await database.QueryAsync<LearningCharacterBasicStatistics>(@"select
                    LSI.Character AS Character,
                    MIN(LS.SessionCompleted) AS AppeardFirstTime,
                    MAX(LS.SessionCompleted) AS AppeardLastTime,
                    SUM(LSI.CorrectlyAnswered) AS CorrectlyAnswered,
                    SUM(LSI.IncorrectlyAnswered) AS IncorrectlyAnswered
                    from LearningSessionItem LSI
                    left join LearningSession LS
                         on LSI.SessionId = LS.Id
                    GROUP BY LSI.Character");

        public async Task<LearningCharacterBasicStatistics> GetCharacterStatisticsAsync(string character)
        {
            // select for basic information
            var basicStatisticsSelection = await database.QueryAsync<LearningCharacterBasicStatistics>(@"select
                    LSI.Character AS Character,
                    MIN(LS.SessionCompleted) AS AppeardFirstTime,
                    MAX(LS.SessionCompleted) AS AppeardLastTime,
                    SUM(LSI.CorrectlyAnswered) AS CorrectlyAnswered,
                    SUM(LSI.IncorrectlyAnswered) AS IncorrectlyAnswered
                    from LearningSessionItem LSI
                    left join LearningSession LS
                         on LSI.SessionId = LS.Id
                    where LSI.Character = ?", character);
            // The first query has no GROUP BY because it is already filtered to one character, so
            // at most its first row is used.
            LearningCharacterBasicStatistics basicStatistics = basicStatisticsSelection.FirstOrDefault();
            if (basicStatistics == null)
                return basicStatistics;

            // select for all items - for detailed information
            var detailedItemsSelection = await database.QueryAsync<LearningCharacterBasicStatisticsItem>(@"select
                    LSI.Character AS Character,
                    LSI.CharacterGroup AS CharacterGroup,
                    LSI.SessionId AS SessionId,
                    LS.SessionCompleted AS SessionCompleted,
                    LSI.CorrectlyAnswered AS CorrectlyAnswered,
                    LSI.IncorrectlyAnswered AS IncorrectlyAnswered,
                    LSI.AverageAnswerTime AS AverageAnswerTime
                    from LearningSessionItem LSI
                    left join LearningSession LS
                         on LSI.SessionId = LS.Id
                    where LSI.Character = ?
                         and (LSI.CorrectlyAnswered > 0 or LSI.IncorrectlyAnswered > 0)", character);

            // Detail items leave out rows where both counts are zero; such rows still count, as
            // zero, in the sums above, so the item list can be shorter than the number of sessions
            // that contained the character.
            basicStatistics.Items = detailedItemsSelection;

            return basicStatistics;
        }

        /// <summary>
        /// Save or edits data in the database
        /// </summary>
        /// <param name="learningSession">Data, which shall be stored</param>
        public async Task SaveAsync(LearningSessionResult learningSession)
        {
            // A non-positive Id marks a session that was never stored and picks insert over
            // update; an update with an Id that has no row changes nothing.
            bool isNew = learningSession.Id <= 0;
            LearningSessionResultDb learningSessionDb = learningSession.ToDatabase();

            #region insert/update LearningSessionResult

            try
            {
                if (isNew)
                {
                    // insert results
                    await database.InsertAsync(learningSessionDb).ConfigureAwait(false);
                }
                else
                {
                    // edit results
                    await database.UpdateAsync(learningSessionDb).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                throw new ApplicationException("Error saving session", e);
            }

            #endregion insert/update LearningSessionResult

            // For a new session this reads the key the insert wrote back into learningSessionDb,
            // not learningSession, so the items below must use this value and not the model's Id.
            int sessionId = learningSessionDb.Id;

            #region delete original items from LearningSessionResultItems (if already exist)

            // delete original items if the session is edited
            if (!isNew)
            {
                try
                {
                    // An edit replaces the items wholesale: old rows for the session are deleted,
                    // then the current list is inserted, so items dropped from the model do not
                    // remain in the table.
                    await database.Table<LearningSessionResultItemDb>().DeleteAsync(item => item.SessionId == sessionId);
                }
                catch (Exception e)
                {
                    throw new ApplicationException("Error clearing original items from the session", e);
                }
            }

            #endregion delete original items from LearningSessionResultItems (if already exist)

            #region save items for this session to LearningSessionResultItems

            try
            {
                // ToDatabase receives sessionId so each item row is linked to the session saved
                // above; for example, a new session given key 7 gets all its items stored with
                // SessionId 7.
                List<LearningSessionResultItemDb> itemsDb = learningSession.Items.ToDatabase(sessionId);
                await database.InsertAllAsync(itemsDb).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                throw new ApplicationException("Error saving items for the session", e);
            }

            #endregion save items for this session to LearningSessionResultItems
        }

        /// <summary>
        /// Deletes data from database
        /// </summary>
        /// <param name="id">ID of the session to delete</param>
        public async Task DeleteAsync(int id)
        {
            // first delete all items for session
            await database.Table<LearningSessionResultItemDb>().DeleteAsync(item => item.SessionId == id);

            // then delete a session itself
            await database.DeleteAsync<LearningSessionResultDb>(id);
        }

        /// <summary>
        /// Deletes all items and sessions stored in database
        /// </summary>
        public async Task ClearAllAsync()
        {
            // first delete all items
            await database.DeleteAllAsync<LearningSessionResultItemDb>().ConfigureAwait(false);

            // after that sessions
            await database.DeleteAllAsync<LearningSessionResultDb>().ConfigureAwait(false);
        }

        /// <summary>
        /// The whole weights table is read and converted back into a dictionary; an empty table
        /// gives whatever ToModel builds from an empty list.
        /// </summary>
        public async Task<WeightsForCharactersDictionary> GetWeightsFromLastLearning()
        {
            List<LearningCharacterWeightDb> listDb = await database.Table<LearningCharacterWeightDb>().ToListAsync().ConfigureAwait(false);

            return listDb.ToModel();
        }

        /// <summary>
        /// Saving replaces all stored weights: the table is cleared first, then refilled, so
        /// passing null leaves it empty.
        /// </summary>
        public async Task SaveWeightsFromLastLearning(WeightsForCharactersDictionary weightsDictionary)
        {
            // first delete all all weights
            await database.DeleteAllAsync<LearningCharacterWeightDb>().ConfigureAwait(false);

            // then insert new weights in database
            if (weightsDictionary != null)
            {
                // Converts the dictionary entries into rows for a single bulk insert.
                var weightsDb = weightsDictionary.ToDatabase();
                await database.InsertAllAsync(weightsDb).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Performs the same clearing step as SaveWeightsFromLastLearning without inserting
        /// anything afterwards.
        /// </summary>
        public async Task ClearWeightsFromLastLearning()
        {
            // delete all all weights
            await database.DeleteAllAsync<LearningCharacterWeightDb>().ConfigureAwait(false);
        }
    }
}
