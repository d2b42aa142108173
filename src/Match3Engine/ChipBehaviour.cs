/*
 * Base for pooled chip objects: it passes pool enter and exit on to its Chip, keeps a shared count
 * of matching chips in SessionAssistant, and places or removes the object.
 */
using System;
using UnityEngine;

namespace Match3Engine
{
	public abstract class ChipBehaviour : MonoBehaviour, IUnityPoolable
	{
		private bool _matching;
		
		public Action DespawnAction { get; set; }
		public bool matching
		{
			get { return _matching; }
			// Only a real change is reported, so the session count moves by one per transition:
			// setting true twice adds 1, not 2.
			set
			{
				if (value == _matching) return;
				
				_matching = value;
				GetChip().matching = _matching;
				
				MonoSingleton<SessionAssistant>.Instance.Matching(_matching ? 1 : -1);
			}
		}

		public abstract Chip GetChip();

		public virtual void OnPoolEnter()
		{
			GetChip().PoolEnter();
		}

		public virtual void OnPoolExit()
		{
			GetChip().PoolExit();
		}

		GameObject IUnityPoolable.gameObject
		{
			get { return base.gameObject; }
		}

		public ChipBehaviour Spawn(Transform parent, Vector3 pos)
		{
			if (ResourceManager.GetGeneralSettings().DebugMode && transform == null)
			{
				Debug.LogError("transform of this object is null! I don't know how...");
			}
			transform.SetParent(parent, false);
			transform.position = pos;

			return this;
		}

		public void Despawn()
		{
			// An action set from outside takes precedence; without one the object is simply
			// destroyed.
			if (DespawnAction != null)
			{
				DespawnAction();
			}
			else
			{
				Destroy(gameObject);
			}
		}
	}
}
