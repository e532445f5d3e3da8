using UnityEngine;

/// <summary>
/// Receives the callbacks sent when a local notification is set or when the app
/// is opened because of a local notification.
/// </summary>
public class LocalNotifCallbacks : MonoBehaviour
{
	/// <summary>
	/// Takes no id, so it cannot tell which notification was scheduled.
	/// </summary>
	private void OnSetLocalNotification()
	{
		// This means the notification has been set successfully. 
		// Do what you want to do after the notification is set.
	}
			
	/// <summary>
	/// Only the exact, case-sensitive id "TestName" is handled; any other id, including null,
	/// returns without doing anything.
	/// </summary>
	private void OnLocalNotificationFired(string id)
	{
		// This means your game was opened because of a notification. 
		// Do something to the local data if you want, such as incrementing the
		// value the notification was about, so when the app loads, the local
		// data is up to date!

		// Your logic may look something like this:
		if(id == "TestName")
		{
			// Player has received the "TestName" notification, and opened the app because of it!
			Debug.Log("This is where you would handle the app being opened because of a specific notification");
		}
	}
}
