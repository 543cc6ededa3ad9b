using UnityEngine;
using System;

/// <summary>
/// At start, gives the attached audio source a random volume and pitch within the set ranges; equal
/// bounds fix them.
/// </summary>
public class RandomSound : MonoBehaviour
{
	public float volumeMin = 1;
	public float volumeMax = 1;
	public float pitchMin = 1;
	public float pitchMax = 1;

	void Start() {
		audio.volume = UnityEngine.Random.Range(volumeMin, volumeMax);
		audio.pitch = UnityEngine.Random.Range(pitchMin, pitchMax);
	}

	void Update() {

	}
}
