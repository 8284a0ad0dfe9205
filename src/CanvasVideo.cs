using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;

public class CanvasVideo : MonoBehaviour {

    public VideoPlayer player;
    private RenderTexture renderTexture;
    //just re-render if already started to play
    private bool isStarted = false;
    //drag this manually, texture from this will be used for UI
    public RawImage image;
 
    void Update()
        {
        if (!isStarted && player.clip != null)
            {
            // Sized once from the first clip seen. A later clip of another size keeps this
            // texture. Depth 0 means no depth buffer.
            renderTexture = new RenderTexture((int)player.clip.width, (int)player.clip.height, 0);
            player.targetTexture = renderTexture;
 
            //assign texture everytime on start
            image.texture = renderTexture;
            //avoid repeating this
            isStarted = true;
            }
        }
}
