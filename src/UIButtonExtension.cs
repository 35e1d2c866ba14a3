/*
 * Extends Button to swap Unity's colour transition for its own press feedback. Pointer down
 * shrinks the button to 0.9 and plays a click sound, and pointer up springs it back. Awake builds
 * a new EventTrigger that carries these two handlers. The image can switch between two sprites
 * based on a PlayerPrefsX bool named by PrefButtonToggleKey; UpdateImage applies it on enable and
 * after each click. Update dims the label whenever the button is not interactable.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[System.Serializable]
public class UIButtonExtension : Button
{
    public string PrefButtonToggleKey;

    public Sprite[] stateSprites;

    Text nameText;
    Button button;
    Image buttonImage;
    RectTransform rectTransform;
    bool isOriginalColourApplied;
    Color textOriginalColour;

    protected override void Awake()
    {
        base.Awake();

        button = GetComponent<Button>();
        nameText = transform.GetComponentInChildren<Text>();
        rectTransform = GetComponent<RectTransform>();
        buttonImage = GetComponent<Image>();
        
        if (nameText != null)
        {
            textOriginalColour = nameText.color;
        }
        
        button.onClick.AddListener(OnButtonClick);
        // The transition is turned off so Unity's tint does not stack on the scale and colour
        // tweens below.
        button.transition = Selectable.Transition.None;

        // Any existing EventTrigger is destroyed so its entries do not run alongside the new ones;
        // entries set in the inspector are lost.
        if (button.gameObject.GetComponent<EventTrigger>() != null)
            DestroyImmediate(button.gameObject.GetComponent<EventTrigger>());

        EventTrigger trigger = button.gameObject.AddComponent<EventTrigger>();
        
        EventTrigger.Entry onPointerDown = new EventTrigger.Entry();
        onPointerDown.eventID = EventTriggerType.PointerDown;
        onPointerDown.callback.AddListener((eventData) => OnButtonPointerDown(eventData));
        trigger.triggers.Add(onPointerDown);
        
        EventTrigger.Entry onPointerUp = new EventTrigger.Entry();
        onPointerUp.eventID = EventTriggerType.PointerUp;
        onPointerUp.callback.AddListener((eventData) => OnButtonPointerUp(eventData));
        trigger.triggers.Add(onPointerUp);
    }

    void OnEnable()
    {
        base.OnEnable();
        UpdateImage();
    }
    
    void Update()
    {
        //Tint the name text while the button is not interactable
        if (nameText != null)
        {
            if (!button.IsInteractable())
            {
                // Colour times colour multiplies each channel, alpha included, so the label takes
                // on the disabled tint and its transparency.
                nameText.color = textOriginalColour * button.colors.disabledColor;
                // Clearing the flag makes the branch below restore the original colour once, when
                // the button becomes interactable again, instead of every frame.
                isOriginalColourApplied = false;
            }
            else if (!isOriginalColourApplied)
            {
                isOriginalColourApplied = true;
                nameText.color = textOriginalColour;
            }
        }
    }

    void OnButtonClick()
    {
        UpdateImage();
    }

    public void UpdateImage()
    {

        // When the key is missing the bool counts as true, giving stateSprites[0]; false gives
        // stateSprites[1]; an empty array leaves the image as it is.
        if (stateSprites.Length > 0)
        {
            if (PlayerPrefsX.GetBool(PrefButtonToggleKey, true))
                buttonImage.sprite = stateSprites[0];
            else
                buttonImage.sprite = stateSprites[1];
        }

    }

    public void OnButtonPointerDown(BaseEventData eventData)
    {
        // A disabled button gets no shrink and no sound.
        if (!button.IsInteractable())
            return;

        rectTransform.DOScale(Vector3.one * 0.9f, 0.2f);

        SoundManager.Instance.PlaySoundMusicOf(SoundName.ButtonClickFX);
    }

    public void OnButtonPointerUp(BaseEventData eventData)
    {
        if (!button.IsInteractable())
            return;

        rectTransform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack);
    }

    public void SetInteractable(bool interactable)
    {
        // This lookup lets SetInteractable work even if Awake has not yet set button.
        if (button == null){

            button = GetComponent<Button>();

            if (button == null){
                return;
            }
        }

        if (interactable)
        {
            button.interactable = true;
            button.image.DOColor(Color.white, 0.1f);
        }
        else
        {
            button.interactable = false;
            // Color times float scales all four channels, so the image goes to about 42%
            // brightness and 42% alpha.
            button.image.DOColor(Color.white * 0.4245283f, 0.1f);
        }
    }

}
