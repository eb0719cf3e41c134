using System;
using System.Linq;
using Zalvetor.PhoneFilter.Data.Values;

namespace Zalvetor.PhoneFilter.Data
{
    /// <summary>
    /// One phone model and its answers to the catalogue's questions.
    /// </summary>
    public class Phone
    {
        public Phone()
        {
            GalleryValues = new GalleryValuesCollection();
            MeasurementsValues = new MeasurementValuesCollection();
            StringValues = new StringValuesCollection();
        }

        public Guid Id { get; set; }
        public string Model { get; set; }
        public string Vendor { get; set; }
        public int AutoPk { get; set; }
        public int FamilyId { get; set; }
        public PhoneType Type { get; set; }

        public GalleryValuesCollection GalleryValues { get; private set; }
        public MeasurementValuesCollection MeasurementsValues { get; private set; }
        public StringValuesCollection StringValues { get; private set; }

        /// <summary>
        /// Vendor and model, e.g. "Acme X100"
        /// </summary>
        public string FullName
        {
            get { return string.Format("{0} {1}", Vendor, Model).Trim(); }
        }

        /// <summary>
        /// A phone known only from the TAC list has no Id and no values
        /// </summary>
        public bool IsTacOnly
        {
            get { return Id == Guid.Empty; }
        }

        /// <summary>
        /// True when the text is a case-insensitive part of the full name or of a string value
        /// </summary>
        public bool IsSearchMatch(string text)
        {
            return FullName.ToLower().Contains(text.ToLower()) || StringValues.Search(text).Any();
        }

        public override string ToString()
        {
            return string.Format("Phone: Id: {0}, Name: {1}, Type: {2}", Id, FullName, Type);
        }
    }
}
