/*
 * Backs the learning-history screen, which has three tabs: a sessions list, a per-character
 * history and a calendar. Each tab is driven by a child view model that is given this instance as
 * its parent. The learning sessions repository is loaded lazily on first use and is used to clear
 * all sessions, to export every session with its items as JSON through a platform file saver, and
 * to import sessions from a chosen JSON file. Export and import each push a modal page that holds
 * a TaskCompletionSource and wait on that task before another dialog of the same kind can open.
 * After stored data changes, only the currently selected tab is reloaded, and progress and error
 * text are exposed as bindable properties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MorseCode.Models;
using MorseCode.Resources;
using MorseCode.Services;
using MorseCode.Services.Learning;
using MorseCode.Views.Learning.History;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace MorseCode.ViewModels
{
	public class LearningHistoryViewModel : ViewModelBase
	{
		public enum LearningHistoryTabs { Sessions, Characters, Calendar }
		private IToast toastService = null;

		private LearningHistoryTabs selectedTab = LearningHistoryTabs.Sessions;
		/// <summary>
		/// The setter also raises a change for SelectedTabIndex, so bindings to the index stay in
		/// step with the enum.
		/// </summary>
		public LearningHistoryTabs SelectedTab { 
			get
			{
				return selectedTab;
			}
			set
			{
				SetProperty(ref selectedTab, value, onChanged: () =>
				{
					OnPropertyChanged(nameof(SelectedTabIndex));
				});
			} 
		}

		/// <summary>
		/// These are the tab positions in the tab control. TabsCount must equal the number of tabs,
		/// because SwitchToNextTab and SwitchToPreviousTab wrap using it.
		/// </summary>
		const int SessionsTabIndex = 0;
		const int CharactersTabIndex = 1;
		const int CalendarTabIndex = 2;
		const int TabsCount = 3;

		public int SelectedTabIndex
		{
			get
			{
				return SelectedTab switch
				{
					LearningHistoryTabs.Sessions => SessionsTabIndex,
					LearningHistoryTabs.Characters => CharactersTabIndex,
					LearningHistoryTabs.Calendar => CalendarTabIndex,
					_ => SessionsTabIndex
				};
			}
			set
			{
				// Returning early skips a redundant change notification, and it also means that
				// assigning the current index never reaches the throwing branch below.
				if (value == SelectedTabIndex)
				{
					return;
				}

				// Only 0, 1 and 2 map to a tab; any other index throws instead of being clamped.
				SelectedTab = value switch
				{
					SessionsTabIndex => LearningHistoryTabs.Sessions,
					CharactersTabIndex => LearningHistoryTabs.Characters,
					CalendarTabIndex => LearningHistoryTabs.Calendar,
					_ => throw new Exception($"{nameof(SelectedTabIndex)}={SelectedTabIndex} is out of range."),
				};
			}
		}

		public SessionsListViewModel SessionsListViewModel { get; private set; }
		public CharactersHistoryListViewModel CharactersHistoryListViewModel { get; private set; }
		public CalendarViewModel CalendarViewModel { get; private set; }

		public ICommand ClearAllCommand { get; private set; }
		public ICommand OpenExportHistoryDialogCommand { get; private set; }
		public ICommand OpenImportHistoryDialogCommand { get; private set; }


		private bool isBusy;
		public bool IsBusy
		{
			get
			{
				return isBusy;
			}
			set
			{
				SetProperty(ref isBusy, value);
			}
		}

		/// <summary>
		/// The dialog is created here rather than passed in, so ClearAll always uses the default
		/// confirmation dialog.
		/// </summary>
		IConfirmationDialog confirmationDialog = new DefaultConfirmationDialog();

		/// <summary>
		/// Each child view model gets the same toast service and this parent, which it can use to
		/// reach the shared repository logic.
		/// </summary>
		public LearningHistoryViewModel(IToast toastService)
		{
			this.toastService = toastService;

			SessionsListViewModel = new SessionsListViewModel(toastService, this);
			CharactersHistoryListViewModel = new CharactersHistoryListViewModel(toastService, this);
			CalendarViewModel = new CalendarViewModel(toastService, this);

			// Unlike export and import, ClearAll is not restricted to one execution at a time.
			ClearAllCommand = new AsyncCommand(ClearAll);
			OpenExportHistoryDialogCommand = new AsyncCommand(async () => await OpenExportHistoryDialogAsync(), allowsMultipleExecutions: false);
			OpenImportHistoryDialogCommand = new AsyncCommand(async () => await OpenImportHistoryDialogAsync(), allowsMultipleExecutions: false);
		}


		private ILearningSessionsRepository learningSessionsRepository;
		/// <summary>
		/// The repository is fetched once and cached. If fetching fails, the error is toasted and
		/// logged and the field stays null, so the next call tries again. IsBusy is raised only
		/// around an actual fetch.
		/// </summary>
		public async Task EnsureLearningRepositoryIsLoaded()
		{
			if (learningSessionsRepository == null)
			{
				IsBusy = true;

				try
				{
					learningSessionsRepository = await LearningSessionsRepository.GetInstanceAsync();
				}
				catch (Exception ex)
				{
					LogRepositoryError("Error getting repository instance.", ex);
				}

				IsBusy = false;
			}
		}

		public void SwitchToNextTab()
		{
			int tabIndex = SelectedTabIndex;
			// The index wraps around: from Calendar (2), next goes to Sessions (0).
			if (tabIndex >= TabsCount - 1)
			{
				SelectedTabIndex = SessionsTabIndex; // FROM last tab directly to 'Sessions' tab (first)
			}
			else 
			{ 
				SelectedTabIndex = tabIndex + 1; 
			}
		}
		public void SwitchToPreviousTab()
		{
			int tabIndex = SelectedTabIndex;
			// From Sessions (0), previous wraps to index TabsCount - 1, which is 2 (Calendar).
			if (tabIndex <= SessionsTabIndex)
			{
				SelectedTabIndex = TabsCount - 1; // FROM 'Sessions' tab (first) directly to 'Calendar' tab
			}
			else
			{
				SelectedTabIndex = tabIndex - 1;
			}
		}

		/// <summary>
		/// Only the visible tab is refreshed here. Because of ConfigureAwait(false), the code after
		/// each await may resume off the UI thread.
		/// </summary>
		public async Task ReloadDataForCurrentTab()
		{
			switch (SelectedTab)
			{
				case LearningHistoryTabs.Sessions:
					await SessionsListViewModel.Init().ConfigureAwait(false);
					break;
				case LearningHistoryTabs.Characters:
					await CharactersHistoryListViewModel.Init().ConfigureAwait(false);
					break;
				case LearningHistoryTabs.Calendar:
					await CalendarViewModel.LoadEventsAsync().ConfigureAwait(false);
					break;
				default:
					{
						// This branch runs only for a SelectedTab value outside the three declared
						// tabs.
						throw new ApplicationException($"{nameof(LearningHistoryViewModel)} - unsupported value of {nameof(SelectedTab)}: {SelectedTab}");
					}
			}

			return;
		}


		private async Task ClearAll()
		{
			// Nothing is deleted unless the user confirms.
			bool confirmed = await confirmationDialog.DisplayDialogAsync(Strings.ClearAll, Strings.AreYouSureToDeleteAllSessions);

			if (!confirmed)
			{
				return;
			}

			IsBusy = true;

			try
			{
				await EnsureLearningRepositoryIsLoaded();
				await learningSessionsRepository?.ClearAllAsync();
			}
			catch (Exception ex)
			{
				LogRepositoryError("Error deleting all sessions", ex);
			}

			// The reload runs even when clearing failed, so the tab shows whatever the repository
			// now holds.
			await ReloadDataForCurrentTab();

			IsBusy = false;
		}

		/// <summary>
		/// The raw exception message is shown to the user as a toast and is also logged with the
		/// given context message.
		/// </summary>
		private void LogRepositoryError(string message, Exception ex)
		{
			toastService?.Show(ex.Message, true);
			Logger.LogError(message, ex);
		}

		///=============================================================================

		private bool isExportingLearningHistory = false;

		/// <summary>
		/// The flag drops repeated calls while a dialog is open. It is cleared only once the modal
		/// page completes the TaskCompletionSource, and the boolean result of that task is not
		/// used.
		/// </summary>
		public async Task OpenExportHistoryDialogAsync()
		{
			if (isExportingLearningHistory)
			{
				return;
			}

			isExportingLearningHistory = true;

			TaskCompletionSource<bool> waitExportCompletionSource = new TaskCompletionSource<bool>();

			ExportHistory content = new ExportHistory(waitExportCompletionSource, this);
			await Shell.Current.Navigation.PushModalAsync(content);

			bool result = await waitExportCompletionSource.Task;

			isExportingLearningHistory = false;

			return;
		}

		/// <summary>
		/// Returns without saving when no file saver is registered, when the repository could not
		/// be loaded, or when cancellation has been requested. Cancellation is checked between the
		/// load, serialize and save stages. Cancellation exceptions are swallowed, and any other
		/// error is shown through HistoryExportErrorMessage.
		/// </summary>
		public async Task ExportHistoryAsync(CancellationToken cancellationToken)
		{
			ITextFileSaver textFileSaverService = DependencyService.Get<ITextFileSaver>();

			try
			{
				HistoryExportErrorMessage = string.Empty;

				await EnsureLearningRepositoryIsLoaded();

				if (textFileSaverService == null || this.learningSessionsRepository == null || cancellationToken.IsCancellationRequested)
				{
					return;
				}

				List<LearningSessionResult> learningSessionResults = await learningSessionsRepository.GetAllSessionsWithItemsAsync();

				if (cancellationToken.IsCancellationRequested)
				{
					return;
				}

				// Read-only properties and null values are left out of the file. TimeSpan values
				// are written as strings by TimeSpanConverter, so that ImportHistoryAsync can read
				// them back with the same converter.
				JsonSerializerOptions jsonSerializerOptions = new JsonSerializerOptions()
				{ 
					IgnoreReadOnlyProperties = true, 
					IgnoreNullValues = true 
				};
				jsonSerializerOptions.Converters.Add(new TimeSpanConverter());

				byte[] content = JsonSerializer.SerializeToUtf8Bytes(learningSessionResults, jsonSerializerOptions);

				if (cancellationToken.IsCancellationRequested)
				{
					return;
				}

				// The suggested file name carries a date suffix taken from the current time, so
				// exports made on different days get different names.
				string fileName = $"MorseHistory-{DateTimeService.SafeNow.DateToFileSuffixFormat()}";
				await textFileSaverService.SaveBinaryAsync(content, BinaryFileType.LearningHistoryJson, cancellationToken, suggestedFileName: fileName);
			}
			catch (TaskCanceledException)
			{
				// no-op
			}
			catch (OperationCanceledException)
			{
				// no-op
			}
			catch (Exception e)
			{
				HistoryExportErrorMessage = "Error: " + e.Message;
				Logger.LogError("History exporting error", e);
			}
		}

		///=============================================================================

		private bool isImportingLearningHistory = false;

		public async Task OpenImportHistoryDialogAsync()
		{
			if (isImportingLearningHistory)
			{
				return;
			}

			isImportingLearningHistory = true;

			TaskCompletionSource<bool> waitImportCompletionSource = new TaskCompletionSource<bool>();

			ImportHistory content = new ImportHistory(waitImportCompletionSource, this);
			await Shell.Current.Navigation.PushModalAsync(content);

			bool result = await waitImportCompletionSource.Task;

			isImportingLearningHistory = false;

			return;
		}


		public enum ImportHistoryResult { OK, CancelledBeforeStarted, CancelledInProgress }
		/// <summary>
		/// Progress is reported through HistoryImportMessage as sessions are processed. Every path
		/// sets HistoryImportFinished in the finally block. Caught exceptions, including
		/// cancellation exceptions, fall through to return OK, so callers must check
		/// HistoryImportErrorMessage to see whether the import failed.
		/// </summary>
		public async Task<ImportHistoryResult> ImportHistoryAsync(CancellationToken cancellationToken)
		{
			try
			{
				// The status is reset first so the dialog does not show results from an earlier
				// import.
				HistoryImportFinished = false;
				HistoryImportMessage = "";
				HistoryImportErrorMessage = "";

				ITextFileLoader fileLoader = DependencyService.Get<ITextFileLoader>();

				await EnsureLearningRepositoryIsLoaded();

				if (fileLoader == null || this.learningSessionsRepository == null || cancellationToken.IsCancellationRequested)
				{
					return ImportHistoryResult.CancelledBeforeStarted;
				}

				FileLoaderResult importResult = await fileLoader.ChooseFileAndLoadAsync(BinaryFileType.LearningHistoryJson, cancellationToken);

				if (importResult.IsCanceled || cancellationToken.IsCancellationRequested)
				{
					// Picking a file of the wrong type is reported with a toast. Any other kind of
					// cancellation ends the import quietly.
					if (importResult.Result == FileLoaderResult.ResultType.CanceledWrongFileTypeSelected)
					{
						toastService?.Show(Strings.ImportLearningHistoryWrongFileFormat, longToast: true);
					}

					HistoryImportFinished = true;
					return ImportHistoryResult.CancelledBeforeStarted;
				}

				var jsonSerializerOptions = new JsonSerializerOptions();
				jsonSerializerOptions.Converters.Add(new TimeSpanConverter());

				List<LearningSessionResult> importedData;
				using (MemoryStream jsonStream = GenerateStreamFromString(importResult.FileContent))
				{
					// Deserialization uses default options plus the TimeSpan converter, so
					// property names must match the exported names exactly.
					importedData = await JsonSerializer.DeserializeAsync<List<LearningSessionResult>>(jsonStream, jsonSerializerOptions, cancellationToken);
				}

				if (cancellationToken.IsCancellationRequested)
				{
					return ImportHistoryResult.CancelledBeforeStarted;
				}

				// The existing sessions are fetched once, before the loop. Each imported session
				// is compared only against this snapshot and not against sessions saved earlier in
				// the same loop.
				List<LearningSessionResult> sessions = await learningSessionsRepository.GetAllSessionsWithItemsAsync();

				int importedSessionsCount = 0, skippedSessionsCount = 0;
				int totalSessionsInImportedFileCount = importedData.Count;
				HistoryImportMessage = FormatHistoryImportMessage(totalSessionsInImportedFileCount, 
					importedSessionsCount, skippedSessionsCount);

				foreach (LearningSessionResult importedSession in importedData)
				{
					if (cancellationToken.IsCancellationRequested)
					{
						return ImportHistoryResult.CancelledInProgress;
					}

					// A session counts as a duplicate when a stored session has the same
					// SessionCompleted value. For example, a file of 5 sessions with 2 already
					// stored yields 3 imported and 2 skipped.
					if (!sessions.Any(session => session.SessionCompleted == importedSession.SessionCompleted))
					{
						// The Id from the file is discarded (set to 0) before the session is
						// saved.
						importedSession.Id = 0;
						await learningSessionsRepository.SaveAsync(importedSession);

						importedSessionsCount++;
					}
					else
					{
						skippedSessionsCount++;
					}

					HistoryImportMessage = FormatHistoryImportMessage(totalSessionsInImportedFileCount,
						importedSessionsCount, skippedSessionsCount);
				}

				// The tab is reloaded only when at least one session was added.
				if (importedSessionsCount > 0)
				{
					await ReloadDataForCurrentTab();
				}
			}
			catch (TaskCanceledException)
			{
				// no-op
			}
			catch (OperationCanceledException)
			{
				// no-op
			}
			catch (Exception e)
			{
				HistoryImportErrorMessage = Strings.ImportLearningHistoryWrongFileFormat + " " + e.Message;
				Logger.LogError("History importing error", e);
			}
			finally
			{
				HistoryImportFinished = true;
			}

			return ImportHistoryResult.OK;
		}

		/// <summary>
		/// Builds the status text from the imported count and the total. The skipped-sessions
		/// sentence is appended only when at least one session was skipped; for example (5, 3, 0)
		/// gives just the imported sentence.
		/// </summary>
		private string FormatHistoryImportMessage(int totalSessions, int importedSessions, int skippedSessions)
		{
			string ret = string.Format(Strings.ImportLearningHistoryImportedSessions, importedSessions, totalSessions);

			if (skippedSessions > 0)
			{
				ret = ret + " " + string.Format(Strings.ImportLearningHistorySkippedSessions, skippedSessions);
			}

			return ret;
		}


		private bool historyImportFinished = false;
		public bool HistoryImportFinished 
		{
			get
			{
				return historyImportFinished;
			}
			set
			{
				SetProperty(ref historyImportFinished, value);
			}
		}

		private string historyImportMessage = "";
		public string HistoryImportMessage
		{
			get
			{
				return historyImportMessage;
			}
			set
			{
				SetProperty(ref historyImportMessage, value);
			}
		}

		private string historyImportErrorMessage = "";
		public string HistoryImportErrorMessage
		{
			get
			{
				return historyImportErrorMessage;
			}
			set
			{
				SetProperty(ref historyImportErrorMessage, value);
			}
		}

		private string historyExportErrorMessage = "";
		public string HistoryExportErrorMessage
		{
			get
			{
				return historyExportErrorMessage;
			}
			set
			{
				SetProperty(ref historyExportErrorMessage, value);
			}
		}

		/// <summary>
		/// A null string becomes an empty stream. The text is encoded as UTF-8 before it is read by
		/// the JSON deserializer.
		/// </summary>
		public static MemoryStream GenerateStreamFromString(string value)
		{
			return new MemoryStream(System.Text.Encoding.UTF8.GetBytes(value ?? ""));
		}


	}

	/// <summary>
	/// Stores a TimeSpan as its default string form, so 90 seconds is written as "00:01:30".
	/// Reading parses the string back with TimeSpan.Parse.
	/// </summary>
	public class TimeSpanConverter : System.Text.Json.Serialization.JsonConverter<TimeSpan>
	{
		public override TimeSpan Read(ref System.Text.Json.Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			return TimeSpan.Parse(reader.GetString());
		}
		public override void Write(System.Text.Json.Utf8JsonWriter writer, TimeSpan value, System.Text.Json.JsonSerializerOptions options)
		{
			writer.WriteStringValue(value.ToString());
		}
	}

}
