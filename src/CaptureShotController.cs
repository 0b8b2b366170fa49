/*
 * Takes a full-screen screenshot with the play menu hidden, moves the image into the gallery
 * folder held in _savePath, and asks the Android activity to refresh the album. TakeFullScreenShot
 * finds the play menu widget in the current-language UI and starts the coroutine. The coroutine
 * hides that widget while CaptureScreenshot writes a timestamped PNG under persistentDataPath. It
 * then polls until the file exists, copies it to _savePath, deletes the original and calls
 * refreshAlbum through GameManager's Java object. Start must have run first, because both paths
 * are set there.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class CaptureShotController : Single<CaptureShotController>
{
    private UIWidget _PlayMenuPanelWidget;    // PlayMenuPanel的Widget控件
    // 图片保存路径
    private string _savePath;
    private string _defaultPath;
    void Start()
    {
        // 默认截图保存路径
        _defaultPath = Application.persistentDataPath + "/";
        // 截图的保存路径
        _savePath = "/sdcard/DCIM/Camera/";
        // 若文件夹不存在
        if (!Directory.Exists(_savePath))
            // 则创建
            Directory.CreateDirectory(_savePath);
    }

    /// <summary>
    /// 截图功能
    /// </summary>
    public void TakeFullScreenShot()
    {
        _PlayMenuPanelWidget = Single<GameManager>.get.UIManager_CurLang.GetComponentInChildren<PlayMenuPanel>().GetComponent<UIWidget>();
        StartCoroutine(_ITakeFullScreenShot());
    }

    /// <summary>
    /// 截图功能协程
    /// </summary>
    /// <returns></returns>
    IEnumerator _ITakeFullScreenShot()
    {
        _PlayMenuPanelWidget.alpha = 0;

        // 得到图片名字
        string fileName = _GetFileName();
        // 截图并以fileName为文件名保存到默认路径
        Application.CaptureScreenshot(fileName);
        // The capture is taken at the end of the frame, so the menu stays hidden for this one
        // frame and is left out of the image.
        yield return 0;

        _PlayMenuPanelWidget.alpha = 1;

        // 读取文件的路径
        string readPath = _defaultPath + fileName;
        while (!File.Exists(readPath))
        {
            yield return 0;                                     // 等待截图完成,读完图片再删除源文件
        }
        yield return new WaitForSeconds(0.6f);
        string writePath = _savePath + fileName;
        File.WriteAllBytes(writePath, File.ReadAllBytes(readPath));       // 将读到的图片二进制流写入到写入路径下
        File.Delete(readPath);      // 删除源文件

        // 刷新相册
        _RefreshAlbum(writePath);
    }

    /// <summary>
    /// 获取图片名字
    /// </summary>
    /// <returns></returns>
    string _GetFileName()
    {
        System.DateTime t = System.DateTime.Now;
        // 将图片名字设置为 IMG_日期时间
        string fileName = string.Format("IMG_{0:yyyyMMddHHmmssfff}.png", t);
        return fileName;
    }

    void _RefreshAlbum(string imgPath)
    {
        Single<GameManager>.get.javaObject.Call("refreshAlbum", imgPath);
    }
}
