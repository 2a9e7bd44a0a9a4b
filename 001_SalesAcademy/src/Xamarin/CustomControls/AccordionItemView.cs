/*
 * Accordion entry built as a vertical stack: a header button, then at most one content view whose
 * visibility follows IsOpen; each tap toggles IsOpen and raises Clicked with the new state.
 */
using System;
using Xamarin.Forms;

namespace Xamarin.CustomControls
{
    /// <summary>
    /// Event data for Clicked: the tapped item and whether it is open after the tap.
    /// </summary>
    public class AccordionItemClickEventArgs : EventArgs
    {
        public AccordionItemClickEventArgs(AccordionItemView item, bool isOpen)
        {
            Item = item;
            IsOpen = isOpen;
        }

        public AccordionItemView Item { get; }

        public bool IsOpen { get; }
    }

    /// <summary>
    /// An accordion entry: a header button that opens and closes the item's content below it.
    /// </summary>
    public class AccordionItemView : StackLayout
    {
        private readonly Button _header;
        private View _itemContent;
        private bool _isOpen;

        public event ClickEventHandler Clicked;

        public AccordionItemView()
        {
            // No spacing, so the content sits directly under the header.
            Spacing = 0;
            _header = new Button { CornerRadius = 0 };
            _header.Clicked += (sender, e) =>
            {
                // The state flips before Clicked is raised, so handlers see the new value.
                IsOpen = !IsOpen;
                Clicked?.Invoke(this, new AccordionItemClickEventArgs(this, IsOpen));
            };
            Children.Add(_header);
            // Applies the closed-state look while the appearance properties still hold their
            // defaults.
            UpdateHeader();
        }

        public string Text { get => _header.Text; set => _header.Text = value; }
        public string FontFamily { get => _header.FontFamily; set => _header.FontFamily = value; }
        /// <summary>
        /// These appearance properties are plain auto-properties: changing them does not refresh
        /// the header until IsOpen or ItemContent is next set.
        /// </summary>
        public TextPosition TextPosition { get; set; }
        public FileImageSource LeftImage { get; set; }
        public FileImageSource ActiveLeftImage { get; set; }
        public FileImageSource RightImage { get; set; }
        public FileImageSource ActiveRightImage { get; set; }
        public Color TextColor { get; set; }
        public Color ActiveTextColor { get; set; }
        public Color BorderColor { get; set; }
        public Color ActiveBorderColor { get; set; }
        public Color ButtonBackgroundColor { get; set; }
        public Color ButtonActiveBackgroundColor { get; set; }

        public View ItemContent
        {
            get => _itemContent;
            set
            {
                // The previous content is removed first, so the stack never holds more than one
                // content view.
                if (_itemContent != null)
                    Children.Remove(_itemContent);
                _itemContent = value;
                if (_itemContent != null)
                {
                    // New content takes the current open state, so content assigned to a closed
                    // item stays hidden.
                    _itemContent.IsVisible = _isOpen;
                    Children.Add(_itemContent);
                }
                UpdateHeader();
            }
        }

        public bool IsOpen
        {
            get => _isOpen;
            set
            {
                _isOpen = value;
                if (_itemContent != null)
                    _itemContent.IsVisible = value;
                UpdateHeader();
            }
        }

        private void UpdateHeader()
        {
            _header.ImageSource = _isOpen ? ActiveLeftImage : LeftImage;
            _header.TextColor = _isOpen ? ActiveTextColor : TextColor;
            _header.BackgroundColor = _isOpen ? ButtonActiveBackgroundColor : ButtonBackgroundColor;
            _header.BorderColor = _isOpen ? ActiveBorderColor : BorderColor;
            // Center maps to Center, Right to End, and any other value to Start.
            _header.HorizontalOptions = TextPosition == TextPosition.Center ? LayoutOptions.Center : TextPosition == TextPosition.Right ? LayoutOptions.End : LayoutOptions.Start;
        }
    }
}
