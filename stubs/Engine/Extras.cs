// Stand-in for the Unity engine's editor attributes (UnityEngine): ExecuteInEditMode and AddComponentMenu, which
// only the editor reads; and the small members the effect scripts use.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { componentMenu = menuName; }
        public string componentMenu { get; private set; }
    }
}

namespace UnityEngine
{
    /// <summary>A 2D sprite's renderer: keeps its sprite and tint (nothing is drawn).</summary>
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public static class Graphics
    {
        /// <summary>Copies the source into the destination through the material's shader: nothing is drawn.</summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public static class GUILayout
    {
        public static void Space(float pixels) { }
    }
}
