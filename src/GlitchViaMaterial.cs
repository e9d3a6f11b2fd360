/*
 * Makes renderers flicker between their own shader and a glitch shader loaded from Resources.
 * StartGlitch first calls StopGlitch, which restores the previous set of renderers. It then starts
 * the coroutine by name, so StopCoroutine by the same name can end it. Each cycle shows the
 * original shader for 0.3–1 s. It then shows the glitch shader with _Val 1 and a random _OffsetX
 * for 0.05–0.15 s, then keeps the glitch shader with _Val 0 for 0.1–0.3 s.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class GlitchViaMaterial : MonoBehaviour
{
  Shader _gShader;

  Dictionary<Renderer, Shader> _currentRenderersMap = new Dictionary<Renderer, Shader>();
  protected Shader gShader
  {
    get
    {
      // Loads the shader again on every access.
      return Resources.Load<Shader>("Infinity-Glitch-Effect/Glitch/Unlit - Transparent Colored Glitch");
    }
  }
  public Dictionary<Renderer, Shader> currentRenderersMap
  {
    get
    {
      return _currentRenderersMap;
    }
    set
    {
      // Assigning a new map first puts back every stored renderer's original shader, which is how
      // StopGlitch and a restart undo the glitch.
      if (_currentRenderersMap != null)
      {
        foreach (KeyValuePair<Renderer, Shader> kvp in _currentRenderersMap)
        {
          kvp.Key.material.shader = kvp.Value;
        }
      }
      _currentRenderersMap = value;
    }
  }

  private void Awake()
  {
    StartGlitch(GetComponentInChildren<SkinnedMeshRenderer>());
  }

  public void StartGlitch(params Renderer[] renderers)
  {
    StopGlitch();

    StartCoroutine("StartGlitchCoroutine", renderers);
  }
  public void StopGlitch()
  {
    StopCoroutine("StartGlitchCoroutine");

    currentRenderersMap = new Dictionary<Renderer, Shader>();
  }
  public IEnumerator StartGlitchCoroutine(Renderer[] renderers)
  {
    currentRenderersMap = new Dictionary<Renderer, Shader>();
    for (int i = 0; i < renderers.Length; i++)
    {
      if (renderers[i] != null)
      {
        // Dictionary.Add throws if the same renderer appears twice in the array.
        currentRenderersMap.Add(renderers[i], renderers[i].material.shader);
      }
    }

    while (true)
    {
      for (int i = 0; i < renderers.Length; i++)
      {
        if (renderers[i] != null)
        {
          renderers[i].material.shader = currentRenderersMap[renderers[i]];
        }
      }

      float t = 0f;
      float randDur = Random.Range(0.3f, 1f);
      // Adds this frame's time before the comparison, so the loop ends on the first frame at which
      // the summed time reaches randDur.
      while ((t += Time.deltaTime) < randDur)
      {
        yield return new WaitForEndOfFrame();
      }

      for (int i = 0; i < renderers.Length; i++)
      {
        if (renderers[i] != null)
        {
          renderers[i].material.shader = gShader;
          renderers[i].sharedMaterial.SetFloat("_OffsetX", Random.Range(0.035f, 0.1f));
          renderers[i].sharedMaterial.SetInt("_Val", 1);
        }
      }

      t = 0f;
      randDur = Random.Range(0.05f, 0.15f);
      while ((t += Time.deltaTime) < randDur)
      {
        yield return new WaitForEndOfFrame();
      }

      for (int i = 0; i < renderers.Length; i++)
      {
        if (renderers[i] != null)
        {
          renderers[i].sharedMaterial.SetInt("_Val", 0);
        }
      }

      randDur = Random.Range(0.1f, 0.3f);
      t = 0f;
      while ((t += Time.deltaTime) < randDur)
      {
        yield return new WaitForEndOfFrame();
      }


      yield return new WaitForEndOfFrame();
    }
  }
}
