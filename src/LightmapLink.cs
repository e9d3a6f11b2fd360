/*
 * Captures the lightmap assignment of every Renderer under a hierarchy into LightmapInfo
 * components and later rebuilds it from them. SaveInfo walks the tree depth-first, reusing or
 * attaching a LightmapInfo on each node with a Renderer and letting it record index, scale offset
 * and texture paths. BindInfo clears the shared lists and collects those components again. It
 * loads one LightmapData per distinct near-texture path into LightmapSettings.lightmaps, then
 * makes each collected component reapply its stored values. ClearData strips the components from
 * the whole tree.
 */
using UnityEngine;
using System.Collections.Generic;
using S3Lightmaps;

public class LightmapLink : MonoBehaviour
{

	/// <summary>
	/// Components collected for reapplication; SaveInfo appends to this list and only BindInfo
	/// clears it.
	/// </summary>
	private List<LightmapInfo> lightmapInfo = new List<LightmapInfo> ();
	/// <summary>
	/// Near-texture paths already loaded, kept in step with dataList for the duplicate check in
	/// IsDataUnique.
	/// </summary>
	private List<string> dataPathList = new List<string> ();
    public List<LightmapData> dataList = new List<LightmapData>();

    public void SaveInfo(Transform parent)
    { 
        if (parent.GetComponent<Renderer>() != null)
        {
            LightmapInfo info = GetLightmapInfo(parent.gameObject);
            info.SaveInfo(parent.gameObject);

            if (info.renderTarget != null)
            {
                lightmapInfo.Add(info);
            }

            Debug.Log("Saved Lightmap for object : " + parent.name);
        }
        
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            SaveInfo(child);
        }
    }

    public void BindInfo()
    {
        dataList.Clear();
        dataPathList.Clear();
        lightmapInfo.Clear();
        
        BindInfo(this.transform);
        // The lightmap array is assigned before Load runs, because Load writes lightmapIndex
        // values that refer into LightmapSettings.lightmaps.
        LightmapSettings.lightmaps = dataList.ToArray();
        foreach (LightmapInfo info in this.lightmapInfo)
        {
            info.Load(info.gameObject);
        }
    }
    
    public void BindInfo(Transform parent)
    {
        LightmapInfo info = parent.GetComponent<LightmapInfo>();
        RecordInfo(info);
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            BindInfo(child);
        }
    }

    public void ClearData(Transform parent)
    {
        LightmapInfo info = GetLightmapInfo(parent.gameObject);
        if (info != null)
        {
            // GetLightmapInfo adds a component where none exists, so on such a node one is created
            // and destroyed at once; either way the node ends without a LightmapInfo.
            UnityEngine.Object.DestroyImmediate(info);
        }
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            ClearData(child);
        }
    }

    private LightmapData GetDataFromInfo(LightmapInfo info)
    {
		LightmapData d = new LightmapData();
        d.lightmapNear = (Texture2D)Resources.Load(info.lightmapNear2D_Path, typeof(Texture2D));
		d.lightmapFar = (Texture2D)Resources.Load(info.lightmapFar2D_Path, typeof(Texture2D));
        return d;
    }
    
    private void RecordInfo(LightmapInfo info)
    {
        
        if (info == null) return;
        if (info.renderTarget != null)
        {
            LightmapData data = GetDataFromInfo(info);
            if (data != null)
            {
                // Two renderers sharing path A load it once: the first adds A and its data, the
                // second is skipped here but is still added to lightmapInfo below.
                if (IsDataUnique(info))
                {
                    dataPathList.Add(info.lightmapNear2D_Path);
                    dataList.Add(data);
                }
                lightmapInfo.Add(info);
            }
        }
    } 

    private bool IsDataUnique(LightmapInfo info)
    {
		string nearPath = info.lightmapNear2D_Path;
		// An empty, single-space or null path counts as not unique, so such a component adds no
		// lightmap but is still collected for Load.
		if (nearPath == string.Empty || nearPath == " " || nearPath == null)
			return false;
		
		foreach (string path in dataPathList) {
			if (path == nearPath)
				return false;
		}		
		return true;
    }

    private LightmapInfo GetLightmapInfo(GameObject g)
    {
        LightmapInfo info = g.GetComponent<LightmapInfo>();
        if (info == null)
        {
            info = g.AddComponent<LightmapInfo>();
        }
        return info;
    }


}
