/*
 * Checks the custom views and value converters in isolation. It then builds every page and popup
 * type in the app's `MorseCode.Views` namespaces to catch constructor failures. Parameterless
 * types are found by reflection. Types that need arguments are added by hand with real view models
 * over fresh settings. All of them are built on the UI thread, and the failures are reported
 * together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.StandIn;
using MorseCode.Models;
using MorseCode.Services;
using MorseCode.Services.Settings;
using MorseCode.Services.SimpleCiphers;
using MorseCode.ValueConverters;
using MorseCode.ViewModels;
using MorseCode.Views;
using MorseCode.Views.Learning;
using MorseCode.Views.Settings;
using MorseCode.Views.Translating;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xunit;

namespace MorseCode.Tests
{
    public class ViewsTests
    {
        [Fact]
        public void LazyViewLoadsItsViewOnceWhenItBecomesVisible()
        {
            int loads = 0;
            // The inner view must stay unbuilt while hidden. After that it is built once and kept
            // across later hide and show cycles.
            var lazy = new VisibilityLazyView<Label> { IsVisible = false, ActionAfterViewIsLoaded = () => loads++ };
            Assert.Null(lazy.InnerView);

            lazy.IsVisible = true;
            var view = lazy.InnerView;
            lazy.IsVisible = false;
            lazy.IsVisible = true;

            Assert.NotNull(view);
            Assert.Same(view, lazy.Content);
            Assert.Same(view, lazy.InnerView);
            Assert.Equal(1, loads);
        }

        /// <summary>
        /// Two nulls count as equal, while a code compared with null does not. The not-equal
        /// converter must always give the opposite.
        /// </summary>
        [Theory]
        [InlineData(".-", ".-", true)]
        [InlineData(".-", "-...", false)]
        [InlineData(".-", null, false)]
        [InlineData(null, null, true)]
        public void PlayedCodeShowsStopElsePlay(string code, string played, bool equal)
        {
            var values = new object[] { code, played };

            Assert.Equal(equal, new AllStringsEqualsMutiConvertor().Convert(values, typeof(bool), null, null));
            Assert.Equal(!equal, new AllStringsAreNotEqualMutiConvertor().Convert(values, typeof(bool), null, null));
        }

        /// <summary>
        /// A null among the values makes the result false.
        /// </summary>
        [Theory]
        [InlineData(true, true, true)]
        [InlineData(true, false, false)]
        [InlineData(true, null, false)]
        public void AllTrueOnlyWhenEveryValueIsTrue(object first, object second, bool expected)
        {
            Assert.Equal(expected, new AllTrueMultiConverter().Convert(new[] { first, second }, typeof(bool), null, null));
        }

        /// <summary>
        /// Empty and null parts are dropped, and the rest are joined with `Environment.NewLine`.
        /// </summary>
        [Theory]
        [InlineData("QRL", "Are you busy?", "QRL\nAre you busy?")]
        [InlineData("QRL", null, "QRL")]
        [InlineData("", "Are you busy?", "Are you busy?")]
        public void ConcatLinesSkipsEmptyValues(string meaning, string question, string expected)
        {
            var text = new ConcatLinesMultiConverter().Convert(new object[] { meaning, question }, typeof(string), null, null);

            Assert.Equal(expected.Replace("\n", Environment.NewLine), text);
        }

        /// <summary>
        /// With no mnemonics, the meaning spans both columns.
        /// </summary>
        [Theory]
        [InlineData("Al-pha", 1)]
        [InlineData("", 2)]
        [InlineData(null, 2)]
        public void MeaningSpansMnemonicsColumnWhenThereAreNone(string mnemonics, int span)
        {
            Assert.Equal(span, new MnemonicsToColSpanConverter().Convert(mnemonics, typeof(int), null, null));
        }

        [Fact]
        public void EveryPageInTheBuildConstructs()
        {
            TestPhone.StartApp();
            // Collects concrete, non-generic pages and popups from the app assembly that have a
            // parameterless constructor.
            var pageTypes = typeof(App).Assembly.GetTypes()
                .Where(type => type.Namespace?.StartsWith("MorseCode.Views") == true && !type.IsAbstract && !type.ContainsGenericParameters)
                .Where(type => typeof(Page).IsAssignableFrom(type) || typeof(BasePopup).IsAssignableFrom(type))
                .Where(type => type.GetConstructor(Type.EmptyTypes) != null)
                .ToList();
            var pages = pageTypes.Select(type => (type.Name, (Func<object>)(() => Activator.CreateInstance(type)))).ToList();
            // Pages whose constructors take arguments are added by hand.
            pages.Add((nameof(CustomSpeedEditorPage), () => new CustomSpeedEditorPage(new CustomSpeedEditorViewModel())));
            pages.Add((nameof(DecryptMessagePage), () => new DecryptMessagePage(
                DecryptMessagePreviewer.CreatePreviewer("Lxfopv", new VigenereCipher(new List<MorseCodeItem>())))));
            var settings = new ApplicationSettings(new SettingsRepository());
            var toast = DependencyService.Get<IToast>();
            pages.Add((nameof(GenerateAudioFile), () => new GenerateAudioFile(
                new GenerateAudioFileViewModel(".-", "A", settings, DependencyService.Get<ITextFileSaver>(), toast))));
            pages.Add((nameof(DesignCustomLevel), () => new DesignCustomLevel(new LearningViewModel(settings, toast))));

            // Construction runs on the UI thread. Each exception becomes a message with the type
            // name and its innermost message, so one failure does not hide the others.
            var failures = UiThread.Invoke(() => pages.Select(page =>
            {
                try
                {
                    page.Item2();
                    return null;
                }
                catch (Exception e)
                {
                    return $"{page.Item1}: {e.GetBaseException().Message}";
                }
            }).Where(failure => failure != null).ToList());

            // Requires more than ten discovered types, so a broken reflection filter cannot pass
            // by finding nothing.
            Assert.True(pageTypes.Count > 10, string.Join(", ", pageTypes.Select(type => type.Name)));
            Assert.True(failures.Count == 0, string.Join(Environment.NewLine, failures));
        }
    }
}
