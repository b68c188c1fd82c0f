/*
 * Plays the princess cut-ins in the UI: a spell cast and the game-over ending. Start hides the
 * model, caches its first position, scale, material and tear emitters, and events then drive it. A
 * spell or ending event activates the object and runs a timed coroutine. The princess slides in
 * from left of the screen to its centre at a third of the screen height, grows to 1.75×, acts,
 * then slides out to the right. The spell coroutine hides and deactivates itself when done. The
 * ending stays visible until EVENT_UI_ENDING_EVENT_ENDED restores the normal texture, scale and
 * hidden state.
 */
using UnityEngine;
using System.Collections;

public class N5UIAnimationPrincess : MonoBehaviour
{
	public Animator animControl;
	
	/// <summary>
	/// The Inspector value is overwritten in Start with every Renderer under this object.
	/// </summary>
	public Renderer[] arrayRenderer;
	
	public Texture textureNormal;
	public Texture textureEnding;
	
	public GameObject tearRoot;
	
	
	private Vector3 initPosition;
	private Vector3 initLocalScale;
	
	private Material materialPrincess;
	
	private ParticleEmitter[] arrayEmitterTear;
	
	
	void Awake()
	{
		LsEventListener.AddListener("EVENT_UI_PRINCESS_SPELL", this);
		LsEventListener.AddListener("EVENT_UI_PRINCESS_ANIMATION", this);
		LsEventListener.AddListener("EVENT_UI_PRINCESS_ENDING", this);
		LsEventListener.AddListener("EVENT_UI_ENDING_EVENT_ENDED", this);
	}
	
	void Start()
	{
		initPosition = transform.position;
		initLocalScale = transform.localScale;
		
		// Includes renderers under tearRoot, since it is still active at this point.
		arrayRenderer = gameObject.GetComponentsInChildren<Renderer>();
		
		foreach(var renderer in arrayRenderer)
		{
			renderer.enabled = false;
		}
		
		// With the Animator off, the hidden model does not animate until a cut-in turns it on.
		animControl.enabled = false;
		
		// The do/while(false) runs its body exactly once.
		do
		{
			SkinnedMeshRenderer smr = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
			
			if(smr != null)
			{
				materialPrincess = smr.material;
			}
			
			arrayEmitterTear = tearRoot.GetComponentsInChildren<ParticleEmitter>();
			// The tear emitters are gathered before tearRoot is deactivated, and they are kept for
			// clearing later.
			tearRoot.SetActive(false);
		}
		while(false);
	}
	
	void OnDestroy()
	{
		LsEventListener.RemoveListener(this);
	}
	
	void EVENT_UI_PRINCESS_ANIMATION(string inTrigger)
	{
		animControl.SetTrigger(inTrigger);
	}
	
	void EVENT_UI_PRINCESS_SPELL(N5Spell.Type inSpell)
	{
		// The object is activated first because Unity cannot start a coroutine on an inactive
		// GameObject.
		gameObject.SetActive(true);
		
		StartCoroutine("CoroutineSpellStart", inSpell);
	}
	
	void EVENT_UI_PRINCESS_ENDING()
	{
		gameObject.SetActive(true);
		
		StartCoroutine("CoroutineEnding");
	}
	
	/// <summary>
	/// Resets everything the ending changed. Position is left alone because both coroutines set it
	/// again when they start.
	/// </summary>
	void EVENT_UI_ENDING_EVENT_ENDED()
	{
		transform.localScale = initLocalScale;
		
		animControl.enabled = false;
		
		foreach(var renderer in arrayRenderer)
		{
			renderer.enabled = false;
		}
		
		// Assumes Start found a SkinnedMeshRenderer, since materialPrincess is used without a null
		// check.
		materialPrincess.mainTexture = textureNormal;
		
		tearRoot.SetActive(false);
		
		gameObject.SetActive(false);
	}
	
	private IEnumerator CoroutineSpellStart(N5Spell.Type inSpell)
	{
		// Waits one frame after activation before announcing the skill.
		yield return null;
		
		LsEventListener.Broadcast("EVENT_PRINCESS_SKILL", true, inSpell);
		
		if(inSpell == N5Spell.Type.DISARMAMENT)
			Camera.main.cullingMask &= ~(1 << (LayerMask.NameToLayer("level") & 31));
		
		animControl.enabled = true;
		
		foreach(var renderer in arrayRenderer)
		{
			renderer.enabled = true;
		}
		
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.SPELL_START);
		
		// Screen x of -0.5 × width is half a screen left of the visible area. The local variable
		// hides the initPosition field.
		Vector3 initPosition = LsUtil.CameraRayIntersectFromScreen(Camera.main, N5GameMaster.Static.canvasRoot, new Vector3(Screen.width * -0.5f, Screen.height / 3f, 0));
		transform.position = initPosition;
		
		Vector3 movePosition = LsUtil.CameraRayIntersectFromScreen(Camera.main, N5GameMaster.Static.canvasRoot, new Vector3(Screen.width * 0.5f, Screen.height / 3f, 0));
		
		Hashtable moveHash = LsUtiliTween.AddHash_position(null, movePosition);
		moveHash = LsUtiliTween.AddHash_time(moveHash, 0.5f);
		moveHash = LsUtiliTween.AddHash_easetype(moveHash, iTween.EaseType.easeOutCubic);
		iTween.MoveTo(gameObject, moveHash);
		
