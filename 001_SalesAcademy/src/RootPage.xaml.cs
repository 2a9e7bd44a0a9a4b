/*
 * Master-detail shell whose menu opens as a popover over the detail page instead of beside it.
 */
using Xamarin.Forms;

namespace SalesAcademy
{
    public partial class RootPage : MasterDetailPage
    {
        public RootPage()
        {
            InitializeComponent();
            MasterBehavior = MasterBehavior.Popover;
        }
    }
}
