using UnityEngine;

namespace Enigma.CoreSystems {
	/// <summary>
	/// Base of a manager script that runs once in a scene: starting it makes it the Instance that
	/// its static calls use.
	/// </summary>
	public class Manageable<T> : MonoBehaviour where T : Manageable<T> {
		public static T Instance { get; private set; }
		
		protected virtual void Start() {
			Instance = (T)this;
		}
	}
}
