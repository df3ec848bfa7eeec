using System;

namespace TorleLin.Data.MyAccount
{
    /// <summary>
    /// A class that ensures this assembly is not removed by iOS linker.
    /// </summary>
    [Preserve]
    public static class LinkerPreserve
    {
        static LinkerPreserve()
        {
            // Throws if run; the point is the type reference, which keeps the Akavache SQLite
            // cache from being stripped by the linker.
            throw new Exception(typeof(Akavache.Sqlite3.SQLitePersistentBlobCache).FullName);
        }
    }

    /// <summary>
    /// The linker matches this attribute by name, so defining it locally is enough to mark
    /// LinkerPreserve.
    /// </summary>
    public class PreserveAttribute : Attribute
    {
        public PreserveAttribute() { }
    }
}
