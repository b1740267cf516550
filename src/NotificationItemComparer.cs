/*
 * Orders notifications by ascending triggerTimeSeconds, so sorting puts the earliest trigger
 * first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NotificationItemComparer : IComparer<NotificationItem>
{
    public int Compare(NotificationItem x, NotificationItem y)
    {
        return x.triggerTimeSeconds.CompareTo(y.triggerTimeSeconds);
    }
}
