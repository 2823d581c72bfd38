/*
 * Places and sizes the quad built by GUITextureReplacement so it covers the pixel rectangle given
 * by pixelInset, offset by the source transform's position read as screen fractions. Init must run
 * first. It stores the camera, the source component and the renderer, works out how many world
 * units one screen pixel spans just past the near plane, and then positions the quad. The source's
 * LateUpdate calls UpdatePos again whenever its transform changes. Update shows the renderer only
 * while the source is enabled, active and has a texture.
 */
using UnityEngine;

namespace TalreLin.LegacyGUIElements
{
public class GUITextureUpdater : MonoBehaviour
{
    Camera cam;
    GUITextureReplacement guiTextureReplacement;
    Vector3 fullscreenQuadScale;
    Vector3 transformMovementOffset;
    Vector3 centeredInsideFrustrumPosition;
    MeshRenderer meshObjectRenderer;

    public void Init(Camera cameraRenderingThis, GUITextureReplacement texture, MeshRenderer meshRenderer)
    {
        cam = cameraRenderingThis;
        guiTextureReplacement = texture;
        meshObjectRenderer = meshRenderer;
        CalculateFullscreenQuadScale();
        UpdatePos();
    }

    void CalculateFullscreenQuadScale()
    {
        if (cam.orthographic)
        {
            // In orthographic mode the view height is twice orthographicSize and the width is that
            // height times aspect. For example, size 5 and aspect 1.6 give 16 by 10 world units.
            fullscreenQuadScale = new Vector3(cam.aspect * cam.orthographicSize * 2, cam.orthographicSize * 2, 1);
        }
        else
        {
            float distance = cam.nearClipPlane + 0.01f;
            // In perspective mode the frustum height at distance d is 2·d·tan(fov/2). For example,
            // fov 60 with near plane 0.3 gives d 0.31 and a height of about 0.358 units.
            float h = Mathf.Tan(cam.fieldOfView * Mathf.Deg2Rad * 0.5f) * distance * 2;
            fullscreenQuadScale = new Vector3(cam.aspect * h, h, 1);
        }
        // Dividing by the screen size turns the full-view size into world units per pixel.
        fullscreenQuadScale.x /= Screen.width;
        fullscreenQuadScale.y /= Screen.height;
    }

    public void UpdatePos()
    {
        // The 0.01 offset puts the quad just past the near clip plane, which is also the distance
        // the scale was computed for.
        var distance = cam.nearClipPlane + 0.01f;
        centeredInsideFrustrumPosition = cam.transform.position + cam.transform.forward * distance;
        transformMovementOffset = new Vector3(guiTextureReplacement.transform.position.x * Screen.width, guiTextureReplacement.transform.position.y * Screen.height, guiTextureReplacement.transform.position.z);
        // The expression pixelInset.width + x - width/2 reduces to x + width/2, the inset's
        // centre. For example, inset x 10 and width 100, plus transform x 0.5 on an 800-wide
        // screen, give centre pixel 460.
        var positionInPixelCoordinates =
            new Vector3(guiTextureReplacement.pixelInset.width + guiTextureReplacement.pixelInset.x - guiTextureReplacement.pixelInset.width / 2f + transformMovementOffset.x,
                        guiTextureReplacement.pixelInset.height + guiTextureReplacement.pixelInset.y - guiTextureReplacement.pixelInset.height / 2f + transformMovementOffset.y,
                        distance);
        positionInPixelCoordinates = cam.ScreenToWorldPoint(positionInPixelCoordinates);
        positionInPixelCoordinates.z = centeredInsideFrustrumPosition.z;
        transform.position = positionInPixelCoordinates;

        var v = new Vector3(fullscreenQuadScale.x * guiTextureReplacement.pixelInset.width, fullscreenQuadScale.y * guiTextureReplacement.pixelInset.height, 1);
        // The pixel size is multiplied by one plus the transform's local scale, so local scale 0
        // keeps the pixel size and 1 doubles it.
        v.Scale(Vector3.one + guiTextureReplacement.transform.localScale);
        transform.localScale = v;
    }

    void Update()
    {
        meshObjectRenderer.enabled = guiTextureReplacement.enabled && guiTextureReplacement.texture != null && guiTextureReplacement.gameObject.active;
    }
}


}
