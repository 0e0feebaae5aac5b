/*
 * Plays Morse dots, dashes and gaps as 16-bit mono PCM through a streaming AudioTrack.
 * CreatePlayerAsync converts each sound to bytes once, builds white-noise lead-in and tail clips
 * whose lengths include the extra delay settings, and starts the track. The Play methods then
 * write the stored bytes in chunks on a thread-pool thread. Cancellation pauses and flushes the
 * track so queued samples are dropped. ReleasePlayer stops and frees the track and clears the
 * symbol buffers, after which the symbol Play calls return without writing.
 */
using Android.Media;
using MorseCode.Models.Sounds;
using MorseCode.Services;
using MorseCode.Services.Players.Speaker;
using MorseCode.Services.Settings;

using System;
using System.Threading;
using System.Threading.Tasks;

[assembly: Xamarin.Forms.Dependency(typeof(MorseCode.Droid.Sound.DotDashSoundsPlayerUsingAudioTrack))]

namespace MorseCode.Droid.Sound;

public class DotDashSoundsPlayerUsingAudioTrack : IDotDashSoundsPlayer
{
	private readonly object locker = new();
	/// <summary>
	/// Volatile because the playback thread reads it while ReleasePlayer may set it to null on
	/// another thread.
	/// </summary>
	private volatile AudioTrack audioTrack;

	private byte[] dotSound;
	private byte[] dashSound;
	private byte[] separatorBetweenSymbolsSound;
	private byte[] separatorBetweenLettersSound;
	private byte[] separatorBetweenWordsSound;

	private byte[] initialSound;
	private byte[] finalSound;

	/// <summary>
	/// Base seconds of noise before and after the message; the extra delay settings in ms are
	/// added, e.g. 0.2 s plus 300 ms gives 0.5 s of tail noise.
	/// </summary>
	private const double BaseWhiteNoiseBeforeMessageSeconds = 0.05;
	private const double BaseWhiteNoiseAfterMessageSeconds = 0.2;
	private const int WaitAfterMessageMiliseconds = 100;

	private const string AudioTrackWriteErrorResultLoggingGroup = nameof(DotDashSoundsPlayerUsingAudioTrack) + ":AudioTrackWriteResult";
	private const string AudioTrackWriteExceptionLoggingGroup = nameof(DotDashSoundsPlayerUsingAudioTrack) + ":AudioTrackWriteException";

	public bool SupportsNoise => true;

