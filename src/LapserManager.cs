/*
 * A MonoBehaviour notification generator whose GenerateNotifications method currently does
 * nothing.
 */
using UnityEngine;

public class LapserManager : MonoBehaviour, INotificationGenerator
{
    public void GenerateNotifications()
    {

    }
}
