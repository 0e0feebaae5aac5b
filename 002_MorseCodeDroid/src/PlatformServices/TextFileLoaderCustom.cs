/*
 * Lets the user pick a document through the system picker and returns its content decoded as UTF-8
 * text. ChooseFileAndLoadAsync saves the token, options and required extension in fields, routes
 * activity results to OnActivityResult through MainActivityHelper, and starts the picker. It then
 * awaits a TaskCompletionSource that OnActivityResult completes. That handler checks the chosen
 * name's extension and may ask the user to confirm a large file before reading all bytes. Only one
 * request is tracked at a time: starting a new one cancels the pending one's task.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Text;

using Android.App;
using Java.IO;
using Android.Net;
using Android.OS;
using Android.Content;
using Android.Content.Res;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Extensions;

using MorseCode.Services;


[assembly: Dependency(typeof(MorseCode.Droid.PlatformServices.TextFileLoaderCustom))]

namespace MorseCode.Droid.PlatformServices
{
    public class TextFileLoaderCustom : ITextFileLoader
    {
        private const string MimeAllFiles = "*/*";
        private const string FilePickerTitle = "Select file";
        /// <summary>
        /// Matched in OnActivityResult so that only this picker's result is handled.
        /// </summary>
        private const int OpenFileCode = 1413;
        private const int FlagVirtualDocument = 512; // DocumentsContract.Document.FLAG_VIRTUAL_DOCUMENT
        private const string ColumnDisplayName = "_display_name"; // OpenableColumns.DISPLAY_NAME


        public int? ShowWarningForTextsLongerThan { get; set; }

        public string LongTextWarningTitle { get; set; }

        public string LongTextWarningMessage { get; set; }

        public string LongTextWarningOkButtonTitle { get; set; }

        public string LongTextWarningCancelButtonTitle { get; set; }


        /// <summary>
        /// Pending result of the current pick. It is replaced on each call and set to null once the
        /// call returns, so the null-conditional calls in OnActivityResult drop any result that
        /// arrives later.
        /// </summary>
        private TaskCompletionSource<FileLoaderResult> tcs;

        /// <summary>
        /// Saved per call because OnActivityResult runs later as a callback and has no other access
        /// to these values.
        /// </summary>
        private CancellationToken lastCancellationToken;
        private FileLoaderOptions lastOptions;
        private string lastRequiredFileExtension;


        public async Task<FileLoaderResult> ChooseFileAndLoadAsync(BinaryFileType fileType, CancellationToken cancellationToken, FileLoaderOptions options = null)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return new FileLoaderResult(FileLoaderResult.ResultType.Error);
            }

            string requiredFileExtension;
            switch (fileType)
            {
                case BinaryFileType.Wav:
                    requiredFileExtension = "wav";
                    break;

                case BinaryFileType.LearningHistoryJson:
                    requiredFileExtension = "json";
                    break;

                case BinaryFileType.Txt:
                    requiredFileExtension = "txt";
                    break;

                default:
                    // An unknown file type throws before any field changes or the picker opens.
                    throw new Exception($"Unknown value for {nameof(fileType)}: {fileType}");
            }

            lastCancellationToken = cancellationToken;
            lastOptions = options;
            lastRequiredFileExtension = requiredFileExtension;

            // A still-pending earlier pick is completed as cancelled before the new source
            // replaces it.
            tcs?.TrySetCanceled();
            tcs = new TaskCompletionSource<FileLoaderResult>();

            // This only logs a warning; the picker is started on whichever thread this runs on.
            if (!MainThread.IsMainThread)
            {
                Logger.LogWarning($"{nameof(ChooseFileAndLoadAsync)} is not running on the main thread.");
            }

            Intent intent = new Intent(Intent.ActionOpenDocument);
            // Any type may be picked; the required type is enforced afterwards by name in
            // CheckExtension.
            intent.SetType(MimeAllFiles);

            intent.PutExtra(Intent.ExtraAllowMultiple, false);
            intent.PutExtra(Intent.ExtraMimeTypes, new[] { MimeAllFiles });

            // Set before the activity starts so the result reaches this instance; it is cleared
            // after the await.
            MainActivityHelper.OnActivityResultAction = OnActivityResult;

            Intent chooserIntent = Intent.CreateChooser(intent, FilePickerTitle);
            MainActivityHelper.StartActivityForResult(chooserIntent, OpenFileCode);

            // ConfigureAwait(false) lets the rest, including clearing tcs and the callback, run on
            // whichever thread completed the task.
            var result = await tcs.Task.ConfigureAwait(false);

            if (tcs.Task.IsCanceled || result == null)
            {
                result = new FileLoaderResult(FileLoaderResult.ResultType.Cancel);
            }

            tcs = null;
            MainActivityHelper.OnActivityResultAction = null;

            return result;
        }


        /// <summary>
        /// An async void activity-result callback that reports every outcome through tcs and
        /// catches read failures to set them as the task's exception. Other request codes are
        /// ignored, and result codes other than Ok or Canceled leave tcs untouched.
        /// </summary>
        public async void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (requestCode == OpenFileCode)
            {
                if (resultCode == Result.Canceled)
                {
                    FileLoaderResult fileLoaderResult = new FileLoaderResult(FileLoaderResult.ResultType.Cancel);
                    tcs?.TrySetResult(fileLoaderResult);
                }
                else if (resultCode == Result.Ok)
                {
                    // The token is checked only after the picker returns, so a cancellation during
                    // picking shows up as a cancelled task here.
                    if (lastCancellationToken.IsCancellationRequested)
                    {
                        tcs?.TrySetCanceled();
                        return;
                    }

                    Android.Net.Uri uri = data.Data;
                    Services.Logger.LogInfo($"Open {uri} for reading");
                    TestAndLogVirtualFile(uri);

                    // The display name is preferred. The raw URI text is used when the query fails
                    // or returns nothing.
                    if (!CheckExtension(GetColumnValue(uri, ColumnDisplayName) ?? uri.ToString(), lastRequiredFileExtension))
                    {
                        tcs?.TrySetResult(new FileLoaderResult(FileLoaderResult.ResultType.CanceledWrongFileTypeSelected));
                        return;
                    }

                    try
                    {
                        var contentResolver = Android.App.Application.Context.ContentResolver;
                        using (ParcelFileDescriptor parcelFileDescriptor = contentResolver?.OpenFileDescriptor(uri, "r"))
                        using (var fileInputStream = new FileInputStream(parcelFileDescriptor.FileDescriptor))
                        {
                            // May show a dialog and wait for the user's answer before anything is
                            // read.
                            if (!await CheckIfFileIsNotTooLarge(fileInputStream, lastOptions))
                            {
                                // Declining the warning gives a plain Cancel, the same result as
                                // closing the picker.
                                FileLoaderResult fileLoaderResult = new FileLoaderResult(FileLoaderResult.ResultType.Cancel);
                                tcs.TrySetResult(fileLoaderResult);
                                return; // Exit the method early
                            }

                            var allBytes = ReadAllBytes(fileInputStream);
                            // The bytes are decoded as UTF-8 whatever the file type, and GetString
                            // keeps a leading byte order mark as U+FEFF in the text.
                            string content = Encoding.UTF8.GetString(allBytes);
                            fileInputStream.Close();
                            parcelFileDescriptor?.Close();

                            var result = FileLoaderResult.Ok(content);
                            tcs?.TrySetResult(result);
                        }
                    }
                    catch (Exception exception)
                    {
                        Services.Logger.LogError($"File saving error: {exception.Message}", exception);
                        tcs?.TrySetException(exception);
                    }
                }

                return;
            }
        }

        /// <summary>
        /// Reads in 1024-byte chunks until Read returns -1 at end of stream, and returns everything
        /// collected. An empty stream gives an empty array.
        /// </summary>
        public static byte[] ReadAllBytes(Java.IO.InputStream inputStream)
        {
            byte[] buffer = new byte[1024];
            int bytesRead;
            using (Java.IO.ByteArrayOutputStream byteArrayOutputStream = new Java.IO.ByteArrayOutputStream())
            {
                while ((bytesRead = inputStream.Read(buffer, 0, 1024)) != -1)
                {
                    byteArrayOutputStream.Write(buffer, 0, bytesRead);
                }

                return byteArrayOutputStream.ToByteArray();
            }
        }

        /// <summary>
        /// Accepts a name that ends with the extension, or whose text after the last dot starts
        /// with the extension followed by " (" or "(". For example, "notes.txt (1)" splits into
        /// "notes" and "txt (1)" and passes, while "notes.md" fails.
        /// </summary>
        private bool CheckExtension(string name, string requiredExtension)
        {
            if (name.EndsWith(requiredExtension, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // Split always returns at least one element, so with no dot the last part is the whole
            // name.
            string[] nameParts = name.Split(new char[] { '.' }, StringSplitOptions.None);
            //First value will be everything from file path before first '.'
            //Second value will be the file extension if it is only one
            if (nameParts?.Length > 0)
            {
                name = nameParts.Last();
            }

            return name.StartsWith($"{requiredExtension} (", StringComparison.OrdinalIgnoreCase) ||
                   name.StartsWith($"{requiredExtension}(", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns true, meaning proceed, when no threshold is set or the size cannot be read. It
        /// returns false only when the file exceeds the threshold and the user chooses the cancel
        /// button.
        /// </summary>
        private async ValueTask<bool> CheckIfFileIsNotTooLarge(FileInputStream fileInputStream, FileLoaderOptions options)
        {
            if (options == null || options.ShowWarningForTextsLongerThan == null)
            {
                return true;
            }

            long fileSizeInBytes;
            try
            {
                //in trus https://stackoverflow.com/questions/42783399/xamarin-android-how-to-get-the-file-size-when-i-read-a-file-using-inputstream
                fileSizeInBytes = fileInputStream.Channel.Size();
            }
            catch (Exception e)
            {
                Logger.LogError($"Error checking file size: {e.Message}", e);
                return true;
            }

            // For example, with a threshold of 100000 a 250000-byte file shows the dialog, and
            // 250000 fills {0} in the message format.
            if (fileSizeInBytes > options.ShowWarningForTextsLongerThan.Value)
            {
                string message = string.Format(options.LongTextWarningMessage, fileSizeInBytes);

                //only if we are on the main page, the `DisplayAlert` will actually work
                //if we are in another page `Xamarin.Forms.Shell.Current.CurrentPage.DisplayAlert` the app will crash because `DisplayAlert` method is not impletemted for this page
                bool answer = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(options.LongTextWarningTitle, message, options.LongTextWarningOkButtonTitle, options.LongTextWarningCancelButtonTitle);
                if (answer == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Diagnostic only: the result is logged and never changes how the file is read, and query
        /// errors are logged rather than thrown.
        /// </summary>
        private void TestAndLogVirtualFile(Android.Net.Uri uri)
        {
            try
            {
                if (IsVirtualFile(uri))
                {
                    Services.Logger.LogWarning($"The file is virtual: {uri}");
                }
                else
                {
                    Services.Logger.LogInfo($"The file is not virtual: {uri}");
                }
            }

            //java.io.FileNotFoundException: Could not open ... on a character device
            //System.ArgumentException
            catch (Exception e)
            {
                Services.Logger.LogError($"Cannot test if the file is virtual: {e.Message}", e);
            }
        }

        /// <summary>
        /// Reads the document's flags column as text and tests the virtual-document bit. A missing,
        /// empty or non-numeric value counts as not virtual. For example, flags 513 includes 512
        /// and is virtual, while 1 is not.
        /// </summary>
        private bool IsVirtualFile(Android.Net.Uri uri)
        {
            // https://stackoverflow.com/a/53541205

            string value = GetColumnValue(uri, "flags");
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            if (int.TryParse(value, out var flagsInt))
            {
                return (flagsInt & FlagVirtualDocument) == FlagVirtualDocument;
            }

            return false;
        }



        /// <summary>
        /// Asks the resolver which stream types the document can be opened as and opens the first
        /// one. It returns null when none are offered.
        /// </summary>
        private Stream GetVirtualFileStream(Android.Net.Uri uri)
        {
            ContentResolver resolver = Android.App.Application.Context.ContentResolver;

            var streamTypes = resolver.GetStreamTypes(uri, MimeAllFiles);
            if (streamTypes == null || streamTypes.Length < 1)
            {
                return null;
            }

            var mimeTypeVirt = streamTypes[0];

            var stream = resolver.OpenTypedAssetFileDescriptor(uri, mimeTypeVirt, null).CreateInputStream();
            return stream;
        }

        /// <summary>
        /// Any exception and any empty value both become null, so callers can use ?? to fall back.
        /// </summary>
        private string GetColumnValue(Android.Net.Uri contentUri, string column, string selection = null, string[] selectionArgs = null)
        {
            try
            {
                var result = QueryContentResolverColumn(contentUri, column, selection, selectionArgs);
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Queries a single column and reads it from the first row only. It returns null when the
        /// cursor is null or empty, or when the column is missing. The using block disposes the
        /// cursor on every path.
        /// </summary>
        private string QueryContentResolverColumn(Android.Net.Uri contentUri, string columnName, string selection = null, string[] selectionArgs = null)
        {
            string result = null;
            var projection = new[] { columnName };

            ContentResolver contentResolver = Android.App.Application.Context.ContentResolver;

            using (var cursor = contentResolver.Query(contentUri, projection, selection, selectionArgs, null))
            {
                if (cursor != null && cursor.MoveToFirst())
                {
                    var index = cursor.GetColumnIndex(columnName);
                    if (index != -1)
                    {
                        result = cursor.GetString(index);
                    }
                }

                return result;
            }
        }
    }
}
