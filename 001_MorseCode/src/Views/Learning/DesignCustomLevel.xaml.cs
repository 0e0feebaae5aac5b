/*
 * Lets the user pick Morse characters for a custom learning level, by key presses or the page's
 * controls, then makes that the current level and navigates back. Each time the page appears it
 * builds a fresh view model from the service's code list and the current level's items, and it
 * handles key presses only while visible.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using MorseCode.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views.Learning
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DesignCustomLevel : ContentPage, INotifyPropertyChanged
	{
		public DesignCustomLevelViewModel ViewModel => this.BindingContext as DesignCustomLevelViewModel;
		private LearningViewModel LearningViewModel { get; set; }
    	
		public DesignCustomLevel(LearningViewModel learningViewModel)
		{
			Services.Logger.SetPage("DesignCustomLevel");
			
			this.LearningViewModel = learningViewModel;
			// ViewModel stays null until OnAppearing assigns a context.
			this.BindingContext = null;
			InitializeComponent();
		}

		protected override void OnAppearing()
		{
			Services.Logger.SetPage("DesignCustomLevel");
			
			this.BindingContext = new DesignCustomLevelViewModel(LearningViewModel.LearningLevelsService.MorseCodesList, LearningViewModel.Level.Items);
			
			// Subscribed after the context is set, so the handler's ViewModel is never null.
			KeyboardController.KeyPressed += DesignCustomLevel_KeyPressed;
			
			base.OnAppearing();
		}

		protected override void OnDisappearing()
		{
			// Detaching stops a hidden page reacting to keys and avoids a second subscription on
			// reappearing.
			KeyboardController.KeyPressed -= DesignCustomLevel_KeyPressed;
			
			base.OnDisappearing();
		}

		private void DesignCustomLevel_KeyPressed(object sender, KeyEventArgs e)
		{
			ViewModel.TryToggleCharacter(e.KeyAsString);
		}

		private async void ConfirmChoice(object sender, EventArgs e)
		{
			// Cast throws if any selected entry is not a MorseCodeItem.
			var newItems = new List<Models.MorseCodeItem>(ViewModel.SelectedCodesList.Cast<Models.MorseCodeItem>());

			var newCustomLevel = LearningViewModel.LearningLevelsService
					.CreateCustomLevel(newItems);

			LearningViewModel.Level = newCustomLevel;

			try
			{
				await Shell.Current.Navigation.PopAsync();
			}
			catch (Exception ex)
			{
				Services.Logger.LogError("PopAsync failed in DesignCustomLevel.ConfirmChoice. Trying to go back using GoToAsync as a workaround.", ex);
				// Absolute route to the learn page, used only when PopAsync throws.
				await Shell.Current.GoToAsync("//learn");
			}
		}
	}
}
