/*
 * Starts Firebase when the component wakes. It caches the device identifier and asks Firebase to
 * check and fix its dependencies. Only when that check reports Available does InitFirebase bind
 * the default app, enable analytics and use the device identifier as the analytics user id.
 * Exceptions are swallowed, and only an InitializationException is reported, as an analytics
 * event.
 */
using System;
using Firebase;
using Firebase.Analytics;
using UnityEngine;
using Parameter = Firebase.Analytics.Parameter;

public class CrashlyticsInit : MonoBehaviour
{
    private static FirebaseApp FirebaseApp;
    private bool _firebaseIsReady;
    private string _deviceId;
    private DependencyStatus _dependencyStatus = DependencyStatus.UnavailableOther;

    private void Awake()
    {
        try
        {
            // The identifier is cached here so that the continuation and InitFirebase only read a
            // stored string.
            _deviceId = SystemInfo.deviceUniqueIdentifier;

            FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
            {
                _dependencyStatus = task.Result;
                // Any status other than Available leaves Firebase uninitialized and
                // _firebaseIsReady false.
                if (_dependencyStatus == DependencyStatus.Available)
                {
                    InitFirebase();
                }
            });
        }
        catch (Exception) { }
    }

    private void InitFirebase()
    {
        try
        {
            FirebaseApp = FirebaseApp.DefaultInstance;

            FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
            FirebaseAnalytics.SetUserId(_deviceId);

            _firebaseIsReady = true;
        }
        catch (Exception e)
        {
            // Only initialization failures are logged, with their InitResult as a parameter; other
            // exceptions are dropped without a trace.
            if (e is InitializationException exception)
            {
                FirebaseAnalytics.LogEvent("FirebaseException",
                    new Parameter("Origin", "Init"),
                    new Parameter("InitResult", exception.InitResult.ToString()));
            }
        }
    }
}
