/*
 * Runs a timed loading or saving overlay. The text appears at once, the main content shows after a
 * short delay, and the message then crossfades through two further phases. BeginSequence picks the
 * save or load set of three localized strings and stores them in the active fields that later
 * callbacks read. Every timer and fade is a LeanTween action tied to this GameObject, so
 * cancelling on that object stops the whole sequence.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Localization;

public class LoadingTextController : MonoBehaviour
{
    [Header("UI References")]
    [SerializeField] private GameObject visibleContentParent;
    [SerializeField] private TextMeshProUGUI overlayText;

    [Header("Timing Configuration")]
    [SerializeField] private float initialDelay = 0.3f;
    [SerializeField] private float timeToPhase2 = 2.0f;
    [SerializeField] private float timeToPhase3 = 5.0f;
    [SerializeField] private float fadeDuration = 0.3f;

    [Header("Loading Localization Pickers")]
    [SerializeField] private LocalizedString loadPhase1Key;
    [SerializeField] private LocalizedString loadPhase2Key;
    [SerializeField] private LocalizedString loadPhase3Key;

    [Header("Saving Localization Pickers")]
    [SerializeField] private LocalizedString savePhase1Key;
    [SerializeField] private LocalizedString savePhase2Key;
    [SerializeField] private LocalizedString savePhase3Key;

    private LocalizedString activePhase1Key;
    private LocalizedString activePhase2Key;
    private LocalizedString activePhase3Key;
    
    public void BeginSequence(bool isSaving)
    {
        // This cancels an earlier run so that its stale phase changes or fades cannot overwrite
        // the new sequence.
        LeanTween.cancel(gameObject);
    
        if (visibleContentParent != null)
        {
            visibleContentParent.SetActive(false);
        }
        
        if (isSaving)
        {
            activePhase1Key = savePhase1Key;
            activePhase2Key = savePhase2Key;
            activePhase3Key = savePhase3Key;
        }
        else
        {
            activePhase1Key = loadPhase1Key;
            activePhase2Key = loadPhase2Key;
            activePhase3Key = loadPhase3Key;
        }
    
        overlayText.text = activePhase1Key.GetLocalizedString();
        // This resets full opacity in case a previous run was cancelled mid-fade.
        SetTextAlpha(1f);
    
        LeanTween.delayedCall(gameObject, initialDelay, ShowVisibleContent);
    }

    private void ShowVisibleContent()
    {
        if (visibleContentParent != null)
        {
            visibleContentParent.SetActive(true);
        }
        overlayText.text = activePhase1Key.GetLocalizedString();
        ScheduleTextTransitions();
    }

    private void ScheduleTextTransitions()
    {
        LeanTween.delayedCall(gameObject, timeToPhase2, () => {
            string newText = activePhase2Key.GetLocalizedString();
            AnimateTextChange(newText);
        });

        // Both delays start when the content appears, so with defaults the text changes 2 s and 7
        // s later, which is 2.3 s and 7.3 s after BeginSequence.
        float totalTimeToPhase3 = timeToPhase2 + timeToPhase3;
        LeanTween.delayedCall(gameObject, totalTimeToPhase3, () => {
            string newText = activePhase3Key.GetLocalizedString();
            AnimateTextChange(newText);
        });
    }

    private void AnimateTextChange(string newText)
    {
        // The text fades out, is swapped at zero alpha, then fades back in; with defaults each
        // change takes 0.6 s.
        LeanTween.value(gameObject, 1f, 0f, fadeDuration)
            .setOnUpdate(SetTextAlpha)
            .setOnComplete(() => {
                overlayText.text = newText;
                LeanTween.value(gameObject, 0f, 1f, fadeDuration)
                    .setOnUpdate(SetTextAlpha);
            });
    }

    private void SetTextAlpha(float alpha)
    {
        Color color = overlayText.color;
        color.a = alpha;
        overlayText.color = color;
    }

    private void OnDisable()
    {
        // This stops pending timers and fades when disabled; the text may keep a partial alpha
        // until the next BeginSequence resets it.
        LeanTween.cancel(gameObject);

    }
}
