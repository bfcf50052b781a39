// Stand-in for the ex2D sprite package (its sprite renderer), not its code: plain components that
// only hold what the game sets on them. Nothing is drawn.
using UnityEngine;

namespace ex2D
{
    // Keeps the namespace visible to `using ex2D;` in other assemblies.
    internal class Ex2DPackage
    {
    }
}

public class exSprite : MonoBehaviour
{
    public Color color = Color.white;
}

public class exSpriteBorder : MonoBehaviour
{
    public float width;
    public Color color = Color.white;
}

public class exSpriteFont : MonoBehaviour
{
    public string text;
}
