/*
 * Shows an animated icon for the current answer, picking the correct or incorrect image from the
 * bound LearningViewModel. StartAnimationAsync runs a short fade-in for a correct answer, or a
 * longer fade-in with rotation for an incorrect one. When a hide time is given, it then waits and
 * fades the icon out so it is gone at about that time. StartAnimationAsync, StopAnimation and
 * Dispose share one CancellationTokenSource, and cancelling it stops the running animations. The
 * shouldImageDisappear flag, set at start, decides the icon's final opacity on both the normal
 * path and the stop path.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MorseCode.Services;
using MorseCode.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views.Learning
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnswerEvaluation : StackLayout, IDisposable
    {
        private bool shouldImageDisappear;

        private CancellationTokenSource? cts;

        private LearningViewModel? ViewModel => BindingContext as LearningViewModel;

        public AnswerEvaluation()
        {
            InitializeComponent();

            SizeChanged += (sender, args) =>
            {
                // Every size change applies the same size state to both icons, based on a window
                // height above 330.
                var sizeCategory = (PlatformHelper.WindowHeight > 330) ? "LargeScreen" : "SmallScreen";
                VisualStateManager.GoToState(correctAnswerIcon, sizeCategory);
                VisualStateManager.GoToState(incorrectAnswerIcon, sizeCategory);
            };
        }

        private double GetFinalOpacity()
        {
            return shouldImageDisappear ? 0 : 1;
        }

        private Image GetAnimatedImage()
        {
            // A missing view model or any evaluation other than true falls back to the incorrect
            // icon.
            if (ViewModel?.IsAnswerEvaluatedAsCorrect != true)
                return incorrectAnswerIcon;

            return correctAnswerIcon;
        }

        public async Task StartAnimationAsync(int? hideImageAfterMs)
        {
            cts = new CancellationTokenSource();
            var token = cts.Token;

            // A null, zero or negative value keeps the icon visible at the end.
            shouldImageDisappear = hideImageAfterMs.HasValue && hideImageAfterMs.Value > 0;

            try
            {
                if (ViewModel == null || ViewModel.CurrentState != LearningViewModel.State.AnswerEvaluated)
                    return;

                var animatedImage = GetAnimatedImage();
                // Cancelling the token stops any FadeTo, ScaleTo or RotateTo running on the chosen
                // image.
                token.Register(() => animatedImage.CancelAnimations());

                int initialAnimationLength;
                if (ViewModel.IsAnswerEvaluatedAsCorrect)
                {
                    initialAnimationLength = 150;
                    await FadeInAnimationAsync(animatedImage, token);
                }
                else
                {
                    // This matches the rotate animation's two phases: 1100 ms, then 550 ms.
                    initialAnimationLength = 150 + 1500;
                    await FadeInAndRotateAnimationAsync(animatedImage, token);
                }

                if (shouldImageDisappear)
                {
                    // The added 150 is the fade-out length. For example, with 2000 ms a correct
                    // answer waits 2000-(150+150)=1700 ms, and an incorrect one waits
                    // 2000-(1650+150)=200 ms.
                    var remainingTimeToWait = hideImageAfterMs!.Value - (initialAnimationLength + 150);

                    if (!token.IsCancellationRequested && remainingTimeToWait > 0)
                        await Task.Delay(remainingTimeToWait, token);

                    if (!token.IsCancellationRequested)
                        await FadeOutAnimationAsync(animatedImage);
                }

                // Applied even after a cancelled animation, so the icon does not stay at a partial
                // opacity.
                animatedImage.Opacity = GetFinalOpacity();
            }
            catch (TaskCanceledException)
            {
                // Do nothing
            }
            catch (OperationCanceledException)
            {
                // Do nothing
            }
            catch (Exception exception)
            {
                Logger.LogError("Error in StartAnimationAsync", exception);
            }
        }

        private async Task FadeInAnimationAsync(Image animatedImage, CancellationToken cancellationToken)
        {
            // Resetting the start pose makes every run begin from the same state.
            animatedImage.Opacity = 0;
            animatedImage.Scale = 0.8;

            if (!cancellationToken.IsCancellationRequested)
            {
                await Task.WhenAll(
                    animatedImage.FadeTo(1, 150),
                    animatedImage.ScaleTo(1, 150));
            }
        }

        private async Task FadeInAndRotateAnimationAsync(Image animatedImage, CancellationToken cancellationToken)
        {
            animatedImage.Opacity = 0;
            animatedImage.Scale = 0.7;
            animatedImage.Rotation = -20;

            if (!cancellationToken.IsCancellationRequested)
            {
                await Task.WhenAll(
                    animatedImage.FadeTo(1, 1100),
                    animatedImage.RotateTo(20, 1100),
                    animatedImage.ScaleTo(1.2, 1100));
            }

            // The second phase settles the overshoot (20 degrees, scale 1.2) back to its rest
            // pose.
            if (!cancellationToken.IsCancellationRequested)
            {
                await Task.WhenAll(
                    animatedImage.RotateTo(0, 550),
                    animatedImage.ScaleTo(1, 550));
            }
        }

        private async Task FadeOutAnimationAsync(Image animatedImage)
        {
            await Task.WhenAll(
                animatedImage.FadeTo(0, 150),
                animatedImage.ScaleTo(0.7, 150));
        }

        public void StopAnimation()
        {
            // Cancel runs the registered CancelAnimations callback before the source is disposed.
            cts?.Cancel();
            cts?.Dispose();
            cts = null;

            // Stopped animations leave partial values, so the icon is snapped to its end pose.
            SetImageForEndOfAnimation();
        }

        public void SetImageForEndOfAnimation()
        {
            var animatedImage = GetAnimatedImage();

            animatedImage.Rotation = 0;
            animatedImage.Scale = 1;
            animatedImage.Opacity = GetFinalOpacity();
        }

        public void Dispose()
        {
            // Unlike StopAnimation, this leaves the icon's pose unchanged.
            cts?.Cancel();
            cts?.Dispose();
            cts = null;
        }
    }
}
