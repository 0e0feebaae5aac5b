/*
 * Holds a selectable wrapper for every code while a custom learning level is built. Selection
 * starts from the codes whose meaning matches a preselected one. Single codes, whole groups and
 * typed characters all change selection through one shared Toggle, which then announces the new
 * count and whether the minimum of two is met.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using MorseCode.Models;
using Xamarin.Forms;

namespace MorseCode.ViewModels
{
	public class DesignCustomLevelViewModel : ViewModelBase
	{
		public DesignCustomLevelViewModel(List<MorseCodeItem> allCodes, List<MorseCodeItem> preselectedCodes)
		{
			// Matching is by Meaning, so a preselected code counts even when it is a different
			// object.
			AllCodesList = allCodes
				.Select(code => new SelectableMorseCodeItem { Item = code, IsSelected = preselectedCodes.Any(selected => selected.Meaning == code.Meaning) })
				.ToList();

			// A single item follows the group rule: an unselected item becomes selected and a
			// selected one is cleared.
			SelectItemCommand = new Command<SelectableMorseCodeItem>(item => Toggle(new[] { item }));
			ToggleAllLettersCommand = new Command(() => Toggle(CodesInGroup(MorseCodeGroup.Letter)));
			ToggleAllNumbersCommand = new Command(() => Toggle(CodesInGroup(MorseCodeGroup.Number)));
			ToggleAllOtherCharactersCommand = new Command(() => Toggle(CodesInGroup(MorseCodeGroup.Other)));
		}

		public List<SelectableMorseCodeItem> AllCodesList { get; }

		public IEnumerable<MorseCodeItem> SelectedCodesList => AllCodesList.Where(code => code.IsSelected).Select(code => code.Item);

		public int NumberOfSelectedCharacters => AllCodesList.Count(code => code.IsSelected);

		public bool AtLeastTwoCharactersAreSelected => NumberOfSelectedCharacters >= 2;

		public ICommand SelectItemCommand { get; }
		public ICommand ToggleAllLettersCommand { get; }
		public ICommand ToggleAllNumbersCommand { get; }
		public ICommand ToggleAllOtherCharactersCommand { get; }

		public void TryToggleCharacter(string character)
		{
			// Matching ignores case under the current culture; with no match the list is empty and
			// nothing changes.
			Toggle(AllCodesList.Where(code => string.Equals(code.Item.Meaning, character, StringComparison.CurrentCultureIgnoreCase)).ToList());
		}

		private List<SelectableMorseCodeItem> CodesInGroup(MorseCodeGroup group) => AllCodesList.Where(code => code.Item.Group == group).ToList();

		/// <summary>
		/// A group with any unselected code gets all of its codes selected; a fully selected group is cleared.
		/// </summary>
		private void Toggle(IList<SelectableMorseCodeItem> codes)
		{
			// For example, 26 letters with 3 selected: all 26 become selected, and a second toggle
			// clears them all.
			var select = codes.Any(code => !code.IsSelected);
			foreach (var code in codes)
			{
				code.IsSelected = select;
			}

			// The counts are computed on read, so these notices are what refresh the bound views.
			OnPropertyChanged(nameof(NumberOfSelectedCharacters));
			OnPropertyChanged(nameof(AtLeastTwoCharactersAreSelected));
		}
	}
}
