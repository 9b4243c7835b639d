/*
 * Lets a UI Image take clicks only where its sprite has alpha above zero, by acting as a canvas
 * raycast filter. Each hit test turns the screen point into a point measured from the rect's
 * bottom-left corner. It then maps that point to a pixel of the sprite's texture area, handling
 * the fixed borders of a sliced image separately from the stretched middle. Finally it samples
 * that texel. If the texture can't be read, the component logs an error and removes itself.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(Image))]
public class CustomShapeButton : MonoBehaviour, ICanvasRaycastFilter
{
    private Image _image;
    private Sprite _sprite;

    private void Start()
    {
        _image = GetComponent<Image>();
    }

    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        // The sprite is read again on every raycast, so a sprite swapped at runtime is used at
        // once.
        _sprite = _image.sprite;
        var rectT = (RectTransform)transform;
        Vector2 local;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectT, sp, eventCamera, out local);
        // Shifting by pivot times size puts the origin at the rect's bottom-left; e.g. pivot 0.5,
        // width 200 and local x -100 give p.x 0.
        var p = new Vector2(local.x + (rectT.pivot.x * rectT.rect.width), local.y + (rectT.pivot.y * rectT.rect.height));
        var rt = _sprite.textureRect;
        var s = rectT.rect;

        int xx = 0, yy = 0;
        switch (_image.type)
        {
            // For sliced images the border zones map one to one onto texture pixels and only the
            // middle is scaled; border x, y, z and w are the left, bottom, right and top insets.
            case Image.Type.Sliced:
                var border = _sprite.border;
                if (p.x < border.x)
                {
                    xx = Mathf.FloorToInt(rt.x + p.x);
                }
                else
                {
                    if (p.x > s.width - border.z)
                    {
                        xx = Mathf.FloorToInt(rt.x + rt.width - (s.width - p.x));
                    }
                    else
                    {
                        // Example: borders 10 and 10, rect width 200, texture width 40, p.x 105
                        // gives 10 + 95/180*20 ≈ 20.5, so pixel rt.x + 20.
                        xx = Mathf.FloorToInt(rt.x + border.x + ((p.x - border.x) / (s.width - border.x - border.z) * (rt.width - border.x - border.z)));
                    }
                }
                if (p.y < border.y)
                {
                    yy = Mathf.FloorToInt(rt.y + p.y);
                }
                else
                {
                    if (p.y > s.height - border.w)
                    {
                        yy = Mathf.FloorToInt(rt.y + rt.height - (s.height - p.y));
                    }
                    else
                    {
                        yy = Mathf.FloorToInt(rt.y + border.y + ((p.y - border.y) / (s.height - border.y - border.w) * (rt.height - border.y - border.w)));
                    }
                }
                break;

            // Every other image type scales the whole rect linearly onto the texture rect, e.g.
            // p.x 50 of width 100 on a 64-wide texture gives rt.x + 32.
            default:
                xx = Mathf.FloorToInt(rt.x + (rt.width * p.x) / s.width);
                yy = Mathf.FloorToInt(rt.y + (rt.height * p.y) / s.height);
                break;

        }

        try
        {
            // GetPixel throws UnityException when the texture is not readable.
            var c = _sprite.texture.GetPixel(xx, yy);
            return c.a > 0;
        }
        catch (UnityException)
        {
            Debug.LogError("Mask texture not readable, set your sprite to Texture Type 'Advanced' and check 'Read/Write Enabled'");
            // Only this component is destroyed, and this raycast is rejected.
            Destroy(this);
            return false;
        }
    }
}
