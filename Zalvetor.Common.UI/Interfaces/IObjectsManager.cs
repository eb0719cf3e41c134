using System;
using System.Collections.Generic;
using System.Windows;

namespace Zalvetor.Common.Interfaces
{
    /// <summary>
    /// Keeps the program's objects by type and by key, and singletons by key.
    /// </summary>
    public interface IObjectsManager
    {
        void Add<T>(T @object) where T : class;

        bool Remove<T>(T @object) where T : class;

        bool Remove<T>() where T : class;

        void Add(string Key, object value);

        bool Remove(string Key, object value);

        bool Remove(string Key);

        IEnumerable<T> GetObjectsOfType<T>() where T : class;

        IEnumerable<object> GetObjectsByKey(string Key);

        T GetOrCreateAndGetSingletonObjectByKey<T>(string Key) where T : class, new();

        bool RemoveSingletonObjectByKey(string Key);
    }

    /// <summary>
    /// Finds a view model type by a first key (a state or a view) and a second key (a data type).
    /// </summary>
    public interface IViewModelsManager
    {
        void RegisterViewModel<T>(Type Key1, Type Key2) where T : IViewModel, new();

        IViewModel GetViewModel(Type Key1, Type Key2);
    }

    /// <summary>
    /// Finds a data template by a pair of types or by a string key.
    /// </summary>
    public interface IDataTemplatesManager
    {
        void RegisterTemplate(DataTemplate template, Type key1, Type key2);

        DataTemplate GetTemplate(Type key1, Type key2);

        void RegisterTemplate(String key, DataTemplate template);

        DataTemplate GetTemplate(string key);
    }
}
