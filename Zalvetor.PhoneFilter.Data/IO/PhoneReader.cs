/*
 * Rebuilds Phone objects from XML, reading each phone element's attributes and its galleryValue,
 * measurementValue and stringValue children, whose Guid ids are resolved against a
 * QuestionContainer that must already hold the referenced questions. ReaderHelpers supplies the
 * namespaced element names and the attribute parsing shared with PhoneWriter. The static
 * ReadPhones overloads return a lazy Select sequence, so each phone is parsed only when
 * enumerated, and it is parsed again on every enumeration.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Zalvetor.PhoneFilter.Data.Definition;
using Common.Resources;

namespace Zalvetor.PhoneFilter.Data.IO
{
	public class PhoneReader
	{
		private readonly QuestionContainer _container;

		public static IEnumerable<Phone> ReadPhones(string xmlPath, QuestionContainer container)
		{
			return ReadPhones(container, XElement.Load(xmlPath));
		}

		private static IEnumerable<Phone> ReadPhones(QuestionContainer container, XElement el)
		{
			var reader = new PhoneReader(container);
			// Container lookups run during enumeration, so the container must be filled before the
			// result is iterated, not merely before this call.
			return el.Elements(ReaderHelpers.ToName("phone")).Select(reader.Read);
		}

		public static IEnumerable<Phone> ReadPhones(Stream stream, QuestionContainer container)
		{
			return ReadPhones(container, XElement.Load(stream));
		}

		public PhoneReader(QuestionContainer container)
		{
			_container = container;
		}

		public Phone Read(XElement el)
		{
			// A missing id throws ArgumentException, a missing autoPk or familyId reads as 0, and
			// a missing or unknown type name makes Enum.Parse throw.
			var result = new Phone
			{
				Id = el.GetGuidAttribute("id"),
				Model = el.GetAttribute("model"),
				Vendor = el.GetAttribute("vendor"),
				AutoPk = el.GetIntAttribute("autoPk"),
				FamilyId = el.GetIntAttribute("familyId"),
				Type = (PhoneType)(System.Enum.Parse(typeof(PhoneType), el.GetAttribute("type")))
			};

			ReadGalleryValues(result, el.Elements(ReaderHelpers.ToName("galleryValue")));
			ReadMeasurementsValues(result, el.Elements(ReaderHelpers.ToName("measurementValue")));
			ReadStringValues(result, el.Elements(ReaderHelpers.ToName("stringValue")));
			return result;
		}

		private void ReadGalleryValues(Phone result, IEnumerable<XElement> elements)
		{
			foreach (var item in elements)
			{
				var questionId = item.GetGuidAttribute("id");
				var galleryItemId = item.GetGuidAttribute("value");

				// An Id that is not in the container gives a null question, which is passed on to
				// Set unchecked.
				var question = GetQuestion<IGalleryQuestion>(questionId);
				var galleryItem = _container.GetGalleryItem(galleryItemId);

				result.GalleryValues.Set(question, galleryItem);
			}
		}

		private void ReadMeasurementsValues(Phone result, IEnumerable<XElement> elements)
		{
			foreach (var item in elements)
			{
				var questionId = item.GetGuidAttribute("id");
				var value = item.GetAttribute("value");
				var question = _container.GetQuestion(questionId);
				int parsedValue;
				// Values that are not integers are skipped without error; the cast throws when the
				// Id names a question that is not a MeasurementQuestion.
				if (int.TryParse(value, out parsedValue))
				{
					result.MeasurementsValues.Set((MeasurementQuestion)question, parsedValue);
				}
			}
		}

		private void ReadStringValues(Phone result, IEnumerable<XElement> elements)
		{
			foreach (var item in elements)
			{
				var questionId = item.GetGuidAttribute("id");
				var question = GetQuestion<StringQuestion>(questionId);
				var value = item.Value;
				// Only the exact, case-sensitive texts "Yes", "No" and "None" are replaced with
				// localized resource strings, so the stored value depends on the language loaded
				// at read time; any other text is kept as it is.
				switch (value)
				{
					case "Yes":
						value = ResourceService.GetString("GalleryItem_Yes");
						break;
					case "No":
						value = ResourceService.GetString("GalleryItem_No");
						break;
					case "None":
						value = ResourceService.GetString("GalleryItem_None");
						break;
				}
				result.StringValues.Set(question, value);
			}
		}

		private T GetQuestion<T>(System.Guid id) where T : IQuestion
		{
			// Direct cast, so an Id naming a question of another type throws InvalidCastException,
			// and an unknown Id gives null.
			return (T)_container.GetQuestion(id);
		}
	}

	/// <summary>
	/// Every element name is placed in one fixed XML namespace, so elements without that namespace
	/// are not matched by the reader.
	/// </summary>
	static class ReaderHelpers
	{
		public const string XML_SCHEMA = "http://zalvetor.com/PhoneFilter/DataSchema";

		public static System.Guid GetGuidAttribute(this XElement element, string name)
		{
			var attribute = GetAttribute(element, name);
			if (attribute == null)
			{
				throw new System.ArgumentException(string.Format("Missing Guid for element: {0}", element), "element");
			}
			// The Guid constructor throws FormatException on malformed text.
			return new System.Guid(attribute);
		}

		public static string GetAttribute(this XElement element, string name)
		{
			var attribute = element.Attribute(name);
			if (attribute != null)
			{
				return attribute.Value;
			}
			return null;
		}

		public static int GetIntAttribute(this XElement element, string name)
		{
			var attribute = element.Attribute(name);
			if(attribute != null)
			{
				// int.Parse throws on non-numeric text, unlike an absent attribute, which gives 0.
				return int.Parse(attribute.Value);
			}

			return 0;
		}

		public static XName ToName(this string name)
		{
			return XName.Get(name, XML_SCHEMA);
		}
	}
}
