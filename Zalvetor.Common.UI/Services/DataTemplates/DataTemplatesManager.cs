using System;
using System.Collections.Generic;
using System.Windows;

namespace Zalvetor.Common.UI.Services.DataTemplates
{
    /// <summary>
    /// Data template manager implementation.
    /// Holds a dictionary association between the tool iif and a datatemplate that
    /// should be used to view that tool.
    /// </summary>
    class DataTemplatesManager : Interfaces.IDataTemplatesManager
    {
        /// <summary>
        /// Container that holds templates. For each type, a list of templates is held in the form of:
        /// [Key1]  = "Type of view model associated with this tempalte"
        /// {
        ///     [Key2] = "Type of view model that uses this template. (The same datatemplate can be used for more than one type of viewmodel)."
        ///     [Value2] = "An actual instance of the datatemplate that will be used by the WPF engine"
        /// }
        /// </summary>
        private Dictionary<Type, Dictionary<Type, DataTemplate>> _Key1ToTemplatesDictrionary =
            new Dictionary<Type, Dictionary<Type, DataTemplate>>();

        /// <summary>
        /// String-keyed templates, kept apart from the type-pair registry.
        /// </summary>
        private Dictionary<string, DataTemplate> _KeyToDatatemplate =
            new Dictionary<string, DataTemplate>();

        /// <summary>
        /// Registering the same key1/key2 pair again replaces the template.
        /// </summary>
        public void RegisterTemplate(DataTemplate template, Type key1, Type key2)
        {
            if (_Key1ToTemplatesDictrionary.ContainsKey(key1))
            {
                Dictionary<Type, DataTemplate> dict = _Key1ToTemplatesDictrionary[key1];
                dict[key2] = template;
            }
            else
            {
                // First template for key1 creates its inner dictionary.
                Dictionary<Type, DataTemplate> templates = new Dictionary<Type, DataTemplate>();
                templates.Add(key2, template);
                _Key1ToTemplatesDictrionary.Add(key1, templates);
            }
        }

        /// <summary>
        /// Returns null when either key is unknown. Matching is by exact Type, so base types of
        /// key2 are not tried.
        /// </summary>
        public DataTemplate GetTemplate(Type key1, Type key2)
        {
            Dictionary<Type, DataTemplate> templates;
            DataTemplate template;
            if (_Key1ToTemplatesDictrionary.TryGetValue(key1, out templates) && templates.TryGetValue(key2, out template))
            {
                return template;
            }
            return null;
        }

        public void RegisterTemplate(String key, DataTemplate template)
        {
            // The indexer overwrites an existing key, where Add would throw.
            _KeyToDatatemplate[key] = template;
        }

        /// <summary>
        /// Returns null for an unknown key.
        /// </summary>
        public DataTemplate GetTemplate(string key)
        {
            DataTemplate ret = null;
            _KeyToDatatemplate.TryGetValue(key, out ret);
            return ret;
        }


    }
}
