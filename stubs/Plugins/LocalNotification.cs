// Stand-in for the local-notification plug-in: no device notification is ever scheduled, so there is nothing to cancel.
public static class LocalNotification
{
	public static void CancelNotification(int id)
	{
	}
}
