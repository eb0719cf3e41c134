using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;
using Zalvetor.PhoneFilter.Client.Utils;
using Zalvetor.PhoneFilter.Client.Utils.PhoneSupport;
using Zalvetor.PhoneFilter.Client.Utils.Tacs;
using Zalvetor.PhoneFilter.Data.Definition;
using Zalvetor.PhoneFilter.Data.IO;

namespace Security.Tests.Client
{
    /// <summary>
    /// The client's data files as they ship next to its exe, read by the client's own classes.
    /// </summary>
    public class ClientDataTests
    {
        /// <summary>
        /// The data files must be copied into the test output folder, just as they ship next to the
        /// exe.
        /// </summary>
        private static readonly string RunPath = AppDomain.CurrentDomain.BaseDirectory;

        [Fact]
        public void TacLookupOnTheShippedFilesFindsPhonesTacOnlyPhonesAndNothingForUnknownOrInvalidTacs()
        {
            // As the client's start builds it: the phones read against the catalogue, then the TACs.
            var phones = PhoneReader.ReadPhones(Path.Combine(RunPath, "phones.xml"), new Questions()).ToList();
            var tacs = new TacContainer(Path.Combine(RunPath, "tacs.proccesed.d"), phones);

            var known = tacs.Get("35123401");
            Assert.Contains(known, phones);
            Assert.Equal(Tuple.Create(1001, 42), Tuple.Create(known.AutoPk, known.FamilyId));
            Assert.False(known.IsTacOnly);

            // A TAC whose phone is not in the list gives a separate phone marked TAC-only, which
            // still carries a vendor and model.
            var tacOnly = tacs.Get("35999902");
            Assert.DoesNotContain(tacOnly, phones);
            Assert.True(tacOnly.IsTacOnly);
            Assert.Equal("Dunmore D7", tacOnly.Vendor + " " + tacOnly.Model);

            // A well-formed TAC with no entry is valid yet gives null. Letters, or a length other
            // than eight, make a TAC invalid.
            Assert.True(tacs.IsValidTac("35000000"));
            Assert.Null(tacs.Get("35000000"));
            Assert.False(tacs.IsValidTac("3512AB01"));
            Assert.False(tacs.IsValidTac("12345"));
        }

        [Fact]
        public void ShippedCapabilitiesKeepAnEscapedCommaInsideItsCell()
        {
            // A comma written as \, stays in its cell as the [!] marker, so the row keeps one cell
            // per header (one cell too many would throw).
            var rows = new CsvReader(File.ReadAllText(Path.Combine(RunPath, "capabilities.csv")))
                .Read<Dictionary<string, string>>((cells, line) =>
                {
                    // Only these four columns are copied into each row; any other columns are
                    // ignored.
                    foreach (var column in new[] { "model_id", "family_id", "cable_names", "using_client" })
                        cells[column] = line[column];
                })
                .ToList();

            var sample = Assert.Single(rows);
            Assert.Equal("1001 42", sample["model_id"] + " " + sample["family_id"]);
            Assert.Equal("CA-42[!] DKU-2", sample["cable_names"]);
            Assert.Equal("N", sample["using_client"]);
        }

        [Fact]
        public void ZipServiceArchivesEveryFileOfTheFolder()
        {
            // Unique temp names keep repeated or parallel runs from sharing a folder or an
            // archive.
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(folder, "old"));
            File.WriteAllText(Path.Combine(folder, "client.log"), "started");
            File.WriteAllText(Path.Combine(folder, "old", "client.1.log"), "stopped");
            var output = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip");
            bool? canceled = null;
            var service = new ZipService();
            // If Finish never fires, canceled stays null and Assert.False fails. The checks below
            // rely on Zip having written the archive and raised Finish before it returns.
            service.Finish += c => canceled = c;

            service.Zip(folder, output, 9);

            using (var zip = new ZipFile(output))
            {
                var entries = zip.Cast<ZipEntry>().ToDictionary(e => e.Name, e => new StreamReader(zip.GetInputStream(e)).ReadToEnd());
                Assert.Equal(2, entries.Count);
                // Entry names are relative to the folder, with forward slashes for subfolders.
                Assert.Equal("started", entries["client.log"]);
                Assert.Equal("stopped", entries["old/client.1.log"]);
            }
            Assert.False(canceled);
            Directory.Delete(folder, true);
            File.Delete(output);
        }
    }
}
