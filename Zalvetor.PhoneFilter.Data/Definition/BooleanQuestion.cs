/*
 * Represents a yes/no question whose two answer items are built on demand rather than stored. Each
 * enumeration creates new GalleryItem objects and reads their localized names at that moment. Both
 * items have fixed Ids, and LegacyId is 1 for yes and 0 for no. Equality and hashing use Id alone,
 * so Name, Key and LegacyId never affect comparison.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common.Resources;

namespace Zalvetor.PhoneFilter.Data.Definition
{
	public class BooleanQuestion : IGalleryQuestion, IEnumerable<GalleryItem>
	{
		public uint LegacyId { get; set; }
		public Guid Id { get; set; }
		public string Name { get; set; }
		public string Key { get; set; }

		#region IEnumerable<GalleryItem> Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Every pass creates fresh instances, so items from two enumerations are different objects
		/// that share the same Ids.
		/// </summary>
		public IEnumerator<GalleryItem> GetEnumerator()
		{
			yield return new GalleryItem {Name = ResourceService.GetString("GalleryItem_Yes"), Id = new Guid("925B25D2-B0E6-43FC-A152-FA75C69610E9"), LegacyId = 1};
			yield return new GalleryItem {Name = ResourceService.GetString("GalleryItem_No"), Id = new Guid("5A1AD102-3675-495F-8914-7253CF632F77"), LegacyId = 0};
		}

		#endregion

		public override string ToString()
		{
			return string.Format("BooleanQuestion: LegacyId: {0}, Id: {1}, Name: {2}", LegacyId, Id, Name);
		}

		public bool Equals(BooleanQuestion other)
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
			// The check requires the exact type, so an instance of a derived class never equals a
			// BooleanQuestion even when the Ids match.
			if (obj.GetType() != typeof (BooleanQuestion))
			{
				return false;
			}
			return Equals((BooleanQuestion)obj);
		}

		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}
	}
}
