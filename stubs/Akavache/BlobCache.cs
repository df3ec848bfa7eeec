// Stand-in for Akavache (the package is not served): the four BlobCache scopes and the calls this app makes.
namespace Akavache
{
    public static class BlobCache
    {
        /// <summary>Names the folder under the user's local app-data folder that holds the persistent scopes.</summary>
        public static string ApplicationName { get; set; }

        public static IBlobCache InMemory { get; } = new InMemoryBlobCache();
        public static IBlobCache Secure { get; } = new Sqlite3.SQLitePersistentBlobCache("secret.json");
        public static IBlobCache UserAccount { get; } = new Sqlite3.SQLitePersistentBlobCache("userblobs.json");
        public static IBlobCache LocalMachine { get; } = new Sqlite3.SQLitePersistentBlobCache("blobs.json");
    }
}
