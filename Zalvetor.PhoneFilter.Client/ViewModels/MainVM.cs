/*
 * Main view model for a phone identification screen. It keeps the full phone list, a filtered and
 * sorted collection view over that list, a phone matcher and a question navigator. Gallery and
 * question commands change the selected answers and then call UpdateMatching, which rebuilds the
 * matcher's criteria from the navigator's selections. RematchPhones then stores the matching
 * phones in a set, and the view's filter checks that set together with the free-text Filter.
 * FillPhones has to run before Filter or any matching, because it creates the view those paths
 * refresh. Changing CurrentPhoneType clears every question and rematches; the remaining commands
 * open dialogs, zip logs or look phones up by TAC.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Zalvetor.Common.Services.Infrastructure;
using Zalvetor.Common.Services.Interfaces;
using Zalvetor.Common.Services.Interfaces.Licensing;
using Zalvetor.Common.Utils.WPF.Commands;
using Zalvetor.Common.Utils.WPF.MVVM;
using Zalvetor.Logger;
using Zalvetor.PhoneFilter.Client.Properties;
using Zalvetor.PhoneFilter.Client.Utils.PhoneSupport;
using Zalvetor.PhoneFilter.Client.Utils.Tacs;
using Zalvetor.PhoneFilter.Client.Views;
using Zalvetor.PhoneFilter.Data;
using Zalvetor.PhoneFilter.Data.Definition;
using Zalvetor.PhoneFilter.Data.Matching;
using Common.Resources;
using MessageBox = System.Windows.MessageBox;

namespace Zalvetor.PhoneFilter.Client.ViewModels
{
    public class MainVM : BaseVM
    {
        #region members
        /// <summary>
        /// Created by SetupCollectionView inside FillPhones and null before that, in which case
        /// PhoneCount reports 0.
        /// </summary>
        private ListCollectionView _phonesCollectionView;
        private readonly string _appTempFolder;
        /// <summary>
        /// Phones that passed the last RematchPhones; InternalFilterPhone checks it only while
        /// _matched is true, and the set form drops duplicates.
        /// </summary>
        private readonly HashSet<Phone> _matchingPhones = new HashSet<Phone>();
        private readonly IApplicationService _appService = ServiceManager.Get<IApplicationService>();
        /// <summary>
        /// False means no match has been computed yet, so the answer part of the filter lets every
        /// phone through.
        /// </summary>
        private bool _matched;
        private string _filter;
        /// <summary>
        /// Starts from the persisted user setting; the ShowAllHelp setter writes changes back.
        /// </summary>
        private bool _showAllHelp = Settings.Default.ShowAllHelp;
        private PhoneType _currentPhoneType;

        #endregion

        #region Properties
        public List<Phone> Phones { get; private set; }
        public PhoneMatcher Matcher { get; private set; }
        public QuestionNavigator Navigator { get; private set; }
        public MainVM()
        {
            Phones = new List<Phone>();
            // The matcher is given the same list instance that FillPhones later appends to.
            Matcher = new PhoneMatcher(Phones);
            Navigator = new QuestionNavigator(new Questions());
            // Per-product, per-version folder under the user's temp path, used by ZipLogFiles as
            // the parent of its work folders.
            _appTempFolder = Path.Combine(Path.GetTempPath(),
                string.Format("{0}_{1}", _appService.ProductName, _appService.Version));
        }
        private void SetupCollectionView()
        {
            // Because Phones is an IList, WPF's default view for it is a ListCollectionView, which
            // the cast relies on; the view is shared by any control bound to Phones.
            _phonesCollectionView = (ListCollectionView)(CollectionViewSource.GetDefaultView(Phones));
            _phonesCollectionView.Filter = InternalFilterPhone;
            // The sort key is a property name, resolved at run time against each Phone.
            _phonesCollectionView.SortDescriptions.Add(new SortDescription("FullName", ListSortDirection.Ascending));
        }
        private bool InternalFilterPhone(object obj)
        {
            var phone = obj as Phone;
            // A phone is shown only if it is in the matched set (or no match exists yet) and fits
            // the text filter; with _matched false and an empty Filter, every phone passes.
            return phone != null && (!_matched || _matchingPhones.Contains(phone)) && IsFilterMatch(phone);
        }
        private bool IsFilterMatch(Phone phone)
        {
            // A null, empty or whitespace filter accepts every phone.
            return string.IsNullOrWhiteSpace(Filter) || phone.IsSearchMatch(Filter);
        }


        public ICommand ToggleItemCommand
        {
            get
            {
                // Each get builds a new command instance. Phone-type items are excluded because
                // the phone type is single-choice and goes through SetItemCommand; disabled items
                // can still be toggled off if selected.
                return new ActionCommand<GalleryItemVM>(
                    i =>
                    {
                        i.IsSelected = !i.IsSelected;
                        UpdateItemMatching(i.Item);
                    },
                    i => i != null && (i.IsEnabled || i.IsSelected) && !(i.Item is PhoneTypeGalleryItem));
            }
        }
        public ICommand SetItemCommand
        {
            get
            {
                return new ActionCommand<GalleryItemVM>(
                    i =>
                    {
                        i.IsSelected = true;
                        // Deselecting every sibling in the owner gallery leaves the clicked item
                        // as the only selected one there.
                        foreach (var ItemToRemove in i.Owner.GalleryItems.Where(vm => (i != vm)))
                        {
                            ItemToRemove.IsSelected = false;
                        }
                        UpdateItemMatching(i.Item);
                    },
                    i => i != null && (i.IsEnabled || i.IsSelected));
            }
        }
        public ICommand SetItemAndAdvanceCommand
        {
            get
            {
                return new ActionCommand<GalleryItemVM>(
                    i =>
                    {
                        // Selection runs first so the navigator sees the new answer; advancing
                        // happens only when GoNext allows it.
                        SetItemCommand.Execute(i);
                        if (Navigator.GoNext.CanExecute(null))
                            Navigator.GoNext.Execute(null);
                    },
                    i => SetItemCommand.CanExecute(i));
            }
        }
        private void UpdateItemMatching(GalleryItem item)
        {
            // Phone-type items go through the CurrentPhoneType setter, which clears questions and
            // rematches on its own; any other item rematches, passing its question so ApplyPhones
            // can skip it.
            if (item is PhoneTypeGalleryItem)
            {
                CurrentPhoneType = ((PhoneTypeGalleryItem)item).PhoneType;
            }
            else
            {
                UpdateMatching(Navigator.Container.GetQuestion(item));
            }
        }
        public ICommand ClearQuestionCommand
        {
            get
            {
                return new ActionCommand<IQuestionVM>(
                    q =>
                    {
                        q.Clear();
                        // Matched by comparing the question's name with the localized resource
                        // text, so the phone type also resets when its question is cleared.
                        if (q.Question.Name == ResourceService.GetString("MainWindow_PhoneType"))
                            CurrentPhoneType = PhoneType.All;
                        //Update VM properties by clearing
                        UpdateMatching(null);
                    },
                    q => q != null && q.IsDirty);
            }
        }
        public ICommand ClearQuestionGroup
        {
            get
            {
                return new ActionCommand<IQuestionGroupVM>(
                    g =>
                        {
                            g.Clear();
                            //Update VM properties by clearing
                            UpdateMatching(null);
                        },
                    g => g != null && g.IsDirty);
            }
        }
        public string Filter
        {
            get { return _filter; }
            set
            {
                _filter = value;
                OnPropertyChanged("Filter");
                // Refresh reruns InternalFilterPhone over every phone, and PhoneCount is raised
                // after it because the view's count changes with the refresh.
                _phonesCollectionView.Refresh();
                OnPropertyChanged("PhoneCount");
            }
        }
        public int PhoneCount
        {
            get
            {
                // The view's Count includes only the items that pass the filter.
                return _phonesCollectionView == null ? 0 : _phonesCollectionView.Count;
            }
        }
        private void UpdateMatching(IGalleryQuestion skipQuestion)
        {
            // Criteria are rebuilt from scratch on every call, so answers the user has deselected
            // drop out of the matcher.
            _matched = false;
            Matcher.Reset();
            // Gallery selections and measurement values are merged into one lazy sequence of
            // IQuestionMatcher that is evaluated by the foreach below.
            var matchers = Navigator.SelectedGalleryItems.Select(g => new GalleryMatcher(g, g.Key))
                                    .Cast<IQuestionMatcher>()
                                    .Concat(
                                        Navigator.SelectedMeasurementValues.Select(
                                            m => new MeasurmentMatcher(m.Key, m.Value)));

            foreach (var matcher in matchers)
            {
                Matcher.Set(matcher);
            }

            // skipQuestion is passed through unchanged; most callers pass null.
            RematchPhones(skipQuestion);
        }

        private void RematchPhones(IGalleryQuestion skipQuestion)
        {
            _matched = true;
            _matchingPhones.Clear();

            // Adding through the set collapses any phone returned more than once.
            foreach (var phone in Matcher.GetMatchingPhones())
            {
                _matchingPhones.Add(phone);
            }
            // The navigator receives the matched set, with skipQuestion passed along for the
            // question just answered.
            Navigator.ApplyPhones(_matchingPhones, skipQuestion);
            _phonesCollectionView.Refresh();
            OnPropertyChanged("PhoneCount");
        }
        public void FillPhones(IEnumerable<Phone> phones)
        {
            Phones.AddRange(phones);
            // The phones sequence is enumerated by AddRange, by Count and by ApplyPhones, so it
            // has to yield the same items each time.
            App.SupportedPhonesNumber = phones.Count();
            // The view is set up only after the list is filled, so its filter and sort start with
            // all phones present.
            SetupCollectionView();
            Navigator.ApplyPhones(phones);
            OnPropertyChanged("Phones");
            OnPropertyChanged("PhoneCount");
        }

        public ICommand ShowPhoneInfo
        {
            get
            {
                return new ActionCommand<Phone>(
                    p =>
                    new PhoneInfoWindow(p, new Questions(), SupportContainer).ShowDialog());
            }
        }

        public ICommand UpdateMeasurementValuesCommand
        {
            get
            {
                return new ActionCommand(() => UpdateMatching(null));
            }
        }

        public PhoneType CurrentPhoneType
        {
            get
            {
                return _currentPhoneType;
            }
            set
            {
                _currentPhoneType = value;
                OnPropertyChanged("CurrentPhoneType");
                OnPropertyChanged("PhoneTypeSelected");

                // The matcher gets the new type before the rematch below, so UpdateMatching
                // already filters by it.
                Matcher.PhoneType = _currentPhoneType;

                Navigator.CurrentPhoneType = value;
                // Changing the phone type therefore discards every earlier answer before the
                // rematch.
                ClearAllSelectedItems();
                UpdateMatching(null);
            }
        }

        private void ClearAllSelectedItems()
        {
            foreach (var question in Navigator.Questions)
            {
                question.Clear();
            }
        }

        public ICommand EditPhoneType
        {
            get
            {
                return new ActionCommand(() => Navigator.CurrentGroup = Navigator.PhoneTypeQuestionGroup);
            }
        }

        public ICommand Restart
        {
            get
            {
                return new ActionCommand(Clear);
            }
        }

        public ICommand UserGuideCommand
        {
            get
            {
                return new ActionCommand(ShowUserGuide);
            }
        }

        public ICommand ShowLicenseDetailsCommand
        {
            get
            {
                return new ActionCommand(ShowLicenseDetails);
            }
        }

        public ICommand ZipLogFilesCommand
        {
            get
            {
                return new ActionCommand(ZipLogFiles);
            }
        }

        public ICommand AboutCommand
        {
            get
            {
                return new ActionCommand(ShowAbout);
            }
        }


        #endregion

        #region help methods

        /// <summary>
        /// Copies every file in the log folder into a new GUID-named folder, then zips that folder
        /// at level 9 into logs.zip inside a second GUID folder, so the archive is not written into
        /// the folder being zipped. The second folder is then opened in the shell, and any
        /// exception is logged and shown to the user.
        /// </summary>
        private void ZipLogFiles()
        {
            try
            {
                var logPath = LoggerService.LogPath;
                var logFolder = Path.GetDirectoryName(logPath);

                if (!string.IsNullOrEmpty(logPath) && !string.IsNullOrEmpty(logFolder))
                {
                    // create a folder for the logs
                    var tempSubFolder1 = Path.Combine(_appTempFolder ?? "", Guid.NewGuid().ToString());
                    Directory.CreateDirectory(tempSubFolder1);

                    // copy the log files to that folder
                    var logFiles = new DirectoryInfo(logFolder).GetFiles();

                    foreach (var logFile in logFiles)
                    {
                        // Existing files with the same name are overwritten.
                        logFile.CopyTo(Path.Combine(tempSubFolder1, logFile.Name), true);
                    }

                    // zip the folder containing the log files
                    var tempSubFolder2 = Path.Combine(_appTempFolder ?? "", Guid.NewGuid().ToString());
                    Directory.CreateDirectory(tempSubFolder2);
                    var zipFilePath = Path.Combine(tempSubFolder2, "logs.zip");
                    var zipService = ServiceManager.Get<IZipService>();
                    zipService.Zip(tempSubFolder1, zipFilePath, 9);

                    // Passing a folder path opens that folder in the file explorer, so the user
                    // can pick up logs.zip.
                    Process.Start(tempSubFolder2);
                }
            }
            catch (Exception ex)
            {
                LoggerService.WriteError(ex);
                MessageBox.Show("An error has occured. Error message: " + ex.Message + " " + ex.StackTrace);
            }
        }

        private static void ShowLicenseDetails()
        {
            try
            {
                // The main window is passed as the owner of the license dialog.
                var ownerWindow = Application.Current.MainWindow;
                ServiceManager.Get<ILicenseService>().ShowDialogLicenseWindow(ownerWindow);
            }
            catch (Exception ex)
            {
                LoggerService.WriteError(ex);
                MessageBox.Show("An error has occured. Error message: " + ex.Message + " " + ex.StackTrace);
            }
        }

        private static void ShowUserGuide()
        {
            // Resolved against the executable's folder, where the build copies the guide.
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Guide.pdf");

            if (!File.Exists(path))
            {
                MessageBox.Show("File not found!", "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else
                Process.Start(path);
        }

        private static void ShowAbout()
        {
            // The dialog opens 200 units right of and below the main window's top-left corner.
            var about = new About {
            Top = Application.Current.MainWindow.Top + 200,
            Left = Application.Current.MainWindow.Left + 200
        };
        about.ShowDialog();
        }

        /// <summary>
        /// Clearing Filter refreshes the view. Setting CurrentPhoneType to All then clears all
        /// questions and rematches, and the navigator is sent back to the phone-type group, which
        /// is cleared as well.
        /// </summary>
        public void Clear()
        {
            Filter = null;
            _matched = false;

            CurrentPhoneType = PhoneType.All;
            Navigator.CurrentGroup = Navigator.PhoneTypeQuestionGroup;
            Navigator.CurrentGroup.Clear();
        }

        public bool PhoneTypeSelected
        {
            // All stands for no phone type chosen, so any other value counts as selected.
            get { return _currentPhoneType != PhoneType.All; }
        }
        public SupportContainer SupportContainer { get; set; }
        public TacContainer TacContainer { get; set; }

        public ICommand OpenByTac
        {
            get
            {
                return new ActionCommand<string>(tac =>
                {
                    // TacContainer is a settable property, and both this lookup and the CanExecute
                    // check need it assigned first.
                    var phone = TacContainer.Get(tac);

                    if (phone == null)
                    {
                        // Shows the localized not-found message built with the entered TAC; a
                        // found phone goes to the same info dialog as ShowPhoneInfo.
                        MessageBox.Show(string.Format(ResourceService.GetString("PHONEFILTER_CANT_FIND_PHONE_FOR_TAC", tac)));
                    }
                    else
                    ShowPhoneInfo.Execute(phone);

                }, tac => !string.IsNullOrEmpty(tac) && TacContainer.IsValidTac(tac));
            }
        }
        public ICommand CantFindPhoneCommand
        {
            get
            {
                return new ActionCommand(() =>
                    {
                        // The dialog receives the matcher with whatever criteria are currently
                        // set.
                        var wnd = new CantFindPhoneWindow(Matcher);
                        wnd.ShowDialog();
                    });
            }
        }

        public ICommand OpenSettingsCommand
        {
            get
            {
                return new ActionCommand(() =>
                    {
                        SettingsWindow wnd = new SettingsWindow();
                        SettingsWindowVM vm = new SettingsWindowVM();

                        // Closing asks the view model through OnCancelling, and a false result
                        // cancels the close. Both the window's own close button and RequestClose,
                        // which calls Close, pass through this check.
                        wnd.Closing += (s, e) =>
                            {
                                bool ok = vm.OnCancelling(); //bring over user decision
                                e.Cancel = !(ok);
                            };

                        vm.RequestClose += (s, e) => wnd.Close();
                        wnd.DataContext = vm;

                        wnd.ShowDialog();
                    });
            }
        }

        public bool ShowAllHelp
        {
            get
            {
                return _showAllHelp;
            }

            set
            {
                _showAllHelp = value;
                Settings.Default.ShowAllHelp = value;
                // Each change is saved to user settings right away, so it survives a restart.
                Settings.Default.Save();

                OnPropertyChanged("ShowAllHelp");
            }
        }
        #endregion
    }
}
