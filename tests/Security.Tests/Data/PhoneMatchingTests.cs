using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Common.Resources;
using Xunit;
using Zalvetor.PhoneFilter.Data;
using Zalvetor.PhoneFilter.Data.Definition;
using Zalvetor.PhoneFilter.Data.IO;
using Zalvetor.PhoneFilter.Data.Matching;

namespace Security.Tests.Data
{
    public class PhoneMatchingTests
    {
        static readonly string PhonesPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "phones.xml");
        readonly Questions _questions = new Questions();
        readonly List<Phone> _phones = new List<Phone>();
        readonly PhoneMatcher _matcher;

        public PhoneMatchingTests()
        {
            // As the client does: the matcher is built over the empty list, which is filled later.
            _matcher = new PhoneMatcher(_phones);
            // The matcher must see phones added after it was built, so it has to read the list it
            // was given rather than a copy.
            _phones.AddRange(PhoneReader.ReadPhones(PhonesPath, _questions));
        }

        T Question<T>(string key) where T : IQuestion
        {
            // Single throws if the key is missing from the catalogue or appears more than once.
            return _questions.SelectMany(c => c).SelectMany(g => g).OfType<T>().Single(q => q.Key == key);
        }

        GalleryMatcher Answer(string questionKey, string itemKey)
        {
            var question = Question<IGalleryQuestion>(questionKey);
            // Accepts the items whose name equals the localized GalleryItem_ string for itemKey.
            // If none match, the matcher accepts no item.
            return new GalleryMatcher(question.Where(i => i.Name == ResourceService.GetString("GalleryItem_" + itemKey)), question);
        }

        IEnumerable<string> Matching()
        {
            // Sorted so the asserts do not depend on the order of the list.
            return _matcher.GetMatchingPhones().Select(p => p.Model).OrderBy(m => m);
        }

        [Fact]
        public void TypeGalleryAnswerAndMeasurementNarrowThePhonesAndTheOfferedAnswers()
        {
            _matcher.PhoneType = PhoneType.CandyBar;
            Assert.Equal(new[] { "A100", "B10", "C3" }, Matching());
            _matcher.Set(Answer("Camera", "HasCamera"));
            Assert.Equal(new[] { "A100", "C3" }, Matching());
            _matcher.Set(new MeasurmentMatcher(Question<MeasurementQuestion>("PhoneHeight"), 107));
            Assert.Equal(new[] { "A100" }, Matching());

            // The offered answers come only from the phones left after matching, so only A100's
            // antenna type remains.
            var filter = new AvialiableQuestionsFilter();
            filter.UpdateFromPhones(_matcher.GetMatchingPhones());
            Assert.Equal(new[] { ResourceService.GetString("GalleryItem_Solid") }, filter.GetAvailableItems(Question<IGalleryQuestion>("AntennaType")).Select(i => i.Name));

            // Clearing the measurement answer: the matchers are rebuilt without it.
            _matcher.Reset();
            _matcher.Set(Answer("Camera", "HasCamera"));
            Assert.Equal(new[] { "A100", "C3" }, Matching());
        }

        [Fact]
        public void PhoneWithoutAValueIsNotRejected()
        {
            _matcher.PhoneType = PhoneType.CandyBar;
            _matcher.Set(Answer("MemoryCardType", "MicroSd"));
            // A missing value passes a matcher; only a differing value rejects a phone.
            Assert.Equal(new[] { "A100", "B10" }, Matching());
            _matcher.Reset();
            _matcher.Set(new MeasurmentMatcher(Question<MeasurementQuestion>("PhoneDepth"), 14));
            Assert.Equal(new[] { "A100", "B10" }, Matching());
        }

        [Fact]
        public void SetReplacesTheMatcherOfTheSameQuestionAndResetKeepsTheType()
        {
            _matcher.Set(Answer("Camera", "NoCamera"));
            _matcher.Set(Answer("Camera", "HasCamera"));
            // The second Set for Camera replaced the first, so one matcher remains and it asks for
            // HasCamera.
            Assert.Single(_matcher);
            Assert.Equal(new[] { "A100", "C3", "F200", "S5", "T1" }, Matching());

            _matcher.PhoneType = PhoneType.Tablet;
            // Reset drops the answers but keeps the Tablet type, so only T1 is left.
            _matcher.Reset();
            Assert.Empty(_matcher);
            Assert.Equal(new[] { "T1" }, Matching());
            // All applies no type filter, so all six phones in phones.xml match.
            _matcher.PhoneType = PhoneType.All;
            Assert.Equal(6, Matching().Count());
        }

        [Fact]
        public void StringValuesAreFoundByACaseInsensitivePart()
        {
            Assert.Equal(new[] { "S5" }, _phones.Where(p => p.IsSearchMatch("brightel TOUCH")).Select(p => p.Model));
        }

        [Fact]
        public void CatalogueGuidsAreUniqueAndEveryValueInPhonesXmlNamesIt()
        {
            var questions = _questions.SelectMany(c => c).SelectMany(g => g).ToList();
            var ids = questions.Select(q => q.Id).Concat(questions.OfType<GalleryQuestion>().SelectMany(q => q).Select(i => i.Id)).ToList();
            // Question ids and gallery item ids share one space, so no item may reuse a question's
            // id.
            Assert.Equal(ids.Count, ids.Distinct().Count());

            // Every element whose name ends in Value has an id naming a catalogue question; a
            // galleryValue also names one of that question's items.
            foreach (var value in XElement.Load(PhonesPath).Descendants().Where(e => e.Name.LocalName.EndsWith("Value")))
            {
                var question = _questions.GetQuestion(new Guid(value.Attribute("id").Value));
                switch (value.Name.LocalName)
                {
                    case "galleryValue":
                        Assert.Contains(new Guid(value.Attribute("value").Value), ((IGalleryQuestion)question).Select(i => i.Id));
                        break;
                    case "measurementValue":
                        Assert.IsType<MeasurementQuestion>(question);
                        break;
                    default:
                        Assert.IsType<StringQuestion>(question);
                        break;
                }
            }
        }
    }
}
