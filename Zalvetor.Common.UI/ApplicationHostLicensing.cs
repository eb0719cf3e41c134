/*
 * Adds license checking to the application. The constructor registers the license service, startup
 * hooks the first Activated event, and that handler starts the device monitor, subscribes for
 * license notices and initializes licensing with the path the derived class supplies. Any
 * exception there is logged, shown in a message box and ends the process. Otherwise the license is
 * verified: the license window is offered, and the application shuts down if the license stays
 * invalid. License notices arriving later re-run that verification on the UI thread.
 */
using System;
using System.Windows.Interop;
using Zalvetor.Common.Services.Infrastructure;
using Zalvetor.Common.Services.Interfaces.Licensing;
using Zalvetor.Logger;
using Common.Licensing;

namespace Zalvetor.Common.UI
{
	/// <summary>
	/// Base class for host applications
	/// </summary>
	public abstract class ApplicationHostLicensing : System.Windows.Application, System.Windows.IWeakEventListener
	{
		#region Data members
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of <see cref="ApplicationHostLicensing"/> class
		/// </summary>
		protected ApplicationHostLicensing()
		{
			// Closing windows does not end the application. It ends only through explicit calls,
			// such as those in EnsureValidLicense and ApplicationHost.OnStartup.
			ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;
			ServiceManager.Register<ILicenseService>(() => LicenseService.Instance);
		}
		#endregion

		#region Implementation
		protected override void OnStartup(System.Windows.StartupEventArgs e)
		{
			base.OnStartup(e);
			Activated += ApplicationOnActivated;
		}
		protected virtual void ApplicationOnActivated(object sender, EventArgs e)
		{
			// Detaches at once, so the license setup runs on the first activation only.
			Activated -= ApplicationOnActivated;
			try
			{
				ServiceManager.Get<ILicenseService>().StartupDeviceMonitor(new WindowInteropHelper(MainWindow).Handle);
				ServiceManager.Get<ILicenseService>().RegisterWeakEvent(this);
				ServiceManager.Get<ILicenseService>().Initialize(LicensingPath);
			}
			catch (LicenseRegistryFailureException ex)
			{
				LoggerService.WriteFatal(ex);
				System.Windows.MessageBox.Show("Some of the products components were not properly installed. Please reinstall as Admin." + Environment.NewLine +
																		  "If problem persists, please contact Zalvetor Support.");
				Environment.Exit(0);
			}
			catch (Exception ex)
			{
				LoggerService.WriteFatal(ex);
				System.Windows.MessageBox.Show(String.Format("Unexpected license error: {0}", ex.Message));
				Environment.Exit(0);
			}
			// Reached only when setup did not throw, since both catch blocks exit the process.
			EnsureValidLicense();
		}
		protected virtual void EnsureValidLicense()
		{
			if (ServiceManager.Get<ILicenseService>().VerifyResult)
				return;
			ServiceManager.Get<ILicenseService>().ShowDialogLicenseWindow(Current.MainWindow);
			if (!ServiceManager.Get<ILicenseService>().VerifyResult)
				Shutdown();
		}
		protected abstract string LicensingPath { get; }

		public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			if ((typeof(ILicenseService).IsAssignableFrom(managerType)) &&
			    !ServiceManager.Get<ILicenseService>().IsLicenseWindowOpen())
			{
				// Weak events may arrive on another thread. The check can show a window, so it is
				// marshalled to the dispatcher when off the UI thread.
				if (Dispatcher.CheckAccess())
				{
					EnsureValidLicense();
				}
				else
				{
					Dispatcher.BeginInvoke(new Action(EnsureValidLicense));
				}
			}
			return false;
		}
		#endregion
	}
}
