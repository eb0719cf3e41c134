/*
 * Loads a lookup from TAC strings to phones out of an encrypted, gzip-compressed XML file.
 * phoneTac elements are matched to known phones through an index keyed by (AutoPk, FamilyId). tac
 * elements become placeholder phones with an empty Id and only model and vendor set. Phone TACs
 * load before plain TACs, so a TAC listed in both ends up mapped to the placeholder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using Common.Resources;
using Zalvetor.PhoneFilter.Data;
using Zalvetor.PhoneFilter.Data.IO;

namespace Zalvetor.PhoneFilter.Client.Utils.Tacs
{
    public class TacContainer
    {
        private readonly Dictionary<string, Phone> _tacs = new Dictionary<string, Phone>();
        private readonly PhoneIndex _index;

        /// <summary>
        /// Six to eight digits spanning the whole string; IsValidTac checks format only, not
        /// whether the TAC is loaded.
        /// </summary>
        private Regex _validTacRegex = new Regex(@"^[0-9]{6,8}$");

        public TacContainer(string path, IEnumerable<Phone> phones)
        {
            _index = new PhoneIndex(phones);
            LoadTacs(path);
        }

        private void LoadTacs(string path)
        {
            using (new Timer("Loading Tac files"))
            {
                // The streams are layered as file, then decryption, then decompression, and they
                // are disposed in reverse order.
                using (var fs = File.OpenRead(path))
                using (var crypto = new EncryptedStream(fs, System.Security.Cryptography.CryptoStreamMode.Read))
                using (var gzip = new GZipStream(crypto, CompressionMode.Decompress))
                {
                    var el = XElement.Load(gzip);

                    LoadPhoneTacs(el.Elements("phoneTac"));
                    LoadNormalTacs(el.Elements("tac"));
                }
            }
        }

        private void LoadNormalTacs(IEnumerable<XElement> elements)
        {
            foreach (var el in elements)
            {
                string model = el.Attribute("model").Value;
                string vendor = el.Attribute("vendor").Value;

                Phone p = new Phone
                {
                    Id = Guid.Empty,
                    Model = model,
                    Vendor = vendor
                };

                InsertTacs(el, p);
            }
        }

        private void LoadPhoneTacs(IEnumerable<XElement> elements)
        {
            foreach (var el in elements)
            {
                int autoPk = Convert.ToInt32(el.Attribute("autoPk").Value);
                int familyId = Convert.ToInt32(el.Attribute("familyId").Value);

                // Family ids above 10000 are reduced by 10000 before matching, so 10005 becomes 5.
                if (familyId > 10000)
                    familyId -= 10000;

                var phone = _index.Get(autoPk, familyId);

                // Phones missing from the index are skipped, and their TACs are not stored.
                if (phone == null)
                {
                    continue;
                }

                InsertTacs(el, phone);
            }
        }

        private void InsertTacs(XElement el, Phone p)
        {
            // The element text is a comma-separated TAC list; empty entries are dropped, but
            // entries aren't trimmed.
            string[] elmtacs = el.Value.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var tac in elmtacs)
            {
                // Assignment overwrites, so a repeated TAC keeps the last phone loaded for it.
                _tacs[tac] = p;
            }
        }

        public Phone Get(string tac)
        {
            Phone phone;

            if (_tacs.TryGetValue(tac, out phone))
                return phone;

            // An unknown TAC gives null rather than throwing.
            return null;
        }

        public bool IsValidTac(string tac)
        {
            return _validTacRegex.IsMatch(tac);
        }

        private class PhoneIndex
        {
            private readonly Dictionary<Tuple<int, int>, Phone> _autoPkFamilyIdToPhone = new Dictionary<Tuple<int, int>, Phone>();

            public PhoneIndex(IEnumerable<Phone> phones)
            {
                foreach (var p in phones)
                {
                    // Phones sharing an (AutoPk, FamilyId) pair overwrite each other, so the last
                    // one wins.
                    _autoPkFamilyIdToPhone[new Tuple<int, int>(p.AutoPk, p.FamilyId)] = p;
                }
            }

            public Phone Get(int autoPk, int familyId)
            {
                Phone p;
                if (_autoPkFamilyIdToPhone.TryGetValue(new Tuple<int, int>(autoPk, familyId), out p))
                    return p;

                return null;
            }
        }
    }
}
