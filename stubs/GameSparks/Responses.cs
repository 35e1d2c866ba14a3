// Stand-in for the GameSparks SDK's GameSparks.Api.Responses: the answers to GPManager's requests (errors in GSTypedResponse.Errors).
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    public class AuthenticationResponse : GSTypedResponse
    {
        public string UserId { get; internal set; }
    }

    public class ChangeUserDetailsResponse : GSTypedResponse
    {
    }

    public class LogEventResponse : GSTypedResponse
    {
        public GSData ScriptData { get; internal set; }
    }

    public class AroundMeLeaderboardResponse : GSTypedResponse
    {
        public List<LeaderboardData> Data { get; } = new List<LeaderboardData>();
    }

    public class LeaderboardData
    {
        readonly string scoreName;
        readonly long score;

        internal LeaderboardData(long rank, string userId, string userName, string scoreName, long score)
        {
            Rank = rank;
            UserId = userId;
            UserName = userName;
            this.scoreName = scoreName;
            this.score = score;
        }

        public long? Rank { get; }
        public string UserId { get; }
        public string UserName { get; }

        /// <summary>
        /// Only the one score named at creation is held, so any other name gives null; GameSparks
        /// reads any number field of the entry.
        /// </summary>
        public long? GetNumberValue(string name)
        {
            return name == scoreName ? score : null;
        }
    }
}
