/*
 * A reusable Xamarin.Forms view for one menu row that exposes its text, icons, text color, font
 * size and command as bindable properties, so its XAML layout and a parent page can bind to them.
 * Each CLR property is a thin wrapper over GetValue and SetValue on its BindableProperty, so
 * values set in XAML, through a binding or in code all land in the same store.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAcademy
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuEntryView : ContentView
    {
        /// <summary>
        /// Text, the icons, text color and command use two-way binding, so changes made on the view
        /// flow back to the bound source; FontSize keeps the default mode and starts at 18.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(MenuEntryView), string.Empty, BindingMode.TwoWay);
        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(string), typeof(MenuEntryView), string.Empty, BindingMode.TwoWay);
        public static readonly BindableProperty IconArrowProperty = BindableProperty.Create(nameof(IconArrow), typeof(string), typeof(MenuEntryView), string.Empty, BindingMode.TwoWay);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(MenuEntryView), Color.Black, BindingMode.TwoWay);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(Command), typeof(MenuEntryView), null, BindingMode.TwoWay);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(MenuEntryView), 18.0);

        public MenuEntryView()
        {
            InitializeComponent();
        }

        public string Text
        {
            // Returns the stored text in upper case, so a stored "Home" reads back as "HOME"; the
            // stored value itself stays as it was set.
            get => ((string)GetValue(TextProperty)).ToUpper();
            set => SetValue(TextProperty, value);
        }

        public string Icon
        {
            get => (string)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public string IconArrow
        {
            get => (string)GetValue(IconArrowProperty);
            set => SetValue(IconArrowProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public Command Command
        {
            get => (Command)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }
    }
}
