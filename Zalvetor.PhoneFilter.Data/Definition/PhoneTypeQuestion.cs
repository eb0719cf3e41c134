/*
 * A fixed question listing phone form factors. Id, Name and Key are computed on every read. Key
 * ignores assignment, and Name is a localized resource string. The answer items come from one
 * static list, built once when the type initializes and shared by every instance. Enumeration
 * casts those shared objects to GalleryItem, so a change made to a yielded item is visible through
 * every PhoneTypeQuestion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common.Resources;

namespace Zalvetor.PhoneFilter.Data.Definition
{
	public class PhoneTypeQuestion : IGalleryQuestion
	{
		/// <summary>
		/// Unlike the other questions, these items are not rebuilt for each enumeration. Their
		/// names are literal strings, not resource lookups.
		/// </summary>
		static List<PhoneTypeGalleryItem> _items = GetItems();
		#region Properties
		public Guid Id
		{
			get
			{
				return new Guid("65C11005-C94A-488D-B71B-9EE0E248B08C");
			}
		}

		public string Name
		{
			get
			{
				return ResourceService.GetString("MainWindow_PhoneType");
			}
		}

		public string Key
		{
			get
			{
				return "PhoneType";
			}
			// The assigned value is discarded, and Key always reads "PhoneType".
			set
			{
			}
		}
		public uint LegacyId { get; set; }
		#endregion


		public IEnumerator<GalleryItem> GetEnumerator()
		{
			return _items.Cast<GalleryItem>().GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Seven items, one per PhoneType member, each with a fixed Guid. LegacyId is not set on
		/// any of them.
		/// </summary>
		static List<PhoneTypeGalleryItem> GetItems()
		{
			List<PhoneTypeGalleryItem> retValue = new List<PhoneTypeGalleryItem>
			                                      {
				                                      new PhoneTypeGalleryItem {Id = new Guid("5B624DBA-9EDD-46C6-9006-0628A42C37AD"), Name = "CandyBar", PhoneType = Data.PhoneType.CandyBar}, 
													  new PhoneTypeGalleryItem {Id = new Guid("61CDA5E9-4AFC-41F2-AEC6-222DDC54718E"), Name = "Clamshell", PhoneType = Data.PhoneType.Clamshell}, 
													  new PhoneTypeGalleryItem {Id = new Guid("8D67C3C0-62DF-4366-B8C9-130BDC150FCB"), Name = "SideClamshell", PhoneType = Data.PhoneType.SideClamshell}, 
													  new PhoneTypeGalleryItem {Id = new Guid("731FC9EA-9D6B-4237-B69B-B333D3B70B39"), Name = "SideSlider", PhoneType = Data.PhoneType.SideSlider}, 
													  new PhoneTypeGalleryItem {Id = new Guid("41F9A6ED-7521-4253-8E00-6F0B6CD1D6CB"), Name = "Slider", PhoneType = Data.PhoneType.Slider}, 
													  new PhoneTypeGalleryItem {Id = new Guid("0460BD89-6305-4122-86F7-26A397EA7616"), Name = "Swivel", PhoneType = Data.PhoneType.Swivel}, 
													  new PhoneTypeGalleryItem {Id = new Guid("C00D2304-3C4F-4894-8C1A-8007DBDE434E"), Name = "Tablet", PhoneType = Data.PhoneType.Tablet}
			                                      };
			return retValue;
		}
	}
}
