// Stand-in for Unity's UI: the fields the scripts read and write; nothing is drawn.
namespace UnityEngine.UI;
public class Text : Component {
    public string text = "";
}
public class InputField : Component {
    public string text = "";
}
public class Toggle : Component { }
public class Button : Component {
    public bool interactable = true;
}
public class Image : Component {
    public Sprite sprite;
}
