using System.Windows.Input;
using MorseCode.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views.Learning.History
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LearningHistoryPageWithoutCalendar : TabbedPage
    {
        public ICommand ClearAllCommand { get; set; }

        public LearningHistoryPageWithoutCalendar()
        {
            // The command must exist before InitializeComponent, because the XAML binding to
            // ClearAllCommand is resolved there and the property raises no change notification.
            ClearAllCommand = new Command(ClearAll);

            InitializeComponent();
        }

        private void ClearAll()
        {
            // since we are creating the command manually in code, we need to manually define the binding...
            LearningHistoryViewModel? dataContext = sessionsListPage?.BindingContext as LearningHistoryViewModel;
            // Does nothing if the sessions tab has no LearningHistoryViewModel yet or its command
            // refuses to run.
            if (dataContext?.ClearAllCommand?.CanExecute(null) == true)
            {
                dataContext.ClearAllCommand.Execute(null);
            }
        }
    }
}
