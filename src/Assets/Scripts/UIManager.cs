/*
 * Keeps one live instance per Resources path in a static dictionary. OpenPanel first destroys any
 * instance already stored under that name, then creates a fresh one at the given position and
 * rotation. ClosePanel drops the entry even if its object is already gone.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 面板管理：打开Resources下的面板预制体，关闭已打开的面板
/// </summary>
public class UIManager : Singleton<UIManager>
{
    public GameObject Canvas;

    private static Dictionary<string, GameObject> openPanels = new Dictionary<string, GameObject>();

    public static GameObject OpenPanel(string name, Vector3 position, Vector3 eulerAngles, bool active)
    {
        ClosePanel(name, true);
        GameObject panel = Instantiate(Resources.Load<GameObject>(name), position, Quaternion.Euler(eulerAngles));
        panel.SetActive(active);
        openPanels[name] = panel;
        return panel;
    }

    public static void ClosePanel(string name, bool destroy)
    {
        if (!openPanels.ContainsKey(name)) return;
        GameObject panel = openPanels[name];
        openPanels.Remove(name);
        if (panel == null) return;
        if (destroy) Destroy(panel);
        else panel.SetActive(false);
    }
}
