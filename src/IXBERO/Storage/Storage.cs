/*
 * Keeps game data in binary files, one per lifecycle. Get caches an instance per StorageLifecycle
 * whose constructor reads that file into Root; callers change Root directly or through
 * GetDictionary. SaveAll runs each cached instance's Save, which raises OnSync so subscribers can
 * copy their state into Root before it is serialized. Write and Read walk the value tree, putting
 * a one-byte Tag before every value and, for enums, storables, dictionaries and lists, the
 * assembly-qualified type name used to rebuild it.
 */
using System.Collections.Generic;

namespace IXBERO.Storage
{
    /// <summary>
    /// Lets a custom type be stored: ToStorage must return a non-null dictionary of storable
    /// values, and the type needs a parameterless constructor, public or not, since Read creates it
    /// and then calls FromStorage.
    /// </summary>
    public interface IStorable
    {
        void FromStorage(IDictionary<string, object> dict);
        IDictionary<string, object> ToStorage();
    }

    public enum StorageLifecycle
    {
        /// Data is preserved until explicitly removed
        Forever,

        /// Data is preserved until the user explicitly removes it
        Player,

        /// Data is preserved until the game explicitly removes it
        Game,

        /// Data is preserved until the active user session is closed
        Session,

        /// Purchases are safely stored even after uninstallation
        Purchases
    }
}

namespace IXBERO.Storage
{
    using System;
    using System.Collections;
    using System.IO;

    /// <summary>
    /// One Root dictionary a lifecycle, loaded from the persistent data path on first use and written
    /// by SaveAll after OnSync. Values keep their exact types: primitives, strings, dates, enums,
    /// lists, dictionaries and IStorable objects. Session data is never written.
    /// </summary>
    public class Storage
    {
        private static readonly Dictionary<StorageLifecycle, Storage> loaded = new Dictionary<StorageLifecycle, Storage>();

        private readonly StorageLifecycle lifecycle;

        public Dictionary<string, object> Root { get; private set; }

        /// <summary>
        /// Raised before the lifecycle check in Save, so Session subscribers are notified too.
        /// </summary>
        public event Action OnSync;

        /// <summary>
        /// If reading the file throws, the exception leaves Get and nothing is cached for that
        /// lifecycle.
        /// </summary>
        private Storage(StorageLifecycle lifecycle)
        {
            this.lifecycle = lifecycle;
            Root = new Dictionary<string, object>();
            if (File.Exists(FilePath))
            {
                using (var reader = new BinaryReader(File.OpenRead(FilePath)))
                {
                    Root = (Dictionary<string, object>)Read(reader);
                }
            }
        }

        private string FilePath
        {
            get { return Path.Combine(UnityEngine.Application.persistentDataPath, lifecycle + ".sav"); }
        }

        public static Storage Get(StorageLifecycle lifecycle)
        {
            Storage storage;
            if (!loaded.TryGetValue(lifecycle, out storage))
            {
                loaded[lifecycle] = storage = new Storage(lifecycle);
            }
            return storage;
        }

        /// <summary>
        /// The dictionary under key in Root, created when missing.
        /// </summary>
        public Dictionary<string, object> GetDictionary(string key)
        {
            object value;
            if (!Root.TryGetValue(key, out value))
            {
                Root[key] = value = new Dictionary<string, object>();
            }
            return (Dictionary<string, object>)value;
        }

        /// <summary>
        /// Syncs and writes every loaded storage.
        /// </summary>
        public static void SaveAll(bool force = false)
        {
            // Walks a copy because OnSync handlers may call Get for a new lifecycle, which would
            // change loaded mid-loop and make direct enumeration throw.
            foreach (Storage storage in new List<Storage>(loaded.Values))
            {
                storage.Save();
            }
        }

        /// <summary>
        /// Forgets the loaded storages, so the next Get reads the files again, as a new run does.
        /// </summary>
        public static void ReleaseAll()
        {
            loaded.Clear();
        }

        private void Save()
        {
            OnSync?.Invoke();
            if (lifecycle == StorageLifecycle.Session)
            {
                return;
            }
            // A failure while writing the side file leaves the previous .sav intact; the move then
            // replaces it.
            string temporary = FilePath + ".tmp";
            using (var writer = new BinaryWriter(File.Create(temporary)))
            {
                Write(writer, Root);
            }
            File.Move(temporary, FilePath, true);
        }

        /// <summary>
        /// Written as one byte equal to its position, Null 0 to List 11, so reordering members
        /// changes the meaning of existing files.
        /// </summary>
        private enum Tag : byte { Null, Bool, Int, Long, Float, Double, String, Date, Enum, Storable, Dictionary, List }

