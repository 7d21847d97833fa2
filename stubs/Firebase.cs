// Stand-in for the Firebase Realtime Database SDK, as SampleScript calls it: what is written is
// kept in memory, by path, so that it can be read back.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase.Database
{
    public class FirebaseDatabase
    {
        public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase();

        public DatabaseReference RootReference { get; } = new DatabaseReference("");
    }

    public class DatabaseReference
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        private readonly string path;

        internal DatabaseReference(string path)
        {
            this.path = path;
        }

        public DatabaseReference Child(string pathString) => new DatabaseReference(path + "/" + pathString);

        public Task SetValueAsync(object value)
        {
            values[path] = value;
            return Task.CompletedTask;
        }

        public Task<DataSnapshot> GetValueAsync() => Task.FromResult(new DataSnapshot(values.GetValueOrDefault(path)));
    }

    public class DataSnapshot
    {
        public DataSnapshot(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }
}
