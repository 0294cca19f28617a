/*
 * Hands XAML the cultures found in the Default TMX data by calling LocaleMgr.Instance.GetCultures
 * each time it is evaluated.
 */
using System;
using System.Windows;
using System.Windows.Markup;

namespace LormeVia
{
    public class LocaleCulturesExtension : MarkupExtension
    {
        public LocaleCulturesExtension()
        {
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return LocaleMgr.Instance.GetCultures();
        }
    }
}
