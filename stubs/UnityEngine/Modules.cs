// A plain stand-in for Unity's UI, Audio, SceneManagement and Events modules: only the members the game calls.
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text = "";
	}

	public class Image : MonoBehaviour
	{
	}

	public class Selectable : MonoBehaviour
	{
		public Navigation navigation;
	}

	public struct Navigation
	{
		public Selectable selectOnUp;
		public Selectable selectOnDown;
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> values = new Dictionary<string, float>();

		public bool SetFloat(string name, float value)
		{
			values[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// As in Unity, the scene is loaded at the end of the frame.
		public static void LoadScene(string sceneName) => Host.LoadAtFrameEnd(sceneName);
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		UnityAction calls;

		public void AddListener(UnityAction call) => calls += call;

		public void Invoke() => calls?.Invoke();
	}
}
