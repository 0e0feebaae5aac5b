using MorseCode.ViewModels;
using Xamarin.Forms;
using MorseCode.Models;

namespace MorseCode.Views.Learning
{
	public partial class Questions : ContentView
	{
	}
}
