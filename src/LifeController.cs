/*
 * Keeps a count of lives that refills one at a time on a countdown, and can grant unlimited lives
 * until a deadline. The count and the timestamps are saved in PlayerPrefs, and lives earned while
 * the app was closed are worked out again when it starts or resumes. Init calls ReadStoredData and
 * then starts UpdateTimer, which ticks once a second. Each tick reports the countdown text, or
 * "FULL", through OnLifeTimerUpdateEvent. Changes to the count go out through
 * OnLifeCountUpdatedEvent. Pause and focus callbacks are ignored until StartGame sets isGameStart,
 * two seconds after Init.
 */
using System;
using LannoLin;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The lives controler.
/// </summary>
public class LifeController : Singleton<LifeController> {
    public int livesCount { get { return _livesCount; } }
    public int maxLivesCount { get { return _maxLivesCount; } }
    [HideInInspector]
    public DateTime refillTimer;
    [HideInInspector]
    public TimeSpan lifeRefillTime = TimeSpan.FromSeconds( 1800 ); // 30 minutes default
    public static event System.Action<string, bool> OnLifeTimerUpdateEvent;
    public static event System.Action<int, bool> OnLifeCountUpdatedEvent;
    // private properties
    bool isTimerRunning;
    [HideInInspector]
    public bool isInfiniteTimer;
    /// <summary>
    /// These starting values are replaced by the stored count in ReadStoredData. The maximum also
    /// serves as the default when nothing has been saved yet.
    /// </summary>
    int _livesCount = 5, _maxLivesCount = 5;
    bool isGameStart;
    /// <summary>
    /// Makes sure "FULL" is sent only once for each stretch at full lives. Every countdown tick
    /// clears it again.
    /// </summary>
    bool isFullLifeCalled;
    
    /// <summary>
    /// Raises the application focus event.
    /// </summary>
    /// <param name="focus">Focus.</param>
    void OnApplicationFocus( bool focus ) {
        // Focus and pause callbacks can both fire for a single switch away from the app. The
        // shared PauseCalled flag lets only the first one act, so each pause or resume is handled
        // once.
        if ( isGameStart == true ) {
            if ( focus == true ) {           //game open
                if ( PauseCalled == true ) {
                    PauseCalled = false;
                    CallFromPause( !focus );
                }
            } else {
                if ( PauseCalled == false ) {
                    PauseCalled = true;
                    CallFromPause( !focus );
                }
            }
        }
    }
    
    bool PauseCalled;
    
    /// <summary>
    /// Raises the application pause event.
    /// </summary>
    /// <param name="ispaused">If set to <c>true</c> ispaused.</param>
    void OnApplicationPause( bool ispaused ) {
        if ( isGameStart == true ) {
            if ( !ispaused ) {                //game open
                if ( PauseCalled == true ) {
                    PauseCalled = false;
                    CallFromPause( ispaused );
                }
            } else { //game close
                if ( PauseCalled == false ) {
                    PauseCalled = true;
                    CallFromPause( ispaused );
                }
            }
        }
    }
    
    void CallFromPause( bool IsPaused ) {
        if ( isGameStart == true ) {
            if ( IsPaused ) {          //Paused
                // On pause only the end of unlimited lives needs saving. The life count and refill
                // stamp are already saved each time they change.
                if ( isInfiniteTimer ) {
                    WriteTimestamp( "InfiniteTimer", refillTimer );
                }
            } else { //Resume
                // On resume the count is rebuilt from the saved timestamps after a 0.5 s delay.
                // The one-second tick is restarted if it had stopped.
                Invoke( "ReadStoredData", 0.5f );
                if ( !IsInvoking( "UpdateTimer" ) ) {
                    InvokeRepeating( "UpdateTimer", 0f, 1f );
                }
            }
        }
    }
    
