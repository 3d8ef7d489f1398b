// Stand-in for Easy Save 2 (Moodkie): nothing to set up; the game's saves go through SaveHelper.
public static class ES2
{
	public static void Init()
	{
	}
}
