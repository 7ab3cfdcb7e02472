// Stand-in for the SDK host bridge (messages to the app that embeds the player): records every message.
using System.Collections.Generic;

public static class SDK
{
    public static readonly List<string> Messages = new List<string>();

    public static void ActivateButton0(string message)
    {
        lock (Messages) Messages.Add(message);
        UnityEngine.Debug.Log("SDK: " + message);
    }
}
