// Stand-in for NGUI, the UI widget kit on the engine: only the members that the game calls. The
// widgets keep their values; nothing is drawn.
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text = "";
}

public class UISprite : MonoBehaviour
{
    public string spriteName = "";
}

public class UITexture : MonoBehaviour
{
    public Texture mainTexture;
}

public class UIProgressBar : MonoBehaviour
{
    /// <summary>The bar whose change is being handled.</summary>
    public static UIProgressBar current;
    public float value;
}

public class UISlider : UIProgressBar
{
}

public class UIToggle : MonoBehaviour
{
    /// <summary>The toggle whose change is being handled.</summary>
    public static UIToggle current;
    public bool value;
}

public class UICamera : MonoBehaviour
{
    public static GameObject selectedObject;

    /// <summary>Sends the message to the object, as a click or other UI event.</summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go != null)
            go.SendMessage(funcName, obj);
    }
}
