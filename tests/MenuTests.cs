using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AudioSystem;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class MenuTests : EngineTest
{
    [Fact]
    public void MouseClicksStackColouredMessagesThatFadeAndVanish()
    {
        LoadGame();
        Add<ClickTestScript>(Make("Clicker"));
        EngineHost.Press("Mouse0");
        Frames(1);
        EngineHost.Press("Mouse1");
        Frames(1);
        ScreenMessageElement[] shown = Object.FindObjectsOfType<ScreenMessageElement>();
        Assert.Equal(new[] { "Hello! this is a test!", "Yes another test" }, Messages());
        // shown[0] is the older message and sits higher, at 60, with the newer one at 30; the
        // first is red text on white and the second yellow.
        Assert.Equal(60f, shown[0].GetComponent<RectTransform>().anchoredPosition.y);
        Assert.Equal(30f, shown[1].GetComponent<RectTransform>().anchoredPosition.y);
        Assert.Equal(Color.red, shown[0].UIText.color);
        Assert.Equal(Color.white, shown[0].UIBackgroundImage.color);
        Assert.Equal(Color.yellow, shown[1].UIText.color);
        // After 70 frames (1.4 s) the background must be fully faded while the text is still
        // opaque. After 90 frames (1.8 s) the text is under half alpha, and after 260 frames (5.2
        // s) both messages are gone.
        Frames(70);
        Assert.True(shown[1].UIBackgroundImage.color.a <= 0f);
        Assert.Equal(1f, shown[1].UIText.color.a);
        Frames(20);
        Assert.True(shown[1].UIText.color.a < 0.5f);
        Frames(170);
        Assert.Empty(Messages());
    }

    [Fact]
    public void SoundsPlayThroughTheirTypesMixerGroupAndFinishedOnesAreDropped()
    {
        LoadGame();
        AudioManager manager = GameObject.Find("AudioManager").GetComponent<AudioManager>();
        // 22050 samples at 44100 Hz make a 0.5 s clip, well inside the 60 frames (1.2 s) after
        // which every source should be finished.
        AudioClip clip = AudioClip.Create("beep", 22050, 1, 44100, false);
        GameObject speaker = Make("Speaker");
        AudioSource own = Add<AudioSource>(speaker);
        // The three overloads route differently. With no target the manager's own object gets the
        // source, and with a Transform a new source is added to that object, at index 1 after own.
        // With an AudioSource that source itself plays.
        AudioManager.PlaySound(clip, ClipType.UI);
        AudioManager.PlaySound(clip, ClipType.Drone, speaker.transform);
        AudioManager.PlaySound(clip, ClipType.Music, own);
        // The pool is private, so it is read by reflection under the field name audioSourcePool;
        // renaming that field breaks this check.
        IList pool = (IList)typeof(AudioManager).GetField("audioSourcePool", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
        Assert.Equal("UI", manager.GetComponent<AudioSource>().outputAudioMixerGroup.name);
        Assert.Equal("Music", own.outputAudioMixerGroup.name);
        Assert.Equal("Drone", speaker.GetComponents<AudioSource>()[1].outputAudioMixerGroup.name);
        Assert.True(own.isPlaying);
        Assert.Equal(3, pool.Count);
        Frames(60);
        Assert.Empty(pool);
        // Finished sources are removed from their objects as well as from the pool, the speaker's
        // own source included.
        Assert.Null(manager.GetComponent<AudioSource>());
        Assert.Empty(speaker.GetComponents<AudioSource>());
        GameObject sample = Make("Sample");
        AudioSource sampleSource = Add<AudioSource>(sample, s => s.clip = clip);
        // A slider at 75 should give a sample volume of 0.75, the slider value over 100. One frame
        // runs before PlaySample so the sampler has been started.
        Add<Slider>(sample, s => s.value = 75f);
        UIAudioVolumeSampler sampler = Add<UIAudioVolumeSampler>(sample);
        Frames(1);
        sampler.PlaySample();
        Assert.Equal(0.75f, sampleSource.volume);
        Assert.True(sampleSource.isPlaying);
    }

    [Fact]
    public void VolumeMapsToMixerDecibelsWithSilenceAtMinus80()
    {
        LoadGame();
        AudioMixer mixer = GameObject.Find("AudioManager").GetComponent<AudioManager>().mixer;
        // Each mixer parameter is named Vol plus the clip type. Half volume is expected at -12.04
        // dB, full at 0 and zero at -80.
        AudioManager.SetVolume(0.5f, ClipType.Master);
        mixer.GetFloat("VolMaster", out float half);
        AudioManager.SetVolume(1f, ClipType.Master);
        mixer.GetFloat("VolMaster", out float full);
        AudioManager.SetVolume(0f, ClipType.Dialog);
        mixer.GetFloat("VolDialog", out float silent);
        Assert.Equal(-12.04f, half, 2);
        Assert.Equal(0f, full);
        Assert.Equal(-80f, silent);
    }

    [Fact]
    public void SettingsMenuShowsSavedValuesAndSavesEditsWhenTheGameUnpausesOnlyIfItWasOpened()
    {
        // Stored before the scene loads, so the settings manager starts with music at 50. The
        // mixer shows that as -12.04 dB, the same value SetVolume(0.5) gives in the volume test.
        PlayerPrefs.SetInt("AudioMusicVolume", 50);
        UISettingsMenu menu = SettingsMenu();
        AudioMixer mixer = GameObject.Find("AudioManager").GetComponent<AudioManager>().mixer;
        Frames(1);
        Assert.Equal(0f, Time.timeScale);
        mixer.GetFloat("VolMusic", out float music);
        Assert.Equal(-12.04f, music, 2);
        menu.OpenMenu();
        Frames(40);
        Assert.True(menu.statusPanel.anchoredPosition.magnitude <= 1f);
        Assert.Equal(50f, menu.UIAudioSliderMusic.value);
        // The expected texts are formatted with the current culture, N for the music value and F1
        // for yaw, so they match on any locale the run uses.
        Assert.Equal(50f.ToString("N"), menu.UIAudioMusic.text);
        Assert.Equal(200f.ToString("F1"), menu.UIYaw.text);
        menu.UIAudioSliderMusic.value = 100f;
        menu.UISliderRollAndPitch.value = 120f;
        // Unpausing after the menu was opened saves the edits. The music slider at 100 brings
        // VolMusic to 0 dB and the roll-and-pitch slider sets pitchSense to 120.
        GameObject.Find("EscapeMenu").GetComponent<UIEscapeMenuHandler>().Unpause();
        Frames(40);
        Assert.True((menu.statusPanel.anchoredPosition - new Vector2(900f, 0f)).magnitude <= 1f);
        mixer.GetFloat("VolMusic", out music);
        Assert.Equal(0f, music);
        // the next run resumes without opening the menu
        EngineHost.Reset();
        // The second run unpauses without opening the menu. Its settings manager must still show
        // the 120 and 100 that the first run saved.
        SettingsMenu();
        Frames(1);
        GameObject.Find("EscapeMenu").GetComponent<UIEscapeMenuHandler>().Unpause();
        Frames(40);
        SettingsManager settings = GameObject.Find("SettingsManager").GetComponent<SettingsManager>();
        Assert.Equal((120f, 100), (settings.pitchSense, settings.AudioMusicVolume));
        // After one more reset the stored values still read 120 and 100, so both edits reached
        // PlayerPrefs.
        EngineHost.Reset();
        Assert.Equal(120f, PlayerPrefs.GetFloat("pitchSense", 0f));
        Assert.Equal(100, PlayerPrefs.GetInt("AudioMusicVolume", 0));
    }

    [Fact]
    public void SettingsHandlerMovesValuesAndQuitsAfterOneRealSecondEvenWhilePaused()
    {
        LoadGame();
        SettingsManager settings = GameObject.Find("SettingsManager").GetComponent<SettingsManager>();
        // Fill gives every UI field of the handler its own control before settingsManager is set,
        // so ValuesToUI and ValuesToManager have controls to write to and read from.
        UISettingsMenuHandler handler = Add<UISettingsMenuHandler>(Make("SettingsHandler"), h =>
        {
            Fill(h);
            h.settingsManager = settings;
        });
        // Defaults of 150 for rotation and 200 for turn sensitivity are expected from a fresh
        // PlayerPrefs file.
        handler.ValuesToUI();
        Assert.Equal(150f, handler.rotationSense.value);
        Assert.Equal(200f, handler.turnSense.value);
        handler.FOV1st.value = 90f;
        handler.invertMouse.isOn = true;
        handler.ValuesToManager();
        Assert.Equal(90f, settings.FOV1st);
        Assert.True(settings.invertMouse);
        // With timeScale at 0 the quit still arrives: 45 frames (0.9 s) are too few and 55 frames
        // (1.1 s) pass one second, so the delay counts unscaled time.
        Time.timeScale = 0f;
        handler.QuitGame();
        Frames(45);
        Assert.False(EngineHost.quitRequested);
        Frames(10);
        Assert.True(EngineHost.quitRequested);
        Assert.Contains("quit now", log);
    }

    [Fact]
    public void PauseFreezesTimeShowsTheMenuHidesTheCamerasAndLinksOpen()
    {
        LoadGame();
        GameObject rig = GameObject.Find("CamRig");
        UIEscapeMenuHandler menu = GameObject.Find("EscapeMenu").GetComponent<UIEscapeMenuHandler>();
        // The panel starts at (0, 900), its hidden position. The first Pause brings it to the
        // origin and the second returns it.
        menu.statusPanel.anchoredPosition = new Vector2(0f, 900f);
        EngineHost.Press("Pause");
        Frames(40);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Cursor.visible);
        Assert.False(rig.activeSelf);
        Assert.True(menu.statusPanel.anchoredPosition.magnitude <= 1f);
        EngineHost.Press("Pause");
        Frames(40);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(Cursor.visible);
        Assert.True(rig.activeSelf);
        Assert.True((menu.statusPanel.anchoredPosition - new Vector2(0f, 900f)).magnitude <= 1f);
        // Pausing and then leaving through Unpause must restore the same state as a second Pause
        // press: time scale, camera rig and panel position.
        EngineHost.Press("Pause");
        Frames(5);
        menu.Unpause();
        Frames(80);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(rig.activeSelf);
        Assert.True((menu.statusPanel.anchoredPosition - new Vector2(0f, 900f)).magnitude <= 1f);
        menu.JoinDiscord();
        menu.OpenWebsite();
        menu.OpenFaceBook();
        menu.OpenTutorialVideo();
        menu.OpenRankings();
        // The links are expected in call order, each logged by the engine as OpenURL followed by
        // the address.
        Assert.Equal(new[] { "OpenURL: https://discord.gg/example", "OpenURL: https://www.studio.example", "OpenURL: https://www.facebook.com/example-studio/", "OpenURL: https://youtu.be/example", "OpenURL: https://www.studio.example/?page_id=828" }, log.Where(line => line.StartsWith("OpenURL")));
    }

    [Fact]
    public void ClearDebrisRemovesWreckageOnePerFrameWithMessages()
    {
        LoadGame();
        // Three Debris pieces are removed one per frame: one is gone after the first frame and the
        // rest after three more. The Debris Cleaned message then follows the first message.
        for (int i = 0; i < 3; i++)
        {
            Make("Wreck", "Debris");
        }
        EngineHost.Press("ClearDebris");
        Frames(1);
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("Debris").Length);
        Assert.Equal(new[] { "Removing Debris" }, Messages());
        Frames(3);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Debris"));
        Assert.Equal(new[] { "Removing Debris", "Debris Cleaned" }, Messages());
    }

    [Fact]
    public void IntroVideoLoadsTheLevelWhenItEnds()
    {
        // The video is 6 s long: 280 frames (5.6 s) leave the level unloaded, and 310 frames (6.2
        // s) load it and drop the intro object.
        Intro();
        Frames(280);
        Assert.Null(GameObject.Find("Level"));
        Frames(30);
        Assert.NotNull(GameObject.Find("Level"));
        Assert.Null(GameObject.Find("Intro"));
    }

    [Fact]
    public void PauseSkipsTheIntroVideo()
    {
        Intro();
        Frames(1);
        // A Pause during playback loads the level within three frames instead of waiting for the
        // video to end.
        EngineHost.Press("Pause");
        Frames(3);
        Assert.NotNull(GameObject.Find("Level"));
    }

    [Fact]
    public void MainMenuOpensTheHomePageQuitsAndLoadsTheLevel()
    {
        // Scene 1 is registered to build a Level object, so loading it shows as that object
        // appearing and MainMenu going away.
        EngineHost.RegisterScene(1, () => Make("Level"));
        MainMenuController menu = Add<MainMenuController>(Make("MainMenu"));
        menu.ActionOpenHomePage();
        menu.ActionQuit();
        menu.LoadLevel(1);
        Frames(1);
        Assert.Contains("OpenURL: https://www.studio.example/", log);
        Assert.True(EngineHost.quitRequested);
        Assert.NotNull(GameObject.Find("Level"));
        Assert.Null(GameObject.Find("MainMenu"));
    }

    [Fact]
    public void TutorialStepsAdvanceSkipStopAndCloseTheCanvas()
    {
        // The canvas and all three step texts start hidden. playOnAwake shows the canvas and the
        // first step after one frame, with its voice clip playing.
        GameObject canvas = Make("TutorialCanvas");
        canvas.SetActive(false);
        List<Text> texts = new List<Text>();
        for (int i = 0; i < 3; i++)
        {
            texts.Add(Add<Text>(Make("Step" + i), t => t.enabled = false));
        }
        AudioClip clip = AudioClip.Create("voice", 22050, 1, 44100, false);
        GameObject go = Make("Tutorial");
        AudioSource speaker = Add<AudioSource>(go);
        TextSequencer tutorial = Add<TextSequencer>(go, s =>
        {
            s.textList = texts;
            // Two clips serve three steps. After PlayNextStep reaches the third step, the speaker
            // is expected to be silent.
            s.audioList = new List<AudioClip> { clip, clip };
            s.sequencerCanvas = canvas;
            s.playOnAwake = true;
        });
        Frames(1);
        Assert.True(canvas.activeSelf);
        Assert.True(texts[0].enabled);
        Assert.True(speaker.isPlaying);
        // 105 frames are 2.1 s, after which the sequence has moved on its own from the first step
        // to the second.
        Frames(105);
        Assert.False(texts[0].enabled);
        Assert.True(texts[1].enabled);
        tutorial.PlayNextStep();
        Assert.True(texts[2].enabled);
        Assert.False(speaker.isPlaying);
        // Another 2.1 s after the last step closes the canvas and hides that step.
        Frames(105);
        Assert.False(canvas.activeSelf);
        Assert.False(texts[2].enabled);
        tutorial.BeginSequence();
        Assert.True(canvas.activeSelf);
        // StopSequence is expected to close the canvas and silence the speaker by the next frame.
        tutorial.StopSequence();
        Frames(1);
        Assert.False(canvas.activeSelf);
        Assert.False(speaker.isPlaying);
    }

    /// <summary>
    /// The game scene with a closed settings menu built into it.
    /// </summary>
    static UISettingsMenu SettingsMenu()
    {
        LoadGame();
        UISettingsMenu menu = null;
        EngineHost.Build(() =>
        {
            // The RectTransform is created with the object so statusPanel can be taken from it.
            // The panel begins at (900, 0), the same as inactivePosition, so the menu starts
            // closed.
            GameObject go = new GameObject("SettingsMenu", typeof(RectTransform));
            menu = Add<UISettingsMenu>(go, m => Fill(m));
            menu.statusPanel = go.GetComponent<RectTransform>();
            menu.statusPanel.anchoredPosition = new Vector2(900f, 0f);
            menu.inactivePosition = new Vector3(900f, 0f, 0f);
            menu.moveSpeed = 0.2f;
        });
        return menu;
    }

    /// <summary>
    /// Gives each public field whose type lies in UnityEngine.UI a new object named after the
    /// field, carrying a component of that type; fields of other types are left as they are.
    /// </summary>
    static void Fill(MonoBehaviour target)
    {
        foreach (FieldInfo field in target.GetType().GetFields())
        {
            if (field.FieldType.Namespace == "UnityEngine.UI")
            {
                field.SetValue(target, Make(field.Name).AddComponent(field.FieldType));
            }
        }
    }

    static void Intro()
    {
        // Scene 1 builds a Level object. The intro object holds a 6 s video and a loader pointed
        // at scene 1.
        EngineHost.RegisterScene(1, () => Make("Level"));
        GameObject intro = Make("Intro");
        Add<VideoPlayer>(intro, v => v.length = 6.0);
        Add<LoadSceneAfterVideo>(intro, l => l.sceneID = 1);
    }
}
