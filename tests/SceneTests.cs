/*
 * Drives the game through its text commands and checks each stage of a session: the localized
 * start screen and loading bar, the play scene's fade-in and looping scan line, card detection
 * with the flying rock and reveal, the rescan and back windows, and camera focus timing. Each test
 * begins with Game.Start, Game.Play or Game.Scanned. It then moves time forward with "wait"
 * commands and reads the output log, scene objects or PlayerPrefs. Times are read from the log
 * with Game.TimeOf and compared to two decimal places.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Start, scan, rescan, back and focus, through the scenes as the program builds them.
public class SceneTests
{
    [Fact]
    public void StartScreenShowsTheVersionLabelInTheSystemLanguageThenLoadsThePlayScene()
    {
        // A ja_JP locale should select Japanese, which shows both in the version label and in the
        // saved langSetting value.
        Game.Start("ja_JP.UTF-8");
        string output = Game.Run("wait 1");
        Assert.Equal("現在のバージョン :", Game.Find<UILabel>("Label_VText").text);
        Assert.Contains("Umeng start", output);
        Assert.Contains("Umeng StartLevel StartLevel_0", output);
        Assert.Equal("Japanese", PlayerPrefs.GetString("langSetting"));
        // Progress is sampled after one second so that the later check can prove the bar keeps
        // rising.
        float progress = Game.Find<UISlider>("Process").value;
        Assert.True(progress > 0);

        // At 3.9 s the load mask is still up, and 0.2 s later, at 4.1 s, it is gone.
        Game.Run("wait 2.9");
        Assert.True(Game.Find("LoadMask").activeSelf);
        Assert.True(Game.Find<UISlider>("Process").value > progress);
        Game.Run("wait 0.2");
        Assert.False(Game.Find("LoadMask").activeSelf);

        output = Game.Run("wait 3");
        // The waits add up to 1 + 2.9 + 0.2 + 3 = 7.1 s, and the play scene load is expected at
        // 7.017 s, just before the last wait ends.
        Assert.Equal(7.017f, Game.TimeOf(output, "scene load 002_PlayScene"), 2);
    }

    [Fact]
    public void PlaySceneBuildsTheUiThenScansWithALoopingScanLine()
    {
        string output = Game.Start("en_US.UTF-8") + Game.Run("wait 7.1");
        Assert.Contains("tracker start", output);
        Assert.Equal("Please scan a dinosaur card", Game.Find<UILabel>("ScanLabel").text);
        // The UI manager sits at the UI root's position, and while scanning the scan panel is
        // enabled and the play panel is not.
        Assert.Equal(Game.Find("UIRoot").transform.position, Game.Find("UIManager").transform.position);
        Assert.True(Game.Find<ScanMenuPanel>("ScanMenuPanel").enabled);
        Assert.False(Game.Find<PlayMenuPanel>("PlayMenuPanel").enabled);
        // Alpha goes from 0 to 1 within the next 0.3 s, so the UI fades in after the scene loads.
        Assert.Equal(0f, Game.Find<UIWidget>("UIManager").alpha);
        Game.Run("wait 0.3");
        Assert.Equal(1f, Game.Find<UIWidget>("UIManager").alpha);

        var scanner = Game.Find("Scanner").transform;
        float start = Game.Find("ScannerStartPos").transform.position.y, end = Game.Find("ScannerEndPos").transform.position.y;
        // 240 samples of 0.0167 s each cover about 4 s of scan line movement.
        var ys = Enumerable.Range(0, 240).Select(i => { Game.Run("wait 0.0167"); return scanner.position.y; }).ToArray();
        Assert.True(scanner.gameObject.activeSelf);
        // Every sample stays between the end and start markers within 0.01, and both ends are
        // reached within 0.05.
        Assert.All(ys, y => Assert.InRange(y, end - 0.01f, start + 0.01f));
        Assert.Contains(ys, y => y < end + 0.05f);
        Assert.Contains(ys, y => y > start - 0.05f);
        // Exactly 2 rising steps among the sample pairs mean the line moves down and jumps back to
        // the top twice in those 4 s.
        Assert.Equal(2, ys.Zip(ys.Skip(1), (a, b) => b > a).Count(up => up));
    }

    [Fact]
    public void ScanningACardFliesTheRockFromACornerAndShowsTheDinosaur()
    {
        Game.Play();
        // One frame after detection the raptor is under ActiveTrans as the active dragon, tracking
        // has stopped and the play panel is enabled.
        string output = Game.Run("detect Raptor", "wait 0.0167");
        var raptor = Game.Find<Dragon>("Raptor");
        var game = Game.Find<GameManager>("GameManager");
        Assert.Same(game.ActiveTrans, raptor.transform.parent);
        Assert.Same(raptor, game.activeDragon);
        Assert.Contains("tracker stop", output);
        Assert.True(Game.Find<PlayMenuPanel>("PlayMenuPanel").enabled);
        // The mesh has no materials until the rock bursts, so the reveal follows the explosion.
        Assert.Empty(Game.Find<Renderer>("RaptorMesh").materials);

        var rock = Object.FindObjectOfType<FlyingRock>();
        // The rock starts 150 units deep at one of the four corners of a 1280 by 720 screen.
        var screen = game.ARCamera.WorldToScreenPoint(rock.transform.position);
        Assert.Equal(150f, screen.z, 1);
        Assert.Contains(new[] { 0f, 1280f }, x => System.Math.Abs(x - screen.x) < 1);
        Assert.Contains(new[] { 0f, 720f }, y => System.Math.Abs(y - screen.y) < 1);

        // Frames are stepped until an ExplodeRock exists; by then the flying rock is gone and the
        // mesh has its materials.
        while (Object.FindObjectOfType<ExplodeRock>() == null)
        {
            Game.Run("wait 0.0167");
        }
        float burst = Time.time;
        Assert.Null(Object.FindObjectOfType<FlyingRock>());
        Assert.NotEmpty(Game.Find<Renderer>("RaptorMesh").materials);
        output = Game.Run("wait 1");
        Assert.False(Game.Find("Scanner").activeSelf);
        // The roar plays 0.6 s after the frame in which the rock burst.
        Assert.Equal(0.6f, Game.TimeOf(output, "audio play RaptorRoar") - burst, 2);

        // Within 0.1 s of a rescan a detection is rejected and the tracker restarted.
        Game.Run("click PlayMenuPanel OnRescanConfirmButtonClicked", "detect Raptor");
        // The next frame handles the early detection: the tracker stops again, there is no active
        // dragon and the mesh stays hidden.
        output = Game.Run("wait 0.0167");
        Assert.Contains("tracker stop", output);
        Assert.Null(game.activeDragon);
        Assert.False(Game.Find<Renderer>("RaptorMesh").enabled);
        // After 0.1 s more, the same detection is accepted and the same Raptor object becomes
        // active again.
        Game.Run("wait 0.1", "detect Raptor", "wait 0.0167");
        Assert.Same(raptor, game.activeDragon);
    }

    [Fact]
    public void RescanReturnsTheDinosaurToItsCardAndScansAgain()
    {
        Game.Scanned("Triceratops");
        // A touch at 765,360 dragged to 865,300 moves the dinosaur away from its card position of
        // x 20.
        Game.Run("touch 765,360", "wait 0.2", "touch 865,300", "wait 0.2", "lift");
        var dino = Game.Find("Triceratops").transform;
        Assert.NotEqual(20f, dino.position.x, 1);

        Game.Run("click PlayMenuPanel OnRescanButtonClicked");
        Assert.True(Game.Find("RescanConfirmWindow").activeSelf);
        // While the confirm window is open the button's depth is 6, and it returns to 4 once the
        // window closes.
        Assert.Equal(6, Game.Find<UIWidget>("RescanButton").depth);
        string output = Game.Run("click PlayMenuPanel OnRescanConfirmButtonClicked");
        Assert.False(Game.Find("RescanConfirmWindow").activeSelf);
        Assert.Equal(4, Game.Find<UIWidget>("RescanButton").depth);
        Assert.Contains("tracker start", output);
        Assert.Same(Game.Find("Card_Triceratops").transform, dino.parent);
        // Confirming puts the dinosaur back under its card at (20, 0, 100), with the animator in
        // None, frozen, hidden and not draggable, and leaves a TriceratopsDisappear effect.
        Assert.Equal(new Vector3(20, 0, 100), dino.position);
        Assert.Equal("None", dino.GetComponent<Animator>().state);
        Assert.Contains("trigger Frozen", output);
        Assert.All(dino.GetComponentsInChildren<Renderer>(), r => Assert.False(r.enabled));
        Assert.False(dino.GetComponent<GestureControl>().enabled);
        Assert.NotNull(Object.FindObjectOfType<AutoDestroy>());
        Assert.Equal("TriceratopsDisappear", Object.FindObjectOfType<AutoDestroy>().name);
        Assert.True(Game.Find<ScanMenuPanel>("ScanMenuPanel").enabled);
    }

    [Fact]
    public void BackCancelClosesTheWindowAndConfirmOrExitQuits()
    {
        Game.Scanned();
        Game.Run("click PlayMenuPanel OnBackButtonClicked");
        Assert.True(Game.Find("BackConfirmWindow").activeSelf);
        Assert.Equal(6, Game.Find<UIWidget>("BackButton").depth);
        // Cancel only closes the window, and no Quit line appears in the log.
        string output = Game.Run("click PlayMenuPanel OnBackCancelButtonClicked");
        Assert.False(Game.Find("BackConfirmWindow").activeSelf);
        Assert.DoesNotContain("Quit", output);

        // Confirm quits and logs a finish event for StartLevel_0, and after a fresh scan the exit
        // button logs the same event.
        output = Game.Run("click PlayMenuPanel OnBackButtonClicked", "click PlayMenuPanel OnBackConfirmButtonClicked");
        Assert.Contains("] Quit", output);
        Assert.Contains("Umeng FinishLevel StartLevel_0", output);
        Assert.True(Engine.quitting);

        Game.Scanned();
        Assert.Contains("Umeng FinishLevel StartLevel_0", Game.Run("click PlayMenuPanel OnExitButtonClicked"));
    }

    [Fact]
    public void CameraFocusIsContinuous3SecondsAfterStartAndHalfASecondAfterResume()
    {
        // Continuous focus is expected 3 s after the 7.033 s mark; after a 2 s pause it is set
        // again 0.5 s after resume.
        string output = Game.Play() + Game.Run("wait 3");
        Assert.Equal(7.033f + 3f, Game.TimeOf(output, "camera focus FOCUS_MODE_CONTINUOUSAUTO"), 2);
        Game.Run("pause", "wait 2", "resume");
        float resumed = Time.time;
        output = Game.Run("wait 1");
        Assert.Equal(resumed + 0.5f, Game.TimeOf(output, "camera focus FOCUS_MODE_CONTINUOUSAUTO"), 2);
    }
}
