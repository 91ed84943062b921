// Stand-in for Unity's UI (UnityEngine.UI), which cannot be had here: texts, images and buttons, no drawing.
using System;

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
	}

	public class Image : Behaviour
	{
		public Sprite sprite;
		public Color color = new Color(1, 1, 1, 1);
	}

	public class Button : Behaviour
	{
		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		public class ButtonClickedEvent
		{
			// No clicks here: the start calls UIManager's methods by name.
			public void AddListener(Action call) { }
		}
	}
}
