/*
 * A gallery item tagged with the PhoneType value it represents.
 */
using Common.Resources;

namespace Zalvetor.PhoneFilter.Data.Definition
{
	public class PhoneTypeGalleryItem : GalleryItem
	{
		public PhoneType PhoneType { get; set; }
	}
}
