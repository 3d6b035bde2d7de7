/*
 * Loads images by URL through one shared loader object, with a PNG cache on disk and one texture
 * per URL kept in memory. DownTexture records each request in dataDic. A coroutine, started when
 * the loader is first used, handles the waiting entries in passes: it reads the cache file or else
 * downloads the image and saves it, then notifies the waiters. Entries stay in dataDic, so a URL
 * that has already loaded is answered at once.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class TextureTool : MonoBehaviour
{
    private static TextureTool mInstance;
    private static TextureTool Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new GameObject("TextureTool").AddComponent<TextureTool>();
                mInstance.Init();
            }
            return mInstance;

        }
    }
    private void Init()
    {
        path = Application.persistentDataPath + "/ImageCache/";
        HowinLog.Log("ImageCachePath", path);
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        StartCoroutine(UpdateDown());
    }

    private Dictionary<string, DownTextureVO> dataDic = new Dictionary<string, DownTextureVO>();
    private List<DownTextureVO> dataList = new List<DownTextureVO>();
    private string path;

    public static void DownTexture(string url, IDownTexture callback)
    {
        Instance.AddDownTexture(url, callback);
    }
    private void AddDownTexture(string url, IDownTexture callback)
    {
        HowinLog.Log("AddDownTexture", url, callback);
        if (string.IsNullOrEmpty(url))
        {
            // A null or empty URL gets a null texture at once, and nothing is queued.
            if (callback != null) callback.TextureComplete(url, null);
            return;
        }
        DownTextureVO vo;
        if (dataDic.TryGetValue(url, out vo))
        {
            vo.AddCallback(callback);
            // If this URL has already loaded, the new waiter is served now instead of on the next
            // pass.
            if (vo.HasTexture) vo.SendCallback();
        }
        else
        {
            // New URLs go only into dataDic, and the loop sees them when it rebuilds dataList at
            // the end of a pass. Three requests for one URL before then share a single download,
            // and all three are notified.
            dataDic.Add(url, new DownTextureVO(path, url, callback));
        }
    }

    private IEnumerator UpdateDown()
    {
        while (true)
        {
            yield return 1;
            // dataList is a snapshot that is walked across yields. Enumerating dataDic here would
            // throw if a request added an entry during a download.
            for (int i = 0; i < dataList.Count; i++)
            {
                DownTextureVO vo = dataList[i];
                if (vo.HasTexture) { vo.SendCallback();continue; }
                WWW www = null;
                Texture2D texture = null;
                if (System.IO.File.Exists(vo.Path))
                {
                    www = new WWW(vo.Path);
                    yield return www;

                    if (string.IsNullOrEmpty(www.error))
                    {
                        texture = www.texture;
                        HowinLog.Log("WWW file Complete");
                    }
                    else
                    {
                        www.Dispose();
                        www = null;
                    }
                }
                if (www == null)
                {
                    HowinLog.Log("WWW www start " + vo.Url);
                    www = new WWW(vo.Url);
                    yield return www;
                    if (string.IsNullOrEmpty(www.error))
                    {
                        texture = www.texture;
                        yield return 1;
                        System.IO.File.WriteAllBytes(vo.Path, texture.EncodeToPNG());// 保存头像到本地的具体路径
                        HowinLog.Log("WWW www Complete");
                    }
                    else
                    {
                        HowinLog.Log("WWW www Error ");
                    }
                }
                www.Dispose();
                // After a failed download the waiters get null and are cleared, so the URL is
                // tried again only once a new callback arrives.
                vo.SendCallback(texture);
            }
            dataList.Clear();
            foreach (var item in dataDic)
            {
                DownTextureVO vo = item.Value;
                if (vo.HasCallback) dataList.Add(vo);
            }
        }
    }
}
