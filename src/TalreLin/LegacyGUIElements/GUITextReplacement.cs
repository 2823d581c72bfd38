/*
 * Draws a text label with immediate-mode GUI at a position taken from the transform, whose x and y
 * are read as fractions of the screen. Awake builds the style and rectangle. Update rebuilds the
 * style when the font or material reference changes, and rebuilds the rectangle when the transform
 * has changed. HitTest flips the rectangle into bottom-up screen coordinates before testing a
 * point.
 */
using UnityEngine;

namespace TalreLin.LegacyGUIElements
{
public class GUITextReplacement : GUIElementReplacement 
{
    private Rect rect = new Rect(0,0,200,100);
    
    public string text;
    public TextAnchor anchor;
    public TextAlignment alignment;
    public Vector2 pixelOffset;
    public float lineSpacing;
    public float tabSize;
    
    private Font currentFont;
    public Font font;
    
    private Material currentMaterial;
    public Material material;
    
    public int fontSize;   
    public FontStyle fontStyle;
    public Color32 color;
    public bool richText;
    
    private GUIStyle style;
    
    void OnGUI()
    {
        GUI.Label(rect, text, style);
    }    
    
    void Awake()
    {
        currentMaterial = material;
        currentFont = font;
        
        UpdateStyle();
        UpdateRect();
    }
    
    void Update()
    {
        if(currentMaterial != material)
        {
            currentMaterial = material;
            UpdateStyle();
        }
        
        if(currentFont != font)
        {
            currentFont = font;
            UpdateStyle();
        }
        
        if(transform.hasChanged)
        {
            UpdateRect();
        }
    }
    
    void UpdateStyle()
    {
        style = new GUIStyle();
        style.font = font;
        style.fontSize = fontSize;
        style.normal.textColor = color;
    }
    
    void UpdateRect()
    {
        // Example: x 0.25 on a 1920-wide screen gives left 480. Because GUI rects grow downward, y
        // is flipped, so y 0.75 on a 1080-high screen gives top 270. Width and height keep their
        // previous values, starting at 200 by 100.
        rect = new Rect(transform.position.x*Screen.width, (1-transform.position.y)*Screen.height, rect.width, rect.height);
    }
    
    public override bool HitTest(Vector3 v)
    {
        Bounds bounds;
        Vector3 min = new Vector3(rect.xMin, Screen.height - rect.yMax, 0);
        Vector3 max = new Vector3(rect.xMax, Screen.height - rect.yMin, 0);
        min.z = 0;
        max.z = 0;
        
        bounds = new Bounds();
        bounds.min = min;
        bounds.max = max;
        
        return bounds.Contains(v);
    }
    
    public Rect GetScreenRect()
    {
        return rect;
    }
    
}


}