        /// <summary>
        /// Test order matters: an object that is both IStorable and IDictionary is stored as a
        /// storable. For example, a Dictionary&lt;string, object&gt; with "n" mapped to 5 becomes
        /// the Dictionary tag, the type name, count 1, the String tag with "n", and the Int tag
        /// with 5. Types outside the chain, such as decimal, throw NotSupportedException.
        /// </summary>
        internal static void Write(BinaryWriter writer, object value)
        {
            // Enums store the type name and a 64-bit number, so an unsigned value above
            // long.MaxValue throws OverflowException. int, long, float and double keep separate
            // tags, so each reads back as its own type.
            if (value == null) { writer.Write((byte)Tag.Null); }
            else if (value is bool) { writer.Write((byte)Tag.Bool); writer.Write((bool)value); }
            else if (value is Enum) { writer.Write((byte)Tag.Enum); writer.Write(value.GetType().AssemblyQualifiedName); writer.Write(Convert.ToInt64(value)); }
            else if (value is int) { writer.Write((byte)Tag.Int); writer.Write((int)value); }
            else if (value is long) { writer.Write((byte)Tag.Long); writer.Write((long)value); }
            else if (value is float) { writer.Write((byte)Tag.Float); writer.Write((float)value); }
            else if (value is double) { writer.Write((byte)Tag.Double); writer.Write((double)value); }
            else if (value is string) { writer.Write((byte)Tag.String); writer.Write((string)value); }
            else if (value is DateTime) { writer.Write((byte)Tag.Date); writer.Write(((DateTime)value).ToBinary()); }
            else if (value is IStorable)
            {
                writer.Write((byte)Tag.Storable);
                writer.Write(value.GetType().AssemblyQualifiedName);
                // Copied into a Dictionary<string, object> because Read casts the storable's
                // payload to exactly that type.
                Write(writer, new Dictionary<string, object>(((IStorable)value).ToStorage()));
            }
            else if (value is IDictionary)
            {
                var dictionary = (IDictionary)value;
                writer.Write((byte)Tag.Dictionary);
                // Read recreates this exact class, so renaming or moving a stored type makes older
                // files fail to load.
                writer.Write(value.GetType().AssemblyQualifiedName);
                writer.Write(dictionary.Count);
                foreach (DictionaryEntry entry in dictionary)
                {
                    Write(writer, entry.Key);
                    Write(writer, entry.Value);
                }
            }
            else if (value is IList)
            {
                var list = (IList)value;
                writer.Write((byte)Tag.List);
                writer.Write(value.GetType().AssemblyQualifiedName);
                writer.Write(list.Count);
                foreach (object item in list)
                {
                    Write(writer, item);
                }
            }
            else
            {
                throw new NotSupportedException("Storage cannot keep a " + value.GetType());
            }
        }

        internal static object Read(BinaryReader reader)
        {
            switch ((Tag)reader.ReadByte())
            {
            case Tag.Null: return null;
            case Tag.Bool: return reader.ReadBoolean();
            case Tag.Int: return reader.ReadInt32();
            case Tag.Long: return reader.ReadInt64();
            case Tag.Float: return reader.ReadSingle();
            case Tag.Double: return reader.ReadDouble();
            case Tag.String: return reader.ReadString();
            case Tag.Date: return DateTime.FromBinary(reader.ReadInt64());
            case Tag.Enum: return Enum.ToObject(Type.GetType(reader.ReadString(), true), reader.ReadInt64());
            case Tag.Storable:
            {
                // The true argument lets Activator use a non-public parameterless constructor.
                var storable = (IStorable)Activator.CreateInstance(Type.GetType(reader.ReadString(), true), true);
                storable.FromStorage((Dictionary<string, object>)Read(reader));
                return storable;
            }
            case Tag.Dictionary:
            {
                var dictionary = (IDictionary)Activator.CreateInstance(Type.GetType(reader.ReadString(), true), true);
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    object key = Read(reader);
                    // Set through the indexer, so a repeated key keeps its last value instead of
                    // throwing.
                    dictionary[key] = Read(reader);
                }
                return dictionary;
            }
            case Tag.List:
            {
                var list = (IList)Activator.CreateInstance(Type.GetType(reader.ReadString(), true), true);
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    list.Add(Read(reader));
                }
                return list;
            }
            default: throw new InvalidDataException("Unknown value in storage");
            }
        }
    }
}
