using UnityEngine;

/// <summary>
/// Build switches and cheat flags, read through the singleton, for example by
/// BuildConfigurator.createConfigurator and LevelSerialization.IsPackLocked.
/// </summary>
public class BuildTypeSettings : Singleton<BuildTypeSettings>
{
    //==========================
    //Настройки сборки
    //==========================
    public BuildConfigurator.BuildType BuildType = BuildConfigurator.BuildType.GooglePlay;

    /// <summary>
    /// When false, every build type except Amazon is treated as GooglePlay.
    /// </summary>
    public bool OverridePlatfrom = false;

    //==========================
    //Cheats
    //==========================
    public bool LevelsUnlocked = false;

    public bool TreasuriesUnlocked = false;

    public bool UnlimitedHints = false;

    public bool TestButtonEnabled = false;

    public bool StatisticsCollection = true;

    /// <summary>
    /// Level titles use the "pack-level" form, as in the AdsFullscreenLevels list.
    /// </summary>
    public string AdvancedLastLevel = "2-121";

    public string MasterLastLevel = "3-45";

    //==========================
    //Прогрессия доступности уровней
    //==========================
    // Количество уровней в пачке, открывающих доступ к первым k уровням следующей пачки
    // Для k >= LevelsAvailable
    public int LevelsAvailable = 2;

    //==========================
    //Путешествия
    //==========================

    //Сколько видео нужно просмотреть для бесплатного путешествия (1 путешествие)
    public int VideoTreasureCount1 = 10;

    //Сколько видео нужно просмотреть для бесплатного путешествия (2 путешествие)
    public int VideoTreasureCount2 = 50;

    //Сколько видео нужно просмотреть для бесплатного путешествия (3 путешествие)
    public int VideoTreasureCount3 = 100;

    //Сколько очков нужно набрать, чтобы получить бесплатную частицу в путешествии "На дне Тихого Дуба"
    public int CircleTreasureScores = 100;

    // Id путешествия, из которого игрок начинает "несчастливую" гонку в новогоднем режиме
    public string CircleLaunchTreasureId = "tr6";

    /// <summary>
    /// Сдвиг подсказок для альтернативной ветки сборки
    /// При расчете кол-ва подсказок для синхронизации
    /// </summary>
    public int SyncDeltaHints = 2;

    //==========================
    //Открытие доступа к мастер-паку за просмотр рекламы
    //==========================
    [Tooltip("观看多少次广告可以解锁大师关卡")]
    public int UnlockMasterPackAdCount = 200;
}
