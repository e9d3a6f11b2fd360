/*
 * Shows floating combat text and hit particles, drawing on a pool of fifty TextMesh objects built
 * from a template. Each Show method rounds the amount, picks a label and particle name, and plays
 * the particle through ParticleMan. It then takes the mesh at the front of the pool, moves it to
 * the back and runs a coroutine that punches, lifts and fades it before reparenting and hiding it.
 * The Show methods need Start to have run, since the text pool is created there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DamageManager : MonoBehaviour {
	
	
	
	/// <summary>
	/// Set by the first Awake only; later instances leave it pointing at the first.
	/// </summary>
	private static DamageManager _instance = null;
	public static DamageManager instance { get { return _instance; } }

	/// <summary>
	/// The text meshes.
	/// </summary>
	private List<TextMesh> _textMeshes;
	public List<GameObject> templateItems = new List<GameObject>();
    public GameObject template;

	private ParticleMan.ParticleMan particleMan;
	
	public List<TextMesh> textMeshes { get { return _textMeshes; } }
	
	private void Awake() {
		if(_instance == null) {
			_instance = this;
		}
		particleMan = ParticleMan.ParticleMan.instance;
		particleMan.InitParticlePool();
	}

	private IEnumerator Start() {
		_textMeshes = new List<TextMesh>();
		_textMeshes.Add(template.GetComponent<TextMesh>());
		// The template plus 49 clones make a pool of 50 meshes.
		for(int i = 0; i < 49; i++){
			GameObject clone = GameObject.Instantiate(template);
			clone.transform.parent = transform;
			clone.transform.position = template.transform.position;
			clone.transform.localRotation = Quaternion.identity;
			_textMeshes.Add(clone.GetComponent<TextMesh>());
		}
		yield return new WaitForEndOfFrame();
		for(int i = 0; i < _textMeshes.Count; i++) {
			StaticUtilities.SetGameObjectActive(_textMeshes[i], false);
		}
	}

	public void ShowDamamge(float damage, Vector3 position, Color color, bool isCrit,bool shake = false) {
		// The shake flag is passed through as special.
		ShowDamamge(damage, position, Quaternion.identity, color, isCrit, shake);
	}

	public void ShowDamamge(float damage, Vector3 position, Quaternion rotation, Color color, bool isCrit,bool special = false) {
		int dmg = Mathf.RoundToInt(damage);
		string s;
		string particleName = "Normal";
		// Amounts that round to 0 or less, e.g. 0.4, show "Blocked!" and play the Blocked
		// particle; the later PlayParticle call still runs with "Normal" or "SpecialHit".
		if(dmg <= 0){
			s = "Blocked!";
			particleMan.PlayParticle("Blocked", position, rotation);
		}
		else {
			if(isCrit){
				s = "CRITICAL!\n"+dmg;
				// Only yellow critical hits add one to the battle manager's criticalBonus.
				if(color == Color.yellow) {
					CBattleManager.GetInstance().criticalBonus += 1;
				}
				particleName = "Crit";
			}
			else {
				s = dmg.ToString();
				// Random.Range with ints excludes the upper bound, so about 70% of hits play
				// Normal1 or Normal2 and the rest play Blood.
				particleName = Random.value > 0.3f ? "Normal" + Random.Range(1, 3) : "Blood";

			}
		}
		particleName = special ? "SpecialHit" : particleName;
		particleMan.PlayParticle(particleName, position, rotation);
		TextMesh tm = SetUpTextMesh(position, color, s,special);
		StartCoroutine("FadeDynamicTextCoroutine",tm);
	}
	
	public void PlayParticle(string name, Transform t) {
		particleMan.PlayParticle(name, t.position, t.rotation, t);
	}

	public ParticleSystem GetParticle(string name) {
		return particleMan.LookForParticle(name);
	}

	

	/// <summary>
	/// The rounded amount picks the particle, e.g. 49 plays Normal1, 75 plays Normal2 and 100 or
	/// more plays Critical.
	/// </summary>
	public void ShowCashAmount(float amount, Vector3 position, Color color, bool isCrit, bool special) {
		int dmg = Mathf.RoundToInt(amount);
		string s;
		s = "+ $" + dmg.ToString();
		if(dmg < 50)
			particleMan.PlayParticle("Normal1", position);
		else if(dmg < 100)
			particleMan.PlayParticle("Normal2", position);
		else
			particleMan.PlayParticle("Critical", position);
		TextMesh tm = SetUpTextMesh(position, color, s, special);

		StartCoroutine("FadeDynamicTextCoroutine",tm);
	}

	public void ShowExerciseDamage(float damage, Vector3 position, Color color, bool isCrit = false, bool special = false) {
		int dmg = Mathf.RoundToInt(damage);
		string s;
		if(dmg <= 0){
			s = "MISS!";
		}
		else if(dmg == 1) {
            s = string.Empty;
            particleMan.PlayParticle("Block", position);
        }
		else {
			if(isCrit){
				s = "CRITICAL!";
				particleMan.PlayParticle("Critical", position);
			}
			else {

				s = string.Empty;
				string particleName = Random.value > 0.3f ? "Normal" + Random.Range(1, 3) : "Blood";
				particleMan.PlayParticle(particleName, position);
			}
		}
		TextMesh tm = SetUpTextMesh(position, color, s, special);
		StartCoroutine("FadeDynamicTextCoroutine",tm);
	}
	
	private TextMesh SetUpTextMesh(Vector3 position, Color color, string s, bool special) {
		// The pool is used round-robin, so with more than 50 texts in flight the oldest mesh is
		// reused while its fade coroutine is still running.
		TextMesh tm = textMeshes[0];
		GameObject tmG = tm.gameObject;
		textMeshes.RemoveAt(0);
		textMeshes.Add(tm);
		// Unparenting keeps the text at its world position regardless of this object's movement.
		tmG.transform.parent = null;
		tm.text = s;
		tm.color = color;
		tm.transform.position = position + (Vector3.up * 0.2f);
		// Stopping earlier tweens on a reused mesh keeps the punches from stacking.
		iTween.Stop(tmG);
		iTween.PunchScale(tmG, Vector3.one, special ? 0.8f : 0.3f);
		return tm;
	}
	
	private IEnumerator FadeDynamicTextCoroutine(TextMesh tm) {
		GameObject tmG = tm.gameObject;
		tmG.transform.localScale = Vector3.one;
		tmG.SetActive(true);
		// Holds the text for 0.3 s, then moves it 0.2 up over 0.4 s while alpha falls linearly,
		// e.g. t = 0.2 gives alpha 0.5.
		for(float t = 0f, dur = 0.3f; t < dur; t += Time.deltaTime) {
			yield return new WaitForEndOfFrame();
		}
		iTween.MoveTo(tmG, tm.transform.position + (Vector3.up * 0.2f), 0.4f);
		for(float t = 0f, dur = 0.4f; t < dur; t += Time.deltaTime) {
			float alpha = (1f - (t/dur)) ;
			Color tmc = tm.color;
			tmc.a = alpha;
			tm.color = tmc;
			yield return new WaitForEndOfFrame();
		}
		Color newTmc = tm.color;
		newTmc.a = 0;
		
		tm.color= newTmc;
		// Returning the mesh under this object and hiding it readies it for its next turn in the
		// pool.
		tm.transform.parent = transform;
		tmG.SetActive(false);
	}
}
