/*
 * Loads images from URLs into UI Image or RawImage components, saving each download as a PNG in a
 * cache folder under the persistent data path so that later requests for the same URL read the
 * file instead. Instance creates the single component on a new GameObject and sets up the cache
 * folder before first use. Each public Set method hides the target and starts either a download or
 * a local-load coroutine, depending on whether the cache file exists. The coroutine shows the
 * target again once it assigns an image. Sprites made here are tracked, so replacing one destroys
 * the old sprite and its texture.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 异步下载、缓存图片
/// 下载完成后存储到本地，部分文件可根据系统进行本地保存
/// iPhone平台存储的服务器地址为 /var/mobile/Containers/Data/Application/应用程序ID/Documents/ ***
/// Android平台存储的服务器地址为 /data/data/应用程序ID/files/ ***
/// </summary>
public class AsyncImageDownload : MonoBehaviour
{
    /// <summary>
    /// Cache folder with a trailing slash. Only Instance fills it in, so the names built by
    /// GetImageLocalFile depend on the component having been created through Instance.
    /// </summary>
    private string path = string.Empty;

    public static AsyncImageDownload Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject gameObj = new GameObject("AsyncImageDownload");
                _instance = gameObj.AddComponent<AsyncImageDownload>();
                if (!Directory.Exists(Application.persistentDataPath + "/ImageCache/"))
                {
                    Directory.CreateDirectory(Application.persistentDataPath + "/ImageCache/");
                }

                _instance.path = Application.persistentDataPath + "/ImageCache/";
            }

            return _instance;
        }
    }
    /// <summary>
    /// Backing field for Instance. It is public, so code that assigns it directly skips the cache
    /// folder setup.
    /// </summary>
    public static AsyncImageDownload _instance = null;

    /// <summary>
    /// Holds only the sprites this component created. Sprites assigned in the editor or by other
    /// code are never destroyed here.
    /// </summary>
    private readonly HashSet<Sprite> m_CreatedSprites = new HashSet<Sprite>();

    private void ReplaceSprite(Image texture, Sprite newSprite)
    {
        Sprite oldSprite = texture.sprite;
        texture.sprite = newSprite;
        m_CreatedSprites.Add(newSprite);
        // Example: sprite A replaces editor sprite E, and E is kept because it is not in the set.
        // Later sprite B replaces A, and A is removed from the set and destroyed together with its
        // texture.
        if (oldSprite != null && oldSprite != newSprite && m_CreatedSprites.Remove(oldSprite))
        {
            Destroy(oldSprite.texture);
            Destroy(oldSprite);
        }
    }

    public void SetAsyncImage(string url, Image texture)
    {
        // An empty URL clears the sprite and leaves the enabled state as it was.
        if (string.IsNullOrEmpty(url))
        {
            texture.sprite = null;
            return;
        }

        // The target stays hidden until a coroutine assigns the new image, so the previous picture
        // is not shown meanwhile.
        texture.enabled = false;
        if (!File.Exists(GetImageLocalFile(url)))
        {
            StartCoroutine(DownloadImage(url, texture));
        }
        else
        {
            StartCoroutine(LoadLocalImage(url, texture));
        }
    }

    private IEnumerator DownloadImage(string url, Image texture)
    {
        WWW www = new WWW(url);
        // Waits until the request finishes or fails.
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            Texture2D m_ImageFile = www.texture;
            // Whatever the source format is, the cached file always holds PNG data.
            var imageTyte = m_ImageFile.EncodeToPNG();

            File.WriteAllBytes(GetImageLocalFile(url), imageTyte);

            //判断是否加载过
            if (texture != null && texture.IsDestroyed() == false)
            {
                // The sprite covers the whole texture, with its pivot at the centre.
                Sprite newSprite = Sprite.Create(m_ImageFile, new Rect(0, 0, m_ImageFile.width, m_ImageFile.height), new Vector2(0.5f, 0.5f));
                ReplaceSprite(texture, newSprite);
                texture.enabled = true;
            }
        }
        else
        {
            // On error nothing is cached and the target stays hidden.
            HBLog.Warning("download image error: " + www.error + " | " + url);
        }
    }

    private IEnumerator LoadLocalImage(string url, Image texture)
    {
        string filePath = "file:///" + GetImageLocalFile(url);
        using (WWW www = new WWW(filePath))
        {
            yield return www;
            Texture2D image = www.texture;
            // A cached image narrower or shorter than 10 px, such as 8x8, is deleted so the next
            // request downloads it again. The target stays hidden in that case.
            if (image.width < 10 || image.height < 10)
            {
                File.Delete(GetImageLocalFile(url));
            }
            //判断是否加载过
            else if (texture != null && texture.IsDestroyed() == false)
            {
                Sprite newSprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(0.5f, 0.5f));
                ReplaceSprite(texture, newSprite);
                texture.enabled = true;
            }
        }
    }

    public string GetImageLocalFile(string url)
    {
        // The name is "img" plus the URL string's hash, with no extension. For example, a hash of
        // -1234 gives path + "img-1234".
        return path + "img" + url.GetHashCode();
    }

    //下载本地文件
    public void SetAsyncLocalImage(string filePath, Image texture)
    {
        if (string.IsNullOrEmpty(filePath))
        {
            return;
        }

        texture.enabled = false;
        // If the file is missing, nothing is loaded and the target stays hidden.
        if (File.Exists(filePath))
        {
            StartCoroutine(LoadLocalImage2(filePath, texture));
        }
    }

    private IEnumerator LoadLocalImage2(string filePath, Image texture)
    {
        string fileUrl = "file:///" + filePath;
        WWW www = new WWW(fileUrl);
        yield return www;
        Texture2D image = www.texture;

        // This needs more than 10 px on each side, so a 10x10 image is rejected here but accepted
        // by LoadLocalImage. A rejected file is not deleted.
        if (image.width > 10 && image.height > 10)
        {//判断是否加载过
            if (texture != null && texture.IsDestroyed() == false)
            {
                Sprite newSprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(0.5f, 0.5f));
                ReplaceSprite(texture, newSprite);
                texture.enabled = true;
            }
        }
    }

    /// <summary>
    /// The same cache-or-download choice as the Image overload, but without the empty-URL early
    /// return.
    /// </summary>
    public void SetAsyncImage(string url, RawImage texture)
    {
        texture.enabled = false;
        if (!File.Exists(GetImageLocalFile(url)))
        {
            StartCoroutine(DownloadImage(url, texture));
        }
        else
        {
            StartCoroutine(LoadLocalImage(url, texture));
        }
    }

    private IEnumerator DownloadImage(string url, RawImage texture)
    {
        WWW www = new WWW(url);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            Texture2D m_ImageFile = www.texture;
            var imageTyte = m_ImageFile.EncodeToPNG();

            File.WriteAllBytes(GetImageLocalFile(url), imageTyte);

            //判断是否加载过
            if (texture != null && texture.IsDestroyed() == false)
            {
                // The texture is assigned directly with no sprite made, so nothing is tracked or
                // destroyed when it is later replaced.
                texture.texture = m_ImageFile;
                texture.enabled = true;
            }
        }
        else
        {
            HBLog.Warning("download image error: " + www.error + " | " + url);
        }
    }

    private IEnumerator LoadLocalImage(string url, RawImage texture)
    {
        string filePath = "file:///" + GetImageLocalFile(url);
        using (WWW www = new WWW(filePath))
        {
            yield return www;
            Texture2D image = www.texture;
            // The same minimum-size rule as the Image version: the file is deleted so the next
            // call downloads it again.
            if (image.width < 10 || image.height < 10)
            {
                File.Delete(GetImageLocalFile(url));
            }
            //判断是否加载过
            else if (texture != null && texture.IsDestroyed() == false)
            {
                texture.texture = image;
                texture.enabled = true;
            }
        }
    }

}
