using Android.App;
using Android.Content;
using Android.Hardware.Camera2;

using MorseCode.Models;
using MorseCode.Services;

using Xamarin.Essentials;

using System;
using System.Threading;
using System.Threading.Tasks;

namespace MorseCode.Droid.Flashlight;

/// <summary>
/// Uses CameraManager.SetTorchMode, which needs no open camera session; the static lock serializes
/// torch calls across all instances.
/// </summary>
public class FlashlightFastServiceAndroidM : IFlashlightService
{
	private static readonly object locker = new();

	private string idOfCameraWithFlash;
	private CameraManager cameraManager;

	public async Task InitAsync()
	{
		if (!FastFlashlightUtils.IsSupported)
			throw new FeatureNotSupportedException();

		//not 100% sure if this permission is needed
		await FastFlashlightUtils.EnsureGrantedAsync<Permissions.Flashlight>().ConfigureAwait(false);

		await Task.Run(() =>
		{
			lock (locker)
			{
				//https://stackoverflow.com/questions/7556681/how-do-you-turn-on-the-flashlight-in-android-2-2
				cameraManager = Application.Context.GetSystemService(Context.CameraService) as CameraManager;
				// Keeps the first camera reporting a flash; null here makes every later torch call
				// a no-op.
				idOfCameraWithFlash = GetIdOfCameraWithFlashlight();
			}
		}).ConfigureAwait(false);
	}

	private string GetIdOfCameraWithFlashlight()
	{
		// FlashInfoAvailable is a boxed Java boolean, so it is compared with Boolean.True rather
		// than cast.
		var cameras = cameraManager.GetCameraIdList();
		foreach (var cameraId in cameras)
		{
			Java.Lang.Object flashAvailable =
				cameraManager.GetCameraCharacteristics(cameraId).Get(CameraCharacteristics.FlashInfoAvailable);

			if (Java.Lang.Boolean.True.Equals(flashAvailable))
			{
				return cameraId;//this is the one that contains a Flash
			}
		}
		return null;
	}

	public Task ToggleTorchAsync(bool switchOn)
	{
		//https://stackoverflow.com/questions/7556681/how-do-you-turn-on-the-flashlight-in-android-2-2
		return DoWithFlashlightInNewThread(
			(cameraManager, id) => cameraManager.SetTorchMode(id, switchOn));
	}

	public Task BlinkAsync(int milliseconds, CancellationToken cancellationToken)
	{
		if (cancellationToken.IsCancellationRequested)
			return Task.CompletedTask;

		return DoWithFlashlightInNewThread((cameraManager, id) =>
			{
				//https://stackoverflow.com/a/17756629/9481228
				cameraManager.SetTorchMode(id, true);
				//Necessary, because "The flash unit becomes available again after a slight delay (to throttle hardware use) once you call #setTorchMode(String, boolean) with an argument of false, "
				FastFlashlightUtils.CancellableThreadSleep(milliseconds, cancellationToken);
				cameraManager.SetTorchMode(id, false);
			});
	}

	/// <summary>
	/// The idea is to avoid blocking the calling thread
	/// </summary>
	/// <param name="action">parameter is the camera</param>
	/// <returns></returns>
	private Task DoWithFlashlightInNewThread(Action<CameraManager, string> action)
	{
		return Task.Run(() => DoWithFlashlight(action));
	}

	private void DoWithFlashlight(Action<CameraManager, string> action)
	{
		// Before InitAsync or after ReleaseAsync the action is silently skipped.
		if (string.IsNullOrEmpty(idOfCameraWithFlash))
			return;

		if (cameraManager is null)
			return;

		lock (locker)
		{
			try
			{
				// Exceptions from the torch calls are swallowed, so a failed blink or toggle
				// completes normally.
				action.Invoke(cameraManager, idOfCameraWithFlash);
			}
			catch (Exception)
			{
			}
		}
	}

	public async Task ReleaseAsync()
	{
		//Deactivate torch light if cameraManager is still available
		await Task.Run(() =>
		{
			lock (locker)
			{
				// Turning the torch off before clearing the fields keeps it from staying lit after
				// release.
				if (cameraManager is not null && !String.IsNullOrEmpty(idOfCameraWithFlash))
					cameraManager.SetTorchMode(idOfCameraWithFlash, false);

				idOfCameraWithFlash = null;
				cameraManager = null;
			}
		}).ConfigureAwait(false);
	}
}
