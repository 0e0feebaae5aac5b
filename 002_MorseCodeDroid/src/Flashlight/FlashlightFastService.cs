/*
 * Registers with the Xamarin.Forms DependencyService a flashlight service that picks an
 * implementation once, in its constructor, and forwards every call to it unchanged.
 */
using MorseCode.Models;
using MorseCode.Services;

using System.Threading;
using System.Threading.Tasks;

[assembly: Xamarin.Forms.Dependency(typeof(MorseCode.Droid.Flashlight.FlashlightFastService))]

namespace MorseCode.Droid.Flashlight;

/// <summary>
/// Chooses the flashlight implementation that matches the device's Android version
/// </summary>
public class FlashlightFastService : IFlashlightService
{
	public const bool AlwaysUseOldCameraApi = false; //true for testing purposes only

	private IFlashlightService concreteFlashLightService;

	public FlashlightFastService()
	{
		// Android 6 and later get the CameraManager torch-mode implementation; earlier versions,
		// or the testing switch set to true, get the old Camera API one.
		if (!AlwaysUseOldCameraApi && PlatformServices.AndroidUtils.IsAtLeastAndroid6)
			concreteFlashLightService = new FlashlightFastServiceAndroidM();
		else
			concreteFlashLightService = new FlashlightFastServicePreAndroidM();
	}

	public Task InitAsync()
		=> concreteFlashLightService.InitAsync();

	public Task ToggleTorchAsync(bool switchOn)
		=> concreteFlashLightService.ToggleTorchAsync(switchOn);

	public Task BlinkAsync(int milliseconds, CancellationToken cancellationToken)
		=> concreteFlashLightService.BlinkAsync(milliseconds, cancellationToken);

	public Task ReleaseAsync()
		=> concreteFlashLightService.ReleaseAsync();
}
