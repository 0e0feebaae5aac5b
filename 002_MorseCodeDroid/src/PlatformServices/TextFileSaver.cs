/*
 * Saves text, a byte array or streamed blocks to a file the user picks through Android's
 * create-document picker, and exposes the wait as an awaitable task. Each public save call stores
 * its content and cancellation token in fields, cancels any pending save's task and calls
 * ShowDialogAsync, which starts the picker and awaits a TaskCompletionSource. The result arrives
 * later in OnActivityResult through MainActivityHelper's callback. It writes the stored content,
 * or passes compressed audio to ComressAndSaveAudio, then completes, cancels or faults that task
 * and clears the fields. Because this state lives in fields, each new save supersedes a pending
 * one.
 */
using Android.Content;
using Android.OS;
using Java.IO;
using MorseCode.Droid.PlatformServices;
using MorseCode.Models;
using MorseCode.Models.Sounds;
using MorseCode.Services;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Encoding = System.Text.Encoding;

[assembly: Xamarin.Forms.Dependency(typeof(MorseCode.Droid.PlatformServices.TextFileSaver))]

namespace MorseCode.Droid.PlatformServices
{
    public class TextFileSaver : ITextFileSaver
    {
        private const string DefaultFileName = "MorseCode";
        /// <summary>
        /// Request code sent with the picker intent; OnActivityResult ignores results that carry
        /// any other code.
        /// </summary>
        private const int CreateFileCode = 1412;

        /// <summary>
        /// Task the current save call awaits; it is replaced per dialog and set to null once the
        /// result has been handled.
        /// </summary>
        private TaskCompletionSource<string> tcs;
        /// <summary>
        /// Set by ShowDialogAsync and read in OnActivityResult to choose between a plain write and
        /// audio compression.
        /// </summary>
        private BinaryFileType lastFileType = BinaryFileType.Txt;

        /// <summary>
        /// Exactly one of these three content fields is set per save call, and the others are
        /// nulled, so the callback can tell which overload started the save.
        /// </summary>
        private string textContentToSave;
        private byte[] binaryContentToSave;
        private IFileContentForWritingProvider fileContentProvider;
        /// <summary>
        /// Stored because the picker result arrives after the save method has returned control, and
        /// the callback still has to check for cancellation.
        /// </summary>
        private CancellationToken lastCancellationToken;

        /// <summary>
        /// Reset to empty at the start of each dialog and returned by GetDebugMessage.
        /// </summary>
        private string debugMessage = "";

        public string GetDebugMessage() => debugMessage;

        public async Task SaveAsync(string content, CancellationToken cancellationToken, string suggestedFileName = null)
        {
            // A token that is already cancelled returns before any dialog opens, so the returned
            // task completes normally rather than as cancelled.
            if (cancellationToken.IsCancellationRequested)
                return;

            lastCancellationToken = cancellationToken;
            // Cancels the task of a save still waiting on its picker, so that caller's await
            // throws instead of hanging; the new dialog then takes over the shared fields and the
            // callback.
            tcs?.TrySetCanceled();
            textContentToSave = content;
            binaryContentToSave = null;
            fileContentProvider = null;
            await ShowDialogAsync(BinaryFileType.Txt, suggestedFileName).ConfigureAwait(false);
        }

        public async Task SaveBinaryAsync(byte[] fileContent, BinaryFileType fileType, CancellationToken cancellationToken, string suggestedFileName = null)
        {
            // Compressed audio has to come from a WavFileContentForWritingProvider, so this check
            // throws even before the token is checked.
            if (fileType == BinaryFileType.WavCompressAsMp4)
                throw new Exception(nameof(BinaryFileType) + "." + nameof(BinaryFileType.WavCompressAsMp4) + " is supported only with IFileContentForWritingProvider and not byte[].");

            if (cancellationToken.IsCancellationRequested)
                return;

            lastCancellationToken = cancellationToken;
            tcs?.TrySetCanceled();
            textContentToSave = null;
            binaryContentToSave = fileContent;
            fileContentProvider = null;
            await ShowDialogAsync(fileType, suggestedFileName).ConfigureAwait(false);
        }
        /// <summary>
        /// Streaming overload; content is pulled block by block from the provider only after the
        /// user has picked a location.
        /// </summary>
        public async Task SaveAsync(IFileContentForWritingProvider fileContentProvider, BinaryFileType fileType, CancellationToken cancellationToken, string suggestedFileName = null)
        {
            if (cancellationToken.IsCancellationRequested)
                return;

            lastCancellationToken = cancellationToken;
            tcs?.TrySetCanceled();
            textContentToSave = null;
            binaryContentToSave = null;
            this.fileContentProvider = fileContentProvider;
            await ShowDialogAsync(fileType, suggestedFileName).ConfigureAwait(false);
        }

