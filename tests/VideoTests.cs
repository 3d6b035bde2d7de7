/*
 * Exercises GPVideoManager's rewarded videos and banner retries against flags on GMGSDK.GMGSDK,
 * aliased as Ads. PlayVideo clears result and passes a callback that stores the outcome, so a null
 * left afterwards would mean no answer came. Video tests set videoWatched, the result code and the
 * countdown first, then read granted items from PlayerUtils and the tip text; banner tests count
 * requests and resumes while scene.Wait moves time on.
 */
using UnityEngine;
using Xunit;
using Ads = GMGSDK.GMGSDK;

public class VideoTests : Play
{
    bool? result;

    void PlayVideo(int id, int count) { result = null; GPVideoManager.PlayVideo(1, id, count, r => result = r); }

    [Fact]
    public void WatchedVideoGrantsAKnownItemWithATipAndReportsSuccess()
    {
        Start();
        ItemManager.instance = new ItemManager();
        ItemManager.instance.items.Add(new Item { id = 7, name = "Gem" });

        PlayVideo(7, 2);

        Assert.True(result);
        // The count passed to PlayVideo is stored under ITEM_ followed by the id.
        Assert.Equal(2, PlayerUtils.GetInt("ITEM_7"));
        Assert.Equal("Congratulations! Reward:Gemx2", scene.ui.textTip.text);
    }

    [Fact]
    public void EditorGrantsAtOnceAndAnUnknownItemStillReportsSuccess()
    {
        Start();
        ItemManager.instance = new ItemManager();
        // In the editor the reward is granted even though videoWatched is false.
        Application.isEditor = true;
        Ads.videoWatched = false;
        PlayVideo(5, 3);
        Assert.True(result);
        Assert.Equal(3, PlayerUtils.GetInt("ITEM_5"));

        Application.isEditor = false;
        Ads.videoWatched = true;
        // An id that ItemManager doesn't know grants nothing and shows no tip, yet still reports
        // success.
        PlayVideo(8, 3);
        Assert.True(result);
        Assert.Equal(0, PlayerUtils.GetInt("ITEM_8"));
        Assert.False(scene.ui.textTip.gameObject.activeSelf);
    }

    [Fact]
    public void ClosedVideoReportsFailureWithTheTipForItsCode()
    {
        Start();
        Ads.videoWatched = false;
        // The countdown tips read 3659 seconds as 60min59s and 3660 as 1h1min; a countdown of 0
        // and the unknown code 9 both fall to generic tips.
        var cd = AdPlayResultCode.IN_COUNTDOWN;
        // The last case leaves the stand-in's default answer (NO_AD, no time) for other tests.
        foreach (var (code, time, tip) in new[] {
            (cd, 60, "Next ad in:60s"), (cd, 3659, "Next ad in:60min59s"), (cd, 3660, "Next ad in:1h1min"),
            (cd, 0, "The ad is on the way"),
            (AdPlayResultCode.REACH_DAY_LIMIT, 0, "No more ads today, come again tomorrow!"),
            ((AdPlayResultCode)9, 0, "The ad is not loaded yet"),
            (AdPlayResultCode.NO_AD, 0, "The ad is not loaded yet") })
        {
            // Clearing the tip first makes sure each check sees only this case's tip.
            scene.ui.textTip.text = "";
            Ads.videoResultCode = code;
            Ads.videoCountdown = time;
            PlayVideo(0, 0);
            Assert.False(result);
            Assert.Equal(tip, scene.ui.textTip.text);
        }
    }

    [Fact]
    public void StartingARunShowsTheBannerAndTheMenuHidesIt()
    {
        Ads.bannerAvailable = false;
        Start();
        scene.Wait(7); // the tries of GameUI's first showing at start run out
        Ads.bannerAvailable = true;

        scene.Down();
        Assert.True(Ads.bannerShowing);
        // Four requests: the three tries at start ran out, and the press starts a new run whose
        // first try succeeds.
        Assert.Equal(4, Ads.bannerRequests);

        MainUI.Show();
        Assert.False(Ads.bannerShowing);
    }

    [Fact]
    public void TriesStopOnceABannerShowsAndAShowingOneIsResumedAtOnce()
    {
        Start(); // the first try shows the banner
        scene.Wait(10);
        // The first try at Start succeeds, so nothing follows in ten seconds; pressing later
        // resumes the showing banner without a new request.
        Assert.Equal((1, 1), (Ads.bannerRequests, Ads.bannerResumes));

        scene.Down();
        Assert.Equal((1, 2), (Ads.bannerRequests, Ads.bannerResumes));
    }

    [Fact]
    public void ThreeTriesThreeSecondsApartAndASecondCallRestartsThem()
    {
        Ads.bannerAvailable = false;
        Start();
        scene.Wait(1);
        GPVideoManager.instance.ShowBanner(); // the start's run would try again at 3 and 6
        // Checks fall at 1, 3.5, 6, 8.5 and 11 seconds; had the start's tries at 3 and 6 kept
        // running, the second check would already read 3.
        foreach (int n in new[] { 2, 2, 3, 4, 4 })
        {
            Assert.Equal(n, Ads.bannerRequests); // tries at 1, 4 and 7 seconds
            scene.Wait(2.5f);
        }
        // No try succeeds here, so nothing is ever resumed.
        Assert.Equal(0, Ads.bannerResumes);
    }
}
