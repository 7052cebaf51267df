/*
 * Game-flow statistics screen: stats are shown on entry, and Cancel or the close button returns to
 * the main menu.
 */
using UnityEngine;

public class StateGameFlow : StateProcess
{
    public override void Init()
    {
        GameFlowService.instance.ShowStats();
    }
    public void Update()
    {
        // Return
        if (Input.GetButtonDown("Cancel") == true)
        {
            // Cancel behaves like the close button.
            OnClickClose();
        }
    }
    public override void Exit()
    {

    }

    public void OnGUI()
    {
    }

    public void OnClickClose()
    {
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_05_MENU_BACKWARD);

        Process.SetState(typeof(StateMainMenu));
    }
}
