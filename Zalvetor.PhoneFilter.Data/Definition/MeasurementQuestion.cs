/*
 * A question with no answer items, carrying Id, Name, Key and LegacyId. Equality and hashing use
 * Id only. Equals(object) requires the exact MeasurementQuestion type, so a derived instance never
 * matches.
 */
using System;

namespace Zalvetor.PhoneFilter.Data.Definition
{
	public class MeasurementQuestion : IQuestion
	{
		public Guid Id { get; set; }
		public string Name { get; set; }
		public string Key { get; set; }
		public bool Equals(MeasurementQuestion other)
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
			if (obj.GetType() != typeof (MeasurementQuestion))
			{
				return false;
			}
			return Equals((MeasurementQuestion)obj);
		}

		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}

		public uint LegacyId { get; set; }

		public override string ToString()
		{
			return string.Format("MeasurementQuestion: Id: {0}, Name: {1}, LegacyId: {2}", Id, Name, LegacyId);
		}
	}
}
