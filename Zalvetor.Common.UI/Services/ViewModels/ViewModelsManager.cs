using Zalvetor.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Zalvetor.Common.UI.Services.ViewModels
{
    /*
     *                  ViewModelsManager Description
     * 
     *  This service purpose is to handle templated mvvm kind of behavior
     *  ViewModels can be thought of as states in the context of ModelView
     *  However instead of having classes that are states, it is possible to
     *  think of the class that controls the states ("Controller") and the enum states itself
     *      In this think we can have something that resambles a StateMachine 
     *      State Machine is a common convension to represent control logic that is involves switching between linked states
     *      
     *  in this service the enum of states is Key1 and it is used to group the list of ViewModels that are grouped under it
     *  each ViewModels holds different way to render behavior on current state
     *  this is why in the dictionary we also have another selection mechanism that uses Type ( kind of in-state logic )
     *  The user provides both keys in order to retrieve an apporpriate instance of ViewModel whenever it's needed
     *  
     *  Different usage scenarios:
     *      1. Simple switching Views styling upon state changed
     *          User sure instance of ViewModel when switching between states
     *          The retrieved ViewModel has corresponded Styling and binding properties set
     *          
     *      2. MVVm
     *          Loading Model into View using ViewModel States
     *      
     *          User :
     *              1. Register mapping between States (Key1) -> ViewModel Type (Key2)
     *              2. Once View state switch needed - retrieve appropriate ViewModel instance
     *              3. Apply retrieved ViewModel instance :
     *                  1. Model Controlling properties to be "feed" with desired data (context)
     *                  2. View's Controlling Properties to desired values
     *                  
     *              4. View template triggers will react to values changed in view properties and change appearance accordingly
     * 
     */
    class ViewModelsManager : IViewModelsManager
    {
        /// <summary>
        /// This field is never read or written in this class. View models are not cached, and each
        /// GetViewModel call creates a new instance.
        /// </summary>
        private Dictionary<Type, Dictionary<Type, IViewModel>> _Key1ToViewModelsDictionary = new Dictionary<Type, Dictionary<Type, IViewModel>>();

        private Dictionary<Type, Dictionary<Type, Type>> _Key1ToViewModelTypesDictionary = new Dictionary<Type, Dictionary<Type, Type>>();

        /// <summary>
        /// Registering the same Key1 and Key2 pair twice throws from Dictionary.Add. The inner map
        /// is attached only after that Add succeeds, so a failed first registration leaves no empty
        /// Key1 entry behind.
        /// </summary>
        public void RegisterViewModel<T>(Type Key1, Type Key2) where T : IViewModel, new()
        {
            Dictionary<Type, Type> key2ToTypeDic;
            bool addKey1ToMainDic = false;
            if (false == _Key1ToViewModelTypesDictionary.TryGetValue(Key1, out key2ToTypeDic))
            {
                key2ToTypeDic = new Dictionary<Type, Type>();
                addKey1ToMainDic = true;
            }
            
            key2ToTypeDic.Add(Key2, typeof(T));
            if (addKey1ToMainDic == true)
            {
                _Key1ToViewModelTypesDictionary.Add(Key1, key2ToTypeDic);
            }
        }

        public IViewModel GetViewModel(Type Key1, Type Key2)
        {
            // Try to grab ViewModel of Key1 
            Dictionary<Type, Type> key2ToTypeDic;
            if (_Key1ToViewModelTypesDictionary.TryGetValue(Key1, out key2ToTypeDic))
            {
                Type viewModelType;
                if (false == key2ToTypeDic.TryGetValue(Key2, out viewModelType))
                {
                    // Second selection mechanism is item asignable from type
                    var key = key2ToTypeDic.Keys.Where(i => i.IsAssignableFrom(Key2)).FirstOrDefault();
                    if (key != null)
                    {
                        viewModelType = key2ToTypeDic[key];
                    }
                }

                if (viewModelType == null)
                {
                    return null;
                }

                // T was constrained to new() at registration, so the parameterless constructor is
                // there. Each call returns a fresh, unshared instance.
                var instance = Activator.CreateInstance(viewModelType) as IViewModel;

                return instance;
            }
            // Null is returned when Key1 is unregistered or no Key2 mapping matches. Callers must
            // handle null.
            return null;
        }
    }
}
