/*
 * Builds, in code, the row cell for the page's list of Morse codes: a five-column grid holding
 * copy, play and stop buttons, the code itself, its meaning and its mnemonics. Colors, converters
 * and font sizes come from FindTemplateResource, which checks the page's resources before the
 * application's. Bindings with no source read the row item (MorseCode, IsUnofficial,
 * MeaningForPresentation, Mnemonics). Bindings with source this read the page (its ViewModel
 * commands, CurrentlyPlayedCode and LastColumnWidth). Play and stop share one column and take
 * turns being visible by comparing the row's code with the code now playing.
 */
using MorseCode.Effects;
using MorseCode.Models;
using MorseCode.Resources;
using MorseCode.ValueConverters;
using MorseCode.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MorseCodesListPage : ContentPage
	{
		public MorseCodesListPage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// A key set on the page wins over the same key in the application dictionary; a key found
		/// in neither makes the application indexer throw.
		/// </summary>
		private object FindTemplateResource(string key)
		{
			if (Resources.TryGetValue(key, out var value))
			{
				return value;
			}

			return Application.Current.Resources[key];
		}

		/// <summary>
		/// SetAppThemeColor switches the background between the light and dark resource colors when
		/// the system theme changes.
		/// </summary>
		private void SetPageBackgroundColor(VisualElement element)
		{
			element.SetAppThemeColor(VisualElement.BackgroundColorProperty,
				(Color)FindTemplateResource("PageBackgroundColorLight"),
				(Color)FindTemplateResource("PageBackgroundColorDark"));
		}

		private ViewCell CreateMorseCodeItemCell()
		{
			var grid = new Grid();
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(32) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(32) });
			// These star columns share the width left after the two 32-unit icon columns. If
			// LastColumnWidth is also a star of 0.4, the remainder splits 35%, 25% and 40%.
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.35, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.25, GridUnitType.Star) });
			var lastColumn = new ColumnDefinition();
			// Every row binds this width to the same page property, so changing LastColumnWidth
			// resizes the mnemonics column in all rows at once.
			lastColumn.SetBinding(ColumnDefinition.WidthProperty, new Binding("LastColumnWidth", source: this));
			grid.ColumnDefinitions.Add(lastColumn);

			var copyButton = new MultiplatformIconButton
			{
				AndroidImageFileName = "flaticon_copy",
				UwpGlyph = "\uE16F",
				WidthRequest = 32d,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			AutomationProperties.SetName(copyButton, Strings.CopyToClipboard);
			copyButton.SetValue(ButtonWithToolTip.TooltipProperty, Strings.CopyToClipboard);
			SetPageBackgroundColor(copyButton);
			// The command comes from the page's ViewModel, but the parameter is the row's
			// MorseCode run through periodsToDotsConverter, so the copied text matches the label's
			// display form.
			copyButton.SetBinding(Button.CommandProperty, new Binding("ViewModel.CopyToClipboardCommand", source: this));
			copyButton.SetBinding(Button.CommandParameterProperty, new Binding("MorseCode",
				converter: (IValueConverter)FindTemplateResource("periodsToDotsConverter")));
			grid.Children.Add(copyButton);

			var playButton = new MultiplatformIconButton
			{
				AndroidImageFileName = "baseline_volume_up_grey_24",
				UwpGlyph = "\uE15D",
				WidthRequest = 32d,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetColumn(playButton, 1);
			AutomationProperties.SetName(playButton, Strings.PlayUsingSpeaker);
			playButton.SetValue(ButtonWithToolTip.TooltipProperty, Strings.PlayUsingSpeaker);
			SetPageBackgroundColor(playButton);
			playButton.SetBinding(Button.CommandProperty, new Binding("ViewModel.StartOrStopPlayingCommand", source: this));
			// Unlike copy, play passes the raw MorseCode with no converter.
			playButton.SetBinding(Button.CommandParameterProperty, new Binding("MorseCode"));
			// The play button shows only while the converter reports that this row's code differs
			// from ViewModel.CurrentlyPlayedCode. The stop button in the same column uses the
			// equality converter, so the two swap when this row starts or stops playing.
			var playVisibility = new MultiBinding
			{
				Converter = (IMultiValueConverter)FindTemplateResource("allStringsAreNotEqualMutiConvertor")
			};
			playVisibility.Bindings.Add(new Binding("MorseCode"));
			playVisibility.Bindings.Add(new Binding("ViewModel.CurrentlyPlayedCode", source: this));
			playButton.SetBinding(VisualElement.IsVisibleProperty, playVisibility);
			grid.Children.Add(playButton);

			var stopButton = new MultiplatformIconButton
			{
				AndroidImageFileName = "baseline_stop_24",
				UwpGlyph = "\uE15B",
				TextColor = Color.Red,
				WidthRequest = 32d,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetColumn(stopButton, 1);
			AutomationProperties.SetName(stopButton, Strings.StopPlaying);
			stopButton.SetValue(ButtonWithToolTip.TooltipProperty, Strings.StopPlaying);
			SetPageBackgroundColor(stopButton);
			// Stop binds no CommandParameter; it acts on whatever is playing, not on this row.
			stopButton.SetBinding(Button.CommandProperty, new Binding("ViewModel.StopPlayingCommand", source: this));
			var stopVisibility = new MultiBinding
			{
				Converter = (IMultiValueConverter)FindTemplateResource("allStringsEqualsMutiConvertor")
			};
			stopVisibility.Bindings.Add(new Binding("MorseCode"));
			stopVisibility.Bindings.Add(new Binding("ViewModel.CurrentlyPlayedCode", source: this));
			stopButton.SetBinding(VisualElement.IsVisibleProperty, stopVisibility);
			grid.Children.Add(stopButton);

			var codeLabel = new ExtendedLabel
			{
				FontAttributes = FontAttributes.Bold,
				VerticalOptions = LayoutOptions.Center,
				Margin = new Thickness(5d, 0d, 10d, 0d)
			};
			codeLabel.SetBinding(Label.TextProperty, new Binding("MorseCode",
				converter: (IValueConverter)FindTemplateResource("periodsToDotsConverter")));
			Grid.SetColumn(codeLabel, 2);
			// Screen readers get the text from morseToAccessibleTextConverter rather than the
			// dot-and-dash text shown.
			codeLabel.SetBinding(AutomationProperties.NameProperty, new Binding("MorseCode",
				converter: (IValueConverter)FindTemplateResource("morseToAccessibleTextConverter")));
			codeLabel.SetValue(ExtendedLabel.UseFontForMorseCodeProperty, true);
			codeLabel.SetAppThemeColor(Label.TextColorProperty,
				(Color)FindTemplateResource("HighlightMorseCodeTextColorLight"),
				(Color)FindTemplateResource("HighlightMorseCodeTextColorDark"));
			// The same IsUnofficial opacity binding is repeated on the meaning and mnemonics
			// labels, so an unofficial row dims as a whole.
			codeLabel.SetBinding(VisualElement.OpacityProperty, new Binding("IsUnofficial",
				converter: (IValueConverter)FindTemplateResource("opacityForUnofficialCodesConverter")));
			codeLabel.FontSize = (double)FindTemplateResource("codesListCodeFontSize");
			grid.Children.Add(codeLabel);

			var meaningLabel = new Label
			{
				VerticalOptions = LayoutOptions.Center
			};
			meaningLabel.SetBinding(Label.TextProperty, new Binding("MeaningForPresentation"));
			Grid.SetColumn(meaningLabel, 3);
			// The span depends on Mnemonics; a span of 2 stretches the meaning over column 4,
			// which the mnemonics label also occupies.
			meaningLabel.SetBinding(Grid.ColumnSpanProperty, new Binding("Mnemonics",
				converter: (IValueConverter)FindTemplateResource("mnemonicsToColSpanConverter")));
			meaningLabel.SetBinding(VisualElement.OpacityProperty, new Binding("IsUnofficial",
				converter: (IValueConverter)FindTemplateResource("opacityForUnofficialCodesConverter")));
			meaningLabel.FontSize = (double)FindTemplateResource("codesListTextFontSize");
			grid.Children.Add(meaningLabel);

			var mnemonicsLabel = new Label
			{
				VerticalOptions = LayoutOptions.Center
			};
			mnemonicsLabel.SetBinding(Label.TextProperty, new Binding("Mnemonics"));
			Grid.SetColumn(mnemonicsLabel, 4);
			mnemonicsLabel.SetBinding(VisualElement.OpacityProperty, new Binding("IsUnofficial",
				converter: (IValueConverter)FindTemplateResource("opacityForUnofficialCodesConverter")));
			mnemonicsLabel.FontSize = (double)FindTemplateResource("codesListTextFontSize");
			grid.Children.Add(mnemonicsLabel);

			// Once inside a ViewCell, the source-less bindings above resolve against the cell's
			// binding context, the list item for that row.
			return new ViewCell { View = grid };
		}
	}
}
