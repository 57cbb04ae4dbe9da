/*
 * Shows one modal alert with a title, a description and optional tick and cross buttons, fading
 * the panel in and out. Alert fills in the text, shows only the buttons that have callbacks and
 * starts the fade in. Update advances the fade and writes alpha to the panel every frame. A button
 * press acts only once the panel is fully shown: it runs its callback and then fades the panel out
 * until it deactivates.
 */
using UnityEngine;

public class AlertPanelScript : MonoBehaviour
{
    public static AlertPanelScript instance { get; private set; } //create as singleton

    public delegate void ButtonCallback();

    public enum EState
    {
        Off,
        On,
        FadeOn,
        FadeOff,
    }

    public float fadeSpeed = 1.0f;

    public UILabel title;
    public UILabel description;

    public GameObject tickButton;
    public GameObject crossButton;

    public EState state { get; private set; }
    private float alpha;
    private UIPanel myPanel;
    
    private ButtonCallback crossCallback;
    private ButtonCallback tickCallback;

    void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;

        myPanel = GetComponent<UIPanel>();
    }

    void Start()
    {
        // The alert starts hidden and inactive until Alert is called.
        SetState(EState.Off);
    }

    void Update()
    {
        UpdateState();

        myPanel.alpha = alpha;
    }

    private void SetState(EState newState)
    {
        switch (newState)
        {
            case EState.Off:
                // Deactivating the object stops Update, so nothing runs while the alert is hidden.
                gameObject.SetActive(false);
                myPanel.alpha = alpha = 0;
                break;
            case EState.On:
                gameObject.SetActive(true);
                myPanel.alpha = alpha = 1;
                break;
            case EState.FadeOn:
                gameObject.SetActive(true);
                break;
            case EState.FadeOff:
                gameObject.SetActive(true);
                break;
        }

        state = newState;
    }

    private void UpdateState()
    {
        switch (state)
        {
            case EState.Off:
                break;
            case EState.On:

                break;
            case EState.FadeOn:
                // Unscaled time keeps the fade running while the game is paused; with a fadeSpeed
                // of 2, a fade takes half a second.
                alpha += Time.unscaledDeltaTime * fadeSpeed;
                if (alpha >= 1.0f)
                {
                    SetState(EState.On);
                }
                break;
            case EState.FadeOff:
                alpha -= Time.unscaledDeltaTime * fadeSpeed;
                if (alpha <= 0.0f)
                {
                    SetState(EState.Off);
                }
                break;
        }
    }

    public void Alert(string titleText, string descriptionText, ButtonCallback tickCallbackIn, ButtonCallback crossCallbackIn)
    {
        title.text = titleText;
        description.text = descriptionText;

        title.gameObject.SetActive(true);
        description.gameObject.SetActive(true);

        // A null callback hides its button, so an alert can offer tick only, cross only or
        // neither.
        tickButton.SetActive(tickCallbackIn != null);
        crossButton.SetActive(crossCallbackIn != null);

        tickCallback = tickCallbackIn;
        crossCallback = crossCallbackIn;

        SetState(EState.FadeOn);

      
    }

    public void OnTick()
    {
        // Presses during a fade are ignored, so each display of the alert runs at most one
        // callback.
        if (state == EState.On)
        {
            if (tickCallback != null)
            {
                tickCallback();
            }
            SetState(EState.FadeOff);
        }
    }

    public void OnCross()
    {
        if (state == EState.On)
        {
            if (crossCallback != null)
            {
                crossCallback();
            }
            SetState(EState.FadeOff);
        }
    }
}
