// Stand-in for the Unity engine's ScriptableObject (UnityEngine): a data asset that scripts reference; it keeps its values.
namespace UnityEngine
{
    public class ScriptableObject : Object { }
}
