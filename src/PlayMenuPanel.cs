/*
 * Runs the play screen's overlay. Each frame, a touch resets an idle timer and brings hidden
 * toolbars back, and six seconds with no touch while the bars are shown slides them away through
 * the ToolBarController singleton. Button handlers open, toggle or close confirm windows. Opening
 * a sub-window sets the setting panel's sprite alpha to 0, and closing it puts the alpha back to
 * 0.7058824. Two coroutines do network work: the about dialog fetches the version through
 * GameManager when the cached one is the network-error marker, and the contact form posts its
 * fields at most once per ten seconds after a success.
 */
using System.Collections;
using UnityEngine;

public class PlayMenuPanel : Single<PlayMenuPanel>
{
    /// <summary>
    /// Seconds without a touch, counted only while the toolbars are shown, before they are hidden.
    /// </summary>
    private const float _hideToolBarTime = 6f;

    private float _idleTimer;
    /// <summary>
    /// Time.time of the last successful send. It starts at 0, so the first send is allowed only
    /// once the game has run more than ten seconds.
    /// </summary>
    private float _prevSendTime;

    public AudioClip shutterAudio;

    public GameObject RescanConfirmWindow;
    public GameObject BackConfirmWindow;
    public GameObject SettingConfirmWindow;
    public GameObject SettingPanel;
    public GameObject LangSetConfirmfWindow;
    public GameObject ContactConfirmWindow;
    public GameObject SendOk;
    public GameObject SendFailed;
    public GameObject UpdateConfirmWindow;
    public GameObject VersionFailedLabel;
    public GameObject FormatErrorLabel;

    public UILabel TelLabel;
    public UILabel ContentLabel;
    public UILabel NewVersionLabel;

    /// <summary>
    /// When true, touches still reset the idle timer but do not bring hidden toolbars back.
    /// </summary>
    public bool IsInputting;

    private void Update()
    {
        if (Input.touchCount > 0)
        {
            _idleTimer = 0f;

            // The check reads the state of the last show or hide call, which changes before any
            // bar has finished moving.
            if (!IsInputting && Single<ToolBarController>.get.toolBarState == Enums.TollBarState.Hide)
            {
                ShowToolbars();
            }
        }
        else
        {
            // Holding the timer at zero while the bars are hidden makes the count start fresh when
            // they appear. For example, bars shown at t=10 with no touches hide at about t=16.
            if (Single<ToolBarController>.get.toolBarState == Enums.TollBarState.Hide)
            {
                _idleTimer = 0f;
            }
            else
            {
                _idleTimer += Time.deltaTime;
                if (_idleTimer > _hideToolBarTime)
                {
                    HideToolBars();
                }
            }
        }
    }

    public void ShowToolbars()
    {
        Single<ToolBarController>.get.ShowTopToolBar();
        Single<ToolBarController>.get.ShowBottomToolBar();
        Single<ToolBarController>.get.ShowLeftToolBar();
    }

    public void HideToolBars()
    {
        Single<ToolBarController>.get.HideTopToolBar();
        Single<ToolBarController>.get.HideBottomToolBar();
        Single<ToolBarController>.get.HideLeftToolBar();
    }

    public void OnBackButtonClicked()
    {
        // Toggles, so a second tap on the back button closes the window without quitting.
        BackConfirmWindow.SetActive(!BackConfirmWindow.activeSelf);
    }

    public void OnBackConfirmButtonClicked()
    {
        BackConfirmWindow.SetActive(false);
        Application.Quit();
    }

    public void OnBackCancelButtonClicked()
    {
        BackConfirmWindow.SetActive(false);
    }

    public void OnRescanButtonClicked()
    {
        RescanConfirmWindow.SetActive(!RescanConfirmWindow.activeSelf);
    }

    public void OnRescanConfirmButtonClicked()
    {
        Single<GameManager>.get.reScanTime = Time.time;
        RescanConfirmWindow.SetActive(false);
        Single<GameManager>.get.SetGameState(Enums.GameState.Scanning);
    }

    public void OnRescanCancelButtonClicked()
    {
        RescanConfirmWindow.SetActive(false);
    }

    public void OnSettingButtonClicked()
    {
        SettingPanel.SetActive(!SettingPanel.activeSelf);
    }

