/*
 * Declares a rotation speed, a renderer field, and statics shared by every instance.
 */
using UnityEngine;

public class RotateObject : MonoBehaviour
{
	private Renderer objectRenderer;

	public float speed = 100.0f;

	public static int objectRotateCount = 0;
	public static int lastFrame;
}
