/*
 * Page for a profile picture; each constructor only builds the layout declared in its XAML.
 */
using Xamarin.Forms;

namespace SalesAcademy
{
	public partial class ProfilePicturePage : ContentPage
	{
        public ProfilePicturePage ()
        {
            InitializeComponent();
        }

        public ProfilePicturePage(ImageSource source)
        {
            InitializeComponent();
        }        
    }
}
