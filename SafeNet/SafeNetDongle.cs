using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Linq;
using Aladdin.HASP;
using SafeNet.Properties;

namespace SafeNet
{
	/// <summary>
	/// Security Key Class
	/// </summary>
	[DataContract(Name = "hasp", Namespace = "")]
	public class SafeNetDongle
	{
		#region Properties

		/// <summary>
		/// Holds the session only after a successful Login; null means no session. Not serialized,
		/// so a deserialized dongle always starts without one.
		/// </summary>
		[IgnoreDataMember]
		internal Hasp _hasp;

		/// <summary>
		/// Dongle's Vendor Code
		/// </summary>
		[DataMember(Name = "vendorid", IsRequired = true, Order = 1)]
		public string Vendor { get; internal set; }

		/// <summary>
		/// Dongle ID
		/// </summary>
		[DataMember(Name = "haspid", IsRequired = true, Order = 2)]
		public string Id { get; internal set; }

		/// <summary>
		/// Displays the model file 
		/// </summary>
		[DataMember(Name = "typename", IsRequired = true, Order = 3)]
		public string Typename { get; internal set; }

		/// <summary>
		/// True for local dongle and false for network dongle
		/// </summary>
		[DataMember(Name = "islocal", IsRequired = true, Order = 4)]
		public bool IsLocal { get; internal set; }

		/// <summary>
		/// local name of the machine.
		/// </summary>
		[DataMember(Name = "localname", IsRequired = true, Order = 5)]
		public string Localname { get; internal set; }

		/// <summary>
		/// Like every DataMember here, IsRequired makes deserialization fail when the element is
		/// missing, and Order fixes the element sequence.
		/// </summary>
		[DataMember(Name = "local", IsRequired = true, Order = 6)]
		public string Local { get; internal set; }

		/// <summary>
		/// Firmware version
		/// </summary>
		[DataMember(Name = "firmware", IsRequired = true, Order = 7)]
		public string Firmware { get; internal set; }

		/// <summary>
		/// Number of concurrent sessions
		/// </summary>
		[DataMember(Name = "loginlimit", IsRequired = true, Order = 8)]
		public int Loginlimit { get; internal set; }

		[DataMember(Name = "disabled", IsRequired = true, Order = 9)]
		public bool IsDisabled { get; internal set; }

		/// <summary>
		/// Host name of the network dongle
		/// </summary>
		[DataMember(Name = "hostname", IsRequired = true, Order = 10)]
		public string Hostname { get; internal set; }

		[DataMember(Name = "configuration", IsRequired = true, Order = 11)]
		public string Configuration { get; internal set; }

		/// <summary>
		/// To determines the dongle type, whether it is local or network dongle
		/// </summary>
		[IgnoreDataMember]
		public ESafeNetDongleType Type
		{
			get
			{
				// Derived from IsLocal alone, so it is never serialized separately.
				return IsLocal ? ESafeNetDongleType.Local : ESafeNetDongleType.Network;
			}
			set { }
		}

		/// <summary>
		/// Collection of safenet dongle features
		/// </summary>
		[IgnoreDataMember]
		public ICollection<SafeNetFeature> SafeNetFeatures { get; internal set; }

		#endregion Properties

		/// <summary>
		/// Constructor for Safe Net Key class
		/// </summary>
		/// <param name="id"></param>
		/// <param name="safeNetFeatures"></param>
		internal SafeNetDongle(string id = null, List<SafeNetFeature> safeNetFeatures = null)
		{
			Id = id;
			// Keeps SafeNetFeatures non-null even when no list is passed.
			SafeNetFeatures = safeNetFeatures ?? new List<SafeNetFeature>();
		}

		// makes call to the SafeNet API
		internal void SetFeatures()
		{
			string featursInfo;
			// On any status other than StatusOk the previous feature list is kept unchanged.
			ESafeNetStatusCode status = SafeNetWrapper.GetDongleFeatures(this, out featursInfo);
			if (status == ESafeNetStatusCode.StatusOk)
			{
				SafeNetFeatures = ParseFeatures(featursInfo);
			}
		}


