/*
 * Sets up the app on launch and holds app-wide flags stored in PlayerPrefs. Awake applies input
 * and frame-rate settings, seeds default prefs on a first run and starts LeanTween. Start then
 * runs the A/B test setup, opens the main menu, and grants upgrade hints when IsNewVersion reports
 * a newer build. The notification setter raises OnNotificationStateChanged after writing, and
 * ActualFont loads its font once and reuses it.
 */
using UnityEngine;

public class ApplicationController : Singleton<ApplicationController>
{
    //=========================
    //Установленная версия игры
    //=========================
    public int CurrentVersion
    {
        get
        {
            // A missing key means no version was ever stored, which Awake treats as a first run.
            if (!PlayerPrefs.HasKey("version_code")) return -1;
            return PlayerPrefs.GetInt("version_code");
        }
        set { PlayerPrefs.SetInt("version_code", value); }
    }

    //=========================
    // Оповещение о смене состояния уведомлений
    //=========================
    public event System.Action OnNotificationStateChanged;

    //=========================
    // Включены ли уведомления
    //=========================
    public bool IsNotificationsEnabled
    {
        // Reads 0 when the key is absent, but SetDefaultPrefs stores 1 on a first run, so fresh
        // installs start enabled.
        get { return PlayerPrefs.GetInt("notifications", 0) > 0; }

        set
        {
            PlayerPrefs.SetInt("notifications", value ? 1 : 0);
            // The event fires on every set, even when the value did not change.
            if (OnNotificationStateChanged != null) OnNotificationStateChanged();
        }
    }

    //=========================
    // Оценена ли игра
    //=========================
    public bool IsGameRated
    {
        get { return PlayerPrefs.GetInt("game_rated", 0) > 0; }
    }

    public void SetGameRated()
    {
        PlayerPrefs.SetInt("game_rated", 1);
    }

    //=========================
    // Проверка на доступность сети
    //=========================
    public bool IsInternetAvailable
    {
        get
        {
            // Any reachability other than NotReachable counts, so this reports the device's
            // network route, not whether a server answers.
            return Application.internetReachability != NetworkReachability.NotReachable;
        }
    }

    private Font actualFont;

    public Font ActualFont
    {
        get
        {
            // Cached after the first successful load; if Resources.Load returns null, the next
            // read tries again.
            if (actualFont == null)
            {
                if (IsJaLocale)
                {
                    actualFont = Resources.Load<Font>("Fonts/jaFont");
                }
                else
                {
                    actualFont = Resources.Load<Font>("Fonts/站酷快乐体2016修订版");
                }
            }
            return actualFont;
        }
    }

    public bool IsJaLocale
    {
        get
        {
            return false;
        }
    }

    //Вызывается при минимальной инициализации
    void Awake()
    {
        Input.multiTouchEnabled = false;

        // SetDefaultPrefs fills only missing keys, so choices the player already made survive.
        if (CurrentVersion == -1) SetDefaultPrefs();

        Application.targetFrameRate = 60;

        LeanTween.init();
    }

    public bool IsNewVersion()
    {
        int newVersion = -1;

        // On success the stored version is raised, so the upgrade gift in Start is given once per
        // version.
        if (newVersion > CurrentVersion)
        {
            CurrentVersion = newVersion;
            return true;
        }

        return false;
    }

    void Start()
    {
        // Устанавливаем значения AB-тестов
        Singleton<ABTestsManager>.inst.SetABTestValues();

        LeanTween.EVENTS_MAX = 50;

        Singleton<ViewManager>.inst.ShowView(Singleton<MainMenu>.inst);

        //Полноэкранный режим включен по умолчанию
        Screen.fullScreen = true;

        //Подарок за обновление
        if (IsNewVersion())
        {
            // The localized text's %d is replaced by the gift size, e.g. UpgradeHints 1 puts 1
            // there; the same count is then added to the player's hints.
            Singleton<PopUp>.inst.PopupInfo(
                Localization.GetText("common_upgraded").Replace("%d", BuildConfigurator.Instance.Hints.UpgradeHints.ToString()),
                null,
                null
            );

            Singleton<PlayerProgressManager>.inst.IncreaseHintsAvailible(BuildConfigurator.Instance.Hints.UpgradeHints);
        }
    }

    private void SetDefaultPrefs()
    {
        if (!PlayerPrefs.HasKey("sound")) PlayerPrefs.SetInt("sound", 1);
        if (!PlayerPrefs.HasKey("music")) PlayerPrefs.SetInt("music", 1);
        if (!PlayerPrefs.HasKey("notifications")) PlayerPrefs.SetInt("notifications", 1);
    }

    public void RateGameLogic(System.Action callback = null)
    {
        // After 4.1 seconds the switch has only a default branch, so on every platform it just
        // runs the callback when one was given.
        LeanTween.delayedCall(4.1f, () =>
        {
            switch (Application.platform)
            {
                // Если дли данной платформы не реализован способ руководства пользователя на оценку,
                // то просто продолжаем как обычно.
                // Справочник: https://docs.unity3d.com/ScriptReference/RuntimePlatform.html 
                default:
                {
                    if (callback != null)
                    {
                        callback();
                    }
                    break;
                }
            }
        });
    }

}
