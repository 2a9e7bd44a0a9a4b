using SalesAcademy.Models;
using Xunit;

namespace SalesAcademy.Tests
{
    public class RuleTests
    {
        [Fact]
        public void Menu_entry_has_content_only_with_page_text()
        {
            var entry = new MenuEntry("Guida", "webview", "/pages/help");
            Assert.False(entry.HasContent());
            entry.Data = new PageData { Content = " " };
            Assert.False(entry.HasContent());
            entry.Data = new PageData { Content = "<p>Come si gioca</p>" };
            Assert.True(entry.HasContent());
        }

        [Fact]
        public void Inverted_boolean_converter_inverts()
        {
            var converter = new InvertedBooleanConverter();
            Assert.Equal(false, converter.Convert(true, typeof(bool), null, null));
            Assert.Equal(true, converter.Convert(false, typeof(bool), null, null));
        }
    }
}
