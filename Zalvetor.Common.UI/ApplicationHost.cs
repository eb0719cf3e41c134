/*
 * Builds the WPF application shell. During construction it registers the shared service factories,
 * reads the licensing path from the application service and runs the startup tasks found in the
 * entry assembly. On startup it asks the derived class for the main window, shows it modally and
 * shuts the application down when that dialog closes. The licensing base class hooks first
 * activation inside base.OnStartup, so the license check runs while the main window is showing.
 */
using System;
using System.Reflection;
using System.Windows;
using Zalvetor.Common.Interfaces;
using Zalvetor.Common.Services.Common;
using Zalvetor.Common.Services.Infrastructure;
using Zalvetor.Common.Services.Interfaces;
using Zalvetor.Common.UI.Data.ObjectManager;
using Zalvetor.Common.UI.Services.DataTemplates;
using Zalvetor.Common.UI.Services.Events;
using Zalvetor.Common.UI.Services.Selection;
using Zalvetor.Common.UI.Services.Tools;
using Zalvetor.Common.UI.Services.ViewModels;
using Zalvetor.Common.UI.Services.ViewsInput;
using Zalvetor.Common.UI.Utils;

namespace Zalvetor.Common.UI
{
	/// <summary>
	/// Base class for host applications
	/// </summary>
	public abstract class ApplicationHost : ApplicationHostLicensing
	{
		#region Data members
		/// <summary>
		/// Captured once in the constructor and returned by LicensingPath when licensing
		/// initializes on first activation.
		/// </summary>
		private string _licensePath;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of <see cref="ApplicationHost"/> class
		/// </summary>
		protected ApplicationHost()
		{
			StartupTasks();
		}
		#endregion

		#region Implementation
		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);
			var window = StartupMainWindow();
			if (window != null)
			{
				window.ShowDialog();
			}
			// Reached after ShowDialog returns, or at once when no window was supplied. The
			// licensing base sets explicit shutdown, so closing the window alone does not end the
			// process.
			Shutdown();
		}
		private void StartupTasks()
		{
			RegisterServices();
			// Must follow RegisterServices, because this Get creates the application service from
			// the factory just registered.
			_licensePath = ServiceManager.Get<IApplicationService>().LicensingPath;
			RunStartupTasks(Assembly.GetEntryAssembly());
		}

		private static void RunStartupTasks(Assembly asmbly)
		{
			var types = asmbly.GetTypes();
			foreach (Type type in types)
			{
				// Matches by interface name only. A type that fails to construct or to run is
				// caught and skipped, and the loop goes on.
				if (type.GetInterface("IStartupTask") == null)
					continue;

				try
				{
					(Activator.CreateInstance(type) as IStartupTask).Run();
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Called from the constructor, so an override runs before the derived constructor body. It
		/// must still register IApplicationService, which StartupTasks reads right after.
		/// </summary>
		protected virtual void RegisterServices()
		{
			ServiceManager.Register<IApplicationService>(() => new ApplicationService());
			// The managers are internal and reached only through ServiceManager. Each is created on
			// its first Get, so the tools manager finds the views input manager registered.
			ServiceManager.Register<IEventsManager>(() => new EventsManager());
			ServiceManager.Register<IObjectsManager>(() => new ObjectsManager());
			ServiceManager.Register<IViewsInputManager>(() => new ViewsInputsManager());
			ServiceManager.Register<IToolsManager>(() => new ToolsManager());
			ServiceManager.Register<ISelectionManager>(() => new SelectionManager());
			ServiceManager.Register<IViewModelsManager>(() => new ViewModelsManager());
			ServiceManager.Register<IDataTemplatesManager>(() => new DataTemplatesManager());
		}

		protected abstract Window StartupMainWindow();

		protected override string LicensingPath { get { return _licensePath; } }

		#region Properties
		/// <summary>
		/// Is application is running in design mode
		/// </summary>
		public static bool IsDesignMode { get { return DesignerHelpers.IsInDesignModeStatic; } }
		#endregion

		#endregion
	}
}
