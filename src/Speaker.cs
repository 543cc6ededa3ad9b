/*
 * Shows queued speech text above the object it is attached to, one sentence at a time. Update
 * counts down the front sentence and removes it when its time runs out. OnGUI draws it in its own
 * color, saving and restoring the settings of the shared skin's label.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class Speaker : MonoBehaviour {

	GUISkin skin;
	List<Sentence> sentences = new List<Sentence>();

	class Sentence {
		/// <summary>
		/// Display time per character: "Hello" stays for 2.5 seconds.
		/// </summary>
		public static float timePerLetter = 0.5f;

		public String words;
		public float time;
		public Color color;

		public Sentence(String w) {
			words = w;
			time = timePerLetter * w.Length;
			color = Color.white;
		}
		
		public Sentence(String w, Color c) {
			words = w;
			time = timePerLetter * w.Length;
			color = c;
		}
	}

	public void AddSentence(String s, Color c) {
		sentences.Add(new Sentence(s, c));
	}

	public void AddSentence(String s) {
		sentences.Add(new Sentence(s));
	}

	/// <summary>
	/// Discards any queued text so the new sentence shows at once.
	/// </summary>
	public void ReplaceSentence(String s) {
		sentences.Clear();
		sentences.Add(new Sentence(s));
	}

	public void ReplaceSentence(String s, Color c) {
		sentences.Clear();
		sentences.Add(new Sentence(s, c));
	}
	
	void Start () {
		skin = (GUISkin)Resources.Load("baseSkin");
	}
	
	void Update () {
		// The front sentence's time runs down here, once a frame; OnGUI may run several times a frame.
		if(sentences.Count > 0) {
			Sentence s = sentences[0];
			s.time -= Time.deltaTime;
			if(s.time < 0) {
				sentences.RemoveAt(0);
			}
		}
	}

	void OnGUI() {
		if(sentences.Count > 0) {
			Sentence s = sentences[0];
			float screenWidth = Screen.width;
			float screenHeight = Screen.height;
			GUI.skin = skin;
			GUI.skin.label.fontSize = (int)(.03125F * screenHeight * Global.fontScale);
			Color c = GUI.skin.label.normal.textColor;
			GUI.skin.label.normal.textColor = s.color;
			TextAnchor a = skin.label.alignment;
			GUI.skin.label.alignment = TextAnchor.LowerCenter;
			Vector3 sPos = Camera.main.WorldToViewportPoint(transform.position + 0.5F * Vector3.forward);
			// The rect is screen-sized and centred on sPos.x * width, and its bottom edge is at
			// GUI y (1 - sPos.y) * height, the screen point half a unit ahead of the speaker.
			// Lower-centre alignment therefore places the bottom middle of the text on that point.
			Utils.OutlinedLabel(new Rect(sPos.x * screenWidth - screenWidth / 2, -sPos.y * screenHeight, screenWidth, screenHeight), s.words);
			GUI.skin.label.normal.textColor = c;
			GUI.skin.label.alignment = a;
		}
	}
}
