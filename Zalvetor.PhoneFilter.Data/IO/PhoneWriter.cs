/*
 * Serializes phones into the XML shape that PhoneReader reads: a phones root with one phone
 * element per phone, the scalar fields as attributes, and one child element per gallery,
 * measurement and string value, each keyed by its question's Guid.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Zalvetor.PhoneFilter.Data.Definition;

namespace Zalvetor.PhoneFilter.Data.IO
{
	public class PhoneWriter
	{
		public static void Write(Stream output, IEnumerable<Phone> phones)
		{
			// The root is in the same namespace as the phone elements, through ToName.
			var xml = new XElement(ReaderHelpers.ToName("phones"), phones.Select(Write));
			xml.Save(output);
		}

		public static XElement Write(Phone p)
		{
			return new XElement
			(
				ReaderHelpers.ToName("phone"),
				new XAttribute("id", p.Id.ToString()),
				new XAttribute("model", p.Model ?? ""),
				new XAttribute("vendor", p.Vendor ?? ""),
				new XAttribute("autoPk", p.AutoPk),
				new XAttribute("familyId", p.FamilyId),
				new XAttribute("type", p.Type),
				from gv in p.GalleryValues
				select new XElement
				(
					ReaderHelpers.ToName("galleryValue"),
					new XAttribute("id", gv.Key.Id.ToString()),
					new XAttribute("value", gv.Value.Id.ToString())
				),
				from mv in p.MeasurementsValues
				select new XElement
				(
					ReaderHelpers.ToName("measurementValue"),
					new XAttribute("id", mv.Key.Id.ToString()),
					new XAttribute("value", mv.Value.ToString())
				),

				from sv in p.StringValues
				select new XElement
				(
					ReaderHelpers.ToName("stringValue"),
					   new XAttribute("id", sv.Key.Id.ToString()),
					   new XCData(sv.Value)
				)
			);
		}
	}
}
