namespace Common.Resources.Properties {
    using System;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Retrieves the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Common.Resources.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string Application {
            get {
                return ResourceManager.GetString("Application", resourceCulture);
            }
        }
        
        public static string ApplicationCommandText_Copy {
            get {
                return ResourceManager.GetString("ApplicationCommandText_Copy", resourceCulture);
            }
        }
        
        public static string ApplicationCommandText_Cut {
            get {
                return ResourceManager.GetString("ApplicationCommandText_Cut", resourceCulture);
            }
        }
        
        public static string ApplicationCommandText_Paste {
            get {
                return ResourceManager.GetString("ApplicationCommandText_Paste", resourceCulture);
            }
        }
        
        public static string ApplicationCommandText_Redo {
            get {
                return ResourceManager.GetString("ApplicationCommandText_Redo", resourceCulture);
            }
        }
        
        public static string ApplicationCommandText_Undo {
            get {
                return ResourceManager.GetString("ApplicationCommandText_Undo", resourceCulture);
            }
        }
        
        public static string Apply {
            get {
                return ResourceManager.GetString("Apply", resourceCulture);
            }
        }
        
        public static string ApplyFilter {
            get {
                return ResourceManager.GetString("ApplyFilter", resourceCulture);
            }
        }
        
        public static string ArrangeTabGroupTitle_D {
            get {
                return ResourceManager.GetString("ArrangeTabGroupTitle_D", resourceCulture);
            }
        }
        
        public static string AvailableColors_T {
            get {
                return ResourceManager.GetString("AvailableColors_T", resourceCulture);
            }
        }
        
