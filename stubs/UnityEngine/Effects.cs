// Stand-in for UnityEngine's AudioSource/AudioClip, ParticleSystem, ParticleEmitter and Animator: they keep their state; nothing plays.
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool playOnAwake = true;
		public float volume = 1f;
		public float pitch = 1f;
		public bool isPlaying { get; private set; }
		bool paused;

		public void Play()
		{
			if (!enabled || !gameObject.activeInHierarchy)
			{
				Debug.LogWarning("Can not play a disabled audio source");
				return;
			}
			// isPlaying stays true until Stop or Pause in this stub, while Unity clears it once a
			// non-looping clip ends.
			isPlaying = true;
			paused = false;
		}

		public void Stop()
		{
			isPlaying = false;
			paused = false;
		}

		public void Pause()
		{
			paused |= isPlaying;
			isPlaying = false;
		}

		public void UnPause()
		{
			isPlaying |= paused;
			paused = false;
		}
	}

	public class ParticleSystem : Component
	{
		public float duration = 1f;
		public bool loop;

		public void Play(bool withChildren)
		{
		}

		public void Stop()
		{
		}

		public void Clear()
		{
		}

		public void Clear(bool withChildren)
		{
		}

		public void Simulate(float t, bool withChildren, bool restart)
		{
		}
	}

	public class ParticleSystemRenderer : Renderer
	{
	}

	public class ParticleEmitter : Component
	{
		public void ClearParticles()
		{
		}

		public void Emit()
		{
		}
	}

	public class Animator : Behaviour
	{
		public float speed = 1f;

		public void SetTrigger(string name)
		{
		}

		public void Rebind()
		{
		}
	}
}
