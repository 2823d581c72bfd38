/*
 * Stands in for a texture GUI element by building a textured quad parented to the first camera
 * whose culling mask includes this object's layer. Initialize runs once, from Awake or lazily from
 * GetScreenRect. It creates the quad, an unlit transparent material and a GUITextureUpdater that
 * places and scales the quad. Each frame, Update keeps the material's texture in step with the
 * field. When the transform has changed, LateUpdate repositions the quad and recomputes its render
 * queue. HitTest and GetScreenRect project the quad's bounds back into screen pixels, and
 * OnDestroy removes the quad and material this component created.
 */
using UnityEngine;
using System.Linq;

namespace TalreLin.LegacyGUIElements
{
public class GUITextureReplacement : GUIElementReplacement 
{
    public Texture texture;

    public Color color;
    public Rect pixelInset;
    public RectOffset border;

    //data fields;
    private Camera cameraRenderingThisObject;	
    private GameObject meshObject;
    private MeshRenderer meshObjectRenderer;
    private GUITextureUpdater updater;
    private Material meshMaterial;
    private bool initialized;
    private float lastLocalZ;

    void Awake()
    {
        Initialize();
    }


    void Initialize()
    {
        // Guard so the quad is built only once, even when GetScreenRect calls this as well as
        // Awake.
        if (initialized)
            return;
        initialized = true;
        cameraRenderingThisObject = FindCameraRenderingThisObject();

        if (cameraRenderingThisObject != null)
        {
            CreateMeshRepresentation();
        }
        else
        {
            // With no matching camera, no quad, material or updater is created, so Update and
            // LateUpdate skip their work.
            Debug.LogError("can't find camera rendering this object:" + gameObject.name, gameObject);
        }
    }



    void Update()
    {
        if (meshMaterial != null && meshMaterial.mainTexture != texture)
        {
            meshMaterial.mainTexture = texture;
        }
    }

    void LateUpdate()
    {
        // The updater is null when no camera was found, and position and order are recomputed only
        // after the transform has changed.
        if (updater != null && transform.hasChanged)
        {
            updater.UpdatePos();
            UpdateRenderingOrder();
        }
    }

    void OnDestroy()
    {
        if (meshObject != null)
            Destroy(meshObject);
        if (meshMaterial != null)
            Destroy(meshMaterial);
    }

    Camera FindCameraRenderingThisObject()
    {
        
        var camsRenderingThisObjectsLayer =  from c in Object.FindObjectsOfType<Camera>()
            where CameraCullingLayerIncludesLayer(c, gameObject.layer)
            select c;
        
        // Takes the first matching camera in the order FindObjectsOfType returns them, or null
        // when no camera renders this layer.
        return camsRenderingThisObjectsLayer.FirstOrDefault();
    }

    void CreateMeshRepresentation()
    {
        meshObject = GameObject.CreatePrimitive(PrimitiveType.Quad);
        meshObject.GetComponent<Collider>().enabled = false; //we don't want it to be clickeable.
        // Parenting to the camera makes the quad move with it between position updates.
        meshObject.transform.SetParent(cameraRenderingThisObject.transform);
        meshObject.name = gameObject.name;
        meshMaterial = new Material(Shader.Find("Unlit/Transparent"));
        meshMaterial.mainTexture = texture;
        meshObjectRenderer = meshObject.GetComponent<MeshRenderer>();
        meshObjectRenderer.material = meshMaterial;
        meshObject.layer = gameObject.layer;

        ConvertZToRenderingOrder();         //to mimic gui behaviour

        updater = meshObject.AddComponent<GUITextureUpdater>();
        updater.Init(cameraRenderingThisObject, this, meshObjectRenderer);
    }

    void UpdateRenderingOrder()
    {
        // Skips the material write when local z matches the value used at the last conversion.
        if (lastLocalZ == transform.localPosition.z) 
            return;
        ConvertZToRenderingOrder();
    }

    void ConvertZToRenderingOrder()
    {
        lastLocalZ = transform.localPosition.z;
        var onTopOfQueue = 3000;	//to copy behavior of GUI elements
        // Render queue 3000 is the transparent queue, offset by local z times ten and rounded. For
        // example, z 0.5 gives 3005 and z -1.2 gives 2988, so a larger z draws later, on top.
        meshObjectRenderer.sharedMaterial.renderQueue = onTopOfQueue + Mathf.RoundToInt(lastLocalZ * 10f);
    }

    public bool CameraCullingLayerIncludesLayer(Camera cam, int layerMask)
    {
        // The second argument is used as a layer index and shifted to get that layer's bit; layer
        // 8 tests bit value 256 of the culling mask.
        return (cam.cullingMask & (1 << layerMask)) > 0;
    }

    public Rect GetScreenRect()
    {
        if (!initialized) Initialize();
        // Projects the quad's world-bounds corners into screen pixels, so the rect has its origin
        // at the lower left of the screen.
        Vector3 check = cameraRenderingThisObject.WorldToScreenPoint(meshObjectRenderer.bounds.min);
        Vector3 check2 = cameraRenderingThisObject.WorldToScreenPoint(meshObjectRenderer.bounds.max);
        return new Rect(check.x, check.y, check2.x - check.x, check2.y - check.y);
    }

    public override bool HitTest(Vector3 v) {
        Bounds bounds;
        Vector3 min = cameraRenderingThisObject.WorldToScreenPoint(meshObjectRenderer.bounds.min);
        Vector3 max = cameraRenderingThisObject.WorldToScreenPoint(meshObjectRenderer.bounds.max);
        // Zeroing z flattens the box, so only points with z 0 can be inside and the test depends
        // on x and y.
        min.z = 0;
        max.z = 0;
        
        bounds = new Bounds();
        bounds.min = min;
        bounds.max = max;

        return bounds.Contains(v);
    }
}


}
