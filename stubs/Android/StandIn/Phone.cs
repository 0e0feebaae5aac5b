// Stand-in for the phone itself (not an Android API): the device folder, the lines that tell what the
// device shows or does, and the answers the host queues for dialogs and document pickers.
using System;
using System.Collections.Concurrent;
using System.IO;

namespace Android.StandIn
{
    public static class Phone
    {
        private static string folder;

        public static string Folder
        {
            get
            {
                if (folder == null)
                {
                    Folder = Environment.GetEnvironmentVariable("MORSECODE_DEVICE_DIR")
                        ?? Path.Combine(Path.GetTempPath(), "MorseCodeDevice");
                }
                return folder;
            }
            set
            {
                Directory.CreateDirectory(value);
                folder = value;
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateDirectory(Path.Combine(folder, "files")).FullName);
            }
        }

        public static event Action<string> Output;

        public static ConcurrentQueue<string> Answers { get; } = new ConcurrentQueue<string>();

        public static void Print(string line)
        {
            Console.WriteLine(line);
            Output?.Invoke(line);
        }

        public static string NextAnswer()
        {
            return Answers.TryDequeue(out var answer) ? answer : null;
        }
    }
}
