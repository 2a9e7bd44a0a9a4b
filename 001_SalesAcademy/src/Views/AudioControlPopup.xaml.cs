using Rg.Plugins.Popup.Pages;

namespace SalesAcademy.Views
{
    /// <summary>
    /// Records, plays and uploads an audio answer for the web page, through the page's WebViewModel.
    /// </summary>
    public partial class AudioControlPopup : PopupPage
    {
        public AudioControlPopup(WebViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = viewModel;
        }
    }
}
