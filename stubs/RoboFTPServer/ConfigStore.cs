// Part of the RoboFTPServer stand-in: writes and reads the settings of its objects in the machine
// configuration, one value per property (string, int, bool, enum as int), a key per list item under a
// key holding Count, and the event scripts under Events.
using System;
using System.Collections.Generic;
using System.Reflection;
using FenvaRen;

namespace RoboFTPServer;

/// <summary>
/// Write and Read walk each public property with a public setter and no index, keeping strings and
/// bools as they are and storing all else as int, with enums rebuilt on read. Write replaces the
/// Events key, while Read sets only non-empty scripts. ReadList appends the Count items that
/// WriteList stored under keys 1 to Count.
/// </summary>
internal static class ConfigStore
{
    public static void Write(IConfigManager key, object item, Dictionary<ServerEvents, string> events)
    {
        foreach (PropertyInfo property in item.GetType().GetProperties())
        {
            if (!property.CanRead || !property.CanWrite || property.GetSetMethod() == null || property.GetIndexParameters().Length > 0)
                continue;
            object value = property.GetValue(item, null);
            if (value is string)
                key.Write(property.Name, (string)value);
            else if (value is bool)
                key.Write(property.Name, (bool)value);
            else
                key.Write(property.Name, Convert.ToInt32(value));
        }
        if (events == null)
            return;
        key.DeleteKey("Events");
        IConfigManager scripts = key.DescendPath("Events", true);
        foreach (KeyValuePair<ServerEvents, string> script in events)
            scripts.Write(script.Key.ToString(), script.Value);
    }

    public static void Read(IConfigManager key, object item, Dictionary<ServerEvents, string> events)
    {
        foreach (PropertyInfo property in item.GetType().GetProperties())
        {
            if (!property.CanRead || !property.CanWrite || property.GetSetMethod() == null || property.GetIndexParameters().Length > 0)
                continue;
            object value;
            if (property.PropertyType == typeof(string))
                value = key.Read(property.Name, (string)property.GetValue(item, null));
            else if (property.PropertyType == typeof(bool))
                value = key.Read(property.Name, (bool)property.GetValue(item, null));
            else
                value = key.Read(property.Name, Convert.ToInt32(property.GetValue(item, null)));
            property.SetValue(item, property.PropertyType.IsEnum ? Enum.ToObject(property.PropertyType, value) : value, null);
        }
        if (events == null)
            return;
        IConfigManager scripts = key.DescendPath("Events", true);
        foreach (ServerEvents serverEvent in Enum.GetValues(typeof(ServerEvents)))
        {
            string script = scripts.Read(serverEvent.ToString(), "");
            if (script.Length > 0)
                events[serverEvent] = script;
        }
    }

    public static void WriteList<T>(IConfigManager key, string name, RSCollection<T> list, Action<IConfigManager, T> write)
    {
        key.DeleteKey(name);
        IConfigManager listKey = key.DescendPath(name, true);
        listKey.Write("Count", list.Count);
        for (int i = 1; i <= list.Count; i++)
            write(listKey.DescendPath(i.ToString(), true), list[i]);
    }

    public static void ReadList<T>(IConfigManager key, string name, RSCollection<T> list, Func<IConfigManager, T> read)
    {
        IConfigManager listKey = key.DescendPath(name, true);
        int count = listKey.Read("Count", 0);
        for (int i = 1; i <= count; i++)
            list.Add(read(listKey.DescendPath(i.ToString(), true)));
    }
}
