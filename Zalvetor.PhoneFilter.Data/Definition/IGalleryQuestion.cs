using System.Collections.Generic;

namespace Zalvetor.PhoneFilter.Data.Definition
{
	/// <summary>
	/// A question answered by choosing among its gallery items.
	/// </summary>
	public interface IGalleryQuestion : IQuestion, IEnumerable<GalleryItem>
	{
	}
}
