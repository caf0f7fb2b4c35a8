// Stand-in for the iOS native plug-in's iCloud key-value store, kept in memory. Nothing leaves the
// machine.
using System.Collections.Generic;

public class ISN_Singleton<T> where T : new()
{
	public static readonly T Instance = new T();
}

public class iCloudManager
{
	readonly Dictionary<string, string> store = new Dictionary<string, string>();

	public void setString(string key, string value) { store[key] = value; }
}

public class iCloudData
{
	public string stringValue { get; set; }
}
