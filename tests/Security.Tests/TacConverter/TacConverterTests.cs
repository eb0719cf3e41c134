using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Xml.Linq;
using Xunit;
using Zalvetor.PhoneFilter.Data.IO;

namespace Security.Tests.TacConverter
{
    /// <summary>
    /// Tests here run alone because they change Environment.CurrentDirectory, which is
    /// process-wide.
    /// </summary>
    [CollectionDefinition("WorkingFolder", DisableParallelization = true)]
    public class WorkingFolderCollection
    {
    }

    [Collection("WorkingFolder")]
    public class TacConverterTests
    {
        [Fact]
        public void ConverterWritesEncryptedGzippedTacsGroupedByPhoneAndByModel()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tacs.xml"), Path.Combine(folder, "tacs.xml"));
            var previous = Environment.CurrentDirectory;
            try
            {
                Environment.CurrentDirectory = folder;
                // The converter runs with no arguments, inside the folder holding the copied
                // tacs.xml.
                Assembly.Load("Zalvetor.PhoneFilter.TacConverter").EntryPoint.Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                // Restored in finally so a failing converter leaves later tests in the right
                // folder.
                Environment.CurrentDirectory = previous;
            }

            XElement tacs;
            // The output is read back in reverse order: decrypt, then decompress.
            using (var file = File.OpenRead(Path.Combine(folder, "tacs.proccesed.d")))
            using (var crypto = new EncryptedStream(file, CryptoStreamMode.Read))
            using (var gzip = new GZipStream(crypto, CompressionMode.Decompress))
            {
                tacs = XElement.Load(gzip);
            }
            Directory.Delete(folder, true);

            // The family id above 10000 is skipped, so its code lands under its model; the
            // associated code that Acme A100 repeats is not written again.
            var groups = tacs.Elements().Select(e => e.Name.LocalName + " " + string.Join(" ", e.Attributes().Select(a => a.Value)) + " " + string.Join(",", e.Value.Split(',').OrderBy(t => t)));
            // Groups and the codes inside each are both sorted, so write order is not asserted.
            Assert.Equal(new[] { "phoneTac 1001 42 35123401,35123402", "phoneTac 1003 44 35123601", "tac D7 Dunmore 35999901,35999902", "tac S5 Brightel 35123701" }, groups.OrderBy(g => g));
        }
    }
}
