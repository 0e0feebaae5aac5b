/*
 * Encodes raw PCM audio from a WAV content provider into AAC and muxes it into an MPEG-4 container
 * that ends up in a ParcelFileDescriptor. The descriptor overload picks the output path. On
 * Android 8 and later the muxer writes straight to the descriptor. On older versions it writes to
 * a randomly named cache file, whose bytes are then copied into the descriptor before the file is
 * deleted. The muxer overload runs the MediaCodec loop: it feeds input buffers, drains output
 * buffers into the muxer, and releases both the codec and the muxer. Cancellation is checked
 * throughout and ends the work early without throwing.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Threading;

using Android.Media;
using Android.OS;

using Java.Nio;

using MorseCode.Models.Sounds;
using MorseCode.Services.Players;


namespace MorseCode.Droid.PlatformServices
{
    public class AudioCompressor
    {
        /// <summary>
        /// Passed both to the output format and to CreateEncoderByType, so the encoder and the
        /// declared output format always agree on the AAC type.
        /// </summary>
        public const string COMPRESSED_AUDIO_FILE_MIME_TYPE = "audio/mp4a-latm";
        /// <summary>
        /// Target encoder bit rate in bits per second (64 kbit/s), applied through KeyBitRate.
        /// </summary>
        public const int COMPRESSED_AUDIO_FILE_BIT_RATE = 64000;
        /// <summary>
        /// MediaCodec reads dequeue timeouts in microseconds, so each DequeueInputBuffer or
        /// DequeueOutputBuffer call waits up to 5000 µs, which is 5 ms.
        /// </summary>
        public const int CODEC_TIMEOUT_IN_MS = 5000;


        /// <summary>
        /// Chooses direct or temporary-file muxing and runs the encoder. It copies the temporary
        /// file only when one was used and the token is not cancelled. The finally block removes
        /// that file even when encoding or copying throws.
        /// </summary>
        public async Task CompressAndSaveAsync(WavFileContentForWritingProvider wavContentProvider, ParcelFileDescriptor outputFileParcelDescriptor, CancellationToken cancellationToken)
        {
            // Before Android 8 the muxer is given a file path instead of the descriptor, so a copy
            // step is needed afterwards.
            bool requiredMuxingToTemporaryFile = !AndroidUtils.IsAtLeastAndroid8;
            string temporaryFilePath = null;

            MediaMuxer mux;
            if (!requiredMuxingToTemporaryFile)
            {
                mux = new MediaMuxer(outputFileParcelDescriptor.FileDescriptor, MuxerOutputType.Mpeg4);
            }
            else
            {
                temporaryFilePath = SoundFilesCache.GetRandomFullPathForCachedFile("m4a"); //the file name is random to make it impossible for an android app to read this file directly, because it known the file path only as self
                mux = new MediaMuxer(temporaryFilePath, MuxerOutputType.Mpeg4);
            }

            try
            {
                // The muxer is stopped and released inside this call, so the temporary file is
                // complete before the copy reads it.
                await CompressAndSaveAsync(wavContentProvider, mux, cancellationToken);

                // On cancellation the copy is skipped, so the descriptor receives nothing through
                // this path.
                if (requiredMuxingToTemporaryFile && !cancellationToken.IsCancellationRequested)
                {
                    await CopyContentFromTemporaryFileAsync(temporaryFilePath, outputFileParcelDescriptor, cancellationToken);
                }
            }
            finally
            {
                if (requiredMuxingToTemporaryFile)
                {
                    SoundFilesCache.TryDeleteTemporaryFile(temporaryFilePath);
                }
            }
        }

        /// <summary>
        /// Each pass fills every free input buffer with the next WAV block until the source ends.
        /// It then drains output buffers into the muxer until none is ready within the timeout.
        /// Passes repeat until an output buffer carries the end-of-stream flag. The track is added
        /// and the muxer started when the codec reports its output format.
        /// </summary>
        public async Task CompressAndSaveAsync(WavFileContentForWritingProvider wavContentProvider, MediaMuxer mux, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }
            // The header is skipped first so that only sample bytes reach the encoder.
            wavContentProvider.SkipWavHeader();
            // The channel count is fixed at 1, so the input is encoded as mono at the WAV's sample
            // rate.
            var oFormat = MediaFormat.CreateAudioFormat(COMPRESSED_AUDIO_FILE_MIME_TYPE, wavContentProvider.SamplesPerSecond, 1);
            oFormat.SetInteger("aac-profile", 2); // 2 for AACObjectLC, do not use `MediaCodecProfileType.Aacobjectlc` because it interprit the `(int)` conversion wrongly on Android 6, but Android 11 works great
            oFormat.SetInteger(MediaFormat.KeyBitRate, COMPRESSED_AUDIO_FILE_BIT_RATE);
            oFormat.SetInteger("max-input-size", 16384); //https://developer.android.com/reference/android/media/MediaFormat#KEY_MAX_INPUT_SIZE - used when encoding a raw audio buffer. 

            var codec = MediaCodec.CreateEncoderByType(COMPRESSED_AUDIO_FILE_MIME_TYPE); //throws IllegalArgumentException when the provided argument is not a valid mime type supported by MediaCodec class
            try
            {
                // Configure and Start must come before the buffer arrays are fetched. The arrays
                // are read once and indexed by what the dequeue calls return.
                codec.Configure(oFormat, null, null, MediaCodecConfigFlags.Encode);
                codec.Start();
                ByteBuffer[] codecInputBuffers = codec.GetInputBuffers(); // Note: Array of buffers
                ByteBuffer[] codecOutputBuffers = codec.GetOutputBuffers();

                var outBuffInfo = new MediaCodec.BufferInfo();

                var hasMoreData = true;
                // Holds the timestamp for the next block, taken from the provider's position after
                // each read. The first block is stamped 0 and each later block gets the position
                // reached after the previous one.
                double presentationTimeUs = 0;
                var audioTrackIdx = 0;
                var totalBytesRead = 0;
                var percentComplete = 0;
                var muxStarted = false;

                do
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }

                    // Starting at 0 lets the loop run at least once. It ends when no input buffer
                    // frees up within the timeout (-1) or once end of stream has been queued.
                    var inputBufIndex = 0;
                    while (inputBufIndex != -1 && hasMoreData)
                    {
                        if (cancellationToken.IsCancellationRequested)
                        {
                            break;
                        }

                        inputBufIndex = codec.DequeueInputBuffer(CODEC_TIMEOUT_IN_MS);
                        if (inputBufIndex >= 0)
                        {
                            ByteBuffer dstBuf = codecInputBuffers[inputBufIndex];
                            dstBuf.Clear();

                            if (!wavContentProvider.HasReachedEnd)
                            {
                                // After Clear the limit equals the buffer's capacity, so the block
                                // requested never exceeds what Put can store.
                                int bufferLength = dstBuf.Limit();

                                wavContentProvider.SetMaxBlockSizeInBytes(bufferLength);
                                byte[] bytes = await wavContentProvider.GetNextBlockAndReportProgressAsync().ConfigureAwait(false);
                                int bytesRead = bytes.Length;
                                totalBytesRead += bytesRead;
                                dstBuf.Put(bytes, 0, bytesRead);

                                // The block is stamped with the position before it was read; only
                                // then does the timestamp advance.
                                codec.QueueInputBuffer(inputBufIndex, 0, bytesRead, (long)presentationTimeUs, 0);
                                presentationTimeUs = wavContentProvider.CurrentPositionInMicroSeconds;
                            }
                            else
                            {
                                // At the source end, one empty buffer flagged EndOfStream is
                                // queued. hasMoreData then stops further input, while the outer
                                // loop keeps draining until the codec returns the flag on output.
                                hasMoreData = false;
                                codec.QueueInputBuffer(inputBufIndex, 0, 0, (long)presentationTimeUs, MediaCodecBufferFlags.EndOfStream);
                            }
                        }
                    }

                    int result = 0;
                    // -1 is the TryAgainLater code, returned when nothing is ready within the
                    // timeout, so each drain ends on a timeout.
                    while (result != -1)
                    {
                        if (cancellationToken.IsCancellationRequested)
                        {
                            break;
                        }

                        result = codec.DequeueOutputBuffer(outBuffInfo, CODEC_TIMEOUT_IN_MS);
                        if (result >= 0)
                        {
                            ByteBuffer outBuffer = codecOutputBuffers[result];
                            // Position and limit narrow the buffer to exactly the encoded bytes
                            // the codec reported, which WriteSampleData then takes.
                            outBuffer.Position(outBuffInfo.Offset);
                            outBuffer.Limit(outBuffInfo.Offset + outBuffInfo.Size);

                            // Codec-config output that holds data is not written as a sample. The
                            // muxer receives that setup data through the format given to AddTrack.
                            if ((outBuffInfo.Flags & MediaCodecBufferFlags.CodecConfig) != 0 && outBuffInfo.Size != 0)
                            {
                                codec.ReleaseOutputBuffer(result, false);
                            }
                            else
                            {
                                mux.WriteSampleData(audioTrackIdx, codecOutputBuffers[result], outBuffInfo);
                                codec.ReleaseOutputBuffer(result, false);
                            }
                        }
                        else if (result == (int)MediaCodecInfoState.OutputFormatChanged)
                        {
                            MediaFormat format = codec.OutputFormat;
                            // The reported format carries the encoder's final parameters, which
                            // the muxer needs before it can start.
                            audioTrackIdx = mux.AddTrack(format);
                            mux.Start();
                            muxStarted = true;
                        }
                        else if (result is ((int)MediaCodecInfoState.OutputBuffersChanged) or ((int)MediaCodecInfoState.TryAgainLater))
                        {
                            //Ok, no worries - no need to go further
                        }
                        else
                        {
                            // Other negative codes are logged, and the drain carries on until it
                            // gets -1.
                            Services.Logger.LogErrorJustOnce("AudioCompressorDequeueOutputBufferError", $"Unknown return code from dequeueOutputBuffer - {result}");
                        }
                    }

                    // Integer share of source bytes consumed. For example, 500 000 of 1 000 000
                    // bytes gives 50.
                    percentComplete = (int)Math.Round((totalBytesRead / (float)wavContentProvider.Size) * 100.0);

                } while (outBuffInfo.Flags != MediaCodecBufferFlags.EndOfStream);

                // After a cancellation the loop exits early, and Stop is called on the muxer only
                // if it was started.
                if (muxStarted)
                {
                    mux.Stop();
                }
                // Release runs whether or not the muxer was started, so the muxer cannot be reused
                // after this call.
                mux.Release();

                // Progress completion is also reported after a cancellation, once the muxer has
                // been released.
                await wavContentProvider.ProgressFinishedAsync().ConfigureAwait(false);
            }
            finally
            {
                // The codec is released even when configuring or encoding throws.
                codec.Release();
            }
        }


        /// <summary>
        /// Copies the cached M4A into the descriptor in 64 KB chunks. It then truncates the target
        /// to the bytes written, so that, for example, 300 KB written over an old 500 KB file
        /// leaves 300 KB. Finally it closes both the stream and the descriptor.
        /// </summary>
        public async Task CopyContentFromTemporaryFileAsync(string temporarySourceFile, ParcelFileDescriptor outputFileParcelDescriptor, CancellationToken cancellationToken)
        {
            using var sourceStream = File.OpenRead(temporarySourceFile);

            using var fileOutputStream = new ParcelFileDescriptor.AutoCloseOutputStream(outputFileParcelDescriptor);

            long totalBytesWritten = 0;
            const int bufferSize = 64 * 1024; // 64 KB
            byte[] buffer = new byte[bufferSize];
            int bytesRead;

            while ((bytesRead = sourceStream.Read(buffer, 0, buffer.Length)) > 0)
            {
                // A cancellation stops the copy but still flushes and truncates, leaving a partial
                // file of totalBytesWritten bytes.
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                await fileOutputStream.WriteAsync(buffer, 0, bytesRead).ConfigureAwait(false);
                totalBytesWritten += bytesRead;
            }

            await fileOutputStream.FlushAsync();

            // Truncate the file to the actual written size
            if (fileOutputStream.Channel != null)
            {
                await fileOutputStream.Channel.TruncateAsync(totalBytesWritten);
            }

            fileOutputStream.Close();
            // The descriptor is closed here, so callers must not use it after this method returns.
            outputFileParcelDescriptor?.Close();
        }
    }
}
