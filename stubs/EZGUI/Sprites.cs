// Stand-in for the EZGUI interface kit's sprites and texts (nothing drawn): they only record their
// size, colour and text. Each needs a MeshRenderer, so disabling that renderer hides them.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class SpriteRoot : MonoBehaviour
{
    public float width;
    public float height;
    public Color Color = new Color(1f, 1f, 1f, 1f);

    public void SetSize(float w, float h)
    {
        width = w;
        height = h;
    }
}

public class PackedSprite : SpriteRoot
{
}

// A text whose lines are each characterSize high.
[RequireComponent(typeof(MeshRenderer))]
public class SpriteText : MonoBehaviour
{
    public string text = "";
    public float characterSize = 1f;
    public Color Color = new Color(1f, 1f, 1f, 1f);

    public string Text
    {
        get { return text; }
        set { text = value ?? ""; }
    }

    public void SetCharacterSize(float size)
    {
        characterSize = size;
    }

    // Only the height is kept: y is the lines, each times the character size.
    public Vector2 Size
    {
        get { return new Vector2(0f, text.Length == 0 ? 0f : text.Split('\n').Length * characterSize); }
    }
}
