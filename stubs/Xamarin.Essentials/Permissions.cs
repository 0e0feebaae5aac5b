// Stand-in for Xamarin.Essentials.Permissions: a permission is granted when the app's AndroidManifest.xml
// (next to the program) declares the Android permissions it needs, otherwise denied. Until the user allows
// it, a request asks as the system dialog does ("[permission] <name>"): the queued answer "Deny" refuses, and
// the refusal is kept in the device folder for later checks; any other answer, or none, allows.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.StandIn;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Denied,
        Granted,
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message)
            : base(message)
        {
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<T>() where T : BasePermission, new() => new T().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<T>() where T : BasePermission, new() => new T().RequestAsync();

        public abstract class BasePermission
        {
            private string AnswerFile => Path.Combine(Phone.Folder, "permission." + GetType().Name);

            protected abstract string[] AndroidPermissions { get; }

            public Task<PermissionStatus> CheckStatusAsync()
            {
                var manifest = Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");
                XNamespace android = "http://schemas.android.com/apk/res/android";
                var declared = File.Exists(manifest)
                    ? XDocument.Load(manifest).Descendants("uses-permission").Select(e => (string)e.Attribute(android + "name"))
                    : Enumerable.Empty<string>();
                bool refused = File.Exists(AnswerFile) && File.ReadAllText(AnswerFile) == "Deny";
                return Task.FromResult(!refused && AndroidPermissions.All(declared.Contains) ? PermissionStatus.Granted : PermissionStatus.Denied);
            }

            public Task<PermissionStatus> RequestAsync()
            {
                if (!File.Exists(AnswerFile) || File.ReadAllText(AnswerFile) == "Deny")
                {
                    Phone.Print($"[permission] {GetType().Name}");
                    File.WriteAllText(AnswerFile, Phone.NextAnswer() == "Deny" ? "Deny" : "Allow");
                }
                return CheckStatusAsync();
            }
        }

        public class Flashlight : BasePermission
        {
            protected override string[] AndroidPermissions => new[] { "android.permission.CAMERA", "android.permission.FLASHLIGHT" };
        }
    }
}
