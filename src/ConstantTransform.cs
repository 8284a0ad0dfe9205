using UnityEngine;

/// <summary>
/// Gives you the ability to rotate and translate an object constantly and independently in given directions.
/// </summary>
public class ConstantTransform : MonoBehaviour {
    /// <summary>
    /// The translation vector.
    /// </summary>
    public Vector3 translation;

    /// <summary>
    /// Axis space where the translation should occur relative to.
    /// </summary>
    public Space translationSpace;

    /// <summary>
    /// The rotation vector.
    /// </summary>
    public Vector3 rotation;

    /// <summary>
    /// Axis space where the rotation should occur relative to.
    /// </summary>
    public Space rotationSpace;

    /// <summary>
    /// Translation and rotation are scaled by deltaTime, so they are rates per second.
    /// </summary>
    void Update() {
        transform.Translate(translation * Time.deltaTime, translationSpace);
        // E.g. rotation (0, 90, 0) gives a quarter turn each second at any frame rate.
        transform.Rotate(rotation * Time.deltaTime, rotationSpace);
    }
}
