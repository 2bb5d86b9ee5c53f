// Stand-in for the server's COM collections (servers, users, virtual folders, sessions, strings):
// 1-based, like the COM collections the console indexes from 1 to Count.
using System.Collections;
using System.Collections.Generic;

namespace RoboFTPServer;

public class RSCollection<T> : IEnumerable<T>
{
    internal readonly List<T> items = new List<T>();

    public int Count => items.Count;

    public T this[int index] => items[index - 1];

    public void Add(T item) => items.Add(item);

    /// <summary>Later items move down one place.</summary>
    public void Remove(int index) => items.RemoveAt(index - 1);

    public void Clear() => items.Clear();

    public IEnumerator<T> GetEnumerator() => items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
}

public class RSServerCollection : RSCollection<RSServerConfig> { }

public class RSUserCollection : RSCollection<RSUserConfig> { }

public class RSVirtualFolderCollection : RSCollection<RSVirtualFolder> { }

public class RSFolderShareCollection : RSCollection<RSFolderShare> { }

public class RSSessionCollection : RSCollection<RSSession> { }

public class RSStringCollection : RSCollection<string> { }
