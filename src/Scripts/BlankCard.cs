/*
 * An empty MonoBehaviour whose constructor, Start and Update do nothing.
 */
using UnityEngine;

public class BlankCard : MonoBehaviour
{
	public BlankCard ()
	{
	}

	void Start ()
	{
	}
	

	void Update ()
	{
	}
}