    /// <summary>
    /// Rebuilds the state from PlayerPrefs. It first restores any unexpired unlimited period, then
    /// loads the saved count and adds the lives earned since the last refill stamp. Any partial
    /// refill left over is carried into the new countdown.
    /// </summary>
    void ReadStoredData() {
        StopTimer();
        isInfiniteTimer = false;
        // If no stamp is saved, ReadTimestamp stores now and returns it, so the span is zero and
        // the key is deleted again.
        DateTime date = ReadTimestamp( "InfiniteTimer", UnbiasedTime.Instance.Now() );
        TimeSpan span1 = date - UnbiasedTime.Instance.Now();
        if ( span1.TotalSeconds > 0 ) {
            AddInfiniteTimer( span1.TotalSeconds );
        } else {
            PlayerPrefs.DeleteKey( "InfiniteTimer" );
        }
        _livesCount = PlayerPrefs.GetInt( "StoredLivesCount", _maxLivesCount );
        DateTime lastLifeRefillTime = ReadTimestamp( "LastLifeRefillTime", UnbiasedTime.Instance.Now() );
        TimeSpan secondsSinceLastRefill = UnbiasedTime.Instance.Now() - lastLifeRefillTime;
        // Example: 4000 s since the stamp with a 1800 s refill gives 2 lives. The remainder on the
        // next line is 400 s, so the next countdown is 1400 s.
        int refillLifeCount = (int)( (int)secondsSinceLastRefill.TotalSeconds / lifeRefillTime.TotalSeconds );
        int ss = Mathf.RoundToInt( (float)( secondsSinceLastRefill.TotalSeconds % lifeRefillTime.TotalSeconds ) );
        // At full lives no countdown is needed, so the refill stamp is removed. The tick is
        // cancelled unless the unlimited countdown still uses it.
        if ( _livesCount >= _maxLivesCount ) {
            SaveTimerData( true );
            PlayerPrefs.DeleteKey( "LastLifeRefillTime" );
            if ( IsInvoking( "UpdateTimer" ) && !isInfiniteTimer ) {
                CancelInvoke( "UpdateTimer" );
            }
        } else if ( refillLifeCount > 0 ) {
            AddLife( refillLifeCount, true );
            // Keep the partial refill already earned by dating the stamp back by the remainder.
            if ( _livesCount < _maxLivesCount ) {
                WriteTimestamp( "LastLifeRefillTime", UnbiasedTime.Instance.Now().AddSeconds( -ss ) );
                PlayerPrefs.Save();
            }
        }
        if ( _livesCount < _maxLivesCount ) {
            StartTimer( lifeRefillTime.TotalSeconds - ss );
        }
        CallOnLiveCountUpdated( _livesCount, isInfiniteTimer );
    }
    /// <summary>
    /// Reduces the life.
    /// </summary>
    /// <param name="count">Count.</param>
    public void ReduceLife( int count = 1 ) {
        bool dorefreshLife = false;
        // Does nothing when fewer than count lives remain or while lives are unlimited.
        if ( _livesCount >= count && !isInfiniteTimer ) {
            // Losing a life from full starts the first refill countdown and stamps the refill
            // time, because no stamp is kept while lives are full.
            if ( _livesCount >= _maxLivesCount ) {
                dorefreshLife = true;
                StartTimer( lifeRefillTime.TotalSeconds );
                if ( !IsInvoking( "UpdateTimer" ) ) {
                    InvokeRepeating( "UpdateTimer", 0f, 1f );
                }
                SaveTimerData( true );
            }
            _livesCount -= count;
            PlayerPrefs.SetInt( "StoredLivesCount", _livesCount );
            PlayerPrefs.Save();
            if ( dorefreshLife ) {
                SaveTimerData( dorefreshLife );
            }
            CallOnLiveCountUpdated( _livesCount, isInfiniteTimer );
        }
    }
    /// <summary>
    /// Adds the life.
    /// </summary>
    /// <param name="count">Count.</param>
    public void AddLife( int count, bool isSaveTimerData = false ) {
        if ( _livesCount < _maxLivesCount ) {
            _livesCount += count;
            // Clamping keeps the count within 0 and the maximum, so a large catch-up adds only as
            // many lives as fit.
            _livesCount = Mathf.Clamp( _livesCount, 0, _maxLivesCount );
            SaveTimerData( isSaveTimerData );
        }
        if ( _livesCount >= _maxLivesCount ) {
            StopTimer();
        }
        // AddInfiniteTimer passes the full maximum, so that path raises no event here. Its callers
        // report the new state afterwards.
        if ( count < _maxLivesCount )
            CallOnLiveCountUpdated( _livesCount, isInfiniteTimer );
    }
    
    void SaveTimerData( bool isSaveRefillTime ) {
        PlayerPrefs.SetInt( "StoredLivesCount", _livesCount );
        // The stamp is also refreshed whenever lives are full, so the next countdown measures from
        // this moment.
        if ( isSaveRefillTime || _livesCount >= _maxLivesCount ) {
            WriteTimestamp( "LastLifeRefillTime", UnbiasedTime.Instance.Now() );
        }
        PlayerPrefs.Save();
    }
    
    void UpdateTimer() {
        if ( isTimerRunning ) {
            TimeSpan span = refillTimer - UnbiasedTime.Instance.Now();
            isFullLifeCalled = false;
            // The format uses only arguments 1 and 2, so the refill countdown shows just minutes
            // and seconds.
            string timerString = string.Format( "{1:D2}:{2:D2}", ( int )span.Hours, span.Minutes, span.Seconds );
            if ( OnLifeTimerUpdateEvent != null )
                OnLifeTimerUpdateEvent.Invoke( timerString, isInfiniteTimer );
            // When a refill is due, one life is added and the countdown starts again. RestartTimer
            // leaves it stopped if lives are now full.
            if ( span.TotalSeconds <= 0 ) {
                AddLife( 1, true );
                RestartTimer( lifeRefillTime.TotalSeconds );
            }
        } else {
            if ( isInfiniteTimer ) {
                TimeSpan span = refillTimer - UnbiasedTime.Instance.Now();
                string timerString = string.Format( "{0}:{1:D2}:{2:D2}", ( int )span.TotalHours, span.Minutes, span.Seconds );
                isFullLifeCalled = false;
                if ( OnLifeTimerUpdateEvent != null ) {
                    // With less than an hour left, "0:05:30" gets a leading zero and becomes
                    // "00:05:30".
                    if ( ( int )span.TotalHours == 0 )
                        OnLifeTimerUpdateEvent.Invoke( "0" + timerString, isInfiniteTimer );
                    else
                        OnLifeTimerUpdateEvent.Invoke( timerString, isInfiniteTimer );
                }
                if ( span.TotalSeconds <= 0 ) {
                    OnInfiniteTimeComplete();
                }
            } else {
                if ( isFullLifeCalled == false && OnLifeTimerUpdateEvent != null ) {
                    isFullLifeCalled = true;
                    OnLifeTimerUpdateEvent.Invoke( "FULL", isInfiniteTimer );
                }
            }
        }
    }
    
