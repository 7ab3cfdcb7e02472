/*
 * Loads a lightmap asset bundle, splits its textures into a lights-on set and a lights-off set of
 * LightmapData, and swaps Unity's active lightmaps between the two. SetLightmap first clears any
 * earlier bundle and sets, sorts the asset names ordinally and builds both sets through LoadMaps.
 * The i-th colour map is paired with the i-th direction map in sorted-name order. After loading,
 * UnloadAssetBundle can release the bundle while the built sets remain; Clear drops both.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wed3D
{
    /// <summary>
    /// 宴会厅开灯/关灯两套光照贴图：从灯光包（lmd）读入，SwapLightmap切换
    /// 包内贴图名含"_comp_light"为颜色图、含"_comp_dir"为方向图，路径含"lightoff"的属于关灯一套，按名称排序对应索引
    /// </summary>
    public class LightmapSet
    {
        private AssetBundle m_AssetBundle;
        /// <summary>
        /// Empty arrays instead of null let SwapLightmap test only Length.
        /// </summary>
        private LightmapData[] m_LightOnMaps = new LightmapData[0];
        private LightmapData[] m_LightOffMaps = new LightmapData[0];

        public AssetBundle lmdAssetBundle
        {
            get { return m_AssetBundle; }
        }

        public void SetLightmap(string filePath)
        {
            Clear();
            // If loading fails, both sets stay empty from Clear, so later SwapLightmap calls leave
            // the scene's lightmaps as they are.
            m_AssetBundle = AssetBundle.LoadFromFile(filePath);
            if (m_AssetBundle == null)
            {
                HBLog.Warning("load lightmap failed: " + filePath);
                return;
            }
            List<string> names = new List<string>(m_AssetBundle.GetAllAssetNames());
            // Ordinal sorting fixes the order used both to pair colour with direction maps and to
            // fill lightmap slots; without it the bundle's own name order would decide.
            names.Sort(string.CompareOrdinal);
            m_LightOnMaps = LoadMaps(names, false);
            m_LightOffMaps = LoadMaps(names, true);
        }

        private LightmapData[] LoadMaps(List<string> names, bool lightOff)
        {
            List<Texture2D> colors = new List<Texture2D>();
            List<Texture2D> dirs = new List<Texture2D>();
            for (int i = 0; i < names.Count; i++)
            {
                string name = names[i];
                // A name containing "lightoff" goes only to the off set; every other name goes
                // only to the on set.
                if (name.Contains("lightoff") != lightOff)
                {
                    continue;
                }
                // The colour test comes first, so a name containing both "_comp_light" and
                // "_comp_dir" counts as colour.
                if (name.Contains("_comp_light"))
                {
                    colors.Add(m_AssetBundle.LoadAsset<Texture2D>(name));
                }
                else if (name.Contains("_comp_dir"))
                {
                    dirs.Add(m_AssetBundle.LoadAsset<Texture2D>(name));
                }
            }
            // The array length follows the colour count: extra direction maps are dropped and
            // missing ones become null, e.g. 3 colour and 2 direction maps give a null direction
            // at index 2.
            LightmapData[] maps = new LightmapData[colors.Count];
            for (int i = 0; i < colors.Count; i++)
            {
                maps[i] = new LightmapData();
                maps[i].lightmapColor = colors[i];
                maps[i].lightmapDir = i < dirs.Count ? dirs[i] : null;
            }
            return maps;
        }

        /// <summary>
        /// 贴图已读出，释放包本身
        /// </summary>
        public void UnloadAssetBundle()
        {
            if (m_AssetBundle != null)
            {
                // Unload(false) frees the bundle but keeps textures already loaded from it, so the
                // built LightmapData stay usable.
                m_AssetBundle.Unload(false);
                m_AssetBundle = null;
            }
        }

        public void Clear()
        {
            UnloadAssetBundle();
            m_LightOnMaps = new LightmapData[0];
            m_LightOffMaps = new LightmapData[0];
        }

        /// <summary>
        /// 没有对应一套贴图时保持当前光照贴图
        /// </summary>
        public void SwapLightmap(bool lightOff)
        {
            LightmapData[] maps = lightOff ? m_LightOffMaps : m_LightOnMaps;
            if (maps.Length > 0)
            {
                // The whole array is assigned, so renderers' lightmap indices refer to positions
                // in this sorted set.
                LightmapSettings.lightmaps = maps;
            }
        }
    }
}
