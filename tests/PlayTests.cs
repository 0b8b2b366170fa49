using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Play with a dinosaur in view: gestures, toolbars, the play menu and its windows.
public class PlayTests
{
    [Fact]
    public void TapStartsARandomActionUnlikeTheLastAndItEndsInIdle()
    {
        Game.Scanned();
        var anim = Game.Find<Animator>("Raptor");
        string previous = null;
        bool bite = false, die = false;
        // The action is random, so taps repeat until both Bite and Die have been seen with their
        // sounds; 60 rounds bound the loop.
        for (int i = 0; i < 60 && !(bite && die); i++)
        {
            Game.Run("touch 515,360", "lift");
            string action = anim.state;
            Assert.Contains(action, new[] { "Walk", "Run", "Bite", "Die" });
            // Two actions in a row must differ; previous starts null, so the first tap may give
            // any of the four.
            Assert.NotEqual(previous, action);
            previous = action;
            string output = Game.Run("wait 0.5");
            // The flags stay set once true, and each sound must be printed within half a second of
            // its action starting.
            bite |= action == "Bite" && output.Contains("audio play RaptorRoar");
            die |= action == "Die" && output.Contains("audio play RaptorDeathCry");
            // On even rounds a non-Die action is cut short by a tap; Die and odd rounds are left
            // to run out.
            if (action != "Die" && i % 2 == 0)
            {
                // A tap during an action sends it to Idle.
                Game.Run("touch 515,360", "lift");
                Assert.Equal("Idle", anim.state);
                continue;
            }
            // Idle after the loop limit, or 1.2 s after DiedOver (0.9 s into Die).
            Game.Run("wait 1.5");
            // A Die tap has had 0.5 + 1.5 = 2.0 s, short of DiedOver at 0.9 s plus 1.2 s = 2.1 s,
            // so Die still shows.
            Assert.Equal(action == "Die" ? "Die" : "Idle", anim.state);
            // The looping Die clip sent DiedOver twice: its second Idle comes a second later.
            Game.Run(action == "Die" ? "wait 1.15" : "wait 0.15");
            // Totals are 0.5 + 1.5 + 1.15 = 3.15 s after a Die tap, just past its second Idle near
            // 3.1 s, and 2.15 s for the others.
            Assert.Equal("Idle", anim.state);
        }
        Assert.True(bite && die);

        // Both cards seen in one frame: the rescan resets only the active Triceratops, and a tap
        // on the Raptor left standing finds no active dinosaur.
        Game.Play();
        Game.Run("detect Raptor", "detect Triceratops", "wait 1", "click PlayMenuPanel OnRescanConfirmButtonClicked");
        string tap = Game.Run("touch 515,360", "lift", "wait 0.1");
        Assert.DoesNotContain("error", tap);
    }

    [Fact]
    public void OneFingerTurnsDragsOrTwoFingersScaleInsideTheRange()
    {
        Game.Scanned();
        var dino = Game.Find("Raptor").transform;
        // One finger dragged 100 px right in two steps leaves a rotation of -125 degrees about y;
        // only y and w are compared, as x and z of such a quaternion are zero.
        Game.Run("touch 100,100", "touch 150,100", "touch 200,100", "lift");
        var turned = Quaternion.AngleAxis(-125, new Vector3(0, 1, 0));
        Assert.Equal(turned.y, dino.rotation.y, 3);
        Assert.Equal(turned.w, dino.rotation.w, 3);

        // A finger held on the dinosaur at 515,360 and moved drags it, so its screen point ends
        // under the finger at 615,400, to the nearest pixel.
        Game.Run("touch 515,360", "wait 0.2", "touch 615,400", "wait 0.2", "lift");
        var screen = Game.Find<Camera>("ARCamera").WorldToScreenPoint(dino.position);
        Assert.Equal(615f, screen.x, 0);
        Assert.Equal(400f, screen.y, 0);
        Assert.Equal("Idle", Game.Find<Animator>("Raptor").state);

        // Fingers 100 px apart, then 150 px apart, scale by 150 / 100 = 1.5; moving back to 100 px
        // gives 1 again.
        Game.Run("touch 300,600 400,600", "touch 275,600 425,600");
        Assert.Equal(1.5f, dino.localScale.x, 3);
        Game.Run("touch 300,600 400,600");
        Assert.Equal(1f, dino.localScale.x, 3);
        // Spreading from 100 to 200 px would give 2, yet the scale stays 1, not 1.5, so a step
        // outside the range is not applied at all.
        Game.Run("touch 250,600 450,600", "lift");
        Assert.Equal(1f, dino.localScale.x, 3);
    }

