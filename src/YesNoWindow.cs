/*
 * Confirmation dialog: the owner sets the text and adds listeners to YesEvent or NoEvent. Either
 * button invokes its event and then closes, and the window is hidden, not destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class YesNoWindow : Window {
    [SerializeField] private Text contentText;
    [SerializeField] private Button yesButton;
    [SerializeField] private Button noButton;

    public UnityEvent YesEvent;
    public UnityEvent NoEvent;

    private void Awake() {
        yesButton.onClick.AddListener(OnYes);
        noButton.onClick.AddListener(OnNo);
    }

    public void SetContext(string context) {
        contentText.text = context;
    }

    protected override void OnDisable() {
        base.OnDisable();
        // Listeners are cleared on every disable, so each showing needs its handlers added again.
        YesEvent.RemoveAllListeners();
        NoEvent.RemoveAllListeners();
    }

    protected override void OpenRendering() {
        gameObject.SetActive(true);
        base.OpenRendering();
    }

    /// <summary>
    /// Unlike the base, this raises no close event.
    /// </summary>
    public override void EndClose() {
        gameObject.SetActive(false);
    }

    private void OnYes() {
        YesEvent.Invoke();
        Close();
    }

    private void OnNo() {
        NoEvent.Invoke();
        Close();
    }

}
