/*
 * Serializable map from SoundName to AudioClip, and a serializable pairing of a name with a clip.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Audio;
using RotaryHeart.Lib.SerializableDictionary;


[Serializable]
public class MyDictionary : SerializableDictionaryBase<SoundName, AudioClip> { }

[Serializable]
public class MusicsAndSound
{
		
	public string name;
	public AudioClip audio;
}