    [Fact]
    public void ToolbarsSlideInOnPlayOutAfter6SecondsAndInAtATouch()
    {
        Game.Play();
        var top = Game.Find("TopToolBar").transform;
        Vector3 inPos = Game.Find("TopInPos").transform.position, outPos = Game.Find("TopOutPos").transform.position;
        // Before any card is seen, the top bar sits at its out position.
        Assert.Equal(outPos, top.position);
        Game.Run("detect Raptor", "wait 1");
        Assert.Equal(inPos, top.position);
        Assert.Equal(Game.Find("LeftInPos").transform.position, Game.Find("LeftToolBar").transform.position);
        // At 1 + 4.9 = 5.9 s after the detect, the bars are still in; by 6.9 s they are out, so
        // the hide falls between the two.
        Game.Run("wait 4.9");
        Assert.Equal(inPos, top.position);
        Game.Run("wait 1");
        Assert.Equal(outPos, top.position);
        Game.Run("touch 100,600", "lift", "wait 1");
        Assert.Equal(inPos, top.position);
    }

    [Fact]
    public void DescriptionTypesWithNarrationTogglesAndFadesAfter60Seconds()
    {
        Game.Scanned();
        var label = Game.Find("Labels").transform.Find("Raptor").GetComponent<UILabel>();
        var back = Game.Find<UIWidget>("DesLabelController");
        string output = Game.Run("click PlayMenuPanel OnDescriptButtonClicked", "wait 0.5");
        Assert.Contains("audio play Narration", output);
        Assert.True(label.gameObject.activeSelf);
        Assert.Equal(1f, back.alpha);
        // Here the label text is the expected prefix: half a second in, it must be the start of
        // the full sentence and, by the next check, not all of it.
        Assert.StartsWith(label.text, "Raptor: a swift hunter of the Cretaceous.");
        Assert.NotEqual("Raptor: a swift hunter of the Cretaceous.", label.text);

        output = Game.Run("wait 2");
        // By 2.5 s the typing has finished and the narration has stopped, but the label stays up.
        Assert.Equal("Raptor: a swift hunter of the Cretaceous.", label.text);
        Assert.Contains("audio stop Narration", output);
        Assert.True(label.gameObject.activeSelf);

        Game.Run("click PlayMenuPanel OnDescriptButtonClicked");
        Assert.False(label.gameObject.activeSelf);
        Assert.Equal(0f, back.alpha);

        // At 59.5 s after showing, the backing is still opaque; at 60.5 s it is mid-fade; by 61.5
        // s it is transparent and the label is hidden.
        Game.Run("click PlayMenuPanel OnDescriptButtonClicked", "wait 59.5");
        Assert.Equal(1f, back.alpha);
        Game.Run("wait 1");
        Assert.InRange(back.alpha, 0.001f, 0.99f);
        Game.Run("wait 1");
        Assert.Equal(0f, back.alpha);
        Assert.False(label.gameObject.activeSelf);
    }

