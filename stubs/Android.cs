// Stand-in for Unity's Android bridge and the game's Android activity with its ad and billing services, which are
// not rebuilt: each call is logged. A rewarded skin ad counts as watched, and the activity reports it as its
// UnitySendMessage does; billing always answers unpaid, so nothing is ever sent back for NeedBuyGame.
using System;

namespace UnityEngine;

public class AndroidJavaObject : IDisposable
{
    public void Call(string methodName, params object[] args)
    {
        Debug.Log($"[Android activity] {methodName}({string.Join(", ", args)})");
        if (methodName == "ShowSkinAD") GameObject.Find("AdManager").SendMessage("PlaySkinADSuccess", args[0]);
        if (methodName == "NeedBuyGame") Debug.Log("[Android billing] not paid");
    }

    public T GetStatic<T>(string fieldName) => (T)(object)new AndroidJavaObject();
    public void Dispose() { }
}

public class AndroidJavaClass : AndroidJavaObject
{
    public AndroidJavaClass(string className) { }
}
