using System.Collections.Generic;

namespace Zalvetor.PhoneFilter.Data.Definition
{
	/// <summary>
	/// The questions shown together on one page of a category.
	/// </summary>
	public class QuestionGroup : List<IQuestion>, IHasLegacyId
	{
		#region Properties
		public string Name { get; set; }
		public string Key { get; set; }
		public uint LegacyId { get; set; }
		#endregion

		public override string ToString()
		{
			return string.Format("QuestionGroup: Name: {0}, LegacyId: {1}", Name, LegacyId);
		}
	}
}