    [Fact]
    public void ScreenshotHidesTheMenuForTheFrameAndEndsInTheGallery()
    {
        Game.Scanned();
        var menu = Game.Find<UIWidget>("PlayMenuPanel");
        string output = Game.Run("click PlayMenuPanel OnCaptureButtonClicked");
        Assert.Contains("audio play Shutter", output);
        // The menu is hidden in the frame of the click and is back after a further 0.0167 s.
        Assert.Equal(0f, menu.alpha);
        output += Game.Run("wait 0.0167");
        Assert.Equal(1f, menu.alpha);
        output += Game.Run("wait 1");
        // The gallery path that refreshAlbum was given.
        Func<string, string> albumPath = printed =>
        {
            // Single requires exactly one refreshAlbum line; the path runs from after its opening
            // parenthesis to the trimmed closing one.
            string album = printed.Split('\n').Single(l => l.Contains("refreshAlbum"));
            return album.Substring(album.IndexOf("(/sdcard/DCIM/Camera/IMG_") + 1).TrimEnd(')');
        };
        string path = albumPath(output);
        Assert.True(File.Exists(path));
        // The shot ends up at the gallery path, and no IMG_ file is left in persistentDataPath.
        Assert.Empty(Directory.GetFiles(Application.persistentDataPath, "IMG_*"));

        // A second shot in the same second, a real moment later, keeps the first.
        System.Threading.Thread.Sleep(2);
        string second = albumPath(Game.Run("click PlayMenuPanel OnCaptureButtonClicked", "wait 1"));
        Assert.NotEqual(path, second);
        Assert.True(File.Exists(path) && File.Exists(second));
        // The gallery files lie outside the per-test data folder, so they are removed here.
        File.Delete(path);
        File.Delete(second);
    }

    // 8000 Hz mono: silence, then a tone of 0.3 from 'loud' seconds on.
    private static string _Wav(int seconds, int loud)
    {
        string path = Path.Combine(Application.persistentDataPath, "voice.wav");
        using (var w = new BinaryWriter(File.Create(path)))
        {
            int n = seconds * 8000;
            w.Write("RIFF".ToCharArray());
            // The RIFF size is the 36 header bytes after this field plus 2 bytes per sample; for
            // 15 s, 36 + 240000 = 240036.
            w.Write(36 + n * 2);
            w.Write("WAVEfmt ".ToCharArray());
            // fmt chunk length 16, then format 1 (PCM) and 1 channel.
            w.Write(16);
            w.Write((short)1);
            w.Write((short)1);
            w.Write(8000);
            // Byte rate 8000 × 2 = 16000, then 2 bytes per frame and 16 bits per sample.
            w.Write(16000);
            w.Write((short)2);
            w.Write((short)16);
            w.Write("data".ToCharArray());
            w.Write(n * 2);
            for (int i = 0; i < n; i++)
            {
                // Samples before loud × 8000 are zero; after that comes a sine at 0.3 of full
                // scale, stepping 0.3 radians a sample, about 382 Hz at 8000 Hz.
                w.Write((short)(i < loud * 8000 ? 0 : 0.3 * 32767 * Math.Sin(i * 0.3)));
            }
        }
        return path;
    }

    [Fact]
    public void VoiceShowsLoudnessAndPlaysLongRecordingsAtTheDinosaursPitch()
    {
        Game.Scanned();
        var window = Game.Find("MicrophoneWindow");
        var sprite = Game.Find<UISprite>("MicrophoneSprite");
        // The first second of the recording is silent, so at 0.5 s the loudness sprite is the
        // lowest, m_1; at 1.5 s, in the tone, it is m_5.
        Game.Run("mic " + _Wav(15, 1), "click RecordButton OnPress true", "wait 0.5");
        Assert.True(window.activeSelf);
        Assert.Equal("m_1", sprite.spriteName);
        Game.Run("wait 1");
        Assert.Equal("m_5", sprite.spriteName);
        Assert.Contains("audio play Microphone pitch 0.5", Game.Run("click RecordButton OnPress false"));
        Assert.False(window.activeSelf);

        // A half-second press is too short and plays nothing back.
        Assert.DoesNotContain("audio play", Game.Run("click RecordButton OnPress true", "wait 0.5", "click RecordButton OnPress false"));

        // Held for 12.1 s, the recording ends and plays by itself, closing the window; the late
        // release adds nothing, and Repeat plays it again at the same pitch.
        Assert.Contains("audio play Microphone", Game.Run("click RecordButton OnPress true", "wait 12.1"));
        Assert.False(window.activeSelf);
        Assert.DoesNotContain("audio play", Game.Run("click RecordButton OnPress false"));
        Assert.Contains("audio play Microphone pitch 0.5", Game.Run("click PlayMenuPanel OnRepeatButtonClicked"));
    }

