/*
 * Produces a continuous tone that can be switched on and off instantly for Morse sending.
 * PrepareForSendingAsync precomputes one wave cycle into a static float AudioTrack that loops
 * forever, started at minimum volume. When NoiseAmount is above zero, it also starts a six-second
 * looped white-noise track at full volume. TurnOnAsync and TurnOffAsync only change the tone
 * track's volume, and CleanupAfterSendingAsync stops and releases both tracks. Frequency, Volume
 * and NoiseAmount are read when the buffers are built during preparation.
 */
using Android.Media;
using MorseCode.Models.Sounds;
using MorseCode.Services;
using MorseCode.Services.Players;
using MorseCode.Services.Players.Speaker;

using System;
using System.Threading.Tasks;

[assembly: Xamarin.Forms.Dependency(typeof(MorseCode.Droid.Sound.OnOffSoundPlayerUsingAudiotrack))]

namespace MorseCode.Droid.Sound;

//Platform-specific implementation
public class OnOffSoundPlayerUsingAudiotrack : IPlatformOnOffSoundPlayer
{
	public int Frequency { get; set; } = 800;
	public double Volume { get; set; } = 100;
	public double NoiseAmount { get; set; } = 0;

	private const int LoopPointsCountInfinite = -1;

	private readonly object locker = new();
	private volatile AudioTrack audioTrack;
	private volatile AudioTrack noiseAudioTrack;

	private double NumberOfSamplesInForOneWave(double frequency, double samplesPerSecond)
	{
		return samplesPerSecond / frequency; //e.g. 44100Hz / 10000Hz
	}
	/// <summary>
	/// Rounds up to the next multiple of the divider; e.g. 44100 and 800 give ceil(55.125) = 56,
	/// and 56 × 800 = 44800.
	/// </summary>
	private int FindClosestIntegerDividibleBy(int originalInteger, int divider)
	{
		return (int)(Math.Ceiling((double)originalInteger / divider) * divider);
	}

