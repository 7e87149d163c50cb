// Stand-in for Easy Save 3 (ES3): a key exists only if the save file under persistentDataPath holds it.
using System.IO;

public static class ES3
{
    public static bool KeyExists(string key, string filePath)
    {
        string path = Path.Combine(UnityEngine.Application.persistentDataPath, filePath);
        return File.Exists(path) && File.ReadAllText(path).Contains("\"" + key + "\"");
    }
}