        /// <summary>
        /// Maps the file type to an extension and MIME type, opens the picker with a suggested
        /// title and awaits the result task. The await finishes only after OnActivityResult or
        /// ComressAndSaveAudio completes, cancels or faults that task.
        /// </summary>
        private async Task ShowDialogAsync(BinaryFileType fileType, string suggestedFileName = null)
        {
            debugMessage = "";

            // Created before the activity starts, so the callback always has a task to complete.
            this.tcs = new TaskCompletionSource<string>();

            string fileExtension;
            string mimeType = "*/*";

            switch (fileType)
            {
                case BinaryFileType.Wav:
                    fileExtension = "wav";
                    mimeType = "audio/x-wav";
                    break;

                case BinaryFileType.WavCompressAsMp4:
                    fileExtension = "m4a";
                    mimeType = "audio/mp4a-latm";
                    break;

                case BinaryFileType.LearningHistoryJson:
                    fileExtension = "json";
                    mimeType = "application/json";
                    break;

                case BinaryFileType.Txt:
                    fileExtension = "txt";
                    mimeType = "text/plain";
                    break;

                default:
                    throw new Exception($"Unknown value for {nameof(fileType)}: {fileType}");
            }
            this.lastFileType = fileType;

            // With no suggestion and BinaryFileType.Wav, the picker title becomes "MorseCode.wav".
            string fileNameWithoutExtension = suggestedFileName ?? DefaultFileName;

            var intent = new Intent(Intent.ActionCreateDocument);
            intent.AddCategory(Intent.CategoryOpenable);

            intent.SetType(mimeType);
            intent.PutExtra(Intent.ExtraTitle, fileNameWithoutExtension + "." + fileExtension);

            // The callback is registered before the activity starts so the result is routed back
            // to this instance.
            MainActivityHelper.OnActivityResultAction = OnActivityResult;
            MainActivityHelper.StartActivityForResult(intent, CreateFileCode);

            await tcs.Task.ConfigureAwait(false);
        }

        /// <summary>
        /// The user's pick or dismissal arrives here; because the method is async void, all
        /// failures after the picker returns Ok are caught and passed to tcs instead of being
        /// thrown.
        /// </summary>
        public async void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            if (requestCode != CreateFileCode)
                return;

            if (resultCode == Android.App.Result.Canceled)
            {
                CancelSaving();
                return;
            }

            if (resultCode == Android.App.Result.Ok)
            {
                // The token may have been cancelled while the picker was open; then nothing is
                // written.
                if (lastCancellationToken.IsCancellationRequested)
                {
                    CancelSaving();
                    return;
                }

                var uri = data.Data;
                Logger.LogInfo($"Open {uri} for saving");
                try
                {
                    // Compressed audio takes its own path, which completes tcs and does its own
                    // cleanup, hence the early return.
                    if(lastFileType == BinaryFileType.WavCompressAsMp4)
                    {
                        await ComressAndSaveAudio(uri).ConfigureAwait(false);
                        return;
                    }

                    var context = Android.App.Application.Context;
                    var contentResolver = context.ContentResolver;

                    //We have to wrap all these objects that implement IDisposible into 'using',
                    //otherwise the System.Int64 FileDescriptor is unregistered from
                    //IntPtrs (JavaObjectExtensions) and we receive a crash
                    //when the objects are garbage-collected and Dispose is called.
                    //Exception:
                    //Java.Lang.IllegalArgumentException:
                    //'Could not unregister the FileDescriptor with value 46377870. FileDescriptor closed?'
                    using (ParcelFileDescriptor parcelFileDescriptor = contentResolver?.OpenFileDescriptor(uri, "w"))
                    using (var fileOutputStream = new ParcelFileDescriptor.AutoCloseOutputStream(parcelFileDescriptor))
                    {
                        // Used below to truncate the file, so an overwritten longer file keeps no
                        // stale trailing bytes.
                        long totalBytesWritten = 0;
                        if (fileContentProvider != null)
                        {
                            // Writes each block as it arrives. With blocks of 4096, 4096 and 1000
                            // bytes and a cancellation after the second block, the count is 8192
                            // and the file is truncated to that length.
                            while (!fileContentProvider.HasReachedEnd)
                            {
                                byte[] fileContentToWrite = await fileContentProvider.GetNextBlockAndReportProgressAsync().ConfigureAwait(false);

                                // The block already read is dropped; the file is then cut to the
                                // bytes actually written and the task is cancelled.
                                if (lastCancellationToken.IsCancellationRequested)
                                {
                                    tcs.TrySetCanceled();
                                    break;
                                }

                                await fileOutputStream.WriteAsync(fileContentToWrite, 0, fileContentToWrite.Length).ConfigureAwait(false);
                                totalBytesWritten += fileContentToWrite.Length;
                            }

                            // When the loop is not cancelled, the provider's reported Size is used
                            // as the final length in place of the running count.
                            if (!tcs.Task.IsCanceled)
                                totalBytesWritten = fileContentProvider.Size;
                        }
                        else
                        {
                            // Text is encoded as UTF-8, so the length counts bytes, not
                            // characters: "é" is 2 bytes. Null or empty text falls through to the
                            // byte array.
                            byte[] fileContentToWrite = !string.IsNullOrEmpty(textContentToSave)
                                ? Encoding.UTF8.GetBytes(textContentToSave)
                                : binaryContentToSave;

                            totalBytesWritten = fileContentToWrite.Length;
                            await fileOutputStream.WriteAsync(fileContentToWrite, 0, fileContentToWrite.Length).ConfigureAwait(false);
                        }

                        // Flushes before truncating, so the channel sees every written byte.
                        await fileOutputStream.FlushAsync();

                        //If we overwrote an existing file then we must manually reduce the file size.
                        //FileOutputStream does not provide any automatic truncate functionality,
                        //so let us truncate it through the file channel
                        if (fileOutputStream.Channel != null)
                            await fileOutputStream.Channel.TruncateAsync(totalBytesWritten);

                        fileOutputStream.Close();

                        parcelFileDescriptor?.Close();
                        ClearContentThatShouldBeSaved();
                        // TrySetResult does nothing if the loop already cancelled the task, so
                        // that caller still sees cancellation.
                        tcs.TrySetResult(uri.ToString() ?? string.Empty);
                    }
                }
                //This catches only exceptions thrown in this async event hander
                //AFAIK async void unhandled exceptions are rethrown on the next sync context,
                //possibly after the object has already been disposed and thus refuses to rethrow exception.
#pragma warning disable Ex0010 // Exceptions thrown in async void delegate that aren't caught or continued
                catch (Exception ex)
#pragma warning restore Ex0010 // Exceptions thrown in async void delegate that aren't caught or continued
                {
                    Logger.LogError("File saving error", ex);
                    // The caller's await rethrows this exception.
                    tcs.TrySetException(ex);
                }
            }

