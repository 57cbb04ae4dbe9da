/*
 * Checks parts of the game one at a time in a loaded scene: the ad controller, whose banner,
 * interstitial and video calls are judged by the console output that Output captures; the alert
 * panel's callbacks and fades; the command loop of Program.Main fed from a replaced console input;
 * and camera, layout and audio scripts on objects built inside the test. Values held in static
 * state, such as PlayerPrefs and the console input, are put back in finally blocks for the tests
 * that follow.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The ads, the dialog, the start's commands, and the small scripts on their own objects.
/// </summary>
public class PartTests : SceneTest
{
    [Fact]
    public void AdsShowBannersAndInterstitialsAndVideosPayTokens()
    {
        Load();
        scene.RunUntilWaiting();
        AdControllerScript ads = AdControllerScript.instance;
        // A second request while the banner is already up writes nothing.
        Assert.Contains("banner shown at bottom", Output(() => ads.EnableBannerAds(true)));
        Assert.Equal("", Output(() => ads.EnableBannerAds(true)));
        // Suspending hides the banner and lifting the suspension brings it back.
        Assert.Contains("banner hidden", Output(() => ads.SuspendAllAdvertising(true)));
        Assert.Contains("banner shown", Output(() => ads.SuspendAllAdvertising(false)));
        Assert.Contains("banner hidden", Output(() => ads.EnableBannerAds(false)));

        // The interstitial reports success and is no longer full screen once the call returns.
        Assert.Contains("interstitial shown", Output(() => Assert.True(ads.DisplayInterstitialAd())));
        Assert.False(ads.IsDisplayingFullscreenAd());

        Assert.True(ads.VideoAdReady());
        // A token video pays 20 tokens and leaves another video ready.
        ads.DisplayVideoAd(AdControllerScript.ERewardType.Tokens);
        Assert.Equal(20, GameControllerScript.instance.tokens);
        Assert.True(ads.VideoAdReady());
    }

    [Fact]
    public void BoughtNoAdsKeepsEveryAdOff()
    {
        // Set before Load so the scene starts with the purchase recorded; PlayerPrefs is a static
        // in-memory store, so finally sets it back to 0 for the other tests.
        PlayerPrefs.SetInt("IAPNoAds", 1);
        try
        {
            Load();
            scene.RunUntilWaiting();
            AdControllerScript ads = AdControllerScript.instance;
            string output = Output(() =>
            {
                ads.EnableBannerAds(true);
                ads.SuspendAllAdvertising(false);
                // The call still reports success even though nothing is shown.
                Assert.True(ads.DisplayInterstitialAd());
            });
            Assert.DoesNotContain("shown", output);
        }
        finally
        {
            PlayerPrefs.SetInt("IAPNoAds", 0);
        }
    }

    [Fact]
    public void AlertPanelRunsEachCallbackOnceAndIgnoresPressesDuringAFade()
    {
        Load();
        scene.RunUntilWaiting();
        AlertPanelScript panel = scene.alertPanel;
        int ticks = 0, crosses = 0;
        // Both callbacks given, so both buttons show.
        panel.Alert("Title", "Text", () => ticks++, () => crosses++);
        Assert.True(panel.crossButton.activeSelf);
        // A press while the panel is still fading in is dropped.
        panel.OnTick();
        Assert.Equal(0, ticks);
        Frames(30);
        // After the fade only the first press counts: the second tick and the cross are ignored
        // while the panel fades out, and 30 frames later it is gone.
        panel.OnTick();
        panel.OnTick();
        panel.OnCross();
        Assert.Equal(1, ticks);
        Assert.Equal(0, crosses);
        Frames(30);
        Assert.False(panel.gameObject.activeSelf);

        // With no tick callback the tick button is hidden and only the cross can close the panel.
        panel.Alert("Title", "Text", null, () => crosses++);
        Assert.False(panel.tickButton.activeSelf);
        Frames(30);
        panel.OnCross();
        Assert.Equal(1, crosses);
    }

    [Fact]
    public void StartSaysWhatItCannotDoAndChangesNothing()
    {
        // Main runs on its own here; the scene it builds is found through GameSceneScript.instance
        // and destroyed afterwards.
        Dispose();
        TextReader keyboard = System.Console.In;
        // Three lines are refused: foo, an aim whose second value is not a number, and cross with
        // no dialog open; the tap after quit is never acted on.
        System.Console.SetIn(new StringReader("foo\naim 0.1 x\ncross\ntap\nquit\ntap\n"));
        string output;
        try
        {
            output = Output(Program.Main);
        }
        finally
        {
            System.Console.SetIn(keyboard);
            Object.Destroy(GameSceneScript.instance.transform.parent.gameObject);
        }
        // Each printed board holds "paddle:", so three parts mean two boards: the first on the
        // title, the second after the tap started play.
        string[] boards = output.Split("paddle:");
        Assert.Equal(3, System.Text.RegularExpressions.Regex.Matches(output, "unknown command").Count);
        Assert.Equal(3, boards.Length);
        Assert.Contains("[title]", boards[1]);
        Assert.DoesNotContain("[title]", boards[2]);
    }

    [Fact]
    public void SmallScriptsDoTheirPartOnTheirOwnObjects()
    {
        Load();
        GameObject target = new GameObject("Target");
        target.transform.SetParent(scene.root.transform);
        CameraScript.instance.objectToTrack = target;
        GameObject buttons = new GameObject("Buttons");
        buttons.transform.SetParent(scene.root.transform);
        GameObject[] children = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            children[i] = new GameObject("Button");
            children[i].transform.SetParent(buttons.transform);
            // Three buttons spaced 2 apart, at x = -2, 0 and 2.
            children[i].transform.localPosition = new Vector3(2 * i - 2, 0, 0);
        }
        buttons.AddComponent<AutoLayoutScript>().spaceMultiplier = 0.5f;
        AnimatorAudioController animatorAudio = target.AddComponent<AnimatorAudioController>();
        Frames(1);

        // A hidden button widens the gaps, keeping the row centred.
        children[1].SetActive(false);
        // Target raised to height 5 and moved off the middle, to see which axes the camera
        // follows.
        target.transform.position = new Vector3(3, 5, 2);
        Frames(30);
        Assert.Equal(-1.25f, children[0].transform.localPosition.x, 3);
        Assert.Equal(1.25f, children[2].transform.localPosition.x, 3);

        // The camera follows the target's height only.
        Vector3 camera = CameraScript.instance.transform.position;
        Assert.InRange(camera.y, 21, 25);
        Assert.Equal(0, camera.x, 3);
        Assert.Equal(0, camera.z, 3);

        AudioClip clip = new AudioClip { name = "clip" };
        // The clip plays through the sound controller's source at volume 1, and a null clip writes
        // nothing.
        Assert.Contains("sound: clip at 1", Output(() => animatorAudio.PlaySound(clip)));
        Assert.Equal("", Output(() => animatorAudio.PlaySound(null)));

        // Sound off turns the sound source off.
        SFXControllerScript.instance.soundOn = false;
        Frames(1);
        Assert.False(SFXControllerScript.instance.GetComponent<AudioSource>().enabled);
        // With its source disabled, PlayOneShot writes nothing.
        Assert.Equal("", Output(() => animatorAudio.PlaySound(clip)));
        SFXControllerScript.instance.soundOn = true;
        // Sound back on, and one frame later the source is enabled again.
        Frames(1);
        Assert.True(SFXControllerScript.instance.GetComponent<AudioSource>().enabled);
    }
}
