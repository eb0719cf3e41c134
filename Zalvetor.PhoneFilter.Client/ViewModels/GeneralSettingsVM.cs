/*
 * Settings page for choosing the interface language. OnInit loads the supported languages and
 * preselects the last saved one, or the first in the list. SaveSettings asks the user to confirm,
 * then stores the new code and flags a restart. Every property notification also recomputes
 * IsDirty against the language code that was loaded.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Zalvetor.PhoneFilter.Data.Localization;
using Common.Resources;

namespace Zalvetor.PhoneFilter.Client.ViewModels
{
   public class GeneralSettingsVM : SettingsVM
   {
     private List<LanguageEntry> _languages;
     private LanguageEntry _selectedLanguage;
     private string _previousLanguageCode;
   
     public List<LanguageEntry> Languages
     {
         get { return _languages; }
     }

     public LanguageEntry SelectedLanguage
     {
         get { return _selectedLanguage; }
         set
           {
             if (value != null)
             {
                 // On the first assignment the value is stored and then compared with itself, so
                 // it returns without raising a notification. A null value is ignored, and
                 // choosing the same code again does nothing.
                 if (_selectedLanguage == null)
                     _selectedLanguage = value;
                 if (value.LanguageCode == _selectedLanguage.LanguageCode)
                     return;
                 _selectedLanguage = value;
                 OnPropertyChanged("SelectedLanguage");              
             }
         }
     }

     public override void OnInit()
     {
         SettingsName = ResourceService.GetString("Settings_General");
         _languages = new List<LanguageEntry>();
         _languages.AddRange(ConfigService.GetSupportedLanguages());
         _previousLanguageCode = ConfigService.GetLastSavedLanguageKey();

         var supportedLanguage = _languages.FirstOrDefault(x => x.LanguageCode == _previousLanguageCode);
         // First throws if no languages are supported.
         SelectedLanguage = supportedLanguage ?? _languages.First(); 
     }
  
     public override bool SaveSettings()
     {
         if (_selectedLanguage != null)
         {
             // If the language is unchanged or the user answers No, the method returns false and
             // nothing is saved.
             if (_previousLanguageCode != _selectedLanguage.LanguageCode)
             {
                 var result = MessageBox.Show("Are you sure you want to change the language? Changing language will cause the application to close and restart.", "", MessageBoxButton.YesNo);
                 if (result == MessageBoxResult.Yes)
                 {
                     ConfigService.SaveSelectedLanguage(_selectedLanguage.LanguageCode);
                     RestartRequired = true;
                     return true;
                 }
             }
         }
         return false;
     }  
     
      public override void OnPropertyChanged(string propName)
      {
          // IsDirty's own notification is skipped, so setting IsDirty does not recompute it again.
          if (propName != "IsDirty")
          {
              IsDirty = _selectedLanguage != null && _previousLanguageCode != _selectedLanguage.LanguageCode;
          }
          base.OnPropertyChanged(propName);
    }
   
  }
}
