/*
 * Lets an async loop pause and resume: Pause creates a pending task, WaitIfPausedAsync awaits it,
 * and Resume completes it so that every waiter continues.
 */
using System.Threading.Tasks;

namespace MorseCode.Models
{
    public class Pausable
    {
        private TaskCompletionSource<bool> taskCompletionSource;

        public bool IsPaused => taskCompletionSource != null;

        public void Pause()
        {
            if (!IsPaused)
            {
                taskCompletionSource = new TaskCompletionSource<bool>();
            }
        }

        public void Resume()
        {
            if (IsPaused)
            {
                taskCompletionSource.SetResult(true);
                // Cleared after completion so that IsPaused turns false and a later Pause starts a
                // fresh task.
                taskCompletionSource = null;
            }
        }

        public async ValueTask WaitIfPausedAsync()
        {
            if (IsPaused)
            {
                await taskCompletionSource.Task.ConfigureAwait(false);
            }
        }
    }
}
