/*
 * Builds the answer items of a position question: eight "main" directions followed by four 3x3
 * grids labelled Grid1 to Grid4. Every enumeration regenerates all items lazily, each with this
 * question as Owner and with localized names read at that time. Each grid cell takes a fixed Guid
 * from a table indexed by grid and cell. It also gets a list of legacy ids derived from per-grid
 * start numbers and the cell's position. The grid cells are then reordered by matching their
 * localized names against a fixed top-left to bottom-right list. Equality and hashing use Id only.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common.Resources;

namespace Zalvetor.PhoneFilter.Data.Definition
{
	public class PositionQuestion : IGalleryQuestion
	{
		#region Constants
		/// <summary>
		/// One row per grid: gridId 1 to 4 selects row gridId-1. Each row holds nine Guids indexed
		/// by cell number 0 to 8, in the column-by-column order used by GetGrid. A gridId outside 1
		/// to 4 indexes out of range.
		/// </summary>
		static readonly Guid[][] _gridGuids =
		{
			new[] {new Guid("508434BF-44EB-4A05-8F60-1A6C24DD2CFD"), new Guid("C810C5AB-C3D9-41A0-AFCA-E0D555428F5D"), new Guid("BCFE0E2D-F7A6-48A5-B674-7B916FB0BC29"), new Guid("8A500555-4433-4118-94E4-E835FB47EBBB"), new Guid("3528137F-D586-41B8-8F98-91A2A28CC037"), new Guid("E535CBCA-914A-4EEA-82E4-B4CD53362877"), new Guid("DDAE59FF-2132-487B-B2D4-E1F6F3033612"), new Guid("3A62FCD3-265F-428C-86D2-750AF2515D21"), new Guid("81E83326-CE5E-40DE-AA24-1B933A9BA301")}, new[]{new Guid("191A430D-0F3A-4C35-94A0-50E0A4D588E6"), new Guid("FBA81EE7-3660-4261-9018-F1E17192285B"), new Guid("661E882C-9B81-4CBF-A392-08BFEA765FC1"), new Guid("02E0D414-A1B3-4CE9-BEAC-979CA0DB98D4"), new Guid("D2D4EDED-2233-4263-8D23-3D1F32655D32"), new Guid("FE4FA0F3-1B46-416A-96BF-D43FC68F8617"), new Guid("AF9F2FD2-7A75-481E-B7E1-C494F44514BB"), new Guid("EA87ABC2-E581-4424-A9CB-37E5501E100C"), new Guid("A8099C5E-EBF7-46AE-9558-2FA64032AC73")}, new[]{new Guid("C103E920-8635-4E75-990D-5C63D29C92F9"), new Guid("7C537048-F9D9-46C2-8AE7-BCFE17D2F783"), new Guid("75DEDB8C-D0F1-4D39-BABF-848DD0732446"), new Guid("02F96DFA-C11A-4891-AE57-E0362C76F6E4"), new Guid("EBFDE859-A4B2-43D9-87BF-ADAA1A501D31"), new Guid("C21545FF-8B79-4E91-96D3-C2B3AFFD91AC"), new Guid("E028E1F8-BE6C-4B9D-984C-AE748C891B2B"), new Guid("8096B101-0311-4577-A240-87B26122960F"), new Guid("557261A4-2C4E-4B5A-9099-9705341DDDF8")}, new[]{new Guid("D891DBB5-55A5-43AD-8B42-6108B6AB66E5"), new Guid("1E87728A-103B-4507-9136-F4F157AA09F8"), new Guid("6EB46814-9F00-42D1-BB35-93F47F965C7C"), new Guid("42DC8B7B-F4B6-445C-8F23-AB4AD25DFCA1"), new Guid("D02062DF-7484-45FA-A8B6-932764D68E56"), new Guid("08FC794D-87F1-4141-9242-B2DA874ADA64"), new Guid("6D00CA86-4B25-4C68-B661-0AF04960C49E"), new Guid("F0B5987B-F8D5-4EB5-8971-0B0DFFB50817"), new Guid("C8F71751-92DC-4EBE-B1BE-A40985E680B8")}
		};
		#endregion

		#region Properties
		public Guid Id { get; set; }
		public string Name { get; set; }
		public string Key { get; set; }
		#endregion

		#region IEnumerable<PositionGalleryItem> Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public IEnumerator<GalleryItem> GetEnumerator()
		{
			return GetItems().GetEnumerator();
		}

		/// <summary>
		/// Yields the eight main items first, then Grid1 to Grid4 in turn. Items are created only
		/// as the caller advances.
		/// </summary>
		IEnumerable<PositionGalleryItem> GetItems()
		{
			// Main items carry hand-written legacy id lists. For example, Top gets 1, 10, 20 and
			// so on up to 70.
			yield return new PositionGalleryItem(this) {Group = "main", Name = ResourceService.GetString("PositionQuestion_Top"), Id = new Guid("4DC4D912-006F-4B7C-A6F8-755FC08FFA17"), LegacyIds = {1, 10, 20, 30, 40, 50, 60, 70}};
			yield return new PositionGalleryItem(this) {Group = "main", Name = ResourceService.GetString("PositionQuestion_Bottom"), Id = new Guid("EE230D02-0662-42F5-B9EC-64CD144DFCF8"), LegacyIds = {2, 11, 21, 31, 41, 51, 61, 71}};
			yield return new PositionGalleryItem(this) {Group = "main", Name = ResourceService.GetString("PositionQuestion_Left"), Id = new Guid("EB673E6E-6A29-4D98-BD3C-A8AB38CD5A3D"), LegacyIds = {6, 12, 22, 32, 42, 52, 62, 72}};
			yield return new PositionGalleryItem(this) {Group = "main", Name = ResourceService.GetString("PositionQuestion_Right"), Id = new Guid("1D54D183-863D-428D-A99F-CE519058E69D"), LegacyIds = {5, 13, 23, 33, 43, 53, 63, 73}};
			yield return new PositionGalleryItem(this) {Group = "main", Name = ResourceService.GetString("PositionQuestion_LeftTop"), Id = new Guid("FD21D2A3-6F75-47C3-BF19-DBF87D1D2509"), LegacyIds = {8, 14, 24, 34, 44, 54, 64, 74}};
			yield return new PositionGalleryItem(this) {Group = "main", Name = ResourceService.GetString("PositionQuestion_LeftBottom"), Id = new Guid("C51B6CA1-877F-4A51-A399-AF0185CBAB61"), LegacyIds = {3, 15, 25, 35, 45, 55, 65, 75}};
			yield return new PositionGalleryItem(this) {Group = "main", Name = ResourceService.GetString("PositionQuestion_RightTop"), Id = new Guid("876B62AD-2DDE-412F-B464-6229F7421567"), LegacyIds = {7, 16, 26, 36, 46, 56, 66, 76}};
			yield return new PositionGalleryItem(this) {Group = "main", Name = ResourceService.GetString("PositionQuestion_RightBottom"), Id = new Guid("565E52FE-6187-46CB-9642-7A1EC087C1C4"), LegacyIds = {4, 17, 27, 37, 47, 57, 67, 77}};

			// Each start number gives every cell one legacy id. Grids 1 and 2 have eight starts,
			// grid 3 has six, and grid 4 has one. Grid 4's cells therefore get the single ids 151
			// to 159.
			foreach (var item in GetGrid(1, 100, 120, 160, 190, 220, 250, 270, 300))
			{
				yield return item;
			}
			foreach (var item in GetGrid(2, 110, 130, 170, 200, 230, 260, 280, 310))
			{
				yield return item;
			}
			foreach (var item in GetGrid(3, 140, 180, 210, 240, 320, 290))
			{
				yield return item;
			}
			foreach (var item in GetGrid(4, 150))
			{
				yield return item;
			}
		}

		/// <summary>
		/// Cells are numbered column by column: index = colIndex*3 + rowIndex. Index 0 is top-left,
		/// 1 is center-left, 2 is bottom-left and 3 is top-center. That index selects the Guid and
		/// offsets the legacy ids.
		/// </summary>
		IEnumerable<PositionGalleryItem> GetGrid(int gridId, params uint[] startIds)
		{
			var retValue = new List<PositionGalleryItem>();
			uint index = 0;
			for (uint colIndex = 0; colIndex < 3; colIndex++)
			{
				for (uint rowIndex = 0; rowIndex < 3; rowIndex++)
				{
					// The Select runs inside the List constructor during this iteration, so each
					// cell's ids use that cell's own offset.
					var localIndex = index;
					// Each legacy id is start + index + 1. For Grid1's center cell (index 4),
					// start 100 gives 105 and start 120 gives 125. Its full list is 105, 125, 165,
					// 195, 225, 255, 275, 305.
					retValue.Add(new PositionGalleryItem(this) {Group = "Grid" + gridId, Id = _gridGuids[gridId - 1][index], Name = GetName(colIndex, rowIndex), LegacyIds = new List<uint>(startIds.Select(u => u + localIndex + 1))});
					index++;
				}
			}

			// The list is built eagerly, but the reordered sequence is evaluated lazily by the
			// caller.
			return OrderGridItems(retValue);
		}

		/// <summary>
		/// Converts the column-by-column build order into row-by-row reading order. For example,
		/// CenterLeft (built second) moves to fourth place.
		/// </summary>
		IEnumerable<PositionGalleryItem> OrderGridItems(List<PositionGalleryItem> items)
		{
			// Grid will be always returned in predefined order

			string[] orderedNames = new[]{ResourceService.GetString("GalleryItem_TopLeft"), ResourceService.GetString("GalleryItem_TopCenter"), ResourceService.GetString("GalleryItem_TopRight"), ResourceService.GetString("GalleryItem_CenterLeft"), ResourceService.GetString("GalleryItem_CenterCenter"), ResourceService.GetString("GalleryItem_CenterRight"), ResourceService.GetString("GalleryItem_BottomLeft"), ResourceService.GetString("GalleryItem_BottomCenter"), ResourceService.GetString("GalleryItem_BottomRight") };
			// Each slot takes the first item whose localized name equals that slot's text. A slot
			// with no match yields null. If two resource keys resolve to the same text, the first
			// matching item fills both slots.
			return orderedNames.Select(name => items.FirstOrDefault(i => i.Name == name));
		}


		/// <summary>
		/// Row gives the first word (Top, Center or Bottom) and column the second (Left, Center or
		/// Right). For example, row 1 and column 2 give the key GalleryItem_CenterRight. A value
		/// outside 0 to 2 leaves its part empty.
		/// </summary>
		static string GetName(uint col, uint row)
		{
			var retValue = "";
			switch (row)
			{
				case 0:
					retValue += "Top";
					break;
				case 1:
					retValue += "Center";
					break;
				case 2:
					retValue += "Bottom";
					break;
			}
			switch (col)
			{
				case 0:
					retValue += "Left";
					break;
				case 1:
					retValue += "Center";
					break;
				case 2:
					retValue += "Right";
					break;
			}

			return ResourceService.GetString("GalleryItem_" + retValue);
		}

		#endregion

		public bool Equals(PositionQuestion other)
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
			// The check requires the exact type, so a derived instance never equals a
			// PositionQuestion.
			if (obj.GetType() != typeof (PositionQuestion))
			{
				return false;
			}
			return Equals((PositionQuestion)obj);
		}

		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}

		public uint LegacyId { get; set; }

		public override string ToString()
		{
			return string.Format("PositionQuestion: Id: {0}, Name: {1}, LegacyId: {2}", Id, Name, LegacyId);
		}
	}
}