		/// <summary>
		/// Gets the list of features attached to this dongle
		/// </summary>
		/// <returns></returns>
		static ICollection<SafeNetFeature> ParseFeatures(string featuresInfo)
		{
			List<SafeNetFeature> result = new List<SafeNetFeature>();
			// Throws on malformed XML. The root must be admin_response, or InvalidObject is
			// thrown.
			XDocument xdoc = XDocument.Parse(featuresInfo, LoadOptions.None);

			XElement adminResponse = xdoc.Element(XName.Get("admin_response"));
			if (adminResponse == null)
				throw new SafeNetDongleException(ESafeNetStatusCode.InvalidObject);
			var featureElements = adminResponse.Elements(XName.Get("feature"));
			if (featureElements == null)
				throw new SafeNetDongleException(ESafeNetStatusCode.InvalidObject);
			foreach (var element in featureElements)
			{
				// Each feature element is read as a whole SafeNetFeature, so its element names and
				// order must match that contract.
				var reader = new DataContractSerializer(typeof(SafeNetFeature));
				var item = (SafeNetFeature)reader.ReadObject(element.CreateReader());
				result.Add(item);
			}
			return result;
		}

		#region Dongle Operations - Login/Logout

		/// <summary>
		///  login to dongle with a give feature id, if no feature id is specified then dongle will attempt to login to default feature
		/// make the login API call
		/// </summary>
		/// <param name="feature"></param>
		/// <returns></returns>
		public ESafeNetStatusCode Login(SafeNetFeature feature = null)
		{

			// Locks this instance, the same monitor IsLoggedIn and Logout use, so the check and
			// the session assignment happen together.
			lock (this)
			{
				if (IsLoggedIn)
				{
					// Only one session per instance. Logout must be called before logging in to
					// another feature.
					throw new SafeNetDongleDongleAlreadyLoggedInException();
				}
				// create hasp id from feature id
				var id = feature == null ? HaspFeature.Default : HaspFeature.FromFeature(Int32.Parse(feature.FeatureId));
				// create session to feature on local or remote computer
				var hasp = new Hasp(id);


				// Attempt to login to the feature. 
				var scope = String.Format(SafeNet.Properties.Resources.LogIn, Id);

				const string vendorCode = "VENDOR_CODE_PLACEHOLDER";

				// The scope is the LogIn resource formatted with Id. The feature id must parse as
				// an Int32, or FormatException is thrown before any session is created.
				var loginStatus = hasp.Login(vendorCode, scope);


				// login was successful, set the hasp collection
				if (SafeNetWrapper.CheckStatus(loginStatus))
				{
					// On failure the new session is discarded and any earlier _hasp is left as it
					// was.
					_hasp = hasp;
				}
				return SafeNetWrapper.ConvertToESafeNetStatusCodes(loginStatus);
			}

		}


		/// <summary>
		/// Logout the dongle in the machine for the session
		/// </summary>
		public void Logout()
		{
			lock (this)
			{
				if (_hasp != null)
				{
					// Disposes and clears the session even when it is no longer logged in. Calling
					// this with no session does nothing.
					if (IsLoggedIn)
						_hasp.Logout();
					_hasp.Dispose();
					_hasp = null;
				}
			}
		}

		public bool IsLoggedIn
		{
			get
			{
				lock (this)
				{
					// True only while a session exists and the key still reports it as logged in.
					return _hasp != null && _hasp.IsLoggedIn();
				}
			}
		}
		#endregion Dongle Operations - Login/Logout

		#region Read/Write Section 
		/// <summary>
		/// Read license information from SafeNet dongle
		/// </summary>
		/// <returns></returns>
		public byte[] ReadData()
		{
			// The login check and the read below run without holding the instance lock.
			if (!IsLoggedIn)
			{
				throw new SafeNetDongleDongleNotLoggedInException();
			}
			byte[] hdata;
			HaspStatus stat;


			// Always reads exactly 112 bytes from offset 0 of the read/write file.
			using (var hdFile = _hasp.GetFile(HaspFileId.ReadWrite))
			{
				//set the current file pointer to beginning of the file
				hdFile.FilePos = 0;
				//create a buffer for the license data
				hdata = new byte[112];
				//read the license data from offset 0
				stat = hdFile.Read(hdata, 0, 112);
			}

			//check the read status
			if (!SafeNetWrapper.CheckStatus(stat))
				throw new SafeNetDongleException((ESafeNetStatusCode)Enum.Parse(typeof(ESafeNetStatusCode), stat.ToString()));
			// Enum.Parse works only when the HaspStatus name also exists in ESafeNetStatusCode;
			// any other name raises ArgumentException.
			return hdata;
		}

