using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.ComponentModel;

namespace LorroTix.IO
{
    /// <summary>
    /// This struct contains a file extension. The extension might be in format
    /// 'jpg', '.jpg', '*.jpg'.
    /// </summary>
    [TypeConverter(typeof(FileExtensionTypeConverter))]
    [Serializable]
    public struct FileExtension
    {
        /// <summary>
        /// Empty file extension.
        /// </summary>
        public static readonly FileExtension Empty;
        /// <summary>
        /// Always lowercase and interned, without a leading "." or "*.". default(FileExtension)
        /// skips the constructor, so this is null there rather than empty as in Empty.
        /// </summary>
        private readonly string _extension;

        /// <summary>
        /// Invalid characters in the extension.
        /// </summary>
        private static readonly HashSet<char> _invalidChars;

        /// <summary>
        /// _invalidChars must be filled before Empty is built, because the constructor checks
        /// against it.
        /// </summary>
        static FileExtension()
        {
            _invalidChars = new HashSet<char>(Path.GetInvalidFileNameChars());

            // A dot is not a part of the file name. The FileExtension is designed to represent only the file extension.
            // Therefore a dot is considered as well as an invalid char.
            _invalidChars.Add('.');

            Empty = new FileExtension(string.Empty);
        }
        
        /// <summary>
        /// Contructs an extenion from the given extension.
        /// </summary>
        /// <param name="extension">The extension.</param>
        public FileExtension(string extension)
        {
            if (extension == null)
            {
                throw new ArgumentNullException("extension");
            }

            // Continue only if the extesion is valid.
            if (extension.StartsWith("*."))
            {
                // Only one prefix is stripped. "*.JPG" and ".jpg" both give "jpg", while "..jpg"
                // keeps a dot and is rejected below.
                this._extension = string.Intern(extension.Substring(2).ToLower());
            }
            else if (extension.StartsWith("."))
            {
                this._extension = string.Intern(extension.Substring(1).ToLower());
            }
            else
            {
                this._extension = string.Intern(extension.ToLower());
            }

            // Rejects invalid file name characters and any remaining dot, so "tar.gz" throws
            // InvalidDataException.
            if (ContainsInvalidExtensionChars(_extension))
            {
                throw new InvalidDataException(string.Format("The extension '{0}' has invalid characters", _extension));
            }
        }

        /// <summary>
        /// Determines whether the given extension contains any invalid chars.
        /// </summary>
        /// <param name="extension">The extension.</param>
        /// <returns></returns>
        private bool ContainsInvalidExtensionChars(string extension)
        {
            foreach (char ch in extension)
            {
                if (_invalidChars.Contains(ch))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the raw extension in format 'jpg'.
        /// </summary>
        /// <value>The raw extension in format 'jpg'.</value>
        public string Extension
        {
            get
            {
                return _extension;
            }
        }

        /// <summary>
        /// Gets the full extension in format '.jpg'.
        /// </summary>
        /// <value>The extension in format '.jpg'.</value>
        public string FullExtension
        {
            get
            {
                return '.' + _extension;
            }
        }

        /// <summary>
        /// Gets the wildcard extension format, for instance "*.jpg".
        /// </summary>
        /// <value>The extension in wildcard format.</value>
        public string ExtensionFormat
        {
            get
            {
                return "*." + _extension;
            }
        }

        /// <summary>
        /// Returns the file extension in form 'jpg'.
        /// </summary>
        /// <returns>
        /// Returns the file extension in form 'jpg'.
        /// </returns>
        public override string ToString()
        {
            return _extension;
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object"/> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object"/> to compare with this instance.</param>
        /// <returns><c>true</c> if the specified <see cref="System.Object"/> is equal to this instance; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            // Compares normalized strings, so ".JPG" equals "*.jpg".
            return obj is FileExtension ? _extension == ((FileExtension)obj)._extension : false;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. </returns>
        public override int GetHashCode()
        {
            // Uses the same string as Equals, so equal values hash alike. default(FileExtension)
            // has a null string and hashes to 0.
            return _extension == null ? 0 : _extension.GetHashCode();
        }

        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="item1">The item1.</param>
        /// <param name="item2">The item2.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator ==(FileExtension item1, FileExtension item2)
        {
            // Same result as Equals, since both compare the normalized extension.
            return item1.Extension == item2.Extension;
        }

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="item1">The item1.</param>
        /// <param name="item2">The item2.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator !=(FileExtension item1, FileExtension item2)
        {
            return item1.Extension != item2.Extension;
        }

        /// <summary>
        /// Gets the file extension from the given file path.
        /// </summary>
        /// <param name="path">The file path to the file.</param>
        /// <returns>Returns a new file extension.</returns>
        public static FileExtension FromFilePath(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            // Path.GetExtension returns only the last extension, so "a.tar.gz" gives "gz". A path
            // without an extension gives an empty string, which equals Empty.
            return new FileExtension(Path.GetExtension(path));
        }
    }
}
