/*
 * Controls the scan screen. Enabling it shows the scan and help labels, and disabling it hides
 * them along with the help graphic. The help button toggles the graphic, and _isGraphicShowing
 * records its state so that closing or disabling can reset it. At start, and whenever UIManager
 * reports an orientation change, a coroutine moves the graphic. In portrait it goes under the
 * centre anchor and in landscape under the top anchor: the coroutine reparents it, waits a frame,
 * then places and anchors it there.
 */
using System.Collections;
using UnityEngine;

public class ScanMenuPanel : Single<ScanMenuPanel>
{
    public GameObject Graphic;
    public GameObject ScanLabel;
    public GameObject HelpLabel;

    public Transform GraphicCenterPos;
    public Transform GraphicTopPos;

    private bool _isGraphicShowing;

    private void Start()
    {
        // A square screen counts as horizontal, the same test UIManager uses.
        if (Screen.width < Screen.height)
        {
            _InitGraphicAnchor(Enums.ScreenState.Vertical);
        }
        else
        {
            _InitGraphicAnchor(Enums.ScreenState.Horizontal);
        }
    }

    public void OnEnable()
    {
        base.OnEnable();

        ScanLabel.SetActive(true);
        HelpLabel.SetActive(true);
    }

    public void OnDisable()
    {
        base.OnDisable();

        ScanLabel.SetActive(false);
        HelpLabel.SetActive(false);
        Graphic.SetActive(false);
        // Resetting the flag makes the next help click show the graphic instead of toggling it
        // off.
        _isGraphicShowing = false;
    }

    public void OnHelpButtonClicked()
    {
        _ShowGraphic();
    }

    private void _ShowGraphic()
    {
        _isGraphicShowing = !_isGraphicShowing;
        Graphic.SetActive(_isGraphicShowing);
    }

    public void OnGraphicCloseButtonClicked()
    {
        _isGraphicShowing = false;
        Graphic.SetActive(false);
    }

    public void OnHelpLinkButtonClicked()
    {
        Application.OpenURL(Statics.URL.Help);
    }

    private IEnumerator _ISetGraphicAnchor(Enums.ScreenState state)
    {
        switch (state)
        {
            case Enums.ScreenState.Vertical:
                Graphic.transform.SetParent(GraphicCenterPos);
                // The position copy and anchoring happen one frame after the reparenting.
                yield return 0;
                Graphic.transform.position = GraphicCenterPos.position;
                Graphic.GetComponent<UIWidget>().SetAnchor(GraphicCenterPos);
                break;
            case Enums.ScreenState.Horizontal:
                Graphic.transform.SetParent(GraphicTopPos);
                yield return 0;
                Graphic.transform.position = GraphicTopPos.position;
                Graphic.GetComponent<UIWidget>().SetAnchor(GraphicTopPos);
                break;
        }
    }

    private void _InitGraphicAnchor(Enums.ScreenState state)
    {
        StartCoroutine(_ISetGraphicAnchor(state));
    }

    public void ChangeGraphicAnchor(Enums.ScreenState state)
    {
        StartCoroutine(_ISetGraphicAnchor(state));
    }
}
