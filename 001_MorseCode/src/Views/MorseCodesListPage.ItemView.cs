/*
 * Builds in code the grid that shows one entry of the Morse code list page. Bindings without an
 * explicit source resolve against the grid's binding context, an item exposing MorseCode,
 * MeaningForPresentation, Mnemonics and IsUnofficial. Bindings with source: this reach the page
 * and its ViewModel for commands, the currently played code, the last column width and
 * HasMnemonics. Converters, font sizes and theme colours are fetched by key through FindResource,
 * which checks the page's dictionary before the application's.
 */
using MorseCode.Effects;
using MorseCode.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AndroidButton = Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Button;

namespace MorseCode.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MorseCodesListPage : ContentPage
	{
		/// <summary>
		/// Looks the key up in the page's own Resources first and falls back to the
		/// application-wide dictionary, so a page-level entry overrides an application entry with
		/// the same key.
		/// </summary>
		private object FindResource (string key)
		{
			if (Resources != null && Resources.TryGetValue (key, out var value))
				return value;
			return Application.Current.Resources[key];
		}

		/// <summary>
		/// Each call returns a new grid with no binding context of its own, so it can serve as a
		/// per-item template; the caller's context decides what the relative bindings show.
		/// </summary>
		private Grid CreateMorseCodeItemView ()
		{
			// The last column's width is bound to the page's LastColumnWidth rather than fixed, so
			// the page can resize the mnemonics column for every row at once.
			var lastColumn = new ColumnDefinition ();
			lastColumn.SetBinding (ColumnDefinition.WidthProperty, new Binding ("LastColumnWidth", source: this));

			// Column 0 is a fixed 34 units for the play and stop buttons; columns 1 and 2 share
			// leftover space 0.35 to 0.25 for code and meaning.
			var grid = new Grid
			{
				RowSpacing = 0,
				Margin = new Thickness (0, 0, 0, 5),
				RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = new GridLength (34) },
					new ColumnDefinition { Width = new GridLength (0.35, GridUnitType.Star) },
					new ColumnDefinition { Width = new GridLength (0.25, GridUnitType.Star) },
					lastColumn
				}
			};

			// Play button, visible while this code is not being played
			var playButton = new MultiplatformIconButton
			{
				FlowDirection = FlowDirection.LeftToRight,
				AndroidImageFileName = "baseline_volume_up_grey_24",
				UwpGlyph = "\uE15D",
				WidthRequest = 32,
				HeightRequest = 24,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			AutomationProperties.SetName (playButton, Strings.PlayUsingSpeaker);
			playButton.SetValue (ButtonWithToolTip.TooltipProperty, Strings.PlayUsingSpeaker);
			// The background follows the app theme, switching between the page's light and dark
			// background resources.
			playButton.SetOnAppTheme (VisualElement.BackgroundColorProperty, FindResource ("PageBackgroundColorLight"), FindResource ("PageBackgroundColorDark"));
			playButton.SetValue (AndroidButton.UseDefaultShadowProperty, false);
			playButton.SetBinding (Button.CommandProperty, new Binding ("ViewModel.StartOrStopPlayingCommand", source: this));
			// The item's MorseCode is passed so the shared page command knows which code to start
			// or stop.
			playButton.SetBinding (Button.CommandParameterProperty, new Binding ("MorseCode"));
			// Play and stop both sit in column 0; the opposite converters compare this item's
			// MorseCode with the page's CurrentlyPlayedCode to pick which one shows.
			playButton.SetBinding (VisualElement.IsVisibleProperty, new MultiBinding
			{
				Converter = (IMultiValueConverter)FindResource ("allStringsAreNotEqualMutiConvertor"),
				Bindings =
				{
					new Binding ("MorseCode"),
					new Binding ("ViewModel.CurrentlyPlayedCode", source: this)
				}
			});
			grid.Children.Add (playButton);

			// Stop button, visible while this code is being played
			var stopButton = new MultiplatformIconButton
			{
				FlowDirection = FlowDirection.LeftToRight,
				AndroidImageFileName = "baseline_stop_24",
				UwpGlyph = "\uE15B",
				TextColor = Color.Red,
				WidthRequest = 32,
				HeightRequest = 24,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			AutomationProperties.SetName (stopButton, Strings.StopPlaying);
			stopButton.SetValue (ButtonWithToolTip.TooltipProperty, Strings.StopPlaying);
			stopButton.SetOnAppTheme (VisualElement.BackgroundColorProperty, FindResource ("PageBackgroundColorLight"), FindResource ("PageBackgroundColorDark"));
			stopButton.SetValue (AndroidButton.UseDefaultShadowProperty, false);
			// No command parameter is bound here, unlike the play button's command.
			stopButton.SetBinding (Button.CommandProperty, new Binding ("ViewModel.StopPlayingCommand", source: this));
			stopButton.SetBinding (VisualElement.IsVisibleProperty, new MultiBinding
			{
				Converter = (IMultiValueConverter)FindResource ("allStringsEqualsMutiConvertor"),
				Bindings =
				{
					new Binding ("MorseCode"),
					new Binding ("ViewModel.CurrentlyPlayedCode", source: this)
				}
			});
			grid.Children.Add (stopButton);

			// Morse code
			var codeLabel = new ExtendedLabel
			{
				FontAttributes = FontAttributes.Bold,
				VerticalOptions = LayoutOptions.Center,
				FontSize = (double)FindResource ("codesListCodeFontSize")
			};
			// Displayed text goes through periodsToDotsConverter, while the accessible name at 104
			// uses a separate converter for screen readers.
			codeLabel.SetBinding (Label.TextProperty, new Binding ("MorseCode", converter: (IValueConverter)FindResource ("periodsToDotsConverter")));
			Grid.SetColumn (codeLabel, 1);
			codeLabel.SetBinding (AutomationProperties.NameProperty, new Binding ("MorseCode", converter: (IValueConverter)FindResource ("morseToAccessibleTextConverter")));
			codeLabel.SetValue (ExtendedLabel.UseFontForMorseCodeProperty, true);
			codeLabel.SetOnAppTheme (Label.TextColorProperty, FindResource ("HighlightMorseCodeTextColorLight"), FindResource ("HighlightMorseCodeTextColorDark"));
			// Opacity is derived from IsUnofficial; the meaning and mnemonics labels use the same
			// converter so the whole row dims together.
			codeLabel.SetBinding (VisualElement.OpacityProperty, new Binding ("IsUnofficial", converter: (IValueConverter)FindResource ("opacityForUnofficialCodesConverter")));
			// A tap on the code behaves like the play button, passing the same MorseCode
			// parameter.
			codeLabel.SetBinding (LongPressedEffect.TapCommandProperty, new Binding ("ViewModel.StartOrStopPlayingCommand", source: this));
			codeLabel.SetBinding (LongPressedEffect.TapCommandParameterProperty, new Binding ("MorseCode"));
			codeLabel.SetBinding (LongPressedEffect.LongTapCommandProperty, new Binding ("ViewModel.CopyToClipboardCommand", source: this));
			// The copied text uses the same converter as the displayed text, so the clipboard
			// holds what the label shows.
			codeLabel.SetBinding (LongPressedEffect.LongTapCommandParameterProperty, new Binding ("MorseCode", converter: (IValueConverter)FindResource ("periodsToDotsConverter")));
			// Each label gets its own LongPressedEffect instance alongside its bound commands.
			codeLabel.Effects.Add (new LongPressedEffect ());
			grid.Children.Add (codeLabel);

			// Meaning
			var meaningLabel = new Label
			{
				VerticalOptions = LayoutOptions.Center,
				FontSize = (double)FindResource ("codesListTextFontSize")
			};
			meaningLabel.SetBinding (Label.TextProperty, new Binding ("MeaningForPresentation"));
			Grid.SetColumn (meaningLabel, 2);
			// The column span is derived from the item's Mnemonics through
			// mnemonicsToColSpanConverter, so the meaning's width can vary per row.
			meaningLabel.SetBinding (Grid.ColumnSpanProperty, new Binding ("Mnemonics", converter: (IValueConverter)FindResource ("mnemonicsToColSpanConverter")));
			meaningLabel.SetBinding (VisualElement.OpacityProperty, new Binding ("IsUnofficial", converter: (IValueConverter)FindResource ("opacityForUnofficialCodesConverter")));
			meaningLabel.SetBinding (LongPressedEffect.LongTapCommandProperty, new Binding ("ViewModel.CopyToClipboardCommand", source: this));
			meaningLabel.SetBinding (LongPressedEffect.LongTapCommandParameterProperty, new Binding ("MorseCode", converter: (IValueConverter)FindResource ("periodsToDotsConverter")));
			meaningLabel.Effects.Add (new LongPressedEffect ());
			grid.Children.Add (meaningLabel);

			// Mnemonics
			var mnemonicsLabel = new Label
			{
				VerticalOptions = LayoutOptions.Center,
				FontSize = (double)FindResource ("codesListTextFontSize")
			};
			mnemonicsLabel.SetBinding (Label.TextProperty, new Binding ("Mnemonics"));
			// Visibility is bound to the page's HasMnemonics, not to the item, so this column is
			// shown or hidden for all rows together.
			mnemonicsLabel.SetBinding (VisualElement.IsVisibleProperty, new Binding ("HasMnemonics", source: this));
			Grid.SetColumn (mnemonicsLabel, 3);
			mnemonicsLabel.SetBinding (VisualElement.OpacityProperty, new Binding ("IsUnofficial", converter: (IValueConverter)FindResource ("opacityForUnofficialCodesConverter")));
			mnemonicsLabel.SetBinding (LongPressedEffect.LongTapCommandProperty, new Binding ("ViewModel.CopyToClipboardCommand", source: this));
			mnemonicsLabel.SetBinding (LongPressedEffect.LongTapCommandParameterProperty, new Binding ("MorseCode", converter: (IValueConverter)FindResource ("periodsToDotsConverter")));
			mnemonicsLabel.Effects.Add (new LongPressedEffect ());
			grid.Children.Add (mnemonicsLabel);

			// The grid's child order puts play before stop, then code, meaning and mnemonics.
			return grid;
		}
	}
}
