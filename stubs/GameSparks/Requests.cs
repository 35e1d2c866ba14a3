// Stand-in for the GameSparks SDK's GameSparks.Api.Requests: the requests GPManager sends, each answered from the store file (see GS.Run).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests
{
    // Signs this device (SystemInfo.deviceUniqueIdentifier) in, creating its account on first use; a display name another account holds is refused.
    public class DeviceAuthenticationRequest : GSTypedRequest<DeviceAuthenticationRequest, AuthenticationResponse>
    {
        string displayName;

        public DeviceAuthenticationRequest SetDisplayName(string name)
        {
            displayName = name;
            return this;
        }

        internal override JsonObject Answer(JsonObject store, JsonObject account, AuthenticationResponse response)
        {
            if (!string.IsNullOrEmpty(displayName) && GS.NameTaken(store, displayName, account))
            {
                return Error("DETAILS", "DISPLAYNAME_TAKEN");
            }
            if (account == null)
            {
                var players = store["players"].AsObject();
                account = new JsonObject { ["userId"] = "player" + (players.Count + 1), ["displayName"] = displayName, ["data"] = new JsonObject() };
                players[UnityEngine.SystemInfo.deviceUniqueIdentifier] = account;
            }
            else if (!string.IsNullOrEmpty(displayName))
            {
                account["displayName"] = displayName;
            }
            response.UserId = (string)account["userId"];
            return null;
        }
    }

    public class ChangeUserDetailsRequest : GSTypedRequest<ChangeUserDetailsRequest, ChangeUserDetailsResponse>
    {
        string displayName;

        public ChangeUserDetailsRequest SetDisplayName(string name)
        {
            displayName = name;
            return this;
        }

        internal override JsonObject Answer(JsonObject store, JsonObject account, ChangeUserDetailsResponse response)
        {
            if (GS.NameTaken(store, displayName, account))
            {
                return Error("DISPLAY_NAME", "TAKEN");
            }
            account["displayName"] = displayName;
            return null;
        }
    }

    // The backend's events (its cloud code): LOAD_PLAYER_DATA answers the player's data bag, SAVE_PLAYER_DATA first
    // stores the attributes into it, LOAD_SETTINGS answers the backend settings; each in ScriptData.
    public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
    {
        string eventKey;
        readonly JsonObject attributes = new JsonObject();

        public LogEventRequest SetEventKey(string key)
        {
            eventKey = key;
            return this;
        }

        public LogEventRequest SetEventAttribute(string key, long value)
        {
            attributes[key] = value;
            return this;
        }

        public LogEventRequest SetEventAttribute(string key, string value)
        {
            attributes[key] = value;
            return this;
        }

        internal override JsonObject Answer(JsonObject store, JsonObject account, LogEventResponse response)
        {
            var data = account["data"].AsObject();
            // This stub handles only these three keys and answers any other with the INVALID
            // error; in GameSparks, an event does whatever the backend's cloud code defines for
            // it.
            switch (eventKey)
            {
                case "SAVE_PLAYER_DATA":
                    foreach (var attribute in attributes)
                    {
                        data[attribute.Key] = attribute.Value?.DeepClone();
                    }
                    goto case "LOAD_PLAYER_DATA";
                case "LOAD_PLAYER_DATA":
                    response.ScriptData = new GSData(data.DeepClone().AsObject());
                    return null;
                case "LOAD_SETTINGS":
                    response.ScriptData = new GSData(store["settings"].DeepClone().AsObject());
                    return null;
            }
            return Error("eventKey", "INVALID");
        }
    }

    // Ranks every player whose data holds a number under the leaderboard's short code, highest first, ties by name,
    // and answers the entries from entryCount places above this player to entryCount below (none if the player is not ranked).
    public class AroundMeLeaderboardRequest : GSTypedRequest<AroundMeLeaderboardRequest, AroundMeLeaderboardResponse>
    {
        string shortCode;
        int entryCount = 10;

        public AroundMeLeaderboardRequest SetLeaderboardShortCode(string code)
        {
            shortCode = code;
            return this;
        }

        public AroundMeLeaderboardRequest SetEntryCount(long count)
        {
            entryCount = (int)count;
            return this;
        }

        internal override JsonObject Answer(JsonObject store, JsonObject account, AroundMeLeaderboardResponse response)
        {
            // The stub builds the board from the players' stored data on each request, unlike a
            // GameSparks leaderboard, which the backend keeps up from the events its definition
            // names.
            List<JsonNode> board = store["players"].AsObject().Select((player) => player.Value)
                .Where((player) => player["data"][shortCode] != null)
                .OrderByDescending((player) => (long)player["data"][shortCode])
                .ThenBy((player) => (string)player["displayName"], StringComparer.Ordinal).ToList();
            int me = board.IndexOf(account);
            for (int i = Math.Max(0, me - entryCount); me >= 0 && i <= Math.Min(board.Count - 1, me + entryCount); i++)
            {
                response.Data.Add(new LeaderboardData(i + 1, (string)board[i]["userId"], (string)board[i]["displayName"], shortCode, (long)board[i]["data"][shortCode]));
            }
            return null;
        }
    }
}
