/*
 * Manages the root UI. It starts transparent and becomes visible 0.3 s after Start. StartScan
 * moves the scanner from its start marker to its end marker at constant speed, restarting from the
 * start each time, until StopScan hides it a frame later. Update compares width with height and
 * passes each orientation change to ScanMenuPanel so the help graphic is re-anchored. It also
 * handles the buttons of the automatic update prompt.
 */
using UnityEngine;
using System.Collections;

public class UIManager : Single<UIManager>
{
    public Transform scanner;
    public Transform scannerStartPos;
    public Transform scannerEndPos;
    public Transform[] Vetexes;

    public GameObject AutoVersionCheck;

    /// <summary>
    /// Last orientation passed on. Update calls the change handler only when the measured
    /// orientation differs from this value.
    /// </summary>
    public Enums.ScreenState ScreenState;

    private UIWidget _scannerWidget;
    private UIWidget _selfWidget;
    /// <summary>
    /// Passed as iTween's speed, so the scanner's time per pass depends on the distance between the
    /// two markers.
    /// </summary>
    private float _scannerMoveSpeed = 1f;

    private void Awake()
    {
        base.Awake();

        _selfWidget = GetComponent<UIWidget>();
        // Alpha 0 keeps the whole UI invisible until _IDelayShowUI raises it to 1.
        _selfWidget.alpha = 0f;
        _scannerWidget = scanner.GetComponent<UIWidget>();
    }

    private void Start()
    {
        StartCoroutine(_IDelayShowUI());
    }

    private IEnumerator _IDelayShowUI()
    {
        yield return new WaitForSeconds(0.3f);
        _selfWidget.alpha = 1f;
    }

    public void StartScan()
    {
        StartCoroutine(_IStartScan());
    }

    private IEnumerator _IStartScan()
    {
        yield return 0;
        scanner.position = scannerStartPos.position;
        scanner.gameObject.SetActive(true);
        iTween.MoveTo(
            scanner.gameObject,
            iTween.Hash(
                "position",         scannerEndPos.position,
                "speed",            _scannerMoveSpeed,
                "looptype",         iTween.LoopType.loop,
                "easetype",         iTween.EaseType.linear
            )
        );
    }

    public void StopScan()
    {
        StartCoroutine(_IStopScan());
    }

    private IEnumerator _IStopScan()
    {
        yield return 0;
        scanner.gameObject.SetActive(false);
    }

    public void OnUpdateConfirmButtonClicked()
    {
        AutoVersionCheck.SetActive(false);
        Application.OpenURL(Statics.URL.Download);
    }

    public void OnUpdateCancelButtonClicked()
    {
        AutoVersionCheck.SetActive(false);
    }

    public void OnAlphaTweenFinished(GameObject obj)
    {
        obj.SetActive(false);
    }

    private void Update()
    {
        // A square screen counts as horizontal, the same test ScanMenuPanel uses in Start.
        if (Screen.width < Screen.height)
        {
            if (ScreenState != Enums.ScreenState.Vertical)
            {
                _OnScreenStateChange(Enums.ScreenState.Vertical);
                ScreenState = Enums.ScreenState.Vertical;
            }
        }
        else
        {
            if (ScreenState != Enums.ScreenState.Horizontal)
            {
                _OnScreenStateChange(Enums.ScreenState.Horizontal);
                ScreenState = Enums.ScreenState.Horizontal;
            }
        }
    }

    private void _OnScreenStateChange(Enums.ScreenState state)
    {
        Single<ScanMenuPanel>.get.ChangeGraphicAnchor(state);
    }
}
