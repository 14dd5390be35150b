/*
 * In Awake, activates only the input at curInputIndex and its player object, deactivates the rest,
 * and exposes the chosen one as curInput.
 */
using System.Collections.Generic;
using UnityEngine;
using ZZTool;

public class InputManager : Singleton<InputManager> {



    public List<InputCheck> inputs;

    protected override void Awake() {
        base.Awake();
        // curInputIndex must be a valid index, and the chosen input's player must be set, since
        // only the other inputs' players are null-checked.
        for(int i = 0; i < inputs.Count; i++) {
            if(i == curInputIndex) {
                continue;
            }

            inputs[i].gameObject.SetActive(false);
            if(inputs[i].player != null) inputs[i].player.SetActive(false);
        }

        curInput = inputs[curInputIndex];
        curInput.gameObject.SetActive(true);
        curInput.player.SetActive(true);
    }

    public InputCheck curInput;

    public int curInputIndex;

    /// <summary>
    /// Shake goes to every input in the list, active or not.
    /// </summary>
    public void AllShake() {
        for(int i = 0; i < inputs.Count; i++) {
            inputs[i].Shake();
        }
    }

    public void Shake(int index) {
        inputs[index].Shake();
    }
}
