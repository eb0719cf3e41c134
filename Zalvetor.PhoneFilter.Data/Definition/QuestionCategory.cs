/*
 * A named collection of question groups, held as the list's elements, with a legacy id and a flag
 * for hiding it from filtering. There is no Equals override, so equality is by reference.
 */
using System.Collections.Generic;

namespace Zalvetor.PhoneFilter.Data.Definition
{
	public class QuestionCategory : List<QuestionGroup>, IHasLegacyId
	{
		#region Properties
		public string Name { get; set; }
		public string Key { get; set; }
		public uint LegacyId { get; set; }
		public bool HideFromFiltering { get; set; }
		#endregion

		public override string ToString()
		{
			return string.Format("QuestionCategory: Name: {0}, LegacyId: {1}", Name, LegacyId);
		}
	}
}
