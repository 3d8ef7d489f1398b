/*
 * An empty MonoBehaviour whose constructor, Start and Update do nothing.
 */
using UnityEngine;

public class BattleTreasureManager : MonoBehaviour
{
	public BattleTreasureManager ()
	{
	}

	void Start ()
	{
	}
	

	void Update ()
	{
	}
}
