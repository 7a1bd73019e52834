// Stand-in for the Unify-wiki TextureScale script: resizes a texture's pixels in place, nearest (Point) or bilinear.
using UnityEngine;

public static class TextureScale
{
    public static void Point(Texture2D tex, int newWidth, int newHeight) => Scale(tex, newWidth, newHeight, false);
    public static void Bilinear(Texture2D tex, int newWidth, int newHeight) => Scale(tex, newWidth, newHeight, true);

    static void Scale(Texture2D tex, int newWidth, int newHeight, bool bilinear)
    {
        // A null texture or a non-positive size returns without change here; the wiki script reads
        // pixels from a null texture at once and throws.
        if (tex == null || newWidth <= 0 || newHeight <= 0) return;
        Color[] src = tex.GetPixels();
        int w = tex.width, h = tex.height;
        var dst = new Color[newWidth * newHeight];
        if (w > 0 && h > 0 && src.Length >= w * h)
            for (int y = 0; y < newHeight; y++)
                for (int x = 0; x < newWidth; x++)
                {
                    if (!bilinear) { dst[y * newWidth + x] = src[Mathf.Min(h - 1, y * h / newHeight) * w + Mathf.Min(w - 1, x * w / newWidth)]; continue; }
                    float fx = newWidth > 1 ? x * (w - 1f) / (newWidth - 1f) : 0f, fy = newHeight > 1 ? y * (h - 1f) / (newHeight - 1f) : 0f;
                    int x0 = (int)fx, y0 = (int)fy, x1 = Mathf.Min(x0 + 1, w - 1), y1 = Mathf.Min(y0 + 1, h - 1);
                    float tx = fx - x0, ty = fy - y0;
                    dst[y * newWidth + x] = Color.Lerp(Color.Lerp(src[y0 * w + x0], src[y0 * w + x1], tx), Color.Lerp(src[y1 * w + x0], src[y1 * w + x1], tx), ty);
                }
        tex.Resize(newWidth, newHeight);
        tex.SetPixels(dst);
        tex.Apply();
    }
}