	public Task CreatePlayerAsync(MorseCode.Models.Sounds.Sound dot, MorseCode.Models.Sounds.Sound dash,
		MorseCode.Models.Sounds.Sound separatorBetweenSymbols, MorseCode.Models.Sounds.Sound separatorBetweenLetters, MorseCode.Models.Sounds.Sound separatorBetweenWords,
		double noiseAmount, CancellationToken cancellationToken)
	{
		// The dot's sample rate is used for the noise clips and for the track, so every other
		// sound is played at that rate too.
		int samplesPerSecond = dot.SamplesPerSecond;

		//Store current sounds state
		this.dotSound = dot.GetSamplesAsByteArray();
		this.dashSound = dash.GetSamplesAsByteArray();
		this.separatorBetweenSymbolsSound = separatorBetweenSymbols.GetSamplesAsByteArray();
		this.separatorBetweenLettersSound = separatorBetweenLetters.GetSamplesAsByteArray();
		this.separatorBetweenWordsSound = separatorBetweenWords.GetSamplesAsByteArray();


		//create sounds that will be play at start and end of message.
		//Message will start with a bit of white noise and will end with a longer white noise
		//This is to avoid start/end of message sounds being played incompletely sometimes
		ApplicationSettings settings = new(new SettingsRepository());
		double secondsOfWhiteNoiseBeforeMessage =
			BaseWhiteNoiseBeforeMessageSeconds + settings.TranslatorExtraDelayBeforeMs / 1000.0;
		double secondsOfWhiteNoiseAfterMessage =
			BaseWhiteNoiseAfterMessageSeconds + settings.TranslatorExtraDelayAfterMs / 1000.0;

		Random random = new Random();
		SoundEffect initialSound =//white noise
			new WhiteNoise(secondsOfWhiteNoiseBeforeMessage, noiseAmount, random, samplesPerSecond)
			.WithSmoothedStart(10);
		SoundEffect finalSound =//white noise, longer
			new WhiteNoise(secondsOfWhiteNoiseAfterMessage, noiseAmount, random, samplesPerSecond)
			.WithSmoothedEnd(10);
		this.initialSound = initialSound.GetSamplesAsByteArray();
		this.finalSound = finalSound.GetSamplesAsByteArray();


		//create audiotrack
		int minBufferSize =
			AudioTrack.GetMinBufferSize(samplesPerSecond, ChannelOut.Mono, Encoding.Pcm16bit);
		// GetMinBufferSize returns a negative error code for an unsupported format, so any value
		// below 1 is replaced by the fallback and logged only once.
		if (minBufferSize < 1)
		{
			//(AudioTrack.Error or AudioTrack.BadValue) are not valid buffer sizes. Use something else instead
			const int Fallback = 8024;
			Logger.LogErrorJustOnce(
				"InvalidAudioTrackGetMinBufferSize",
				string.Format("Buffer size returned by AudioTrack.GetMinBufferSize is not valid: {0} in {1}." +
				" Using fallback value instead.",
				minBufferSize, nameof(DotDashSoundsPlayerUsingAudioTrack) + "." + nameof(CreatePlayerAsync)));
			minBufferSize = Fallback;
		}

		// Cancellation is checked before building the format and again before creating the track;
		// either check returns a completed task with no track created.
		if (cancellationToken.IsCancellationRequested)
			return Task.CompletedTask;

		var audioAttributes = new AudioAttributes.Builder().SetUsage(AudioUsageKind.Media).Build();
		var audioFormat = new AudioFormat.Builder()
			.SetEncoding(Encoding.Pcm16bit)
			.SetChannelMask(ChannelOut.Mono)
			.SetSampleRate(samplesPerSecond)
			.Build();
		const AudioTrackMode mode = AudioTrackMode.Stream;
		const int session = 0; //or: AudioManager.AudioSessionIdGenerate;
		if (cancellationToken.IsCancellationRequested)
			return Task.CompletedTask;
		lock (locker)
		{
			audioTrack = new AudioTrack(audioAttributes, audioFormat,
				minBufferSize, mode, session);
			audioTrack.SetVolume(AudioTrack.MaxVolume);
			// A track created while cancellation is requested is kept but not started;
			// ReleasePlayer still frees it.
			if (!cancellationToken.IsCancellationRequested)
				audioTrack.Play();
		}

		return Task.CompletedTask;
	}

	public void ReleasePlayer()
	{
		lock (locker)
		{
			// Stop is skipped on an uninitialized track, but Release and clearing to null happen
			// either way; the null-conditional calls make a second release do nothing.
			if (audioTrack?.State is not AudioTrackState.Uninitialized)
				audioTrack?.Stop();
			audioTrack?.Release();
			audioTrack = null;

			dotSound = null;
			dashSound = null;
			separatorBetweenSymbolsSound = null;
			separatorBetweenLettersSound = null;
			separatorBetweenWordsSound = null;
		}
	}

	public Task PlayStartOfMessageAsync(CancellationToken cancellationToken)
		=> PlaySound(initialSound, cancellationToken);

	public Task PlayDotAsync(CancellationToken cancellationToken)
		=> PlaySound(dotSound, cancellationToken);

	public Task PlayDashAsync(CancellationToken cancellationToken)
		=> PlaySound(dashSound, cancellationToken);

	public Task PlaySeparatorBetweenSymbolsAsync(CancellationToken cancellationToken)
		=> PlaySound(separatorBetweenSymbolsSound, cancellationToken);

