// Stand-in settings: what the real engine and devices would supply. Each is read once from the
// environment and may be set by a test or the host.
using System;
using System.IO;

namespace UnityEngine
{
    public static class StandIn
    {
        // Folder that keeps PlayerPrefs and the achievements between runs (GAME_DATA_DIR).
        public static string DataFolder = Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Path.Combine(Directory.GetCurrentDirectory(), "game-data");
        // Address of the game's web server stand-in, for example http://127.0.0.1:8080 (GAME_SERVER_URL);
        // unset, every request fails as with no connection.
        public static string ServerUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
        // Name of the local player that sign-in accepts (GAME_PLAYER); unset, sign-in fails.
        public static string LocalPlayer = Environment.GetEnvironmentVariable("GAME_PLAYER");
        // Application.version (GAME_VERSION).
        public static string Version = Environment.GetEnvironmentVariable("GAME_VERSION") ?? "1.0.0";
    }
}
