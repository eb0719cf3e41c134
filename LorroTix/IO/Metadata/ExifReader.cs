using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace LorroTix.IO.Metadata
{
    /// <summary>
    /// This class parses the meta data of the given file.
    /// </summary>
    public sealed class ExifReader : IDisposable
    {
        /// <summary>
        /// Byte array converter delegate.
        /// </summary>
        /// <typeparam name="T">The return type of the converter.</typeparam>
        /// <param name="data">The data to be converted.</param>
        /// <returns></returns>
        private delegate T ConverterMethod<T>(byte[] data);

        /// <summary>
        /// All offsets below are absolute stream positions unless noted. The catalogs map a tag id
        /// to the start of its 12-byte IFD entry.
        /// </summary>
        private readonly Stream _stream;
        private readonly BinaryReader _reader;
        /// <summary>
        /// Holds IFD0, Exif and GPS entries merged together. It stays null when no Exif data was
        /// found.
        /// </summary>
        private Dictionary<ushort, long> _ifd0Catalog;
        /// <summary>
        /// Stays null when the file has no IFD1, which means there is no thumbnail.
        /// </summary>
        private Dictionary<ushort, long> _ifd1Catalog;
        private bool _isLittleEndian;
        /// <summary>
        /// Base that every TIFF-relative offset is added to.
        /// </summary>
        private long _tiffHeaderStart;
        private uint _ifd1Offset;

        /// <summary>
        /// The reader opens this stream itself and closes it on Dispose. FileShare.ReadWrite lets
        /// the file be read while another process has it open for writing.
        /// </summary>
        public ExifReader(string fileName)
            : this(new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExifReader"/> class.
        /// </summary>
        /// <param name="stream">The stream to be used for reading the EXIF data.</param>
        /// <param name="throwOnExifError">if set to <c>true</c> throws an exception when the Exif data is invalid.</param>
        public ExifReader(Stream stream, bool throwOnExifError = false)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            if (!stream.CanSeek)
            {
                throw new InvalidOperationException("ExifReader requires a seekable stream.");
            }

            // Starts as big-endian because the JPEG marker and segment lengths read before the
            // TIFF header are big-endian. The TIFF header sets the real order later.
            _isLittleEndian = false;
            // Assumed true. Each failed check below clears it instead of throwing, unless
            // throwOnExifError is set.
            ExifDataExist = true;

            try
            {
                _stream = stream;
                _reader = new BinaryReader(_stream);

                // Checked inside the try, so an empty file opened by name is closed as well.
                if (stream.Length == 0)
                {
                    throw new ArgumentException("Stream length cannot be 0.");
                }

                // 0xFFD8 is the JPEG start-of-image marker.
                if (ReadUShort() != 0xffd8)
                {
                    if (throwOnExifError)
                    {
                        throw new InvalidOperationException("The file is not a valid JPEG image.");
                    }
                    
                    ExifDataExist = false;
                }

                ReadToExifStart();

                if (!ExifDataExist)
                {
                    return;
                }

                CreateTagIndex(throwOnExifError);
            }
            catch
            {
                // Closes the stream even when the caller passed it in, then rethrows the original
                // exception.
                Dispose();
                throw;
            }
        }

        #region Convert methods

        /// <summary>
        /// Gets the TIFF field length from data type.
        /// </summary>
        /// <param name="tiffDataType">Type of the TIFF data.</param>
        /// <returns></returns>
        private static byte GetTIFFFieldLength(ushort tiffDataType)
        {
            // Bytes per component for each TIFF type. An unknown type throws, and the exception
            // propagates out of GetTagBytes and GetTagValue.
            switch ((ExifDataTypes)tiffDataType)
            {
                case ExifDataTypes.UnsignedByte:
                case ExifDataTypes.ASCIIStrings:
                case ExifDataTypes.Undefined:
                case ExifDataTypes.SignedByte:
                    return 1;

                case ExifDataTypes.UnsignedShort:
                case ExifDataTypes.SignedShort:
                    return 2;

                case ExifDataTypes.UnsignedLong:
                case ExifDataTypes.SignedLong:
                case ExifDataTypes.SingleFloat:
                    return 4;

                case ExifDataTypes.UnsignedRational:
                case ExifDataTypes.SignedRational:
                case ExifDataTypes.DoubleFloat:
                    return 8;

                default:
                    throw new Exception(string.Format("Unknown TIFF data type: {0}", tiffDataType));
            }
        }

        /// <summary>
        /// Reads an U16 value.
        /// </summary>
        /// <returns>An U16 value.</returns>
        private ushort ReadUShort()
        {
            // Byte order follows _isLittleEndian at the time of the call.
            return ToUShort(ReadBytes(2));
        }

        /// <summary>
        /// Reads an U32 value.
        /// </summary>
        /// <returns></returns>
        private uint ReadUint()
        {
            return ToUint(ReadBytes(4));
        }

        /// <summary>
        /// Reads a string of a given byte length from the stream
        /// </summary>
        /// <returns></returns>
        private string ReadString(int chars)
        {
            byte[] stringBytes = ReadBytes(chars);

            return Encoding.UTF8.GetString(stringBytes, 0, stringBytes.Length);
        }

        /// <summary>
        /// Reads byte
        /// </summary>
        /// <param name="byteCount"></param>
        /// <returns></returns>
        private byte[] ReadBytes(int byteCount)
        {
            return _reader.ReadBytes(byteCount);
        }

        /// <summary>
        /// Reads a specified number of bytes from an offset of the TIFF header.
        /// </summary>
        /// <param name="tiffOffset">The TIFF offset.</param>
        /// <param name="byteCount">The byte count.</param>
        /// <returns></returns>
        private byte[] ReadBytes(ushort tiffOffset, int byteCount)
        {
            // Seeks relative to the TIFF header and restores the position afterwards, so
            // sequential reads continue where they were.
            long oldPos = _stream.Position;
            _stream.Seek(tiffOffset + _tiffHeaderStart, SeekOrigin.Begin);
            byte[] ret = _reader.ReadBytes(byteCount);
            _stream.Position = oldPos;
            return ret;
        }

        /// <summary>
        /// Converts a byte array to U16.
        /// </summary>
        /// <param name="data">The data to be converted.</param>
        /// <returns>An U16 value.</returns>
        private ushort ToUShort(byte[] data)
        {
            // Reverses the caller's array in place when the file order differs from the machine
            // order. Example: little-endian bytes 2A 00 on a little-endian machine are not
            // reversed and give 42.
            if (_isLittleEndian != BitConverter.IsLittleEndian)
            {
                Array.Reverse(data);
            }
            return BitConverter.ToUInt16(data, 0);
        }

        /// <summary>
        /// Converts a byte array to URational fraction.
        /// </summary>
        /// <param name="data">The data to be converted.</param>
        /// <returns>An array with 2 U32 values.</returns>
        private uint[] ToURationalFraction(byte[] data)
        {
            // The first 4 bytes are the numerator and the next 4 the denominator, each in file
            // byte order.
            byte[] numerator = new byte[4];
            byte[] denominator = new byte[4];

            Array.Copy(data, numerator, 4);
            Array.Copy(data, 4, denominator, 0, 4);

            uint numeratorUint = ToUint(numerator);
            uint denominatorUint = ToUint(denominator);

            return new uint[] { numeratorUint, denominatorUint };
        }

        /// <summary>
        /// Converts a byte array to URational.
        /// </summary>
        /// <param name="data">The data to be converted.</param>
        /// <returns>A double value.</returns>
        private double ToURational(byte[] data)
        {
            uint[] frac = ToURationalFraction(data);
            // Example: numerator 1 and denominator 250 give 0.004. A zero denominator gives
            // infinity or NaN from double division instead of throwing.
            return frac[0] / (double)frac[1];
        }

        /// <summary>
        /// Converts a byte array to Int32 array.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        private int[] ToRationalFraction(byte[] data)
        {
            byte[] numerator = new byte[4];
            byte[] denominator = new byte[4];

            Array.Copy(data, numerator, 4);
            Array.Copy(data, 4, denominator, 0, 4);

            int numeratorInt = ToInt(numerator);
            int denominatorInt = ToInt(denominator);

            return new int[] { numeratorInt, denominatorInt };
        }

        /// <summary>
        /// Converts the byte array to a rational.
        /// </summary>
        /// <param name="data">The data to be converted.</param>
        /// <returns>A double value.</returns>
        private double ToRational(byte[] data)
        {
            int[] frac = ToRationalFraction(data);
            return frac[0] / (double)frac[1];
        }

        /// <summary>
        /// Converts a byte array to a 32bit unsigned integer.
        /// </summary>
        /// <param name="data">The data to be converted.</param>
        /// <returns></returns>
        private uint ToUint(byte[] data)
        {
            if (_isLittleEndian != BitConverter.IsLittleEndian)
            {
                Array.Reverse(data);
            }
            return BitConverter.ToUInt32(data, 0);
        }

        /// <summary>
        /// Converts a byte array to a 32bit signed integer.
        /// </summary>
        /// <param name="data">The data to be converted.</param>
        /// <returns></returns>
        private int ToInt(byte[] data)
        {
            if (_isLittleEndian != BitConverter.IsLittleEndian)
            {
                Array.Reverse(data);
            }
            return BitConverter.ToInt32(data, 0);
        }

        /// <summary>
        /// Converts a byte array to a double.
        /// </summary>
        /// <param name="data">The data to be converted.</param>
        /// <returns></returns>
        private double ToDouble(byte[] data)
        {
            if (_isLittleEndian != BitConverter.IsLittleEndian)
            {
                Array.Reverse(data);
            }

            return BitConverter.ToDouble(data, 0);
        }

        /// <summary>
        /// Converts a byte array to a single.
        /// </summary>
        /// <param name="data">The data to be converted.</param>
        /// <returns></returns>
        private float ToSingle(byte[] data)
        {
            if (_isLittleEndian != BitConverter.IsLittleEndian)
            {
                Array.Reverse(data);
            }
            return BitConverter.ToSingle(data, 0);
        }

        /// <summary>
        /// Converts a byte array to a 16bit signed integer.
        /// </summary>
        /// <param name="data">The data to be converted.</param>
        /// <returns></returns>
        private short ToShort(byte[] data)
        {
            if (_isLittleEndian != BitConverter.IsLittleEndian)
            {
                Array.Reverse(data);
            }
            return BitConverter.ToInt16(data, 0);
        }

        /// <summary>
        /// Converts a byte array to a byte of possible 0, 1, -1 values.
        /// </summary>
        /// <param name="data">The data to be converted.</param>
        /// <returns></returns>
        private sbyte ToSByte(byte[] data)
        {
            // The byte is read as two's complement, so 0xFF gives -1 and 0x01 gives 1.
            return (sbyte)data[0];
        }

        /// <summary>
        /// Converts the given T value to an array of T.
        /// </summary>
        /// <typeparam name="T">the item type</typeparam>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        private static Array GetArray<T>(byte[] data, int elementLengthBytes, ConverterMethod<T> converter)
        {
            // Init the returned array.
            Array ret = new T[data.Length / elementLengthBytes];
            // One scratch buffer is reused. It is refilled before each converter call, so an
            // in-place reversal never carries into the next element. Trailing bytes that do not
            // fill a whole element are dropped; for example, 7 bytes of ushort give 3 elements.
            byte[] elementBytes = new byte[elementLengthBytes];
            for (int i = 0; i < data.Length / elementLengthBytes; i++)
            {
                Array.Copy(data, i * elementLengthBytes, elementBytes, 0, elementLengthBytes);
                ret.SetValue(converter(elementBytes), i);
            }

            return ret;
        }

        #endregion

        /// <summary>
        /// This method iterates through the file from the beginning until the Exif data section is found
        /// </summary>
        private void ReadToExifStart()
        {
            byte check;
            // Starts at 0 so the check below fails when the first byte read is not 0xFF.
            byte exifCheck = 0;
            // Each JPEG segment is 0xFF, a marker byte, then a big-endian length that counts its
            // own two bytes, hence the skip of length - 2 (APP0 with length 16 skips 14 more
            // bytes). Short-circuiting reads the marker only after a 0xFF. The loop stops at APP1
            // (0xE1) with the stream on APP1's length field. At end of stream ReadByte throws
            // EndOfStreamException, which the constructor rethrows after disposing.
            while ((check = _reader.ReadByte()) == 0xFF && (exifCheck = _reader.ReadByte()) != 0xE1)
            {
                // Exif tag not found, continue iterating through segments.
                ushort length = ReadUShort();
                _stream.Seek(length - 2, SeekOrigin.Current);
            }

            // If the tag is not found, Exif data section does not exists.
            if (check != 0xFF || exifCheck != 0xE1)
            {
                ExifDataExist = false;
            }
        }

        /// <summary>
        /// Creates a hashtable that will contain the offset of a tag for IFD0 and IFD1 if the information exists.
        /// </summary>
        private void CreateTagIndex(bool throwOnExifError)
        {
            // this is the length of the EXIF data section, not of interest
            ReadUShort();

            // EXIF since that is the format tag
            if (ReadString(4) != "Exif")
            {
                ExifDataExist = false;
                return;
            }

            // The position left by ReadToExifStart matters here. The order is the length field,
            // "Exif", two zero bytes, then the TIFF header.
            ushort padding = ReadUShort();

            // EXIF section must end with two 0 bytes
            if (padding != 0)
            {
                if (throwOnExifError)
                {
                    throw new InvalidDataException("Malformed Exif data.");
                }
             
                ExifDataExist = false;
                return;
            }

            // Start of TIFF header
            _tiffHeaderStart = _stream.Position;

            // Verify the byte order
            _isLittleEndian = (ReadString(2) == "II");

            // Must follow the byte-order read, so the 0x2A magic number is decoded in the file's
            // own order. Anything other than "II" is treated as big-endian.
            if (ReadUShort() != 0x2A)
            {
                if (throwOnExifError)
                {
                    throw new InvalidDataException("Error in TIFF data.");
                }

                ExifDataExist = false;
                return;
            }

            // Index of the 0th IFD - relative to the beginning of the TIFF header (i.e. 8 bytes into the tiff header)
            uint ifd0RelativeOffset = ReadUint();
            // The IFD0 offset is relative to the TIFF header start.
            _stream.Position = ifd0RelativeOffset + _tiffHeaderStart;

            // "IFD0 (primary image data) - width, orientation, shooting conditions, image data characteristics, image data storage information, recording offset, image data characteristics etc;"
            _ifd0Catalog = new Dictionary<ushort, long>();
            CatalogIfd(ref _ifd0Catalog);
            // CatalogIfd leaves the stream just past the last entry, where the 4-byte offset of
            // the next IFD sits. This read must come right after it, before any other seek.
            _ifd1Offset = ReadUint();

            // "Exif Sub Block - Version, shutter speed, aperture value, shooting mode, metering mode, white balance, a comment, etc;"
            // Try to find the exif ifd.
            uint exifIfdRelativeOffset;
            // The ExifIFD tag's value is the TIFF-relative offset of the Exif sub-IFD.
            if (!GetTagValue(_ifd0Catalog, (ushort)ExifTags.ExifIFD, out exifIfdRelativeOffset))
            {
                if (throwOnExifError)
                {
                    throw new Exception("Unable to locate Exif data");
                }

                ExifDataExist = false;
                return;
            }

            _stream.Position = exifIfdRelativeOffset + _tiffHeaderStart;
            // Exif entries go into the IFD0 catalog too. A tag id present in more than one IFD
            // keeps the offset cataloged last.
            CatalogIfd(ref _ifd0Catalog);

            // "GPS Sub Block - location, time and distance to subject;" 
            // Try to find GPS offsets.
            uint gpsIfdRelativeOffset;
            // GPS data is optional, so its absence is not an error.
            if (GetTagValue(_ifd0Catalog, (ushort)ExifTags.GPSIFDOffset, out gpsIfdRelativeOffset))
            {
                _stream.Position = gpsIfdRelativeOffset + _tiffHeaderStart;
                CatalogIfd(ref _ifd0Catalog);
            }

            // A zero next-IFD offset means there is no IFD1.
            if (_ifd1Offset != 0x00000000)
            {
                _stream.Position = _ifd1Offset + _tiffHeaderStart;
                _ifd1Catalog = new Dictionary<ushort, long>();
                CatalogIfd(ref _ifd1Catalog);
            }
        }

        /// <summary>
        /// Attepts to find and convert the Exif tag value
        /// </summary>
        /// <typeparam name="T">Expected type</typeparam>
        /// <param name="tag">The requested tag</param>
        /// <param name="result">Result. Default type if cannot be converted.</param>
        public bool GetTagValue<T>(ExifTags tag, out T result)
        {
            return GetTagValue<T>((ushort)tag, out result);
        }

        /// <summary>
        /// Attepts to find and convert the Exif tag value
        /// </summary>
        /// <typeparam name="T">Expected type</typeparam>
        /// <param name="tagId">The requested tag</param>
        /// <param name="result">Result. Default type if cannot be converted.</param>
        public bool GetTagValue<T>(ushort tagId, out T result)
        {
            // Public lookups search only the merged IFD0/Exif/GPS catalog, never IFD1.
            return GetTagValue(_ifd0Catalog, tagId, out result);
        }

        /// <summary>
        /// Gets the value of the given tag.
        /// </summary>
        /// <typeparam name="T">Expected type of the tag</typeparam>
        /// <param name="tagId">The requested tag.</param>
        /// <param name="result">The result. Default type if cannot be converted.</param>
        private bool GetTagValue<T>(Dictionary<ushort, long> tagDictionary, ushort tagId, out T result)
        {
            // Returns false with default(T) when the tag is absent. The (T) casts below unbox, so
            // T must match the converted value's type exactly: an UnsignedShort tag reads as
            // ushort (or its mapped enum), not int, or InvalidCastException is thrown. With T as
            // object every cast succeeds.
            ushort datatype;
            uint comps;

            byte[] data = GetTagBytes(tagDictionary, tagId, out datatype, out comps);
            if (data == null)
            {
                result = default (T);
                return false;
            }

            byte length = GetTIFFFieldLength(datatype);

            // Give the method the correct type depending on given data
            switch ((ExifDataTypes)datatype)
            {
                case ExifDataTypes.UnsignedByte: // (taken to be unsigned integer [0 - 255])
                    if (comps == 1)
                    {
                        // This one IS an unsigned integer [0 - 255]
                        result = (T)ConvertValue(tagId, data[0]);
                    }
                    else
                    {
                        // This one may not be an unsigned integer [0 - 255] but will be left as one regardless
                        result = (T)ConvertValue(tagId, data);
                    }
                    return true;

                case ExifDataTypes.ASCIIStrings: // (taken to be a UTF8 string)
                    string potentialUTF = Encoding.UTF8.GetString(data, 0, data.Length);

                    int indexNull = potentialUTF.IndexOf('\0');
                    // TIFF tags can be re-used when singular for space, so anything after the terminating null is ignored.
                    if (indexNull != -1)
                    {
                        potentialUTF = potentialUTF.Substring(0, indexNull);
                    }

                    // Only ASCII tags can be read as DateTime. The result is ToDateTime's success,
                    // so a zeroed date returns false with DateTime.MinValue.
                    if (typeof(T) == typeof(DateTime))
                    {
                        DateTime conDate;
                        bool success = ToDateTime(potentialUTF, out conDate);
                        result = (T)(object)conDate;
                        return success;
                    }

                    result = (T)(object)potentialUTF;
                    return true;

                case ExifDataTypes.UnsignedShort: // (taken to be unsigned integer [0 - 65535])
                    if (comps == 1)
                    {
                        // This can be an [0 - 65535] number
                        result = (T)ConvertValue(tagId, ToUShort(data));
                    }
                    else
                    {
                        // This can't be an [0 - 65535] number, but the user will not be expecting an [0 - 65535] number
                        result = (T)ConvertValue(tagId, GetArray(data, length, new ConverterMethod<ushort>(ToUShort)));
                    }
                    return true;

                case ExifDataTypes.UnsignedLong: // (taken to be unsigned integer [0 - 4294967295])
                    if (comps == 1)
                    {
                        // This is an [0 - 4294967295] number
                        result = (T)ConvertValue(tagId, ToUint(data));
                    }
                    else
                    {
                        // This isn't an [0 - 4294967295] number
                        result = (T)ConvertValue(tagId, GetArray(data, length, new ConverterMethod<uint>(ToUint)));
                    }
                    return true;

                case ExifDataTypes.UnsignedRational: // (taken to be double)
                    if (comps == 1)
                    {
                        // catch the case of someone looking for a int[2] result
                        if (typeof(T).IsArray)
                        {
                            // Asking for an array type gives the raw pair as uint[], e.g. {1, 250}
                            // instead of 0.004.
                            result = (T)ConvertValue(tagId, ToURationalFraction(data));
                        }
                        else
                        {
                            result = (T)ConvertValue(tagId, ToURational(data));
                        }
                    }
                    else
                    {
                        result = (T)ConvertValue(tagId, GetArray(data, length, new ConverterMethod<double>(ToURational)));
                    }
                    return true;

                case ExifDataTypes.SignedByte: // (taken to be signed integer [-1 - 1])
                    if (comps == 1)
                    {
                        result = (T)ConvertValue(tagId, ToSByte(data));
                    }
                    else
                    {
                        result = (T)ConvertValue(tagId, GetArray(data, length, new ConverterMethod<sbyte>(ToSByte)));
                    }
                    return true;

                case ExifDataTypes.Undefined: // (taken to be string [ASCII])
                    if (comps == 1)
                    {
                        // catch the case of byte used for e.g. Exif version.
                        result = (T)ConvertValue(tagId, data[0]);
                    }
                    else
                    {
                        result = (T)ConvertValue(tagId, data);
                    }
                    return true;

                case ExifDataTypes.SignedShort: // (taken to be signed integer [-32768 - 32767])
                    if (comps == 1)
                    {
                        result = (T)ConvertValue(tagId, ToShort(data));
                    }
                    else
                    {
                        result = (T)ConvertValue(tagId, GetArray(data, length, new ConverterMethod<short>(ToShort)));
                    }
                    return true;

                case ExifDataTypes.SignedLong: // (taken to be signed integer [-2147483648 - 2147483647])
                    if (comps == 1)
                    {
                        result = (T)ConvertValue(tagId, ToInt(data));
                    }
                    else
                    {
                        result = (T)ConvertValue(tagId, GetArray(data, length, new ConverterMethod<int>(ToInt)));
                    }
                    return true;

                case ExifDataTypes.SignedRational: // (taken to be double)
                    if (comps == 1)
                    {
                        // catch the case of someone looking for a int[2] result
                        if (typeof(T).IsArray)
                        {
                            // Same as the unsigned case, but the pair is int[].
                            result = (T)ConvertValue(tagId, ToRationalFraction(data));
                        }
                        else
                        {
                            result = (T)ConvertValue(tagId, ToRational(data));
                        }
                    }
                    else
                    {
                        result = (T)ConvertValue(tagId, GetArray(data, length, new ConverterMethod<double>(ToRational)));
                    }
                    return true;

                case ExifDataTypes.SingleFloat: // (taken to be single)
                    if (comps == 1)
                    {
                        result = (T)ConvertValue(tagId, ToSingle(data));
                    }
                    else
                    {
                        result = (T)ConvertValue(tagId, GetArray(data, length, new ConverterMethod<float>(ToSingle)));
                    }
                    return true;

                case ExifDataTypes.DoubleFloat: // (taken to be double)
                    if (comps == 1)
                    {
                        result = (T)ConvertValue(tagId, ToDouble(data));
                    }
                    else
                    {
                        result = (T)ConvertValue(tagId, GetArray(data, length, new ConverterMethod<double>(ToDouble)));
                    }
                    return true;
            }

            throw new InvalidDataException(string.Format("Unknown TIFF data type: {0}", datatype));
        }

        /// <summary>
        /// Converts a value to the type of the property if the given tag
        /// </summary>
        /// <param name="tagId">The tag id.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private object ConvertValue(ushort tagId, object value)
        {
            // Enum casts here unbox the raw value, so the tag's stored type must suit the enum.
            // ExposureProgram goes through Convert.ToInt16 instead.
            switch ((ExifTags)tagId)
            {
                case ExifTags.Orientation:
                    return (ExifOrientation)value;

                case ExifTags.ColorSpace:
                    return (ExifColorSpace)value;

                case ExifTags.ExposureProgram:
                    return (ExifExposureProgram)Convert.ToInt16(value);

                case ExifTags.SceneCaptureType:
                    return (ExifSceneCaptureType)value;

                case ExifTags.ExposureMode:
                    return (ExifExposureMode)value;

                case ExifTags.WhiteBalance:
                    return (ExifWhiteBalance)value;

                case ExifTags.CustomRendered:
                    // Any value above 1 is clamped to 1, e.g. 2 becomes 1. The boxed value must be
                    // a ushort.
                    ushort customRendered = Math.Min((ushort)1, (ushort)value);
                    return (ExifCustomRendered)customRendered;

                case ExifTags.ResolutionUnit:
                    return (ExifResolutionUnit)value;

                case ExifTags.SensingMethod:
                    return (ExifSensingMethod)value;

                case ExifTags.YCbCrPositioning:
                    return (ExifYCbCrPositioning)value;

                case ExifTags.ComponentsConfiguration:
                    // Make string from Exif component values. 0 = -, 1 = Y, 2 = Cb, 3 = Cr, 4 = R, 5 = G, 6 = B.
                    StringBuilder conf = new StringBuilder();
                    byte[] confValues = (byte[])value;

                    for (byte i = 0; i < confValues.Length; i++)
                    {
                        switch (confValues[i])
                        {
                            case 0: continue;
                            case 1: conf.Append("Y"); continue;
                            case 2: conf.Append("Cb"); continue;
                            case 3: conf.Append("Cr"); continue;
                            case 4: conf.Append("R"); continue;
                            case 5: conf.Append("G"); continue;
                            case 6: conf.Append("B"); continue;
                        }
                    }
                    return conf.ToString();

                case ExifTags.Flash:
                    // Flash values not defined in ExifFlashMode come back as NoFlash.
                    if (!Enum.IsDefined(typeof(ExifFlashMode), value))
                    {
                        return ExifFlashMode.NoFlash;
                    }
                    return (ExifFlashMode)value;

                case ExifTags.MeteringMode:
                    return (ExifMeteringMode)value;

                default:
                    // Remaining byte arrays (Undefined, or multi-component UnsignedByte) are
                    // returned as ASCII strings, so callers asking for byte[] get a cast failure.
                    if (value is byte[])
                    {
                        value = Encoding.ASCII.GetString((byte[])value);
                    }
                    return value;
            }
        }

        /// <summary>
        /// Regex check for nulled DateTime exif value "0000:00:00 00:00:00".
        /// </summary>
        private static readonly Regex _nullDateTimeMatcher = new Regex(@"^[\s0]{4}[:\s][\s0]{2}[:\s][\s0]{5}[:\s][\s0]{2}[:\s][\s0]{2}$");

        /// <summary>
        /// Converts the Exif date string to a DateTime. Returns false if the string is empty or a nulled datetime (represented by all zeroes).
        /// </summary>
        /// <param name="str">string to convert</param>
        /// <param name="result">Result.</param>
        /// <returns></returns>
        public static bool ToDateTime(string str, out DateTime result)
        {
            // Blank fields count as a nulled date as well as zeroes.
            if (string.IsNullOrEmpty(str) || _nullDateTimeMatcher.IsMatch(str))
            {
                result = DateTime.MinValue;
                return false;
            }
            else
            {
                // A 10-character string is parsed as a date only, e.g. "2010:05:17". Anything else
                // must be exactly "yyyy:MM:dd HH:mm:ss". Other text returns false with
                // DateTime.MinValue.
                if (str.Length == 10)
                {
                    return DateTime.TryParseExact(str, "yyyy:MM:dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out result);
                }
                else
                {
                    return DateTime.TryParseExact(str, "yyyy:MM:dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out result);
                }
            }
        }

        /// <summary>
        /// Gets the bytes of the given tag.
        /// </summary>
        /// <param name="tagID">The tagID.</param>
        /// <param name="tiffDataType">Type of the tiff data.</param>
        /// <param name="numberOfComponents">The number of components of the field.</param>
        /// <returns></returns>
        private byte[] GetTagBytes(Dictionary<ushort, long> tagDictionary, ushort tagID, out ushort tiffDataType, out uint numberOfComponents)
        {
            // Stream, reader and catalog must be valid for the method to run.
            if (_stream == null || _reader == null || tagDictionary == null || !tagDictionary.ContainsKey(tagID))
            {
                tiffDataType = 0;
                numberOfComponents = 0;
                return null;
            }

            // Move to the tag offset
            long offset = tagDictionary[tagID];
            // Catalog offsets are absolute. An entry is 2 bytes tag id, 2 bytes type, 4 bytes
            // count and 4 bytes value or offset. The stream is left moved, and later readers set
            // the position themselves.
            _stream.Position = offset;

            ushort tagIdr = ReadUShort();

            // Tag ID reread. It must obviously be the same, if not something has gone wrong.
            if (tagIdr != tagID)
            {
                throw new InvalidOperationException("Tag number is not at expected offset.");
            }

            // Get the data type that assigns how the bytes are to be parsed.
            tiffDataType = ReadUShort();

            // Get the number of components, used as an multiplier.
            numberOfComponents = ReadUint();

            // Read what is assumed to be the data portion of the IFD (see http://partners.adobe.com/public/developer/en/tiff/TIFF6.pdf)
            byte[] tagData = ReadBytes(4);

            // Find out how much data is actually to be read, the tiffDataType and numberOfComponents fields dictates what size each component, the number of components and thus the total of which to read
            long dataLength = (long)numberOfComponents * GetTIFFFieldLength(tiffDataType);

            // The data cannot be longer than the stream it is stored in.
            if (dataLength > _stream.Length || dataLength > int.MaxValue)
            {
                // Example: 3 rationals give 24 bytes. A length beyond the stream makes the tag
                // read as missing.
                return null;
            }

            int toRead = (int)dataLength;

            // Check if the within the previously retrieved data portion, the last 4 bytes is actually an offset to the real segment (figures)
            if (toRead > 4)
            {
                // Value is stored as an offset.
                ushort offsetts = ToUShort(tagData);
                // The offset is the first ushort decoded from the 4-byte field, taken relative to
                // the TIFF header.
                return ReadBytes(offsetts, toRead);
            }

            // Trims the inline field to the real length, e.g. one ushort gives 2 bytes. A count of
            // 0 gives an empty array.
            Array.Resize(ref tagData, toRead);
            return tagData;
        }

        /// <summary>
        /// Catalogs the specified IFD.
        /// </summary>
        /// <param name="tagOffsets">The tag offsets.</param>
        private void CatalogIfd(ref Dictionary<ushort, long> tagOffsets)
        {
            // Records the start of each 12-byte entry; the tag id has just been read, hence - 2. A
            // repeated id overwrites the earlier offset. The stream ends just past the last entry.
            ushort numberOfEntries = ReadUShort();
            for (ushort i = 0; i < numberOfEntries; i++)
            {
                ushort tagIdr = ReadUShort();
                tagOffsets[tagIdr] = _stream.Position - 2;

                // Skip the data type, the component count and the data portion.
                _stream.Seek(10, SeekOrigin.Current);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the specified image has exif metadata.
        /// </summary>
        /// <value><c>true</c> if the specified image has exif metadata; otherwise, <c>false</c>.</value>
        public bool ExifDataExist
        {
            // When false, the catalogs are null and every lookup returns false.
            get;
            private set;
        }

        /// <summary>
        /// Gets all the existing Exif data in key-value dictionary. The key is the exif id and the value is the data portion value.
        /// </summary>
        /// <returns></returns>
        public IDictionary<ExifTags, object> GetAllExistingData()
        {
            // Tries every ExifTags value against the merged catalog. With T as object, each
            // present tag comes back in its converted type. Exceptions from a malformed entry
            // propagate.
            Dictionary<ExifTags, object> results = new Dictionary<ExifTags, object>();

            object value;
            foreach(ExifTags tag in Enum.GetValues(typeof(ExifTags)))
            {
                if (GetTagValue(tag, out value))
                {
                    // Check for date
                    if (value is string && ((string)value).Contains(':'))
                    {
                        // Turns strings shaped like "yyyy:MM:dd HH:mm:ss" into DateTime. Parts
                        // that parse but are out of range, e.g. the zeroed "0000:00:00 00:00:00",
                        // leave the string as it is.
                        string[] line = ((string)value).Split(' ');
                        if (line.Length == 2)
                        {
                            string date = line[0];
                            string time = line[1];

                            string[] dateParts = date.Split(':');
                            if (dateParts.Length == 3)
                            {
                                int year, day, month;
                                if (int.TryParse(dateParts[0], out year) &&
                                    int.TryParse(dateParts[1], out month) &&
                                    int.TryParse(dateParts[2], out day))
                                {
                                    string[] timeParts = time.Split(':');
                                    if (timeParts.Length == 3)
                                    {
                                        int hour, min, sec;
                                        if (int.TryParse(timeParts[0], out hour) &&
                                            int.TryParse(timeParts[1], out min) &&
                                            int.TryParse(timeParts[2], out sec))
                                        {
                                            try
                                            {
                                                value = new DateTime(year, month, day, hour, min, sec);
                                            }
                                            catch (ArgumentOutOfRangeException)
                                            {
                                                // The string is kept.
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    results.Add(tag, value);
                }
            }

            return results;
        }

        /// <summary>
        /// Gets embedded jpeg thumbnail bytes.
        /// </summary>
        /// <returns>Returns a byte array containing the thumbnail JPEG image or null if no thumbnail image exists.</returns>
        public byte[] GetJpegThumbnailBytes()
        {
            if (_ifd1Catalog == null)
            {
                return null;
            }

            ushort thumbCompression;
            if (!GetTagValue(_ifd1Catalog, (ushort)ExifTags.Compression, out thumbCompression))
            {
                return null;
            }

            // Compression 6 marks JPEG thumbnail data. Other compressions return null.
            if (thumbCompression != 6)
            {
                // Can only get embedded thumbnail for JPEG
                return null;
            }

            uint thumbnailOffset;
            if (!GetTagValue(_ifd1Catalog, (ushort)ExifTags.ThumbOffset, out thumbnailOffset))
            {
                return null;
            }

            uint thumbnailSize;
            if (!GetTagValue(_ifd1Catalog, (ushort)ExifTags.ThumbSize, out thumbnailSize))
            {
                return null;
            }

            // Scans forward from this position for the first FF D8 start-of-image pair.
            _stream.Position = thumbnailOffset;
            int currentByte;
            int prevByte = -1;
            while ((currentByte = _stream.ReadByte()) != -1)
            {
                if (prevByte == 0xFF && currentByte == 0xD8)
                {
                    break;
                }
                prevByte = currentByte;
            }

            // The loop ends either on the pair or at end of stream (-1). currentByte tells which.
            if (currentByte != 0xD8)
            {
                return null;
            }

            // Put position back 2 bytes to include FFD8 header
            _stream.Position -= 2;

            // The thumbnail must fit within the remaining part of the stream.
            if (thumbnailSize > _stream.Length - _stream.Position)
            {
                return null;
            }

            // Read thumbnail bytes to buffer:
            byte[] thumbnailBytes = new byte[thumbnailSize];
            _stream.Read(thumbnailBytes, 0, (int)thumbnailSize);

            // Skip any trailing 0xFF bytes at the end of the buffer:
            int ix = (int)thumbnailSize - 1;
            while (ix > 0 && thumbnailBytes[ix] == 0xFF) ix--;

            // Verify thumbnail JPEG ends with FFD9;
            if (ix <= 0 || thumbnailBytes[ix] != 0xD9 || thumbnailBytes[ix - 1] != 0xFF)
            {
                return null;
            }

            return thumbnailBytes;
        }

        /// <summary>
        /// Closes the stream even when the caller supplied it.
        /// </summary>
        public void Dispose()
        {
            if (_reader != null)
            {
                _reader.Close();
            }

            if (_stream != null)
            {
                _stream.Close();
            }
        }
    }
}