        public static string Bytes {
            get {
                return ResourceManager.GetString("Bytes", resourceCulture);
            }
        }
        
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        public static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }
        
        public static string CloseProject {
            get {
                return ResourceManager.GetString("CloseProject", resourceCulture);
            }
        }
        
        public static string CloseTab {
            get {
                return ResourceManager.GetString("CloseTab", resourceCulture);
            }
        }
        
        public static string Comment {
            get {
                return ResourceManager.GetString("Comment", resourceCulture);
            }
        }
        
        public static string Content {
            get {
                return ResourceManager.GetString("Content", resourceCulture);
            }
        }
        
        public static string Data {
            get {
                return ResourceManager.GetString("Data", resourceCulture);
            }
        }
        
        public static string DataSizeBytes_DF0 {
            get {
                return ResourceManager.GetString("DataSizeBytes_DF0", resourceCulture);
            }
        }
        
        public static string DataSizeGB_DF0 {
            get {
                return ResourceManager.GetString("DataSizeGB_DF0", resourceCulture);
            }
        }
        
        public static string DataSizeKB_DF0 {
            get {
                return ResourceManager.GetString("DataSizeKB_DF0", resourceCulture);
            }
        }
        
        public static string DataSizeMB_DF0 {
            get {
                return ResourceManager.GetString("DataSizeMB_DF0", resourceCulture);
            }
        }
        
        public static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        public static string Details_AA1 {
            get {
                return ResourceManager.GetString("Details_AA1", resourceCulture);
            }
        }
        
        public static string Details_AA2 {
            get {
                return ResourceManager.GetString("Details_AA2", resourceCulture);
            }
        }
        
        public static string DialogButtonNo_D {
            get {
                return ResourceManager.GetString("DialogButtonNo_D", resourceCulture);
            }
        }
        
        public static string DialogButtonYes_D {
            get {
                return ResourceManager.GetString("DialogButtonYes_D", resourceCulture);
            }
        }
        
        public static string Direction {
            get {
                return ResourceManager.GetString("Direction", resourceCulture);
            }
        }
        
        public static string Direction_C {
            get {
                return ResourceManager.GetString("Direction_C", resourceCulture);
            }
        }
        
        public static string Duration {
            get {
                return ResourceManager.GetString("Duration", resourceCulture);
            }
        }
        
        public static string Duration_CF0 {
            get {
                return ResourceManager.GetString("Duration_CF0", resourceCulture);
            }
        }
        
        public static string EditingCommandText_AlignCenter {
            get {
                return ResourceManager.GetString("EditingCommandText_AlignCenter", resourceCulture);
            }
        }
        
        public static string EditingCommandText_AlignJustify {
            get {
                return ResourceManager.GetString("EditingCommandText_AlignJustify", resourceCulture);
            }
        }
        
        public static string EditingCommandText_AlignLeft {
            get {
                return ResourceManager.GetString("EditingCommandText_AlignLeft", resourceCulture);
            }
        }
        
        public static string EditingCommandText_AlignRight {
            get {
                return ResourceManager.GetString("EditingCommandText_AlignRight", resourceCulture);
            }
        }
        
        public static string EditingCommandText_DecreaseFontSize {
            get {
                return ResourceManager.GetString("EditingCommandText_DecreaseFontSize", resourceCulture);
            }
        }
        
        public static string EditingCommandText_DecreaseIndentation {
            get {
                return ResourceManager.GetString("EditingCommandText_DecreaseIndentation", resourceCulture);
            }
        }
        
        public static string EditingCommandText_IncreaseFontSize {
            get {
                return ResourceManager.GetString("EditingCommandText_IncreaseFontSize", resourceCulture);
            }
        }
        
        public static string EditingCommandText_IncreaseIndentation {
            get {
                return ResourceManager.GetString("EditingCommandText_IncreaseIndentation", resourceCulture);
            }
        }
        
        public static string EditingCommandText_ToggleBold {
            get {
                return ResourceManager.GetString("EditingCommandText_ToggleBold", resourceCulture);
            }
        }
        
        public static string EditingCommandText_ToggleBullets {
            get {
                return ResourceManager.GetString("EditingCommandText_ToggleBullets", resourceCulture);
            }
        }
        
        public static string EditingCommandText_ToggleItalic {
            get {
                return ResourceManager.GetString("EditingCommandText_ToggleItalic", resourceCulture);
            }
        }
        
        public static string EditingCommandText_ToggleNumbering {
            get {
                return ResourceManager.GetString("EditingCommandText_ToggleNumbering", resourceCulture);
            }
        }
        
        public static string EditingCommandText_ToggleUnderline {
            get {
                return ResourceManager.GetString("EditingCommandText_ToggleUnderline", resourceCulture);
            }
        }
        
        public static string EndTime {
            get {
                return ResourceManager.GetString("EndTime", resourceCulture);
            }
        }
        
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        public static string Error_T {
            get {
                return ResourceManager.GetString("Error_T", resourceCulture);
            }
        }
        
        public static string Exit {
            get {
                return ResourceManager.GetString("Exit", resourceCulture);
            }
        }
        
        public static string Folder {
            get {
                return ResourceManager.GetString("Folder", resourceCulture);
            }
        }
        
        public static string GB {
            get {
                return ResourceManager.GetString("GB", resourceCulture);
            }
        }
        
        public static string Help {
            get {
                return ResourceManager.GetString("Help", resourceCulture);
            }
        }
        
        public static string HomeTabHeader_D {
            get {
                return ResourceManager.GetString("HomeTabHeader_D", resourceCulture);
            }
        }
        
        public static string ID {
            get {
                return ResourceManager.GetString("ID", resourceCulture);
            }
        }
        
        public static string Incoming {
            get {
                return ResourceManager.GetString("Incoming", resourceCulture);
            }
        }
        
        public static string Index {
            get {
                return ResourceManager.GetString("Index", resourceCulture);
            }
        }
        
        public static string ItemTitle_D {
            get {
                return ResourceManager.GetString("ItemTitle_D", resourceCulture);
            }
        }
        
        public static string KB {
            get {
                return ResourceManager.GetString("KB", resourceCulture);
            }
        }
        
        public static string Language_C {
            get {
                return ResourceManager.GetString("Language_C", resourceCulture);
            }
        }
        
        public static string LayoutTabHeader_D {
            get {
                return ResourceManager.GetString("LayoutTabHeader_D", resourceCulture);
            }
        }
        
        public static string ListFormat_D_F1 {
            get {
                return ResourceManager.GetString("ListFormat_D_F1", resourceCulture);
            }
        }
        
        public static string ListNumberFormat_F0 {
            get {
                return ResourceManager.GetString("ListNumberFormat_F0", resourceCulture);
            }
        }
        
        public static string ListSeparator_D {
            get {
                return ResourceManager.GetString("ListSeparator_D", resourceCulture);
            }
        }
        
        public static string MainMenuFile {
            get {
                return ResourceManager.GetString("MainMenuFile", resourceCulture);
            }
        }
        
        public static string MainMenuView_D {
            get {
                return ResourceManager.GetString("MainMenuView_D", resourceCulture);
            }
        }
        
        public static string Map {
            get {
                return ResourceManager.GetString("Map", resourceCulture);
            }
        }
        
        public static string MaximizeRibbonCommandDescription_D {
            get {
                return ResourceManager.GetString("MaximizeRibbonCommandDescription_D", resourceCulture);
            }
        }
        
        public static string MaximizeRibbonCommandDescriptionTitle_D {
            get {
                return ResourceManager.GetString("MaximizeRibbonCommandDescriptionTitle_D", resourceCulture);
            }
        }
        
        public static string MB {
            get {
                return ResourceManager.GetString("MB", resourceCulture);
            }
        }
        
        public static string MeasurementSystem_C {
            get {
                return ResourceManager.GetString("MeasurementSystem_C", resourceCulture);
            }
        }
        
        public static string MinimizeRibbonCommandDescription_D {
            get {
                return ResourceManager.GetString("MinimizeRibbonCommandDescription_D", resourceCulture);
            }
        }
        
        public static string MinimizeRibbonCommandDescriptionTitle_D {
            get {
                return ResourceManager.GetString("MinimizeRibbonCommandDescriptionTitle_D", resourceCulture);
            }
        }
        
        public static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        public static string Name_T {
            get {
                return ResourceManager.GetString("Name_T", resourceCulture);
            }
        }
        
        public static string NewProject {
            get {
                return ResourceManager.GetString("NewProject", resourceCulture);
            }
        }
        
        public static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        public static string OneSelectedItem {
            get {
                return ResourceManager.GetString("OneSelectedItem", resourceCulture);
            }
        }
        
        public static string Open {
            get {
                return ResourceManager.GetString("Open", resourceCulture);
            }
        }
        
        public static string OpenProject_E {
            get {
                return ResourceManager.GetString("OpenProject_E", resourceCulture);
            }
        }
        
        public static string Options {
            get {
                return ResourceManager.GetString("Options", resourceCulture);
            }
        }
        
        public static string Outgoing {
            get {
                return ResourceManager.GetString("Outgoing", resourceCulture);
            }
        }
        
        public static string Output {
            get {
                return ResourceManager.GetString("Output", resourceCulture);
            }
        }
        
        public static string Owner {
            get {
                return ResourceManager.GetString("Owner", resourceCulture);
            }
        }
        
        public static string Owners {
            get {
                return ResourceManager.GetString("Owners", resourceCulture);
            }
        }
        
        public static string Password {
            get {
                return ResourceManager.GetString("Password", resourceCulture);
            }
        }
        
        public static string PngImageFileFormat_D {
            get {
                return ResourceManager.GetString("PngImageFileFormat_D", resourceCulture);
            }
        }
        
        public static string Priority {
            get {
                return ResourceManager.GetString("Priority", resourceCulture);
            }
        }
        
        public static string Project_T {
            get {
                return ResourceManager.GetString("Project_T", resourceCulture);
            }
        }
        
        public static string Properties {
            get {
                return ResourceManager.GetString("Properties", resourceCulture);
            }
        }
        
        public static string Properties_E {
            get {
                return ResourceManager.GetString("Properties_E", resourceCulture);
            }
        }
        
        public static string RangeMinOverMaxError_MSG {
            get {
                return ResourceManager.GetString("RangeMinOverMaxError_MSG", resourceCulture);
            }
        }
        
        public static string Ready {
            get {
                return ResourceManager.GetString("Ready", resourceCulture);
            }
        }
        
        public static string RecentColors_T {
            get {
                return ResourceManager.GetString("RecentColors_T", resourceCulture);
            }
        }
        
        public static string Remove {
            get {
                return ResourceManager.GetString("Remove", resourceCulture);
            }
        }
        
        public static string Reports {
            get {
                return ResourceManager.GetString("Reports", resourceCulture);
            }
        }
        
        public static string Reports_T {
            get {
                return ResourceManager.GetString("Reports_T", resourceCulture);
            }
        }
        
        public static string RibbonContextMenuAddGalleryToQAT_D {
            get {
                return ResourceManager.GetString("RibbonContextMenuAddGalleryToQAT_D", resourceCulture);
            }
        }
        
        public static string RibbonContextMenuAddToQAT_D {
            get {
                return ResourceManager.GetString("RibbonContextMenuAddToQAT_D", resourceCulture);
            }
        }
        
        public static string RibbonContextMenuMinimizeRibbon_D {
            get {
                return ResourceManager.GetString("RibbonContextMenuMinimizeRibbon_D", resourceCulture);
            }
        }
        
        public static string RibbonContextMenuRemoveFromQAT_D {
            get {
                return ResourceManager.GetString("RibbonContextMenuRemoveFromQAT_D", resourceCulture);
            }
        }
        
        public static string RibbonContextMenuShowQATAboveRibbon_D {
            get {
                return ResourceManager.GetString("RibbonContextMenuShowQATAboveRibbon_D", resourceCulture);
            }
        }
        
        public static string RibbonContextMenuShowQATBelowRibbon_D {
            get {
                return ResourceManager.GetString("RibbonContextMenuShowQATBelowRibbon_D", resourceCulture);
            }
        }
        
        public static string RibbonQATOverflowToolTip_D {
            get {
                return ResourceManager.GetString("RibbonQATOverflowToolTip_D", resourceCulture);
            }
        }
        
        public static string SaveProject {
            get {
                return ResourceManager.GetString("SaveProject", resourceCulture);
            }
        }
        
        public static string SaveProjectAs_E {
            get {
                return ResourceManager.GetString("SaveProjectAs_E", resourceCulture);
            }
        }
        
        public static string Search {
            get {
                return ResourceManager.GetString("Search", resourceCulture);
            }
        }
        
        public static string SelectAllCommandTitle_D {
            get {
                return ResourceManager.GetString("SelectAllCommandTitle_D", resourceCulture);
            }
        }
        
        public static string StandardColors_T {
            get {
                return ResourceManager.GetString("StandardColors_T", resourceCulture);
            }
        }
        
        public static string StartTime {
            get {
                return ResourceManager.GetString("StartTime", resourceCulture);
            }
        }
        
        public static string Status {
            get {
                return ResourceManager.GetString("Status", resourceCulture);
            }
        }
        
        public static string Subject {
            get {
                return ResourceManager.GetString("Subject", resourceCulture);
            }
        }
        
        public static string SYM_Bullet {
            get {
                return ResourceManager.GetString("SYM_Bullet", resourceCulture);
            }
        }
        
        public static string SYM_LtrOverrideMark {
            get {
                return ResourceManager.GetString("SYM_LtrOverrideMark", resourceCulture);
            }
        }
        
        public static string TextWithColon_DF0 {
            get {
                return ResourceManager.GetString("TextWithColon_DF0", resourceCulture);
            }
        }
        
        public static string TextWithComment_DF1 {
            get {
                return ResourceManager.GetString("TextWithComment_DF1", resourceCulture);
            }
        }
        
        public static string TextWithDescription_F1 {
            get {
                return ResourceManager.GetString("TextWithDescription_F1", resourceCulture);
            }
        }
        
        public static string TextWithEllipsis_DF0 {
            get {
                return ResourceManager.GetString("TextWithEllipsis_DF0", resourceCulture);
            }
        }
        
        public static string Time {
            get {
                return ResourceManager.GetString("Time", resourceCulture);
            }
        }
        
        public static string Time_T {
            get {
                return ResourceManager.GetString("Time_T", resourceCulture);
            }
        }
        
        public static string Timeframes {
            get {
                return ResourceManager.GetString("Timeframes", resourceCulture);
            }
        }
        
        public static string Timeline {
            get {
                return ResourceManager.GetString("Timeline", resourceCulture);
            }
        }
        
        public static string Unknown {
            get {
                return ResourceManager.GetString("Unknown", resourceCulture);
            }
        }
        
        public static string Unknown_TM {
            get {
                return ResourceManager.GetString("Unknown_TM", resourceCulture);
            }
        }
        
        public static string Warning_T {
            get {
                return ResourceManager.GetString("Warning_T", resourceCulture);
            }
        }
        
        public static string WizardBack_DA {
            get {
                return ResourceManager.GetString("WizardBack_DA", resourceCulture);
            }
        }
        
        public static string WizardFinish_D {
            get {
                return ResourceManager.GetString("WizardFinish_D", resourceCulture);
            }
        }
        
        public static string WizardNext_DA {
            get {
                return ResourceManager.GetString("WizardNext_DA", resourceCulture);
            }
        }
        
        public static string XSelectedItems_F0 {
            get {
                return ResourceManager.GetString("XSelectedItems_F0", resourceCulture);
            }
        }
        
        public static string Zoom_X {
            get {
                return ResourceManager.GetString("Zoom_X", resourceCulture);
            }
        }
    }
}
