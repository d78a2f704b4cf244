// Stand-in for the game's ZDO (not the game): an object's stored values by key; no networking.
using System.Collections.Generic;

// Not [Serializable]: Instantiate does not copy it.
public class ZDO
{
    private readonly Dictionary<string, bool> m_bools = new Dictionary<string, bool>();
    private readonly Dictionary<string, string> m_strings = new Dictionary<string, string>();

    public void Set(string name, bool value) => m_bools[name] = value;
    public void Set(string name, string value) => m_strings[name] = value;

    public bool GetBool(string name, bool defaultValue = false) => m_bools.TryGetValue(name, out bool value) ? value : defaultValue;
    public string GetString(string name, string defaultValue = "") => m_strings.TryGetValue(name, out string value) ? value : defaultValue;
}
