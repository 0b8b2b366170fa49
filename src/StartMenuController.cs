/*
 * Runs the start screen. It loads the saved or system language, writes the version caption in that
 * language, starts analytics, and after 0.2 s begins loading the play scene with activation held
 * back. Update eases the progress bar toward 0.9 while loading and toward 0.95 once the load is
 * ready. It hides the mask after 4 s of play time and activates the scene after 7 s.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class StartMenuController : Single<StartMenuController>
{
    private AsyncOperation _op;
    private const float _Speed = 1f;

    public UISlider Process;
    public GameObject LoadMask;
    public UILabel Label_VText;

    private void Start()
    {
        // Init must run before Current is read here, or Current holds the enum's default value.
        Statics.Lang.Init();
        StartCoroutine(_IStartLoadPlaySceneAsync());

        switch (Statics.Lang.Current)
        {
            case Enums.Language.Chinese:
                Label_VText.text = "当 前 版 本 :";
                break;
            case Enums.Language.English:
                Label_VText.text = "Current Version :";
                break;
            case Enums.Language.Japanese:
                Label_VText.text = "現在のバージョン :";
                break;
        }

        Umeng.Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", "com.renrarix.WanmeiDino");
        Umeng.GA.StartLevel("StartLevel_0");
    }

    private IEnumerator _IStartLoadPlaySceneAsync()
    {
        yield return new WaitForSeconds(0.2f);

        _op = SceneManager.LoadSceneAsync(Statics.Scene.Play);
        _op.allowSceneActivation = false;
    }

    private void Update()
    {
        // Unity holds a load with activation disabled at progress 0.9, so reaching 0.89 marks it
        // ready.
        if (_op == null || _op.progress < 0.89f)
        {
            // Lerp with t equal to deltaTime closes about one sixtieth of the gap per frame at 60
            // fps, so the bar approaches 0.9 without reaching it.
            Process.value = Mathf.Lerp(Process.value, 0.9f,  _Speed * Time.deltaTime);
        }
        else
        {
            Process.value = Mathf.Lerp(Process.value, 0.95f, _Speed * Time.deltaTime);
            if (!_op.allowSceneActivation)
            {
                // Time.time counts from app start, so activation waits until 7 s have passed even
                // when loading finishes sooner.
                if (Time.time > 7f)
                {
                    LoadMask.SetActive(false);
                    _op.allowSceneActivation = true;
                    if (Process.value < 0.95f)
                    {
                        Process.value = 0.95f;
                    }
                }
                else if (Time.time > 4f)
                {
                    LoadMask.SetActive(false);
                }
            }
        }
    }
}
