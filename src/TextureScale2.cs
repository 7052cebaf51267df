/*
 * Makes a resized copy of a texture by mapping each destination pixel back to a point in the
 * source. The colour is then taken from the nearest source pixel, blended bilinearly from the four
 * surrounding pixels, or averaged over the source block that the destination pixel covers. The
 * source must be readable, because its pixels are read with GetPixels. The result is a new RGBA32
 * texture without mipmaps, and the source is left unchanged.
 */
using UnityEngine;

public class TextureScale2
{
 
    public enum ImageFilterMode : int
    {
        Nearest = 0,
        Biliner = 1,
        Average = 2
    }
 
 
    // Resizes the texture to newWidth and newHeight
    public static Texture2D ResizeTexture(Texture2D pSource, ImageFilterMode pFilterMode, float xWidth, float xHeight)
    {
 		//*** Variables
  		int i;
 
        //*** Get All the source pixels
        Color[] aSourceColor = pSource.GetPixels(0);
        Vector2 vSourceSize = new Vector2(pSource.width, pSource.height);
        
        // The float sizes are truncated here, in the pixel count and in the row split, so a width of
        // 100.7 gives 100 columns, while the centre maths still divides by the untruncated value.
        Texture2D result = new Texture2D((int)xWidth, (int)xHeight, TextureFormat.RGBA32, false);
        
        int xPixelCount   = (int)xWidth * (int)xHeight;
        Color[] aColor    = new Color[xPixelCount];
        
        // This is the number of source pixels per destination pixel. For example, shrinking 256 to
        // 128 gives 2 on each axis.
        Vector2 vPixelSize  = new Vector2( vSourceSize.x / xWidth, vSourceSize.y / xHeight);
 
        //*** Loop through destination pixels and process
        Vector2 vCenter = new Vector2();
		
		// Destination pixels are visited in row order, and i is also the index into the SetPixels
		// array.
		for(i =0; i< xPixelCount; i++)
        {
            //*** Figure out x&y
            float x = (float)(i % (int)xWidth);
            // For example, with a width of 128 and i = 300, x = 300 % 128 = 44 and y =
            // floor(300/128) = 2.
            float y = Mathf.Floor((float)(i) / (int)xWidth);
 
            //*** Calculate Center
            vCenter.x = (x / xWidth) * vSourceSize.x;
            // This scales the destination position into source coordinates. With a 256-wide
            // source, x = 44 maps to 44/128*256 = 88.
            vCenter.y = (y / xHeight) * vSourceSize.y;
   			
            //*** Do Based on mode
            //*** Nearest neighbour (testing)
            if(pFilterMode == ImageFilterMode.Nearest)
            {
                //*** Nearest neighbour (testing)
                vCenter.x = Mathf.Min(Mathf.Round(vCenter.x), vSourceSize.x - 1);
                // Rounding can reach the source width or height, so the point is clamped to the
                // last column and row to keep the index in range.
                vCenter.y = Mathf.Min(Mathf.Round(vCenter.y), vSourceSize.y - 1);
                
                //*** Calculate source index
                int xSourceIndex = (int)((vCenter.y * vSourceSize.x) + vCenter.x);
                
                //*** Copy Pixel
                aColor[i] = aSourceColor[xSourceIndex];
            }
            
             //*** Bilinear
            else if (pFilterMode == ImageFilterMode.Biliner)
            {
                //*** Get Ratios
                float xRatioX = vCenter.x - Mathf.Floor(vCenter.x);
                // The fractional parts are the blend weights. A centre of 10.25 gives 0.25 toward
                // the right or upper neighbour.
                float xRatioY = vCenter.y - Mathf.Floor(vCenter.y);
                float xCeilX = Mathf.Min(Mathf.Ceil(vCenter.x), vSourceSize.x - 1);
                // On the last column or row the ceiling is clamped, so the pixel is blended with
                // itself instead of reading past the edge.
                float xCeilY = Mathf.Min(Mathf.Ceil(vCenter.y), vSourceSize.y - 1);
                  
                //*** Get Pixel index's
                int xIndexTL = (int)((Mathf.Floor(vCenter.y) * vSourceSize.x) + Mathf.Floor(vCenter.x));
                int xIndexTR = (int)((Mathf.Floor(vCenter.y) * vSourceSize.x) + xCeilX);
                int xIndexBL = (int)((xCeilY * vSourceSize.x) + Mathf.Floor(vCenter.x));
                int xIndexBR = (int)((xCeilY * vSourceSize.x) + xCeilX);
                  
                //*** Calculate Color
                aColor[i] = Color.Lerp(
                    Color.Lerp(aSourceColor[xIndexTL], aSourceColor[xIndexTR], xRatioX),
                    Color.Lerp(aSourceColor[xIndexBL], aSourceColor[xIndexBR], xRatioX), xRatioY
                );
            }
              
            //*** Average
            else if (pFilterMode == ImageFilterMode.Average)
            {
                //*** Calculate grid around point
                int xXFrom = (int)Mathf.Max(Mathf.Floor(vCenter.x - (vPixelSize.x * 0.5f)), 0);
                // The window spans half a destination pixel on each side of the centre, clamped to
                // the source, and the upper bounds are exclusive. A centre of 88 with a pixel size
                // of 2 covers columns 87 and 88.
                int xXTo = (int)Mathf.Min(Mathf.Ceil(vCenter.x + (vPixelSize.x * 0.5f)), vSourceSize.x);
                int xYFrom = (int)Mathf.Max(Mathf.Floor(vCenter.y - (vPixelSize.y * 0.5f)), 0);
                int xYTo = (int)Mathf.Min(Mathf.Ceil(vCenter.y + (vPixelSize.y * 0.5f)), vSourceSize.y);
                  
                //*** Loop and accumulate
                Vector4 oColorTotal = new Vector4();
                Color oColorTemp = new Color();
                float xGridCount = 0;
                for(int iy = xYFrom; iy < xYTo; iy++)
                {
                    for (int ix = xXFrom; ix < xXTo; ix++)
                    {
                        //*** Get Color
                        oColorTemp += aSourceColor[(int)(((float)iy * vSourceSize.x) + (float)ix)];
                          
                        //*** Sum
                        xGridCount++;
                    }
                }
                  
                //*** Average Color
                aColor[i] = oColorTemp / xGridCount;
            }
        }
 
       //*** Set Pixels
        result.SetPixels(aColor);
        // Apply uploads the new pixels, so the returned texture can be drawn without further
        // calls.
        result.Apply();
        
        return result;
    }
}
