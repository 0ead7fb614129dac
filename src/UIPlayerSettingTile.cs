using UnityEngine;

/// <summary>
/// One slot of the player-settings screen: the name of the device that joined on it.
/// </summary>
public class UIPlayerSettingTile : MonoBehaviour
{
    public UILabel deviceLabel;

    public void SetDevice(InControl.InputDevice device)
    {
        deviceLabel.text = device.Name;
    }

    public void ResetDevice()
    {
        deviceLabel.text = "";
    }
}
