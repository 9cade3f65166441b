/*
 * Scrolls a texture offset on the renderer's shared material every frame, at uvAnimationRate per
 * second, only while the renderer is enabled.
 */
using UnityEngine;

public class PDT_ScrollingUVs : MonoBehaviour {

    public Vector2 uvAnimationRate = new Vector2( 1.0f, 0.0f );
    public string textureName = "_Distort";

    Vector2 uvOffset = Vector2.zero;

    void LateUpdate() 
    {
        uvOffset += ( uvAnimationRate * Time.deltaTime );
        if(GetComponent<Renderer>().enabled)
        {
            GetComponent<Renderer>().sharedMaterial.SetTextureOffset( textureName, uvOffset );
        }
    }
}
