using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Xml;
using System.Xml.XPath;

namespace LormeVia
{
    /// <summary>
    /// XAML extension that returns the translated text for a tuid at load time. The value is not
    /// updated when the culture changes later.
    /// </summary>
    [MarkupExtensionReturnType(typeof(string))]
    public class LocaleExtension : MarkupExtension
    {
        public String tuid { get; set; }
        public String AppName { get; set; }
        public Binding Binding { get; set; }

        public LocaleExtension()
        {
            tuid = String.Empty;
            AppName = "Default";
        }

        public LocaleExtension(String id)
        {
            tuid = id;
            AppName = "Default";
        }

        public LocaleExtension(String id, String appName)
        {
            tuid = id;
            AppName = appName;
        }

        public LocaleExtension(Binding b)
        {
            Binding = b;
            tuid = Binding.XPath;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Reads the design-mode flag's default metadata, so the designer shows the raw key and
            // no files are loaded.
            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
            {
                if (!string.IsNullOrEmpty(this.tuid))
                {
                    return this.tuid;
                }
                else
                {
                    return "{missing tuid}";
                }
            }

            if (this.Binding != null)
            {
                IProvideValueTarget target = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
                // A target that is not a FrameworkElement has no data context, so the XPath is
                // looked up as the tuid. A missing service throws, and is not caught here.
                FrameworkElement element = target.TargetObject as FrameworkElement;
                XmlDataProvider data = element == null ? null : element.DataContext as XmlDataProvider;

                if (!string.IsNullOrWhiteSpace(this.Binding.XPath) && data != null && data.Document != null)
                {
                    // Searches from the document's root element, so an XML declaration before it
                    // does not make the XPath miss.
                    XmlNode val = data.Document.DocumentElement.SelectSingleNode(this.Binding.XPath);

                    if (val != null)
                        this.tuid = val.InnerText;
                }
            }

            return LocaleMgr.Instance.LookupString(this.tuid, this.AppName);
        }
    }
}
