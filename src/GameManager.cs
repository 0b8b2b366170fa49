/*
 * Central singleton for the AR session. It holds scene references, builds the UI prefab for the
 * current language, checks the server version, and switches between scanning and playing. Start
 * takes the current Android activity for Java calls, builds the UI, then enters Scanning a frame
 * later and fetches the version. SetActiveDragon launches a flying rock toward a newly detected
 * dragon and enters Playing. SetLang replaces the whole UI hierarchy with another language's
 * prefab.
 */
using UnityEngine;
using System.Collections;
using Vuforia;
using LitJson;
using System;

public class GameManager : Single<GameManager>
{
	public Camera ARCamera;
	public Camera NGUICamera;
	public Transform ActiveTrans;			// 激活的龙的父节点
	public GameObject UIManager_Chinese_Prefab;
	public GameObject UIManager_English_Prefab;
	public GameObject UIManager_Japanese_Prefab;
	[HideInInspector]
	public GameObject UIManager_CurLang;

	public GameObject ExplodeRockPrefab;
	public GameObject FlyingRockPrefab;
    public GameObject[] DisappearPrefabs;          // 暴击消失特效预设
	public float reScanTime;
	public UIPanel UIRoot;							// UIRoot

	private Dragon _activeDragon;
	private Enums.GameState _gameState;
	private AndroidJavaObject _javaObject;
	private string _version;

	public Dragon activeDragon{
		get { return _activeDragon; }
	}

	public Enums.GameState gameState{
		get { return _gameState; }
	}

	public AndroidJavaObject javaObject{
		get { return _javaObject; }
    }

    public string Version {
        get { return _version; }
    }

	void Start()
	{
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		_javaObject = jc.GetStatic<AndroidJavaObject>("currentActivity");
		// Only Chinese, English and Japanese have prefabs, and the lines after the switch need one
		// of them to have been created.
		switch(Statics.Lang.Current)
		{
			case Enums.Language.Chinese:
				UIManager_CurLang = (GameObject)Instantiate(UIManager_Chinese_Prefab);
				break;
			case Enums.Language.English:
				UIManager_CurLang = (GameObject)Instantiate(UIManager_English_Prefab);
				break;
			case Enums.Language.Japanese:
				UIManager_CurLang = (GameObject)Instantiate(UIManager_Japanese_Prefab);
				break;
		}
		UIManager_CurLang.GetComponent<UIWidget>().SetAnchor(UIRoot.gameObject);
		UIManager_CurLang.SetActive(true);

		StartCoroutine(_IStart());
        StartCoroutine(_AutoCheckVersion());
	}

    IEnumerator _AutoCheckVersion() {
        yield return IGetVersion();

        // The update prompt shows only when the fetched version parses above this build's
        // Statics.Config.Version. A network error skips the comparison.
        if (_version != Statics.Error.Net)
        {
            // Both strings must parse as floats; for example, build "1.2" and server "1.3" show
            // the update prompt.
            if (float.Parse(Statics.Config.Version) < float.Parse(_version))
            {
                Single<UIManager>.get.AutoVersionCheck.SetActive(true);
            }
        }
    }

	public IEnumerator IGetVersion()
	{
        WWW www = new WWW("http://www.dinotoys.example/MobileGame/index.php/DinoPark/Utils/getVersion?platform=android");
		yield return www;
        // Any request error stores the marker Statics.Error.Net instead of a version.
        if (www.error != null) {
            _version = Statics.Error.Net;
        }else{
            // The response is JSON, and its Statics.Key.Version field is stored as a string.
            JsonData jd = JsonMapper.ToObject(www.text);
            _version = jd[Statics.Key.Version].ToString();
        }
	}

	IEnumerator _IStart()
	{
		// 加一帧延迟，确保UI已经挂上AnchorCamera
		yield return 0;
		
		SetGameState(Enums.GameState.Scanning);
	}

