/*
 * Builds in code every object the two scenes need and wires the references that the game's
 * components read. Program registers BuildStart and BuildPlay as the builders of the start and
 * play scenes. BuildPlay makes the manager object, the cameras, the effect prefabs, one UI prefab
 * per language from BuildUI, and two dinosaur cards. Every object is made through _Node, which
 * sets the local place and unit scale before the active flag, so inactive objects already have
 * their positions.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the start scene, the play scene and their prefabs in code, as the editor's scenes hold
/// them. Clips and art are blank placeholders.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Names of the description labels built in BuildUI. Its order must match that method's texts
    /// array, since both are read with the same index.
    /// </summary>
    private static readonly string[] _dinos = { "Raptor", "Triceratops" };

    /// <summary>
    /// The position is local to the parent when one is given, and the scale is reset to one before
    /// the active flag is applied.
    /// </summary>
    private static GameObject _Node(string name, Transform parent, float x = 0, float y = 0, float z = 0, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent);
        }
        go.transform.localPosition = new Vector3(x, y, z);
        go.transform.localScale = Vector3.one;
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Makes a root-level object, registers it with Engine.Prefab and returns the added component,
    /// so callers set its fields and then take its gameObject.
    /// </summary>
    private static T _Prefab<T>(string name) where T : Component, new()
    {
        var go = _Node(name, null);
        Engine.Prefab(go);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Picks a text by the language's enum value, so texts must come in Chinese, English, Japanese
    /// order. English (value 1) returns the second; with fewer than three texts, Japanese throws.
    /// </summary>
    private static string _T(Enums.Language lang, params string[] texts)
    {
        return texts[(int)lang];
    }

    public static void BuildStart()
    {
        // Every start-menu part hangs directly under UIRoot, and the controller reaches its
        // slider, mask and version label through these fields.
        var root = _Node("UIRoot", null).transform;
        var start = _Node("StartMenuController", root).AddComponent<StartMenuController>();
        start.Process = _Node("Process", root).AddComponent<UISlider>();
        start.LoadMask = _Node("LoadMask", root);
        start.Label_VText = _Node("Label_VText", root).AddComponent<UILabel>();
    }

    public static void BuildPlay()
    {
        var gm = _Node("GameManager", null);
        var game = gm.AddComponent<GameManager>();
        gm.AddComponent<DragonAnimatorController>();
        gm.AddComponent<CaptureShotController>();
        gm.AddComponent<AudioSource>();
        gm.AddComponent<RecordAudioController>();

        game.ARCamera = _Node("ARCamera", null).AddComponent<Camera>();
        game.ARCamera.gameObject.AddComponent<AutoFocus>();
        // The NGUI camera is orthographic at z = -10. ActiveTrans sits at z = 100, the same depth
        // as the dinosaur cards.
        game.NGUICamera = _Node("NGUICamera", null, 0, 0, -10).AddComponent<Camera>();
        game.NGUICamera.orthographic = true;
        game.UIRoot = _Node("UIRoot", null).AddComponent<UIPanel>();
        game.ActiveTrans = _Node("ActiveTrans", null, 0, 0, 100).transform;

        game.FlyingRockPrefab = _Prefab<FlyingRock>("FlyingRock").gameObject;
        game.ExplodeRockPrefab = _Prefab<ExplodeRock>("ExplodeRock").gameObject;
        // The shared disappear effect removes itself after 2 seconds through AutoDestroy.liveTime.
        game.DisappearPrefabs = new[] { _Disappear("Disappear", 2f) };
        game.UIManager_Chinese_Prefab = BuildUI(Enums.Language.Chinese);
        game.UIManager_English_Prefab = BuildUI(Enums.Language.English);
        game.UIManager_Japanese_Prefab = BuildUI(Enums.Language.Japanese);

        // The raptor's card sits at x = -20 and the triceratops's at x = 20, both 100 units deep.
        // Each Dragon keeps its own pitch value.
        _Dino("Raptor", -20, 0.5f);
        // The composite dinosaur: a second renderer and its own effects.
        var dragon = _Dino("Triceratops", 20, 0.8f);
        // OneMesh is cleared because this dinosaur gets a second mesh 8 units to the side, whose
        // renderer also starts off.
        dragon.OneMesh = false;
        _Mesh("TriceratopsBaby", dragon.transform, 8);
        var effect = dragon.gameObject.AddComponent<ObjEffect>();
        effect.DisappearPrefabs = new[] { _Disappear("TriceratopsDisappear", 1.5f) };
        effect.ExplodeRockPrefab = _Prefab<ExplodeRock>("TriceratopsExplodeRock").gameObject;
        effect.FlyingRockPrefab = _Prefab<FlyingRock>("TriceratopsFlyingRock").gameObject;
        // 120 replaces ObjEffect's default z of 150 for this dinosaur's effects.
        effect.z = 120f;
    }

    private static GameObject _Disappear(string name, float liveTime)
    {
        var effect = _Prefab<AutoDestroy>(name);
        effect.liveTime = liveTime;
        return effect.gameObject;
    }

    private static AnimationEvent _Event(string function, float time, int arg = 0)
    {
        return new AnimationEvent { functionName = function, time = time, intParameter = arg };
    }

    /// <summary>
    /// A card with its dinosaur; the renderers and colliders stay off until the card is seen.
    /// </summary>
    private static Dragon _Dino(string name, float x, float pitch)
    {
        // The dinosaur is the child of a card object at (x, 0, 100). _Detect enables everything
        // under the dinosaur's parent, so one detection reveals all of the card's meshes and its
        // collider.
        var go = _Node(name, _Node("Card_" + name, null, x, 0, 100).transform);
        var anim = go.AddComponent<Animator>();
        // Active leads to Idle and Frozen to None; any other trigger falls back to a state with
        // the trigger's own name.
        anim.transitions[Statics.Trigger.Active] = Statics.AnimClipName.Idle;
        anim.transitions[Statics.Trigger.Frozen] = Statics.AnimClipName.None;
        // Under the stub animator each clip loops once a second, so UpdateAnimLoopCount fires at
        // 0.95 s of every pass with 0, 1 or 2 for Walk, Run and Bite. Bite also fires OnAnimAttack
        // at 0.4 s, and Die fires OnAnimDead and then DiedOver.
        anim.clips[Statics.AnimClipName.Walk] = new[] { _Event("UpdateAnimLoopCount", 0.95f, 0) };
        anim.clips[Statics.AnimClipName.Run] = new[] { _Event("UpdateAnimLoopCount", 0.95f, 1) };
        anim.clips[Statics.AnimClipName.Bite] = new[] { _Event("OnAnimAttack", 0.4f, 0), _Event("UpdateAnimLoopCount", 0.95f, 2) };
        anim.clips[Statics.AnimClipName.Die] = new[] { _Event("OnAnimDead", 0.2f), _Event("DiedOver", 0.9f) };

        var gesture = go.AddComponent<GestureControl>();
        gesture._MinScale = 0.5f;
        gesture._MaxScale = 2f;
        gesture._ScaleFactor = 0.01f;
        // Gestures start disabled, with scale kept between 0.5 and 2.
        gesture.enabled = false;

        var dragon = go.AddComponent<Dragon>();
        dragon.LimtLoopCounts = new[] { 2, 2, 2, 1 };
        dragon.attackClip = new AudioClip(name + "Roar", 1.5f);
        dragon.deadCip = new AudioClip(name + "DeathCry", 1f);
        dragon.Pitch = pitch;
        var mesh = _Mesh(name + "Mesh", go.transform, 0);
        // Only the main mesh is tagged Dragon and carries the collider. The stub raycast scales
        // its radius of 10 by the mesh's world x scale, and the collider stays off, like the
        // renderer, until detection.
        mesh.tag = Statics.Tag.Dragon;
        var collider = mesh.AddComponent<SphereCollider>();
        collider.radius = 10f;
        collider.enabled = false;
        return dragon;
    }

    private static GameObject _Mesh(string name, Transform parent, float x)
    {
        var mesh = _Node(name, parent, x);
        var renderer = mesh.AddComponent<Renderer>();
        // One material, named after the mesh with "Skin" added. The renderer starts off so nothing
        // shows before the card is detected.
        renderer.materials = new[] { new Material(name + "Skin") };
        renderer.enabled = false;
        return mesh;
    }

    private static UILabel _Label(string name, Transform parent, string text, bool active = true)
    {
        var label = _Node(name, parent, 0, 0, 0, active).AddComponent<UILabel>();
        label.text = text;
        return label;
    }

    private static UISprite _Sprite(string name, Transform parent, bool active = true, float x = 0)
    {
        return _Node(name, parent, x, 0, 0, active).AddComponent<UISprite>();
    }

    private static T _Window<T>(string name, Transform parent, UIWidget trigger) where T : ConfirmWindow, new()
    {
        // Windows start inactive and keep the button widget that opens them.
        var window = _Node(name, parent, 0, 0, 0, false).AddComponent<T>();
        window.TriggerWidget = trigger;
        return window;
    }

    // A popup that fades out and then sends its finish message.
    private static void _Fade(Component popup, GameObject receiver, string message)
    {
        // Under the stub TweenAlpha, enabling the popup fades its alpha from 1 to 0 over 2
        // seconds. The receiver then gets the message with the popup's object.
        var tween = popup.gameObject.AddComponent<TweenAlpha>();
        tween.duration = 2f;
        tween.eventReceiver = receiver;
        tween.callWhenFinished = message;
    }

    /// <summary>
    /// The UI prefab of one language, in pixels under a root scaled to the NGUI camera.
    /// </summary>
    public static GameObject BuildUI(Enums.Language lang)
    {
        var root = _Node("UIManager", null);
        // The root scales pixels by 2/720, so a 720-pixel height spans 2 units. That equals the
        // full height of the NGUI camera's view at orthographicSize 1. The Vetex corners at ±640,
        // ±360 frame a 1280×720 canvas.
        root.transform.localScale = Vector3.one * (2f / 720);
        root.AddComponent<UIWidget>();
        var ui = root.AddComponent<UIManager>();
        var t = root.transform;
        ui.scanner = _Sprite("Scanner", t, false).transform;
        // The scanner's path runs from 300 to -300 pixels, about ±0.83 units after scaling.
        ui.scannerStartPos = _Node("ScannerStartPos", t, 0, 300).transform;
        ui.scannerEndPos = _Node("ScannerEndPos", t, 0, -300).transform;
        ui.Vetexes = new[] { _Node("Vetex0", t, -640, 360).transform, _Node("Vetex1", t, 640, 360).transform, _Node("Vetex2", t, -640, -360).transform, _Node("Vetex3", t, 640, -360).transform };
        ui.AutoVersionCheck = _Sprite("AutoVersionCheck", t, false).gameObject;

        var scan = _Node("ScanMenuPanel", t).AddComponent<ScanMenuPanel>();
        var scanLabel = _Label("ScanLabel", scan.transform, _T(lang, "请 扫 描 恐 龙 卡 片", "Please scan a dinosaur card", "恐竜カードをスキャンしてください"));
        scanLabel.gameObject.AddComponent<ScanLabel>();
        scan.ScanLabel = scanLabel.gameObject;
        scan.HelpLabel = _Label("HelpLabel", scan.transform, _T(lang, "帮 助", "Help", "ヘルプ")).gameObject;
        scan.GraphicCenterPos = _Node("GraphicCenterPos", scan.transform, 0, 0).transform;
        scan.GraphicTopPos = _Node("GraphicTopPos", scan.transform, 0, 200).transform;
        scan.Graphic = _Sprite("Graphic", scan.GraphicTopPos, false).gameObject;

        var playGo = _Node("PlayMenuPanel", t);
        playGo.AddComponent<UIWidget>();
        var play = playGo.AddComponent<PlayMenuPanel>();
        play.enabled = false;
        play.shutterAudio = new AudioClip("Shutter", 0.5f);
        var p = playGo.transform;

        var bars = _Node("ToolBarController", p).AddComponent<ToolBarController>();
        bars.ToolBarPoses = _Node("ToolBarPoses", bars.transform).transform;
        bars.ToolBarContainers = _Node("ToolBarContainers", bars.transform).transform;
        string[] sides = { "Top", "Bottom", "Left" };
        float[,] spots = { { 0, 320, 0, 420 }, { 0, -320, 0, -420 }, { -600, 0, -700, 0 } };
        var bar = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            // Both containers start at the Out spot, and each toolbar is parented to its
            // OutContainer. All three bars therefore start beyond the canvas edge, for example Top
            // at y = 420 against a half-height of 360.
            _Node(sides[i] + "InPos", bars.ToolBarPoses, spots[i, 0], spots[i, 1]);
            _Node(sides[i] + "OutPos", bars.ToolBarPoses, spots[i, 2], spots[i, 3]);
            _Node(sides[i] + "InContainer", bars.ToolBarContainers, spots[i, 2], spots[i, 3]);
            var hidden = _Node(sides[i] + "OutContainer", bars.ToolBarContainers, spots[i, 2], spots[i, 3]);
            bar[i] = _Node(sides[i] + "ToolBar", hidden.transform).AddComponent<UIWidget>().transform;
        }
        bars.TopToolBar = bar[0];
        bars.BottomToolBar = bar[1];
        bars.LeftToolBar = bar[2];
        var buttons = new Dictionary<string, UISprite>();
        foreach (var name in new[] { "RescanButton", "BackButton", "SettingButton" })
        {
            // The dictionary's count before each add spaces the buttons 100 pixels apart along the
            // top bar: Rescan at 0, Back at 100 and Setting at 200.
            buttons[name] = _Sprite(name, bar[0], true, buttons.Count * 100);
            buttons[name].depth = 4;
        }

        play.RescanConfirmWindow = _Window<ConfirmWindow>("RescanConfirmWindow", p, buttons["RescanButton"]).gameObject;
        play.BackConfirmWindow = _Window<ConfirmWindow>("BackConfirmWindow", p, buttons["BackButton"]).gameObject;
        // The settings panel is its own confirm window: it ticks the current language on opening.
        var settings = _Window<SettingConfirmWindow>("SettingPanel", p, buttons["SettingButton"]);
        settings.gameObject.AddComponent<UISprite>().alpha = 0.7058824f;
        settings.ChineseToggle = _Node("ChineseToggle", settings.transform).AddComponent<UIToggle>();
        settings.EnglishToggle = _Node("EnglishToggle", settings.transform).AddComponent<UIToggle>();
        // Both toggles share group 1, so ticking one unticks the other.
        settings.ChineseToggle.group = settings.EnglishToggle.group = 1;
        // One object serves as both SettingPanel and SettingConfirmWindow.
        play.SettingPanel = play.SettingConfirmWindow = settings.gameObject;

        play.LangSetConfirmfWindow = _Node("LangSetConfirmWindow", p, 0, 0, 0, false);
        var popup = _Sprite("LangPopup", play.LangSetConfirmfWindow.transform).gameObject.AddComponent<UIPopupList>();
        // The popup starts on the option of the language this prefab is built for.
        popup.value = _T(lang, Statics.LangOptionValue.Chinese, Statics.LangOptionValue.English, Statics.LangOptionValue.Japanese);

        play.ContactConfirmWindow = _Node("ContactConfirmWindow", p, 0, 0, 0, false);
        var contact = play.ContactConfirmWindow.transform;
        play.TelLabel = _Label("TelLabel", contact, _T(lang, "请 输 入 您 的 联 系 电 话 或 邮 箱", "Please enter your phone NO. or Email Box", "Please enter your phone NO. or Email Box"));
        play.ContentLabel = _Label("ContentLabel", contact, _T(lang, "请 输 入 发 送 内 容", "Please enter the contents of the send", "Please enter the contents of the send"));
        var formatError = _Label("FormatErrorLabel", contact, _T(lang, "格 式 错 误", "Format error", "形式エラー"), false);
        _Fade(formatError, playGo, "OnLabelTweenAlphaFinished");
        formatError.alpha = 0.7f;
        play.FormatErrorLabel = formatError.gameObject;
        var sendOk = _Sprite("SendOk", p, false);
        _Fade(sendOk, playGo, "OnTweenAlphaFinished");
        play.SendOk = sendOk.gameObject;
        var sendFailed = _Sprite("SendFailed", p, false);
        _Fade(sendFailed, playGo, "OnTweenAlphaFinished");
        play.SendFailed = sendFailed.gameObject;

        play.UpdateConfirmWindow = _Node("UpdateConfirmWindow", p, 0, 0, 0, false);
        play.NewVersionLabel = _Label("NewVersionLabel", play.UpdateConfirmWindow.transform, "");
        var versionFailed = _Label("VersionFailedLabel", play.UpdateConfirmWindow.transform, _T(lang, "获 取 版 本 失 败", "Failed to get the version", "バージョンの取得に失敗しました"), false);
        // This label reports to the UIManager root with OnAlphaTweenFinished. The other faded
        // popups report to the play panel.
        _Fade(versionFailed, root, "OnAlphaTweenFinished");
        play.VersionFailedLabel = versionFailed.gameObject;

        var desGo = _Node("DesLabelController", t);
        desGo.AddComponent<UIWidget>();
        // The narration is a 30-second placeholder played through the controller's own
        // AudioSource.
        desGo.AddComponent<AudioSource>().clip = new AudioClip("Narration", 30f);
        desGo.AddComponent<DesLabelController>();
        var labels = _Node("Labels", desGo.transform).transform;
        string[] texts =
        {
            _T(lang, "迅 猛 龙 ： 白 垩 纪 的 敏 捷 猎 手 。", "Raptor: a swift hunter of the Cretaceous.", "ラプトル：白亜紀のすばやいハンター。"),
            _T(lang, "三 角 龙 ： 长 着 三 只 角 的 植 食 恐 龙 。", "Triceratops: a plant eater with three horns.", "トリケラトプス：三本の角を持つ草食恐竜。")
        };
        for (int i = 0; i < _dinos.Length; i++)
        {
            // Labels take their names from _dinos and start inactive. Each types its text out when
            // shown and then calls OnTypeWriterFinished on the controller.
            var typewriter = _Label(_dinos[i], labels, texts[i], false).gameObject.AddComponent<TypewriterEffect>();
            typewriter.eventReceiver = desGo;
            typewriter.callWhenFinished = "OnTypeWriterFinished";
        }

        // The record button sits on the bottom bar. Its microphone window starts inactive, with
        // the sprite set to "m_1".
        var record = _Node("RecordButton", bar[1]).AddComponent<RecordButton>();
        record.MicrophoneWindow = _Node("MicrophoneWindow", p, 0, 0, 0, false);
        record.MicrophoneSprite = _Sprite("MicrophoneSprite", record.MicrophoneWindow.transform);
        record.MicrophoneSprite.spriteName = "m_1";

        // The root is registered only after its whole tree is built.
        Engine.Prefab(root);
        return root;
    }
}
