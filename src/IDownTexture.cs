using UnityEngine;

/// <summary>
/// 用来接收自定义广告图片的接口
/// </summary>
public interface IDownTexture {
    /// <summary>
    /// 接口是否处于激活状态
    /// </summary>
    /// <returns></returns>
    bool IsActive();

    /// <summary>
    /// 当图片请求完成时，回调用的方法
    /// </summary>
    /// <param name="url">图片URL</param>
    /// <param name="data">广告图片数据</param>
    void TextureComplete(string url, Texture2D data);
}
