/*
 * Wraps rewarded video and banner ads from GMGSDK. The static PlayVideo grants the reward and
 * reports success at once in the editor, and does nothing on iOS. Elsewhere it plays the ad, and
 * in the SDK callback it either grants the item, shows a toast and reports success, or on a close
 * reports failure and explains why. ShowBanner restarts a coroutine that polls the SDK up to three
 * times, three seconds apart, until a banner is showing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class GPVideoManager : MonoBehaviour
{
    private static GPVideoManager _instance;
    public static GPVideoManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GPVideoManager();
            }
            return _instance;
        }
    }
    /// <summary>
    /// Set from the HasBannerShow poll and from the banner result callback; it is read only inside
    /// the polling coroutine.
    /// </summary>
    private bool is_BannerShow = false;
    void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// 播放广告
    /// </summary>
    /// <param name="_pos">广告位置</param>
    /// <param name="itemId">奖励道具id</param>
    /// <param name="itemCount">道具数量</param>
    /// <param name="callBack">看完广告后的回调</param>
    public static void PlayVideo(int _pos, int itemId, int itemCount, CallBack_Void_B callBack)
    {
        // Editor shortcut with no SDK call: the item is added whenever itemId is positive and the
        // callback gets true, so reward flows can be tested without ads.
        if (Application.isEditor)
        {
            if (itemId > 0)
            {
                ItemManager.instance.AddItem(itemId, itemCount);
            }
            if (callBack != null)
                callBack(true);
            return;
        }

        // On iOS no ad plays and the callback is never invoked, so callers must not wait on it.
        if (DataController.IsIos)
        {
            return;
        }
        GMGSDK.GMGSDK.ShowAdAndVideo(_pos, (result, type, code, time) =>
        {
            if (result)
            {
                // Both id and count must be nonzero and ItemManager must know the item before
                // anything is granted or shown; the callback reports success either way.
                if (itemId != 0 && itemCount != 0)
                {
                    Item _item = ItemManager.instance.GetItem(itemId);
                    if (_item != null)
                    {
                        ItemManager.instance.AddItem(itemId, itemCount);
                        UIManager.instance.showAlertTip(ULanguageManager.GetString("Congratulations") + _item.name + "x" + itemCount);
                    }

                }
                if (callBack != null)
                {
                    callBack(true);
                }
            }
            else
            {
                //关闭广告
                if (type == PushType.Ad_Close)
                {
                    // Only an Ad_Close event reaches the callback with false, and it runs before
                    // any message is shown; other failed events leave the callback uncalled.
                    if (callBack != null)
                        callBack(false);

                    switch (code)
                    {
                        case AdPlayResultCode.IN_COUNTDOWN:
                            // The cooldown time above 60 is split with / and %, e.g. 150 gives 2
                            // and 30 shown as minutes and seconds; when the minute count itself
                            // exceeds 60 the hours message is used, and 60 or less is shown as
                            // plain seconds.
                            if (time > 0)
                            {
                                int min = 0;
                                int hour = 0;
                                int sec = 0;
                                if (time > 60)
                                {
                                    min = time / 60;
                                    sec = time % 60;
                                    if (min > 60)
                                    {
                                        hour = min / 60;
                                        sec = min % 60;
                                        UIManager.instance.showAlertTip(ULanguageManager.GetString("Ad is CD") + hour + ULanguageManager.GetString("hours") + sec + ULanguageManager.GetString("minutes"));
                                    }
                                    else
                                    {
                                        UIManager.instance.showAlertTip(ULanguageManager.GetString("Ad is CD") + min + ULanguageManager.GetString("minutes") + sec + ULanguageManager.GetString("seconds"));
                                    }
                                }
                                else
                                {
                                    UIManager.instance.showAlertTip(ULanguageManager.GetString("Ad is CD") + time + ULanguageManager.GetString("seconds"));
                                }
                            }
                            else
                            {
                                // A countdown of zero or less shows the waiting message instead of
                                // a time.
                                UIManager.instance.showAlertTip(ULanguageManager.GetString("Ad is on the way"));
                            }
                            break;
                        case AdPlayResultCode.REACH_DAY_LIMIT:
                            UIManager.instance.showAlertTip(ULanguageManager.GetString("Come again tomorrow!"));
                            break;
                        case AdPlayResultCode.NO_AD:
                            UIManager.instance.showAlertTip(ULanguageManager.GetString("The AD is not loaded"));
                            break;
                        default:
                            // Unknown codes show the same text as NO_AD but are also logged as
                            // errors together with the code.
                            UIManager.instance.showAlertTip(ULanguageManager.GetString("The AD is not loaded"));
                            Debug.LogError("广告未正常播放： " + code);
                            break;
                    }
                }

            }
        });
    }

    /// <summary>
    /// 调用广告条代码
    /// </summary>
    /// <returns></returns>
    IEnumerator ShowBannerTest()
    {
        // One result callback is built lazily and reused across the retries of this run.
        System.Action<bool> mCallBack = null;
        // At most three attempts; the loop ends early once the SDK reports a banner, resuming it
        // instead of requesting a new one.
        for (int i = 3; i > 0; i--)
        {
            is_BannerShow = GMGSDK.GMGSDK.HasBannerShow();
            DortanorLog.Log("HasBanner :" + is_BannerShow);

            if (!is_BannerShow)
            {
                if (mCallBack == null)
                {
                    mCallBack = (result) =>
                    {
                        DortanorLog.Log("Banner Result :" + result);

                        if (result)
                        {
                            DortanorLog.Log("ShowBannerAD success");
                            is_BannerShow = true;
                        }
                        else
                        {
                            DortanorLog.Log("ShowBannerAD fail");
                            is_BannerShow = false;
                        }
                    };
                }

                // The result arrives through mCallBack; the next iteration polls HasBannerShow
                // again after the three-second wait.
                GMGSDK.GMGSDK.ShowBanner((int)BannerADPosition.游戏界面, mCallBack);
            }
            else
            {
                GMGSDK.GMGSDK.ResumeBanner();
                break;
            }


            yield return new WaitForSeconds(3f);
        }

    }
    public void ShowBanner()
    {
        // Stopping by name first makes repeated calls restart the three-try cycle instead of
        // running two pollers; the string form lets StopCoroutine match the coroutine started by
        // name.
        StopCoroutine("ShowBannerTest");
        StartCoroutine("ShowBannerTest");
    }
    public void HideBanner()
    {
        GMGSDK.GMGSDK.HideBanner();
    }
}
