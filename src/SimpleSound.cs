/*
 * Only holds scene references to the listener and the background and click sources.
 */
using UnityEngine;

public class SimpleSound : MonoBehaviour
{
	public AudioListener listener;
	public AudioSource as_bg;
	public AudioSource as_click;
}
