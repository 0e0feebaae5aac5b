/*
 * Drives the flash through the deprecated Android Camera API. InitAsync opens the camera bound to
 * an off-screen SurfaceTexture and reads its parameters. ToggleTorchAsync and BlinkAsync set the
 * flash mode and start or stop the preview, and ReleaseAsync turns the flash off and frees the
 * camera and texture. These fields are shared state guarded by one static lock, and each flash
 * action runs on a thread-pool thread.
 */
using Android.Graphics;
using Android.Hardware;

using MorseCode.Models;
using MorseCode.Services;

using Xamarin.Essentials;

using System;
using System.Threading;
using System.Threading.Tasks;

using Camera = Android.Hardware.Camera;

namespace MorseCode.Droid.Flashlight;

public class FlashlightFastServicePreAndroidM : IFlashlightService
{
	/// <summary>
	/// Static, so camera access is serialized across all instances, not just within one.
	/// </summary>
	private static readonly object locker = new();

#pragma warning disable CS0618
	private Camera camera;
	private Camera.Parameters param;
	private SurfaceTexture surface; //needs to be Disposed
#pragma warning restore CS0618

	public async Task InitAsync()
	{
		if (!FastFlashlightUtils.IsSupported)
			throw new FeatureNotSupportedException();

		//not 100% sure if this permission is needed, at least not for Android <M
		await FastFlashlightUtils.EnsureGrantedAsync<Permissions.Flashlight>().ConfigureAwait(false);

		await Task.Run(() =>
		{
#pragma warning disable CS0618
			lock (locker)
			{
				// An already open camera is not reopened, but its parameters are read again on
				// each call.
				if (camera is null)
				{
					if (surface is null)
					{
						surface = new SurfaceTexture(0);
					}

					//Haven't found any other way to force opening the flashlight without showing a preview.
					camera = Camera.Open();
					camera.SetPreviewTexture(surface);
				}

				param = camera.GetParameters();
			}
#pragma warning restore CS0618
		}).ConfigureAwait(false);
	}

	public async Task ReleaseAsync()
	{
		//Deactivate torch light if camera is still available
		await Task.Run(() =>
		{
#pragma warning disable CS0618
			lock (locker)
			{
				if (camera is not null)
				{
					// Sets flash mode off and stops the preview before the camera is released.
					TurnFlashlightOffInternal(camera, param);
					camera.Release();
					camera.Dispose();
					camera = null;
				}
				param = null;

				surface?.Dispose();
				surface = null;
			}
#pragma warning restore CS0618
		}).ConfigureAwait(false);
	}

	public Task ToggleTorchAsync(bool switchOn)
	{
		return DoWithFlashlightInNewThread((camera, param) =>
		{
			if (switchOn)
				TurnFlashlightOnInternal(camera, param);
			else
				TurnFlashlightOffInternal(camera, param);
		});
	}

	public Task BlinkAsync(int milliseconds, CancellationToken cancellationToken)
	{
		if (cancellationToken.IsCancellationRequested)
			return Task.CompletedTask;

		return DoWithFlashlightInNewThread((camera, param) =>
			{
				//https://stackoverflow.com/a/17756629/9481228
				TurnFlashlightOnInternal(camera, param);
				// The lock stays held for the whole sleep, so a toggle or release issued during a
				// blink waits until the blink ends or is cancelled.
				FastFlashlightUtils.CancellableThreadSleep(milliseconds, cancellationToken);
				TurnFlashlightOffInternal(camera, param);
			});
	}

	/// <summary>
	/// The idea is to avoid blocking the calling thread
	/// </summary>
	/// <param name="action">parameters are the camera and param</param>
	/// <returns></returns>
	private Task DoWithFlashlightInNewThread(Action<Camera, Camera.Parameters> action)
	{
		return Task.Run(() => DoWithFlashlight(action));
	}

	private void DoWithFlashlight(Action<Camera, Camera.Parameters> action)
	{
#pragma warning disable CS0618
		// Returns silently when InitAsync has not run or ReleaseAsync has cleared the fields, so
		// the task completes without touching the flash.
		if (camera is null)
			return;
		if (param is null)
			return;

		lock (locker)
		{
			action.Invoke(camera, param);
		}
#pragma warning restore CS0618
	}

	private void TurnFlashlightOnInternal(
#pragma warning disable CS0618
		Camera camera, Camera.Parameters param
#pragma warning restore CS0618
		)
	{
#pragma warning disable CS0618
		param.FlashMode = Camera.Parameters.FlashModeTorch;
		camera.SetParameters(param);
		camera.StartPreview();
#pragma warning restore CS0618
	}

	private void TurnFlashlightOffInternal(
#pragma warning disable CS0618
		Camera camera, Camera.Parameters param
#pragma warning restore CS0618
		)
	{
#pragma warning disable CS0618
		param.FlashMode = Camera.Parameters.FlashModeOff;
		camera.SetParameters(param);
		camera.StopPreview();
#pragma warning restore CS0618
	}
}
