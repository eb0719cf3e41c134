/*
 * Decides whether the application is licensed by combining software licenses from two registry
 * sources with licenses read from hardware or network dongles, through one lazily created shared
 * instance. Initialize loads embedded requirements and checks the entry assembly's file version.
 * It then builds the verifier and sources, starts a background thread that runs Verify whenever
 * EnqueueVerifyRun signals, and verifies once synchronously. Verify picks an active license from
 * each source, keeps other demo or term-based licenses as demo features, sets VerifyResult and
 * calls weakly held listeners. Device-change window messages, a five-minute network timer,
 * settings changes and license updates all queue the same verification run, and feature queries
 * read the rebuilt license lists under the lock Verify holds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Xml.Linq;
using Common.Licensing.Cryptography;
using Common.Licensing.Helpers;
using Common.Licensing.License.Features;
using Common.Licensing.LicenseRequirements;
using Common.Licensing.Notification;
using Common.Licensing.Properties;
using Common.Licensing.Sources.HaspDongle;
using Common.Licensing.Sources.Registry;
using Common.Licensing.Verifiers;
using Common.Licensing.Views;
using Common.Licensing.Windows;
using Common.Resources;
using Zalvetor.Common.Services.Interfaces.Licensing;
using Common.Licensing.Dongle;
using SafeNet;
namespace Common.Licensing
{
	/// <summary>
	/// Shared licensing state for the process; callers reach it only through Instance, and nearly
	/// every member other than Instance needs Initialize to have created the sources first.
	/// </summary>
	public class LicenseService : ILicenseService
	{
		/// <summary>
		/// File version of the assembly holding this class; VerifyLicense rejects any calling
		/// assembly whose file version is not exactly this value.
		/// </summary>
		private static readonly Version _licenseVersion = GetFileVersion(Assembly.GetExecutingAssembly());
		private static LicenseService _instance;
		private static readonly object _syncRoot = new object();
		/// <summary>
		/// Guards the stop-then-start restart in SetRefreshTimer so two device messages cannot
		/// interleave their restarts.
		/// </summary>
		private readonly object _refreshTimerSync = new object();
		/// <summary>
		/// Held by Verify while the license lists are cleared and rebuilt, and by the feature
		/// queries, so a query never reads a half-rebuilt list.
		/// </summary>
		private readonly object _verifySync = new object();
		/// <summary>
		/// Wakes VerifyExecuter; auto-reset, so each Set releases one wait and then closes again.
		/// </summary>
		private readonly AutoResetEvent _verifyWaitHandle = new AutoResetEvent(initialState: false);
		/// <summary>
		/// Guards _verifyRun, which coalesces many verification requests into one pending run.
		/// </summary>
		private readonly object _verifyRunCountLock = new object();
		private readonly object _graceTimeSync = new object();
		private readonly object _lastConnectedNetDongleSync = new object();
		/// <summary>
		/// 5 minutes, i.e. 300000 ms between network dongle refreshes.
		/// </summary>
		private readonly int NetRefreshTime = (int)TimeSpan.FromMinutes(5.0).TotalMilliseconds;
		/// <summary>
		/// 15 minutes, i.e. 900000 ms that a vanished network dongle keeps counting as connected.
		/// </summary>
		private readonly int GraceTimeInMil = (int)TimeSpan.FromMinutes(15.0).TotalMilliseconds;
		/// <summary>
		/// Features and expiry of non-active, non-expired demo or term-based software licenses;
		/// cleared and refilled on each software verification.
		/// </summary>
		private readonly System.Collections.Generic.List<Common.Licensing.License.DemoFeatures> _softwareDemoFeatures = new System.Collections.Generic.List<Common.Licensing.License.DemoFeatures>();
		private readonly System.Collections.Generic.List<Common.Licensing.License.DemoFeatures> _dongleDemoFeatures = new System.Collections.Generic.List<Common.Licensing.License.DemoFeatures>();
		/// <summary>
		/// Listeners are held weakly so registering does not keep them alive; dead entries are
		/// pruned when events are raised.
		/// </summary>
		private readonly System.Collections.Generic.List<WeakReference> _licenseChangedEventReferences = new System.Collections.Generic.List<WeakReference>();
		/// <summary>
		/// Filled on a background worker started by Initialize; until it finishes, blacklist checks
		/// see only the ids added so far.
		/// </summary>
		private HashSet<string> _blacklistedDeviceIDs;
		/// <summary>
		/// This is for async loading of blacklist
		/// </summary>
		private BackgroundWorker _blacklistIDsLoadingBackgroundWorker;
		/// <summary>
		/// True while a verification is requested but not yet picked up by VerifyExecuter.
		/// </summary>
		private bool _verifyRun;
		private string _licensingPath = string.Empty;
		private IEnumerable<Common.Licensing.License.LicenseInfo> _softwareLicenses;
		private Dictionary<string, Common.Licensing.LicenseRequirements.LicenseRequirementsCollection> _featuresRequirements;
		private Common.Licensing.LicenseRequirements.LicenseRequirementsCollection _applicationRequirements;
		private HashSet<Zalvetor.Common.Services.Infrastructure.Enums.LicenseProduct> _subProducts;
		private RegistrySource _softwareLicenseSource;
		private HaspDongleSource _dongleLicenseSource;
		private PARegistrySourceOld _softwareLicenseSourceOld;
		private LicenseDateVerifier _verifier;
		private System.Windows.Window _licenseWindow;
		private string _lastVerifiedDongleSerial = string.Empty;
		/// <summary>
		/// Stored as 1 or 0 so Interlocked.Exchange can swap it; starts valid and only
		/// ShowCorruptedLicenseMessage clears it.
		/// </summary>
		private int _isValid = 1;
		private int _isInitialized;
		private readonly System.Timers.Timer _refreshTimer;
		private Common.Licensing.UI.LicenseModes _licenseType;
		private System.Collections.Generic.List<Common.Licensing.License.LicenseInfo> _dongleLicenses;
		private System.Timers.Timer _netDongleRefreshTimer;
		/// <summary>
		/// Null means no grace period is running; otherwise measures how long the network dongle
		/// has been missing.
		/// </summary>
		private Stopwatch _graceTime;
		/// <summary>
		/// Network dongle descriptor kept alive across verifications so it can stand in during the
		/// grace period; disposed when replaced or dropped.
		/// </summary>
		private LicenseDongleDescriptor _lastConnectedNetDongle;
		/// <summary>
		/// Private so only Instance creates the object; both timers are created disabled and are
		/// first started by SetRefreshTimer and Verify.
		/// </summary>
		private LicenseService()
		{
			// The LIC_ and ENUM_ strings are found through ResourceService once this assembly's
			// AssemblyResource is appended.
			ResourceService.AppendResources(typeof(LicenseService).Assembly);
			_blacklistedDeviceIDs = new HashSet<string>();
			_blacklistIDsLoadingBackgroundWorker = new BackgroundWorker();
			_blacklistIDsLoadingBackgroundWorker.DoWork += BlacklistIDsFillerDoWork;
			_blacklistIDsLoadingBackgroundWorker.RunWorkerCompleted += BlacklistIDsFillerRunWorkerCompleted;
			_refreshTimer = new System.Timers.Timer(2000.0);
			// A timer built with an interval stays stopped until Start, so this keeps the first
			// 2-second countdown waiting for SetRefreshTimer.
			_refreshTimer.Stop();
			_refreshTimer.Elapsed += RefreshTimer_Elapsed;
			// Starts empty so DongleConnected and DonglesSerial work before the first dongle
			// verification.
			ConnectedDongles = new List<LicenseDongleDescriptor>();
			_netDongleRefreshTimer = new System.Timers.Timer();
			_netDongleRefreshTimer.Elapsed += NetDongleRefreshTimer_Elapsed;
			_netDongleRefreshTimer.Interval = NetRefreshTime;
			_netDongleRefreshTimer.Enabled = false;
		}
		/// <summary>
		/// Checks only sub-licenses, not the top-level product, for the Academic product; dongle
		/// licenses are searched first, then software licenses, and false comes back when neither
		/// list exists yet.
		/// </summary>
		public bool IsAcademic
		{
			get
			{
				if (_dongleLicenses != null && _dongleLicenses.Any((Common.Licensing.License.LicenseInfo l) => l.SubLicenses.Any((Common.Licensing.License.LicenseInfo sl) => sl.Product == Zalvetor.Common.Services.Infrastructure.Enums.LicenseProduct.Academic)))
				{
					return true;
				}
				if (_softwareLicenses != null)
				{
					return _softwareLicenses.Any((Common.Licensing.License.LicenseInfo l) => l.SubLicenses.Any((Common.Licensing.License.LicenseInfo sl) => sl.Product == Zalvetor.Common.Services.Infrastructure.Enums.LicenseProduct.Academic));
				}
				return false;
			}
		}
		/// <summary>
		/// Locked because the verify thread, the timer thread and the settings-change handler all
		/// read and replace this reference.
		/// </summary>
		private LicenseDongleDescriptor LastConnectedNetDongle
		{
			get
			{
				var lockTaken = false;
				try
				{
					Monitor.Enter(_lastConnectedNetDongleSync, ref lockTaken);
					return _lastConnectedNetDongle;
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(_lastConnectedNetDongleSync);
					}
				}
			}
			set
			{
				var lockTaken = false;
				try
				{
					Monitor.Enter(_lastConnectedNetDongleSync, ref lockTaken);
					_lastConnectedNetDongle = value;
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(_lastConnectedNetDongleSync);
					}
				}
			}
		}
		/// <summary>
		/// All three conditions must hold; for example in Network mode with a kept dongle and a
		/// stopwatch at 10 minutes it is true, while at exactly 15 minutes the strict less-than
		/// makes it false.
		/// </summary>
		private bool IsInGraceTime
		{
			get
			{
				var stopwatch = GraceTime;
				var gracetimeValid = stopwatch != null && stopwatch.Elapsed.TotalMilliseconds < GraceTimeInMil;
				return LicenseMode == Common.Licensing.UI.LicenseModes.Network && LastConnectedNetDongle != null && gracetimeValid;
			}
		}
		/// <summary>
		/// Locked for the same reason as LastConnectedNetDongle; null means no grace period has
		/// started.
		/// </summary>
		private Stopwatch GraceTime
		{
			get
			{
				var lockTaken = false;
				try
				{
					Monitor.Enter(_graceTimeSync, ref lockTaken);
					return _graceTime;
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(_graceTimeSync);
					}
				}
			}
			set
			{
				var lockTaken = false;
				try
				{
					Monitor.Enter(_graceTimeSync, ref lockTaken);
					_graceTime = value;
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(_graceTimeSync);
					}
				}
			}
		}
		/// <summary>
		/// Replaced by a new list at the start of each dongle verification rather than emptied in
		/// place, so the previous descriptors can be disposed afterwards.
		/// </summary>
		internal List<LicenseDongleDescriptor> ConnectedDongles { get; private set; }
		/// <summary>
		/// Needs the dongle source created in Initialize; LicenseMode and DongleStatus read through
		/// it as well.
		/// </summary>
		internal Common.Licensing.UI.DongleSettings DongleSettings => _dongleLicenseSource.DongleSettings;
		public Common.Licensing.UI.LicenseModes LicenseMode => DongleSettings.Mode;
		public DongleStatuses DongleStatus => _dongleLicenseSource.Status;
		/// <summary>
		/// Once false, VerifyLicense and both ShowDialogLicenseWindow overloads return at once.
		/// </summary>
		private bool IsValid
		{
			get
			{
				return _isValid == 1;
			}
			set
			{
				int num = (value ? 1 : 0);
				Interlocked.Exchange(ref _isValid, num);
			}
		}
		private bool IsInitialized
		{
			get
			{
				return _isInitialized == 1;
			}
			set
			{
				int num = (value ? 1 : 0);
				Interlocked.Exchange(ref _isInitialized, num);
			}
		}
		/// <summary>
		/// True after Verify when either source yielded a non-expired license or the network grace
		/// period is running.
		/// </summary>
		public bool VerifyResult { get; private set; }
		internal string LicensingPath => _licensingPath;
		internal Common.Licensing.License.LicenseInfo ActiveDongleLicense { get; private set; }
		internal Common.Licensing.License.LicenseInfo ActiveSoftwareLicense { get; private set; }
		/// <summary>
		/// Checks every connected dongle's serial against the blacklist; one listed serial is
		/// enough.
		/// </summary>
		internal bool IsDongleBlacklisted => IsDeviceIDsBlacklisted(DonglesSerial);
		internal bool ComputerBlacklisted { get; private set; }
		internal List<string> DonglesSerial => ConnectedDongles.Select((LicenseDongleDescriptor d) => d.Serial).ToList();
		/// <summary>
		/// Double-checked creation: the unlocked null test skips the lock once the instance exists,
		/// and the second test stops two racing threads from both creating one.
		/// </summary>
		public static LicenseService Instance
		{
			get
			{
				if (_instance == null)
				{
					lock (_syncRoot)
					{
						if (_instance == null)
						{
							_instance = new LicenseService();
						}
					}
				}
				return _instance;
			}
		}
		/// <summary>
		///     This is the date these bits were built
		/// </summary>
		public DateTime VersionReleaseDate => VersionDateCalculator.GetVersionDate();
		internal bool DongleConnected => ConnectedDongles.Any();
		/// <summary>
		/// Read-only wrappers over the live lists, so callers see them change when a later
		/// verification clears and refills them.
		/// </summary>
		internal IEnumerable<Common.Licensing.License.DemoFeatures> SoftwareDemoFeatures => _softwareDemoFeatures.AsReadOnly();
		internal IEnumerable<Common.Licensing.License.DemoFeatures> DongleDemoFeatures => _dongleDemoFeatures.AsReadOnly();
		/// <summary>
		/// Appends one Type|Serial|timestamp line per dongle, but only when the comma-joined serial
		/// set differs from the last one logged; verifying "A,B" twice writes once. The remembered
		/// set is updated before writing, so a failed write is logged and not retried for the same
		/// set.
		/// </summary>
		private void LogVerifiedDonglesSerial(List<LicenseDongleDescriptor> dongles)
		{
			var str = string.Join(",", dongles.Select((LicenseDongleDescriptor d) => d.Serial));
			if (str != _lastVerifiedDongleSerial)
			{
				_lastVerifiedDongleSerial = str;
				try
				{
					using var streamWriter = new StreamWriter(GetLicenseLogFile(), append: true);
					foreach (var dongle in dongles)
					{
						var value = $"{dongle.DongleDescriptor.Type}|{dongle.Serial}|{DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss")}";
						streamWriter.WriteLine(value);
					}
				}
				catch (Exception ex)
				{
					LogService.Instance.WriteError(
						"Failed to write to dongle log file: {0}. Error: {1}",
						GetLicenseLogFile(),
						ex);
				}
			}
		}
		internal string ComputerID => _softwareLicenseSource.ChallengeString;
		public bool NotifyLicenseExpiration { get; private set; }
		/// <summary>
		/// Software runs before dongles because first-run mode detection in RefreshDongleLicenses
		/// reads ActiveSoftwareLicense. Listener callbacks run after the lock is released, and the
		/// network timer is enabled on every call; its handler ignores ticks outside Network mode.
		/// </summary>
		internal void Verify()
		{
			lock (_verifySync)
			{
				var verifyResultSr = VerifySoftwareLicense();
				var verifyResultCr = VerifyDongleLicense();
				VerifyResult = verifyResultCr || verifyResultSr || IsInGraceTime;
				SetNeedToNotifyLicenses();
			}
			_netDongleRefreshTimer.Enabled = true;
			InvokeLicenseChangedEvents();
		}
		public string GetLicenseLogFile()
		{
			return _dongleLicenseSource.LogFile;
		}
		/// <summary>
		/// Runs on a timer thread and only queues a run, so the dongle work happens on the verify
		/// thread; errors are logged rather than thrown into the timer.
		/// </summary>
		private void NetDongleRefreshTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			try
			{
				if (LicenseMode != Common.Licensing.UI.LicenseModes.Network)
				{
					return;
				}
				LogService.Instance.WriteInfo("Refreshing NetDongle ...");
				EnqueueVerifyRun();
			}
			catch (Exception ex)
			{
				LogService.Instance.WriteError("Failed refresh NetDongle: {0}", ex);
			}
		}
		/// <summary>
		/// Rebuilds all dongle state: fetch descriptors, apply the network grace rules, reject
		/// blacklisted serials, log in to a single network dongle, then pick the active license.
		/// Returns true only when some dongle license is not expired.
		/// </summary>
		private bool VerifyDongleLicense(bool withGrace = false)
		{
			var result = false;
			List<LicenseDongleDescriptor> list = null;
			try
			{
				_dongleDemoFeatures.Clear();
				ActiveDongleLicense = null;
				_dongleLicenses = null;
				// The previous descriptors stay in list so the finally block disposes them after
				// the fresh set has been read.
				list = ConnectedDongles;
				ConnectedDongles = new List<LicenseDongleDescriptor>();
				ConnectedDongles.AddRange(RefreshDongleLicenses());
				// In Network mode an empty result does not fail at once; the last connected
				// network dongle may cover the gap.
				if (!ConnectedDongles.Any() && LicenseMode == Common.Licensing.UI.LicenseModes.Network)
				{
					var lastConnectedNetDongle = LastConnectedNetDongle;
					if (lastConnectedNetDongle != null)
					{
						var graceTime = GraceTime;
						// The first miss starts the stopwatch; later misses compare it against the
						// 15-minute limit.
						if (graceTime == null)
						{
							LogService.Instance.WriteInfo("Starting Gracetime for NetDongle: {0}", lastConnectedNetDongle.Serial);
							GraceTime = (Stopwatch.StartNew());
						}
						else
						{
							// Once the limit is reached the kept dongle is dropped and another run
							// queued; that run finds no kept dongle and fails.
							if (graceTime.Elapsed.TotalMilliseconds >= GraceTimeInMil)
							{
								LogService.Instance.WriteInfo("Gracetime is over for NetDongle: {0}", lastConnectedNetDongle.Serial);
								LastConnectedNetDongle.Dispose();
								LastConnectedNetDongle = null;
								EnqueueVerifyRun();
							}
						}
					}
					// The kept descriptor joins the new list and leaves the old one, so the
					// finally block does not dispose a dongle still in use.
					if (IsInGraceTime)
					{
						ConnectedDongles.Add(lastConnectedNetDongle);
						list.Remove(lastConnectedNetDongle);
					}
				}
				if (!ConnectedDongles.Any())
				{
					return false;
				}
				if (!IsDongleBlacklisted)
				{
					_verifier.Verify(ConnectedDongles);
					// Only dongles whose status is Ok contribute licenses, even though all
					// connected ones were passed to the verifier.
					_dongleLicenses = ConnectedDongles.Where((LicenseDongleDescriptor d) => d.DongleDescriptor.Status == DongleStatuses.Ok).SelectMany((LicenseDongleDescriptor d) => d.Licenses).ToList();
					if (LicenseMode == Common.Licensing.UI.LicenseModes.Network)
					{
						// Network mode accepts exactly one dongle; two or more fail the whole
						// dongle check.
						if (ConnectedDongles.Count != 1)
						{
							LogService.Instance.WriteWarning("More then 1 net dongle found: {0}", string.Join(",", DonglesSerial));
							return false;
						}
						var netDongle = ConnectedDongles.FirstOrDefault((LicenseDongleDescriptor d) => d.DongleDescriptor.Status == DongleStatuses.Ok);
						if (netDongle == null)
						{
							return false;
						}
						// An already logged-in descriptor skips login, serial logging, the
						// settings save and the grace reset.
						if (!netDongle.DongleDescriptor.IsLoggedIn)
						{
							// The login feature id is the product's numeric enum value as text; a
							// product with value 7 logs in with "7".
							string text = ((int)GetProduct()).ToString();
							if (!netDongle.LogIn(text))
							{
								LogService.Instance.WriteWarning("Failed to login to netDongle: {0}, FeatureId: {1}, Error: {2}", netDongle.Serial, text, netDongle.DongleDescriptor.Status);
								// After a failed login every descriptor is disposed and the list
								// emptied, so no dongle counts as connected.
								ConnectedDongles.ToList().ForEach((LicenseDongleDescriptor d) => d.Dispose());
								ConnectedDongles.Clear();
								return false;
							}
							LogVerifiedDonglesSerial(new List<LicenseDongleDescriptor>
							{
								netDongle
							});
							// Saving the serial makes GetDongleFilterByMode ask for this dongle id
							// on the next search.
							if (DongleSettings.DongleNetworkId != netDongle.Serial)
							{
								DongleSettings.DongleNetworkId = netDongle.Serial;
								DongleSettings.Save();
							}
							// A successful login ends any running grace period and makes this
							// descriptor the one kept for the next gap.
							GraceTime = null;
							if (netDongle != LastConnectedNetDongle)
							{
								LastConnectedNetDongle?.Dispose();
								LastConnectedNetDongle = netDongle;
							}
						}
					}
					else
					{
						LogVerifiedDonglesSerial(ConnectedDongles);
					}
					// Among non-expired licenses the first becomes active; a later one replaces it
					// when the active is demo or term-based and the new one Permanent, or when
					// both share a type and the new one expires later. Demo expiring in March then
					// Permanent expiring in January picks the Permanent.
					if (_dongleLicenses.Any())
					{
						foreach (var item in from x in _dongleLicenses
							where !x.IsExpired
							select x)
						{
							if (ActiveDongleLicense == null)
							{
								ActiveDongleLicense = item;
							}
							else
							{
								if ((IsDemoOrTermBase(ActiveDongleLicense.Type) && item.Type == Common.Licensing.License.LicenseType.Permanent) || (ActiveDongleLicense.Type == item.Type && ActiveDongleLicense.Expires < item.Expires))
								{
									ActiveDongleLicense = item;
								}
							}
							result = true;
						}
						// Every non-expired demo or term-based license other than the active one
						// adds its features, compared by reference, so equal copies still count.
						foreach (var item2 in from x in _dongleLicenses
							where !x.IsExpired
							select x)
						{
							if (IsDemoOrTermBase(item2.Type) && !ReferenceEquals(item2, ActiveDongleLicense))
							{
								_dongleDemoFeatures.Add(new Common.Licensing.License.DemoFeatures(item2.Features, item2.Expires));
							}
						}
						// With no non-expired license the latest-expiring one is still made active
						// while result stays false, so ActiveDongleLicense can be expired;
						// GetLicenseID checks for that.
						if (ActiveDongleLicense == null)
						{
							Common.Licensing.License.LicenseInfo licenseInfo = null;
							foreach (var dongleLicense in _dongleLicenses)
							{
								if (licenseInfo == null)
								{
									licenseInfo = dongleLicense;
								}
								else
								{
									if (dongleLicense.Expires > licenseInfo.Expires)
									{
										licenseInfo = dongleLicense;
									}
								}
							}
							ActiveDongleLicense = licenseInfo;
						}
					}
				}
				else
				{
					LogService.Instance.WriteError("One of the Dongles is blacklisted: {0}", string.Join(",", DonglesSerial));
					ActiveDongleLicense = null;
				}
			}
			catch (Exception exception)
			{
				LogService.Instance.WriteError(exception);
				ActiveDongleLicense = null;
				ConnectedDongles.Clear();
				result = false;
			}
			finally
			{
				list?.ForEach(delegate (LicenseDongleDescriptor d)
				{
					d.Dispose();
				});
			}
			return result;
		}
		internal static bool IsDemoOrTermBase(Common.Licensing.License.LicenseType type)
		{
			if (type != Common.Licensing.License.LicenseType.Demo)
			{
				return type == Common.Licensing.License.LicenseType.TermBase;
			}
			return true;
		}
		/// <summary>
		/// Clears software state first, so in Network mode the lists stay null and feature checks
		/// rely on dongles alone. A blacklisted computer id also fails before any license is read
		/// into the lists.
		/// </summary>
		private bool VerifySoftwareLicense()
		{
			var result = false;
			_softwareDemoFeatures.Clear();
			ActiveSoftwareLicense = null;
			_softwareLicenses = null;
			if (LicenseMode == Common.Licensing.UI.LicenseModes.Network)
			{
				return false;
			}
			var enumerable = RefreshSoftwareLicenses();
			ComputerBlacklisted = IsDeviceIDsBlacklisted(new []
			{
				_softwareLicenseSource.ChallengeString
			});
			if (ComputerBlacklisted)
			{
				return false;
			}
			// The verifier's output, not the raw list from the sources, becomes the software
			// license list.
			_softwareLicenses = _verifier.Verify(enumerable);
			if (_softwareLicenses != null)
			{
				var enumerable2 = from x in _softwareLicenses
					where !x.IsExpired
					select x;
				foreach (var item in enumerable2)
				{
					if (ActiveSoftwareLicense == null)
					{
						ActiveSoftwareLicense = item;
					}
					else
						if (ActiveSoftwareLicense.Version == 2 && item.Version != 2)
					{
						ActiveSoftwareLicense = item;
					}
					else
							if ((IsDemoOrTermBase(ActiveSoftwareLicense.Type) && item.Type == Common.Licensing.License.LicenseType.Permanent) || (ActiveSoftwareLicense.Type == item.Type && ActiveSoftwareLicense.Expires < item.Expires))
					{
						ActiveSoftwareLicense = item;
					}
					result = true;
				}
				foreach (var item2 in from x in _softwareLicenses
					where !x.IsExpired
					select x)
				{
					if (IsDemoOrTermBase(item2.Type) && !ReferenceEquals(item2, ActiveSoftwareLicense))
					{
						_softwareDemoFeatures.Add(new Common.Licensing.License.DemoFeatures(item2.Features, item2.Expires));
					}
				}
				// As for dongles, an all-expired list still yields the latest-expiring license as
				// active while the result stays false.
				if (ActiveSoftwareLicense == null)
				{
					Common.Licensing.License.LicenseInfo licenseInfo = null;
					foreach (var softwareLicense in _softwareLicenses)
					{
						if (licenseInfo == null)
						{
							licenseInfo = softwareLicense;
						}
						else
						{
							if (softwareLicense.Expires > licenseInfo.Expires)
							{
								licenseInfo = softwareLicense;
							}
						}
					}
					ActiveSoftwareLicense = licenseInfo;
				}
			}
			return result;
		}
		/// <summary>
		/// Reads descriptors with a filter for the current mode, decides the mode on first run,
		/// falls back to any network dongle id when the saved one finds nothing, and applies
		/// requirement expiry overrides. Errors give an empty list.
		/// </summary>
		private IList<LicenseDongleDescriptor> RefreshDongleLicenses()
		{
			IList<LicenseDongleDescriptor> list = null;
			IEnumerable<Common.Licensing.License.LicenseInfo> source;
			try
			{
				SafeNetDongleFilterOptions dongleFilterByMode = GetDongleFilterByMode();
				// On first run every dongle type is searched so the mode can be chosen from what
				// is present.
				if (Settings.Default.IsFirstTime)
				{
					dongleFilterByMode = new SafeNetDongleFilterOptions()
					{
						DongleTypes = ESafeNetDongleTypeFilterOptions.All
					};
				}
				else
				{
					dongleFilterByMode = GetDongleFilterByMode();
				}
				list = _dongleLicenseSource.GetDongleLicenses(dongleFilterByMode);
				if (Settings.Default.IsFirstTime)
				{
					Settings.Default.IsFirstTime = false;
					Settings.Default.DongleNetworkFeature = (int)_applicationRequirements[0].Product;
					// Local mode wins whenever a hardware dongle or an active software license
					// exists; Network is chosen only when a network dongle is the sole source
					// found.
					var flag = list.Any((LicenseDongleDescriptor d) => d.DongleDescriptor.Type == global::Common.Licensing.Dongle.DongleTypes.Hardware) || ActiveSoftwareLicense != null;
					var flag2 = list.Any((LicenseDongleDescriptor d) => d.DongleDescriptor.Type == global::Common.Licensing.Dongle.DongleTypes.Network);
					LogService.Instance.WriteInfo("FirstTime running, found licenses local: {0}, network: {1}", flag, flag2);
					var type = Common.Licensing.UI.LicenseModes.Local;
					var dongleTypes = global::Common.Licensing.Dongle.DongleTypes.Hardware;
					if (!flag && flag2)
					{
						type = Common.Licensing.UI.LicenseModes.Network;
						dongleTypes = global::Common.Licensing.Dongle.DongleTypes.Network;
					}
					// Descriptors of the type not chosen are dropped from the returned list.
					list = list.Where((LicenseDongleDescriptor d) => d.DongleDescriptor.Type == dongleTypes).ToList();
					Instance.DongleSettings.Mode = type;
					Settings.Default.Save();
					Settings.Default.Reload();
					LogService.Instance.WriteInfo("FirstTime running, licenseMode: {0}", type);
				}
				else
					if (LicenseMode == Common.Licensing.UI.LicenseModes.Network && list.Count == 0)
				{
					GetDongleFilterByMode();
					dongleFilterByMode.Id = null;
					list = _dongleLicenseSource.GetDongleLicenses(dongleFilterByMode);
				}
				source = list.SelectMany((LicenseDongleDescriptor d) => d.Licenses);
				ValidateExpiration(source);
			}
			catch (Exception exception)
			{
				LogService.Instance.WriteError(exception);
				source = new Common.Licensing.License.LicenseInfo[0];
				list = new List<LicenseDongleDescriptor>();
			}
			// When called from VerifyDongleLicense, ConnectedDongles is already the new empty
			// list, so licenses are logged whenever any dongle is found.
			var text = string.Join(",", ConnectedDongles.Select((LicenseDongleDescriptor d) => d.Serial));
			var text2 = string.Join(",", list.Select((LicenseDongleDescriptor d) => d.Serial));
			if (text != text2)
			{
				var logSource = (LicenseMode == Common.Licensing.UI.LicenseModes.Local) ? "Dongle" : "Network Dongle";
				LicenseServiceHelper.LogLicenses(source, logSource);
			}
			return list;
		}
		/// <summary>
		/// Returns the active dongle license id only while it is not expired; otherwise the
		/// computer's challenge string.
		/// </summary>
		public string GetLicenseID()
		{
			if (ActiveDongleLicense != null && !ActiveDongleLicense.IsExpired)
			{
				return ActiveDongleLicense.Id;
			}
			return _softwareLicenseSource.ChallengeString;
		}
		/// <summary>
		/// Throws before anything else if the registry paths are missing. The verify thread starts
		/// once the verifier and the sources exist, so a run queued earlier waits for them. The final
		/// Verify runs outside the try block, so its exceptions are not wrapped.
		/// </summary>
		public void Initialize(string licensingPath)
		{
			if (!RegistryUtils.RegistryPathsExist())
			{
				throw new LicenseRegistryFailureException();
			}
			_licensingPath = licensingPath;
			try
			{
				LogService.Instance.WriteInfo("License version: {0}", _licenseVersion);
				// Requirements come from an embedded XML resource; the returned text is used only
				// as a name in the failure log line.
				var val = XDocument.Parse(Common.Licensing.Properties.Resources.LicenseRequirements);
				var text = LicenseRequirementsLoader.LoadRequirements(val, out _applicationRequirements, out _featuresRequirements, out _subProducts);
				var entryAssembly = Assembly.GetEntryAssembly();
				LogService.Instance.WriteInfo("Checking Product...");
				// The entry assembly must carry the same file version as this assembly; on
				// mismatch the corrupted-license window is shown and the process exits.
				if (!VerifyLicense(entryAssembly))
				{
					LogService.Instance.WriteInfo("{0} Licensing initialization failed, corrupted license data", text);
					ShowCorruptedLicenseMessage();
					IsInitialized = true;
					return;
				}
				LogService.Instance.WriteInfo("Product validated.");
				// Loads the blacklist in the background; its completion starts the refresh timer,
				// which queues a later verification that sees the full list.
				_blacklistIDsLoadingBackgroundWorker.RunWorkerAsync();
				_verifier = new LicenseDateVerifier(_applicationRequirements, _subProducts);
				_softwareLicenseSource = new RegistrySource();
				_dongleLicenseSource = new HaspDongleSource(_applicationRequirements[0].Product, LicensingPath);
				DongleSettings.OnSettingsChanged += DongleSettings_OnSettingsChanged;
				_softwareLicenseSourceOld = new PARegistrySourceOld();
				// Background thread, so it does not keep the process alive; it blocks until
				// EnqueueVerifyRun signals.
				var thread = new Thread(VerifyExecuter)
				{
					IsBackground = true,
					Name = "VerifyExecuter"
				};
				thread.Start();
				// Merges the button styles into the running application's resources, so a WPF
				// Application.Current must exist.
				Uri uri = new Uri("pack://application:,,,/Common.Licensing;component/UI/Resources/WPFResources/Buttons.xaml", UriKind.RelativeOrAbsolute);
				ResourceDictionary resourceDictionary = new ResourceDictionary()
				{
					Source = uri
				};
				System.Windows.Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);
				LogService.Instance.WriteInfo("Computer ID: {0}", ComputerID);
				LogService.Instance.WriteInfo("Application release date: {0}", VersionDateCalculator.GetVersionDate().ToString("dd-MM-yyyy"));
			}
			catch (Exception exception)
			{
				LogService.Instance.WriteFatal(exception);
				throw new ApplicationException("Failed to initialize licensing", exception);
			}
			// Runs outside the try so its exceptions surface unwrapped; it may overlap a queued
			// run on the verify thread, and _verifySync serializes them.
			Verify();
			IsInitialized = true;
			LogService.Instance.WriteInfo("Licensing Initialized");
		}
		/// <summary>
		/// Drops the grace period and the kept network dongle so the queued verification searches
		/// with the new settings.
		/// </summary>
		private void DongleSettings_OnSettingsChanged()
		{
			LogService.Instance.WriteInfo("Dongle configuration changed");
			GraceTime = null;
			LastConnectedNetDongle?.Dispose();
			LastConnectedNetDongle = null;
			EnqueueVerifyRun();
		}
		/// <summary>
		/// Hooks the window procedure of a WPF window; a handle with no HwndSource gives null, and
		/// the resulting exception is logged and rethrown wrapped.
		/// </summary>
		public void StartupDeviceMonitor(IntPtr windowHandle)
		{
			try
			{
				var hwnd = HwndSource.FromHwnd(windowHandle);
				hwnd.AddHook(WndProc);
			}
			catch (Exception exception)
			{
				LogService.Instance.WriteError(exception);
				throw new ApplicationException("Failed to startup device monitor", exception);
			}
		}
		/// <summary>
		/// Each requirement counts as met when any dongle or software license meets it, so
		/// different licenses may meet different requirements. OR mode returns true at the first
		/// met requirement, AND mode false at the first unmet one. Unknown features, or calls
		/// before Initialize, return false; an empty AND collection returns true.
		/// </summary>
		public bool IsFeatureAllowed(string featureName)
		{
			lock (_verifySync)
			{
				if (_featuresRequirements == null)
				{
					return false;
				}
				if (!_featuresRequirements.TryGetValue(featureName, out var value))
				{
					return false;
				}
				var flag = true;
				var flag2 = false;
				foreach (var item in value)
				{
					var flag3 = false;
					if (_dongleLicenses != null)
					{
						var dongleLicenses = _dongleLicenses;
						if (dongleLicenses.Any((Common.Licensing.License.LicenseInfo dongleLicense) => LicenseMeetsRequirement(dongleLicense, item) == LicenseMeetsRequirementsStatus.Valid))
						{
							flag3 = true;
						}
					}
					if (!flag3 && _softwareLicenses != null)
					{
						var softwareLicenses = _softwareLicenses;
						if (softwareLicenses.Any((Common.Licensing.License.LicenseInfo softwareLicense) => LicenseMeetsRequirement(softwareLicense, item) == LicenseMeetsRequirementsStatus.Valid))
						{
							flag3 = true;
						}
					}
					if (flag3)
					{
						flag2 = true;
						if (value.RequirementMode == Common.Licensing.LicenseRequirements.LicenseRequirementMode.OR)
						{
							return true;
						}
					}
					if (!flag3)
					{
						flag = false;
						if (value.RequirementMode == Common.Licensing.LicenseRequirements.LicenseRequirementMode.AND)
						{
							return false;
						}
					}
				}
				if (flag2 && value.RequirementMode == Common.Licensing.LicenseRequirements.LicenseRequirementMode.OR)
				{
					return true;
				}
				if (flag && value.RequirementMode == Common.Licensing.LicenseRequirements.LicenseRequirementMode.AND)
				{
					return true;
				}
				return false;
			}
		}
		/// <summary>
		/// Looks only at requirements in Expires mode and returns false as soon as any license
		/// meets one as Valid. It returns true otherwise, including when the feature has no
		/// Expires-mode requirements; an unknown feature returns false.
		/// </summary>
		public bool IsFeatureExpired(string featureName)
		{
			lock (_verifySync)
			{
				if (!_featuresRequirements.TryGetValue(featureName, out var value))
				{
					return false;
				}
				foreach (var item in value)
				{
					if (item.ExpirationMode != Common.Licensing.LicenseRequirements.LicenseRequirementExpirationMode.Expires)
					{
						continue;
					}
					var dongleLicenses = _dongleLicenses;
					if (dongleLicenses != null)
					{
						foreach (var item2 in dongleLicenses)
						{
							if (LicenseMeetsRequirement(item2, item) == LicenseMeetsRequirementsStatus.Valid)
							{
								return false;
							}
						}
					}
					var softwareLicenses = _softwareLicenses;
					if (softwareLicenses != null)
					{
						foreach (var item3 in softwareLicenses)
						{
							if (LicenseMeetsRequirement(item3, item) == LicenseMeetsRequirementsStatus.Valid)
							{
								return false;
							}
						}
					}
				}
				return true;
			}
		}
		/// <summary>
		/// Checks the assembly that called this method; does nothing before initialization, and a
		/// mismatch shows the corrupted-license window and exits.
		/// </summary>
		public void VerifyLicense()
		{
			if (IsInitialized)
			{
				VerifyLicense(Assembly.GetCallingAssembly());
			}
		}
		/// <summary>
		/// Recomputes NotifyLicenseExpiration after the modal window closes.
		/// </summary>
		public void ShowDialogLicenseExpirationNotificationWindow(System.Windows.Window window)
		{
			var notificationWindow = new Common.Licensing.UI.NotificationWindow();
			if (window != null)
			{
				notificationWindow.Owner = window;
			}
			notificationWindow.ShowDialog();
			SetNeedToNotifyLicenses();
		}
		/// <summary>
		/// Skipped once licensing is invalid; the WinForms handle becomes the WPF window's owner
		/// through WindowInteropHelper. _licenseWindow is set only while the dialog is open, which
		/// IsLicenseWindowOpen reports, and listeners are called after it closes.
		/// </summary>
		public void ShowDialogLicenseWindow(System.Windows.Forms.Form form)
		{
			if (!IsValid)
			{
				return;
			}
			_licenseWindow = new Common.Licensing.UI.LicenseWindow();
			if (form != null)
			{
				var windowInteropHelper = new WindowInteropHelper(_licenseWindow);
				windowInteropHelper.Owner = form.Handle;
			}
			_licenseWindow.ShowDialog();
			_licenseWindow = null;
			InvokeLicenseChangedEvents();
		}
		/// <summary>
		/// Same as the WinForms overload but with a WPF owner; it does not call the listeners after
		/// closing.
		/// </summary>
		public void ShowDialogLicenseWindow(System.Windows.Window window)
		{
			if (!IsValid)
			{
				return;
			}
			_licenseWindow = new Common.Licensing.UI.LicenseWindow();
			if (window != null)
			{
				_licenseWindow.Owner = window;
			}
			_licenseWindow.ShowDialog();
			_licenseWindow = null;
		}
		public bool IsLicenseWindowOpen()
		{
			return _licenseWindow != null;
		}
		/// <summary>
		/// Registering the same listener twice stores two references and gives two callbacks;
		/// unregistering removes only the first match.
		/// </summary>
		public void RegisterWeakEvent(IWeakEventListener listener)
		{
			_licenseChangedEventReferences.Add(new WeakReference(listener));
		}
		public void UnregisterWeakEvent(IWeakEventListener listener)
		{
			var weakReference = _licenseChangedEventReferences.FirstOrDefault((WeakReference x) => x.Target == listener);
			if (weakReference != null)
			{
				_licenseChangedEventReferences.Remove(weakReference);
			}
		}
		/// <summary>
		/// Returns the feature name of each requirement for the feature, in collection order, or
		/// null for an unknown feature.
		/// </summary>
		public System.Collections.Generic.List<string> LicenseFeaturesNeededForFeature(string featureName)
		{
			lock (_verifySync)
			{
				if (!_featuresRequirements.TryGetValue(featureName, out var value))
				{
					return null;
				}
				var list = new System.Collections.Generic.List<string>();
				foreach (var item in value)
				{
					list.Add(item.Feature.ToString());
				}
				return list;
			}
		}
		internal Zalvetor.Common.Services.Infrastructure.Enums.LicenseProduct GetProduct()
		{
			return _applicationRequirements.First().Product;
		}
		/// <summary>
		/// Returns the latest expiry among licenses that meet an Expires-mode requirement with
		/// Expired status. When none do, or the feature is unknown, returns null; DateTime.MinValue
		/// serves as the internal "nothing found" marker.
		/// </summary>
		public DateTime? GetFeatureExpirationDate(string featureName)
		{
			lock (_verifySync)
			{
				var result = DateTime.MinValue;
				if (!_featuresRequirements.TryGetValue(featureName, out var value))
				{
					return null;
				}
				foreach (var item in value)
				{
					if (item.ExpirationMode != Common.Licensing.LicenseRequirements.LicenseRequirementExpirationMode.Expires)
					{
						continue;
					}
					var dongleLicenses = _dongleLicenses;
					if (dongleLicenses != null)
					{
						foreach (var item2 in dongleLicenses)
						{
							if (LicenseMeetsRequirement(item2, item) == LicenseMeetsRequirementsStatus.Expired && result < item2.Expires)
							{
								result = item2.Expires;
							}
						}
					}
					var softwareLicenses = _softwareLicenses;
					if (softwareLicenses != null)
					{
						foreach (var item3 in softwareLicenses)
						{
							if (LicenseMeetsRequirement(item3, item) == LicenseMeetsRequirementsStatus.Expired && result < item3.Expires)
							{
								result = item3.Expires;
							}
						}
					}
				}
				if (!(result == DateTime.MinValue))
				{
					return result;
				}
				return null;
			}
		}
		/// <summary>
		/// Takes the latest Expires over top-level licenses of that product from both sources,
		/// expired or not; DateTime.MinValue when none match. It reads the lists without taking
		/// _verifySync.
		/// </summary>
		public DateTime GetExpirationDateByProduct(Zalvetor.Common.Services.Infrastructure.Enums.LicenseProduct product)
		{
			var source = new System.Collections.Generic.List<Common.Licensing.License.LicenseInfo>();
			if (_dongleLicenses != null && _dongleLicenses.Any((Common.Licensing.License.LicenseInfo lic) => lic.Product == product))
			{
				var list = source;
				var dongleLicenses = _dongleLicenses;
				list.AddRange(dongleLicenses.Where((Common.Licensing.License.LicenseInfo lic) => lic.Product == product));
			}
			if (_softwareLicenses != null && _softwareLicenses.Any((Common.Licensing.License.LicenseInfo lic) => lic.Product == product))
			{
				var list2 = source;
				var softwareLicenses = _softwareLicenses;
				list2.AddRange(softwareLicenses.Where((Common.Licensing.License.LicenseInfo lic) => lic.Product == product));
			}
			if (source.Any())
			{
				return source.Max((Common.Licensing.License.LicenseInfo a) => a.Expires);
			}
			return DateTime.MinValue;
		}
		/// <summary>
		/// Marks licensing invalid, shows the error window modally, then ends the process with exit
		/// code 0.
		/// </summary>
		private void ShowCorruptedLicenseMessage()
		{
			IsValid = false;
			new GenericWindow
			{
				Content = new CorruptedLicenseView(),
				WindowStartupLocation = WindowStartupLocation.CenterScreen,
				Title = ResourceService.GetString("LIC_Error")
			}.ShowDialog();
			Environment.Exit(0);
		}
		/// <summary>
		/// Parses the file version resource text; an assembly without one yields a null string and
		/// Version.Parse throws.
		/// </summary>
		private static Version GetFileVersion(Assembly assembly)
		{
			return Version.Parse(FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion);
		}
		internal bool VerifyLicense(Assembly callingAssembly)
		{
			if (!IsValid)
			{
				return false;
			}
			try
			{
				var fileVersion = GetFileVersion(callingAssembly);
				if (!fileVersion.Equals(_licenseVersion))
				{
					var text = $"{callingAssembly.FullName}:{fileVersion} assembly is not authorized";
					LogService.Instance.WriteError(text);
					ShowCorruptedLicenseMessage();
					return false;
				}
			}
			catch (Exception ex)
			{
				LogService.Instance.WriteError("Failed to verify calling assembly: {0}", ex);
				LogService.Instance.WriteError("Assembly: {0}", callingAssembly.FullName);
			}
			return true;
		}
		/// <summary>
		/// Hashes the serial wrapped in fixed text and returns the last two hash bytes as four
		/// uppercase hex digits; bytes 0x0A and 0xFF give "0AFF". A null or empty serial gives an
		/// empty string.
		/// </summary>
		internal string BuildDongleID(string dongleSerial)
		{
			if (string.IsNullOrEmpty(dongleSerial))
			{
				return string.Empty;
			}
			var bytes = Encoding.UTF8.GetBytes("CELL" + dongleSerial + "EB52");
			var array = MD5.Create().ComputeHash(bytes);
			return array[array.Length - 2].ToString("X2") + array[array.Length - 1].ToString("X2");
		}
		/// <summary>
		/// Checks run in order: challenge available, size at most 1024 bytes, signature, device id
		/// against this computer, then licenses built and compared with the current ones. Only then
		/// are the bytes written to the registry, a version-2 active license deactivated in the old
		/// source, and Verify run synchronously.
		/// </summary>
		internal void UpdateSoftwareLicense(string filePath, bool overrideLicense = false)
		{
			var challengeBytes = _softwareLicenseSource.ChallengeBytes;
			if (challengeBytes == null)
			{
				throw new LicenseRegistryFailureException();
			}
			var fileInfo = new FileInfo(filePath);
			if (fileInfo.Length > 1024)
			{
				LogService.Instance.WriteError("Software update: tried to load file {0} bytes length", fileInfo.Length);
				throw new LicenseFileFormatException();
			}
			var array = LicenseServiceHelper.ReadFile(filePath);
			if (!LicenseStructures.V4Licensing.VerifySignature(array))
			{
				LogService.Instance.WriteError("Software update: license file signature verification failed");
				throw new LicenseFileFormatException();
			}
			if (!LicenseStructures.V4Licensing.VerifyDeviceID(array, challengeBytes))
			{
				LogService.Instance.WriteError("Software update: license file wasn't deignated for this machine");
				throw new LicenseDeviceIDMismatchException();
			}
			var softwareLicenses = _softwareLicenseSource.GetLicenses();
			LicenseServiceHelper.LogLicenses(softwareLicenses, "current software");
			if (LicenseStructures.V4Licensing.VerifyAndBuildLicenses(array, challengeBytes, ComputerID, out var licensesFromFile) != LicenseStructures.V4LicensingReturnValue.OK)
			{
				LogService.Instance.WriteError("Software update: license file couldn't be read");
				throw new LicenseFileFormatException();
			}
			LicenseServiceHelper.LogLicenses(licensesFromFile, "software update file");
			var list = new List<Zalvetor.Common.Services.Infrastructure.Enums.LicenseProduct>(_applicationRequirements.Select((LicenseRequirement f) => f.Product).Distinct());
			LicenseServiceHelper.VerifyUpdateLicense(softwareLicenses, licensesFromFile, list, overrideLicense);
			if (_softwareLicenseSource.SetRegistrySoftwareLicenseBytes(array))
			{
				LicenseExpirationNotificator.RemoveLicenseNotifications(licensesFromFile);
				if (ActiveSoftwareLicense != null && ActiveSoftwareLicense.Version == 2)
				{
					_softwareLicenseSourceOld.DeactivateSingle(ActiveSoftwareLicense.Product);
				}
			}
			else
			{
				LogService.Instance.WriteError("Failed setting new license.");
				throw new LicenseRegistryFailureException();
			}
			Verify();
		}
		/// <summary>
		/// Copies the package into the licensing path, extracts it, and tries each file on the
		/// dongle; a device-id mismatch moves to the next file and any other error propagates. The
		/// first success queues a verification and returns, and the finally block removes the copy
		/// and the extracted folder on every path.
		/// </summary>
		internal void UpdateDongleLicenseFromZip(LicenseDongleDescriptor dongle, string zipFilePath, bool overrideLicense = false)
		{
			LogService.Instance.WriteInfo("Updating dongle from license package.");
			var text = Path.Combine(_licensingPath, "dongleLicenses.zip");
			var text2 = string.Empty;
			try
			{
				File.Copy(zipFilePath, text, overwrite: true);
				try
				{
					var fastZip = new ICSharpCode.SharpZipLib.Zip.FastZip();
					text2 = Path.Combine(_licensingPath, "DongleLicenses");
					fastZip.ExtractZip(text, text2, "");
				}
				catch (ICSharpCode.SharpZipLib.Zip.ZipException ex)
				{
					LogService.Instance.WriteError(ex);
					throw new FileFormatException();
				}
				var directoryInfo = new DirectoryInfo(text2);
				foreach (var fileInfo in directoryInfo.GetFiles())
				{
					try
					{
						UpdateDongleLicense(dongle, fileInfo.FullName, overrideLicense);
						LogService.Instance.WriteInfo("License was succesfully saved on dongle.");
						EnqueueVerifyRun();
						return;
					}
					catch (LicenseDeviceIDMismatchException)
					{
					}
				}
			}
			finally
			{
				if (File.Exists(text))
				{
					File.Delete(text);
				}
				if (!string.IsNullOrEmpty(text2) && Directory.Exists(text2))
				{
					Directory.Delete(text2, recursive: true);
				}
			}
			// Reached only when no extracted file matched the dongle's device id.
			LogService.Instance.WriteInfo("Couldn't find license file for current dongle");
			throw new FileNotFoundException("License file for dongle currently inserted wasn't found in the license package file");
		}
		/// <summary>
		/// The 224-byte file, once un-permuted, holds a new license in its first 112 bytes and a
		/// signed block in its last 112, whose first 13 bytes are a permuted computer id. All
		/// checks must pass before the registry changes. The returned 224 bytes hold the replaced
		/// license then the new one, permuted again.
		/// </summary>
		internal byte[] DeactivateSoftwareLicense(string deactivationFilePath)
		{
			if (!LicenseServiceHelper.VerifyFileLength(deactivationFilePath, 224))
			{
				LogService.Instance.WriteError("Deactivation: Invalid file length.");
				throw new LicenseFileFormatException();
			}
			var array = LicenseServiceHelper.ReadFile(deactivationFilePath);
			array = LicenseStructures.V4Licensing.PermuteBackDeactivationBytes(array);
			var array2 = new byte[112];
			Array.Copy(array, 0, array2, 0, 112);
			var array3 = new byte[112];
			Array.Copy(array, 112, array3, 0, 112);
			if (!LicenseServiceHelper.VerifyValidSHA512Ending(array3))
			{
				LogService.Instance.WriteError("Deactivation: old computerID isn't propely signed.");
				throw new LicenseFileFormatException();
			}
			var array4 = new byte[13];
			Array.Copy(array3, 0, array4, 0, 13);
			if (!LicenseStructures.V4Licensing.VerifyLicenseVersion(array2))
			{
				LogService.Instance.WriteError("Deactivation: license version isn't supported.");
				throw new LicenseFileFormatException();
			}
			if (!LicenseStructures.V4Licensing.VerifySignature(array2))
			{
				LogService.Instance.WriteError("Deactivation: new license isn't properly signed.");
				throw new LicenseFileFormatException();
			}
			array4 = _softwareLicenseSource.PermuteBackComputerID(array4);
			var challengeBytes = _softwareLicenseSource.ChallengeBytes;
			// The computer id from the file must equal this computer's challenge bytes.
			if (!challengeBytes.SequenceEqual(array4))
			{
				LogService.Instance.WriteError("Deactivation: deactivation is not for this computer.");
				throw new LicenseDeviceIDMismatchException();
			}
			var array5 = new byte[112];
			var registrySoftwareLicenseBytes = _softwareLicenseSource.GetRegistrySoftwareLicenseBytes();
			var deviceIDFromLicense = LicenseStructures.V4Licensing.GetDeviceIDFromLicense(registrySoftwareLicenseBytes);
			// The license currently stored in the registry must also belong to this computer.
			if (!challengeBytes.SequenceEqual(deviceIDFromLicense))
			{
				LogService.Instance.WriteError("Deactivation: current users license isn't intended for current computer!");
				throw new LicenseDeviceIDMismatchException();
			}
			var hardwareIDFromLicense = _softwareLicenseSource.GetHardwareIDFromLicense(array2);
			var hardwareIDFromLicense2 = _softwareLicenseSource.GetHardwareIDFromLicense(registrySoftwareLicenseBytes);
			// The hardware id inside the new license must equal the one in the current license.
			if (!hardwareIDFromLicense.SequenceEqual(hardwareIDFromLicense2))
			{
				LogService.Instance.WriteError("Deactivation: decativation license isn't intended for current computer");
				throw new LicenseDeviceIDMismatchException();
			}
			// Keeps the current registry license before it is overwritten, since it forms the
			// first half of the reply.
			Array.Copy(registrySoftwareLicenseBytes, array5, 112);
			_softwareLicenseSource.SetPersistentRandom(_softwareLicenseSource.GetPersistentRandomFromLicense(array2));
			_softwareLicenseSource.SetRegistrySoftwareLicenseBytes(array2);
			if (ActiveSoftwareLicense != null && ActiveSoftwareLicense.Version == 2)
			{
				_softwareLicenseSourceOld.DeactivateSingle(ActiveSoftwareLicense.Product);
			}
			var array6 = new byte[224];
			Array.Copy(array5, 0, array6, 0, 112);
			Array.Copy(array2, 0, array6, 112, 112);
			array6 = LicenseStructures.V4Licensing.PermuteDeactivationBytes(array6);
			LogService.Instance.WriteInfo("Deactivation: finished");
			EnqueueVerifyRun();
			return array6;
		}
		/// <summary>
		/// Builds 7 bytes: 4 from the computer identifier, 2 from the persistent random value, then
		/// a checksum byte that sums the first six with byte wrap-around (200 and 100 give 44). It
		/// then deactivates all old-source licenses, queues a verification and returns the bytes
		/// permuted.
		/// </summary>
		internal byte[] DeactivateV2SoftwareLicense()
		{
			LogService.Instance.WriteInfo("Deactivation v2: started");
			var array = new byte[7];
			Array.Copy(PARegistrySourceOld.ComputerUniqueIdentifier, 0, array, 0, 4);
			Array.Copy(PARegistrySourceOld.PersistentRandom, 0, array, 4, 2);
			byte b = 0;
			for (var i = 0; i < 6; i++)
			{
				b += array[i];
			}
			array[6] = b;
			_softwareLicenseSourceOld.DeactivateAll();
			EnqueueVerifyRun();
			return CryptoUtils.PermuteData(array, LicenseStructures.V2LicensingConsts.DEACTIVATION_BIT_PERMUTATION);
		}
		/// <summary>
		/// Passes the one existing list when only one source has licenses, or the union of both,
		/// which drops duplicates by equality; with neither, no notification is needed.
		/// </summary>
		internal void SetNeedToNotifyLicenses()
		{
			bool notify;
			if (_dongleLicenses == null && _softwareLicenses == null)
			{
				notify = false;
			}
			else if (_dongleLicenses == null || _softwareLicenses == null)
			{
				IEnumerable<Common.Licensing.License.LicenseInfo> licenses = _dongleLicenses;
				if (licenses == null)
				{
					licenses = _softwareLicenses;
				}
				notify = LicenseExpirationNotificator.SetNotifyLicenses(licenses);
			}
			else
			{
				notify = LicenseExpirationNotificator.SetNotifyLicenses(_dongleLicenses.Union(_softwareLicenses));
			}
			NotifyLicenseExpiration = notify;
		}
		internal System.Windows.Window GetLicenseWindow()
		{
			return _licenseWindow;
		}
		/// <summary>
		/// Falls back to the sub-license for the required product when the top-level product
		/// differs. Expired status is returned only for a license not flagged IsExpired whose
		/// Expires is before now. A license whose Expires is today at midnight, set by
		/// ValidateExpiration, is not IsExpired yet counts as Expired later that day.
		/// </summary>
		private LicenseMeetsRequirementsStatus LicenseMeetsRequirement(Common.Licensing.License.LicenseInfo license, LicenseRequirement requirement)
		{
			Common.Licensing.License.LicenseInfo licenseInfo = license;
			if (licenseInfo.Product != requirement.Product)
			{
				var licenseInfo2 = license.SubLicense(requirement.Product);
				if (licenseInfo2 == null)
				{
					return LicenseMeetsRequirementsStatus.NotValid;
				}
				licenseInfo = licenseInfo2;
			}
			if (licenseInfo.IsExpired)
			{
				return LicenseMeetsRequirementsStatus.NotValid;
			}
			if (requirement.Feature.IsEmpty() || licenseInfo.Features.HasFlag(requirement.Feature))
			{
				if (requirement.ExpirationMode == LicenseRequirementExpirationMode.Expires && licenseInfo.Expires < DateTime.Now)
				{
					return LicenseMeetsRequirementsStatus.Expired;
				}
				return LicenseMeetsRequirementsStatus.Valid;
			}
			return LicenseMeetsRequirementsStatus.NotValid;
		}
		/// <summary>
		/// Either of the two message ids restarts the debounce timer and is marked handled; the
		/// return value is always zero.
		/// </summary>
		private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam, ref bool handled)
		{
			if (msg == 537 || msg == 27)
			{
				SetRefreshTimer();
				handled = true;
			}
			return IntPtr.Zero;
		}
		/// <summary>
		/// Stops itself so each burst of messages yields one queued verification.
		/// </summary>
		private void RefreshTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			lock (_refreshTimer)
			{
				_refreshTimer.Stop();
			}
			EnqueueVerifyRun();
		}
		/// <summary>
		/// Stop then Start restarts the 2-second countdown, so messages 0.5 s apart produce one run
		/// 2 s after the last.
		/// </summary>
		private void SetRefreshTimer()
		{
			lock (_refreshTimerSync)
			{
				_refreshTimer.Stop();
				_refreshTimer.Start();
			}
		}
		/// <summary>
		/// Only the request that sets the flag signals the handle; requests made while one is
		/// pending add nothing.
		/// </summary>
		private void EnqueueVerifyRun()
		{
			lock (_verifyRunCountLock)
			{
				if (_verifyRun)
				{
					return;
				}
				_verifyRun = true;
			}
			_verifyWaitHandle.Set();
		}
		/// <summary>
		/// After each wake-up it keeps running Verify while the flag is set, so a request made
		/// during a Verify gets one more pass rather than being lost.
		/// </summary>
		private void VerifyExecuter()
		{
			while (true)
			{
				_verifyWaitHandle.WaitOne();
				while (true)
				{
					lock (_verifyRunCountLock)
					{
						if (!_verifyRun)
						{
							break;
						}
						_verifyRun = false;
					}
					Verify();
				}
			}
		}
		private void BlacklistIDsFillerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			LogService.Instance.WriteInfo("Finished loading blacklist.");
			// Verification with the full blacklist happens 2 s later, when the refresh timer
			// fires.
			SetRefreshTimer();
		}
		/// <summary>
		/// Splits the embedded list on CRLF and drops blank lines; duplicate ids collapse in the
		/// set.
		/// </summary>
		private void BlacklistIDsFillerDoWork(object sender, DoWorkEventArgs e)
		{
			LogService.Instance.WriteInfo("Started loading blacklist.");
			var deviceIDBlacklist = Common.Licensing.Properties.Resources.DeviceIDBlacklist;
			var array = deviceIDBlacklist.Split(new string[1]
			{
				"\r\n"
			}, StringSplitOptions.RemoveEmptyEntries);
			foreach (var item in array)
			{
				_blacklistedDeviceIDs.Add(item);
			}
		}
		/// <summary>
		/// Returns true at the first listed id after logging it; an empty input returns false.
		/// </summary>
		internal bool IsDeviceIDsBlacklisted(IEnumerable<string> deviceIDs)
		{
			foreach (var deviceID in deviceIDs)
			{
				if (_blacklistedDeviceIDs.Contains(deviceID))
				{
					LogService.Instance.WriteInfo("Device id: {0} is in the black list !!!", deviceID);
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Errors from the dongle source are logged and turned into an empty list.
		/// </summary>
		internal IList<LicenseDongleDescriptor> GetDongleLicenses(SafeNetDongleFilterOptions filter)
		{
			IList<LicenseDongleDescriptor> list = null;
			try
			{
				list = _dongleLicenseSource.GetDongleLicenses(filter);
			}
			catch (Exception exception)
			{
				LogService.Instance.WriteError(exception);
				list = new List<LicenseDongleDescriptor>();
			}
			return list;
		}
		/// <summary>
		/// Local mode searches local dongles only; any other mode searches network dongles with the
		/// product's numeric value as feature id and narrows to the saved network id when one is
		/// set.
		/// </summary>
		private SafeNetDongleFilterOptions GetDongleFilterByMode()
		{
			if (LicenseMode == Common.Licensing.UI.LicenseModes.Local)
			{
				return new SafeNetDongleFilterOptions()
				{
					DongleTypes = ESafeNetDongleTypeFilterOptions.Local
				};
			}
			var safeNetDongleFilterOptions = new SafeNetDongleFilterOptions(null, new string[1]
				{
					((int)_applicationRequirements[0].Product).ToString()
				})
				{
					DongleTypes = ESafeNetDongleTypeFilterOptions.Network
				};
			if (!string.IsNullOrWhiteSpace(DongleSettings.DongleNetworkId))
			{
				safeNetDongleFilterOptions.Id = DongleSettings.DongleNetworkId;
			}
			return safeNetDongleFilterOptions;
		}
		/// <summary>
		/// Changes licenses in place: for a product whose requirement has ExpiresOn, the first such
		/// date replaces Expires, the license becomes Demo with the features for value 0, and
		/// IsExpired compares against today's date, so a date of yesterday expires it but today's
		/// does not.
		/// </summary>
		private void ValidateExpiration(IEnumerable<Common.Licensing.License.LicenseInfo> licenses)
		{
			if (licenses == null)
			{
				return;
			}
			var enumerable = from lr in _applicationRequirements
				where lr.ExpiresOn.HasValue
				select lr;
			using var enumerator = licenses.GetEnumerator();
			while (enumerator.MoveNext())
			{
				var license = enumerator.Current;
				var enumerable2 = from @lr in enumerable
					where @lr.Product == license.Product
					select @lr into ep
					select ep.ExpiresOn.Value;
				if (!enumerable2.Any())
				{
					continue;
				}
				license.Expires = enumerable2.First();
				license.IsExpired = DateTime.Today > license.Expires;
				license.Type = Common.Licensing.License.LicenseType.Demo;
				license.Features = Common.Licensing.License.Features.EnumExtensions.GetProductFeaturesByValue(license.Product, 0);
			}
		}
		/// <summary>
		/// Combines licenses from the current and old registry sources; only those from the current
		/// source get requirement expiry overrides, and the list is logged when either source
		/// reports a change.
		/// </summary>
		private IEnumerable<Common.Licensing.License.LicenseInfo> RefreshSoftwareLicenses()
		{
			var list = new List<Common.Licensing.License.LicenseInfo>();
			var licenses = _softwareLicenseSource.GetLicenses();
			ValidateExpiration(licenses);
			if (licenses != null)
			{
				list.AddRange(licenses);
			}
			var licenses2 = _softwareLicenseSourceOld.GetLicenses();
			if (licenses2 != null)
			{
				list.AddRange(licenses2);
			}
			if (_softwareLicenseSource.SoftwareLicensesChanged || _softwareLicenseSourceOld.SoftwareLicensesChanged)
			{
				LicenseServiceHelper.LogLicenses(list, "Software");
			}
			return list;
		}
		/// <summary>
		/// A null serial, a file not exactly 112 bytes, a wrong device id, version or signature
		/// each stop the update before the dongle is written. The device-id case throws the
		/// mismatch exception that the zip loader skips.
		/// </summary>
		private void UpdateDongleLicense(LicenseDongleDescriptor dongle, string filePath, bool overrideLicense = false)
		{
			var text = dongle.Serial;
			if (text == null)
			{
				LogService.Instance.WriteError("Dongle update: Failed retrieving dongle serial. Maybe dongle is disconnected?");
				throw new LicenseDongleFailureException();
			}
			if (!LicenseServiceHelper.VerifyFileLength(filePath, 112))
			{
				LogService.Instance.WriteError("Dongle update: Invalid dongle update file length");
				throw new LicenseFileFormatException();
			}
			var array = LicenseServiceHelper.ReadFile(filePath);
			if (!LicenseStructures.V4Licensing.VerifyDeviceID(array, LicenseStructures.V4Licensing.ConvertDeviceIDToBytes(text)))
			{
				LogService.Instance.WriteWarning("Dongle update: Dongle update file wasn't intended for current dongle");
				throw new LicenseDeviceIDMismatchException();
			}
			if (!LicenseStructures.V4Licensing.VerifyLicenseVersion(array))
			{
				LogService.Instance.WriteError("Dongle update: Invalid dongle update file length");
				throw new LicenseFileFormatException();
			}
			if (!LicenseStructures.V4Licensing.VerifySignature(array))
			{
				LogService.Instance.WriteError("Dongle update: Invalid dongle update file signature");
				throw new LicenseFileFormatException();
			}
			LicenseServiceHelper.LogLicenses(dongle.Licenses, "current dongle");
			if (LicenseStructures.V4Licensing.VerifyAndBuildLicenses(array, LicenseStructures.V4Licensing.ConvertDeviceIDToBytes(text), text, out var licensesFromFile) != 0)
			{
				throw new LicenseDongleFailureException();
			}
			LicenseServiceHelper.LogLicenses(licensesFromFile, "dongle update file");
			IList<Zalvetor.Common.Services.Infrastructure.Enums.LicenseProduct> overridadbles = new List<Zalvetor.Common.Services.Infrastructure.Enums.LicenseProduct>(_applicationRequirements.Select((LicenseRequirement f) => f.Product).Distinct());
			LicenseServiceHelper.VerifyUpdateLicense(dongle.Licenses, licensesFromFile, overridadbles, overrideLicense);
			try
			{
				dongle.UpdateDongleLicense(array);
				LicenseExpirationNotificator.RemoveLicenseNotifications(licensesFromFile);
			}
			catch (Exception ex)
			{
				LogService.Instance.WriteError("Failed to write dongle: {0}, Error: {1}", dongle.Serial, ex);
				throw new LicenseDongleFailureException();
			}
		}
		/// <summary>
		/// Prunes dead references and iterates a copy, so a listener that unregisters during its
		/// callback does not disturb the loop. IsAlive is tested again because collection can
		/// happen between steps, and callbacks run on the thread that raised the change.
		/// </summary>
		private void InvokeLicenseChangedEvents()
		{
			_licenseChangedEventReferences.RemoveAll((WeakReference r) => !r.IsAlive);
			var references = _licenseChangedEventReferences.ToArray();
			foreach (var weakReference in references)
			{
				if (weakReference.IsAlive)
				{
					((IWeakEventListener)weakReference.Target).ReceiveWeakEvent(GetType(), this, EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// Joins items with ", " and no leading separator; a, b, c gives "a, b, c" and an empty
		/// collection gives an empty string.
		/// </summary>
		private static string ListToString(System.Collections.IEnumerable collection)
		{
			var stringBuilder = new StringBuilder();
			foreach (var item in collection)
			{
				if (stringBuilder.Length == 0)
				{
					stringBuilder.Append(item);
				}
				else
				{
					stringBuilder.AppendFormat(", {0}", item);
				}
			}
			return stringBuilder.ToString();
		}
	}
}
