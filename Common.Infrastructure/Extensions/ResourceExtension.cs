/*
 * WPF markup extension that turns a resource key into a string through ResourceService when the
 * XAML is loaded.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using Common.Resources;

namespace Common.Infrastructure.Extensions
{
	public class ResourceExtension : MarkupExtension
	{
		private string _resourceKey;

		public ResourceExtension()
		{
		}

		public ResourceExtension(string resourceKey)
		{
			ResourceKey = resourceKey;
		}

		[ConstructorArgument("resourceKey")]
		public string ResourceKey
		{
			get { return _resourceKey; }
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentException("ResourceKey property cannot be null or empty.");
				}

				_resourceKey = value;
			}
		}

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			try {
			  return GetResource();
			}
			catch {
			  return _resourceKey;
			}
		}

		private string GetResource()
		{
			return ResourceService.GetString(_resourceKey);
		}
	}
}
