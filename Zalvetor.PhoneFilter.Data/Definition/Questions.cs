using System;
using System.Linq;
using Common.Resources;

namespace Zalvetor.PhoneFilter.Data.Definition
{
	/// <summary>
	/// The question catalogue, built in code. Phone data files name its questions and items by
	/// these fixed Guids, so they must never change. Names are looked up by resource key: categories
	/// by "QuestionCategory_", groups by "QuestionGroup_", items by "GalleryItem_"; a question named
	/// by no key of its own takes its group's name. Keys match the "Questions_HelpTexts_" resources.
	/// </summary>
	public class Questions : QuestionContainer
	{
		public Questions()
		{
			// Every question in this category is a string question, so Category hides it from
			// filtering.
			Add(Category("Basic",
				Group("Vendor",
					Text("Vendor", "A36CEC4F-4FA8-4AA0-81A7-8612978B08E9")),
				Group("Tech",
					Text("Tech", "80D210A9-563E-4E90-8E12-9567D656DD73")),
				Group("Generation",
					Text("Generation", "B606A28B-830D-43A2-8B63-FECFD44499E4")),
				Group("OperatingSystem",
					Text("OperatingSystem", "0ACCE76D-B605-499F-A2A0-C5B3EBCE4E08")),
				Group("DualSim",
					Text("DualSim", "99E8C2E5-A641-41E7-9B41-2594FCA82CDC")),
				Group("Bluetooth",
					Text("Bluetooth", "EBDF3252-4460-4A6D-9EDF-2C198B64D9BC")),
				Group("StorageSize",
					Text("StorageSize", "C8E7DBD9-FFD4-4D5F-9B5D-7CB30F5FCBF5")),
				Group("LatestFirmware",
					Text("LatestFirmware", "4944BF4F-A6B1-47A4-818C-BF69B8DE837C"))));
			// Items that share a key, such as "No" or "Other", share display text but keep
			// distinct Guids, so answers stay tied to their question. The memory card type
			// question has a high priority count of 2, so MicroSd and MiniSd are its high priority
			// items.
			Add(Category("Body",
				Group("Antenna",
					Gallery("GalleryQuestion_AntennaType", "AntennaType", "FA8DC276-CBD8-46AD-8DC5-0F8940831C2A",
						Item("Solid", "BF6E6D6B-19CB-449E-A510-FAA1093A0976"), Item("Expandable", "5072C0E5-F1F8-4376-B90E-09F30B2C316F"), Item("None", "14C694E5-0381-4B87-875E-BDED6AF04E4B")),
					Gallery("GalleryQuestion_AntennaLocation", "AntennaLocation", "D9AB6D57-F637-41AA-8D95-CFAC10536162",
						Item("Left", "D136EA5C-E590-469E-9C61-B222C2AB6D8F"), Item("Right", "C06E8D76-203B-4042-932A-6D3DBA8EFFCB"))),
				Group("BatteryCover",
					Gallery("QuestionGroup_BatteryCover", "BatteryCover", "E69B5B54-44AB-4974-BE09-386395CB9FAE",
						Item("WithSeparateCover", "5BF1A960-95AC-4DC8-9F3D-2DBBFB1E7811"), Item("IsTheCover", "40F17A62-8BE4-4CA6-9990-817DE2ECD86C"))),
				Group("HeadPhones",
					Gallery("GalleryQuestion_HeadphonesPort", "HeadphonesPort", "E98EC978-D750-4536-B653-FEE3DB38F5B6",
						Item("Yes", "9F35DED1-F146-4FFB-9677-E199EC96B7F4"), Item("ThroughDataport", "0943C36D-AE46-4390-9DD5-6921518AE460"), Item("No", "F4379022-3DE2-414A-B2AF-18A4C636D61A")),
					Position("PositionQuestion_HeadphonesPort", "HeadphonesPortLocation", "CA4F1D0D-2AAD-4933-A26B-62DD3503DDD4")),
				Group("MemoryCard",
					Gallery("GalleryQuestion_MemoryCardSlot", "MemoryCard", "38A6F39F-6C68-438E-96BB-1DC59E77446C",
						Item("YesExternal", "079CD3F9-8C33-4AB0-B3F6-9461A240FF7A"), Item("YesInternal", "C1D40FE2-E3FB-4D80-AA30-5C544BC429B3"), Item("No", "F98EC563-6E51-40C6-8C4A-D726246E9547")),
					Priority("GalleryQuestion_MemoryCardType", "MemoryCardType", "2E096B99-9B13-4C5C-B5D3-DFE9802FF62C", 2,
						Item("MicroSd", "37AB7013-64CC-4A6D-88AA-25729941046C"), Item("MiniSd", "86B1DD4C-FFD5-47D7-B4B0-A56890987610"), Item("MemoryStick", "8A715F7B-4912-4C73-9089-B0CC1929F2F1"), Item("Other", "136117EA-F944-42A3-A113-6C2BF7E04BA4")),
					Position("PositionQuestion_MemoryCardPosition", "MemoryCardLocation", "0C23FE7A-ADD3-4FAA-95D7-E3218FF49972")),
				Group("ConnectionPort",
					Gallery("QuestionGroup_ConnectionPort", "ConnectionPort", "D658FC38-A550-43DC-9DE7-2E5A33BBA0B7",
						Item("Dataport", "038C486E-82C8-449C-8C6D-EE45D25E714F"), Item("MicroUsb", "EDFD32C9-86F8-402F-A0F1-4ED6A5B20CDD"), Item("Other", "8B91E77A-06B7-40FA-8D21-B403B6069AE9"))),
				Group("ChargingSocket",
					Gallery("QuestionGroup_ChargingSocket", "ChargingSocket", "CB623A51-6778-4BE3-8C8C-710597146559",
						Item("ThroughDataport", "C0CE1753-2D89-4BA6-BE89-4D34106BD90A"), Item("Round", "221679C0-BD9B-4449-B47E-947B0A5DD0E4"), Item("Other", "3D41F6F3-247F-411D-8992-07AA51769790")))));
			Add(Category("Buttons",
				Group("Keypad",
					Gallery("GalleryQuestion_KeyboardType", "KeyboardType", "923DB842-5C14-45EA-A239-C0650C18983E",
						Item("Numerical", "320159B5-24AC-4692-B496-138C99DD3234"), Item("NoKeys", "25EDBE09-6F22-47DC-B45E-126608F36474"), Item("Other", "9524223E-E9B5-40B6-9673-9074673504C0")),
					Gallery("GalleryQuestion_TouchScreen", "TouchScreen", "6FAC7229-19FB-47F1-AEC9-A568BE7960CE",
						Item("TouchStylus", "3E32E79A-5F5C-449E-88DB-933D665CEC05"), Item("TouchNoStylus", "7B5D5DD8-CB96-41AB-BCF4-D27ED6F1B4F2"), Item("NoTouch", "6E81669F-C5AE-450D-83B8-A4721FE8B64E"))),
				Group("DPad",
					Gallery("GalleryQuestion_DirectionalPad", "DirectionalPad", "78BA4908-938F-41EC-8F71-4B7CA7A0EFF0",
						Item("Stick", "C58ADD01-ED32-41BC-ABFD-9F0159C3421E"), Item("Trackball", "033D3BFE-E3A9-4A28-BAA4-5DFE40E7FC88"), Item("Spinner", "B5160B01-15BB-4258-80F1-5835C0ED916E"), Item("None", "63C5C42A-1A73-42B7-9B7F-15EADD991D3B")),
					Gallery("GalleryQuestion_MiddleButton", "MiddleButton", "BFEFFA62-98EF-41E5-A668-5E230B4B5D18",
						Item("Yes", "534ACB49-D254-490E-89C4-6C9554266D7B"), Item("No", "679EAB6F-A8F1-4C2B-A84E-E2A624913CD1"))),
				Group("VolumeButton",
					Gallery("GalleryQuestion_VolumeButton", "VolumeButton", "EF988D61-F897-4083-B01B-AA440EB49F4B",
						Item("SeparateButtons", "7DF75C2A-3443-4130-954A-A86B10132192"), Item("UpDownOnly", "1E7B8F9C-5C9B-481F-A517-91E9EA4C22FD"), Item("NoVolumeButtons", "9C71A61D-2D81-4B87-A492-1DF458B55250")),
					Position("PositionQuestion_ExternalVolumeButtons", "ExternalVolumeButtons", "F9E98D4B-5FB6-4818-A024-D061FBF4F0D7")),
				Group("PowerButton",
					Gallery("QuestionGroup_PowerButton", "PowerButton", "36D3A1A7-115F-46A2-BE0C-6650E3B54380",
						Item("SeparatePowerButton", "F24AEAE2-C1C7-4819-B0C7-5A286D1D8010"), Item("OnKeypad", "F950086C-6B02-4B00-BC9B-0FDCD7F66906")),
					Position("PositionQuestion_ExternalPowerButton", "ExternalPowerButton", "2FD80DE4-347E-4EF2-8B86-2DE6ACA0FC25")),
				Group("CameraButton",
					Gallery("QuestionGroup_CameraButton", "CameraButton", "E32F6D86-5D11-4FB6-9579-DD41DAC864A9",
						Item("SeparateCameraButton", "3B5D9363-B108-439F-A476-5FDA82C108EC"), Item("NoCameraButton", "88F78DE6-C4D1-451A-ABA4-18BF2C3A3175")),
					Position("PositionQuestion_ExternalCameraButton", "ExternalCameraButton", "0A05458D-1621-4176-865B-97741FFB7542"))));
			Add(Category("Camera",
				Group("MainCamera",
					Gallery("QuestionGroup_MainCamera", "Camera", "0522C87D-0039-448B-838D-7F11796BE9DD",
						Item("HasCamera", "6D53B446-F1BE-478D-806A-63A897C9652A"), Item("NoCamera", "E4EC50FC-ADA3-4803-86EE-0427566A159A")),
					Position("PositionQuestion_CameraLocation", "CameraLocation", "B41467B5-0F1D-4CF6-8D1D-BCBC4B5011E3"),
					Gallery("GalleryQuestion_CameraFrameShape", "CameraFrameShape", "4D7A602B-E4D7-4496-B4B4-3EFA514B8F07",
						Item("Round", "06FF9205-FB5C-43A8-AF42-3773BC6C9B22"), Item("Square", "09FF1413-2D71-4BD4-B3C6-AA22D821DA2A"), Item("Rectangular", "E9BE6729-C9DB-4B2B-AD42-E332D75384C8"), Item("Other", "04CA9B1E-A561-498D-B63A-AA9D89D18E63"))),
				Group("FrontCamera",
					Gallery("GalleryQuestion_FrontFacingCamera", "FrontFacingCamera", "673AF899-6459-418F-82B7-AEDC1A834C7D",
						Item("HasFrontFacingCamera", "CE7144FF-A637-4757-80A5-4995A7B0FCD0"), Item("NoFrontFacingCamera", "04096C9F-D862-4A6F-B093-C80A38607DAC")),
					Position("PositionQuestion_FrontCameraLocation", "FrontCameraLocation", "A50D5909-F931-4EED-8430-5D8205BE4595")),
				Group("FlashAndCover",
					Gallery("GalleryQuestion_FlashPosition", "FlashPosition", "0CCDD8FD-6D21-481D-B63D-471D6D441998",
						Item("FlashTop", "FE7F8677-B1A2-409D-93E5-A7908308385E"), Item("FlashBottom", "80CFA8A7-236B-47F4-BFA4-D00E9F5989B3"), Item("FlashLeft", "4FC1D5AB-7AEA-4FFE-A0F5-3DED17B29CF6"), Item("FlashRight", "4FE5FD2E-CC2D-4916-A506-AA65C9019C75"), Item("None", "7E9D7B3F-C353-488A-93E7-2092C9A36B6D")),
					Gallery("GalleryQuestion_CameraCover", "CameraCover", "2AC6C579-7930-40EA-A78D-8AA54E0CAE81",
						Item("CameraIsCovered", "B3BE621B-CD3A-41B3-B5FA-BD0C5E2EFAA0"), Item("CameraIsNotCovered", "78AB54C5-D424-4B85-BD46-A6B49DA9BE7F"))),
				Group("FlashAndMirror",
					Gallery("GalleryQuestion_MirrorPosition", "MirrorPosition", "7EB8FF26-14AB-488D-BEDD-B3282C5219CE",
						Item("MirrorTop", "D2E7DAB6-E2B0-4D30-B194-CEA6D0BA84FD"), Item("MirrorBottom", "B35BB8D1-3D18-4620-A2A3-A97D2DD7684A"), Item("MirrorLeft", "1641F58F-A7F7-4C64-8210-A05C76F771B3"), Item("MirrorRight", "3868BA10-0FC7-4C43-A56D-17CE1A6C7F88"), Item("None", "27F86BA1-2A70-4A18-9C5B-02B34F09CEF6")))));
			Add(Category("Display",
				Group("AdditionalDisplay",
					Gallery("QuestionGroup_AdditionalDisplay", "AdditionalDisplay", "DAA1C7C8-6088-4A7B-B639-6CA7B37D9C89",
						Item("HasAddDisplay", "0E91B4F9-2AE8-4D4A-A461-0608C7BB1D71"), Item("No", "8D9AB493-B3E7-4CBE-8CAA-F17A8DC21E94")),
					Position("PositionQuestion_AdditionalDisplayLocation", "AdditionalDisplayLocation", "C7EFB10B-DDBC-40B0-BEFE-1B40185B2FA0")),
				Group("DisplayDimensions",
					Measurement("DisplayHeight", "3F6A9796-145C-477B-81B7-E7D9130A0141"),
					Measurement("DisplayWidth", "81E319CA-0D55-4523-A224-45881E50746B"),
					Measurement("AdditionalDisplayHeight", "A29DA5A1-254D-47A0-83E7-C8E7115CCAB4"),
					Measurement("AdditionalDisplayWidth", "1A49883B-5C51-43C3-9C58-30647D744599"))));
			Add(Category("Measurements",
				Group("PhoneDimensions",
					Measurement("PhoneHeight", "686555AB-D15E-44E3-9419-F86054D466FD"),
					Measurement("PhoneWidth", "7311D3AA-933B-454E-9355-65D9CE710E93"),
					Measurement("PhoneDepth", "D0F4A075-49A8-4378-8674-FFF3BC7A5B1B"))));
			// Boolean questions take their own name key, for example "BooleanQuestion_Clock", not
			// the group's name.
			Add(Category("ChangeUponBatteryRemoval",
				Group("BatteryRemovalTimeResetAfter",
					Gallery("QuestionGroup_BatteryRemovalTimeResetAfter", "BatteryRemovalTimeResetAfter", "2F50198C-D658-4B08-908B-5A31DA76821B",
						Item("1Min", "D7421FCE-2B54-4695-BDF7-24D9F33B9C18"), Item("05Min", "4FC9222F-AEC3-45FA-AC46-2FDB2CC79F52"), Item("15Min", "132830B8-DDF0-4289-AA15-2CE2BCC3E7BD"), Item("No", "F259D297-AC56-44DC-A84D-71A7DA9977B7")),
					Boolean("BooleanQuestion_Clock", "Clock", "D6782358-EDFA-4187-8759-5977BBDA7903")),
				Group("ProfileDeletionOnBatteryRemoval",
					Boolean("BooleanQuestion_Profile", "Profile", "6DF83996-599E-4E9A-83C0-2C00E9CAD24F"))));
			Add(Category("SimIdCloning",
				Group("SimIdCloning",
					Boolean("BooleanQuestion_Supported", "Supported", "2C9DCC98-6961-4BA7-924C-BB44109EF9F8")),
				Group("CallLogsDeletedOnSIMTEST",
					Gallery("QuestionGroup_CallLogsDeletedOnSIMTEST", "CallLogsDeletedOnSIMTEST", "D5DB8AA9-5953-49B4-A960-FFE7D25825C3",
						Item("Yes", "53231BEA-FFA4-4531-94B1-24B5D359B5A8"), Item("YesAutoRemoved", "079DC525-709F-45A1-BC56-ADB4FE12415C"), Item("No", "465037CC-EA16-4E41-B997-E452840402F3"))),
				Group("SMSDeletedOnSIMTEST",
					Gallery("QuestionGroup_SMSDeletedOnSIMTEST", "SMSDeletedOnSIMTEST", "6CB86BB6-6BA8-4503-9C76-CC48199D49BD",
						Item("Yes", "A1C04B80-1BDA-4E76-B2DE-A9B9EF4C810E"), Item("YesAutoRemoved", "6A98F136-0F28-4823-8445-C7A7BCFBF977"), Item("No", "72B7543B-89A3-44CF-8E96-FA8096B18BDA")))));
			// This category also holds only string questions, so it is hidden from filtering like
			// Basic.
			Add(Category("Misc",
				Group("ComputerConnectionCable",
					Text("ComputerConnectionCable", "F0BCD171-CC6A-4D6E-BF30-AF95CF506FFA")),
				Group("Cable",
					Text("Cable", "39E7DB2D-37C9-4DC6-845D-0367A69580BC")),
				Group("RemovableMedia",
					Text("RemovableMedia", "95B63E55-1380-461C-884D-3E04AF2F79DA")),
				Group("ClientInstallationRequired",
					Text("ClientInstallationRequired", "E0AA5B20-EDD2-476B-BA88-36F884C41394")),
				Group("SymbianUninstallInstructions",
					Text("SymbianUninstallInstructions", "42816439-935A-45FB-9BC1-8731C33A1892")),
				Group("PhysicalExtractionTimeEstimation",
					Text("PhysicalExtractionTimeEstimation", "D3347329-FDFD-48D5-AB5E-7D98D231C686")),
				Group("OnScreenInformationResetOnSync",
					Text("OnScreenInformationResetOnSync", "21E112D0-B002-41ED-9A07-D1FA4EA20330")),
				Group("CanWorkOnACWObattery",
					Text("CanWorkOnACWObattery", "1B3106B9-6385-406C-B87C-E13E9A514E77"))));
		}

