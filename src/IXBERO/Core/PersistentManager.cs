/*
 * Attribute that marks a class as a persistent manager and carries a LoadAtRuntime flag, which
 * defaults to false.
 */
using System;

namespace IXBERO.Core
{
    public class PersistentManager : Attribute
    {
        public static bool SceneWasLoaded = false;

        public bool LoadAtRuntime { get; private set; }
        public PersistentManager(bool loadAtRuntime)
        {
            LoadAtRuntime = loadAtRuntime;
        }

        public PersistentManager()
            : this(false)
        { }

        public static bool HasAttribute(Type type)
        {
            return Attribute.GetCustomAttribute(type, typeof(PersistentManager)) != null;
        }

        /// <summary>
        /// Returns false for untagged types, otherwise the constructor's flag, so
        /// [PersistentManager] alone yields false and [PersistentManager(true)] yields true.
        /// </summary>
        public static bool IsLoadAtRuntime(Type type)
        {
            if (!HasAttribute(type)) { return false; }
            var attribute = (PersistentManager)Attribute.GetCustomAttribute(type, typeof(PersistentManager));
            return attribute.LoadAtRuntime;
        }
    }
}
