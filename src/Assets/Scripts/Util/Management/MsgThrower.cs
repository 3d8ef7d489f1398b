using UnityEngine;

/// <summary>
/// Sends Action to Target once after wait seconds, then removes only this component; wait of 0 or
/// less fires in Start.
/// </summary>
public class MsgThrower : MonoBehaviour
{
	public GameObject Target;
	public string Action;
	public float wait;
	// Use this for initialization
	void Start()
	{
		if (wait <= 0)
		{
			Target.SendMessage(Action);
			Destroy(this);
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		wait -= Time.deltaTime;
		if (wait <= 0)
		{
			Target.SendMessage(Action);
			Destroy(this);
		}
	}
}
