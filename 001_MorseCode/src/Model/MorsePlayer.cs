/*
 * Plays a morse string of dots, dashes and spaces as sound and as white flashes on a canvas, on a
 * thread-pool thread so the page stays responsive. Play prepares the canvas and queues the worker,
 * which walks the string, lets ProcessChar sound each symbol and sleeps between symbols. Every UI
 * change is posted back through the dispatcher. Stop and the worker share a flag guarded by
 * _playThreadLock, which CheckForStop reads before and after each symbol, and the canvas is
 * collapsed again when the message ends or playback stops.
 */
using Microsoft.Xna.Framework.Audio;
using System.Windows.Media;
using System.Threading;
using System.Windows.Controls;
using Microsoft.Xna.Framework;

namespace MorseCode.Model
{
    public class MorsePlayer
    {
        private SoundEffect _morseShort;
        private SoundEffect _morseLong;
        private Canvas _flashlightCanvas;
        private ProgressBar _morseProgressBar;
        private object _playThreadLock = new object();
        private int _longWaitTime;
        private int _shortWaitTime;
        private SolidColorBrush _blackBrush = new SolidColorBrush(Colors.Black);
        private SolidColorBrush _whiteBrush = new SolidColorBrush(Colors.White);
        /// <summary>
        /// Gaps in milliseconds: a space waits SPACE_WAIT_TIME and then CHAR_WAIT_TIME like every
        /// character, 900 ms in all; STARTUP_TIME delays the first symbol after Play.
        /// </summary>
        private const int SPACE_WAIT_TIME = 500;
        private const int CHAR_WAIT_TIME = 400;
        private const int STARTUP_TIME = 500;
        private bool _stopNow = false;

        public MorsePlayer(SoundEffect morseShort, SoundEffect morseLong, Canvas flashlightCanvas, ProgressBar morseProgressBar)
        {
            _morseShort = morseShort;
            _morseLong = morseLong;
            _flashlightCanvas = flashlightCanvas;
            // Each symbol holds the flash for the Milliseconds of its clip's Duration, so the
            // light stays white while the sound plays.
            _longWaitTime = morseLong.Duration.Milliseconds;
            _shortWaitTime = morseShort.Duration.Milliseconds;
            _morseProgressBar = morseProgressBar;
        }

        private void ProcessChar(char c)
        {

            if (c == '.')
            {
                // Playing the sound and changing Background run on the UI thread;
                // FrameworkDispatcher.Update pumps XNA so the sound can play outside a game loop.
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    Microsoft.Xna.Framework.FrameworkDispatcher.Update();
                    _morseShort.Play();
                    _flashlightCanvas.Background = _whiteBrush;
                        
                });
                // Sleeping on the worker keeps the canvas white for the clip's length before the
                // black brush is posted. Characters other than '.' and '-' fall through with no
                // sound and no wait here.
                Thread.Sleep(_shortWaitTime);
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    _flashlightCanvas.Background = _blackBrush;
                });
            }
            else if (c == '-')
            {
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    Microsoft.Xna.Framework.FrameworkDispatcher.Update();
                    _morseLong.Play();
                    _flashlightCanvas.Background = _whiteBrush;

                });
                Thread.Sleep(_longWaitTime);
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    _flashlightCanvas.Background = _blackBrush;
                });
            }
        }

        private bool CheckForStop()
        {
            bool retVal;
            // Only the flag read is locked; the canvas reset is posted to the UI thread so the
            // worker can return at once.
            lock (_playThreadLock)
            {
                retVal = _stopNow;
            }

            if (retVal)
            {
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    _flashlightCanvas.Visibility = System.Windows.Visibility.Collapsed;
                    _flashlightCanvas.Background = _blackBrush;

                });
                
            }

            return retVal;
        }

        public void Play(string morseMessage)
        {
            _flashlightCanvas.Visibility = System.Windows.Visibility.Visible;
            _flashlightCanvas.Background = _blackBrush;
            _stopNow = false;
            double progress = 0;
            _morseProgressBar.Value = progress;
            ThreadPool.QueueUserWorkItem(new WaitCallback(ctx =>
                {
                    Thread.Sleep(STARTUP_TIME);
                    int index = 0;
                    foreach (char c in morseMessage)
                    {
                        index++;
                        
                        // Stop is checked before and after each symbol, so a Stop call takes
                        // effect once the current sleep ends.
                        if (CheckForStop())
                        {
                            return;
                        }

                        if (c == ' ')
                        {
                            Thread.Sleep(SPACE_WAIT_TIME);
                        }
                        else
                        {
                            this.ProcessChar(c);
                        }

                        if (CheckForStop())
                        {
                            return;
                        }
                        Thread.Sleep(CHAR_WAIT_TIME);
                        System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                // Progress is index over the string length, e.g. the second of
                                // four characters gives 0.5.
                                progress = (double)index / morseMessage.Length;
                                _morseProgressBar.Value = progress;  
                            });
                    }

                    System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        this._flashlightCanvas.Visibility = System.Windows.Visibility.Collapsed;
                        this._flashlightCanvas.Background = _blackBrush;

                    });
                }));
        }

        public void Stop()
        {
            // Only sets the flag; the worker notices it at its next CheckForStop and then hides
            // the canvas.
            lock (_playThreadLock)
            {
                this._stopNow = true;
            }
        }
          
    }
}
