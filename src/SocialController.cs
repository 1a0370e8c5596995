/*
 * Static social hooks with empty bodies, so each call does nothing.
 */
using UnityEngine;

public class SocialController
{
    public static void Init() {
    }

    public static void SendScore(long score)
    {
    }

	public static void AchieveLevel(int level) {
	}
}
