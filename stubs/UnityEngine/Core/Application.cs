// Stands in for UnityEngine.Application as an offline desktop player; Quit sets StubEngine.QuitRequested.
using System;
using System.IO;
namespace UnityEngine
{
    public static class Application
    {
        // GAME_DATA_DIR if set, else a folder under the user's local application data.
        public static string persistentDataPath
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "game-data");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static int targetFrameRate { get; set; } = -1;
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.NotReachable; } }
        public static void Quit() { StubEngine.QuitRequested = true; }
    }
    public enum SystemLanguage { English = 10 }
}