    public void OnSettingCancelButtonClicked()
    {
        SettingConfirmWindow.SetActive(false);
    }

    public void OnDescriptButtonClicked()
    {
        Single<DesLabelController>.get.Show();
    }

    public void OnCaptureButtonClicked()
    {
        AudioSource.PlayClipAtPoint(shutterAudio, Single<GameManager>.get.ARCamera.transform.position);
        Single<CaptureShotController>.get.TakeFullScreenShot();
    }

    public void OnRepeatButtonClicked()
    {
        Single<RecordAudioController>.get.Play();
    }

    public void OnLangSetButtonClicked()
    {
        // Alpha 0 blanks the setting panel's sprite while the language window is up. The language
        // confirm and cancel handlers set it back to 0.7058824.
        SettingPanel.GetComponent<UISprite>().alpha = 0f;
        LangSetConfirmfWindow.SetActive(true);
    }

    public void OnContactButtonClicked()
    {
        SettingPanel.GetComponent<UISprite>().alpha = 0f;
        ContactConfirmWindow.SetActive(true);
        // While the bars stay hidden, Update keeps the idle timer at zero, and a touch shows them
        // again unless IsInputting is set.
        HideToolBars();

        if (Single<DesLabelController>.get.IsShowing)
        {
            Single<DesLabelController>.get.Show();
        }
    }

    public void OnAboutButtonClicked()
    {
        // Clears a failure message left from an earlier attempt before trying again.
        VersionFailedLabel.SetActive(false);
        StartCoroutine(_IOnAboutButtonClicked());
    }

    private IEnumerator _IOnAboutButtonClicked()
    {
        SettingPanel.GetComponent<UISprite>().alpha = 0f;
        UpdateConfirmWindow.SetActive(true);

        // The network-error marker means no version is cached, so one fetch is made and waited on.
        // If it fails again, NewVersionLabel keeps its old text and the failure label is shown.
        if (Single<GameManager>.get.Version == Statics.Error.Net)
        {
            yield return Single<GameManager>.get.IGetVersion();

            if (Single<GameManager>.get.Version == Statics.Error.Net)
            {
                VersionFailedLabel.SetActive(true);
            }
            else
            {
                NewVersionLabel.text = Single<GameManager>.get.Version;
            }
        }
        else
        {
            NewVersionLabel.text = Single<GameManager>.get.Version;
        }
    }

    public void OnExitButtonClicked()
    {
        Application.Quit();
    }

    public void OnLangConfirmButtonClicked(GameObject popUpList)
    {
        SettingPanel.GetComponent<UISprite>().alpha = 0.7058824f;
        LangSetConfirmfWindow.SetActive(false);

        string value = popUpList.GetComponent<UIPopupList>().value;
        // Option text that matches none of the three cases leaves the language unchanged.
        switch (value)
        {
            case Statics.LangOptionValue.Chinese:
                Single<GameManager>.get.SetLang(Enums.Language.Chinese);
                break;
            case Statics.LangOptionValue.English:
                Single<GameManager>.get.SetLang(Enums.Language.English);
                break;
            case Statics.LangOptionValue.Japanese:
                Single<GameManager>.get.SetLang(Enums.Language.Japanese);
                break;
        }
    }

    public void OnLangCancelButtonClicke(GameObject popUpList)
    {
        // The popup sprite is blanked while its value is put back to the current language, then
        // shown at full alpha, so the cancelled choice does not stay selected.
        popUpList.GetComponent<UISprite>().alpha = 0f;

        switch (Statics.Lang.Current)
        {
            case Enums.Language.Chinese:
                popUpList.GetComponent<UIPopupList>().value = Statics.LangOptionValue.Chinese;
                break;
            case Enums.Language.English:
                popUpList.GetComponent<UIPopupList>().value = Statics.LangOptionValue.English;
                break;
            case Enums.Language.Japanese:
                popUpList.GetComponent<UIPopupList>().value = Statics.LangOptionValue.Japanese;
                break;
        }

        popUpList.GetComponent<UISprite>().alpha = 1f;

        SettingPanel.GetComponent<UISprite>().alpha = 0.7058824f;
        LangSetConfirmfWindow.SetActive(false);
    }

    public void OnSettingCloseButtonClicked()
    {
        SettingPanel.SetActive(false);
    }

