using System;
using System.Collections.Generic;
using Common.Resources;

namespace Zalvetor.PhoneFilter.Data.Definition
{
	/// <summary>
	/// One answer choice of a gallery question. Items are compared by Id only, so the new item
	/// objects that position and boolean questions build on each enumeration equal the earlier ones.
	/// </summary>
	public class GalleryItem : IHasLegacyId
	{
		public GalleryItem()
		{
			LegacyIds = new List<uint>();
		}

		/// <summary>
		/// The item a Guid.Empty value reads as: no value available.
		/// </summary>
		public static GalleryItem NA
		{
			get { return new GalleryItem {Id = Guid.Empty, Name = ResourceService.GetString("GalleryItem_None")}; }
		}

		#region Properties
		public Guid Id { get; set; }
		public string Name { get; set; }
		public uint LegacyId { get; set; }
		public List<uint> LegacyIds { get; set; }
		#endregion

		public bool Equals(GalleryItem other)
		{
			if (ReferenceEquals(null, other))
			{
				return false;
			}
			if (ReferenceEquals(this, other))
			{
				return true;
			}
			return other.Id.Equals(Id);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as GalleryItem);
		}

		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}

		public override string ToString()
		{
			return string.Format("GalleryItem: Id: {0}, Name: {1}, LegacyId: {2}", Id, Name, LegacyId);
		}
	}
}
