// Stand-in for the Google VR / Skyworth SDK input (GvrControllerInput, GvrHead): the app button is a press the host makes.
using UnityEngine;
using UnityStandIn;

public static class GvrControllerInput
{
    /// <summary>What the host presses for the controller's app button.</summary>
    public const string AppButtonName = "AppButton";
    public static bool AppButtonDown => Host.IsDown(AppButtonName);
    public static bool AppButton => Host.IsHeld(AppButtonName);
}

public class GvrHead : MonoBehaviour
{
    public static GvrHead Instance { get; private set; }
    void Awake() => Instance = this;
}
