/// <summary>
/// A local notification of the game, as listed in the notification manager.
/// </summary>
[System.Serializable]
public class LofLocalNotification
{
}
