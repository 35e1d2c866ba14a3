/*
 * Keeps the player's point total across scene loads and broadcasts changes through OnPointsUpdate.
 * The stored total is always read back from PlayerPrefs, not added up locally. A local win
 * triggers GPManager's reward event only for a room-and-game pair not rewarded before. Fetched
 * player data is passed on either straight away or after the coin animation ends.
 */
using UnityEngine;

public class UIPointManager : MonoBehaviour
{
    public delegate void UIPBoolInt(bool showAnimation, int pointChange);
    public static UIPBoolInt OnPointsUpdate;
    public static readonly int SINGLE_GAME_COST = 10;
    public static readonly int SINGLE_GAME_REWARD = 30;
    public static string KEY_IS_NEW_GAME = "IS_NEW_GAME";
    public static string KEY_PREVIOUS_GAMECODE = "PREVIOUS_GAMECODE";
    int points;
    public int Points{get{return points;}}
    UICoinCollector coinsCollector;

    private void Awake()
    {
        coinsCollector = FindObjectOfType<UICoinCollector>();
        DontDestroyOnLoad(transform.gameObject);
    }

    void OnEnable()
    {
        points = PlayerPrefs.GetInt(GPManager.KEY_PLAYER_POINT);
        GameManagerTTT.OnGameWonByLocatPlayer += OnGameWonByLocatPlayer;
        GPManager.OnGSPlayarDataFetched += OnGSPlayarDataFetched;
    }

    private void OnDisable()
    {
        GameManagerTTT.OnGameWonByLocatPlayer -= OnGameWonByLocatPlayer;
        GPManager.OnGSPlayarDataFetched -= OnGSPlayarDataFetched;
    }

    /// <summary>
    /// pointChange is only passed on to listeners; the total comes from PlayerPrefs, so it must
    /// already be saved before this call.
    /// </summary>
    public void UpdatePointsBy(int pointChange, bool showAnimation)
    {
        points = PlayerPrefs.GetInt(GPManager.KEY_PLAYER_POINT);
        if (OnPointsUpdate != null)
        {
            OnPointsUpdate(showAnimation, pointChange);
        }
    }


    void OnGameWonByLocatPlayer(string RoomName, int gameNumber)
    {
        // For example, room "482913" and game 3 give "482913of3"; a second win reported with the
        // same code gives no reward.
        string gameCode = RoomName + "of" + gameNumber;
        bool isNewGame = false;
        if(PlayerPrefs.HasKey(KEY_PREVIOUS_GAMECODE))
        {
            if(gameCode != PlayerPrefs.GetString(KEY_PREVIOUS_GAMECODE))
            {
                isNewGame = true;
            }
        }
        else
        {
            isNewGame = true;
        }

        // Saved whether or not a reward is given, so only a change of code counts as a new game.
        PlayerPrefs.SetString(KEY_PREVIOUS_GAMECODE, gameCode);

        if(isNewGame)
        {
            GPManager.Instance.GameWonRewardEvent();
        }
    }

    void OnGSPlayarDataFetched(bool showAnimation, int newPoints)
    {
        if (showAnimation)
        {
            // Listeners are told only after the coins finish spawning, so the displayed total
            // changes when the animation ends.
            coinsCollector.SpwamCoins(newPoints, () => { UpdatePointsBy(newPoints, showAnimation); });
        }
        else
        {
            UpdatePointsBy(newPoints, showAnimation);
        }
    }

}
