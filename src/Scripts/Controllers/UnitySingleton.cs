/*
 * Base for the game's singletons. Instance finds the scene's component of type T, or creates a
 * GameObject for one, and Awake destroys any later copy. Each frame, Update marks the singleton
 * initialized once every registered dependency is, and the subclasses shown return early until
 * then.
 */
using UnityEngine;
using System.Collections.Generic;

public interface IUnitySingleton {
	bool Initialized { get; }
}

public class UnitySingleton<T> : MonoBehaviour, IUnitySingleton where T : MonoBehaviour {
	
	private static T instance;
	
	[SerializeField]
	[Tooltip("Kept through every scene, as the game's data owners are.")]
	private bool dontDestroyOnLoad = false;
	
	private List<IUnitySingleton> dependencies = new List<IUnitySingleton>();
	private bool initialized = false;
	
	public static T Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType<T>();
				if (instance == null) {
					instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
			}
			return instance;
		}
	}
	
	/// <summary>
	/// A singleton is initialized once every registered dependency is.
	/// </summary>
	public bool Initialized {
		get { return this.initialized; }
	}
	
	protected void RegisterDependency(IUnitySingleton dependency) {
		if (!this.dependencies.Contains(dependency)) {
			this.dependencies.Add(dependency);
		}
	}
	
	#region Unity messages
	
	public virtual void Awake() {
		if (instance == null) {
			instance = this as T;
		}
		if (instance == this) {
			if (this.dontDestroyOnLoad) {
				DontDestroyOnLoad(gameObject);
			}
		} else {
			// The singleton already lives (kept from an earlier scene): this copy goes.
			Destroy(gameObject);
		}
	}
	
	public virtual bool Update() {
		// An empty dependency list counts as all initialized, so a singleton without dependencies
		// is ready after its first Update.
		this.initialized = this.dependencies.TrueForAll(dependency => dependency.Initialized);
		return this.initialized;
	}
	
	public virtual bool FixedUpdate() {
		return this.dependencies.TrueForAll(dependency => dependency.Initialized);
	}
	
	public virtual void OnDestroy() {
		// Only the live singleton clears the reference, so destroying a duplicate leaves it in
		// place.
		if (instance == this) {
			instance = null;
		}
	}
	
	#endregion
}