	public Task PlaySeparatorBetweenLettersAsync(CancellationToken cancellationToken)
		=> PlaySound(separatorBetweenLettersSound, cancellationToken);

	public Task PlaySeparatorBetweenWordsAsync(CancellationToken cancellationToken)
		=> PlaySound(separatorBetweenWordsSound, cancellationToken);

	public async Task PlayEndOfMessageAsync(CancellationToken cancellationToken)
	{
		if (!cancellationToken.IsCancellationRequested)
			await PlaySound(finalSound, cancellationToken).ConfigureAwait(false);

		// Adds a fixed 100 ms pause after the tail, skipped if already cancelled; a cancellation
		// during the pause makes the task throw TaskCanceledException.
		if (!cancellationToken.IsCancellationRequested)
			await Task.Delay(WaitAfterMessageMiliseconds, cancellationToken).ConfigureAwait(false);
	}

	private Task PlaySound(byte[] sound, CancellationToken cancellationToken)
	{
		return Task.Run(() => PlaySoundInThisThread(sound, cancellationToken));
	}

	private void PlaySoundInThisThread(byte[] sound, CancellationToken cancellationToken)
	{
		// A null buffer, e.g. after ReleasePlayer, completes without playing.
		if (sound == null)
			return;

		try
		{
			// The registration lets a cancellation pause the track even while Write is blocked;
			// disposing it on exit keeps a later cancellation from pausing the next sound.
			using (cancellationToken.Register(CancelPlaying))
			{
				int offset = 0;
				int bytesToWrite = sound?.Length ?? 0;

				//doing the following instead of writing the entire array at once, so that
				//sound can get cancelled at any time quicker, without playing any pending samples
				while (offset < bytesToWrite)
				{
					if (cancellationToken.IsCancellationRequested)
					{
						CancelPlaying();
						return;
					}

					//Write is a blocking synchronous method and there's no timeout parameter
					//so try to play small chunks instead of a single huge chunk to take less time to stop playing if there's any cancellation

					//see https://developer.android.com/reference/android/media/AudioTrack:
					//"AudioTrack Lower Latency option"
					const int ChunkSizeInBytes = 40960;
					// Writes at most 40960 bytes per call; e.g. a 100000-byte sound goes out as
					// 40960, 40960 and 18080.
					int bytesToWriteNow =
						((offset + ChunkSizeInBytes) < bytesToWrite) ?
						ChunkSizeInBytes : (bytesToWrite - offset);

					int? writeStatus = audioTrack?.Write(sound, offset, bytesToWriteNow);
					// A negative Write result is an error code; it is logged once per group and
					// playback goes on with the next chunk.
					if (writeStatus.HasValue && writeStatus.Value < 0)
					{
						Logger.LogWarningJustOnce(
							AudioTrackWriteErrorResultLoggingGroup,
							$"{nameof(DotDashSoundsPlayerUsingAudioTrack)}: AudioTrack.Write returned code {writeStatus}");
					}
					offset += bytesToWriteNow;
				}
			}
		}
		catch (Exception exc)
		{
			// Logs once and rethrows, so the awaiting caller sees the failure.
			Logger.LogWarningJustOnce(
				AudioTrackWriteExceptionLoggingGroup,
				$"{nameof(DotDashSoundsPlayerUsingAudioTrack)}.{nameof(PlaySoundInThisThread)}: " + exc.Message
			);
			//exception could be:
			//#Java.Lang.IllegalStateException: 'setState() called in illegal state UNINITIALIZED'.
			throw;
		}
	}

	private void CancelPlaying()
	{
		// Pause followed by Flush discards buffered samples so the sound stops at once instead of
		// finishing.
		if (audioTrack != null && audioTrack.State is not AudioTrackState.Uninitialized)
		{
			audioTrack?.Pause();
			audioTrack?.Flush();
		}
	}
}
