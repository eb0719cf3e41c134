using System.Collections.Generic;
using System.IO;
using System.Text;
using LorroTix.IO.Metadata;
using Xunit;

namespace Security.Tests.LorroTix
{
    public class ExifReaderTests
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void JpegWithExifGivesItsTagsThumbnailAndRgbComponents(bool littleEndian)
        {
            using (var reader = new ExifReader(new MemoryStream(JpegWithExif(littleEndian))))
            {
                IDictionary<ExifTags, object> tags = reader.GetAllExistingData();
                Assert.Equal(ExifOrientation.Rotate90, tags[ExifTags.Orientation]);
                Assert.Equal(ExifMeteringMode.MultiSegment, tags[ExifTags.MeteringMode]);
                Assert.Equal("RGB", tags[ExifTags.ComponentsConfiguration]);
                Assert.Equal(new System.DateTime(2026, 12, 13, 21, 40, 5), tags[ExifTags.DateTime]);

                string make;
                sbyte signedByte;
                Assert.True(reader.GetTagValue(0x010F, out make));
                Assert.Equal("Camera", make);
                Assert.True(reader.GetTagValue(0xC000, out signedByte));
                // 0xFE read as a signed byte.
                Assert.Equal(-2, signedByte);
                Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 }, reader.GetJpegThumbnailBytes());
            }
        }

        [Fact]
        public void ZeroedDateStaysAStringAndTheOtherTagsAreStillRead()
        {
            // The zero date has the same 19 characters, so the offsets still hold.
            using (var reader = new ExifReader(new MemoryStream(JpegWithExif(true, "0000:00:00 00:00:00"))))
            {
                IDictionary<ExifTags, object> tags = reader.GetAllExistingData();
                // An unparsable date is kept as its raw string, and the rest of the read goes on.
                Assert.Equal("0000:00:00 00:00:00", tags[ExifTags.DateTime]);
                Assert.Equal(ExifOrientation.Rotate90, tags[ExifTags.Orientation]);
            }
        }

        /// <summary>
        /// SOI, then APP1 holding a TIFF block: IFD0 (Make, Orientation, DateTime, Exif IFD, a signed byte),
        /// the Exif IFD (ComponentsConfiguration R G B, MeteringMode) and IFD1 (JPEG thumbnail).
        /// </summary>
        private static byte[] JpegWithExif(bool littleEndian, string dateTime = "2026:12:13 21:40:05")
        {
            // Offsets run from the start of the TIFF header. The header is 8 bytes; each IFD is a
            // 2-byte count, 12 bytes per entry and a 4-byte next pointer. Exif IFD: 8 + 2 + 60 + 4
            // = 74. IFD1: 74 + 30 = 104.
            const uint exifIfd = 8 + 2 + 5 * 12 + 4, ifd1 = exifIfd + 2 + 2 * 12 + 4;
            // The strings follow IFD1 at 104 + 42 = 146. "Camera\0" takes 7 bytes, and the date
            // takes 19 characters plus a NUL, so the thumbnail lands at 173. A date of any other
            // length moves the thumbnail away from its recorded offset.
            const uint make = ifd1 + 2 + 3 * 12 + 4, date = make + 7, thumbnail = date + 20;
            var tiff = new List<byte>();
            System.Action<uint, int> put = (value, size) =>
            {
                for (int i = 0; i < size; i++)
                {
                    // Writes the low size bytes of value in the chosen byte order.
                    tiff.Add((byte)(value >> (8 * (littleEndian ? i : size - 1 - i))));
                }
            };
            System.Action<uint, uint, uint, uint> entry = (tag, type, count, value) =>
            {
                put(tag, 2); put(type, 2); put(count, 4);
                // Values of up to four bytes sit left-justified in the four-byte field. A SHORT
                // takes two bytes plus two of padding; a signed byte takes one plus three.
                if (type == 3) { put(value, 2); put(0, 2); } else if (type == 6) { put(value, 1); put(0, 3); } else { put(value, 4); }
            };
            tiff.AddRange(Encoding.ASCII.GetBytes(littleEndian ? "II" : "MM"));
            put(0x2A, 2); put(8, 4);
            put(5, 2); entry(0x010F, 2, 7, make); entry(0x0112, 3, 1, 6); entry(0x0132, 2, 20, date); entry(0x8769, 4, 1, exifIfd); entry(0xC000, 6, 1, 0xFE); put(ifd1, 4);
            // Written by hand because its four bytes are the value itself, not a number.
            put(2, 2); put(0x9101, 2); put(7, 2); put(4, 4); tiff.AddRange(new byte[] { 4, 5, 6, 0 }); entry(0x9207, 3, 1, 5); put(0, 4);
            put(3, 2); entry(0x0103, 3, 1, 6); entry(0x0201, 4, 1, thumbnail); entry(0x0202, 4, 1, 4); put(0, 4);
            tiff.AddRange(Encoding.ASCII.GetBytes("Camera\0"));
            tiff.AddRange(Encoding.ASCII.GetBytes(dateTime + "\0"));
            tiff.AddRange(new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });

            // The segment length counts its own two bytes and the six of "Exif\0\0", but not the
            // marker.
            var jpeg = new List<byte> { 0xFF, 0xD8, 0xFF, 0xE1, (byte)((tiff.Count + 8) >> 8), (byte)(tiff.Count + 8) };
            jpeg.AddRange(Encoding.ASCII.GetBytes("Exif\0\0"));
            jpeg.AddRange(tiff);
            return jpeg.ToArray();
        }
    }
}
