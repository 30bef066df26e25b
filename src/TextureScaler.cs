/*
 * Resizes textures on the GPU: _gpu_scale stretches the source over a new RenderTexture of the
 * requested size and leaves it as the active target, then ReadPixels copies those pixels back and
 * the RenderTexture is released.
 * scaled reads into a fresh ARGB32 texture and leaves the source's size alone, while scale resizes
 * the given texture and reads into it. In both, ReadPixels must come straight after _gpu_scale.
 */
using UnityEngine;
 
//Only works on ARGB32, RGB24 and Alpha8 textures that are marked readable
 
public class TextureScaler
{
    #region Public functions

    //Returns a scaled copy of given texture.
    //Only works on ARGB32, RGB24 and Alpha8 textures.
    public static Texture2D scaled(Texture2D src, int width, int height, FilterMode mode = FilterMode.Trilinear)
    {
        // The read rect covers the whole target: scaling 4096×2048 to 1024×512 reads the rect
        // 0,0,1024,512.
        Rect texR = new Rect(0,0,width,height);
        RenderTexture rtt = _gpu_scale(src,width,height,mode);
         
        //Get rendered data back to a new texture
        Texture2D result = new Texture2D(width, height, TextureFormat.ARGB32, true);
        result.Resize(width, height);
        result.ReadPixels(texR, 0, 0, true);
        RenderTexture.active = null;
        Object.Destroy(rtt);
		return result;
    }
     
    //Scales the texture data of the given texture.
    //Only works on ARGB32, RGB24 and Alpha8 textures.
    public static void scale(Texture2D tex, int width, int height, FilterMode mode = FilterMode.Trilinear)
    {
        Rect texR = new Rect(0,0,width,height);
        RenderTexture rtt = _gpu_scale(tex,width,height,mode);
         
        // Update new texture
        tex.Resize(width, height);

        tex.ReadPixels(texR,0,0,true);
        RenderTexture.active = null;
        Object.Destroy(rtt);
        tex.Apply(true);
    }

    #endregion

    //*** Privates
     
    private static RenderTexture _gpu_scale(Texture2D src, int width, int height, FilterMode fmode)
    {
        //We need the source texture in VRAM because we render with it
        src.filterMode = fmode;
        src.Apply(true);         
         
        //Using RTT for best quality and performance
        RenderTexture rtt = new RenderTexture(width, height, 32);
        Graphics.SetRenderTarget(rtt);
         
        //Setup orthographic matrix since we're not using 3D
        GL.LoadPixelMatrix(0,1,1,0); // Orthographic projection | LHS
 
        //Blit the pixels on texture to the RenderTexture
        GL.Clear(true, true, new Color(0f, 0f, 0f, 0f));
        Graphics.DrawTexture(new Rect(0.0f,0.0f,1,1),src);
        return rtt;
    }
}
