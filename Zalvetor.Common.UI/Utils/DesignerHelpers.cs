/*
 * Tells whether code runs inside a visual designer, computed once from the default value of
 * IsInDesignModeProperty for FrameworkElement and then cached.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

namespace Zalvetor.Common.UI.Utils
{
    public static class DesignerHelpers 
    {
        private static bool? _isInDesignMode;
        public static bool IsInDesignModeStatic
        {
            get
            {
                // The null state means "not yet computed"; after the first read the cached value
                // is returned without another lookup.
                if (!_isInDesignMode.HasValue)
                {
                    var prop = DesignerProperties.IsInDesignModeProperty;
                    _isInDesignMode = (bool)DependencyPropertyDescriptor
                                                .FromProperty(prop, typeof(FrameworkElement))
                                                .Metadata.DefaultValue;
                }

                return _isInDesignMode.Value;
            }
        }
    }
}
