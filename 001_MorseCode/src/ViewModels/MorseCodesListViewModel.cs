/*
 * Loads the Morse code table for the selected MorseCodeVersion on a background task. It filters
 * the table by visibility and search text, rewrites letter separators for display, and groups the
 * result into an official and an unofficial section. Data flows AllItems → ApplyFilters →
 * DisplayItems → DisplayItemsGroupped, and each setter triggers the next step. It also plays one
 * code at a time through a lazily created sound or vibration player. CurrentlyPlayedCode and a
 * per-playback CancellationTokenSource track that playback. UpdateSoundSettings copies settings
 * into the private properties that EnsurePlayerIsCreated reads, so it must run before the first
 * play.
 */
using MorseCode.Models;
using MorseCode.Resources;
using MorseCode.Services;
using MorseCode.Services.LinguisticTools;
using MorseCode.Services.Players;
using MorseCode.Services.Players.SendingSpeed;
using MorseCode.Services.Players.Vibrations;
using MorseCode.Services.Settings;
using MorseCode.ValueConverters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MorseCode.ViewModels
{
	public class MorseCodesListViewModel : ViewModelBase
	{
		private readonly IApplicationSettings settings;
		private readonly IToast toastService;

		private IBatchedMorsePlayer morsePlayer;
		private CancellationTokenSource morsePlayerCts;

		public MorseCodeVersion MorseCodeVersion { get; set; }
		/// <summary>
		/// Version whose codes are in AllItems; compared by FileName to skip reloading.
		/// </summary>
		private MorseCodeVersion loadedMorseCodeVersion;

		private List<MorseCodeItem> allItems = null;
		public List<MorseCodeItem> AllItems
		{
			get => allItems;
			set
			{
				allItems = value;
				OnPropertyChanged(nameof(AllItems));

				// Every assignment re-filters, so DisplayItems always reflects the new list with
				// the current search.
				ApplyFilters();
			}
		}

		private bool codesAreLoaded = false;
		public bool CodesAreLoaded
		{
			get => codesAreLoaded;
			private set
			{
				// Loading state gates SearchCommand; the cast assumes SearchCommand is a
				// Xamarin.Forms Command.
				SetProperty(ref codesAreLoaded, value, onChanged: () =>
				{
					((Command)SearchCommand).ChangeCanExecute();
				});
			}
		}

		private List<MorseCodeItem> displayItems;
		public List<MorseCodeItem> DisplayItems
		{
			get => displayItems;
			private set
			{
				// Separators are converted before grouping, so both the flat and the grouped lists
				// show the same CharacterSeparator; AllItems keeps the original codes.
				displayItems = ChangeCodesSeparator(value, this.CharacterSeparator);
				OnPropertyChanged(nameof(DisplayItems));
				DisplayItemsGroupped = GroupDisplayItems(displayItems);
			}
		}

		private List<MorseCodeItem> ChangeCodesSeparator(List<MorseCodeItem> codes, string newCodesDelimiter)
		{
			List<MorseCodeItem> result = new List<MorseCodeItem>();

			// Builds a new list from GetWithChangedCodesDelimiter results rather than altering the
			// passed list.
			foreach (MorseCodeItem code in codes)
			{
				result.Add(code.GetWithChangedCodesDelimiter(newCodesDelimiter));
			}

			return result;
		}

		private IEnumerable<MorseCodeItemsGroup> displayItemsGroupped;
		public IEnumerable<MorseCodeItemsGroup> DisplayItemsGroupped
		{
			get => displayItemsGroupped;
			private set
			{
				displayItemsGroupped = value;
				OnPropertyChanged(nameof(DisplayItemsGroupped));
			}
		}

		/// <summary>
		/// Looks at the unfiltered AllItems, so it stays true even when the current search hides
		/// every unofficial code.
		/// </summary>
		public bool UnfilteredCodesListHasUnofficialCodes
		{
			get
			{
				List<MorseCodeItem> items = AllItems;
				if (items == null)
					return false;

				return items.Any(code => code.IsUnofficial);
			}
		}
		public bool UnfilteredCodesListHasAmbiguousCodes
		{
			get
			{
				List<MorseCodeItem> items = AllItems;
				if (items == null)
					return false;

				return items.Any(code => code.IsAmbiguous);
			}
		}

		public IEnumerable<MorseCodeItemsGroup> GroupDisplayItems(IEnumerable<MorseCodeItem> displayItems)
		{
			List<MorseCodeItemsGroup> result = new List<MorseCodeItemsGroup>();

			List<MorseCodeItem> officialCodes = displayItems.Where(code => !code.IsUnofficial).ToList();
			List<MorseCodeItem> unofficialCodes = displayItems.Where(code => code.IsUnofficial).ToList();

			// Official codes form a first group with no heading. Unofficial codes get a heading,
			// plus an extra note when any of them are ambiguous. With no official codes,
			// result.Count is 0 and the unofficial group becomes the first item. Empty input gives
			// an empty list.
			if (officialCodes.Count > 0)
				result.Add(new MorseCodeItemsGroup(name: string.Empty, description: string.Empty, items: officialCodes, isFirstItem: true));

			if (unofficialCodes.Count > 0)
			{
				bool hasAmbiguousCodes = unofficialCodes.Any(code => code.IsAmbiguous);
				string additionalText = Strings.FollowingCodesAreUnofficial;
				if (hasAmbiguousCodes)
					additionalText += " " + Strings.SomeCodesAreAmbiguous;

				result.Add(new MorseCodeItemsGroup(name: Strings.UnofficialCodes, description: additionalText, items: unofficialCodes, isFirstItem: result.Count == 0));
			}

			return result;
		}

		private string searchText;
		public string SearchText
		{
			get => searchText;
			set
			{
				SetProperty(ref searchText, value, onChanged: () => {
					ApplyFilters();
				});
			}
		}

		private string currentlyPlayedCode;
		public string CurrentlyPlayedCode
		{
			get => currentlyPlayedCode;
			set => SetProperty(ref currentlyPlayedCode, value);
		}
		/// <summary>
		/// Null or empty CurrentlyPlayedCode means idle.
		/// </summary>
		public bool IsPlaying => !string.IsNullOrEmpty(CurrentlyPlayedCode);

		private IMorseSpeed Speed { get; set; }
		private int ToneFrequency { get; set; }
		private bool CanUseVibrations => PlatformIsAndroid;
		private bool UseVibrationsInsteadOfSound { get; set; }

		private double Volume { get; set; }
		private double NoiseAmount { get; set; }
		private int SamplesPerSecond { get; set; }

		/// <summary>
		/// "/" is the separator used in the stored codes; PlayAsync turns this display separator
		/// back into "/" before playing.
		/// </summary>
		public string CharacterSeparator { get; set; } = "/";

		public ICommand SearchCommand { get; private set; }
		public ICommand CopyToClipboardCommand { get; private set; }
		public ICommand PlayCommand { get; private set; }
		public ICommand StopPlayingCommand { get; private set; }
		public ICommand StartOrStopPlayingCommand { get; private set; }

		const string NameForDebugging = "MorseCodesList";

		public MorseCodesListViewModel(IApplicationSettings settings, IToast toastService)
		{
			this.settings = settings;
			this.toastService = toastService;

			SearchCommand = new Command<string>(
				execute: (query) => { SearchText = query; },
				canExecute: (query) => CodesAreLoaded
			);

			CopyToClipboardCommand = new AsyncCommand<string>(
				execute: async (code) => await CopyToClipboard(code),
				canExecute: (code) => !string.IsNullOrEmpty(code as string)
			);

			PlayCommand = new AsyncCommand<string>(
				execute: code => PlayAsync(code),
				canExecute: code => !IsPlaying
			);

			StopPlayingCommand = new Command(
				execute: _ => StopPlaying()
			);

			StartOrStopPlayingCommand = new AsyncCommand<string>(
				execute: (code) => StartOrStopPlaying(code)
			);
		}

		public async Task EnsureMorseCodesAreLoaded()
		{
			// Matching file names skip the load; when both versions are null, both sides are null
			// and it also returns.
			if (MorseCodeVersion?.FileName == loadedMorseCodeVersion?.FileName)
				return;

			// Search is disabled until loading finishes, because SearchCommand checks
			// CodesAreLoaded.
			CodesAreLoaded = false;

			await Task.Run(async () =>
			{
				MorseCodesListService listService = new MorseCodesListService();
				AllItems = await listService.GetAllCodesAsync(MorseCodeVersion);
				loadedMorseCodeVersion = MorseCodeVersion;
				CodesAreLoaded = true;
			}).ConfigureAwait(continueOnCapturedContext: false);
		}

		public void OnPageDisappearing()
		{
			StopPlaying();
			ReleasePlayer();
		}

		/// <summary>
		/// Re-filters only when the separator setting differs, since ApplyFilters rebuilds and
		/// regroups the display list.
		/// </summary>
		public void UpdateSeparatorsSettings()
		{
			if (CharacterSeparator != settings.LettersSeparator)
			{
				CharacterSeparator = settings.LettersSeparator;
				ApplyFilters();
			}
		}

		private void ApplyFilters()
		{
			if (AllItems == null)
				return;

			// Hidden items and items disabled for the codes list are never shown, whatever the
			// search text.
			IEnumerable<MorseCodeItem> result = AllItems.Where(code => !code.Hidden && code.EnabledForCodesList);

			if (!string.IsNullOrEmpty(SearchText))
			{
				string searchTextWithoutDiacritics = StandardizeCodeMeaningForSearching(searchText);

				// Both tests are whole-value matches, not substring matches. The code must equal
				// one of its slash-separated parts, or the standardized meaning must equal the
				// standardized search text, ignoring case. This filter runs on AllItems, so it
				// sees the original "/" separators.
				result = result.Where(item =>
					MorseCodeContainsSearchedText(item.MorseCode, SearchText) ||
					string.Equals(StandardizeCodeMeaningForSearching(item.Meaning), searchTextWithoutDiacritics, StringComparison.InvariantCultureIgnoreCase)
				);
			}

			DisplayItems = result.ToList();
		}

		private string StandardizeCodeMeaningForSearching(string searchText)
		{
			// Standardize Arabic letters and remove diacritics
			return ArabicTools.StandardizeArabicLetters(searchText.Trim()).RemoveDiacritics();
		}

		private bool MorseCodeContainsSearchedText(string morseCode, string searchText)
		{
			// A stored code of ".-/.-.-" is split into ".-" and ".-.-"; a search of ".-" matches
			// the first part.
			string[] parts = morseCode.Split('/');
			// Both the search text and each part go through the same conversion, so they are
			// compared in the same dot and dash representation.
			searchText = PeriodsToDotsConverter.ConvertDotsAndDashesToProgramRepresentation(searchText);
			return parts.Any(part =>
				searchText == PeriodsToDotsConverter.ConvertDotsAndDashesToProgramRepresentation(part)
			);
		}

		public string GetHelpText()
		{
			return MorseCodeVersion?.GetMnemonicHelpText();
		}

		public async Task CopyToClipboard(string code)
		{
			try
			{
				await Clipboard.SetTextAsync(code);

				// Copy errors are shown and logged, never rethrown to the command.
				if (ClipboardTools.ShouldShowToastAfterCopyingToClipboard())
					toastService?.Show(Strings.CopiedToTheClipboard, longToast: true);
			}
			catch (Exception ex)
			{
				string errorMessage = "Error when copying the Morse code into the clipboard: " + ex.Message;
				toastService?.Show(errorMessage, longToast: true);
				Logger.LogError(errorMessage, ex);
			}
		}

		private void EnsurePlayerIsCreated()
		{
			// The player is built once from the cached sound settings; changes take effect only
			// after ReleasePlayer clears it.
			if (morsePlayer == null)
			{
				if (UseVibrationsInsteadOfSound)
					morsePlayer = new BatchedMorsePlayerUsingVibrations(Speed);
				else
					morsePlayer = new MorsePlayerUsingSingleSoundFile(Speed, ToneFrequency, Volume, NoiseAmount, SamplesPerSecond);
			}
		}

		public async Task PlayAsync(string codeToBePlayed)
		{
			if (string.IsNullOrEmpty(codeToBePlayed))
				return;

			if (IsPlaying)
				return;

			PlayingResult playbackStatus = PlayingResult.Completed;
			string playbackError = string.Empty;

			CurrentlyPlayedCode = codeToBePlayed;
			// Each playback gets its own token source; storing it lets StopPlaying cancel it, and
			// the finally block compares it to detect whether a newer playback has started.
			var cts = new CancellationTokenSource();
			morsePlayerCts = cts;

			try
			{
				EnsurePlayerIsCreated();

				await Task.Run(async () =>
				{
					// Display separators are mapped back to "/". With CharacterSeparator "|",
					// ".-|-..." is played as ".-/-...".
					playbackStatus = await morsePlayer.PlayAsync(codeToBePlayed.Replace(CharacterSeparator, "/"), startingPosition: 0, cts.Token, progress: null, NameForDebugging);
					playbackError = morsePlayer?.ErrorMessage;
				});

				// A failed playback is reported only when the player supplied a message.
				if (playbackStatus == PlayingResult.Failed && !string.IsNullOrEmpty(playbackError))
					toastService?.Show(playbackError, longToast: false);
			}
			catch
			{
				// ignored
			}
			finally
			{
				// Clears playing state, including after cancellation or an exception, both of
				// which are swallowed here, unless a newer playback has started.
				if (morsePlayerCts == cts)
				{
					morsePlayerCts = null;
					CurrentlyPlayedCode = null;
				}
			}
		}

		public void StopPlaying()
		{
			morsePlayerCts?.Cancel();
			// Clearing right away makes IsPlaying false before the cancelled playback task
			// finishes.
			CurrentlyPlayedCode = null;
		}

		public async Task StartOrStopPlaying(string codeToBePlayed)
		{
			if (!IsPlaying)
			{
				await PlayAsync(codeToBePlayed);
				return;
			}

			// Reached only while playing: the same code toggles playback off, and a different code
			// stops the current one, waits 300 ms, then starts the new code.
			bool codeToggled = IsPlaying && CurrentlyPlayedCode == codeToBePlayed;
			StopPlaying();

			if (!codeToggled)
			{
				await Task.Delay(300);
				await PlayAsync(codeToBePlayed);
			}
		}

		private void ReleasePlayer()
		{
			StopPlaying();
			// Stops first, then releases and drops the player, so the next PlayAsync builds a new
			// one.
			morsePlayer?.Release();
			morsePlayer = null;
		}

		public void UpdateSoundSettings()
		{
			if (Speed == null || !Speed.IsEqualTo(settings.Speed))
				Speed = settings.Speed;

			if (ToneFrequency != settings.ToneFrequency)
				ToneFrequency = settings.ToneFrequency;

			// Vibrations are used only when the setting is on and the platform is Android.
			bool useVibrationsInsteadOfSound = settings.UseVibrationsForLearning && CanUseVibrations;
			if (UseVibrationsInsteadOfSound != useVibrationsInsteadOfSound)
				UseVibrationsInsteadOfSound = useVibrationsInsteadOfSound;

			if (Volume != settings.Volume)
				Volume = settings.Volume;

			if (NoiseAmount != settings.NoiseAmount)
				NoiseAmount = settings.NoiseAmount;

			if (SamplesPerSecond != settings.SamplesPerSecond)
				SamplesPerSecond = settings.SamplesPerSecond;

			// Any existing player is released even when no value changed, so the next play
			// rebuilds it with these settings.
			if (morsePlayer != null)
				ReleasePlayer();
		}
	}
}
