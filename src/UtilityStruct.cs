/*
 * Lazily created singleton that loads the hall style configuration from a local asset bundle and
 * answers style lookups. LoadStyleData must have run as a coroutine before GetHallTyple returns
 * configured styles. Until then, or after a failed load, every lookup gives an empty style list.
 * Parsing fills styleHallTyples and may overwrite AssetRoot and ResRoot. LoadAssetOfImage then
 * uses those roots to find preview images, first in bundles through ThingManager and then under
 * Resources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// 大厅风格数据：从户型资源包"styleconfig"里的风格配置读出每类大厅元素（墙、门、柱、天花、地板、外景）的风格模板
/// 配置格式：&lt;StyleConfig assetRoot resRoot&gt;&lt;Hall type=HallElementType&gt;&lt;Style name byName sort template1 pillar1 template2 pillar2 fill image/&gt;
/// </summary>
public class UtilityStruct
{
    private static UtilityStruct _instance;

    /// <summary>
    /// Created on first access, without locking.
    /// </summary>
    public static UtilityStruct Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new UtilityStruct();
            }
            return _instance;
        }
    }

    //资源包内模板的根路径（模板名前加上它，再加.prefab/.png）
    public string AssetRoot = "assets/house/";
    //资源包里找不到时Resources下的根路径
    public string ResRoot = "House/";

    /// <summary>
    /// Filled in config order, one entry per Hall element. If a type appears twice, both entries
    /// are kept and GetHallTyple returns the first.
    /// </summary>
    public List<StyleHallTyple> styleHallTyples = new List<StyleHallTyple>();

    /// <summary>
    /// 读取风格配置（每次都重新读取）
    /// </summary>
    public IEnumerator LoadStyleData()
    {
        // Cleared first, so a missing or unreadable config leaves an empty list instead of styles
        // from an earlier load.
        styleHallTyples.Clear();
        string localPath = ThingManager.GetHouseStyleConfigFile();
        if (!File.Exists(localPath))
        {
            HBLog.Warning("style config is not exist - " + localPath);
            yield break;
        }
        AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(localPath);
        yield return request;
        AssetBundle assetBundle = request.assetBundle;
        if (assetBundle == null)
        {
            HBLog.Warning("style config load failed - " + localPath);
            yield break;
        }
        foreach (UnityEngine.Object asset in assetBundle.LoadAllAssets())
        {
            TextAsset text = asset as TextAsset;
            // Only the first text asset that parses as XML is used, and the break skips the rest.
            // A text asset that is not XML is logged, and the loop tries the next one. A valid
            // document with no Hall elements still counts as parsed.
            if (text != null && ParseStyleData(text.text))
            {
                break;
            }
        }
        // 风格图片可能也在这个包里，由ThingManager再加载，所以这里卸载
        assetBundle.Unload(false);
    }

    private bool ParseStyleData(string text)
    {
        XmlDocument doc = new XmlDocument();
        try
        {
            // On a parse failure this returns before any field changes, so AssetRoot and ResRoot
            // keep their previous values.
            doc.LoadXml(text);
        }
        catch (XmlException e)
        {
            HBLog.Warning("style config is not xml - " + e.Message);
            return false;
        }
        XmlElement root = doc.DocumentElement;
        if (root.HasAttribute("assetRoot"))
        {
            AssetRoot = root.GetAttribute("assetRoot");
        }
        if (root.HasAttribute("resRoot"))
        {
            ResRoot = root.GetAttribute("resRoot");
        }
        foreach (XmlNode node in root.ChildNodes)
        {
            XmlElement hallNode = node as XmlElement;
            HallElementType type;
            // Enum.TryParse matches names case-sensitively and also accepts any numeric string, so
            // type="2" maps to enum value 2. Elements with a missing or unknown type are skipped.
            if (hallNode == null || !Enum.TryParse(hallNode.GetAttribute("type"), out type))
            {
                continue;
            }
            StyleHallTyple hallTyple = new StyleHallTyple();
            hallTyple.elementType = type;
            hallTyple.multiStyles = new List<StylePrefab>();
            foreach (XmlNode child in hallNode.ChildNodes)
            {
                XmlElement styleNode = child as XmlElement;
                if (styleNode == null)
                {
                    continue;
                }
                StylePrefab style = new StylePrefab();
                style.styleName = styleNode.GetAttribute("name");
                style.byStyleName = styleNode.GetAttribute("byName");
                SortTyple sort;
                // With a missing or unknown sort, the field keeps whatever StylePrefab sets it to.
                if (Enum.TryParse(styleNode.GetAttribute("sort"), out sort))
                {
                    style.sortTyple = sort;
                }
                // GetAttribute returns an empty string for an absent attribute, so missing
                // template paths are stored as "" and never as null.
                style.template1Path = styleNode.GetAttribute("template1");
                style.pillarTemp1Path = styleNode.GetAttribute("pillar1");
                style.template2Path = styleNode.GetAttribute("template2");
                style.pillarTemp2Path = styleNode.GetAttribute("pillar2");
                style.fillTempPath = styleNode.GetAttribute("fill");
                style.styleImagePath = styleNode.GetAttribute("image");
                hallTyple.multiStyles.Add(style);
            }
            styleHallTyples.Add(hallTyple);
        }
        return true;
    }

    /// <summary>
    /// 某类大厅元素的风格列表；配置里没有这一类时返回一个空列表的风格类
    /// </summary>
    public StyleHallTyple GetHallTyple(HallElementType type)
    {
        foreach (StyleHallTyple item in styleHallTyples)
        {
            if (item.elementType == type)
            {
                return item;
            }
        }
        // A new object is made on each call. Adding styles to it does not change styleHallTyples.
        StyleHallTyple empty = new StyleHallTyple();
        empty.elementType = type;
        empty.multiStyles = new List<StylePrefab>();
        return empty;
    }

    /// <summary>
    /// 加载风格预览图
    /// </summary>
    public Texture LoadAssetOfImage(string path)
    {
        Texture tex = ThingManager.LoadHouseImageFromAsset(path, AssetRoot);
        // The Resources fallback is skipped for an empty path. Otherwise ResRoot plus path is used
        // with no extension added.
        if (tex == null && !string.IsNullOrEmpty(path))
        {
            tex = Resources.Load<Texture2D>(ResRoot + path);
        }
        return tex;
    }
}
