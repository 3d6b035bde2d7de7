/*
 * Tracks one image request per URL: the URL, its cache file path, the texture once loaded, and the
 * callers waiting for it. Waiters are queued by AddCallback, and SendCallback passes the texture
 * to each one that is still active and then drops it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DownTextureVO
{
    private string url;
    private string path;
    private Texture2D texture;

    private List<IDownTexture> callbackList = new List<IDownTexture>();
    private List<IDownTexture> sendList = new List<IDownTexture>();

    public DownTextureVO(string path, string url, IDownTexture callback)
    {
        this.url = url;
        // The hash code is joined straight onto the prefix, so the caller must pass a directory
        // path that already ends in a separator.
        this.path = path + url.GetHashCode();
        AddCallback(callback);
    }

    public string Path
    {
        get { return path; }
    }

    public string Url
    {
        get { return url; }
    }

    public bool HasCallback
    {
        get { return callbackList != null && callbackList.Count > 0; }
    }

    public void AddCallback(IDownTexture callback)
    {
        if (callback == null) return;
        // A callback that is already queued is not added a second time.
        if (callbackList.Count == 0 || callbackList.IndexOf(callback) == -1)
        {
            callbackList.Add(callback);
        }
    }

    public bool HasTexture
    {
        get { return texture != null; }
    }

    public void SendCallback(Texture2D texture)
    {
        // A null texture, as after a failed load, keeps any earlier texture, but the waiters are
        // still called.
        if (texture != null) this.texture = texture;
        SendCallback();
    }
    public void SendCallback()
    {
        if (!HasCallback) return;
        // The waiters move to a second list and the queue is emptied before any are called, so a
        // callback that makes a new request adds to an empty queue, not to the list being walked.
        sendList.Clear();
        sendList.AddRange(callbackList);
        callbackList.Clear();
        for (int i = 0; i < sendList.Count; i++)
        {
            IDownTexture idt = sendList[i];
            if (idt != null && idt.IsActive())
            {
                idt.TextureComplete(url, texture);
            }
        }
    }
}
