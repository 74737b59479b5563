/*
 * Runs the main menu screen. Awake sets blocks per build settings, and Start shrinks the play
 * button on wider screens. The button handlers open packs, settings, treasury, the test window or
 * the jones popup. Show starts three self-rescheduling LeanTween loops: a random shine, a treasury
 * button pulse and a title highlight sweep. Hide stops them with LeanTween.cancelAll before
 * deactivating.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class MainMenu : Singleton<MainMenu>, IView
{
    public GameObject socialBlockGO;
    public UnityEngine.UI.Image titleHighlight;
    public UnityEngine.UI.Image playBtn;
    public UnityEngine.UI.Image treasuryBtn;
    [SerializeField]
    private GameObject jonesButton;
    public GameObject testWindowBtn;
    public UnityEngine.UI.Image[] shineImgs;

    void Awake() {
        socialBlockGO.SetActive(BuildConfigurator.Instance.Social.ShowSocialBlock);
        testWindowBtn.SetActive(Singleton<BuildTypeSettings>.inst.TestButtonEnabled);

        jonesButton.SetActive(false);
    }

    void Start() {
        // Width/height above 0.7 shrinks the play button to 80%, e.g. 3:4 at 0.75; a 9:16 screen
        // at 0.5625 keeps full size.
        if ((float)Screen.width / Screen.height > 0.7f) {
            playBtn.rectTransform.sizeDelta *= 0.8f;
        }
    }

    void TitleHighlightAnimation()
    {
        // Jumps the highlight to one parent-width left almost at once, sweeps it to one
        // parent-width right in 0.7 s while enabled, then reschedules after a random 4 to 10 s.
        LeanTween.moveLocalX(titleHighlight.gameObject, -((RectTransform)titleHighlight.rectTransform.parent).rect.width, 0.001f).setOnComplete(() => {
            titleHighlight.enabled = true;
            LeanTween.moveLocalX(titleHighlight.gameObject, ((RectTransform)titleHighlight.rectTransform.parent).rect.width, 0.7f).setOnComplete(() => {
                titleHighlight.enabled = false;
                LeanTween.delayedCall(UnityEngine.Random.value * 6f + 4f, TitleHighlightAnimation);
            });
        });
    }
        
    public void ShowPacks() {
        Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);
        // The packs view opens only through the callback given to ShowContinuePopup.
        Singleton<PlayerProgressManager>.inst.ShowContinuePopup(() => {
            Singleton<ViewManager>.inst.ShowView(Singleton<PacksMenuView>.inst);
        });
    }

    public void ShowSettings() {
        Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);
        Singleton<ViewManager>.inst.ShowView(Singleton<SettingsMenuView>.inst);
    }

    public void ShowTreasury()
    {
        Singleton<AudioController>.inst.PlaySound(SoundType.TreasureOpen);
        Singleton<ViewManager>.inst.ShowView(Singleton<TreasuryView>.inst);
    }

    public void ShowTestWindow()
    {
        Singleton<AudioController>.inst.PlaySound(SoundType.TreasureOpen);
        Singleton<ViewManager>.inst.ShowView(Singleton<TestWindowView>.inst);
    }

    public void OpenJonesPopup() {
        Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);
        Singleton<JonesPopup>.inst.ShowPopup();
    }

    const float SHINE_TIME = 0.3f;
    void AnimShine()
    {
        // Each pass fades a random shine image in over 0.3 s, out over the next 0.3 s, and runs
        // again after 3 s.
        var animated = shineImgs[UnityEngine.Random.Range(0, shineImgs.Length)];
        LeanTween.alpha(animated.rectTransform, 1, SHINE_TIME).setEase(LeanTweenType.easeInCubic);
        LeanTween.delayedCall(SHINE_TIME, () => {
            LeanTween.alpha(animated.rectTransform, 0, SHINE_TIME).setEase(LeanTweenType.easeInCubic);
        });
        LeanTween.delayedCall(3, AnimShine);
    }

    DG.Tweening.Tweener outlineTweener;
    const float SCALE_TIME = 0.1f;
    const float SCALE = 1.04f;
    void AnimTreasuryBtn()
    {
        AnimTreasuryBtnFrame();
        // Two vertical 1.04 pulses, the second starting at 0.2 s once the first has returned, then
        // the cycle repeats every 3 s.
        LeanTween.delayedCall(SCALE_TIME*2, AnimTreasuryBtnFrame);
        LeanTween.delayedCall(3, AnimTreasuryBtn);
        if (outlineTweener == null)
        {
            var outline = treasuryBtn.GetComponent<Outline>();
            // The outline fade loops forever with auto-kill off, so it is built once and outlives
            // Hide, which cancels only LeanTween work.
            outlineTweener = outline.DOFade(0, 0.5f).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false);
        }
    }

    void AnimTreasuryBtnFrame()
    {
        LeanTween.scale(treasuryBtn.rectTransform, new Vector2(1, SCALE), SCALE_TIME);
        LeanTween.delayedCall(SCALE_TIME, () => {
            LeanTween.scale(treasuryBtn.rectTransform, new Vector2(1, 1), SCALE_TIME);
        });
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
        AnimShine();
        LeanTween.delayedCall(2, AnimTreasuryBtn);
        LeanTween.delayedCall(2, TitleHighlightAnimation);
    }

    public void Hide()
    {
        // cancelAll stops every LeanTween tween and delayed call, ending the loops so a later Show
        // doesn't start a second set alongside them.
        LeanTween.cancelAll();
        titleHighlight.enabled = false;
        this.gameObject.SetActive(false);
    }

    public bool isActive()
    {
        return this.gameObject.activeSelf;
    }

    public void Back()
    {
        // Back on the main menu quits the application.
        Application.Quit();
    }
}
