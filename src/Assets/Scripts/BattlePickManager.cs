/*
 * An empty MonoBehaviour whose constructor, Start and Update do nothing.
 */
using UnityEngine;

public class BattlePickManager : MonoBehaviour
{
	public BattlePickManager ()
	{
	}

	void Start ()
	{
	}
	

	void Update ()
	{
	}
}
