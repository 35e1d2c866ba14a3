using System;
using System.Globalization;
using UnityEngine;
using GameSparks.Api;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;

/// <summary>
/// The player's account on GameSparks: sign-in by device, the points, wins and free spin kept in the
/// player's data, the leaderboard and the ad settings. The game's rules of points live here; the
/// points and wins the backend last gave are cached in PlayerPrefs for the screens.
/// </summary>
public class GPManager : MonoBehaviour
{
    public delegate void GSBool(bool b);
    public delegate void GSVoid();
    public delegate void GSBoolInt(bool showAnimation, int change);
    public delegate void GSAdsIds(string appId, string bannerId, string interstitialId, string rewardedId, int minFreq, int maxFreq);
    public delegate void GSPlayerDetails(MyPlayerDetails details);

    public static event GSBool OnGSAuthenticateCompltete;
    public static event GSVoid OnGSPlayarWinDataFetched;
    public static event GSBoolInt OnGSPlayarDataFetched;
    public static event GSBool OnGSFreeSpinChecked;
    public static event GSAdsIds OnGSAdsIdsFetched;

    public const string KEY_PLAYER_POINT = "PLAYER_POINT";
    public const string KEY_PLAYER_WINS = "PLAYER_WINS";
    public const int STARTING_POINTS = 50;
    public const int VIDEO_AD_REWARD = 20;

    // Keys of the player's data on the backend; WINS is also the leaderboard's short code.
    const string POINTS = "POINTS", WINS = "WINS", FREE_SPIN_DAY = "FREE_SPIN_DAY";

    public static GPManager Instance;
    public bool isAuthenticating;
    public bool isAuthenticated;
    string userId;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Signs this device in under the stored name (a name another player holds fails), gives a new
    /// player the starting points, caches the data, then reports and sends the ad settings.
    /// isAutoLogin (a start that signs in by itself) changes nothing here.
    /// </summary>
    public void AuthenticateOnGameSpark(GSBool callback, bool isAutoLogin)
    {
        string name = NMPhoton.Instance.GetStoredPlayerName();
        if (string.IsNullOrEmpty(name))
        {
            FinishAuthentication(false, callback);
            return;
        }
        isAuthenticating = true;
        new DeviceAuthenticationRequest().SetDisplayName(name).Send((response) =>
        {
            if (response.HasErrors)
            {
                FinishAuthentication(false, callback);
                return;
            }
            userId = response.UserId;
            isAuthenticated = true;
            ChangeData((data, save) =>
            {
                if (data.GetInt(POINTS) == null)
                {
                    save.SetEventAttribute(POINTS, STARTING_POINTS).SetEventAttribute(WINS, 0);
                }
            }, false, (ok) =>
            {
                FinishAuthentication(ok, callback);
                if (ok)
                {
                    FetchAdsIds();
                }
            });
        });
    }

    void FinishAuthentication(bool success, GSBool callback)
    {
        isAuthenticating = false;
        callback?.Invoke(success);
        OnGSAuthenticateCompltete?.Invoke(success);
    }

    void FetchAdsIds()
    {
        new LogEventRequest().SetEventKey("LOAD_SETTINGS").Send((response) =>
        {
            if (!response.HasErrors && OnGSAdsIdsFetched != null)
            {
                GSData settings = response.ScriptData;
                OnGSAdsIdsFetched(settings.GetString("ADS_APP_ID"), settings.GetString("ADS_BANNER_ID"), settings.GetString("ADS_INTERSTITIAL_ID"),
                    settings.GetString("ADS_REWARDED_ID"), settings.GetInt("ADS_MIN_FREQUENCY") ?? 0, settings.GetInt("ADS_MAX_FREQUENCY") ?? 0);
            }
        });
    }

    public void CheckMinimumBalance(GSBool callback)
    {
        callback?.Invoke(PlayerPrefs.GetInt(KEY_PLAYER_POINT) >= UIPointManager.SINGLE_GAME_COST);
    }

