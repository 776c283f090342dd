/*
 * On start it calls StaticManager.getInstance and creates two AndroidJavaObjects kept in static
 * fields; play loads the selectmap scene.
 */
using UnityEngine;

public class MenuAction : MonoBehaviour
{
    public static AndroidJavaObject activityContext;
    public static AndroidJavaObject toastExample;

    void Start()
    {
        StaticManager.getInstance();
        activityContext = new AndroidJavaObject("android.app.Activity");
        toastExample = new AndroidJavaObject("ToastExample", activityContext);
    }

    public void play()
    {
        Application.LoadLevel("selectmap");
    }
}
