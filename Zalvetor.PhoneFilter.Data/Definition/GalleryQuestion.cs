/*
 * A question whose answer choices are the elements of the list itself; callers add them. Equality
 * and hashing use only Id and ignore the list contents, Name and LegacyId.
 */
using System;
using System.Collections.Generic;

namespace Zalvetor.PhoneFilter.Data.Definition
{
	public class GalleryQuestion : List<GalleryItem>, IGalleryQuestion
	{
		#region Properties
		public Guid Id { get; set; }
		public string Name { get; set; }
		public string Key { get; set; }
		public bool Equals(GalleryQuestion other)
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
			if (ReferenceEquals(null, obj))
			{
				return false;
			}
			if (ReferenceEquals(this, obj))
			{
				return true;
			}
			// Uses `is`, so a derived instance such as PriorityGalleryQuestion with the same Id
			// compares equal.
			if (!(obj is GalleryQuestion))
			{
				return false;
			}
			return Equals((GalleryQuestion)obj);
		}

		/// <summary>
		/// Id is settable, so changing it while the object is held in a hash-based collection makes
		/// it unreachable there.
		/// </summary>
		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}

		public uint LegacyId { get; set; }
		#endregion

		public override string ToString()
		{
			return string.Format("GalleryQuestion: Id: {0}, Name: {1}, LegacyId: {2}", Id, Name, LegacyId);
		}

		public bool SplitAvailiable { get; set; }
	}
}
