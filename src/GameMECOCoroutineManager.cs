using UnityEngine;
using System.Collections;
using System;

public class GameMECOCoroutineManager : SVSingletonBehaviour<GameMECOCoroutineManager>
{
  public delegate void StartupMECOHandler( bool forceStartup );
  public static event StartupMECOHandler OnStartupMECOEvent;
  public static void RaiseStartupMECO( bool forceStartup )
  {
    if( OnStartupMECOEvent != null )
    {
      OnStartupMECOEvent( forceStartup );
    }
  }

  private double startupInterval = 15.0;

  private DateTime lastTryTime = DateTime.MinValue;

  public void StartupMECO( bool forceStartup )
  {
    if( this != null )
    {
      base.StartCoroutine( StartupMECOCoroutine( forceStartup ) );
    }
  }

  /// <summary>
  /// Waits in one-second steps until startupInterval seconds have passed since the last attempt.
  /// Overlapping calls each wait and each raise the event once the gap has passed.
  /// </summary>
  private IEnumerator StartupMECOCoroutine( bool forceStartup )
  {
    //no reason to try and startup xMECO more than once a startupInterval - if people are choosing to quick log out and log back in (which can re-fire this event) then we use this to prevent spamming the server.
    while( DateTime.UtcNow - lastTryTime < TimeSpan.FromSeconds( startupInterval ) )
    {
      yield return new WaitForSeconds( 1 );
    }

    // The time is taken before the event is raised, so a handler that starts the sequence again is
    // throttled too.
    lastTryTime = DateTime.UtcNow;
    RaiseStartupMECO( forceStartup );
    yield break;
  }
}
