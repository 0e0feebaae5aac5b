/*
 * Static helpers shared by the flashlight services: a check that the device reports a camera-flash
 * system feature, a permission request that throws unless it is granted, and a blocking sleep that
 * stops early on cancellation.
 */
using Android.Content.PM;
using Android.Hardware.Camera2;

using Xamarin.Essentials;

using Application = Android.App.Application;

using System;
using System.Threading;
using System.Threading.Tasks;

namespace MorseCode.Droid.Flashlight;

public static class FastFlashlightUtils
{
	public static bool IsSupported => HasSystemFeature(PackageManager.FeatureCameraFlash);

	private static bool HasSystemFeature(string systemFeature)
	{
		var packageManager = Application.Context.PackageManager;
		// Compares every reported feature name case-insensitively; null entries or null names
		// count as no match.
		foreach (var feature in packageManager.GetSystemAvailableFeatures())
		{
			if (feature?.Name?.Equals(systemFeature, StringComparison.OrdinalIgnoreCase) ?? false)
				return true;
		}
		return false;
	}

	public static async Task EnsureGrantedAsync<TPermission>() where TPermission : Permissions.BasePermission, new()
	{
		PermissionStatus status = await Permissions.RequestAsync<TPermission>();
		if (status is not PermissionStatus.Granted)
			throw new PermissionException($"{typeof(TPermission).Name} permission was not granted: {status}");
	}

	/// <summary>
	/// Thread.Sleep with cancellation support
	/// </summary>
	/// <param name="milliseconds"></param>
	/// <param name="cancellationToken"></param>
	public static void CancellableThreadSleep(int milliseconds, CancellationToken cancellationToken)
	{
		while (milliseconds > 0)
		{
			if (cancellationToken.IsCancellationRequested)
				return;

			// Sleeps in slices of at most 50 ms so cancellation is noticed quickly; e.g. 120 ms
			// runs as 50, 50, 20.
			int sleep = (milliseconds < 50) ? milliseconds : 50;
			Thread.Sleep(sleep);
			milliseconds -= sleep;
		}
	}
}