    [Fact]
    public void ConfirmingALanguageRebuildsTheUiInPlayModeAndSavesIt()
    {
        Game.Scanned();
        Game.Run("click PlayMenuPanel OnSettingButtonClicked");
        Assert.True(Game.Find<UIToggle>("EnglishToggle").value);
        // Cancel keeps the saved English even though Japanese was typed into the popup.
        Game.Run("click PlayMenuPanel OnLangSetButtonClicked", "type LangPopup 日 本 語", "click PlayMenuPanel OnLangCancelButtonClicke LangPopup");
        Assert.Equal("English", Game.Find<UIPopupList>("LangPopup").value);

        // Confirming Chinese rebuilds the UI but stays in play mode: the scan label gets Chinese
        // text yet stays hidden, and the scan panel stays disabled.
        Game.Run("click PlayMenuPanel OnLangSetButtonClicked", "type LangPopup 中   文", "click PlayMenuPanel OnLangConfirmButtonClicked LangPopup", "wait 0.2");
        Assert.Equal("请 扫 描 恐 龙 卡 片", Game.Find<UILabel>("ScanLabel").text);
        Assert.False(Game.Find("ScanLabel").activeSelf);
        Assert.False(Game.Find<ScanMenuPanel>("ScanMenuPanel").enabled);
        Assert.True(Game.Find<PlayMenuPanel>("PlayMenuPanel").enabled);
        Game.Run("click PlayMenuPanel OnSettingButtonClicked");
        Assert.True(Game.Find<UIToggle>("ChineseToggle").value);
        Assert.False(Game.Find<UIToggle>("EnglishToggle").value);

        // Restart keeps persistentDataPath, so the saved choice gives a Chinese start screen.
        Game.Restart();
        Game.Run("wait 0.1");
        Assert.Equal("当 前 版 本 :", Game.Find<UILabel>("Label_VText").text);
    }

    [Fact]
    public void SettingsPanelTogglesAndPrivacyOpensItsUrl()
    {
        Game.Scanned();
        var panel = Game.Find("SettingPanel");
        // The settings button toggles the panel, and Close and Cancel both hide it.
        Game.Run("click PlayMenuPanel OnSettingButtonClicked");
        Assert.True(panel.activeSelf);
        Game.Run("click PlayMenuPanel OnSettingButtonClicked");
        Assert.False(panel.activeSelf);
        Game.Run("click PlayMenuPanel OnSettingButtonClicked", "click PlayMenuPanel OnSettingCloseButtonClicked");
        Assert.False(panel.activeSelf);
        Game.Run("click PlayMenuPanel OnSettingButtonClicked", "click PlayMenuPanel OnSettingCancelButtonClicked");
        Assert.False(panel.activeSelf);
        Assert.Contains("OpenURL http://dino.pridatia.example/privacy", Game.Run("click PlayMenuPanel OnPrivacyLabelClicked"));
    }

