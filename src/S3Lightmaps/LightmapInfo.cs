/*
 * Stores one renderer's lightmap index and scale offset, plus Resources paths for its near and far
 * textures, so the assignment can be written back later. SaveInfo reads the values from the
 * Renderer and Load writes them back; hasInfo records whether the last call found a usable
 * lightmap.
 */
using UnityEngine;

namespace S3Lightmaps
{
    public class LightmapInfo : Utilities.EMonoBehaviour
    {
        public LightmapData data;
        public bool hasInfo;
        public Renderer renderTarget;
        public Vector4 lightmapScaleOffset;
        public int lightmapIndex;
        public string lightmapNear2D_Path = string.Empty;
        public string lightmapFar2D_Path = string.Empty;

        public void SaveInfo(GameObject g)
        {
            if (renderTarget == null)
            {
                renderTarget = g.GetComponent<Renderer>();
            }
            // An inactive object records nothing new and keeps any values from an earlier save.
            if (renderTarget == null || !g.activeSelf)
            {
                hasInfo = false;
                return;
            }

            lightmapIndex = renderTarget.lightmapIndex;
            lightmapScaleOffset = renderTarget.lightmapScaleOffset;
            // A negative index means the renderer has no lightmap, so no texture paths are
            // computed.
            hasInfo = lightmapIndex >= 0;
            if (hasInfo)
            {
                data = InitializeLightmapData();
            }
        }

        public void Load(GameObject g)
        {
            if (renderTarget == null)
            {
                renderTarget = g.gameObject.GetComponent<Renderer>();
            }
            // With no renderer or a negative stored index, the renderer is left unchanged.
            if (renderTarget == null || lightmapIndex < 0)
            {
                hasInfo = false;
                return;
            }

            hasInfo = true;
            renderTarget.lightmapScaleOffset = lightmapScaleOffset;
            renderTarget.lightmapIndex = lightmapIndex;
        }

        private LightmapData InitializeLightmapData()
        {
            // Requires lightmapIndex to be within the current LightmapSettings.lightmaps array.
            LightmapData d = LightmapSettings.lightmaps[lightmapIndex];
            lightmapNear2D_Path = GetBelderaLightmapNearPath();
            lightmapFar2D_Path = GetBelderaLightmapFarPath();
            return d;
        }

        public string GetBelderaLightmapNearPath()
        {
            // For a root named "Room(Clone)" the path is
            // "Prefabs/MainmenuSceneLightmaps/Room/Lightmap-0_comp_dir"; the file name does not
            // depend on lightmapIndex.
            string rootName = gameObject.transform.root.name.Replace("(Clone)", string.Empty);
            string path = "Prefabs/MainmenuSceneLightmaps/" + rootName + "/Lightmap-0_comp_dir";
            return path;
        }

        public string GetBelderaLightmapFarPath()
        {
            string rootName = gameObject.transform.root.name.Replace("(Clone)", string.Empty);
            string path = "Prefabs/MainmenuSceneLightmaps/" + rootName + "/Lightmap-0_comp_light";
            return path;
        }
    }
}