    public void OnUpdateCloseButtonClicked()
    {
        SettingPanel.GetComponent<UISprite>().alpha = 0.7058824f;
        UpdateConfirmWindow.SetActive(false);
    }

    public void OnSendEmailButtonClicked()
    {
        StartCoroutine(_ISendEmail());
    }

    private IEnumerator _ISendEmail()
    {
        const string receiver = Statics.Config.ReceiverEmail;

        string tel = TelLabel.text.Trim();
        string content = ContentLabel.text.Trim();

        // Strips the two placeholder prompt texts so that an untouched field counts as empty.
        tel = tel.Replace("请 输 入 您 的 联 系 电 话 或 邮 箱", string.Empty);
        tel = tel.Replace("Please enter your phone NO. or Email Box", string.Empty);
        content = content.Replace("请 输 入 发 送 内 容", string.Empty);
        content = content.Replace("Please enter the contents of the send", string.Empty);

        // Rejected only when both fields are under seven characters. A 6-character phone with an
        // empty message fails, but an 8-character phone with no message is sent.
        if (tel.Length < 7 && content.Length < 7)
        {
            FormatErrorLabel.SetActive(true);
            yield break;
        }

        // The form closes before the interval check. A send blocked by the ten-second limit
        // therefore closes with neither the success nor the failure message.
        SettingPanel.GetComponent<UISprite>().alpha = 0.7058824f;
        ContactConfirmWindow.SetActive(false);

        var form = new WWWForm();
        const float minSendInterval = 10f;
        // A success at t=100 blocks further sends until t is past 110. A failure leaves
        // _prevSendTime unchanged, so a retry can go out at once.
        if ((Time.time - _prevSendTime) > minSendInterval)
        {
            form.AddField(Statics.FormField.Receiver, receiver, System.Text.Encoding.UTF8);
            form.AddField(Statics.FormField.Tel, tel, System.Text.Encoding.UTF8);
            form.AddField(Statics.FormField.Content, content, System.Text.Encoding.UTF8);

            var www = new WWW(Statics.URL.Email, form);

            yield return www;

            if (www.error != null)
            {
                SendFailed.SetActive(true);
            }
            else
            {
                _prevSendTime = Time.time;
                SendOk.SetActive(true);
            }
            www.Dispose();
        }
    }

    public void OnCountactCloseButtonClicked()
    {
        SettingPanel.GetComponent<UISprite>().alpha = 0.7058824f;
        ContactConfirmWindow.SetActive(false);
    }

    /// <summary>
    /// Tween-finished callback: deactivates the object, re-enables its TweenAlpha and puts the
    /// sprite alpha back to 1, ready for the next time the object is shown.
    /// </summary>
    public void OnTweenAlphaFinished(GameObject obj)
    {
        obj.SetActive(false);
        obj.GetComponent<TweenAlpha>().enabled = true;
        obj.GetComponent<UISprite>().alpha = 1f;
    }

    /// <summary>
    /// Same as OnTweenAlphaFinished, except the label's resting alpha is 0.7.
    /// </summary>
    public void OnLabelTweenAlphaFinished(GameObject obj)
    {
        obj.SetActive(false);
        obj.GetComponent<TweenAlpha>().enabled = true;
        obj.GetComponent<UILabel>().alpha = 0.7f;
    }

    public void OnUpdateButtonClicked()
    {
        SettingPanel.GetComponent<UISprite>().alpha = 0.7058824f;
        UpdateConfirmWindow.SetActive(false);
        Application.OpenURL(Statics.URL.Download);
    }

    public void OnEnable()
    {
        // The base call registers this panel as the singleton instance.
        base.OnEnable();

        if (Single<ToolBarController>.get.toolBarState == Enums.TollBarState.Hide)
        {
            _idleTimer = 0f;
            ShowToolbars();
        }
    }

    public void OnDisable()
    {
        base.OnDisable();

        // get falls back to a scene search, which finds nothing when no active ToolBarController
        // exists, so this returns early instead of hiding.
        if (Single<ToolBarController>.get == null)
            return;

        if (Single<ToolBarController>.get.toolBarState == Enums.TollBarState.Show)
        {
            HideToolBars();
        }
    }

    public void OnPrivacyLabelClicked()
    {
        Application.OpenURL(Statics.URL.Privacy);
    }
}