    [Fact]
    public void ScanHelpTogglesFollowsTheOrientationAndHidesWhenPlaying()
    {
        Game.Play();
        var graphic = Game.Find("Graphic");
        Game.Run("click ScanMenuPanel OnHelpButtonClicked");
        Assert.True(graphic.activeSelf);
        Game.Run("click ScanMenuPanel OnHelpButtonClicked");
        Assert.False(graphic.activeSelf);
        Game.Run("click ScanMenuPanel OnHelpButtonClicked", "click ScanMenuPanel OnGraphicCloseButtonClicked");
        Assert.False(graphic.activeSelf);
        Assert.Contains("OpenURL http://dino.pridatia.example/guide", Game.Run("click ScanMenuPanel OnHelpLinkButtonClicked"));

        // Landscape 1280x720 puts the graphic at its top spot and portrait 720x1280 at the centre
        // spot, each checked 0.1 s after the change.
        Assert.Equal(Game.Find("GraphicTopPos").transform.position, graphic.transform.position);
        Game.Run("screen 720 1280", "wait 0.1");
        Assert.Equal(Game.Find("GraphicCenterPos").transform.position, graphic.transform.position);
        Game.Run("screen 1280 720", "wait 0.1");
        Assert.Equal(Game.Find("GraphicTopPos").transform.position, graphic.transform.position);

        // Detecting a card while the help is open hides the graphic along with the scan and help
        // labels.
        Game.Run("click ScanMenuPanel OnHelpButtonClicked", "detect Raptor", "wait 0.1");
        Assert.False(graphic.activeSelf);
        Assert.False(Game.Find("ScanLabel").activeSelf);
        Assert.False(Game.Find("HelpLabel").activeSelf);
    }

    [Fact]
    public void FadedPopupsHideAndRearmAndEffectsRemoveThemselves()
    {
        Game.Scanned();
        // The ExplodeRock made on showing still exists 1 s after the detect and is gone by 3.5 s.
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<ExplodeRock>());
        Game.Run("wait 2.5");
        Assert.Null(UnityEngine.Object.FindObjectOfType<ExplodeRock>());

        var error = Game.Find<UILabel>("FormatErrorLabel");
        // Sending with no phone number shows the format error, half faded at 1 s; by 2.1 s it is
        // hidden, its TweenAlpha is enabled again and its alpha is back at 0.7, ready for the next
        // error.
        Game.Run("click PlayMenuPanel OnContactButtonClicked", "click PlayMenuPanel OnSendEmailButtonClicked", "wait 1");
        Assert.True(error.gameObject.activeSelf);
        Assert.InRange(error.alpha, 0.4f, 0.6f);
        Game.Run("wait 1.1");
        Assert.False(error.gameObject.activeSelf);
        Assert.True(error.GetComponent<TweenAlpha>().enabled);
        Assert.Equal(0.7f, error.alpha);

        var failed = Game.Find<UISprite>("SendFailed");
        // Game.Start pointed http_proxy at a free port with nothing listening, so the send fails;
        // 2.1 s later SendFailed is hidden, its alpha is reset to 1 and its tween is enabled
        // again.
        Game.Run("type TelLabel 13800138000", "click PlayMenuPanel OnSendEmailButtonClicked", "wait 2.1");
        Assert.False(failed.gameObject.activeSelf);
        Assert.True(failed.GetComponent<TweenAlpha>().enabled);
        Assert.Equal(1f, failed.alpha);

        // The version request fails through the same proxy, and its label is gone 2 s later.
        Game.Run("click PlayMenuPanel OnAboutButtonClicked", "wait 0.1");
        Assert.True(Game.Find("VersionFailedLabel").activeSelf);
        Game.Run("wait 2");
        Assert.False(Game.Find("VersionFailedLabel").activeSelf);

        // The rescan's AutoDestroy object still exists at 1.9 s and has removed itself by 2.1 s.
        Game.Run("click PlayMenuPanel OnRescanConfirmButtonClicked", "wait 1.9");
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<AutoDestroy>());
        Game.Run("wait 0.2");
        Assert.Null(UnityEngine.Object.FindObjectOfType<AutoDestroy>());
    }
}
