using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views
{
	/// <summary>
	/// This class defines a toggle button that can be checked and unchecked.
	/// </summary>
	public class ToggleButton : MultiplatformIconButton
	{
		/// <summary>
		/// The command to be executed when the button is toggled.
		/// </summary>
		public ICommand ToggledCommand;

		/// <summary>
		/// Creates a new instance of the <see cref="ToggleButton"/> class.
		/// </summary>
		public ToggleButton()
		{
			// Execute the command and toggle the checked state when the button is clicked
			Command = new Command(() =>
			{
				// The state is flipped before the command runs, so ToggledCommand receives the new
				// value, and the background and accessible name are already updated by the
				// property-changed handler.
				IsChecked = !IsChecked;
				// ToggledCommand is optional; with none set, clicking only flips the state.
				ToggledCommand?.Execute(IsChecked);
			});
		}

		/// <summary>
		/// The property to determine if the button is checked.
		/// </summary>
		public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool),
			typeof(ToggleButton), false, BindingMode.TwoWay,
			propertyChanged: (bindable, oldValue, newValue) => IsCheckedChanged(bindable as ToggleButton, (bool)newValue));

		/// <summary>
		/// The property to determine the button hint
		/// </summary>
		public static readonly BindableProperty HintProperty = BindableProperty.Create(nameof(Hint), typeof(string),
			typeof(ToggleButton), null, BindingMode.OneWay,
			propertyChanged: (bindable, oldValue, newValue) => HintUpdated(bindable as ToggleButton, (string)newValue));

		/// <summary>
		/// Gets or sets a value indicating whether the button is checked.
		/// </summary>
		public bool IsChecked
		{
			// SetValue raises propertyChanged only when the value actually changes, so assigning
			// the current state leaves the color and name as they are.
			get { return (bool)GetValue(IsCheckedProperty); }
			set { SetValue(IsCheckedProperty, value); }
		}

		/// <summary>
		/// Gets the hint to be displayed when the button is hovered over.
		/// </summary>
		public string Hint
		{
			// There is no setter, so the hint can only be supplied by binding or setting
			// HintProperty.
			get { return (string)GetValue(HintProperty); }
		}

		/// <summary>
		/// Handles the IsChecked property changed event and updates the background color accordingly.
		/// </summary>
		/// <param name="toggleButton">The toggle button instance.</param>
		/// <param name="isChecked">The new value of the IsChecked property.</param>
		private static void IsCheckedChanged(ToggleButton toggleButton, bool isChecked)
		{
			// The handler receives the bindable cast with "as", so anything other than a
			// ToggleButton is ignored here.
			if (null == toggleButton)
			{
				return;
			}
			// Set the background color based on the checked state
			if (!isChecked)
			{
				SetButtonColor(toggleButton, "ButtonBackgroundColorLight", "ButtonBackgroundColorDark");
			}
			else
			{
				// The checked state uses the radio-checked colors rather than a separate button
				// resource.
				SetButtonColor(toggleButton, "RadioBackgroundColorCheckedLight", "RadioBackgroundColorCheckedDark");
			}
			// Update the hint text based on the new checked state
			HintUpdated(toggleButton, toggleButton.Hint);
		}

		/// <summary>
		/// Sets the background color of the toggle button based on the theme.
		/// </summary>
		/// <param name="toggleButton">The toggle button instance.</param>
		/// <param name="lightResourceName">The resource name for the light theme background color.</param>
		/// <param name="darkResourceName">The resource name for the dark theme background color.</param>
		private static void SetButtonColor(ToggleButton toggleButton, string lightResourceName, string darkResourceName)
		{
			// Get the background colors from the platform-specific resources
			Color lightBackgroundColor = PlatformHelper.GetColorFromResources(lightResourceName);
			Color darkBackgroundColor = PlatformHelper.GetColorFromResources(darkResourceName);

			// Create solid color brushes for the background colors
			SolidColorBrush lightBrush = new SolidColorBrush(lightBackgroundColor);
			// SetOnAppTheme keeps both brushes and applies the one matching the current light or
			// dark theme.
			SolidColorBrush darkBrush = new SolidColorBrush(darkBackgroundColor);

			// Set the background color based on the current theme
			toggleButton.SetOnAppTheme(VisualElement.BackgroundProperty, lightBrush, darkBrush);
		}

		/// <summary>
		/// Handles the Hint property changed event and updates the hint text.
		/// </summary>
		/// <param name="toggleButton">The toggle button instance.</param>
		/// <param name="newHint">The new hint value.</param>
		private static void HintUpdated(ToggleButton toggleButton, string newHint)
		{
			if (null == toggleButton)
			{
				return;
			}
			// Set the new hint value as the tooltip
			toggleButton.Tooltip = newHint;

			// Append the toggle state to the hint text
			string hint = toggleButton.IsChecked ? $"{newHint} (on)" : $"{newHint} (off)";
			// Only the accessible name carries the state. For example, the hint "Sound" becomes
			// "Sound (off)"; a null hint gives " (off)".
			AutomationProperties.SetName(toggleButton, hint);
		}
	}
}
