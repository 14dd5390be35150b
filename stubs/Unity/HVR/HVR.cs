// Stand-in for the Huawei HVR SDK (HVRCORE, HVR.IO): the controller's buttons are the presses the host makes; the cameras are
// Transforms the scene sets.
using UnityEngine;
using UnityStandIn;

namespace HVRCORE
{
    public enum ButtonType { Button1, HomeButton, TriggerClick }

    public interface IController
    {
        bool IsButtonDown(ButtonType button);
        bool IsButtonPressed(ButtonType button);
    }

    public interface IControllerHandle
    {
        int[] GetValidIndices();
        IController GetControllerByIndex(int index);
    }

    public static class HvrApi
    {
        public static IControllerHandle GetControllerHandle() => new Handle();
        class Handle : IControllerHandle
        {
            public int[] GetValidIndices() => new[] { 0, 1 };
            public IController GetControllerByIndex(int index) => new Controller();
        }
        class Controller : IController
        {
            public bool IsButtonDown(ButtonType button) => Host.IsDown(button);
            public bool IsButtonPressed(ButtonType button) => Host.IsHeld(button);
        }
    }

    public static class HVRLayoutCore
    {
        public static Transform m_LeftCamObj, m_SingleCtrObj;
    }
}

namespace HVR.IO
{
    /// <summary>Named by a using only.</summary>
    public static class Placeholder { }
}
