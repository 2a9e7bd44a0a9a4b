/*
 * Builds the side menu from Settings.MenuEntries and refreshes it from the server in the
 * background. Each build clears both the visible views and the app-wide MenuEntries list, then
 * rebuilds them from settings. It also selects the first entry and broadcasts that selection. A
 * static semaphore makes overlapping rebuilds, such as the initial draw and a refresh, run one
 * after another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.CustomControls;
using Xamarin.Forms;

namespace SalesAcademy
{
    public partial class MenuPage : ContentPage
    {
        MenuViewModel _vm;
        public ISalesAcademyService _salesAcademyService => DependencyService.Get<ISalesAcademyService>();
        /// <summary>
        /// Static, so it is shared by every MenuPage instance, with one permit so only one build at
        /// a time touches the menu.
        /// </summary>
        static SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);
        List<Label> labelsClassifica = new List<Label>();
        IMenuService menuService = DependencyService.Get<IMenuService>();

        public MenuPage()
        {
            InitializeComponent();

            // Before the fetch starts, the menu is drawn straight away from cached settings.
            // drawMenu is async void, so the constructor does not wait for it.
            _vm = this.BindingContext as MenuViewModel;
            drawMenu();

            //Fetch menuitems from server
            Task.Run(async () =>
            {
                // A null result, for example a failed fetch, keeps the cached menu untouched.
                var updatedMenuEntries = await menuService.FetchEntries();

                if (updatedMenuEntries != null)
                {
                    // The stored and fetched entries are serialized to JSON and hashed, so a fetch
                    // returning identical content causes no redraw. Any difference in serialized
                    // form, including ordering, counts as a change.
                    var oMenuEntries = System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(Settings.MenuEntries));
                    var uMenuEntries = System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(updatedMenuEntries));

                    using (var sha = System.Security.Cryptography.SHA1.Create())
                    {
                        string oHash = BitConverter.ToString(sha.ComputeHash(oMenuEntries, 0, oMenuEntries.Length)).Replace("-", "");
                        string uHash = BitConverter.ToString(sha.ComputeHash(uMenuEntries, 0, uMenuEntries.Length)).Replace("-", "");

                        if (oHash != uHash)
                        {
                            // The settings update and the rebuild run on the main thread because
                            // drawMenu changes views.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Settings.MenuEntries = updatedMenuEntries;
                                drawMenu();
                            });
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Rebuilds the whole menu from Settings.MenuEntries. Each entry is either a plain row
        /// bound to a MenuEntryViewModel, or, for type "container", an accordion whose expanded
        /// content lists its sub-items. Every view model, nested ones included, is appended to
        /// App.MenuEntries in display order.
        /// </summary>
        async void drawMenu()
        {
            if (Settings.MenuEntries == null)
                return;

            // The drawer image is loaded before the semaphore is taken, so this part can run while
            // another build holds the lock.
            byte[] drawerImageLoadedAsset = await _salesAcademyService.LoadImage("drawer_image.png");
            if (drawerImageLoadedAsset != null)
            {
                drawerImage.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(drawerImageLoadedAsset));
            }

            // From here on, clearing and refilling the menu happen as one step per build.
            await semaphoreSlim.WaitAsync();
            try
            {
                IsBusy = true;

                ((App)Application.Current).MenuEntries.Clear();
                containerMenu.Children.Clear();

                for (int i = 0; i < Settings.MenuEntries.Count; i++)
                {
                    // A one-pixel separator goes above every entry. Together with the closing one
                    // below, n entries get n+1 lines, so 3 entries get 4.
                    containerMenu.Children.Add(new BoxView
                    {
                        HeightRequest = 1,
                        BackgroundColor = (Color)Application.Current.Resources["MenuItemLineSeparatorColor"]                        
                    });

                    if (Settings.MenuEntries[i].Type != "container")
                    {
                        var m = new MenuEntryView()
                        {
                            BindingContext = new MenuEntryViewModel(Settings.MenuEntries[i])
                        };

                        ((App)Application.Current).MenuEntries.Add(m.BindingContext as MenuEntryViewModel);

                        // These bindings are resolved against the MenuEntryViewModel set as
                        // BindingContext just above.
                        m.SetBinding(MenuEntryView.TextProperty, "Text");
                        m.SetBinding(MenuEntryView.IconProperty, "Icon");
                        m.SetBinding(MenuEntryView.IconArrowProperty, "IconArrow");
                        m.SetBinding(MenuEntryView.TextColorProperty, "TextColor");
                        m.SetBinding(MenuEntryView.CommandProperty, "SelectCommand");

                        containerMenu.Children.Add(m);
                    }
                    else
                    {
                        // Each container gets its own accordion holding a single item, and it may
                        // stay open independently of the others.
                        AccordionView accordionView = new AccordionView() { KeepOnlyOneItemOpen = false, Spacing = 0 };
                        var accordionitem = new AccordionItemView()
                        {
                            ActiveLeftImage = Settings.MenuEntries[i].IconOn,
                            ActiveRightImage = "ic_arrow_top_hover",
                            LeftImage = Settings.MenuEntries[i].IconOff,
                            RightImage =  "ic_arrow_bottom",
                            TextPosition = Xamarin.CustomControls.TextPosition.Left,
                            BorderColor = Color.Transparent,
                            ActiveBorderColor = Color.Transparent,
                            ActiveTextColor = Settings.SalesCourse.ThemeConfiguration.GetMenuItemSelectedTextColor(),
                            TextColor = Settings.SalesCourse.ThemeConfiguration.GetMenuItemTextColor(),
                            ButtonBackgroundColor = Settings.SalesCourse.ThemeConfiguration.GetMenuItemBackgroundColor(),
                            ButtonActiveBackgroundColor = Settings.SalesCourse.ThemeConfiguration.GetMenuItemSelectedBackgroundColor(),
                            Text = Settings.MenuEntries[i].Text,
                            FontFamily = (string)(OnPlatform<string>)Application.Current.Resources["Font-Regular"]
                        };

                        var mItems = new StackLayout
                        {
                            Spacing = 0,
                            Margin = 0,
                            Padding = 0
                        };

                        // A container whose Items is null makes this loop throw, which ends the
                        // build in the catch below.
                        foreach (var item in Settings.MenuEntries[i].Items)
                        {
                            var m = new MenuEntryView();
                            m.FontSize = 14;
                            m.BindingContext = new MenuEntryViewModel(item);

                            ((App)Application.Current).MenuEntries.Add(m.BindingContext as MenuEntryViewModel);

                            m.SetBinding(MenuEntryView.TextProperty, "Text");
                            m.SetBinding(MenuEntryView.IconProperty, "Icon");
                            m.SetBinding(MenuEntryView.IconArrowProperty, "IconArrow");
                            m.SetBinding(MenuEntryView.TextColorProperty, "TextColor");
                            m.SetBinding(MenuEntryView.CommandProperty, "SelectCommand");

                            mItems.Children.Add(m);
                        }

                        accordionitem.ItemContent = mItems;

                        accordionView.Children.Add(accordionitem);
                        containerMenu.Children.Add(accordionView);
                    }
                }

                containerMenu.Children.Add(new BoxView
                {
                    HeightRequest = 1,
                    BackgroundColor = (Color)Application.Current.Resources["MenuItemLineSeparatorColor"]
                });

                // The first entry in the flat list is selected by default, so a menu with no
                // selectable entries sends nothing.
                if (((App) Application.Current).MenuEntries.Count > 0)
                {
                    (Application.Current as App).MenuEntries[0].IsSelected = true;
                    MessagingCenter.Send(MessageBroadcaster.Instance, "message_menuselected",
                        (Application.Current as App).MenuEntries[0]);
                }
            }
            catch (Exception ex)
            {
                // Failures are reported by broadcasting the message text on the "error" channel
                // rather than rethrown.
                MessagingCenter.Send(MessageBroadcaster.Instance, "error", ex.Message);
            }
            finally
            {
                IsBusy = false;
                // The permit is released even after an error, so later builds are not blocked.
                semaphoreSlim.Release();
            }
        }
    }
}
