/*
 * Loads textures and material asset bundles from local files located through ThingDownload. It
 * keeps them in static caches keyed by local file path, so repeat requests reuse the first load
 * until UnloadTextures empties the caches. It also hosts a static texture event: subscribers join
 * and leave it by name, and DoTextureEvent raises it with a CRTexture and an event type.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class TextureManager : MonoBehaviour
{
    /// <summary>
    /// Decoded textures keyed by local file path, not by texture id.
    /// </summary>
    private static Dictionary<string, Texture2D> m_LoadedTextures = new Dictionary<string, Texture2D>();

    private static Dictionary<string, AssetBundle> m_LoadedMatAssetBundles = new Dictionary<string, AssetBundle>();

    // ------------------ 贴图加载完成的消息处理

    public delegate void TextureEventHandler(CRTexture to, TextureEventType type);

    private static event TextureEventHandler m_TextureEvent;

    public static void RegisterTextureEvent(TextureEventHandler handler, string name)
    {
        m_TextureEvent += handler;
        HBLog.Debug("[+] Texture Event: " + name);
    }

    public static void UnregisterTextureEvent(TextureEventHandler handler, string name)
    {
        m_TextureEvent -= handler;
        HBLog.Debug("[-] Texture Event: " + name);
    }

    /// <summary>
    /// Invokes every registered handler in subscription order; with none registered it does
    /// nothing.
    /// </summary>
    public static void DoTextureEvent(CRTexture tex, TextureEventType type, bool doInit = true)
    {
        if (m_TextureEvent != null)
        {
            m_TextureEvent(tex, type);
        }
    }

    // 从场景文件加载贴图
    public static CRTexture LoadTextureFromAsset(string texId, Dictionary<string, RDThingAsset> assetList)
    {
        // Always returns a CRTexture. An id missing from assetList leaves its fields at their
        // defaults and the texture unset, with only a warning logged.
        CRTexture myTex = new CRTexture();

        RDThingAsset assetInfo = null;
        assetList.TryGetValue(texId, out assetInfo);

        if (assetInfo != null)
        {
            myTex.TextureId = texId;
            myTex.TextureFile = assetInfo.asset_file;
            myTex.UseTiling = assetInfo.tex_tiling;
            myTex.Width = assetInfo.tex_width;
            myTex.Height = assetInfo.tex_height;

            myTex.texture = TextureManager.LoadTexture(texId, assetInfo.asset_file);
        }
        else
        {
            HBLog.Warning("Warnning: miss texture " + texId);
        }

        return myTex;
    }

    public static Texture LoadTexture(string texId, string url)
    {
        HBLog.Debug("--> to load tex: " + texId);

        Texture2D texture = null;

        // 载入文件
        string filename = ThingDownload.GetThingLocalFile(texId, url, RDThingType.Texture);

        // Cache textures by path, so each file is decoded once and its texture shared.
        if (!m_LoadedTextures.ContainsKey(filename))
        {
            // A missing file returns null and caches nothing, so a later call tries the file
            // again.
            if (File.Exists(filename))
            {
                byte[] fileData = File.ReadAllBytes(filename);
                // The 2x2 size is only a starting size; LoadImage replaces it with the image's own
                // size and format.
                texture = new Texture2D(2, 2);
                texture.LoadImage(fileData);
                m_LoadedTextures.Add(filename, texture);
            }
        }
        else
        {
            m_LoadedTextures.TryGetValue(filename, out texture);
        }
        return texture;
    }

    public static Material LoadMaterial(string matId, string url)
    {
        Material matTemplate = null;

        // 载入文件
        string filename = ThingDownload.GetThingLocalFile(matId, url, RDThingType.Material);

        // A missing local file returns null without a warning.
        if (File.Exists(filename))
        {
            AssetBundle ab = null;
            if (!m_LoadedMatAssetBundles.ContainsKey(filename))
            {
                ab = AssetBundle.LoadFromFile(filename);

                // A failed bundle load is not cached, so the next call retries it.
                if (ab)
                {
                    m_LoadedMatAssetBundles.Add(filename, ab);
                }
            }
            else
            {
                m_LoadedMatAssetBundles.TryGetValue(filename, out ab);
            }
            if (ab != null)
            {
                // Only the first asset name in the bundle is loaded. The result is null if that
                // asset is not a Material.
                string[] names = ab.GetAllAssetNames();
                foreach (string name in names)
                {
                    matTemplate = ab.LoadAsset(name) as Material;

                    break;
                }
            }
            else
            {
                HBLog.Warning("Warnning: load material failed " + matId);
            }
        }
        return matTemplate;
    }


    /// <summary>
    /// Returns a separate copy, so property changes on it do not reach the shared material or its
    /// other users.
    /// </summary>
    public static Material InstanceMaterial(Material shareMaterial)
    {
        if (shareMaterial != null)
        {
            return GameObject.Instantiate(shareMaterial) as Material;
        }

        return null;
    }

    public static Material LoadDefaultMaterial()
    {
        Material matTemplate = null;

        AssetBundle ab = ThingManager.BaseDecoMatAseetBundle();
        if (ab != null)
        {
            string[] names = ab.GetAllAssetNames();
            foreach (string name in names)
            {
                matTemplate = ab.LoadAsset(name) as Material;

                break;
            }
        }
        return matTemplate;
    }

    /// <summary>
    /// Textures are dropped from the cache but not destroyed. Unload(false) frees each bundle while
    /// keeping materials already loaded from it usable.
    /// </summary>
    public static void UnloadTextures()
    {
        m_LoadedTextures.Clear();

        foreach (KeyValuePair<string, AssetBundle> kvp in m_LoadedMatAssetBundles)
        {
            AssetBundle ab = kvp.Value;
            ab.Unload(false);
        }
        m_LoadedMatAssetBundles.Clear();
    }

}
