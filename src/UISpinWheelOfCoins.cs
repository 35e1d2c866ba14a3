/*
 * Picks a weighted random coin reward, spins a six-segment wheel to land on it, and then lets the
 * player collect it. WeightedRandomizer sorts entries by weight in ascending order and walks a
 * random number through the weights. The popup builds its points-to-weight dictionary in Awake and
 * spins on every enable. Collecting hides the popup and reports the coins and spin type to
 * GPManager.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public static class WeightedRandomizer
{
    /// <summary>
    /// Lets the type argument be inferred from the dictionary.
    /// </summary>
    public static WeightedRandomizer<R> From<R>(Dictionary<R, int> spawnRate)
    {
        return new WeightedRandomizer<R>(spawnRate);
    }
}

public class WeightedRandomizer<T>
{

    private Dictionary<T, int> _weights;
    /// <summary>
    /// Static, so every randomizer draws from one generator.
    /// </summary>
    private static System.Random _random = new System.Random();

    public WeightedRandomizer(Dictionary<T, int> weights)
    {
        _weights = weights;
    }

    /// <summary>
    /// Example with weights 5,5,10,10,30,40 (total 100): a roll of 12 passes 5 (leaving 7) and 5
    /// (leaving 2), and then 2 &lt; 10 selects the third entry. Entries with equal weights may come
    /// in any order. An empty dictionary makes the last-element lookup throw.
    /// </summary>
    public T TakeOne()
    {
        var sortedWeights = Sort(_weights);

        int totalWeight = 0;
        foreach (var weight in _weights)
        {
            totalWeight += weight.Value;
        }

        // The upper bound is exclusive, so the roll is in 0 to totalWeight − 1.
        int itemWeightIndex = _random.Next(0, totalWeight);
        var selectedItem = sortedWeights[sortedWeights.Count - 1].Key;

        foreach (var weight in sortedWeights)
        {
            if (itemWeightIndex < weight.Value)
            {
                selectedItem = weight.Key;
                break;
            }
            itemWeightIndex = itemWeightIndex - weight.Value;
        }

        return selectedItem;
    }
    private List<KeyValuePair<T, int>> Sort(Dictionary<T, int> weights)
    {
        var sortedResult = new List<KeyValuePair<T, int>>(weights);
        sortedResult.Sort(delegate (KeyValuePair<T, int> firstPair, KeyValuePair<T, int> nextPair) { return firstPair.Value.CompareTo(nextPair.Value); });
        return sortedResult;

    }
}
public class UISpinWheelOfCoins : UIPopUp
{
    public RectTransform spinWheel;
    public RectTransform collectButton;

    public ParticleSystem startParticalSystem;

    UIController uiController;
    int collectedCoins = 0;

    [HideInInspector]
    public SpinButtonType spinType;

    /// <summary>
    /// Public, but it is overwritten on every spin.
    /// </summary>
    public float angle = 900;
    public Ease easeType = Ease.InOutSine;

    /// <summary>
    /// Paired with the weights by index. The values must be distinct because they become dictionary
    /// keys, and Add throws on a duplicate.
    /// </summary>
    int[] points = new int[] { 100, 30, 50, 10, 70, 20 }; // Set of possible results

    int[] waitght = new int[] { 5, 10, 10, 40, 5, 30 }; // Probability for each result (chance of appearing)

    Dictionary<int, int> pointsWithWeights = new Dictionary<int, int>();

    private void Awake()
    {
        uiController = FindObjectOfType<UIController>();

        for (int i = 0; i < points.Length; i++)
        {
            pointsWithWeights.Add(points[i], waitght[i]);
        }
    }
    void OnEnable()
    {
        startParticalSystem.Clear();
        startParticalSystem.gameObject.SetActive(false);
        collectButton.DOScale(Vector3.zero, 0);
        ResetSpiWheel();
        SpinTheWheel();
    }
    void SpinTheWheel()
    {
        // Each segment spans 60°, so the index of the chosen value sets the stop angle. Example:
        // 50 has index 2, giving 120°, and 4 to 6 full turns are added (Range's upper bound is
        // exclusive), so 5 turns give 1920°.
        collectedCoins = WeightedRandomizer.From(pointsWithWeights).TakeOne();

        var index = System.Array.FindIndex(points, (x) => x == collectedCoins);
        
        angle = 60 * index;
        float finalAngle = (360 * UnityEngine.Random.Range(4, 7)) + angle;

        SoundManager.Instance.PlaySoundMusicOf(SoundName.SpinWheelFX, 0.3f);

        // FastBeyond360 rotates through the full angle, so the turns are played out over 5 s after
        // a 0.2 s delay.
        spinWheel.DORotate(new Vector3(0, 0, finalAngle), 5, RotateMode.FastBeyond360).SetDelay(0.2f).SetEase(easeType).OnComplete
            (
                () => {
                    collectButton.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack);
                    SoundManager.Instance.PlaySoundMusicOf(SoundName.SPinWheelWin);
                    startParticalSystem.gameObject.SetActive(true);
                    startParticalSystem.Play();
                    SoundManager.Instance.PlaySoundMusicOf(SoundName.FireCrackerFX);
                });
    }

    void ResetSpiWheel()
    {
        // Snapping to zero makes every spin start from the same orientation, so the final angle
        // lands on the chosen segment.
        spinWheel.DORotate(Vector3.zero, 0, RotateMode.Fast);
    }
    public void CollectSpinWheelCoins()
    {
        // The coins chosen in SpinTheWheel are reported together with the spin type set by the
        // opener.
        HideSpinTheWheenScreen();
        GetRewardOfCoints(collectedCoins);
    }

    void GetRewardOfCoints(int coins)
    {
        GPManager.Instance.SpinWheelRewardEvent(coins,spinType.ToString());
    }

    void HideSpinTheWheenScreen()
    {
        EscapeButtonManager.Instance.OpenMenu(MenuType.MainMenu);
        HidePopUpMenu();
    }
}