	public void SetActiveDragon(Dragon dragon)
	{
        FlyingRock fr;
        float z = 150f;         // 飞行岩石起点的Z值，默认150
        if (dragon.objEffect != null)
        {
            // The rock spawns at 100000 on each axis and is moved to its start point a few lines
            // below.
            fr = (Instantiate(dragon.objEffect.FlyingRockPrefab, Vector3.one * 100000, transform.rotation) as GameObject).GetComponent<FlyingRock>();
            z = dragon.objEffect.z;
        }else{
            fr = (Instantiate(FlyingRockPrefab, Vector3.one * 100000, transform.rotation) as GameObject).GetComponent<FlyingRock>();
        }
		// The start point is one of four UIManager.Vetexes, picked by Random.Range(0, 4), mapped
		// from NGUI screen space into AR world space at depth z. That depth is 150 unless the
		// dragon's ObjEffect gives one.
		Vector3 endPos = NGUICamera.WorldToScreenPoint(Single<UIManager>.get.Vetexes[UnityEngine.Random.Range(0, 4)].position);
        endPos.z = z;
		endPos = ARCamera.ScreenToWorldPoint(endPos);
		fr.transform.position = endPos;
		fr.SetTarget(dragon.transform);

		// The state changes before _activeDragon is assigned, so the reset inside SetGameState
		// hits the previous dragon, not this one.
		SetGameState(Enums.GameState.Playing);
		_activeDragon = dragon;
	}

	public void SetGameState(Enums.GameState newGameState)
	{
		// Repeating the current state does nothing, so no dragon is reset and the tracker is left
		// as it is.
		if(_gameState == newGameState)
		{
			return;
		}
		_ResetActiveDragon();
		switch(newGameState)
		{
			case Enums.GameState.Scanning:
				// Scanning runs the object tracker with the scan menu; Playing stops it and shows
				// the play menu.
				TrackerManager.Instance.GetTracker<ObjectTracker>().Start();
				Single<PlayMenuPanel>.get.enabled = false;
				Single<ScanMenuPanel>.get.enabled = true;
				Single<DesLabelController>.get.Reset();
				Single<UIManager>.get.StartScan();
				break;

			case Enums.GameState.Playing:
				TrackerManager.Instance.GetTracker<ObjectTracker>().Stop();
				Single<PlayMenuPanel>.get.enabled = true;
				Single<ScanMenuPanel>.get.enabled = false;
				Single<DesLabelController>.get.Reset();
				Single<UIManager>.get.StopScan();
				break;
		}
		_gameState = newGameState;
	}

	void _ResetActiveDragon()
	{
		// Unity's bool conversion also treats a destroyed dragon as absent.
		if(_activeDragon)
		{
			_activeDragon.ResetToOriginal();
			_activeDragon = null;
		}
	}

	public void SetLang(Enums.Language lang)
	{
		if(Statics.Lang.Current == lang)
		{
			return;
		}
		StartCoroutine(_ISetLang(lang));
	}

	IEnumerator _ISetLang(Enums.Language lang)
	{
		// HideToolBars会有颜色渐变效果
		UIManager_CurLang.GetComponentInChildren<PlayMenuPanel>().HideToolBars();
		// HideToolBars gets 0.1 s before the old UI is deactivated and destroyed. The extra frame
		// lets Destroy finish before the new prefab appears.
		yield return new WaitForSeconds(0.1f);
		UIManager_CurLang.SetActive(false);
		Destroy(UIManager_CurLang);
		yield return 0;

		switch(lang)
		{
			case Enums.Language.Chinese:
				UIManager_CurLang = (GameObject)Instantiate(UIManager_Chinese_Prefab);
				break;
			case Enums.Language.English:
				UIManager_CurLang = (GameObject)Instantiate(UIManager_English_Prefab);
				break;
			case Enums.Language.Japanese:
				UIManager_CurLang = (GameObject)Instantiate(UIManager_Japanese_Prefab);
				break;
		}
		UIManager_CurLang.GetComponent<UIWidget>().SetAnchor(UIRoot.gameObject);
		UIManager_CurLang.SetActive(true);
		// The new UI opens in play mode: scan label hidden, scan menu off, play menu on.
		UIManager_CurLang.GetComponentInChildren<ScanLabel>(true).gameObject.SetActive(false);
		UIManager_CurLang.GetComponentInChildren<ScanMenuPanel>(true).enabled = false;
		UIManager_CurLang.GetComponentInChildren<PlayMenuPanel>(true).enabled = true;

		Statics.Lang.Current = lang;
	}

	public void OnApplicationQuit()
	{
		// Umeng统计信息
		Umeng.GA.FinishLevel("StartLevel_0");
	}
}
