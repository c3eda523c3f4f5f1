// Namespaces the game names in a using directive but takes no type from: a namespace reaches another assembly only
// through a type in it, so each gets one of Unity's types here (src/ReloadShaderToEditor.cs: using UnityEngine.Rendering).
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}
