using UnityEngine;

/// <summary>
/// Keeps the active chunks as one run from min to max and moves either end by one chunk when the
/// camera edge passes it.
/// </summary>
public class TerrainRenderer {
    private ChunkPool chunkPool;
    private Transform transform;

    public Camera camera;
    public int min, max;
    /// <summary>
    /// This is a margin in the pool's local x that the view edge must pass before a chunk is
    /// switched.
    /// </summary>
    public float offset = 10f;

    public TerrainRenderer(ChunkPool chunkPool, Camera camera, float offset) {
        this.chunkPool = chunkPool;
        this.camera = camera;
        this.offset = offset;
    }

    /// <summary>
    /// The window starts at the full chunk list. Chunks only switch when their activeSelf disagrees
    /// with the move.
    /// </summary>
    public void Start() {
        transform = chunkPool.GetTransform();
        min = 0;
        max = chunkPool.chunks.Count-1;
    }

    /// <summary>
    /// Each branch moves its bound by at most one chunk per frame, so a fast camera catches up over
    /// several frames.
    /// </summary>
    public void Update() {
        if(camera == null) {
            return;
        }

        // Cuando la camara se mueve a la derecha
        var viewLeft = transform.InverseTransformPoint(camera.ViewportToWorldPoint(new Vector3(0, 0, transform.position.z - camera.transform.position.z)));
        
        // Si el chunk minimo es menor que el total de chunks disponibles
        if(this.min <= chunkPool.chunks.Count-1) {
            // Si la posicion en X de la camara es mayor que el punto minimo y maximo del chunk
            if(viewLeft.x > chunkPool.GetChunkEndPoint(this.min).x + offset) {
                // Si el chunk actual esta activo
                if(chunkPool.chunks[this.min].chunkObject.activeSelf) {
                    // min only advances when a chunk was actually switched off. It can reach
                    // chunks.Count, which the guard above allows for.
                    chunkPool.chunks[this.min].chunkObject.SetActive(false);
                    this.min++;
                }        
            }
        }
        // Si el chunk minimo es mayor que 0
        if(this.min > 0) {
            // When the left view edge comes back within offset of the previous chunk's end, that
            // chunk is re-enabled and the window grows left.
            if(viewLeft.x < chunkPool.GetChunkEndPoint(this.min-1).x + offset) {
                if(!chunkPool.chunks[this.min-1].chunkObject.activeSelf) {
                    chunkPool.chunks[this.min-1].chunkObject.SetActive(true);
                    this.min--;
                }
            }
        }

        // Cuando la camara se mueve a la izquierda
        var viewRight = transform.InverseTransformPoint(camera.ViewportToWorldPoint(new Vector3(1, 0, transform.position.z - camera.transform.position.z)));
        
        // Si el chunk maximo es mayor que 0
        if(this.max >= 0) {
            // Si la posicion en X de la camara es menor que el punto minimo y maximo del chunk
            if(viewRight.x < chunkPool.GetChunkStartPoint(this.max).x - offset) {
                // Si el chunk actual esta activo
                if(chunkPool.chunks[this.max].chunkObject.activeSelf) {
                    // max can drop to -1 once every chunk is off, and the guard above stops
                    // indexing at that point.
                    chunkPool.chunks[this.max].chunkObject.SetActive(false);
                    this.max--;
                }        
            }
        }
        // Si el chunk maximo es menor que el total de chunks disponibles
        if(this.max < chunkPool.chunks.Count-1) {
            // The right edge mirrors the left one, but it compares against chunk start points
            // minus offset.
            if(viewRight.x > chunkPool.GetChunkStartPoint(this.max+1).x - offset) {
                if(!chunkPool.chunks[this.max+1].chunkObject.activeSelf) {
                    chunkPool.chunks[this.max+1].chunkObject.SetActive(true);
                    this.max++;
                }
            }
        }
    }
}
