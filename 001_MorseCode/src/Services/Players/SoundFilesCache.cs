using System;
using System.IO;
using Xamarin.Essentials;

namespace MorseCode.Services.Players
{
    /// <summary>
    /// Helpers for the temporary sound files kept in the platform cache directory.
    /// </summary>
    public static class SoundFilesCache
    {
        /// <summary>
        /// Created lazily on first use and shared by both random-name helpers.
        /// </summary>
        private static Random random;

        public static string CacheDirectory
        {
            get
            {
                return FileSystem.CacheDirectory;
            }
        }

        /// <summary>
        /// Gets the list of the full path names of the files that are temporarily cached.
        /// </summary>
        /// <returns>The cached files.</returns>
        public static string[] GetCachedFiles()
        {
            try
            {
                // Only the .wav files are listed, so files with other extensions are never cleared
                // by default.
                return Directory.GetFiles(CacheDirectory, "*.wav");
            }
            catch (Exception e)
            {
                throw new Exception("Error getting the list of cached files that should be deleted.", e);
            }
        }

        /// <summary>
        /// Clears the cache directory containing the temporary sound files.
        /// </summary>
        /// <returns>Number of deleted files</returns>
        public static int ClearCachedFiles(string[] filesToBeDeleted = null)
        {
            // A null list means clear every cached .wav file; an empty array deletes nothing and
            // returns 0.
            if (filesToBeDeleted == null)
            {
                filesToBeDeleted = GetCachedFiles();
            }

            #pragma warning disable RECS0092 // Convert field to readonly
            Exception firstException = null;
            #pragma warning restore RECS0092 // Convert field to readonly
            int deletedFilesCount = 0;
            foreach (string file in filesToBeDeleted)
            {
                try
                {
                    // Path.Combine returns the second part unchanged when it is rooted, so both
                    // the full paths from GetCachedFiles and bare file names work here.
                    File.Delete(Path.Combine(FileSystem.CacheDirectory, file));
                    deletedFilesCount++;
                }
                catch (Exception e)
                {
                    // Deletion continues past a failure so one locked file does not keep the rest;
                    // only the first error is kept and thrown at the end.
                    if (firstException == null)
                    {
                        firstException = new Exception("Error deleting a cached file " + file, e);
                    }
                }
            }

            if (firstException != null)
            {
                // When anything failed, the count of files that were deleted is lost, because the
                // method throws instead of returning it.
                throw firstException;
            }

            return deletedFilesCount;
        }

        public static string GetRandomFullPathForCachedFile(string extension = "wav")
        {
            if (random == null)
            {
                random = new Random();
            }

            string fileName = GetRandomFileName(extension);
            return Path.Combine(FileSystem.CacheDirectory, fileName);
        }

        public static string GetRandomFileName(string extension = "wav")
        {
            if (random == null)
            {
                random = new Random();
            }

            // The name is a number from 0 to 99999998 with no check against existing files, so two
            // calls can return the same name.
            return random.Next(99999999) + "." + extension;
        }

        /// <summary>
        /// Returns true only when the file existed and was deleted; a null or empty name, a missing
        /// file or any error gives false.
        /// </summary>
        public static bool TryDeleteTemporaryFile(string fullFileName)
        {
            try
            {
                if (!string.IsNullOrEmpty(fullFileName) && File.Exists(fullFileName))
                {
                    File.Delete(fullFileName);

                    return true;
                }
            }
            catch (Exception)
            {
                // Deleting the sound file generated for outputting the sound is optional. It's probably not going to be a hazzle if it fails and
                // it's not really a fatal error if it cannot be deleted.
            }

            return false;
        }
    }
}
