// Stand-in for the Xamarin.Forms Android platform (Xamarin.Forms.Platform.Android.dll, namespace Xamarin.Forms):
// Forms.Init hands XF core the phone: the UI thread, timers, named sizes, the screen, the system resources,
// the registrations, and the page dialogs answered from the host's queue ("[alert]", "[sheet]", "[prompt]").
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.StandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    /// <summary>
    /// Sets up Xamarin.Forms without a real Android platform: fixed device metrics and font sizes,
    /// a 16 ms polling ticker, and dialogs printed and answered from Phone.NextAnswer instead of
    /// shown.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public static class Forms
    {
        private static readonly object dialogs = new object();

        public static bool IsInitialized { get; private set; }

        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            if (IsInitialized)
                return;
            IsInitialized = true;
            Device.PlatformServices = new PhonePlatformServices();
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, PhoneSystemResources>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            SubscribeDialogs();
        }

        private static void SubscribeDialogs()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(dialogs, Page.AlertSignalName, (page, args) =>
            {
                Phone.Print($"[alert] {args.Title}: {args.Message}");
                var answer = Phone.NextAnswer();
                // The alert gives true only when the queued answer equals the Accept text; no
                // answer counts as cancel.
                args.SetResult(answer != null && answer == args.Accept);
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(dialogs, Page.ActionSheetSignalName, (page, args) =>
            {
                Phone.Print($"[sheet] {args.Title}: {string.Join(", ", args.Buttons)}");
                args.SetResult(Phone.NextAnswer() ?? args.Cancel);
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(dialogs, Page.PromptSignalName, (page, args) =>
            {
                Phone.Print($"[prompt] {args.Title}: {args.Message}");
                args.SetResult(Phone.NextAnswer());
            });
        }

        private class PhoneDeviceInfo : DeviceInfo
        {
            /// <summary>
            /// Fixed values, unlike Android's real display: 1080 / 2.625 ≈ 411.43 and 2340 / 2.625
            /// ≈ 891.43.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 2340);

            public override Size ScaledScreenSize => new Size(411.43, 891.43);

            public override double ScalingFactor => 2.625;
        }

        private class PhoneSystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        private class PhoneTicker : Ticker
        {
            private bool enabled;

            protected override void EnableTimer()
            {
                enabled = true;
                UiThread.Post(async () =>
                {
                    while (enabled)
                    {
                        await Task.Delay(16);
                        if (enabled)
                            SendSignals(-1);
                    }
                });
            }

            protected override void DisableTimer() => enabled = false;
        }

        private class PhonePlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => !UiThread.IsCurrent;

            public string RuntimePlatform => Device.Android;

            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => UiThread.Post(action);

            public Ticker CreateTicker() => new PhoneTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                using var md5 = MD5.Create();
                return string.Concat(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Caption: return 12;
                    case NamedSize.Header: return 96;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Title: return 24;
                    default: return typeof(InputView).IsAssignableFrom(targetElementType) ? 18 : 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri);

            /// <summary>
            /// Throws NotSupportedException here, where Android returns the application's isolated
            /// storage.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

            public void OpenUriAction(Uri uri) => Phone.Print($"[open] {uri}");

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                UiThread.Post(async () =>
                {
                    do
                        await Task.Delay(interval);
                    while (callback());
                });
            }

            public void QuitApplication()
            {
            }

            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                // Nothing is measured: sizes are capped at 100 by 40, so a 300 by 200 constraint
                // gives 100 by 40, where Android measures the native view.
                return new SizeRequest(new Size(Math.Min(widthConstraint, 100), Math.Min(heightConstraint, 40)));
            }
        }
    }
}
