/*
 * Opens the config panel whenever DoAction is invoked.
 */
using UnityEngine;

public class OpenConfig : MonoBehaviour {
	public void DoAction()
	{
		ConfigPanel.Open();
	}
}
