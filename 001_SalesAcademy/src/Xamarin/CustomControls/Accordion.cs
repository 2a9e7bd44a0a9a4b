using System;
using Xamarin.Forms;

namespace Xamarin.CustomControls
{
    public delegate void ClickEventHandler(object sender, AccordionItemClickEventArgs e);

    /// <summary>
    /// Enum is used to customize the text position in collapsed state
    /// </summary>
    public enum TextPosition
    {
        Center,

        Left,

        Right
    }
}