	public Task<PrepareForSendingResult> PrepareForSendingAsync()
	{
		// A sample rate that is a multiple of the frequency gives a whole number of samples per
		// wave, so the single-cycle loop joins without a jump; at 800 Hz this is 44800 / 800 = 56
		// samples.
		int samplesPerSecond = FindClosestIntegerDividibleBy(44100, Frequency);

		double numberOfSamplesInForOneWave = NumberOfSamplesInForOneWave(Frequency, samplesPerSecond);
		int bufferSizeInSamples = (int)Math.Floor(numberOfSamplesInForOneWave);
		// Six seconds of noise, e.g. 268800 samples at 44800 Hz.
		int noiseBufferSizeInSamples = samplesPerSecond * 6;

		//Prepare buffer for playing on/off between samples
		ToneGenerator toneGenerator = new(Frequency, Volume, samplesPerSecond);
		float[] dataInFloat = new float[bufferSizeInSamples];
		GeneratePreCoumputedAudioData(toneGenerator, ref dataInFloat);


		//Prepare buffer for playing noise to both sides of on/off
		WhiteNoiseGenerator whiteNoiseGenerator = new(NoiseAmount, samplesPerSecond, null);
		float[] noiseAudioData = new float[noiseBufferSizeInSamples];
		GeneratePreCoumputedNoiseData(whiteNoiseGenerator, ref noiseAudioData);

		// An existing tone track is kept as it is, so a changed Frequency, Volume or NoiseAmount
		// takes effect only after CleanupAfterSendingAsync.
		if (audioTrack is not null)
			return Task.FromResult(PrepareForSendingResult.SuccessResult());

		PrepareForSendingResult result =
			PrepareForSendingResult.SuccessResult();
		lock (locker)
		{
			var audioAttributes = new AudioAttributes.Builder()
				.SetUsage(AudioUsageKind.Media)
				.Build();
			var audioFormat = new AudioFormat.Builder()
				.SetEncoding(Encoding.PcmFloat)
				.SetChannelMask(ChannelOut.Mono)
				.SetSampleRate(samplesPerSecond)
				.Build();
			const int session = 0; // or AudioManager.AudioSessionIdGenerate;

			// In static mode the buffer size is the whole clip in bytes: 56 floats × 4 = 224 bytes
			// at 800 Hz.
			int bufferSizeInBytes = dataInFloat.Length * sizeof(float);
			audioTrack = new AudioTrack(audioAttributes, audioFormat,
				bufferSizeInBytes,
				AudioTrackMode.Static, session);
			audioTrack.Write(dataInFloat, 0, dataInFloat.Length, WriteMode.Blocking);
			audioTrack.SetVolume(AudioTrack.MinVolume); //starting off as silent
			// The loop end is in frames, which equal samples for mono, and a count of -1 repeats
			// forever. A failed loop setup is reported in the result, but the track is still kept
			// and playing.
			TrackStatus loopStatus = audioTrack.SetLoopPoints(0, dataInFloat.Length, LoopPointsCountInfinite);
			audioTrack.Play();
			if (loopStatus != TrackStatus.Success)
				result = PrepareForSendingResult.ErrorResult($"{nameof(AudioTrack.SetLoopPoints)}: {loopStatus}");


			if (NoiseAmount > 0)//If we don't want any noise, don't create any sound at all. Define Noise=0 if we want to save processing at sending time
			{
				int noiseBufferSizeInBytes = noiseAudioData.Length * sizeof(float);
				noiseAudioTrack = new AudioTrack(audioAttributes, audioFormat,
				noiseBufferSizeInBytes,
				AudioTrackMode.Static, session);
				noiseAudioTrack.Write(noiseAudioData, 0, noiseAudioData.Length, WriteMode.Blocking);
				noiseAudioTrack.SetVolume(AudioTrack.MaxVolume);
				TrackStatus noiseLoopStatus = noiseAudioTrack.SetLoopPoints(0, noiseAudioData.Length, LoopPointsCountInfinite);
				noiseAudioTrack.Play();
				if (noiseLoopStatus != TrackStatus.Success)
					result = PrepareForSendingResult.ErrorResult($"{nameof(AudioTrack.SetLoopPoints)} for noise: {noiseLoopStatus}");
			}
		}

		return Task.FromResult(result);
	}

	public Task CleanupAfterSendingAsync()
	{
		lock (locker)
		{
			if (audioTrack is not null)
			{
				audioTrack?.Stop();
				audioTrack?.Release();
				audioTrack = null;
			}

			if (noiseAudioTrack is not null)
			{
				noiseAudioTrack?.Stop();
				noiseAudioTrack?.Release();
				noiseAudioTrack = null;
			}
		}
		return Task.CompletedTask;
	}

	public async Task<PrepareForSendingResult> TurnOnAsync()
	{
		// Only the volume changes while the tone keeps looping underneath; a null track is
		// ignored.
		await Task.Run(() => audioTrack?.SetVolume(AudioTrack.MaxVolume)).ConfigureAwait(false);
		return PrepareForSendingResult.SuccessResult();
	}

	public async Task<PrepareForSendingResult> TurnOffAsync()
	{
		await Task.Run(() => audioTrack?.SetVolume(AudioTrack.MinVolume)).ConfigureAwait(false);
		return PrepareForSendingResult.SuccessResult();
	}


	private void GeneratePreCoumputedAudioData(ToneGenerator toneGenerator, ref float[] dataInFloat)
	{
		int numberOfSamples = dataInFloat.Length;
		for (int i = 0; i < numberOfSamples; i++)
		{
			dataInFloat[i] = toneGenerator.GetNextSampleAsFloat();
		}
	}

	private void GeneratePreCoumputedNoiseData(WhiteNoiseGenerator noiseGenerator, ref float[] dataInFloat)
	{
		int numberOfSamples = dataInFloat.Length;
		for (int i = 0; i < numberOfSamples; i++)
		{
			dataInFloat[i] = noiseGenerator.GetNextSampleAsFloat();
		}
	}
}