    /// <summary>
    /// An unset key is read as "0". That case writes defaultValue under the key and returns it.
    /// Other values are DateTime.ToBinary longs written by WriteTimestamp.
    /// </summary>
    DateTime ReadTimestamp( string key, DateTime defaultValue ) {
        long value = System.Convert.ToInt64( PlayerPrefs.GetString( key, "0" ) );
        if ( value == 0 ) {
            WriteTimestamp( key, defaultValue );
            return defaultValue;
        } else
            return DateTime.FromBinary( value );
    }
    
    void WriteTimestamp( string key, DateTime time ) {
        PlayerPrefs.SetString( key, time.ToBinary().ToString() );
    }
    
    void StopTimer() {
        isTimerRunning = false;
    }
    
    void StartTimer( double seconds ) {
        isTimerRunning = true;
        refillTimer = UnbiasedTime.Instance.Now().AddSeconds( seconds );
    }
    
    void RestartTimer( double seconds ) {
        StopTimer();
        if ( _livesCount < _maxLivesCount ) {
            isTimerRunning = true;
            refillTimer = UnbiasedTime.Instance.Now().AddSeconds( seconds );
        }
    }
    /// <summary>
    /// Starts the infinite timer.
    /// </summary>
    /// <param name="seconds">Seconds.</param>
    public void StartInfiniteTimer( double seconds ) {
        AddInfiniteTimer( seconds );
        WriteTimestamp( "InfiniteTimer", refillTimer );
        ReadStoredData();
        if ( !IsInvoking( "UpdateTimer" ) ) {
            InvokeRepeating( "UpdateTimer", 0f, 1f );
        }
    }
    
    /// <summary>
    /// Extends the unlimited period by the given seconds from its current end, or from now if none
    /// is active. Example: 600 s left plus 3600 gives 4200 s from now. Lives are also filled to the
    /// maximum and the refill stamp is dropped.
    /// </summary>
    void AddInfiniteTimer( double seconds ) {
        PlayerPrefs.DeleteKey( "LastLifeRefillTime" );
        AddLife( _maxLivesCount, true );
        isTimerRunning = false;
        if ( !isInfiniteTimer ) {
            refillTimer = UnbiasedTime.Instance.Now();
            isInfiniteTimer = true;
        }
        TimeSpan span = refillTimer - UnbiasedTime.Instance.Now();
        double finalSec = span.TotalSeconds + seconds;
        refillTimer = UnbiasedTime.Instance.Now().AddSeconds( finalSec );
    }
    
    void OnApplicationQuit() {
        if ( isInfiniteTimer ) {
            WriteTimestamp( "InfiniteTimer", refillTimer );
        }
    }
    
    void OnInfiniteTimeComplete() {
        isInfiniteTimer = false;
        CallOnLiveCountUpdated( _livesCount, isInfiniteTimer );
    }
    
    void CallOnLiveCountUpdated( int lvsCount, bool isInfiniteLives ) {
        if ( OnLifeCountUpdatedEvent != null )
            OnLifeCountUpdatedEvent.Invoke( lvsCount, isInfiniteLives );
    }
    
    /// <summary>
    /// Sends the current count again, and "FULL" when lives are full and not unlimited, so a
    /// listener that subscribes late can show the present state.
    /// </summary>
    public void RefreshTimerData() {
        if ( OnLifeCountUpdatedEvent != null )
            OnLifeCountUpdatedEvent.Invoke( _livesCount, isInfiniteTimer );
        if ( _livesCount >= _maxLivesCount && isInfiniteTimer == false ) {
            if ( OnLifeTimerUpdateEvent != null )
                OnLifeTimerUpdateEvent.Invoke( "FULL", isInfiniteTimer );
        }
    }
    
    public void StartInfiniteTimerEvent() {
        if ( OnLifeTimerUpdateEvent != null )
            OnLifeTimerUpdateEvent.Invoke( "FULL", isInfiniteTimer );
    }

    /// <summary>
    /// The stored state is loaded before the tick begins. Pause handling stays disabled until
    /// StartGame runs two seconds later.
    /// </summary>
    public void Init() {
        ReadStoredData();
        if ( !IsInvoking( "UpdateTimer" ) ) {
            InvokeRepeating( "UpdateTimer", 0f, 1f );
        }
        Invoke( "StartGame", 2 );
    }
    
    void StartGame() {
        isGameStart = true;
    }
}
