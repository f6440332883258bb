/*
 * Drives the app through Game as the command-line start does, then checks the texts, angles,
 * Globals and stub records that follow. A fresh Game is built per test, but Holding's statics,
 * Globals, Settings, PlayerPrefs' path, the store's approval flag and Application.platform all
 * outlast it. So tests set the ones they rely on and reset some afterwards. The store tests use
 * StartApp, after pointing PlayerPrefs at a fresh temp file.
 */
using System;
using System.IO;
using System.Reflection;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

// The app's jobs, through the scripts as the start joins them.
public class JobTests
{
    static string Text(GameObject o)
    {
        return o.GetComponent<TextMesh>().text;
    }

    static string Output(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        // The console is restored in finally, so a throwing action doesn't leave later output
        // captured; the stub's Debug.Log writes there too.
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    static void AssertAt(GameObject figure, float angle)
    {
        // Compared through DiffCompass, so 359.95 and 0 count as 0.05° apart; within 0.1° passes.
        Assert.InRange(Mathf.Abs(Helper.DiffCompass(figure.transform.localEulerAngles.z, angle)), 0, 0.1f);
    }

    // A new start of the app: the store is set up again, the saved choices stay.
    static Game StartApp()
    {
        UnityPurchasing.paymentApproved = false;
        foreach (string name in new[] { "m_StoreController", "m_StoreExtensionProvider" })
        {
            // GetField gives null for a name that doesn't exist, so a renamed field makes this
            // line throw.
            typeof(GoogleIAP).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
        return new Game();
    }

    [Fact]
    public void NewHoldingShowsItsEntryAndHeadings()
    {
        Holding holding = new Game().holding;

        Assert.Contains(Text(holding.EntryText), new[] { "Parallel Entry", "Offset Entry", "Direct Entry", "Special Direct Entry" });
        // For example, inbound 350 with correction 15 gives (350 + 15 + 360) % 360 = 5, shown as
        // 15° / 005°; the + 360 keeps a negative sum in range.
        Assert.Equal(Holding.inboundWCA + "° / " + ((Holding.inboundCRS + Holding.inboundWCA + 360) % 360).ToString("000°"), Text(holding.InboundWCAText));
        Assert.Equal(Holding.outboundWCA + "° / " + ((Holding.outboundCRS + Holding.outboundWCA + 360) % 360).ToString("000°"), Text(holding.OutboundWCAText));
        Assert.Matches(@"^60 [+-] \d+ sec$", Text(holding.OutboundTimingText));
        Assert.Single(new[] { holding.VORDMESymbol, holding.VORSymbol, holding.NDBSymbol }, symbol => symbol.activeSelf);
        Assert.NotEqual(holding.HoldingRotRight.activeSelf, holding.HoldingRotLeft.activeSelf);
    }

    // Inbound course 360; the aircraft's radial decides the sector.
    [Theory]
    [InlineData(Holding.direction.right, 60, false, "Parallel Entry")]
    [InlineData(Holding.direction.right, 330, false, "Offset Entry")]
    [InlineData(Holding.direction.right, 270, true, "Special Direct Entry")]
    [InlineData(Holding.direction.right, 270, false, "Direct Entry")]
    [InlineData(Holding.direction.right, 180, false, "Direct Entry")]
    [InlineData(Holding.direction.left, 300, false, "Parallel Entry")]
    [InlineData(Holding.direction.left, 30, false, "Offset Entry")]
    [InlineData(Holding.direction.left, 90, true, "Special Direct Entry")]
    [InlineData(Holding.direction.left, 90, false, "Direct Entry")]
    [InlineData(Holding.direction.left, 180, false, "Direct Entry")]
    public void EntryFollowsTheSectorOfTheRadial(Holding.direction turn, int radial, bool includeSDE, string entry)
    {
        Game game = new Game();
        Holding.turnDir = turn;
        // Set before the actions because each one recalculates, and reset before the assertion so
        // a failure doesn't leave it on for later tests.
        Settings.holding_includeSDE = includeSDE;
        game.Do("course 270");
        // Since radial r reads back as 360 - r, passing 360 - r makes aircraftRadial r: 60 becomes
        // 300, which reads back as 60.
        game.Do("radial " + (360 - radial) % 360);
        Settings.holding_includeSDE = false;

        Assert.Equal(entry, Text(game.holding.EntryText));
    }

    [Fact]
    public void EntryCorrectionIsTwiceAndOutboundThriceTheInboundOne()
    {
        Game game = new Game();
        Holding.turnDir = Holding.direction.right;
        game.Do("course 270");
        game.Do("radial 300");
        game.Do("wind 90 20");

        // Course 270 gives inbound 360 and outbound 180. 360 + 7 wraps to 007, 180 - 14 = 166 and
        // 180 - 21 = 159.
        Assert.Equal("7° / 007°", Text(game.holding.InboundWCAText));
        Assert.Equal("-14° / 166°", Text(game.holding.EntryWCAText));
        Assert.Equal("-21° / 159°", Text(game.holding.OutboundWCAText));

        // Radial 180 with a right turn is a direct entry, which shows no entry correction.
        game.Do("radial 180");
        Assert.Equal("-", Text(game.holding.EntryWCAText));
    }

    // Outbound course 180, wind 20 kt.
    [Theory]
    [InlineData(150, "60 + 30 sec")]
    [InlineData(120, "60 + 20 sec")]
    [InlineData(60, "60 + 0 sec")]
    [InlineData(30, "60 - 20 sec")]
    public void OutboundTimingFollowsTheWindAngle(int windDegrees, string timing)
    {
        Game game = new Game();
        game.Do("course 270");
        game.Do("wind " + windDegrees + " 20");

        Assert.Equal(timing, Text(game.holding.OutboundTimingText));
    }

    [Fact]
    public void CoursesAndRadialAreReadBackFromTheTurnedFigures()
    {
        Game game = new Game();
        game.Do("course 30");
        // 270 - 30 = 240, and outbound is the opposite course; course 90 below shows north as 360,
        // not 0.
        Assert.Equal(240, Holding.inboundCRS);
        Assert.Equal(60, Holding.outboundCRS);

        game.Do("course 90");
        Assert.Equal(180, Holding.inboundCRS);
        Assert.Equal(360, Holding.outboundCRS);

        game.Do("radial 30");
        Assert.Equal(330, Holding.aircraftRadial);
    }

    [Fact]
    public void FiguresTurnIntoPlaceAndStopOnHoldingSelectionOnly()
    {
        Game game = new Game();
        game.Do("frames 300");

        AssertAt(game.holding.AircraftRot, 360 - Holding.aircraftRadial);
        // For inbound 360 this is (-360 - 90 + 720) % 360 = 270, the angle that course 270 turns
        // the figure to.
        AssertAt(game.holding.HoldingRotRight, (-Holding.inboundCRS - 90 + 720) % 360);
        AssertAt(game.holding.WindArrow, (540 - Holding.windDegrees) % 360);
        AssertAt(game.holding.CompassRot, Holding.aircraftRadial + 180);

        float angle = game.holding.AircraftRot.transform.localEulerAngles.z;
        // Changed directly, without Recalculate, so the figure stays where it is through the next
        // 10 frames.
        Holding.aircraftRadial += 90;
        game.Do("frames 10");
        Assert.Equal(angle, game.holding.AircraftRot.transform.localEulerAngles.z);

        game.Do("new");
        // Renamed by hand; the stub's LoadScene only renames, so Holding still updates, and even a
        // new holding leaves the figure unmoved.
        SceneManager.LoadScene("Flight");
        game.Do("frames 10");
        Assert.Equal(angle, game.holding.AircraftRot.transform.localEulerAngles.z);
    }

    [Fact]
    public void FlySetsTheFlightsStartValues()
    {
        Game game = new Game();
        game.Do("course 270");
        game.Do("radial 270");
        // Flight statics get non-default values first, so the assertions show fly clearing them.
        Globals.ActNAVs.Add(new GameObject("VOR"));
        Globals.ActNAV1 = new GameObject("VOR");
        Pause.positionIsFixed = true;
        game.Do("fly");

        Assert.Equal("holding", Globals.gameMode);
        // 5556 m is 3 NM × 1852, and 1219.2 m is 4000 ft × 0.3048, the selected altitude.
        Assert.Equal(5556, Globals.InitPosition.x, 1);
        Assert.Equal(1219.2, Globals.InitPosition.y, 1);
        Assert.Equal(0, Globals.InitPosition.z, 1);
        Assert.Equal(80, Globals.InitVelocity.z);
        Assert.Equal(270, Globals.InitRotation.y);
        Assert.Equal(270, Globals.selHeading);
        Assert.Equal(360, Globals.selCourse);
        Assert.Equal(4000, Globals.selAltitude);
        Assert.True(Globals.autoPilotEnabled);
        Assert.False(Pause.positionIsFixed);
        Assert.Empty(Globals.ActNAVs);
        Assert.Null(Globals.ActNAV1);
    }

    [Fact]
    public void KnobTurnsTheHeadingFinerNearTheAircraftsHeadingAndWraps()
    {
        Game game = new Game();
        game.Do("radial 190");
        game.Do("fly");
        // heading 350, sensitivity 0.5: 3° and 6° within 5° of the aircraft's heading, then 20°
        game.Do("knob 20 40 40");

        // 350 + 3 + 6 + 20 = 379, which wraps to 19; the knob face turns the other way, to 360 -
        // 29 = 331.
        Assert.Equal(19, Globals.selHeading);
        Assert.Equal(331, game.knob.RotButton.transform.localEulerAngles.z, 3);
        Assert.False(Globals.bottomDrawer_ignoreTouch);

        // finger 1 on the knob while finger 0 rests elsewhere; finger 0 lifts, so finger 1 is the first touch
        Input.touches = new[] { new Touch { fingerId = 0 }, new Touch { fingerId = 1, phase = TouchPhase.Began } };
        game.knob.OnPointerEnter(new PointerEventData { pointerId = 1 });
        game.Frame();
        Input.touches = new[] { new Touch { fingerId = 1, phase = TouchPhase.Moved, deltaPosition = new Vector2(40, 0) } };
        game.Frame();
        Input.touches = new[] { new Touch { fingerId = 1, phase = TouchPhase.Ended } };
        game.Frame();

        // Heading 19 is 29° from the aircraft's 350, so the 40-pixel move turns the full 40 × 0.5
        // = 20°.
        Assert.Equal(39, Globals.selHeading);
        Assert.False(Globals.bottomDrawer_ignoreTouch);
    }

    [Fact]
    public void NoAdsIsBoughtOnlyWithAnApprovedPayment()
    {
        PlayerPrefs.path = Path.GetTempFileName();
        Game game = StartApp();
        Assert.True(Globals.showAds);
        // The first start saves 0, so the key exists before anything is bought.
        Assert.True(PlayerPrefs.HasKey("no_ads_bought"));
        Assert.Equal(0, PlayerPrefs.GetInt("no_ads_bought"));
        Assert.True(game.iap.ButtonRemoveAds.activeSelf);

        // The payment is not approved, so the store answers with a failed purchase and ads stay
        // on.
        game.Do("buy");
        Assert.True(Globals.showAds);

        AdMobControl.done.Clear();
        UnityPurchasing.paymentApproved = true;
        game.Do("buy");
        Assert.False(Globals.showAds);
        Assert.Equal(1, PlayerPrefs.GetInt("no_ads_bought"));
        Assert.Equal(new[] { "banner ad hidden", "banner ad destroyed", "interstitial destroyed" }, AdMobControl.done);
    }

    [Fact]
    public void RestoreWorksOnApplePlatformsOnly()
    {
        PlayerPrefs.path = Path.GetTempFileName();
        Game game = StartApp();
        UnityPurchasing.paymentApproved = true;
        game.Do("buy");
        Globals.showAds = true;

        // Android first, where restore prints this and leaves ads on; the platform is a static, so
        // it is set back right after the iPhone call.
        Assert.Contains("Not supported on this platform", Output(() => game.Do("restore")));
        Assert.True(Globals.showAds);

        Application.platform = RuntimePlatform.IPhonePlayer;
        game.Do("restore");
        Application.platform = RuntimePlatform.Android;
        Assert.False(Globals.showAds);
    }

    [Fact]
    public void OfflineTheSavedChoiceDecides()
    {
        PlayerPrefs.path = Path.GetTempFileName();
        // Written before the start. The variable is removed right after it, so later tests see an
        // online store.
        PlayerPrefs.SetInt("no_ads_bought", 1);
        Environment.SetEnvironmentVariable("STORE_OFFLINE", "1");
        Game game = StartApp();
        Environment.SetEnvironmentVariable("STORE_OFFLINE", null);

        Assert.False(Globals.showAds);
        Assert.False(game.iap.ButtonRemoveAds.activeSelf);
    }

    [Fact]
    public void AchievementsAreReportedOnlyWhenSignedIn()
    {
        Game game = new Game();
        // A fresh platform made after the Game's start, not signed in, so this first unlock
        // records nothing.
        PlayGamesPlatform.Activate();
        game.Do("unlock");
        Assert.Empty(PlayGamesPlatform.Instance.achievements);

        // Start is sent again by hand now that the new platform is active; the stub's Authenticate
        // signs in at once.
        game.playServices.gameObject.SendMessage("Start");
        game.Do("unlock");
        game.Do("unlock-incremental");
        Assert.Equal(100, PlayGamesPlatform.Instance.achievements["YOUR_TEST_ACHIEVEMENT_ID"]);
        Assert.Equal(80, PlayGamesPlatform.Instance.achievements["YOUR_INCREMENTAL_ACHIEVEMENT_ID"]);
    }

    [Fact]
    public void PixelReadoutLogsTheRectInPixelsAndWorldPoints()
    {
        Game game = new Game();

        // The world points are what the stub camera gives for (100, 0, 0) and (200, 0, 0): x =
        // (100 - 540) × 10/1920 = -2.29, y = (0 - 960) × 10/1920 = -5, and z is the camera's -10.
        Assert.StartsWith("height: 100\nheight2: (-2.29, -5.00, -10.00)\nwidth: 200\nwidth2: (-1.77, -5.00, -10.00)\n", Output(() => game.Do("pixels 200 100")));
    }
}
