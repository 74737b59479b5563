/*
 * Fetches a JSON server config once at Start and exposes it as Config, which holds built-in
 * defaults until then. The coroutine queries the configured address, falls back to the last text
 * saved in PlayerPrefs when the request fails, deserializes with JsonFx, saves text that parsed,
 * and then runs every queued load listener. Callers that subscribe after loading are called at
 * once, and lookup helpers map in-app items to positions in the HintPacks and SaveValues arrays.
 */
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;


// Класс, отвечающий за получение server_config.
public class ServerConfig : Singleton<ServerConfig>
{

    /// <summary>
    /// Plain data object filled by JsonReader from the config JSON; the constructor's values are
    /// the defaults used when nothing is loaded or parsing fails.
    /// </summary>
    public class ServerConfigDO
    {
        /// <summary>
        /// Level titles in the same form as 1-10, for which IsLevelWithFS reports true.
        /// </summary>
        public List<string> AdsFullscreenLevels;

        public bool RecomendationEnabled;

        public string RecomendationImage;

        public string RecomendationLink;

        public string RecomendationId;

        public List<ServerConfigDescrDO> RecomendationDesc;

        public int RateLevels;

        /// <summary>
        /// Six entries read by GetHintsCount: positions 0 to 3 for hint packs 1 to 4, and 4 and 5
        /// for offer packs 1 and 2.
        /// </summary>
        public int[] HintPacks;

        /// <summary>
        /// Seven entries read by GetSaveValue, starting with hint pack 2; hint pack 1 has no entry.
        /// </summary>
        public int[] SaveValues;

        public int NotificationsDelay;

        public int VideoDelay;

        public int FirstOfferDelay;

        public int RecomendationDelay;

        public int MasterFreeLevels;

        public string SecondOfferLevel;

        public ServerConfigDO() 
        {
            AdsFullscreenLevels = new List<string>()
            {
                    "1-10",
                    "1-15",
                    "1-19",
                    "1-23",
                    "1-26",
                    "1-29",
                    "1-32",
                    "1-35",
                    "1-38",
                    "1-41",
                    "1-44",
                    "1-47",
                    "1-50",
                    "1-53",
                    "1-56",
                    "1-59",
                    "1-62",
                    "1-65",
                    "1-68",
                    "1-71",
                    "1-74",
                    "1-77",
                    "1-80",
                    "1-83",
                    "1-86",
                    "1-89",
                    "1-92",
                    "1-95",
                    "1-98",
                    "1-101",
                    "1-104",
                    "1-107",
                    "1-110",
                    "1-113",
                    "1-116",
                    "1-119",
                    "1-122",
                    "1-125",
                    "1-128",
                    "1-131",
                    "1-134",
                    "1-137",
                    "1-140",
                    "1-143",
                    "1-146",
                    "1-149",
                    "2-5",
                    "2-8",
                    "2-11",
                    "2-14",
                    "2-17",
                    "2-20",
                    "2-23",
                    "2-26",
                    "2-29",
                    "2-32",
                    "2-35",
                    "2-38",
                    "2-41",
                    "2-44",
                    "2-47",
                    "2-50",
                    "2-53",
                    "2-56",
                    "2-59",
                    "2-62",
                    "2-65",
                    "2-68",
                    "2-71",
                    "2-74",
                    "2-77",
                    "2-80",
                    "2-83",
                    "2-86",
                    "2-89",
                    "2-92",
                    "2-95",
                    "2-98",
                    "2-101",
                    "2-104",
                    "2-107",
                    "2-110",
                    "2-113",
                    "2-116",
                    "2-119",
                    "2-122",
                    "2-125",
                    "2-128",
                    "2-131",
                    "2-134",
                    "2-137",
                    "2-140",
                    "2-143",
                    "2-146",
                    "2-149",
                    "3-2",
                    "3-4",
                    "3-6",
                    "3-8",
                    "3-10",
                    "3-12",
                    "3-14",
                    "3-16",
                    "3-18",
                    "3-20",
                    "3-22",
                    "3-24",
                    "3-26",
                    "3-28",
                    "3-32",
                    "3-34",
                    "3-36",
                    "3-38",
                    "3-40",
                    "3-42",
                    "3-44",
                    "3-46",
                    "3-48",
                    "3-50",
                    "3-52",
                    "3-54",
                    "3-56",
                    "3-58",
                    "3-62",
                    "3-64",
                    "3-66",
                    "3-68",
                    "3-70",
                    "3-72",
                    "3-74"
            };

            RateLevels = 19;

            // With these defaults HintsPack3v140 gives 60 hints and OfferPack2v140 gives 12.
            HintPacks = new int[] { 1, 10, 60, 180, 7, 12 };

            // With these defaults OfferPack3v140 reads position 5, giving 30.
            SaveValues = new int[] { 15, 25, 50, 40, 30, 30, 40 };

            NotificationsDelay = 172800;

            VideoDelay = 21600;

            FirstOfferDelay = 43200;

            RecomendationDelay = 86400;

            MasterFreeLevels = 200;


            SecondOfferLevel = "1-62";
        }
    }

    public class ServerConfigDescrDO
    {
        public string loc;

        public string text;
    }


    public Sprite recommendSprite;

    public ServerConfigDO Config
    {
        get { return _config; }
        private set { _config = value; }
    }

    /// <summary>
    /// Starts as the defaults, so Config is usable before the fetch completes.
    /// </summary>
    private ServerConfigDO _config = new ServerConfigDO();

    /// <summary>
    /// False until OnConfigUpdated runs; decides whether SubscribeForLoadData queues a listener or
    /// calls it at once.
    /// </summary>
    private bool ConfigUpdated { get; set; }