    /// <summary>
    /// A game costs SINGLE_GAME_COST (never below zero points); the cost is kept as "LASTGAMECOST"
    /// for the result screen.
    /// </summary>
    public void NewGameStartCostEvent()
    {
        int cost = UIPointManager.SINGLE_GAME_COST;
        PlayerPrefs.SetInt("LASTGAMECOST", cost);
        ChangeData((data, save) => save.SetEventAttribute(POINTS, Math.Max(0, Points(data) - cost)), false, null);
    }

    public void GameWonRewardEvent()
    {
        ChangeData((data, save) => save.SetEventAttribute(POINTS, Points(data) + UIPointManager.SINGLE_GAME_REWARD)
            .SetEventAttribute(WINS, (data.GetInt(WINS) ?? 0) + 1), true, null);
    }

    public void WatchVideoAdRewardEvent()
    {
        ChangeData((data, save) => save.SetEventAttribute(POINTS, Points(data) + VIDEO_AD_REWARD), true, null);
    }

    /// <summary>
    /// A "Free" spin also uses up today's free spin.
    /// </summary>
    public void SpinWheelRewardEvent(int coins, string spinType)
    {
        ChangeData((data, save) =>
        {
            save.SetEventAttribute(POINTS, Points(data) + coins);
            if (spinType == "Free")
            {
                save.SetEventAttribute(FREE_SPIN_DAY, Today());
            }
        }, true, null);
    }

    /// <summary>
    /// One free spin a day: OnGSFreeSpinChecked(true) unless a free spin was collected today.
    /// </summary>
    public void CheckFreeSpinIsAvailabe()
    {
        new LogEventRequest().SetEventKey("LOAD_PLAYER_DATA").Send((response) =>
        {
            if (!response.HasErrors)
            {
                OnGSFreeSpinChecked?.Invoke(response.ScriptData.GetString(FREE_SPIN_DAY) != Today());
            }
        });
    }

    /// <summary>
    /// The player's rank, name and wins on the wins leaderboard; no callback when the backend fails.
    /// </summary>
    public void FetchPlayerLeaderboardDataFromGS(GSPlayerDetails callback)
    {
        new AroundMeLeaderboardRequest().SetLeaderboardShortCode(WINS).SetEntryCount(1).Send((response) =>
        {
            foreach (LeaderboardData entry in response.Data)
            {
                if (entry.UserId == userId)
                {
                    callback?.Invoke(new MyPlayerDetails(entry.Rank.ToString(), entry.UserName, entry.GetNumberValue(WINS).ToString()));
                }
            }
        });
    }

    /// <summary>
    /// Renames the player on the backend; only a name no other player holds is taken, and then
    /// stored where NMPhoton keeps it.
    /// </summary>
    public void UpdatePlayerDetails(string name, GSBool callback)
    {
        new ChangeUserDetailsRequest().SetDisplayName(name).Send((response) =>
        {
            if (!response.HasErrors)
            {
                NMPhoton.Instance.StorePlayerName(name);
            }
            callback?.Invoke(!response.HasErrors);
        });
    }

    static int Points(GSData data)
    {
        return data.GetInt(POINTS) ?? 0;
    }

    static string Today()
    {
        return DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Reads the player's data fresh, lets change put the new values on the save request, saves
    /// them, caches the points and wins and raises the data events with the change of points.
    /// </summary>
    void ChangeData(Action<GSData, LogEventRequest> change, bool showAnimation, GSBool done)
    {
        new LogEventRequest().SetEventKey("LOAD_PLAYER_DATA").Send((loaded) =>
        {
            if (loaded.HasErrors)
            {
                done?.Invoke(false);
                return;
            }
            var save = new LogEventRequest().SetEventKey("SAVE_PLAYER_DATA");
            change(loaded.ScriptData, save);
            save.Send((saved) =>
            {
                if (!saved.HasErrors)
                {
                    PlayerPrefs.SetInt(KEY_PLAYER_POINT, Points(saved.ScriptData));
                    PlayerPrefs.SetInt(KEY_PLAYER_WINS, saved.ScriptData.GetInt(WINS) ?? 0);
                    OnGSPlayarDataFetched?.Invoke(showAnimation, Points(saved.ScriptData) - Points(loaded.ScriptData));
                    OnGSPlayarWinDataFetched?.Invoke();
                }
                done?.Invoke(!saved.HasErrors);
            });
        });
    }
}
