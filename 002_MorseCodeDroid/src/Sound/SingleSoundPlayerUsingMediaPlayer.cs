using Android.Media;
using Android.Runtime;
using MorseCode.Models.Sounds;
using MorseCode.Services;
using MorseCode.Services.Players;
using MorseCode.Services.Players.Speaker;

using Java.Lang;

using System;
using System.Threading;
using System.Threading.Tasks;

using Logger = MorseCode.Services.Logger;

[assembly: Xamarin.Forms.Dependency(typeof(MorseCode.Droid.Sound.SingleSoundPlayerUsingMediaPlayer))]

namespace MorseCode.Droid.Sound;

/// <summary>
/// Implementation for Android using Android.Media.MediaPlayer
/// </summary>
[Preserve(AllMembers = true)]
public class SingleSoundPlayerUsingMediaPlayer : ISingleWavPlayer
{
	private volatile MediaPlayer player;

	public enum States
	{
		Uninitialized = 0,
		Loading,
		Prepared,
		Playing,
		Stopped,
		Released
	}
	public States State { get; private set; }

	public string AdditionalDebugInfo => $"; {nameof(tempSoundFileName)} = " + (tempSoundFileName ?? "NULL");

	private TaskCompletionSource<bool> tcsPreparation;
	private TaskCompletionSource<bool> tcsPlaying;
	private string tempSoundFileName;

	private const int WaitAfterPlayingMiliseconds = 150;

	/// <summary>
	/// Player might need recreation, so I created a method that does
	/// that even if instance isn't null.
	/// </summary>
	private void EnsurePlayerIsCreated()
	{
		State = States.Uninitialized;
		if (player is null)
		{
			player = new MediaPlayer();
			player.Prepared += PlayerPrepared;
			player.Completion += PlaybackCompleted;
			player.Error += PlaybackError;
		}
		else
		{
			player.Reset();
		}
	}

	public async Task CreatePlayerAsync(MorseCode.Models.Sounds.Sound sound)
	{
		string fullFileName = SoundFilesCache.GetRandomFullPathForCachedFile("wav");
		WavSoundFile wavSoundFile = new(sound);

		await Task.Run(() =>
			wavSoundFile.SaveAsFile(fullFileName, CancellationToken.None)
		).ConfigureAwait(false);

		tempSoundFileName = fullFileName;
		await CreatePlayerAsync(fullFileName).ConfigureAwait(false);
	}

	/// <summary>
	/// Awaits the Prepared or Error event; an error completes the preparation with false, yet State
	/// still becomes Prepared.
	/// </summary>
	private async Task CreatePlayerAsync(string soundFileName)
	{
		EnsurePlayerIsCreated();

		State = States.Loading;
		tcsPreparation = new TaskCompletionSource<bool>();
		if (string.IsNullOrEmpty(soundFileName))
			throw new NullReferenceException($"{nameof(soundFileName)} is null/empty before player.{nameof(player.SetDataSource)}()");
		player.SetDataSource(soundFileName);
		player.PrepareAsync();

		await tcsPreparation.Task; //will complete when TCS get a result
		State = States.Prepared;
		tcsPreparation = null;
	}

	public void ReleasePlayer()
	{
		// Stop is called only while playing; Release and Dispose end the native player, and a
		// later CreatePlayerAsync builds a new one.
		if (player is null)
			return;
		if (player?.IsPlaying ?? false)
			player.Stop();
		player.Release();
		player.Dispose();
		player = null;
		State = States.Released;
	}

	private void TryDeleteTemporaryFile()
	{
		if (string.IsNullOrEmpty(tempSoundFileName))
			return;

		bool deleted = SoundFilesCache.TryDeleteTemporaryFile(tempSoundFileName);
		// The file name is cleared only when deletion worked, so a failed delete can be retried
		// later.
		if (deleted)
			tempSoundFileName = null;
	}

	/// <summary>
	/// Requires a prepared player; the task ends on completion, error or cancellation, and a
	/// cancellation surfaces as TaskCanceledException from the await.
	/// </summary>
	public async Task PlayAsync(CancellationToken cancellationToken)
	{
		State = States.Playing;
		tcsPlaying = new TaskCompletionSource<bool>();
		player.Start();
		using (cancellationToken.Register(CancelPlaying))
		{
			await tcsPlaying.Task;
		}

		//This last bit is to avoid cutting the last wave of the sound. Right now the logic is that:
		// - SoundExtensions.CreateSinus has exactly 6 waves, but only play 5 to avoid popping sound
		// - I thought that at the end of the sound, we'd be at the desired Y=0 position, but A LOT OF TIMES it's not.
		//		Therefore I had to remove 1 wave from the list, to give some extra time to the single 6th wave to rich Y=0 position
		// - This Delay must be as long as it takes for the last wave to reach the y=0 position (6 waves)
		// - Last delay, just to be sure (^^')
		if (!cancellationToken.IsCancellationRequested)
			await Task.Delay(WaitAfterPlayingMiliseconds, cancellationToken);

		tcsPlaying = null;
		State = States.Stopped;

		// The temporary WAV is removed after every play, so playing again needs a new
		// CreatePlayerAsync.
		TryDeleteTemporaryFile();
	}

	private void CancelPlaying()
	{
		try
		{
			// Stop can throw IllegalStateException in some player states; that is ignored so the
			// pending play task is still cancelled.
			State = States.Stopped;
			if (player?.IsPlaying ?? false)
			{
				player?.Stop();
			}
		}
		catch (IllegalStateException)
		{
		}
		TryDeleteTemporaryFile();
		tcsPlaying?.TrySetCanceled();
	}


	//
	//EVENTS
	//

	/*
	 *  player event subscriptions
	 */
	void PlayerPrepared(object sender, EventArgs e)
	{
		tcsPreparation?.TrySetResult(true);
	}

	void PlaybackCompleted(object sender, EventArgs e)
	{
		State = States.Stopped;
		tcsPlaying?.TrySetResult(true);
	}

	void PlaybackError(object sender, MediaPlayer.ErrorEventArgs e)
	{
		var previousStatus = State;
		bool wasLoading = previousStatus is States.Loading;
		State = States.Stopped;
		// Both sources are completed so whichever phase is waiting resumes instead of hanging.
		tcsPreparation?.TrySetResult(false);
		tcsPlaying?.TrySetResult(false);

		//log as error only if it happened while loading
		string description = $"PlaybackError event (State = {wasLoading}; What = {e?.What}; Extra = {e?.Extra})";
		if (wasLoading)
			Logger.LogError(description);
		else
			Logger.LogWarning(description);
	}
}
