/*
 * Builds the row template for the Q-code list in code: a grid whose first row holds play/stop icon
 * buttons, the code in bold and its meaning, with a divider in the second row. Each row's own
 * bindings read Code, Meaning and MeaningQuestion from the row item. Commands and
 * CurrentlyPlayedCode are read from ViewModel on this page through bindings whose source is the
 * page. Styling values, converters and font sizes come from FindResource, which checks page
 * resources before application resources.
 */
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MorseCode.Effects;
using MorseCode.Models;
using MorseCode.Resources;
using MorseCode.ValueConverters;
using AndroidSpecific = Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace MorseCode.Views
{
	public partial class QCodesListPage
	{
		/// <summary>
		/// Page Resources are checked first so a page can override a key. Otherwise the
		/// Application.Current.Resources indexer is used, which throws KeyNotFoundException when
		/// the key exists in neither dictionary.
		/// </summary>
		private object FindResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out object value))
			{
				return value;
			}

			return Application.Current.Resources[key];
		}

		private MultiplatformIconButton CreateIconButton(string androidImageFileName, string uwpGlyph, string text)
		{
			var button = new MultiplatformIconButton
			{
				FlowDirection = FlowDirection.LeftToRight,
				AndroidImageFileName = androidImageFileName,
				UwpGlyph = uwpGlyph,
				WidthRequest = 32d,
				HeightRequest = 24d,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Start
			};
			// The text serves as both the accessible name and the tooltip, since the button shows
			// only an icon.
			AutomationProperties.SetName(button, text);
			button.SetValue(ButtonWithToolTip.TooltipProperty, text);
			// The background tracks the app theme so the icon button matches the page background
			// in light and dark mode.
			button.SetAppThemeColor(VisualElement.BackgroundColorProperty,
				(Color)FindResource("PageBackgroundColorLight"),
				(Color)FindResource("PageBackgroundColorDark"));
			button.SetValue(AndroidSpecific.Button.UseDefaultShadowProperty, false);
			return button;
		}

		private Grid CreateQCodeItemView()
		{
			// Row 0 is sized to its content and row 1 is a fixed 12-unit strip for the divider.
			// Columns are 34 for the buttons, 60 for the code and the rest for the meaning.
			var grid = new Grid
			{
				RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto, 12"),
				ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("34, 60, *"),
				RowSpacing = 0d
			};

			// Play and stop both sit in column 0, row 0. Which one is visible depends on
			// converters comparing this row's Code with ViewModel.CurrentlyPlayedCode.
			var playButton = CreateIconButton("baseline_volume_up_grey_24", "\uE15D", Strings.PlayUsingSpeaker);
			// Source is the page because the row's binding context is the list item, which has no
			// ViewModel.
			playButton.SetBinding(Button.CommandProperty, new Binding("ViewModel.StartOrStopPlayingCommand", source: this));
			playButton.SetBinding(Button.CommandParameterProperty, new Binding("Code"));
			playButton.SetBinding(VisualElement.IsVisibleProperty, new MultiBinding
			{
				Converter = (IMultiValueConverter)FindResource("allStringsAreNotEqualMutiConvertor"),
				Bindings =
				{
					new Binding("Code"),
					new Binding("ViewModel.CurrentlyPlayedCode", source: this)
				}
			});
			grid.Children.Add(playButton);

			var stopButton = CreateIconButton("baseline_stop_24", "\uE15B", Strings.StopPlaying);
			stopButton.TextColor = Color.Red;
			stopButton.SetBinding(Button.CommandProperty, new Binding("ViewModel.StopPlayingCommand", source: this));
			stopButton.SetBinding(VisualElement.IsVisibleProperty, new MultiBinding
			{
				Converter = (IMultiValueConverter)FindResource("allStringsEqualsMutiConvertor"),
				Bindings =
				{
					new Binding("Code"),
					new Binding("ViewModel.CurrentlyPlayedCode", source: this)
				}
			});
			grid.Children.Add(stopButton);

			var periodsToDotsConverter = (IValueConverter)FindResource("periodsToDotsConverter");

			var codeLabel = new Label
			{
				FontAttributes = FontAttributes.Bold,
				FontSize = (double)FindResource("codesListCodeFontSize")
			};
			codeLabel.SetBinding(Label.TextProperty, new Binding("Code"));
			Grid.SetColumn(codeLabel, 1);
			codeLabel.SetAppThemeColor(Label.TextColorProperty,
				(Color)FindResource("HighlightMorseCodeTextColorLight"),
				(Color)FindResource("HighlightMorseCodeTextColorDark"));
			// A tap on the code starts or stops playback of this code. A long tap copies it, with
			// the parameter first passed through periodsToDotsConverter, so the copied text can
			// differ from the shown text.
			codeLabel.SetBinding(LongPressedEffect.TapCommandProperty, new Binding("ViewModel.StartOrStopPlayingCommand", source: this));
			codeLabel.SetBinding(LongPressedEffect.TapCommandParameterProperty, new Binding("Code"));
			codeLabel.SetBinding(LongPressedEffect.LongTapCommandProperty, new Binding("ViewModel.CopyToClipboardCommand", source: this));
			codeLabel.SetBinding(LongPressedEffect.LongTapCommandParameterProperty, new Binding("Code", converter: periodsToDotsConverter));
			codeLabel.Effects.Add(new LongPressedEffect());
			grid.Children.Add(codeLabel);

			var meaningLabel = new Label
			{
				FontSize = (double)FindResource("codesListTextFontSize")
			};
			Grid.SetColumn(meaningLabel, 2);
			// The meaning label gets only the long-tap copy, not tap-to-play.
			meaningLabel.SetBinding(LongPressedEffect.LongTapCommandProperty, new Binding("ViewModel.CopyToClipboardCommand", source: this));
			meaningLabel.SetBinding(LongPressedEffect.LongTapCommandParameterProperty, new Binding("Code", converter: periodsToDotsConverter));
			// The shown text is Meaning combined with MeaningQuestion by the concatenation
			// converter.
			meaningLabel.SetBinding(Label.TextProperty, new MultiBinding
			{
				Converter = (IMultiValueConverter)FindResource("concatLinesMultiConverter"),
				Bindings =
				{
					new Binding("Meaning"),
					new Binding("MeaningQuestion")
				}
			});
			meaningLabel.Effects.Add(new LongPressedEffect());
			grid.Children.Add(meaningLabel);

			var divider = new BoxView
			{
				StyleClass = new List<string> { "Divider" },
				VerticalOptions = LayoutOptions.Center
			};
			// The divider lies in the 12-unit second row and spans all three columns.
			Grid.SetRow(divider, 1);
			Grid.SetColumnSpan(divider, 3);
			grid.Children.Add(divider);

			return grid;
		}
	}
}