    /// <summary>
    /// Вызывается перед первым кадром.
    /// </summary>
    private void Start()
    {
        ConfigUpdated = false;
        // The request runs across frames; listeners wait in initListeners until it ends.
        StartCoroutine(UpdateConfigFromServer());
    }

    /// <summary>
    /// Обновление данных из server_config для плеера.
    /// </summary>
    private System.Collections.IEnumerator UpdateConfigFromServer()
    {
        // Создаем GET-запрос.
        var www = new WWW(BuildConfigurator.Instance.Common.ServerConfigUrl + "?p=" + System.DateTime.Now.Ticks, null, this.GetHeaders());
        // Waits until the request finishes; the URL gets ?p= plus the current tick count, so each
        // request has a different address.
        yield return www;

        string resultStr = string.Empty;
        // Выполняем GET-запрос на получения конфига.
        if (string.IsNullOrEmpty(www.error))
        {
            // Fresh text replaces the saved copy only if it parses below.
            resultStr = www.text;
        }
        else
        {
            // Если запрос не возможно выполнить - пытаеся получить дефолтный конфиг.
            if (PlayerPrefs.HasKey("server_config"))
            {
                resultStr = PlayerPrefs.GetString("server_config");
            }
        }
        // Пытаемся сдериализовать конфиг из массива.
        try
        {
            // On an exception Config keeps its previous value and nothing is saved; text that
            // parses, including a cached copy, is written back to PlayerPrefs.
            Config = JsonReader.Deserialize<ServerConfigDO>(resultStr);
            PlayerPrefs.SetString("server_config", resultStr);
        }
        catch (System.Exception)
        {
        }


        // Covers Deserialize returning null, so listeners always see a config object.
        if (Config == null)
        {
            Config = new ServerConfigDO();
        }
        // Runs the waiting listeners only after Config is final.
        OnConfigUpdated();
    }

    /// <summary>
    /// Вызывается при обновлении данных из конфига
    /// </summary>
    private void OnConfigUpdated()
    {
        ConfigUpdated = true;

        // Iterates a copy, so a listener that unsubscribes during its callback does not break the
        // loop; listeners stay in the list after running.
        foreach (System.Action listener in initListeners.ToArray())
        {
            listener();
        }
    }

    /// <summary>
    /// Подписка на событие - загрузка данных конфига.
    /// </summary>
    /// <param name="listener"></param>
    public void SubscribeForLoadData(System.Action listener)
    {
        if (listener == null)
        {
            return;
        }

        // After loading, the listener runs at once on the caller's path; before that it is queued,
        // and adding the same listener twice queues it twice.
        if (ConfigUpdated)
        {
            listener();
        }
        else
        {
            initListeners.Add(listener);
        }
    }

    /// <summary>
    /// Пользователь перестал быть заинтересован в получении обновлений по этой функции обратного вызова.
    /// </summary>
    /// <param name="listener"></param>
    public void UnsubscribeForLoadData(System.Action listener)
    {
        if (listener == null)
        {
            return;
        }

        // Если мы добавлили обратный вызов - то очистим его из списка подписчиков.
        if (initListeners.Contains(listener))
        {
            // Remove takes out only the first occurrence, so a listener queued twice still runs
            // once.
            initListeners.Remove(listener);
        }
    }

    public bool IsLevelWithFS(string levelTitle)
    {
        // Exact, case-sensitive title match against the configured list.
        return Config.AdsFullscreenLevels.Contains(levelTitle);
    }

    public int GetHintsCount(InAppController.InAppItem item)
    {
        var hintPacks = Config.HintPacks;

        // Items not listed, such as OfferPack3v140, give 0.
        switch (item)
        {
            case InAppController.InAppItem.HintsPack1v140:
                return hintPacks[0];
            case InAppController.InAppItem.HintsPack2v140:
                return hintPacks[1];
            case InAppController.InAppItem.HintsPack3v140:
                return hintPacks[2];
            case InAppController.InAppItem.HintsPack4v140:
                return hintPacks[3];
            case InAppController.InAppItem.OfferPack1v140:
                return hintPacks[4];
            case InAppController.InAppItem.OfferPack2v140:
                return hintPacks[5];
        }
        return 0;
    }

    public int GetSaveValue(InAppController.InAppItem item)
    {
        var saveValues = Config.SaveValues;

        // HintsPack1v140 and unlisted items give 0.
        switch (item)
        {
            case InAppController.InAppItem.HintsPack2v140:
                return saveValues[0];
            case InAppController.InAppItem.HintsPack3v140:
                return saveValues[1];
            case InAppController.InAppItem.HintsPack4v140:
                return saveValues[2];
            case InAppController.InAppItem.OfferPack1v140:
                return saveValues[3];
            case InAppController.InAppItem.OfferPack2v140:
                return saveValues[4];
            case InAppController.InAppItem.OfferPack3v140:
                return saveValues[5];
            case InAppController.InAppItem.OfferPack4v140:
                return saveValues[6];
        }
        return 0;
    }

    private void DebugDefaultConfig()
    {
        // Logs the defaults as JSON, which shows the expected shape of a server config.
        Debug.Log(JsonWriter.Serialize(new ServerConfig.ServerConfigDO()));
    }

    /// <summary>
    /// Список заголовков, который необходимо передать при запросе конфига.
    /// </summary>
    private Dictionary<string, string> GetHeaders()
    {
        // Headers sent with the config request.
        return new Dictionary<string, string>
        {
            { "Accept", "*/*" },
            { "Accept-Encoding", "gzip, deflate" },
            { "User-Agent", "runscope/0.1" },
        };
    }

    /// <summary>
    /// Listeners waiting for the first load; filled by SubscribeForLoadData and run by
    /// OnConfigUpdated.
    /// </summary>
    private List<System.Action> initListeners = new List<System.Action>();
}
