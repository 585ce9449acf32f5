// Stand-in for the EZGUI interface kit's sprites and texts (nothing drawn): they only record their
// size, colour and text. Each needs a MeshRenderer, so disabling that renderer hides them.
using System.Text.RegularExpressions;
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

// A text whose lines are each characterSize high; "[#RRGGBB]" colour tags take no room.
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

    // x: the longest line's characters, y: the lines, each times the character size.
    public Vector2 Size
    {
        get
        {
            if (text.Length == 0)
            {
                return new Vector2(0f, 0f);
            }
            string[] lines = Regex.Replace(text, @"\[#[0-9A-Fa-f]{6,8}\]", "").Replace("\r", "").Split('\n');
            int longest = 0;
            foreach (string line in lines)
            {
                longest = Mathf.Max(longest, line.Length);
            }
            return new Vector2(longest * characterSize, lines.Length * characterSize);
        }
    }
}
