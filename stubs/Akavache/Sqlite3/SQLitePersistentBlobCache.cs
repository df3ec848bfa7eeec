// Stand-in for Akavache (the package is not served): a persistent scope kept as one JSON file, not SQLite,
// under the user's local app-data folder in a folder named by BlobCache.ApplicationName; every change is written through.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Akavache.Sqlite3
{
    public class SQLitePersistentBlobCache : InMemoryBlobCache
    {
        readonly string _fileName;

        public SQLitePersistentBlobCache(string fileName) { _fileName = fileName; }

        string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            BlobCache.ApplicationName, "BlobCache", _fileName);

        protected override Dictionary<string, string> Load() => File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
            : new Dictionary<string, string>();

        protected override void Save(Dictionary<string, string> entries)
        {
            var path = FilePath;
            var temp = $"{path}.{Environment.ProcessId}.tmp";
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(temp, JsonConvert.SerializeObject(entries));
            File.Move(temp, path, true);
        }
    }
}
