/*
 * Keeps one manager in the static instance and holds a list of notification entries; its other
 * methods have empty bodies.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocalNotificationManager : MonoBehaviour
{
	public List<LofLocalNotification> lofLocalNotificationList;
    
    public static LocalNotificationManager instance;
    void Awake()
    {
        // A later copy hands its parent over to the existing instance, then destroys itself.
        if (instance != null)
        {
            instance.transform.parent = transform.parent;
            Destroy(gameObject);
            return;
        }
        instance = this;
    }

    void Start ()
	{
	
	}

    void Update()
    {
        
    }

    public void ResetNotification()
    {

    }

    void ScheduleNotification(LofLocalNotification loFLocalNotification)
    {

    }
}