		/// <summary>
		/// Writes supplied license information to dongle. 
		/// </summary>
		/// <param name="data"></param>
		public void WriteData(byte[] data)
		{

			// check if there is license data
			if (data == null)
			{
				throw new SafeNetDongleLicenseInvalidException("No license data to write to dongle");
			}

			// Writing is allowed only on a local key, checked before the login state.
			if (!IsLocal)
			{
				throw new SafeNetDongleException(ESafeNetStatusCode.UnknownStatus, "Cannot write to Network Dongle");
			}

			if (!IsLoggedIn)
			{
				throw new SafeNetDongleDongleNotLoggedInException();
			}

			using (var hdFile = _hasp.GetFile(Aladdin.HASP.HaspFileId.ReadWrite))
			{
				// make sure we have successfully obtained access to the file
				if (hdFile == null)
				{
					throw new SafeNetDongleCommunicationException();
				}

				// write the result to the section id 
				HaspStatus stat = hdFile.Write(data, 0, 112);

				// validate the status
				if (!SafeNetWrapper.CheckStatus(stat))
					throw new SafeNetDongleException((ESafeNetStatusCode)Enum.Parse(typeof(ESafeNetStatusCode), stat.ToString()));
			}
		}


		#endregion Read/Write Section

		#region Overriden Methods

		public override string ToString()
		{
			int? loginCount = null;
			if (_hasp != null)
			{
				// Count stays null when there is no session or the session's feature is not in
				// SafeNetFeatures.
				var feature = SafeNetFeatures.FirstOrDefault(f => f.FeatureId == _hasp.Feature.FeatureId.ToString());
				if (feature != null)
					loginCount = feature.LoginCount;
			}

			return String.Format("Id={0} Count={1}", Id, loginCount);
		}
		#endregion

	}

	/// <summary>
	/// Filter settings for selecting dongles by id, type and feature ids.
	/// </summary>
	public class SafeNetDongleFilterOptions
	{
		public bool FilterByFeatureId { get; set; }
		public ESafeNetDongleTypeFilterOptions DongleTypes { get; set; }
		public string Id { get; set; }
		public bool FilterHaspSoftwareLicense { get; set; }
		public IEnumerable<string> FeatureIds { get; set; }

		public SafeNetDongleFilterOptions(string dongleId, ESafeNetDongleTypeFilterOptions dongleType, bool filterNonHardwareType, bool filterByFeature, IEnumerable<string> featureId)
		{
			Id = dongleId;
			DongleTypes = dongleType;
			FilterByFeatureId = filterByFeature;
			FilterHaspSoftwareLicense = filterNonHardwareType;
			FeatureIds = featureId;
		}

		/// <summary>
		/// Enables both the feature filter and the non-hardware filter.
		/// </summary>
		public SafeNetDongleFilterOptions(string dongleId, string[] featureIds, ESafeNetDongleTypeFilterOptions safeNetDongleTypeFilterOptions = ESafeNetDongleTypeFilterOptions.All)
			: this(dongleId, safeNetDongleTypeFilterOptions, true, true, featureIds)
		{
		}

		public SafeNetDongleFilterOptions(string dongleId, string[] featureIds = null)
			: this(dongleId, ESafeNetDongleTypeFilterOptions.All, true, true, featureIds)
		{
		}

		/// <summary>
		/// No id and no feature list. Only the non-hardware filter is on, and all dongle types are
		/// included.
		/// </summary>
		public SafeNetDongleFilterOptions()
			: this(null, ESafeNetDongleTypeFilterOptions.All, true, false, null) { }
	}
}
