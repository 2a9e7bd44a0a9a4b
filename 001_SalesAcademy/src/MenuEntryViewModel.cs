/*
 * Wraps one MenuEntry for display in the menu, turning its selection state into the icon, arrow
 * image, text color and background color the row shows, and announcing taps through
 * MessagingCenter. The colors come from the theme configuration in Settings.SalesCourse and are
 * read again each time one of these properties is evaluated.
 */
using Xamarin.Forms;

namespace SalesAcademy
{
    public class MenuEntryViewModel : BaseViewModel
    {
        bool _isSelected;
        private MenuEntry _item;

        public MenuEntryViewModel(MenuEntry item)
        {
            _item = item;
            SelectCommand = new Command(ExecuteSelectCommand);
        }

        public Command SelectCommand { get; private set; }
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // The dependent properties are announced only when SetProperty reports a change,
                // so bindings on Icon, IconArrow, TextColor and MenuItemBackgroundColor refresh
                // together with the selection.
                if (SetProperty(ref _isSelected, value))
                {
                    OnPropertyChanged("Icon");
                    OnPropertyChanged("IconArrow");
                    OnPropertyChanged("TextColor");
                    OnPropertyChanged("MenuItemBackgroundColor");
                }
            }
        }
        public MenuEntry Entry { get { return _item; } }
        public string Icon
        {
            get
            {
                if (!_isSelected)
                    return _item.IconOff;
                return _item.IconOn;
            }
        }
        public string IconArrow
        {
            get
            {
                if (!_isSelected)
                    return "ic_arrow";
                return "ic_arrow_hover";
            }
        }
        public Color TextColor => _isSelected ? Settings.SalesCourse.ThemeConfiguration.GetMenuItemSelectedTextColor() : Settings.SalesCourse.ThemeConfiguration.GetMenuItemTextColor();
        public Color MenuItemBackgroundColor => _isSelected ? Settings.SalesCourse.ThemeConfiguration.GetMenuItemSelectedBackgroundColor() : Settings.SalesCourse.ThemeConfiguration.GetMenuItemBackgroundColor();
        public string Text { get { return _item.Text; } }

        void ExecuteSelectCommand()
        {
            // Broadcasts this view model under "message_menuselected"; a subscriber receives it
            // only if it subscribes with the type of MessageBroadcaster.Instance as sender and
            // MenuEntryViewModel as the argument type.
            MessagingCenter.Send(MessageBroadcaster.Instance, "message_menuselected", this);
        }
    }
}
