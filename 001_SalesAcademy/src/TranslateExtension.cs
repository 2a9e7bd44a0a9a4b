/*
 * XAML markup extension that looks up Text in the app's resx string table, using the culture taken
 * from ILocalize when the extension is created. A null Text gives an empty string, and a key with
 * no translation is shown as the key itself.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SalesAcademy.Localize;
using SalesAcademy.Localize.Resx;

namespace SalesAcademy
{
    // You exclude the 'Extension' suffix when using in Xaml markup
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {

        readonly CultureInfo ci;
        const string ResourceId = "SalesAcademy.Localize.Resx.AppResources";

        public TranslateExtension()
        {
            ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
        }

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return "";

            // A new ResourceManager is built on each call from the assembly that holds
            // TranslateAssemblyType; ResourceId must match that assembly's embedded resource name.
            ResourceManager resmgr = new ResourceManager(ResourceId, typeof(TranslateAssemblyType).GetTypeInfo().Assembly);
            var translation = resmgr.GetString(Text, ci);

            if (translation == null)
            {
                translation = Text; // returns the key, which GETS DISPLAYED TO THE USER
            }
            return translation;
        }
    }
}