		/// <summary>
		/// Categories holding only string questions have nothing to filter by, so they are hidden
		/// from filtering.
		/// </summary>
		static QuestionCategory Category(string key, params QuestionGroup[] groups)
		{
			var category = new QuestionCategory {Name = ResourceService.GetString("QuestionCategory_" + key), Key = key};
			category.AddRange(groups);
			// All is true for an empty sequence, so a category with no questions at all is also
			// hidden.
			category.HideFromFiltering = category.SelectMany(g => g).All(q => q is StringQuestion);
			return category;
		}

		static QuestionGroup Group(string key, params IQuestion[] questions)
		{
			// The SIM ID cloning category's own question has no group key; its group takes the
			// category's name.
			var group = new QuestionGroup {Name = ResourceService.GetString((key == "SimIdCloning" ? "QuestionCategory_" : "QuestionGroup_") + key), Key = key};
			group.AddRange(questions);
			return group;
		}

		static GalleryQuestion Gallery(string nameKey, string key, string id, params GalleryItem[] items)
		{
			return Fill(new GalleryQuestion(), nameKey, key, id, items);
		}

		/// <summary>
		/// The first highPriorityCount items are the high priority ones.
		/// </summary>
		static PriorityGalleryQuestion Priority(string nameKey, string key, string id, int highPriorityCount, params GalleryItem[] items)
		{
			var question = Fill(new PriorityGalleryQuestion(), nameKey, key, id, items);
			// Take stops at the end of the list, so a count above the item count marks every item,
			// and a count of zero or less marks none. The items are already in the question
			// through Fill; this only adds references to them.
			question.HighPriorityItems.AddRange(items.Take(highPriorityCount));
			return question;
		}

