using UnityEngine;
using System.Runtime.InteropServices;
using System.Text;
using System;
using System.Collections.Generic;

public class Jallaren : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the most recently awakened instance wins.
    /// </summary>
    public static Jallaren Instance;
    public string gameId = "";
    public string umengKey = "";

    [Tooltip("多个ID以','做间隔")]
    public string videosAppidStr = "";
    [Tooltip("多个placement以','做间隔")]
    public string videosPlacementStr = "";
    public string umengAndroidChannel = "";
    public string appstoreId = "";

    [DllImport("__Internal")]
    static extern void initVideos(string appidStr, string rewardIdStr);

    [DllImport("__Internal")]
    static extern void loadVideos();

    [DllImport("__Internal")]
    static extern bool isReadyVideo();

    [DllImport("__Internal")]
    static extern void playVideos();

    [DllImport("__Internal")]
    static extern void initUmeng(string appkey);

    [DllImport("__Internal")]
    static extern void init56aSdk(string gameId, string appstoreId);

    [DllImport("__Internal")]
    static extern void send56aEvent(string msg1, string msg2);

    Action videoCompleteCallback;
    Action videoSkipCallback;

    private AndroidJavaObject currentActivity;

    void Awake()
    {
        Instance = this;

        // On Android the split lists are paired by index, so the placement list needs at least as
        // many entries as the appid list. An empty field splits into one empty entry.
        String[] appidArray = videosAppidStr.Split(',');
        String[] rewardIdArray = videosPlacementStr.Split(',');

        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            currentActivity = jc.GetStatic<AndroidJavaObject> ("currentActivity");
            currentActivity.Call("MJ_initUmeng", umengKey, umengAndroidChannel);
            // For example, "a,b" with "x,y" calls MJ_InitAd("a","x",0) and then
            // MJ_InitAd("b","y",1).
            for (int i = 0; i < appidArray.Length; i++)
            {
                String appidstr = appidArray[i];
                String rewardidstr = rewardIdArray[i];
                currentActivity.Call("MJ_InitAd", appidstr, rewardidstr, i);
            }

            currentActivity.Call("MJ_init56a", gameId, "");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            initUmeng(umengKey);
            // iOS receives the raw comma-separated strings and does its own splitting.
            initVideos(videosAppidStr, videosPlacementStr);
            init56aSdk (gameId, appstoreId);
        }
    }

    public void Send56aEvent(string eveId, params KeyValuePair<string, string>[] paramValuePair)
    {
        StringBuilder stringBuilder = new StringBuilder();
        // Each pair becomes "&key=value" with no escaping, so ("rewardid","1") gives
        // "&rewardid=1", and no pairs give an empty string.
        foreach (var item in paramValuePair)
        {
            stringBuilder.Append("&" + item.Key + "=" + item.Value);
        }

        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
                send56aEvent(eveId, stringBuilder.ToString());
                break;

            case RuntimePlatform.Android:
                currentActivity.Call("MJ_send56aEvent", eveId, stringBuilder.ToString());
                break;

            default:
                Debug.Log(string.Format("发送56aEvent!Id:{0},param:{1}", eveId, stringBuilder));
                break;
        }

    }

    public bool IsVideoReady()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return currentActivity.Call<bool>("MJ_IsReady");
        }

        // Any platform other than Android and iOS always reports a video as ready.
        return Application.platform != RuntimePlatform.IPhonePlayer || isReadyVideo();
    }

    public void PlayVideos(Action complete, Action skip)
    {
        // These fields are overwritten on each call and never cleared, so only the latest
        // request's callbacks run.
        this.videoCompleteCallback = complete;
        this.videoSkipCallback = skip;
		
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaRunnable onComplete = delegate {
                VideoCompleteCallback("");
            };
            AndroidJavaRunnable onCancel = delegate {
                VideoSkipCallback("");
            };
            currentActivity.Call("MJ_ShowAdRewardVideo", onComplete, onCancel);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            playVideos();
        }
        else
        {
            // In the editor the completion runs synchronously, so "rewardsuccess" is sent before
            // the "reward" event below.
            Debug.LogWarning("播放广告完成,执行完成回调!");
            VideoCompleteCallback("");
        }
        Send56aEvent("reward",new KeyValuePair<string, string>("rewardid","1"));
    }

    public void VideoCompleteCallback(string msg)
    {
        videoCompleteCallback?.Invoke();
        Singleton<PlayerProgressManager>.inst.IncreasePlayVideosCount();
        Send56aEvent("rewardsuccess", new KeyValuePair<string, string>("rewardid", "1"));
        // Preloads the next video after each finished play so it can be shown again.
        LoadVideos();
    }

    public void VideoSkipCallback(string msg)
    {
        videoSkipCallback?.Invoke();
        // A skipped video also triggers a reload but does not count as played.
        LoadVideos();
    }

    public void LoadVideos()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            loadVideos();
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            currentActivity.Call("MJ_LoadAdRewardVideo");
        }
    }
}
