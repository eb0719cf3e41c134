/*
 * A gallery item that carries a group label and the PositionQuestion that produced it. The owner
 * is fixed at construction.
 */
namespace Zalvetor.PhoneFilter.Data.Definition
{
	public class PositionGalleryItem : GalleryItem
	{
		public PositionGalleryItem(PositionQuestion owner)
		{
			Owner = owner;
		}

		#region Properties
		public string Group { get; set; }
		public PositionQuestion Owner { get; private set; }
		#endregion
	}
}
