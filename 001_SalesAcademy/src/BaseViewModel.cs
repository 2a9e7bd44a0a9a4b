/*
 * Base for view models: a Title and an IsBusy flag, each raising PropertyChanged through
 * SetProperty only when its value changes.
 */
namespace SalesAcademy
{
    public class BaseViewModel : ObservableObject
    {
        string title = string.Empty;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        bool isBusy;
        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }
    }
}
