// Stand-in for the GameSparks SDK's GameSparks.Core (GS, GSData): no network; every request is answered in-process from a JSON store file that all devices of this machine share.
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameSparks.Core
{
    public static class GS
    {
        // Stand-in only: the store file, gamesparks.json in $TTT_DATA, or in ./.ttt-data when that is unset.
        static string StorePath
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("TTT_DATA");
                return Path.Combine(string.IsNullOrEmpty(folder) ? ".ttt-data" : folder, "gamesparks.json");
            }
        }

        // Reads the store fresh under an exclusive lock (retrying while another process holds it), lets answer change it,
        // writes it back and returns answer's errors (null when none). A missing or empty store is created with the seeded settings.
        internal static JsonObject Run(Func<JsonObject, JsonObject> answer)
        {
            string path = Path.GetFullPath(StorePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            for (int tries = 0; ; tries++)
            {
                FileStream file;
                try
                {
                    file = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException) when (tries < 500)
                {
                    Thread.Sleep(10);
                    continue;
                }
                using (file)
                {
                    JsonObject store = file.Length > 0 ? JsonNode.Parse(file).AsObject() : Seed();
                    JsonObject errors = answer(store);
                    file.Position = 0;
                    file.SetLength(0);
                    using (var writer = new Utf8JsonWriter(file, new JsonWriterOptions { Indented = true }))
                    {
                        store.WriteTo(writer);
                    }
                    return errors;
                }
            }
        }

        static JsonObject Seed()
        {
            return new JsonObject
            {
                ["settings"] = new JsonObject
                {
                    ["ADS_APP_ID"] = "app-ttt",
                    ["ADS_BANNER_ID"] = "banner-ttt",
                    ["ADS_INTERSTITIAL_ID"] = "interstitial-ttt",
                    ["ADS_REWARDED_ID"] = "rewarded-ttt",
                    ["ADS_MIN_FREQUENCY"] = 2,
                    ["ADS_MAX_FREQUENCY"] = 4
                },
                ["players"] = new JsonObject()
            };
        }

        // Display names are unique over all accounts, ignoring case.
        internal static bool NameTaken(JsonObject store, string name, JsonObject account)
        {
            foreach (var player in store["players"].AsObject())
            {
                if (player.Value != account && string.Equals((string)player.Value["displayName"], name, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }

    public class GSData
    {
        readonly JsonObject values;

        internal GSData(JsonObject values)
        {
            this.values = values;
        }

        public int? GetInt(string key)
        {
            return values[key] is JsonValue value && value.TryGetValue(out long number) ? (int)number : null;
        }

        public string GetString(string key)
        {
            return values[key] is JsonValue value && value.TryGetValue(out string text) ? text : null;
        }
    }
}
