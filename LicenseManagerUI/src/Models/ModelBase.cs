/*
 * Lazily creates one shared T per derived type; after Clear, the next Instance read builds a fresh
 * one.
 */
using Prism.Mvvm;

namespace LicenseManagerUI.Models
{
    public abstract class ModelBase<T>
        : BindableBase where T : ModelBase<T>, new()
    {
        public static T Instance => instance ?? (instance = new T());
        public static void Clear() => instance = null;

        private static T instance;
    }
}