		static T Fill<T>(T question, string nameKey, string key, string id, GalleryItem[] items) where T : GalleryQuestion
		{
			// new Guid throws FormatException for a malformed string, so a typo in any id fails
			// while Questions is being constructed.
			question.Id = new Guid(id);
			// The name is resolved once here and stored as a string, so later resource changes do
			// not reach it.
			question.Name = ResourceService.GetString(nameKey);
			question.Key = key;
			question.AddRange(items);
			return question;
		}

		static GalleryItem Item(string key, string id)
		{
			// Each call builds a new item, so the same key used in two questions gives two
			// separate objects with different Ids.
			return new GalleryItem {Id = new Guid(id), Name = ResourceService.GetString("GalleryItem_" + key)};
		}

		static PositionQuestion Position(string nameKey, string key, string id)
		{
			return new PositionQuestion {Id = new Guid(id), Name = ResourceService.GetString(nameKey), Key = key};
		}

		static BooleanQuestion Boolean(string nameKey, string key, string id)
		{
			return new BooleanQuestion {Id = new Guid(id), Name = ResourceService.GetString(nameKey), Key = key};
		}

		static MeasurementQuestion Measurement(string key, string id)
		{
			// The display name is looked up under "MesuarementQuestion_" plus the key, exactly as
			// written.
			return new MeasurementQuestion {Id = new Guid(id), Name = ResourceService.GetString("MesuarementQuestion_" + key), Key = key};
		}

		/// <summary>
		/// A string question carries free text shown on the phone's page; it is named by its group.
		/// </summary>
		static StringQuestion Text(string key, string id)
		{
			// This uses the same "QuestionGroup_" prefix as Group, so a Text question and its
			// group read the same resource when their keys match, as every use here does.
			return new StringQuestion {Id = new Guid(id), Name = ResourceService.GetString("QuestionGroup_" + key), Key = key};
		}
	}
}
