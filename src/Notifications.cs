/*
 * A coroutine that stores a fixed player id, then polls every 0.1 unscaled seconds, for at most 3
 * seconds, until GameSettings has a notification channel URI. It marks itself initialized either
 * way, so later calls return at once.
 */
using Assets;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SocialPlatforms;

public static class Notifications
{
	public static bool notificationInitialized;

	public static IEnumerator RegisterNotificationChannel()
	{
		if (notificationInitialized) {
			yield break;
		}

		GameSettings.Instance.OneSignalPlayerId = "DUMMY";

		var dtStarted = DateTime.Now;
		while (DateTime.Now - dtStarted < TimeSpan.FromSeconds(3) && string.IsNullOrEmpty(GameSettings.Instance.NotificationChannelUri)) {
			yield return new WaitForSecondsRealtime(0.1f);
		}
		notificationInitialized = true;
	}

	private static void OneSignal_subscriptionObserver(OSSubscriptionStateChanges stateChanges)
	{
		GameSettings.Instance.OneSignalPlayerId = stateChanges.to.userId;
	}
}
