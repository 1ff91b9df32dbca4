/*
 * Shows one DialogueStep as an on-screen text box. The config sets text, anchoring, vertical
 * offset and background blocker, then the box pops in and reveals its text a few characters per
 * frame. A tap first skips any unfinished pop-in and reveal, and only after both are done does a
 * tap call the config's OnDismissed, when TapToDismiss is set. It also runs in edit mode, where
 * ApplyConfig re-runs on validation and animations are skipped.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class TutorialDialogue : MonoBehaviour {
    public DialogueStep Config;

    [Space]
    [Header("Object Links")]
    [Tooltip("The dialogue box object that will get moved depending on settings")]
    public RectTransform DialogueBox;
    public RectTransform CanvasRect;

    [Tooltip("The target TextMesh for the text inside the dialogue box")]
    public TextMeshProUGUI TargetText;

    public GameObject Background;

    public Animator PopinAnim;
    public ISound PopinSound;

    [Header("Text reveal effect")]
    [Tooltip("Number of words revealed per second of the reveal effect")]
    public int CharactersPerSecond = 50;

    private float m_revealTimer;
    private bool m_animFinished;
    private bool m_revealFinished;

    private void OnValidate() {
        ApplyConfig();
    }

    public void Dismiss() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Subscribes ApplyConfig to the config's validate event so later edits to it re-apply, then
    /// restarts the pop-in and reveal.
    /// </summary>
    public void SetConfig(DialogueStep config) {
        Config = config;
        config.validate += ApplyConfig;
        ResetAnimState();
        ApplyConfig();
    }

    public void OnAnimationFinished() {
        m_animFinished = true;
    }

    public void ApplyConfig() {
        // With no config, a default DialogueStep instance is created so the rest of the method has
        // values to read.
        if(Config==null) {
            Config = ScriptableObject.CreateInstance<DialogueStep>();
            Config.validate += ApplyConfig;
        }

        if(DialogueBox==null) {
            DialogueBox = GetComponent<RectTransform>();
        }

        TargetText.text = Config.Text;

        DialogueStep.DialogueAnchoring anchor = Config.Anchoring;
        switch(anchor) {
            case DialogueStep.DialogueAnchoring.Top:
                AnchorTop();
                break;
            case DialogueStep.DialogueAnchoring.Middle:
                AnchorMiddle();
                break;
            case DialogueStep.DialogueAnchoring.Bottom:
                AnchorBottom();
                break;
        }

        AdjustPosition();

        Image BGImage = Background.GetComponent<Image>();
        Color c = BGImage.color;
        c.a = Config.BlockerOpacity;
        BGImage.color = c;
        // The blocker image gets BlockerOpacity as its alpha but is shown only when the dialogue
        // both dismisses on tap and blocks input.
        Background.SetActive(Config.TapToDismiss && Config.BlocksInput);
    }

    private void AdjustPosition() {
        Vector2 pos = DialogueBox.anchoredPosition;
        if(CanvasRect!=null) {
            // Moves the box down by a fraction of the canvas height: a 1920-high canvas with
            // offset 0.25 gives y = -480; without CanvasRect the position is kept.
            pos.y = -CanvasRect.rect.height * Config.offset;
        }
        DialogueBox.anchoredPosition = pos;
    }

    private void ResetAnimState() {
        // In the editor outside play mode everything is shown at once; in play mode the text
        // starts fully hidden until the pop-in ends.
        if (Application.isEditor && !Application.isPlaying) {
            SkipAnimation();
            SkipReveal();
        } else {
            if (Config.ShouldAnimate) {
                m_animFinished = false;
                PopinAnim.Play("DialoguePopIn");
                if(PopinSound!=null) {
                    PopinSound.Play(AudioManager.Instance, Vector3.zero);
                }
            } else {
                SkipAnimation();
            }
            m_revealFinished = false;
            m_revealTimer = 0f;
            TargetText.maxVisibleCharacters = 0;
        }
    }

    private void Update() {
        UpdateTextReveal();

        bool userInput = WasScreenTapped();

        // The else branch keeps one tap from both skipping the animations and dismissing.
        if (!m_animFinished || !m_revealFinished) {
            if (userInput) {
                SkipAnimation();
                SkipReveal();
            }
        } else {
            if (Config.TapToDismiss) {
                if (userInput) {
                    Config.OnDismissed();
                }
            }
        }
    }

    bool WasScreenTapped() {
        if (Input.GetMouseButtonDown(0)) {
            return true;
        }
        return false;
    }

    void UpdateTextReveal() {
        if (m_revealFinished || !m_animFinished) {
            return;
        }
        m_revealTimer += Time.deltaTime;
        TargetText.maxVisibleCharacters = Math.Min(TargetText.textInfo.characterCount, (int)(m_revealTimer * CharactersPerSecond));
        // When characterCount is 0 the reveal never finishes by itself, so the first tap goes to
        // SkipReveal.
        if (TargetText.maxVisibleCharacters >= TargetText.textInfo.characterCount && TargetText.textInfo.characterCount!=0) {
            TargetText.maxVisibleCharacters = int.MaxValue;
            m_revealFinished = true;
        }
    }

    void SkipAnimation() {
        PopinAnim.Play("Done");
        m_animFinished = true;
    }

    void SkipReveal() {
        TargetText.maxVisibleCharacters = int.MaxValue;
        m_revealFinished = true;
    }

    /// <summary>
    /// Each anchor method stretches the box across the full width and pins anchor and pivot to the
    /// same top, middle or bottom edge.
    /// </summary>
    void AnchorTop() {
        DialogueBox.anchorMin = new Vector2(0,1);
        DialogueBox.anchorMax = new Vector2(1, 1);
        DialogueBox.pivot = new Vector2(0.5f, 1);
        
    }

    void AnchorMiddle() {
        DialogueBox.anchorMin = new Vector2(0, 0.5f);
        DialogueBox.anchorMax = new Vector2(1, 0.5f);
        DialogueBox.pivot = new Vector2(0.5f, 0.5f);
    }

    void AnchorBottom() {
        DialogueBox.anchorMin = new Vector2(0, 0);
        DialogueBox.anchorMax = new Vector2(1, 0);
        DialogueBox.pivot = new Vector2(0.5f, 0);
    }

}