            // Runs after success or failure: the content references are dropped and the callback
            // is unregistered, so a later result with the same code is not routed here.
            ClearContentThatShouldBeSaved();

            tcs = null;
            MainActivityHelper.OnActivityResultAction = null;
        }

        /// <summary>
        /// Runs the compressor on a thread-pool thread, writing into the picked file's descriptor,
        /// then completes tcs as cancelled or with the URI depending on the token. An exception,
        /// including a failed cast when the provider is not a WavFileContentForWritingProvider,
        /// faults tcs instead.
        /// </summary>
        public async Task ComressAndSaveAudio(Android.Net.Uri uri)
        {
            try
            {
                await Task.Run(async () =>
                {
                    var context = Android.App.Application.Context;
                    var contentResolver = context.ContentResolver;

                    //We have to wrap all these objects that implement IDisposible into 'using',
                    //otherwise the System.Int64 FileDescriptor is unregistered from
                    //IntPtrs (JavaObjectExtensions) and we receive a crash
                    //when the objects are garbage-collected and Dispose is called.
                    //Exception:
                    //Java.Lang.IllegalArgumentException:
                    //'Could not unregister the FileDescriptor with value 46377870. FileDescriptor closed?'
                    using (ParcelFileDescriptor parcelFileDescriptor = contentResolver?.OpenFileDescriptor(uri, "w"))
                    {
                        var compressor = new AudioCompressor();
                        await compressor.CompressAndSaveAsync((WavFileContentForWritingProvider)fileContentProvider, parcelFileDescriptor, lastCancellationToken);
                        parcelFileDescriptor?.Close();
                        ClearContentThatShouldBeSaved();
                    }
                    return;
                }).ConfigureAwait(false);

                if (lastCancellationToken.IsCancellationRequested)
                    tcs.TrySetCanceled();
                else
                    tcs.TrySetResult(uri.ToString() ?? string.Empty);
            }
            catch (Exception ex)
            {
                Logger.LogError("File saving error", ex);
                tcs.TrySetException(ex);
            }

            // Same cleanup as the plain-write path, which returns before reaching its own.
            ClearContentThatShouldBeSaved();

            tcs = null;
            MainActivityHelper.OnActivityResultAction = null;
        }

        /// <summary>
        /// Drops the references so large byte arrays or providers are not held between saves.
        /// </summary>
        private void ClearContentThatShouldBeSaved()
        {
            textContentToSave = null;
            binaryContentToSave = null;
            fileContentProvider = null;
        }

        /// <summary>
        /// Clears content first, then cancels the awaiting caller, then detaches the callback so a
        /// late result is not routed here.
        /// </summary>
        private void CancelSaving()
        {
            ClearContentThatShouldBeSaved();
            tcs.TrySetCanceled();
            tcs = null;
            MainActivityHelper.OnActivityResultAction = null;
        }
    }
}
