/*
 * Popup page whose bindable properties feed the alert's XAML; the cancel button appears once a
 * cancel title or extra content is set, and the back button runs the command that matches the
 * visible buttons instead of closing the popup.
 */
using System.Windows.Input;
using Rg.Plugins.Popup.Pages;
using SalesAcademy.Localize.Resx;
using Xamarin.Forms;

namespace SalesAcademy
{
    /// <summary>
    /// The app's alert popup: title, message, an optional content view, OK and (optionally) cancel.
    /// </summary>
    public partial class CustomAlert : PopupPage
    {
        public static readonly BindableProperty MessageProperty = BindableProperty.Create(nameof(Message), typeof(string), typeof(CustomAlert));
        /// <summary>
        /// The OK and cancel captions default to localized resource strings, read once when these
        /// static fields are created.
        /// </summary>
        public static readonly BindableProperty OkTitleProperty = BindableProperty.Create(nameof(OkTitle), typeof(string), typeof(CustomAlert), AppResources.ButtonOKText);
        public static readonly BindableProperty CancelTitleProperty = BindableProperty.Create(nameof(CancelTitle), typeof(string), typeof(CustomAlert), AppResources.ButtonNo);
        public static readonly BindableProperty ShowCancelProperty = BindableProperty.Create(nameof(ShowCancel), typeof(bool), typeof(CustomAlert), false);
        public static readonly BindableProperty OkCommandProperty = BindableProperty.Create(nameof(OkCommand), typeof(ICommand), typeof(CustomAlert));
        public static readonly BindableProperty CancelCommandProperty = BindableProperty.Create(nameof(CancelCommand), typeof(ICommand), typeof(CustomAlert));

        public CustomAlert()
        {
            InitializeComponent();
        }

        public string Message { get => (string)GetValue(MessageProperty); set => SetValue(MessageProperty, value); }
        public string OkTitle { get => (string)GetValue(OkTitleProperty); set => SetValue(OkTitleProperty, value); }
        public string CancelTitle
        {
            get => (string)GetValue(CancelTitleProperty);
            // Setting a cancel title always turns ShowCancel on, so in an object initializer a
            // ShowCancel = false placed before CancelTitle is overridden.
            set { SetValue(CancelTitleProperty, value); ShowCancel = true; }
        }
        public bool ShowCancel { get => (bool)GetValue(ShowCancelProperty); set => SetValue(ShowCancelProperty, value); }
        public ICommand OkCommand { get => (ICommand)GetValue(OkCommandProperty); set => SetValue(OkCommandProperty, value); }
        public ICommand CancelCommand { get => (ICommand)GetValue(CancelCommandProperty); set => SetValue(CancelCommandProperty, value); }

        /// <summary>
        /// A view shown between the message and the buttons (the input of DialogHelper.InputAsync).
        /// </summary>
        public new View Content
        {
            get => contentSlot.Content;
            // Extra content also turns ShowCancel on, so such a popup offers cancel unless
            // ShowCancel is reset afterwards.
            set { contentSlot.Content = value; ShowCancel = true; }
        }

        /// <summary>
        /// Back runs CancelCommand when cancel is shown, otherwise OkCommand; a null command does
        /// nothing, and returning true marks the press as handled.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            (ShowCancel ? CancelCommand : OkCommand)?.Execute(null);
            return true;
        }
    }
}
