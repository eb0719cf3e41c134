using System;
using System.IO;
using System.Linq;
using Common.Resources;
using Xunit;
using Zalvetor.PhoneFilter.Data;
using Zalvetor.PhoneFilter.Data.Definition;
using Zalvetor.PhoneFilter.Data.IO;

namespace Security.Tests.Data
{
    public class PhoneFileTests
    {
        [Fact]
        public void WrittenPhonesReadBackWithTheirValuesAndYesNoNoneLocalized()
        {
            var color = new GalleryQuestion { Id = Guid.NewGuid() };
            color.Add(new GalleryItem { Id = Guid.NewGuid(), Name = "Red" });
            var boolean = new BooleanQuestion { Id = Guid.NewGuid() };
            var height = new MeasurementQuestion { Id = Guid.NewGuid() };
            // Four string questions, one per text, so each text's round trip is checked on its
            // own.
            var strings = Enumerable.Range(0, 4).Select(i => new StringQuestion { Id = Guid.NewGuid() }).ToList();
            var group = new QuestionGroup { color, boolean, height };
            group.AddRange(strings);
            var container = new QuestionContainer { new QuestionCategory { group } };

            var phone = new Phone { Id = Guid.NewGuid(), Vendor = "Acme", Model = "A1", AutoPk = 7, FamilyId = 9, Type = PhoneType.Slider };
            phone.GalleryValues.Set(color, color[0]);
            // A boolean question is answered through GalleryValues with one of its own items.
            phone.GalleryValues.Set(boolean, boolean.Last());
            phone.MeasurementsValues.Set(height, 112);
            var texts = new[] { "Yes", "No", "None", "Quad band" };
            for (var i = 0; i < texts.Length; i++)
            {
                phone.StringValues.Set(strings[i], texts[i]);
            }

            var stream = new MemoryStream();
            // The second phone has no vendor, type or values, to check that missing data reads
            // back as defaults.
            PhoneWriter.Write(stream, new[] { phone, new Phone { Id = Guid.NewGuid(), Model = "Bare" } });
            stream.Position = 0;
            // Reading needs the catalogue to turn the stored ids back into questions and items.
            var read = PhoneReader.ReadPhones(stream, container).ToList();

            Assert.Equal(2, read.Count);
            var back = read[0];
            Assert.Equal(new object[] { phone.Id, "Acme", "A1", 7, 9, PhoneType.Slider }, new object[] { back.Id, back.Vendor, back.Model, back.AutoPk, back.FamilyId, back.Type });
            Assert.Equal(color[0], back.GalleryValues.Get(color));
            Assert.Equal(boolean.Last(), back.GalleryValues.Get(boolean));
            Assert.Equal(112, back.MeasurementsValues.Get(height));
            // The stored texts Yes, No and None come back as localized strings, while any other
            // text comes back exactly as written.
            Assert.Equal(new[] { ResourceService.GetString("GalleryItem_Yes"), ResourceService.GetString("GalleryItem_No"), ResourceService.GetString("GalleryItem_None"), "Quad band" }, strings.Select(q => back.StringValues.Get(q)));
            Assert.Equal(PhoneType.None, read[1].Type);
            Assert.Empty(read[1].GalleryValues);
        }
    }
}
