// Stand-in for the publisher's ad and cross-promotion SDK (namespace GMGSDK). No ad is shown:
// a video answers with the outcome set here (a watched video unless a test sets another), the
// banner calls keep the banner's state, promotions are the entries set for a slot (none unless
// set), and what the game reports is kept.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GMGSDK
{
    public class GMGSDK
    {
        public static bool videoWatched = true;
        public static PushType videoPushType = PushType.Ad_Close;
        public static AdPlayResultCode videoResultCode = AdPlayResultCode.NO_AD;
        public static int videoCountdown;

        public static bool bannerAvailable = true;
        public static bool bannerShowing;
        public static int bannerRequests;
        public static int bannerResumes;

        public static readonly Dictionary<int, List<GameShowData>> promotions = new Dictionary<int, List<GameShowData>>();
        public static readonly List<string> promotionLog = new List<string>();
        public static bool isVIP;

        public static void ShowAdAndVideo(int pos, Action<bool, PushType, AdPlayResultCode, int> callback)
        {
            Debug.Log("ads: video at " + pos + (videoWatched ? " watched" : " closed, " + videoResultCode));
            callback(videoWatched, videoPushType, videoResultCode, videoCountdown);
        }

        public static bool HasBannerShow()
        {
            return bannerShowing;
        }

        public static void ShowBanner(int pos, Action<bool> callback)
        {
            bannerRequests++;
            bannerShowing = bannerAvailable;
            callback(bannerShowing);
        }

        public static void ResumeBanner()
        {
            bannerResumes++;
            bannerShowing = true;
        }

        public static void HideBanner()
        {
            bannerShowing = false;
        }

        public static void GetGamePromotionData(bool refresh, int pos, Action<List<GameShowData>> callback)
        {
            callback(promotions.TryGetValue(pos, out List<GameShowData> list) ? list : new List<GameShowData>());
        }

        public static void SendGamePromotionLog(int pos, int id)
        {
            promotionLog.Add(pos + ":" + id);
        }

        public static void SetIsVIP(bool vip)
        {
            isVIP = vip;
        }
    }

    public class GameShowData
    {
        public int id;
        public string icon;
        public string banner;
        public string img;
        public string title;
        public Action<int> clickEvt;
    }
}

public enum PushType
{
    Ad_Close
}

public enum AdPlayResultCode
{
    IN_COUNTDOWN,
    REACH_DAY_LIMIT,
    NO_AD
}
