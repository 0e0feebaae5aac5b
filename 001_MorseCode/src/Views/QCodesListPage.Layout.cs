using System.CodeDom.Compiler;
using MorseCode.Resources;
using MorseCode.Services;
using MorseCode.ValueConverters;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views
{
	[XamlFilePath("Views\\QCodesListPage.xaml")]
	public partial class QCodesListPage : ContentPage
	{
		private QCodesListPage @this;
		private ExtendedSearchBar searchBar;
		private CollectionViewWithHorizontalSwipe CodesList;
		private ListView CodesListUwp;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private void InitializeComponent()
		{
			var searchBarView = new ExtendedSearchBar();
			var codesListView = new CollectionViewWithHorizontalSwipe();
			var codesListUwpView = new ListView();
			var grid = new Grid();
			var toolbarItem = new ToolbarItem();

			INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
			NameScope.SetNameScope(this, nameScope);
			nameScope.RegisterName("this", this);
			if (this.StyleId == null)
				this.StyleId = "this";
			nameScope.RegisterName("searchBar", searchBarView);
			if (searchBarView.StyleId == null)
				searchBarView.StyleId = "searchBar";
			nameScope.RegisterName("CodesList", codesListView);
			if (codesListView.StyleId == null)
				codesListView.StyleId = "CodesList";
			nameScope.RegisterName("CodesListUwp", codesListUwpView);
			if (codesListUwpView.StyleId == null)
				codesListUwpView.StyleId = "CodesListUwp";
			this.@this = this;
			searchBar = searchBarView;
			CodesList = codesListView;
			CodesListUwp = codesListUwpView;

			var resources = new ResourceDictionary();
			Resources = resources;
			resources.Add("codesListCodeFontSize", 20.0);
			resources.Add("codesListTextFontSize", 18.0);
			resources.Add("concatLinesMultiConverter", new ConcatLinesMultiConverter());
			resources.Add("allStringsEqualsMutiConvertor", new AllStringsEqualsMutiConvertor());
			resources.Add("allStringsAreNotEqualMutiConvertor", new AllStringsAreNotEqualMutiConvertor());
			resources.Add("periodsToDotsConverter", new PeriodsToDotsConverter());

			var morseCodeTemplate = new DataTemplate(CreateQCodeItemView);
			resources.Add("morseCodeTemplate", morseCodeTemplate);

			var morseCodeTemplateUwp = new DataTemplate(() => new ViewCell { View = CreateQCodeItemView() });
			resources.Add("morseCodeTemplateUwp", morseCodeTemplateUwp);

			SetValue(Page.TitleProperty, Strings.QCodes);
			SetValue(VisualElement.FlowDirectionProperty, LanguageSelectorService.FlowDirectionForCurrentLanguage);
			this.SetOnAppTheme<object>(VisualElement.BackgroundColorProperty,
				Application.Current.Resources["PageBackgroundColorLight"],
				Application.Current.Resources["PageBackgroundColorDark"]);

			toolbarItem.SetBinding(MenuItem.CommandProperty, new Binding("ShowInfoCommand", source: this));
			toolbarItem.Order = ToolbarItemOrder.Primary;
			toolbarItem.SetValue(AutomationProperties.NameProperty, Strings.WhatAreQCodesTitle);
			var infoIcon = new PlatformIconExtension { AndroidFileName = "baseline_info_24", UwpGlyph = "\uE946", UwpColor = Color.White };
			toolbarItem.SetValue(MenuItem.IconImageSourceProperty, ((IMarkupExtension<ImageSource>)infoIcon).ProvideValue(null));
			ToolbarItems.Add(toolbarItem);

			grid.Padding = new Thickness(0, 5, 0, 0);
			grid.ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = GridLength.Star } };
			grid.RowDefinitions = new RowDefinitionCollection { new RowDefinition { Height = new GridLength(48) }, new RowDefinition { Height = GridLength.Star } };
			grid.VerticalOptions = LayoutOptions.Fill;

			searchBarView.VerticalOptions = LayoutOptions.Center;
			searchBarView.Margin = new Thickness(10, 0, 10, 0);
			searchBarView.Placeholder = Strings.SearchQCodeOrItsMeaning;
			searchBarView.TextChanged += SearchTextChanged;
			grid.Children.Add(searchBarView);

			Grid.SetRow(codesListView, 1);
			codesListView.VerticalOptions = LayoutOptions.Fill;
			codesListView.SetBinding(ItemsView.ItemsSourceProperty, "DisplayItems");
			codesListView.ItemTemplate = morseCodeTemplate;
			codesListView.Margin = new Thickness(10, 0, 5, 0);
			codesListView.EmptyView = Strings.NoItemsToDisplay;
			codesListView.SelectionMode = SelectionMode.None;
			codesListView.SwipeRight += SwipedToAnotherTab;
			codesListView.SwipeLeft += SwipedToAnotherTab;
			codesListView.IsVisible = Device.RuntimePlatform != Device.UWP;
			grid.Children.Add(codesListView);

			Grid.SetRow(codesListUwpView, 1);
			codesListUwpView.VerticalOptions = LayoutOptions.Fill;
			codesListUwpView.SetBinding(ListView.ItemsSourceProperty, "DisplayItems");
			codesListUwpView.ItemTemplate = morseCodeTemplateUwp;
			codesListUwpView.Margin = new Thickness(10, 0, 5, 0);
			codesListUwpView.SelectionMode = ListViewSelectionMode.None;
			codesListUwpView.SeparatorVisibility = SeparatorVisibility.Default;
			codesListUwpView.IsVisible = Device.RuntimePlatform == Device.UWP;
			grid.Children.Add(codesListUwpView);

			SetValue(ContentPage.ContentProperty, grid);
		}
	}
}
