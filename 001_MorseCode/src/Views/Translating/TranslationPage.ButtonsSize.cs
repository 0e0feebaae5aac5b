/*
 * Adds to the partial TranslationPage class a private enum naming four size options for translator
 * buttons.
 */
using System;
using Xamarin.Forms;
using MorseCode.Services;
using MorseCode.Services.Settings;
using MorseCode.ViewModels;
using Xamarin.Essentials;

namespace MorseCode.Views.Translating
{
	public partial class TranslationPage
	{
		enum TranslatorButtonsSize
		{
			Small,
			Medium,
			MediumNarrow,
			Big
		}
	}
}