		Hashtable scaleHash = LsUtiliTween.AddHash_scale(null, initLocalScale * 1.75f);
		scaleHash = LsUtiliTween.AddHash_time(scaleHash, 0.5f);
		scaleHash = LsUtiliTween.AddHash_easetype(scaleHash, iTween.EaseType.easeOutCubic);
		iTween.ScaleTo(gameObject, scaleHash);
		
		// Timeline from here: thunder trigger at 1 s, exit at 2 s, spell effect at 2.2 s, end at
		// 5.45 s.
		yield return new WaitForSeconds(1f);
		
		animControl.SetTrigger("Spell_Thunder");
		
		yield return new WaitForSeconds(1f);
		
		Vector3 exitPosition = LsUtil.CameraRayIntersectFromScreen(Camera.main, N5GameMaster.Static.canvasRoot, new Vector3(Screen.width * 1.5f, Screen.height / 3f, 0));
		
		moveHash = LsUtiliTween.AddHash_position(null, exitPosition);
		moveHash = LsUtiliTween.AddHash_time(moveHash, 0.5f);
		moveHash = LsUtiliTween.AddHash_easetype(moveHash, iTween.EaseType.easeOutCubic);
		iTween.MoveTo(gameObject, moveHash);
		
		scaleHash = LsUtiliTween.AddHash_scale(null, initLocalScale);
		scaleHash = LsUtiliTween.AddHash_time(scaleHash, 0.5f);
		scaleHash = LsUtiliTween.AddHash_easetype(scaleHash, iTween.EaseType.easeOutCubic);
		iTween.ScaleTo(gameObject, scaleHash);
		
		yield return new WaitForSeconds(0.2f);
		
		LsEventListener.Broadcast("EVENT_SPELL_EFFECT", inSpell);
		
		yield return new WaitForSeconds(3.25f);
		
		animControl.enabled = false;
		
		foreach(var renderer in arrayRenderer)
		{
			renderer.enabled = false;
		}
		
		// The layer is added back after every spell; OR-ing in a bit that is already set changes
		// nothing.
		Camera.main.cullingMask |= 1 << (LayerMask.NameToLayer("level") & 31);
		
		LsEventListener.Broadcast("EVENT_SPELL_END", inSpell);
		LsEventListener.Broadcast("EVENT_PRINCESS_SKILL", false, inSpell);
		
		// Deactivating the object ends this coroutine, so this must stay the last step.
		gameObject.SetActive(false);
	}
	
	private IEnumerator CoroutineEnding()
	{
		animControl.enabled = true;
		
		foreach(var renderer in arrayRenderer)
		{
			renderer.enabled = true;
		}
		
		Vector3 initPosition = LsUtil.CameraRayIntersectFromScreen(Camera.main, N5GameMaster.Static.canvasRoot, new Vector3(Screen.width * -0.5f, Screen.height / 3f, 0));
		transform.position = initPosition;
		
		Vector3 movePosition = LsUtil.CameraRayIntersectFromScreen(Camera.main, N5GameMaster.Static.canvasRoot, new Vector3(Screen.width * 0.5f, Screen.height / 3f, 0));
		// Subtracting the camera-ward direction pushes the target 3 units farther from the camera
		// along the view line.
		movePosition -= (Camera.main.transform.position - movePosition).normalized * 3f;
		
		Hashtable moveHash = LsUtiliTween.AddHash_position(null, movePosition);
		moveHash = LsUtiliTween.AddHash_time(moveHash, 0.75f);
		moveHash = LsUtiliTween.AddHash_easetype(moveHash, iTween.EaseType.easeOutCubic);
		iTween.MoveTo(gameObject, moveHash);
		
		Hashtable scaleHash = LsUtiliTween.AddHash_scale(null, initLocalScale * 1.75f);
		scaleHash = LsUtiliTween.AddHash_time(scaleHash, 0.9f);
		scaleHash = LsUtiliTween.AddHash_easetype(scaleHash, iTween.EaseType.easeOutCubic);
		iTween.ScaleTo(gameObject, scaleHash);
		
		yield return new WaitForSeconds(0.5f);
		
		// The texture swap to the crying face follows the gameover trigger by 0.75 s.
		animControl.SetTrigger("gameover");
		
		yield return new WaitForSeconds(0.75f);
		
		materialPrincess.mainTexture = textureEnding;
		tearRoot.SetActive(true);
		
		foreach(var emitter in arrayEmitterTear)
		{
			// Old particles are cleared so the tears start fresh each time the ending plays.
			emitter.ClearParticles();
		}
		
		yield return new WaitForSeconds(1.5f);
		
		// The princess leaves over 1 s and is not hidden here. It waits off-screen for
		// EVENT_UI_ENDING_EVENT_ENDED.
		Vector3 exitPosition = LsUtil.CameraRayIntersectFromScreen(Camera.main, N5GameMaster.Static.canvasRoot, new Vector3(Screen.width * 1.5f, Screen.height / 3f, 0));
		
		moveHash = LsUtiliTween.AddHash_position(null, exitPosition);
		moveHash = LsUtiliTween.AddHash_time(moveHash, 1f);
		moveHash = LsUtiliTween.AddHash_easetype(moveHash, iTween.EaseType.easeOutCubic);
		iTween.MoveTo(gameObject, moveHash);
		
		scaleHash = LsUtiliTween.AddHash_scale(null, initLocalScale);
		scaleHash = LsUtiliTween.AddHash_time(scaleHash, 1f);
		scaleHash = LsUtiliTween.AddHash_easetype(scaleHash, iTween.EaseType.easeOutCubic);
		iTween.ScaleTo(gameObject, scaleHash);
	}
}
