/*
 * Slides the top, bottom and left toolbars in and out. Awake looks up, by child name, an in and an
 * out marker and an in and an out container for each bar. Showing a bar reparents it under its in
 * container, waits a frame, jumps that container to the out marker, anchors the bar to it and
 * tweens the container to the in marker over 0.5 s. Hiding does the same with the out container in
 * the opposite direction. One shared state field records the latest call for any bar, and
 * PlayMenuPanel reads it to decide when to show or hide.
 */
using System.Collections;
using UnityEngine;

public class ToolBarController : Single<ToolBarController>
{
    private const float _MoveTime = 0.5f;
    
    public Transform ToolBarPoses;
    public Transform ToolBarContainers;
    public Transform TopToolBar;
    public Transform BottomToolBar;
    public Transform LeftToolBar;

    /// <summary>
    /// Pair of transforms for one bar, used both for the fixed markers and for the moving
    /// containers.
    /// </summary>
    private struct Trans2
    {
        public Transform inPos;
        public Transform outPos;
    }

    private struct Trans4
    {
        public Trans2 top;
        public Trans2 bottom;
        public Trans2 left;
    }

    /// <summary>
    /// _pos holds the fixed marker points, and _container holds the parents that carry the bars
    /// while they tween.
    /// </summary>
    private Trans4 _pos;
    private Trans4 _container;
    private UIWidget _topToolBarWidget;
    private UIWidget _bottomTollBarWidget;
    private UIWidget _leftToolBarWidget;

    /// <summary>
    /// Starts as Hide, so PlayMenuPanel's OnEnable shows the bars the first time it runs.
    /// </summary>
    private Enums.TollBarState _toolBarState = Enums.TollBarState.Hide;

    public Enums.TollBarState toolBarState
    {
        get { return _toolBarState; }
    }

    private void Awake()
    {
        base.Awake();

        // Transform.Find returns null for a missing child, so each of these names must exist under
        // ToolBarPoses or ToolBarContainers.
        _pos.top.inPos = ToolBarPoses.Find("TopInPos");
        _pos.top.outPos = ToolBarPoses.Find("TopOutPos");
        _pos.bottom.inPos = ToolBarPoses.Find("BottomInPos");
        _pos.bottom.outPos = ToolBarPoses.Find("BottomOutPos");
        _pos.left.inPos = ToolBarPoses.Find("LeftInPos");
        _pos.left.outPos = ToolBarPoses.Find("LeftOutPos");

        _container.top.inPos = ToolBarContainers.Find("TopInContainer");
        _container.top.outPos = ToolBarContainers.Find("TopOutContainer");
        _container.bottom.inPos = ToolBarContainers.Find("BottomInContainer");
        _container.bottom.outPos = ToolBarContainers.Find("BottomOutContainer");
        _container.left.inPos = ToolBarContainers.Find("LeftInContainer");
        _container.left.outPos = ToolBarContainers.Find("LeftOutContainer");

        _topToolBarWidget = TopToolBar.GetComponent<UIWidget>();
        _bottomTollBarWidget = BottomToolBar.GetComponent<UIWidget>();
        _leftToolBarWidget = LeftToolBar.GetComponent<UIWidget>();
    }

    public void ShowTopToolBar()
    {
        // The state changes at once, before the coroutine moves anything, so a check right after
        // this call sees Show while the bar is still at its out position.
        _toolBarState = Enums.TollBarState.Show;
        StartCoroutine(_IShowTopTollBar());
    }

    private IEnumerator _IShowTopTollBar()
    {
        TopToolBar.SetParent(_container.top.inPos);
        yield return 0;
        // Starting the container at the out marker makes the bar travel from there to the in
        // marker instead of appearing at the end point.
        _container.top.inPos.position = _pos.top.outPos.position;
        // Anchoring the widget to the container lets it follow the container's tween.
        _topToolBarWidget.SetAnchor(_container.top.inPos);
        iTween.MoveTo(_container.top.inPos.gameObject, _pos.top.inPos.position, _MoveTime);
    }

    public void HideTopToolBar()
    {
        _toolBarState = Enums.TollBarState.Hide;
        StartCoroutine(_IHideTopToolBar());
    }

    private IEnumerator _IHideTopToolBar()
    {
        // Show and hide move different containers, so a hide tween and a show tween never act on
        // the same object.
        TopToolBar.SetParent(_container.top.outPos);
        yield return 0;
        _container.top.outPos.position = _pos.top.inPos.position;
        _topToolBarWidget.SetAnchor(_container.top.outPos);
        iTween.MoveTo(_container.top.outPos.gameObject, _pos.top.outPos.position, _MoveTime);
    }

    public void ShowBottomToolBar()
    {
        _toolBarState = Enums.TollBarState.Show;
        StartCoroutine(_IShowBottomTollBar());
    }

    private IEnumerator _IShowBottomTollBar()
    {
        BottomToolBar.SetParent(_container.bottom.inPos);
        yield return 0;
        _container.bottom.inPos.position = _pos.bottom.outPos.position;
        _bottomTollBarWidget.SetAnchor(_container.bottom.inPos);
        iTween.MoveTo(_container.bottom.inPos.gameObject, _pos.bottom.inPos.position, _MoveTime);
    }

    public void HideBottomToolBar()
    {
        _toolBarState = Enums.TollBarState.Hide;
        StartCoroutine(_IHideBottomTollBar());
    }

    private IEnumerator _IHideBottomTollBar()
    {
        BottomToolBar.SetParent(_container.bottom.outPos);
        yield return 0;
        _container.bottom.outPos.position = _pos.bottom.inPos.position;
        _bottomTollBarWidget.SetAnchor(_container.bottom.outPos);
        iTween.MoveTo(_container.bottom.outPos.gameObject, _pos.bottom.outPos.position, _MoveTime);
    }

    public void ShowLeftToolBar()
    {
        _toolBarState = Enums.TollBarState.Show;
        StartCoroutine(_ShowLeftToolBar());
    }

    private IEnumerator _ShowLeftToolBar()
    {
        LeftToolBar.SetParent(_container.left.inPos);
        yield return 0;
        _container.left.inPos.position = _pos.left.outPos.position;
        _leftToolBarWidget.SetAnchor(_container.left.inPos);
        iTween.MoveTo(_container.left.inPos.gameObject, _pos.left.inPos.position, _MoveTime);
    }

    public void HideLeftToolBar()
    {
        _toolBarState = Enums.TollBarState.Hide;
        StartCoroutine(_HideLeftToolBar());
    }

    private IEnumerator _HideLeftToolBar()
    {
        LeftToolBar.SetParent(_container.left.outPos);
        yield return 0;
        _container.left.outPos.position = _pos.left.inPos.position;
        _leftToolBarWidget.SetAnchor(_container.left.outPos);
        iTween.MoveTo(_container.left.outPos.gameObject, _pos.left.outPos.position, _MoveTime);
    }

    /// <summary>
    /// Only calls the base, which clears the singleton slot.
    /// </summary>
    public void OnDisable()
    {
        base.OnDisable();
    }
}
