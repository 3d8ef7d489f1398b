/*
 * Singleton for local notifications: AddNotification does nothing, ResetNotification zeroes the
 * static counter, and the _CancelNotification coroutine cancels IDs 0 to 9, one per frame, then
 * empties IdList.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NotificationManager : Singleton<NotificationManager>
{
#region Singleton
	public static NotificationManager Instance
	{
		get { return mInstance; }
		set { mInstance = value; }
	}
#endregion

	private List<int> IdList = new List<int>();
	
	private static int id = 0;
	public static void AddNotification(string title, string body, long delay)
	{
	}
	public static void ResetNotification()
	{
		id = 0;
	}

	public IEnumerator _CancelNotification()
	{
		for(int i = 0; i < 10; i++)
		{
			LocalNotification.CancelNotification(i);
			yield return null;
		}
		Instance.IdList.Clear();
	}
}
