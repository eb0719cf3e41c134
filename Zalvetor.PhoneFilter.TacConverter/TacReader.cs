/*
 * Converts tacs.xml into a gzip-compressed XML document written through an EncryptedStream. The
 * constructor reads associated entries first, grouping TACs by auto key and family and marking
 * them used. It then groups vendor-and-model entries, keeping only TACs not already used. Write
 * serializes both groupings, compresses them in memory and copies the result into the file.
 */
using Zalvetor.PhoneFilter.Data;
using Zalvetor.PhoneFilter.Data.IO;
using ICSharpCode.SharpZipLib.GZip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;

namespace Zalvetor.PhoneFilter.TacConverter
{
	class TacReader
	{
		/// <summary>
		/// Keyed by (autoPk, familyId) in that order, which WritePhoneTacs relies on when it reads
		/// Item1 as autoPk.
		/// </summary>
		Dictionary<Tuple<int,int>, HashSet<string>> _autoPkToTacs = new Dictionary<Tuple<int,int>,HashSet<string>>();
		Dictionary<Tuple<string, string>, HashSet<string>> _modelVendorToTacs = new Dictionary<Tuple<string, string>, HashSet<string>>();
		/// <summary>
		/// Holds TACs already stored from associated entries; it is filled before ReadNonAssociated
		/// checks it.
		/// </summary>
		HashSet<string> _usedTacs = new HashSet<string>();

		public TacReader()
		{
			LoadTacs(XElement.Load("tacs.xml"));
		}

		void LoadTacs(XElement datasetRoot)
		{
			// Associated must come first, because ReadNonAssociated skips TACs recorded in
			// _usedTacs; reversing the calls would let a TAC land in both groups.
			ReadAssociated(datasetRoot.Elements("Associated"));
			ReadNonAssociated(datasetRoot.Elements("Tac"));
		}

		void ReadNonAssociated(IEnumerable<XElement> elements)
		{
			foreach(var element in elements)
			{
				var vendor = element.Element("Vendor").Value;
				var model = element.Element("Model").Value;
				var tacS = element.Element("Tac").Value;

				if (!_usedTacs.Contains(tacS))
				{
					Add(model, vendor, tacS);
				}
			}
		}

		void ReadAssociated(IEnumerable<XElement> elements)
		{
			foreach (var element in elements)
			{
				var familyId = Convert.ToInt32(element.Element("FamilyID").Value);
				var autoPk = Convert.ToInt32(element.Element("Auto_PK").Value);
				var tac = element.Element("Tac").Value;

				// Entries with familyId above 10000 are dropped and never marked used, so
				// ReadNonAssociated can still keep their TACs.
				if(familyId > 10000)
					continue;

				// We also want phones that are not listed in the Vendor+Model TAC Lookup table
				Add(familyId, autoPk, tac);
				_usedTacs.Add(tac);
			}
		}

		void Add(int familyId, int autoPk, string tac)
		{
			HashSet<string> tacs;
			var key = Tuple.Create(autoPk, familyId);
			if (!_autoPkToTacs.TryGetValue(key, out tacs))
				tacs = _autoPkToTacs[key] = new HashSet<string>();

			tacs.Add(tac);
		}

		void Add(string model, string vendor, string tac)
		{
			HashSet<string> tacs;
			var key = Tuple.Create(model, vendor);
			if (!_modelVendorToTacs.TryGetValue(key, out tacs))
				tacs = _modelVendorToTacs[key] = new HashSet<string>();

			tacs.Add(tac);
		}

		public void Write(string path)
		{
			using (var file = File.Open(path, FileMode.Create))
			using (var memory = new MemoryStream())
			using (var zip = new GZipOutputStream(memory))
			using (var crypto = new EncryptedStream(file, CryptoStreamMode.Write))
			{
				new XElement("tacs",
					_autoPkToTacs.Select(WritePhoneTacs),
					_modelVendorToTacs.Select(WriteNonAssiciatedTacs) // We also want phones that are not listed in the Vendor+Model TAC Lookup table
				).Save(zip);
				// Finish writes the gzip trailer, so the buffer holds a complete stream before it
				// is copied.
				zip.Finish();

				// Rewinds the buffer after writing; without this, CopyTo would copy nothing.
				memory.Seek(0, SeekOrigin.Begin);
				memory.CopyTo(crypto);
				crypto.FlushFinalBlock();
			}
		}

		XElement WriteNonAssiciatedTacs(KeyValuePair<Tuple<string, string>, HashSet<string>> pair)
		{
			// Non Associated elements type
			return new XElement("tac", 
				new XAttribute("model", pair.Key.Item1),
				new XAttribute("vendor", pair.Key.Item2),
				string.Join(",", pair.Value));
		}

		/// <summary>
		/// For example, key (12, 5) with TACs {"a","b"} gives &lt;phoneTac autoPk="12"
		/// familyId="5"&gt;a,b&lt;/phoneTac&gt;.
		/// </summary>
		XElement WritePhoneTacs(KeyValuePair<Tuple<int, int>, HashSet<string>> pair)
		{
			// Associated elements type
			return new XElement("phoneTac",
				new XAttribute("autoPk", pair.Key.Item1),
				new XAttribute("familyId", pair.Key.Item2),
				string.Join(",", pair.Value));
		}
	}
}
